/*
 * Plays an alpha tween on this object toward AlphaTo, running backwards when IsReverse is set. The
 * start is AlphaFrom, unless IsFromTarget leaves the start value that TweenAlpha.Begin chose. The
 * Execute callback is called once, when the tween finishes or is skipped with ToEnd.
 */
using System;

using UnityEngine;

public class FadeEffect : UIEffect
{
    public float AlphaTo = 1;
    public float AlphaFrom = 0;
    public float Duration = 0.2f;
    public float Delay = 0;
    public bool IsFromTarget = false;

    public override bool IsRunning
    {
        get
        {
            return tween != null && tween.enabled;
        }
    }

    private TweenAlpha tween;
    private Action<IOperation> callback;
    public override void Execute(Action<IOperation> callback = null)
    {
        if (IsRunning)
        {
            // Stop clears the old callback, so it must run before the new callback is stored.
            Stop();
        }

        this.callback = callback;
        tween = TweenAlpha.Begin(gameObject, Duration, AlphaTo);
        tween.delay = Delay;
        if (!IsFromTarget)
        {
            tween.from = AlphaFrom;
        }

        if (!IsReverse)
        {
            tween.Sample(0f, false);
            tween.PlayForward();
        }
        else
        {
            // Reverse playback starts at factor 1, the AlphaTo end, and runs back toward the start
            // value; ToEnd samples 0 for the same reason.
            tween.Sample(1f ,false);
            tween.PlayReverse();
        }

        EventDelegate.Add(tween.onFinished, TweenEndHandler, true);
        tween.enabled = true;
    }

    public override void Stop()
    {
        if (tween != null)
        {
            EventDelegate.Remove(tween.onFinished, TweenEndHandler);
            tween.enabled = false;
        }
        callback = null;
    }

    private void TweenEndHandler()
    {
        Action<IOperation> call = callback;
        callback = null;
        if (call != null)
        {
            call(this);
        }
    }

    public override void ToEnd()
    {
        if (tween == null)
        {
            return;
        }

        tween.Sample(IsReverse ? 0f : 1f, false);
        tween.enabled = false;
        EventDelegate.Remove(tween.onFinished, TweenEndHandler);
        TweenEndHandler();
    }
}
