using System;
using UnityEngine;

/// <summary>
/// 漫畫格
/// </summary>
public abstract class ComicBlock : MonoBehaviour, IOperation
{
    /// <summary>
    /// 內容
    /// </summary>
    public GameObject Content;

    /// <summary>
    /// 當前狀態的轉換行為
    /// </summary>
    private IOperation transition;

    /// <summary>
    /// 特效陣列
    /// </summary>
    protected UIEffect[] effectList;

    /// <summary>
    /// 當前狀態
    /// </summary>
    private ComicBlockState nowState;

    /// <summary>
    /// 前一個狀態
    /// </summary>
    private ComicBlockState prevState;

    /// <summary>
    /// 是否使用轉換
    /// </summary>
    private bool useTransition;

    /// <summary>
    /// 轉換完成時的回呼
    /// </summary>
    private Action<IOperation> transitionCallback;

    /// <summary>
    /// 當前狀態
    /// </summary>
    public ComicBlockState NowState { get { return nowState; } }

    /// <summary>
    /// 是否還在執行
    /// </summary>
    public bool IsRunning { get { return (transition != null) ? transition.IsRunning : false; } }

    /// <summary>
    /// 是否使用轉換
    /// </summary>
    public bool UseTransition { get { return useTransition; } }

    /// <summary>
    /// 初始化
    /// </summary>
    protected virtual void Awake()
    {
        // Collected once; effects added to children later are not tracked.
        effectList = GetComponentsInChildren<UIEffect>();
        // Starts every block locked so the page shows nothing until ReadAt assigns states.
        ResetContent();
    }

    /// <summary>
    /// 重置狀態
    /// </summary>
    public virtual void ResetContent()
    {
        // A running transition is stopped first so its end handler cannot reapply an old state
        // after the reset.
        if (IsRunning)
        {
            Stop();
        }

        prevState = ComicBlockState.Locked;
        nowState = ComicBlockState.Locked;

        if (effectList != null)
        {
            foreach (UIEffect effect in effectList)
            {
                // Effects are snapped to their end pose before being hidden, so replays start from
                // the rest state.
                effect.ToEnd();
            }
        }

        StateLock();
    }

    /// <summary>
    /// 切換狀態
    /// </summary>
    /// <param name="state"></param>
    /// <param name="useTransition"></param>
    public void ChangeState(ComicBlockState state, bool useTransition)
    {
        this.useTransition = useTransition;

        // prevState only moves on a real change, so repeating the same state keeps the earlier
        // origin for the transition.
        if (nowState != state)
        {
            prevState = nowState;
        }

        nowState = state;
        if (useTransition)
        {
            // With a transition the block first shows the old state; the new one is applied only
            // when the transition ends.
            UpdateState(prevState);
            transition = CreateTransition(nowState, prevState);
        }
        else
        {
            UpdateState(nowState);
            // Clearing the transition makes a later Execute finish at once and just reapply
            // nowState.
            transition = null;
        }
    }

    /// <summary>
    /// 清除狀態
    /// </summary>
    protected virtual void StateClear()
    {
        Content.SetActive(true);
        EnableEffect();
    }

    /// <summary>
    /// 解鎖狀態
    /// </summary>
    protected virtual void StateUnlock()
    {
        Content.SetActive(true);
        EnableEffect();
    }

    /// <summary>
    /// 鎖定狀態
    /// </summary>
    protected virtual void StateLock()
    {
        Content.SetActive(false);
        EnableEffect(false);
    }

    /// <summary>
    /// 啟用特效欄
    /// </summary>
    protected void EnableEffect(bool isEnabled = true)
    {
        if (effectList == null)
        {
            return;
        }

        foreach (UIEffect effect in effectList)
        {
            effect.gameObject.SetActive(isEnabled);
        }
    }

    /// <summary>
    /// 執行轉換
    /// </summary>
    /// <param name="onComplete"></param>
    public void Execute(Action<IOperation> onComplete = null)
    {
        if (IsRunning)
        {
            Stop();
        }

        transitionCallback = onComplete;
        if (transition != null)
        {
            transition.Execute(TransitionEndHandler);
        }
        else
        {
            // With no transition the callback still fires synchronously, so sequences never stall
            // on static blocks.
            TransitionEndHandler(null);
        }
    }

    /// <summary>
    /// 轉換完成
    /// </summary>
    /// <param name="op"></param>
    private void TransitionEndHandler(IOperation op)
    {
        // The final state is always reapplied, even if the transition already set part of it.
        UpdateState(nowState);
        if (transitionCallback != null)
        {
            Action<IOperation> callback = transitionCallback;
            // Cleared before the call so a single Execute reports completion once.
            transitionCallback = null;
            callback(this);
        }
    }

    /// <summary>
    /// 更新狀態
    /// </summary>
    /// <param name="state"></param>
    protected void UpdateState(ComicBlockState state)
    {
        switch (state)
        {
            case ComicBlockState.Readed: StateClear(); break;
            case ComicBlockState.Unlock: StateUnlock(); break;
            case ComicBlockState.Locked: StateLock(); break;
            default: break;
        }
    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        if (transition == null)
        {
            return;
        }

        transition.Stop();
    }

    /// <summary>
    /// 建立狀態轉換行為
    /// </summary>
    /// <param name="toState">目標狀態</param>
    /// <param name="fromState">出發狀態</param>
    /// <returns>此狀態轉換行為</returns>
    protected abstract IOperation CreateTransition(ComicBlockState toState, ComicBlockState fromState);
}
