// Replaces the NGUI toolkit's scripts (no drawing): buttons, toggle, input field, progress bar,
// slider and scroll bar. They react to the event messages UICamera sends (OnClick, OnPress, ...)
// and run their EventDelegate lists.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Tints the target widget by state (normal, hover, pressed, disabled) with a colour tween.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Start()
	{
		if (!mInitDone) OnInit();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) OnHover(UICamera.hoveredObject == gameObject);
	}

	protected virtual void OnDisable()
	{
		if (mInitDone && tweenTarget != null)
		{
			SetState(State.Normal, true);
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.value = mDefaultColor;
				tc.enabled = false;
			}
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		if (tweenTarget == null) return;
		if (isPressed) SetState(State.Pressed, false);
		else if (UICamera.currentTouch != null && UICamera.currentTouch.current == gameObject) SetState(State.Hover, false);
		else SetState(State.Normal, false);
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled && tweenTarget != null) SetState(State.Pressed, false);
	}

	protected virtual void OnDragOut()
	{
		if (isEnabled && tweenTarget != null) SetState(State.Normal, false);
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	public void UpdateColor(bool instant)
	{
		if (tweenTarget == null) return;
		Color c;
		switch (mState)
		{
			case State.Hover: c = hover; break;
			case State.Pressed: c = pressed; break;
			case State.Disabled: c = disabledColor; break;
			default: c = mDefaultColor; break;
		}
		TweenColor tc = TweenColor.Begin(tweenTarget, duration, c);
		if (instant && tc != null)
		{
			tc.value = tc.to;
			tc.enabled = false;
		}
	}
}

/// <summary>
/// A button: OnClick runs its onClick list (with UIButton.current set) while enabled; the sprite
/// changes with the state.
/// </summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public bool dragHighlight = false;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public bool pixelSnap = false;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	UISprite mSprite;
	string mNormalSprite;

	/// <summary>Enabled and with an enabled collider; setting it switches the collider.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			// Only a 3D Collider is checked in this stub, so a button whose only collider is a
			// Collider2D reads as disabled. NGUI also counts an enabled Collider2D.
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
			else enabled = value;
		}
	}

	public string normalSprite
	{
		get
		{
			if (!mInitDone) OnInit();
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	protected override void OnEnable()
	{
		if (isEnabled)
		{
			if (mInitDone) OnHover(UICamera.hoveredObject == gameObject);
		}
		else SetState(State.Disabled, true);
	}

	protected override void OnDragOver()
	{
		if (isEnabled && (dragHighlight || UICamera.currentTouch == null || UICamera.currentTouch.pressed == gameObject))
			base.OnDragOver();
	}

	protected override void OnDragOut()
	{
		if (isEnabled && (dragHighlight || UICamera.currentTouch == null || UICamera.currentTouch.pressed == gameObject))
			base.OnDragOut();
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}

	public override void SetState(State state, bool immediate)
	{
		base.SetState(state, immediate);
		switch (state)
		{
			case State.Normal: SetSprite(mNormalSprite); break;
			case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite); break;
			case State.Pressed: SetSprite(string.IsNullOrEmpty(pressedSprite) ? mNormalSprite : pressedSprite); break;
			case State.Disabled: SetSprite(string.IsNullOrEmpty(disabledSprite) ? mNormalSprite : disabledSprite); break;
		}
	}

	protected void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
		{
			mSprite.spriteName = sp;
			if (pixelSnap) mSprite.MakePixelPerfect();
		}
	}
}

/// <summary>A check box: a click flips its value; toggles of one group (not 0) are exclusive.</summary>
public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	protected virtual void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			foreach (UIToggle cb in list.ToArray())
				if (cb != this && cb.group == group) cb.Set(false);
		}
		mIsActive = state;
		// The check sprite's alpha jumps straight to 1 or 0 in this stub, whereas NGUI fades it
		// with a short alpha tween unless the change is instant.
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		if (current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

/// <summary>A text field: keeps its value, shows it (or the default text) on its label, runs onChange and onSubmit.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	protected string mDefaultText;
	bool mDoInit = true;

	protected void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label != null && mDefaultText == null) mDefaultText = label.text;
	}

	protected virtual void Start() { Init(); UpdateLabel(); }

	public string defaultText
	{
		get
		{
			Init();
			return mDefaultText;
		}
		set
		{
			Init();
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue ?? ""; }
		set
		{
			Init();
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value) { if (selection == this) selection = null; }
			else selection = this;
		}
	}

	public void Submit()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	protected void ExecuteOnChange()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}

	public void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}

	/// <summary>
	/// This stub only records selection in the static selection field and never reads typed text.
	/// NGUI feeds keyboard input into the selected field.
	/// </summary>
	protected virtual void OnSelect(bool isSelected) { this.isSelected = isSelected; }
}

/// <summary>A bar whose value goes from 0 to 1; changes run onChange with UIProgressBar.current set.</summary>
public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			float before = this.value;
			mValue = val;
			if (before != this.value)
			{
				ForceUpdate();
				if (current == null && EventDelegate.IsValid(onChange))
				{
					current = this;
					try { EventDelegate.Execute(onChange); }
					finally { current = null; }
				}
			}
		}
	}

	public float alpha
	{
		get
		{
			if (foregroundWidget != null) return foregroundWidget.alpha;
			if (backgroundWidget != null) return backgroundWidget.alpha;
			return 1f;
		}
		set
		{
			if (foregroundWidget != null) foregroundWidget.alpha = value;
			if (backgroundWidget != null) backgroundWidget.alpha = value;
		}
	}

	protected void Start()
	{
		OnStart();
		if (current == null && onChange != null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
		ForceUpdate();
	}

	protected virtual void OnStart() { }

	/// <summary>A filled foreground sprite shows the value as its fill amount.</summary>
	public virtual void ForceUpdate()
	{
		// Only a filled foreground sprite follows the value in this stub. The thumb and any other
		// kind of foreground stay as they are, whereas NGUI also resizes such a foreground and
		// moves the thumb to match the value.
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = value;
	}
}

/// <summary>
/// In this stub no press or drag on the bar changes the value. NGUI's slider sets the value from
/// the point where the bar is pressed or dragged.
/// </summary>
public class UISlider : UIProgressBar
{
	/// <summary>The value under its older name.</summary>
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}

/// <summary>A scroll bar: a slider with the size of its bar.</summary>
public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize == val) return;
			mSize = val;
			// The new size changes nothing on screen here, because ForceUpdate only fills a filled
			// sprite. NGUI's scroll bar resizes its foreground to the bar size.
			ForceUpdate();
			if (current == null && EventDelegate.IsValid(onChange))
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	protected override void OnStart() { }
}
