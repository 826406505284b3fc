/*
 * Tutorial text tip that hides its click mark on every show, lets a caller reveal it later, and
 * re-runs the mark's anchor so it takes its position at once.
 */
using UnityEngine;

public class DNMTutorialTip : TutorialTextTip
{
    public GameObject clickMark;
    public UISpriteAnimation clickAnimate;
    UIAnchor anchor;

    void Awake()
    {
        anchor = clickMark.GetComponent<UIAnchor>();
        clickAnimate.ignoreTimeScale = true;
    }

    public override void OnShow(object data, Transform target)
    {
        NGUITools.SetActive(clickMark, false);
        base.OnShow(data, target);
    }

    public void ShowClickMark()
    {
        NGUITools.SetActive(clickMark, true);
        //UIAnchor的Update會先被執行並且不動作，要重新讓UIAnchor執行一次Update使其作用
        anchor.enabled = true;
        anchor.SendMessage("Update");
    }
}
