/*
 * Shows a name and password form that is pre-filled from PlayerPrefs when the view wakes and saves
 * both trimmed values on confirm. Both confirm and cancel raise CloseEvent, so a listener can
 * close the panel.
 */
using System;
using UnityEngine;

public class AccountPanelController : UIView
{
    public UIInput nameInput;
    public UIInput passwordInput;
    public UIButton confirmBtn;
    public UIButton cancelBtn;

    public event Action CloseEvent;

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Set(confirmBtn.onClick, ConfirmHandler);
        EventDelegate.Set(cancelBtn.onClick, CancelHandler);

        nameInput.value = PlayerPrefs.GetString("USER_NAME", string.Empty);
        passwordInput.value = PlayerPrefs.GetString("PASSWORD", string.Empty);
    }

    private void ConfirmHandler()
    {
        PlayerPrefs.SetString("USER_NAME", nameInput.value.Trim());
        PlayerPrefs.SetString("PASSWORD", passwordInput.value.Trim());
        // The values are saved before the event fires, so a listener that reads these keys on
        // close sees the new values.
        if (CloseEvent != null)
            CloseEvent();
    }

    private void CancelHandler()
    {
        if (CloseEvent != null)
            CloseEvent();
    }
}
