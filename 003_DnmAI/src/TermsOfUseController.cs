/*
 * Terms-of-use popup: the confirm button is enabled only while the checkbox is ticked. On confirm
 * it stores a PlayerPrefs flag, closes itself and runs the callback passed as the show info. Link
 * clicks in the text open the linked URL.
 */
using UnityEngine;
using System;

public class TermsOfUseController : UIViewContainer
{
    [SerializeField]
    private UILinkLabel contextField;
    [SerializeField]
    private UIToggle checkBox;
    [SerializeField]
    private DNMButton confirmBtn;

    /// <summary>
    /// Set from the show info; a payload that is not an Action leaves it null.
    /// </summary>
    private Action callback;

    public override string Title
    {
        get { return name; }
    }

    protected override void Start()
    {
        EventDelegate.Add(checkBox.onChange, CheckBtnClickHandler);
        EventDelegate.Add(confirmBtn.onClick, ConfirmBtnClickHandler);

        // The body is UI text 988 with a link built from UI text 987 and Config.TermsOfUseUrl.
        contextField.Text = ConstDataUtil.GetUIText(988, UILinkLabel.FormatLink(ConstDataUtil.GetUIText(987), Config.TermsOfUseUrl));
        contextField.ClickLinkEvent += ContextClickHandler;

        checkBox.value = false;
        base.Start();
    }

    protected override void OnShow(object info)
    {
        callback = info as Action;
    }

    private void CheckBtnClickHandler()
    {
        confirmBtn.isEnabled = checkBox.value;
    }

    private void ConfirmBtnClickHandler()
    {
        PlayerPrefs.SetInt("TermsOfUseCheckedNameLoginController", 1);

        UIManager.Instance.Close(this, false);

        // The callback is cleared before it is invoked, so a second confirm cannot run it again.
        var temp = callback;
        callback = null;

        if (temp != null)
            temp();
    }

    private void ContextClickHandler(string url)
    {
        // Empty or null URLs are ignored.
        if (!string.IsNullOrEmpty(url))
            Application.OpenURL(url);
    }
}
