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
public class FXOperation : NcEffectOperation
{
	public FXOperation(GameObject parent, GameObject prefab, float duration)
		: base(parent, prefab, duration)
	{
	}
}
