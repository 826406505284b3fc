using System;
using UnityEngine;

/// <summary>Plays a tween that is already set up; its method, delay, curve and timing are kept.</summary>
public class TweenOperation : TweenOperationBase
{
	private UITweener source;

	public TweenOperation(UITweener tween)
		: base(tween.gameObject, tween.duration)
	{
		source = tween;
		Method = tween.method;
		Delay = tween.delay;
		Curve = tween.animationCurve;
		ignoreTimeScale = tween.ignoreTimeScale;
	}

	protected override UITweener createTween()
	{
		source.duration = Duration;
		return source;
	}

	/// <summary>Shows the tween's first frame.</summary>
	public void MoveToFirst()
	{
		MoveTweenTo(source, 0f);
	}

	/// <summary>Shows the tween's last frame.</summary>
	public void MoveToEnd()
	{
		MoveTweenTo(source, 1f);
	}
}

/// <summary>
/// Tweens one value of the target to ToValue, from FromValue when it was set and IsFromTarget is
/// off, else from the target's current value.
/// </summary>
public abstract class ValueOperation<T> : TweenOperationBase
{
	public T ToValue;
	public bool IsFromTarget;

	private T fromValue;
	private bool hasFromValue;

	public T FromValue
	{
		get { return fromValue; }
		set
		{
			fromValue = value;
			hasFromValue = true;
		}
	}

	protected bool UseFromValue
	{
		get { return hasFromValue && !IsFromTarget; }
	}

	protected ValueOperation(GameObject target, float duration)
		: base(target, duration)
	{
	}
}

public class AlphaOperation : ValueOperation<float>
{
	public AlphaOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenAlpha tween = TweenAlpha.Begin(target, Duration, ToValue);
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

public class PosXOperation : ValueOperation<float>
{
	public PosXOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenX tween = TweenX.Begin(target, Duration, ToValue);
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

public class PosYOperation : ValueOperation<float>
{
	public PosYOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenY tween = TweenY.Begin(target, Duration, ToValue);
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

public class PositonOperation : ValueOperation<Vector3>
{
	public PositonOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenPosition tween = TweenPosition.Begin(target, Duration, ToValue);
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

public class ScaleOperation : ValueOperation<Vector3>
{
	public ScaleOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenScale tween = TweenScale.Begin(target, Duration, ToValue);
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

/// <summary>Tweens the local euler angles.</summary>
public class RotationOperation : ValueOperation<Vector3>
{
	public RotationOperation(GameObject target, float duration) : base(target, duration) { }

	protected override UITweener createTween()
	{
		TweenRotation tween = TweenRotation.Begin(target, Duration, Quaternion.Euler(ToValue));
		tween.to = ToValue;
		if (UseFromValue)
			tween.from = FromValue;
		return tween;
	}
}

/// <summary>
/// Plays an effect: puts a copy of the prefab under the parent and, after the duration, removes it
/// and completes. A missing prefab completes at once.
/// </summary>
public class FXOperation : IOperation
{
	private GameObject parent;
	private GameObject prefab;
	private float duration;
	private GameObject instance;
	private float elapsed;
	private bool isRunning;
	private Action<IOperation> callback;

	public FXOperation(GameObject parent, GameObject prefab, float duration)
	{
		this.parent = parent;
		this.prefab = prefab;
		this.duration = duration;
	}

	public bool IsRunning
	{
		get { return isRunning; }
	}

	public void Execute(Action<IOperation> onComplete = null)
	{
		Stop();
		callback = onComplete;
		if (prefab == null || parent == null)
		{
			Finish();
			return;
		}
		instance = NGUITools.AddChild(parent, prefab);
		elapsed = 0f;
		isRunning = true;
		Singleton<TickManager>.Instance.AddUpdateHandler(Tick, (int)TickManager.TickType.UI, false);
	}

	private void Tick(float delta)
	{
		elapsed += delta;
		if (elapsed >= duration)
			Finish();
	}

	public void Stop()
	{
		Clean();
		callback = null;
	}

	private void Finish()
	{
		Action<IOperation> temp = callback;
		Clean();
		callback = null;
		if (temp != null)
			temp(this);
	}

	private void Clean()
	{
		if (isRunning)
			Singleton<TickManager>.Instance.RemoveUpdateHandler(Tick);
		isRunning = false;
		if (instance != null)
		{
			NGUITools.Destroy(instance);
			instance = null;
		}
	}
}
