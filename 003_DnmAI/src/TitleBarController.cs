/*
 * Shows a page title in TitleField: OnShow writes the show argument converted to a string, and
 * SetTitle replaces it with the given text.
 */
using System;
public class TitleBarController : UIView
{
    public UILabel TitleField;

    protected override void Awake()
    {
        base.Awake();
    }

    public override bool IsTransiting
    {
        get
        {
            return false;
        }
    }

    protected override void OnShow(object info)
    {
        TitleField.text = Convert.ToString(info);
    }

    public void SetTitle(string sText)
    {
        TitleField.text = sText;
    }
}
