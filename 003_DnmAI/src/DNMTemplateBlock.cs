/*
 * Template block that shows a lock mark while locked and a new mark while unlocked, and hides both
 * once read. Awake adds a lock effect under LockMark and a sprite under NewMark. The
 * Locked-to-Unlock change hides the lock mark and then plays an unlock effect where the lock mark
 * sat. A click reports the object's name as an integer up the hierarchy.
 */
using System;
using UnityEngine;

/// <summary>
/// 范本格
/// </summary>
public class DNMTemplateBlock : ComicBlock
{
    /// <summary>
    /// 解鎖效果名稱
    /// </summary>
    private const string UNLOCK_EFFECT_NAME = "Comic/FX_comic_unluck";
    /// <summary>
    /// 鎖效果名稱
    /// </summary>
    private const string LOCK_EFFECT_NAME = "Comic/LockMark";
    /// <summary>
    /// 新圖示素材名稱
    /// </summary>
    private const string NEW_SPRITE_NAME = "U_MAIN_002_FUN_18";

    #region inspector
    /// <summary>
    /// 未解鎖外觀
    /// </summary>
    public GameObject LockMark;
    /// <summary>
    /// 新出現核心外觀
    /// </summary>
    public GameObject NewMark;
    #endregion

    /// <summary>
    /// 鎖定狀態
    /// </summary>
    protected override void StateLock()
    {
        // Unlike the base, locking leaves Content and the effects untouched and only swaps the
        // marks.
        NGUITools.SetActive(NewMark, false);
        NGUITools.SetActive(LockMark, true);
    }

    /// <summary>
    /// 解鎖狀態
    /// </summary>
    protected override void StateUnlock()
    {
        NGUITools.SetActive(NewMark, true);
        NGUITools.SetActive(LockMark, false);
        // The base then shows Content and activates the effect objects.
        base.StateUnlock();
    }

    /// <summary>
    /// 清除狀態
    /// </summary>
    protected override void StateClear()
    {
        NGUITools.SetActive(NewMark, false);
        NGUITools.SetActive(LockMark, false);
        base.StateClear();
    }

    /// <summary>
    /// 轉換指定狀態
    /// </summary>
    /// <param name="toState">目標狀態</param>
    /// <param name="fromState">出發狀態</param>
    /// <returns>此狀態轉換行為</returns>
    protected override IOperation CreateTransition(ComicBlockState toState, ComicBlockState fromState)
    {
        if (fromState == ComicBlockState.Locked && toState == ComicBlockState.Unlock)
        {
            SequenceOperation seq = new SequenceOperation();
            seq.Add(new CallbackOperation(HideLockMark));
            GameObject effectRes = Resources.Load<GameObject>(UNLOCK_EFFECT_NAME);
            if (effectRes != null)
            {
                // The effect plays at the lock mark's local position; if the resource is missing,
                // the transition only hides the lock mark.
                seq.Add(new NcEffectOperation(gameObject, effectRes, LockMark.transform.localPosition, -1f));
            }

            return seq;
        }

        return null;
    }

    protected override void Awake()
    {
        base.Awake();

        GameObject effectRes = Resources.Load<GameObject>(LOCK_EFFECT_NAME);
        if (effectRes != null)
        {
            NGUITools.AddChild(LockMark, effectRes);
        }

        // The new-mark sprite is created in code under NewMark and given its sprite name here.
        UISprite newMarkSprtie = NGUITools.AddChild<UISprite>(NewMark);
        newMarkSprtie.spriteName = NEW_SPRITE_NAME;
    }

    private void OnClick()
    {
        // The object name must parse as an integer, or Convert.ToInt32 throws.
        SendMessageUpwards("OnBlockClick", Convert.ToInt32(gameObject.name));
    }

    /// <summary>
    /// 隱藏鎖定外觀
    /// </summary>
    private void HideLockMark()
    {
        NGUITools.SetActive(LockMark, false);
    }
}
