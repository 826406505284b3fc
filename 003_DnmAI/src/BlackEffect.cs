/*
 * Fades a full-screen texture in and out for screen transitions, drawn with immediate-mode GUI.
 * Execute picks Show or Hide by IsReverse, and each starts a tween from the current alpha. OnGUI
 * copies the tween's value into nowColor on every pass and draws the overlay at that alpha. The
 * component stays disabled while idle: Show or Hide enables it, and OnGUI disables it again once
 * no tween remains.
 */
using System;
using UnityEngine;

public class BlackEffect : UIEffect
{
    public float showDuration = 0.1f;

    public float hideDuration = 0.1f;

    public float showDelay = 0.1f;

    public float hideDelay = 0f;

    private Color nowColor = new Color(1f, 1f, 1f, 0f);

    public bool IsBlack
    {
        get { return nowColor.a >= 1; }
    }

    public override bool IsRunning
    {
        get { return enabled && currentTween != null && currentTween.enabled; }
    }

    TweenFloat currentTween;

    private Rect blackRect;

    Action<IOperation> callback;

    private void Awake()
    {
        enabled = false;
        // The rectangle is taken once from the screen size, at Awake.
        blackRect = new Rect(0, 0, Screen.width, Screen.height);
    }

    public override void Execute(Action<IOperation> callback = null)
    {
        StopTween();

        this.callback = callback;
        if (IsReverse)
        {
            Hide(false);
        }
        else
        {
            Show();
        }
    }

    private void Show()
    {
        // The tween targets 1.2 rather than 1, so with EaseOut the alpha passes the IsBlack
        // threshold of 1 before the tween ends.
        currentTween = TweenFloat.Begin(this.gameObject, showDuration, 1.2f);
        // Starting from the current alpha lets a show that interrupts a hide carry on from the
        // present darkness instead of jumping.
        currentTween.from = nowColor.a;
        currentTween.delay = showDelay;
        currentTween.method = UITweener.Method.EaseOut;
        currentTween.Sample(0f, false);
        EventDelegate.Add(currentTween.onFinished, FinishHandler, true);

        enabled = true;
    }

    public override void ToEnd()
    {
        if (currentTween == null)
        {
            return;
        }

        currentTween.Sample(1f, false);
        currentTween.enabled = false;
        EventDelegate.Remove(currentTween.onFinished, FinishHandler);
        FinishHandler();
    }


    private void Hide(bool isImmediately = false)
    {
        currentTween = TweenFloat.Begin(this.gameObject, hideDuration, 0f);
        currentTween.from = nowColor.a;
        currentTween.delay = hideDelay;
        currentTween.method = UITweener.Method.EaseIn;
        currentTween.Sample(0f, false);
        EventDelegate.Add(currentTween.onFinished, FinishHandler, true);

        enabled = true;
    }

    /// <summary>
    /// The callback is cleared before it is invoked, so a callback that calls Execute again keeps
    /// the callback that call stores.
    /// </summary>
    private void FinishHandler()
    {
        Action<IOperation> call = callback;
        callback = null;
        if (call != null)
        {
            call(this);
        }
    }

    public override void Stop()
    {
        StopTween();
        // With the tween gone and alpha at zero, the next OnGUI draws nothing and disables the
        // component.
        nowColor.a = 0f;
        callback = null;
    }

    private void StopTween()
    {
        if (currentTween != null)
        {
            EventDelegate.Remove(currentTween.onFinished, FinishHandler);
            currentTween.enabled = false;
            currentTween = null;
        }
    }

    private void ForceComplete()
    {
        if (currentTween != null && currentTween.enabled)
        {
            currentTween.Sample(1f, true);
            currentTween = null;
        }
    }


    private void OnGUI()
    {
        if (currentTween != null)
        {
            nowColor.a = currentTween.FloatNumber;
        }
        if (nowColor.a != 0)
        {
            GUI.color = nowColor;
            GUI.DrawTexture(blackRect, UIManager.BlackTexture);
            GUI.color = Color.white;
        }
        if (currentTween == null)
        {
            enabled = false;
        }
    }
}
