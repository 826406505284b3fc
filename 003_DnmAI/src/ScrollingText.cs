/*
 * Label that loops long text as a marquee. Setting Text triggers a single redraw. If the printed
 * width exceeds ScrollLimit, two tweens alternate, each one's finish callback starting the other:
 * a slide left out of the clip region, then a fade back in at NonScrollPos. Shorter text stops any
 * running tween and stays at NonScrollPos.
 */
using UnityEngine;


public class ScrollingText : UIComponent
{
    public float TimePerText = 0.5f;
    public float ScrollLimit = 500f;
    public UIPanel clippanel;
    public UILabel scrolingLabel;
    public Vector3 NonScrollPos = new Vector3(-280, 0, 0);
    public float Delay = 1f;
  
    private Vector3 OriginalPos;
    private bool isUpdateItem;
    private string scrolingText;
    public string Text
    {
        get { return scrolingText; }
        set
        {
            scrolingText = value;
            isUpdateItem = true;
            Invalidate(false);
        }
    }
   
    UITweener currentTweener;
    protected override void Initialize()
    {
        scrolingLabel.text = string.Empty; 
        // Records the label's starting position; the slide's end point is computed from it, not
        // from NonScrollPos.
        OriginalPos = new Vector3(scrolingLabel.transform.localPosition.x, scrolingLabel.transform.localPosition.y, scrolingLabel.transform.localPosition.z);
    }

    protected override void Redraw()
    {
        if (isUpdateItem)
        {
            isUpdateItem = false;

            scrolingLabel.text = scrolingText;

            if (scrolingLabel.printedSize.x > ScrollLimit)
            {
                scrolingLabel.transform.localPosition = NonScrollPos;

                ShowTextEndHandler();
            }
            else
            {
                if (currentTweener != null)
                {
                    currentTweener.enabled = false;
                }
                scrolingLabel.transform.localPosition = NonScrollPos;
            }
        }
    }
    void HideTextEndHandler()
    {
        ShowText(ShowTextEndHandler);
    }
    void ShowTextEndHandler()
    {
        HideText(HideTextEndHandler);
    }
    void HideText(EventDelegate.Callback callback)
    {
        if (currentTweener != null)
        {
            currentTweener.enabled = false;
        }
        // Duration grows with the character count: at the default 0.5 seconds per character, a
        // 40-character text slides for 20 seconds, after the 1-second Delay.
        float duration = TimePerText * (scrolingText.Length);
        // End x is the original x minus the printed width and the clip width; for example, x 0
        // with text 600 wide and a clip 500 wide gives -1100.
        Vector3 endPos = new Vector3(OriginalPos.x - (scrolingLabel.printedSize.x + clippanel.finalClipRegion.z), OriginalPos.y, OriginalPos.z);
        TweenPosition tp = TweenPosition.Begin(scrolingLabel.gameObject, duration, endPos);
        tp.from = NonScrollPos;
        tp.delay = Delay;
        // Sampling at 0 puts the label at the start pose at once instead of waiting for the first
        // tween update.
        tp.Sample(0, false);
        EventDelegate.Set(tp.onFinished, callback);
        currentTweener = tp;

    }
    void ShowText(EventDelegate.Callback callback)
    {
        if (currentTweener != null)
        {
            currentTweener.enabled = false;
        }
        scrolingLabel.transform.localPosition = NonScrollPos;       
        TweenAlpha ta = TweenAlpha.Begin(scrolingLabel.gameObject, 0.5f, 1);
        ta.from = 0;
        ta.Sample(0, false);
        // EventDelegate.Set replaces any earlier finish callback, so each tween has only the next
        // step attached.
        EventDelegate.Set(ta.onFinished, callback);
        currentTweener = ta;
    } 

    protected override void Destroy()
    {
    }

}
