/*
 * Extends the UI button with a press-shrink tween, a click sound, a global click event and a drag
 * guard. The first OnEnable records the default scale. OnPress tweens between 0.9 and that scale
 * and stores the press point. OnClick drops the click when the release point has moved too far
 * from it.
 */
using UnityEngine;
public class DNMButton : UIButton {

    /// <summary>
    /// Largest distance between the press and release points, in the units UIHelper.ScreenToWorld
    /// returns, that still counts as a click.
    /// </summary>
    private const int minDistance = 50;
    public string clickSoundName = "SHARE_SOUND_01";

    private Transform cachedTrans;
    private Vector3 defaultScale;
    private bool isStarted;
    private Vector3 pressPos;
    

    protected override void OnEnable()
    {
        if (!isStarted)
        {
            // Runs once per component, so the scale captured on the first enable is the one every
            // later tween returns to.
            isStarted = true;
            Init();
        }

        base.OnEnable();
    }

    public virtual void Reset()
    {
        hover = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        pressed = hover;
        disabledColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
    }

    protected override void OnDisable()
    {
        // 重置
        TweenScale scale = GetComponent<TweenScale>();
        if (scale != null)
        {
            // Snaps a tween cut short by disabling back to the default scale, so the button does
            // not come back shrunk.
            scale.value = defaultScale;
            scale.enabled = false;
        }

        base.OnDisable();
    }

    protected override void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            if (isPressed)
            {
                TweenScale.Begin(gameObject, 0.2f, new Vector3(0.9f, 0.9f));
            }
            else
            {
                TweenScale.Begin(gameObject, 0.2f, defaultScale);
            }
        }
        // Recorded even while disabled, because OnClick checks the distance before it checks
        // isEnabled.
        if (isPressed)
            pressPos = UIHelper.ScreenToWorld(UICamera.lastTouchPosition, cachedTrans);

        base.OnPress(isPressed);

    }

    protected override void OnHover(bool isOver)
    {
        if (Application.isPlaying)
        {
            TweenScale.Begin(gameObject, 0.2f, defaultScale);
        }

        base.OnHover(isOver);
    }

    protected override void OnClick()
    {
        Vector3 currentPos = UIHelper.ScreenToWorld(UICamera.lastTouchPosition, cachedTrans);
        // Example: a press at (0,0) and a release at (60,0) give 60 > 50, so no event, no sound
        // and no base click happen.
        if (Vector2.Distance(currentPos, pressPos) > minDistance)
            return;

        if (isEnabled)
        {
			GameEventManager.DispatchEvent(new UIEvent("buttonClickUIEvent", this));
        }

        if (!string.IsNullOrEmpty(clickSoundName)) DNMTools.PlaySound(clickSoundName);

        base.OnClick();
    }

    private void Init()
    {
        cachedTrans = transform;
        defaultScale = cachedTrans.localScale;
    }

}
