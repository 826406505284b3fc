/*
 * Slides Content along X with a PosXOperation whose duration, range, curve, method and delay come
 * from a TransitionSetting asset. The asset is loaded once from Resources into a static field
 * shared by all instances. Execute restarts any running slide and passes this effect to the
 * callback when it ends. Stop drops both the operation and the callback, so a stopped slide never
 * reports.
 */
using UnityEngine;

public class ViewTransitionEffect : UIEffect
{
	private static TransitionSetting setting;
	public GameObject Content;
	private PosXOperation transition;
	private System.Action<IOperation> callback;

	public override bool IsRunning
	{
		get {
			return (transition == null)
				? false
				: transition.IsRunning; 
		}
	}

	private void Awake()
	{
		// With nothing assigned, the effect moves its own GameObject.
		if (Content == null)
		{
			Content = gameObject;
		}
	}	

	public override void Execute(System.Action<IOperation> callback = null)
	{
		if (setting == null)
		{
			setting = Resources.Load<TransitionSetting>("TransitionSetting");
		}

		if (IsRunning)
		{
			Stop();
		}

		this.callback = callback;
		var tween = new PosXOperation(Content, setting.Duration);
		tween.FromValue = setting.FromValue;
		tween.ToValue = setting.ToValue;
		tween.Curve = setting.Curve;
		tween.Method = setting.Method;
		tween.Delay = setting.Delay;
		tween.ignoreTimeScale = false;
		// Reverse plays the same slide backwards, from ToValue to FromValue.
		tween.IsReverse = IsReverse;
		transition = tween;
		transition.Execute(TransitionEndHandler);
	}

	private void TransitionEndHandler(IOperation op)
	{
		if (callback != null)
		{
			callback(this);
		}
	}

	public override void Stop()
	{
		if (transition != null)
		{
			transition.Stop();
			transition = null;
		}
		callback = null;
	}

	/// <summary>
	/// Snaps the tween to its final sample before stopping, so the content ends exactly at ToValue,
	/// or at FromValue when reversed. It does nothing when no tween exists.
	/// </summary>
	public override void ToEnd()
	{
		if (transition == null || transition.Tween == null)
		{
			return;
		}

		transition.Tween.Sample(transition.IsReverse ? 0f : 1f, false);
		transition.Stop();
		TransitionEndHandler(transition);
	}
}
