/*
 * Tweens the color of an Actor3DAvatar on the same object: OnUpdate blends from and to linearly,
 * and the CurrentValue setter pushes each result through ReplaceColor.
 */
using UnityEngine;
using DivinaMProtocol;

public class TweenActorColor : UITweener
{
	public Color from;
	public Color to;


	Actor3DAvatar avatar;

	/// <summary>
	/// Tween's current value.
	/// </summary>
	Color mCurrentValue;

	/// <summary>
	/// Tween's current value.
	/// </summary>
	public Color CurrentValue
	{
		get { return mCurrentValue; }
		protected set{ 
			mCurrentValue = value;
			// The avatar is looked up lazily, and again on each set while it is still missing.
			if( avatar == null )
				avatar = gameObject.GetComponent<Actor3DAvatar>();

			if( avatar != null )
				avatar.ReplaceColor(mCurrentValue);
		}
	}

	public static TweenActorColor Begin(GameObject go, float duration, Color newValue)
	{
		TweenActorColor comp = UITweener.Begin<TweenActorColor>(go, duration);
		comp.from = comp.CurrentValue;
		comp.to = newValue;

		// A zero or negative duration applies the target color at once and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	override protected void OnUpdate(float factor, bool isFinished) { CurrentValue = from * (1f - factor) + to * factor; }
}
