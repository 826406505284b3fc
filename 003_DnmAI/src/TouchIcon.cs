using System;
using UnityEngine;

public class TouchIcon : AbstractPopupIcon
{
	public UISpriteAnimation spriteAnimation;
	
	private Action<AbstractPopupIcon> callback;

	/// <summary>
	/// Duration and data are ignored; the icon lives exactly as long as one run of the sprite
	/// animation.
	/// </summary>
	public override void Show (object data, float duration, Action<AbstractPopupIcon> callback = null)
	{
		this.callback = callback;
		spriteAnimation.enabled = true;
		spriteAnimation.Reset();
		// Any earlier subscription is removed first, so each Show leaves exactly one subscription and
		// repeated shows do not stack callbacks.
		spriteAnimation.onFinished -= FinishHandler;
		spriteAnimation.onFinished += FinishHandler;
	}
	
	private void FinishHandler (UnityEngine.GameObject go)
	{
		spriteAnimation.onFinished -= FinishHandler;
		if (callback != null)
		{
			callback.Invoke(this);
		}
	}

	public override void Clean ()
	{
		// Only stops the animation; a pending finish handler stays subscribed if cleaned before
		// the animation ends.
		spriteAnimation.enabled = false;
	}
}
