/*
 * Plays a configurable effect on a UI object: ScaleOut grows it from zero to full scale with a
 * bounce after an optional delay, while any other type builds no tween. Execute creates the tween
 * operation and sends its end, or an immediate end, through one handler that clears the stored
 * callback before invoking it, so each run reports at most once. Stop cancels the tween without
 * reporting. ToEnd cancels it, restores the scale, position and angles recorded in Awake, and
 * reports completion.
 */
using UnityEngine;
using System;

/// <summary>
/// 漫畫特效類別
/// </summary>
public class ComicEffect : UIEffect
{
    /// <summary>
    /// 效果類型(限漫畫頁)
    /// </summary>
    public enum EffectType
    {
        None = 0, // 無類型
        ScaleOut = 1, // 縮放(0~1)
    }

    /// <summary>
    /// 效果類型
    /// </summary>
    public EffectType Type;

    /// <summary>
    /// 效果動作
    /// </summary>
    private IOperation transition;
    /// <summary>
    /// 預設大小
    /// </summary>
    private Vector3 defaultScale;
    /// <summary>
    /// 預設座標
    /// </summary>
    private Vector3 defaultPos;
    /// <summary>
    /// 預設角度
    /// </summary>
    private Vector3 defaultAngles;
    /// <summary>
    /// transform元件
    /// </summary>
    private Transform cachedTrans;
    /// <summary>
    /// 播放結束呼叫的函式
    /// </summary>
    private Action<IOperation> callback;

    #region inspector
    /// <summary>
    /// 效果持續時間
    /// </summary>
    public float Duration = 1;

    /// <summary>
    /// 效果延遲時間
    /// </summary>
    public float Delay;
    #endregion

    /// <summary>
    /// 判斷是否在播放
    /// </summary>
    public override bool IsRunning
    {
        get { return (transition != null) ? transition.IsRunning : false; }
    }

    /// <summary>
    /// 紀錄此物件的初始大小座標
    /// </summary>
    void Awake()
    {
        cachedTrans = transform;
        defaultScale = cachedTrans.localScale;
        defaultPos = cachedTrans.localPosition;
        defaultAngles = cachedTrans.localEulerAngles;
    }

    /// <summary>
    /// 執行動作
    /// </summary>
    public override void Execute(Action<IOperation> callback = null)
    {
        if (IsRunning)
        {
            // Stop clears the tween, so a rerun starts a fresh one, and the earlier callback is
            // replaced without being called.
            Stop();
        }

        this.callback = callback;

        switch (Type)
        {
            case EffectType.ScaleOut:
                transition = new ScaleOperation(gameObject, Duration) {
                    FromValue = Vector3.zero,
                    ToValue = Vector3.one,
                    Method = UITweener.Method.BounceIn,
                    Delay = Delay,
                };
                break;
        }

        if (transition == null)
        {
            // No tween exists, so completion is reported at once, synchronously inside Execute.
            TransitionEndHandler(this);
        }
        else
        {
            transition.Execute(TransitionEndHandler);
        }
    }

    /// <summary>
    /// 動作結束處理
    /// </summary>
    private void TransitionEndHandler(IOperation op)
    {
        // Read and cleared before the call, so a callback that calls Execute again can store its
        // new callback without it being wiped.
        var callback = this.callback;
        this.callback = null;
        if (callback != null)
        {
            callback(this);
        }
    }
    /// <summary>
    /// 停止此效果
    /// </summary>
    public override void Stop()
    {
        if (transition == null)
        {
            return;
        }

        transition.Stop();
        transition = null;
    }

    /// <summary>
    /// 直接套用結束狀態
    /// </summary>
    public override void ToEnd()
    {
        if (transition == null)
        {
            // With no tween kept, nothing is restored and no completion is reported.
            return;
        }

        transition.Stop();
        transition = null;
        // The scale goes back to the value captured in Awake rather than the ScaleOut end value of
        // one, leaving the object as it was laid out.
        cachedTrans.localScale = defaultScale;
        cachedTrans.localPosition = defaultPos;
        cachedTrans.localEulerAngles = defaultAngles;

        TransitionEndHandler(this);
    }
}
