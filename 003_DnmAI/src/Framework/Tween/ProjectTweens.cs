/*
 * Tween components for NGUI's UITweener, each driving one value along the straight line from
 * `from` to `to` with the factor UITweener hands to OnUpdate (0 gives `from`, 1 gives `to`). The
 * static Begin helpers start or reuse the component through UITweener.Begin and take the value it
 * shows now as the start. A duration of zero or less jumps to the end value at once. Several types
 * keep their value in a field and raise a callback or event on each change, so callers can follow
 * a number that has no visible property. TweenZ, TweenColorValue and TweenNumberLabel have no
 * Begin, so their caller sets `from` and `to`.
 */
using System;
using UnityEngine;

/// <summary>Tweens the local x position.</summary>
public class TweenX : UITweener
{
	public float from;
	public float to;

	public float value
	{
		get { return transform.localPosition.x; }
		set
		{
			// The position is copied, changed and written back as a whole, since one component of
			// a transform's localPosition cannot be assigned alone.
			Vector3 pos = transform.localPosition;
			pos.x = value;
			transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Example: from 10 and to 30 at factor 0.25 give 10 × 0.75 + 30 × 0.25 = 15.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenX Begin(GameObject go, float duration, float x)
	{
		TweenX comp = UITweener.Begin<TweenX>(go, duration);
		// The start is the current x, so calling Begin again in the middle of a tween carries on
		// from where the object stands instead of snapping back.
		comp.from = comp.value;
		comp.to = x;
		// With no time to run, the end value is applied through Sample(1, true), and the component
		// is disabled so Update drives it no further.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the local y position.</summary>
public class TweenY : UITweener
{
	public float from;
	public float to;

	public float value
	{
		get { return transform.localPosition.y; }
		set
		{
			Vector3 pos = transform.localPosition;
			pos.y = value;
			transform.localPosition = pos;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenY Begin(GameObject go, float duration, float y)
	{
		TweenY comp = UITweener.Begin<TweenY>(go, duration);
		comp.from = comp.value;
		comp.to = y;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the local z position.</summary>
public class TweenZ : UITweener
{
	public float from;
	public float to;

	public float value
	{
		get { return transform.localPosition.z; }
		set
		{
			Vector3 pos = transform.localPosition;
			pos.z = value;
			transform.localPosition = pos;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

/// <summary>Tweens the fill amount of the sprite on the same object.</summary>
public class TweenFill : UITweener
{
	public float from;
	public float to = 1f;

	private UIBasicSprite sprite;

	public float fillAmount
	{
		get
		{
			// The sprite is looked up on first use and kept. With no sprite the read gives 0 and
			// writes change nothing.
			if (sprite == null)
				sprite = GetComponent<UIBasicSprite>();
			return sprite != null ? sprite.fillAmount : 0f;
		}
		set
		{
			if (sprite == null)
				sprite = GetComponent<UIBasicSprite>();
			if (sprite != null)
				sprite.fillAmount = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { fillAmount = from * (1f - factor) + to * factor; }

	public static TweenFill Begin(GameObject go, float duration, float fill)
	{
		TweenFill comp = UITweener.Begin<TweenFill>(go, duration);
		comp.from = comp.fillAmount;
		comp.to = fill;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens a plain number, read through FloatNumber and reported to onUpdate.</summary>
public class TweenFloat : UITweener
{
	public float from;
	public float to;
	public Action<float> onUpdate;

	/// <summary>
	/// A new component starts at 0, so the first Begin on a fresh object counts from 0. A reused
	/// component counts from its last value.
	/// </summary>
	private float floatNumber;

	public float FloatNumber
	{
		get { return floatNumber; }
		set
		{
			floatNumber = value;
			// Every sampled value is reported, including the end value written by a zero-duration
			// Begin.
			if (onUpdate != null)
				onUpdate(value);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { FloatNumber = from * (1f - factor) + to * factor; }

	public static TweenFloat Begin(GameObject go, float duration, float number)
	{
		TweenFloat comp = UITweener.Begin<TweenFloat>(go, duration);
		comp.from = comp.FloatNumber;
		comp.to = number;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens a plain number and raises OnValueChanged with each new value.</summary>
public class TweenFloatValue : UITweener
{
	public float from;
	public float to;

	/// <summary>
	/// Only the stored value moves. Listeners on OnValueChanged apply it wherever it belongs.
	/// </summary>
	private float mValue;

	public event Action<float> OnValueChanged;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			if (OnValueChanged != null)
				OnValueChanged(value);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenFloatValue Begin(GameObject go, float duration, float number)
	{
		TweenFloatValue comp = UITweener.Begin<TweenFloatValue>(go, duration);
		comp.from = comp.value;
		comp.to = number;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens a colour and raises OnValueChanged with each new colour.</summary>
public class TweenColorValue : UITweener
{
	/// <summary>
	/// Both ends default to white, so a tween left unset holds white.
	/// </summary>
	public Color from = Color.white;
	public Color to = Color.white;

	private Color mValue = Color.white;

	public event Action<Color> OnValueChanged;

	public Color value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			if (OnValueChanged != null)
				OnValueChanged(value);
		}
	}

	/// <summary>
	/// Color arithmetic works per channel, alpha included. Example: from white to clear at 0.5
	/// gives (1, 1, 1, 0.5).
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

/// <summary>Tweens the value of the slider (or progress bar) on the same object.</summary>
public class TweenSlider : UITweener
{
	public float from;
	public float to = 1f;

	private UIProgressBar slider;

	public float sliderValue
	{
		get
		{
			// Same lazy lookup as TweenFill. UIProgressBar also covers sliders, which derive from
			// it.
			if (slider == null)
				slider = GetComponent<UIProgressBar>();
			return slider != null ? slider.value : 0f;
		}
		set
		{
			if (slider == null)
				slider = GetComponent<UIProgressBar>();
			if (slider != null)
				slider.value = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { sliderValue = from * (1f - factor) + to * factor; }

	public static TweenSlider Begin(GameObject go, float duration, float value)
	{
		TweenSlider comp = UITweener.Begin<TweenSlider>(go, duration);
		comp.from = comp.sliderValue;
		comp.to = value;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Changes nothing: a timer that fires onFinished after its duration.</summary>
public class TweenNull : UITweener
{
	protected override void OnUpdate(float factor, bool isFinished) { }

	/// <summary>
	/// This is the only Begin here without the zero-duration branch, so the timer's end is left
	/// entirely to UITweener.
	/// </summary>
	public static TweenNull Begin(GameObject go, float duration)
	{
		return UITweener.Begin<TweenNull>(go, duration);
	}
}

/// <summary>Counts the label on the same object from one whole number to another.</summary>
public class TweenNumberLabel : UITweener
{
	public float from;
	public float to;

	private UILabel label;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (label == null)
			label = GetComponent<UILabel>();
		// The label shows whole numbers only. Example: from 0 to 100 at factor 0.333 gives 33.3,
		// shown as "33".
		if (label != null)
			label.text = Mathf.RoundToInt(from * (1f - factor) + to * factor).ToString();
	}
}

/// <summary>Tweens the width of the line drawn by the LineRenderer on the same object.</summary>
public class TweenLineScale : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			// The LineRenderer is fetched on every set and not kept. Without one, only the stored
			// width changes.
			LineRenderer line = GetComponent<LineRenderer>();
			if (line != null)
				line.SetWidth(value, value);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenLineScale Begin(GameObject go, float duration, float width)
	{
		TweenLineScale comp = UITweener.Begin<TweenLineScale>(go, duration);
		comp.from = comp.value;
		comp.to = width;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the local scale of a widget, marking it changed so it is laid out again.</summary>
public class TweenWidgetScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set
		{
			transform.localScale = value;
			// The widget is fetched on every step. On an object without one, only the transform's
			// scale changes.
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.MarkAsChanged();
		}
	}

	/// <summary>
	/// Vector3 interpolation runs per axis. Example: from (1, 1, 1) to (2, 2, 1) at 0.5 gives (1.5,
	/// 1.5, 1).
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenWidgetScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenWidgetScale comp = UITweener.Begin<TweenWidgetScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
