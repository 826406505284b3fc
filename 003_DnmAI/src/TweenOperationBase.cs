/*
 * Wraps an NGUI UITweener, created by a subclass, as an IOperation. Execute creates and configures
 * the tween, optionally snaps it to its start, plays it, and reports completion through the
 * tween's onFinished hook. For non-looping tweens, an optional per-frame TickManager check forces
 * the tween to its end state and finishes it if the hook has not fired in time. FinishHandler
 * clears state before invoking the callback, so the callback runs at most once per Execute. Clean
 * releases the tween, the hook and the tick handler.
 */
using UnityEngine;
using System;

public abstract class TweenOperationBase : IOperation
{
	private const float TIME_OUT = 1;   // 超時時間, ps: ios/android完成後會有回呼, 但WindowsEditor不會有, 因此需要用時間去判斷是否已播放結束
	
	public UITweener.Method Method;
	public AnimationCurve Curve;
	public float Delay;
	public float Duration;
	public bool IsReverse;
	public bool ignoreTimeScale = true;
	public bool resetWhenPlay = true;
	public bool deactiveIsEnd = false;

	protected GameObject target;

	private UITweener tween;
	private Action<IOperation> callback;
	private float timeLeft;
	private float totalTime;
	private bool checkTimeout;
	
	public TweenOperationBase(GameObject target, float duration, bool checkTimeout = false)
	{
		this.target = target;
		Duration = duration;
		this.checkTimeout = checkTimeout;
	}

	protected abstract UITweener createTween();

	public UITweener Tween {
		get { return tween; }
	}

	public bool IsRunning{
		get{
			return tween != null && tween.enabled;
		}
	}
	
	/// <summary>
	/// 開始執行
	/// </summary>
	/// <param name="onComplete">完成時的呼叫函式</param>
	public void Execute(Action<IOperation> onComplete = null){
		callback = onComplete;
		tween = createTween();
		// The tween stays disabled while its fields are set and is started by the play calls
		// below. Looping styles get neither a finish hook nor a timeout here.
		tween.enabled = false;
		bool loop = tween.style != UITweener.Style.Once;
		tween.method = Method;
		tween.delay = Delay;
		tween.ignoreTimeScale = ignoreTimeScale;
		if(Curve != null)
			tween.animationCurve = Curve;
		if(!loop)
		{
			// This is the expected run time for the timeout. With a delay of 0.2 and a 0.5 s
			// tween, CheckTimeout forces the finish once the accumulated time reaches 0.7 +
			// TIME_OUT = 1.7 s.
			totalTime = tween.delay + tween.duration;
			timeLeft = 0;
			if(checkTimeout)
				Singleton<TickManager>.Instance.AddUpdateHandler(CheckTimeout, (int)TickManager.TickType.UI, false);
			// The last argument registers the handler as one-shot on the tween's finish list.
			EventDelegate.Add(tween.onFinished, FinishHandler, true);
		}
		if(!IsReverse)
		{
			if(resetWhenPlay)
				MoveTweenTo(tween, 0);
			tween.PlayForward();
		}
		else
		{
			if(resetWhenPlay)
				MoveTweenTo(tween, 1);
			tween.PlayReverse();
		}
	}

	/// <summary>
	/// 檢查是否逾時
	/// </summary>
	/// <param name="delta"></param>
	private void CheckTimeout(float delta)
	{
		// A destroyed target ends the operation without invoking the callback.
		if(target == null)
		{
			Clean();
			return;
		}
		if(!target.activeInHierarchy)
		{
			// An inactive target pauses the count unless deactiveIsEnd is set. In that case the
			// time is pushed to the maximum so the forced finish runs on this tick.
			if(!deactiveIsEnd)
				return;
			timeLeft = float.MaxValue;
		}
		timeLeft += delta;
		if(timeLeft >= totalTime + TIME_OUT)
		{
			Debug.LogWarning(string.Format(
				"Tweener逾時, name={0}, tween={1}, timeLeft={2}, expect={3}",
				target.name,
				(tween != null ? tween.GetType().ToString() : "Unknow"),
				timeLeft,
				totalTime));
			if(tween != null)
			{
				// The hook is detached before the snap to the end factor (1 forward, 0 reversed),
				// so only the explicit FinishHandler call below reports completion.
				EventDelegate.Remove(tween.onFinished, FinishHandler);
				MoveTweenTo(tween, IsReverse ? 0 : 1);
				tween.enabled = false;
			}
			FinishHandler();
		}
	}

	/// <summary>
	/// 顯示UITween開始動畫時的畫面
	/// </summary>
	/// <param name="tween"></param>
	/// <param name="factor"></param>
	protected void MoveTweenTo(UITweener tween, float factor)
	{
		tween.tweenFactor = factor;
		tween.Sample(factor, false);
	}
	
	/// <summary>
	/// 中途終止時呼叫
	/// </summary>
	public void Stop()
	{
		if(tween != null)
			tween.enabled = false;
		Clean();
	}
	
	/// <summary>
	/// 執行完成時呼叫
	/// </summary>
	protected virtual void FinishHandler()
	{
		var temp = callback;
		Clean();
		if(temp != null){
			temp(this);
		}
	}

	/// <summary>
	/// 清理資料
	/// </summary>
	protected virtual void Clean()
	{
		if(tween != null)
		{
			EventDelegate.Remove(tween.onFinished, FinishHandler);
			tween.enabled = false;
			tween = null;
		}
		callback = null;
		Singleton<TickManager>.Instance.RemoveUpdateHandler(CheckTimeout);
	}
}
