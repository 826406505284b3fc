/*
 * Shows a count badge. Setting Count stores the value and calls Invalidate(false), and Redraw then
 * fills the label and sets the background fade. A positive count fades the background in, zero or
 * less fades it out when IsHideZero is set, and otherwise the label shows "0".
 */
using UnityEngine;

public class CountHint : UIComponent
{
    public UILabel CountField;
    public UISprite Background;
    public bool IsHideZero = true;
    public float TweenDuration = 0.5f;

    //-1 != 0 表示红点未赋值
    private int count = -1;
    public int Count
    {
        get { return count; }
        set
        {
            // Because count starts at -1, the first assignment of 0 still differs and triggers a
            // redraw.
            if (count == value) return;
            count = value;
            Invalidate(false);
        }
    }

    protected override void Initialize()
    {

    }

    protected override void Redraw()
    {
        if (count > 0)
        {
            CountField.text = count.ToString();
            TweenAlpha.Begin(Background.gameObject,TweenDuration,1f);
        }
        else if (IsHideZero)
        {
            CountField.text = string.Empty;
            TweenAlpha.Begin(Background.gameObject,TweenDuration, 0f);
        }
        else
        {
            // Negative counts, including the initial -1, also reach this branch and show "0", and
            // the background alpha is left as it was.
            CountField.text = "0";
        }
    }

    protected override void Destroy()
    {
        
    }
}
