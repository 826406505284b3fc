/*
 * Lets the player set a password for passing this account to another device, and shows the account
 * name and when the inheritance expires. Show opens the Loading page and requests the account info
 * from the login server before the base show runs; the reply fills the account label and calls
 * UpdateTimeLabel. The confirm button needs both fields filled and matching, and today's server
 * date must differ from the day of expiry minus CommonData.inheritExpireTime. Confirming asks
 * first in a CheckBox popup, then sends the password with the device identifier and game token,
 * and the reply's expiry time refreshes the labels.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Login;
using System;
using DivinaMProtocol.Common;

public class SetInheritanceAccount : UIViewContainer
{
    public UILabel labelMyInheritanceAccount;

    public UILabel labelExpireTime;

    public UILabel labelNotice;

    public UIButton btnConfirm;

    public UIInput inputPassword;

    public UIInput inputPasswordConfirm;

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(888); }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnConfirm.gameObject).onClick += OnConfirmClick;
        EventDelegate.Add(inputPassword.onChange, InputHandler);
        EventDelegate.Add(inputPasswordConfirm.onChange, InputHandler);
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading, null);
        // UpdateTimeLabel reruns InputHandler, so the button state follows the received expiry
        // whenever this reply arrives, even after OnShow has already run.
        Singleton<LoginServerService>.Instance.SendCommand(new InheritanceAccountInfoReq() { Token = Singleton<GameServerService>.Instance.Token }, evt =>
        {
            if (evt != null)
            {
                InheritanceAccountInfoRes res = evt.data as InheritanceAccountInfoRes;
                if(res != null)
                {
                    labelMyInheritanceAccount.text = res.Account;
                    UpdateTimeLabel(res.InheritanceExpireTime);
                }
            }
        });
        base.Show(data, callback, useTransition);
    }

    protected override void OnShow(object info)
    {
        InputHandler();
    }

    protected override void OnHide()
    {
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }

    protected override void OnShowLater()
    {
    }

    /// <summary>
    /// Expiry as a Unix timestamp. It is 0 until a reply sets it, and 0 is treated as having no
    /// expiry.
    /// </summary>
    int mExpireTime;

    public void UpdateTimeLabel(int expireTime)
    {
        mExpireTime = expireTime;
        // With no expiry, the notice is hidden, the time label is emptied and both password fields
        // are enabled.
        if (mExpireTime == 0)
        {
            NGUITools.SetActive(labelNotice.gameObject, false);
            labelExpireTime.text = string.Empty;
            inputPassword.enabled = true;
            inputPasswordConfirm.enabled = true;
        }
        else
        {
            NGUITools.SetActive(labelNotice.gameObject, true);
            DateTime expireTimeDateTime = ServerTime.UnixTimeStampToDateTime(mExpireTime);
            labelExpireTime.text = ConstDataUtil.GetUIText(894, expireTimeDateTime.Year, expireTimeDateTime.Month, expireTimeDateTime.Day, expireTimeDateTime.Hour, expireTimeDateTime.Minute);
            // The start day is the expiry minus inheritExpireTime. For example, an expiry of
            // 1000000 with inheritExpireTime 86400 gives 913600. On that month and day, both
            // password fields are disabled.
            int startExpireDateTime = mExpireTime - CommonData.inheritExpireTime;
            DateTime startExpireTimeDateTime = ServerTime.UnixTimeStampToDateTime(startExpireDateTime);
            // The check compares only the month and day against ServerTime.Date.
            if (startExpireTimeDateTime.Month == ServerTime.Date.Month && startExpireTimeDateTime.Day == ServerTime.Date.Day)
            {
                inputPassword.enabled = false;
                inputPasswordConfirm.enabled = false;
            }
        }
        InputHandler();
    }


    void InputHandler()
    {
        if (string.IsNullOrEmpty(inputPassword.value) || string.IsNullOrEmpty(inputPasswordConfirm.value))
        {
            btnConfirm.isEnabled = false;
        }
        else
        {
            // This repeats the start-day test from UpdateTimeLabel, so confirming is blocked on
            // the same day the fields are disabled.
            int startExpireDateTime = mExpireTime - CommonData.inheritExpireTime;
            DateTime startExpireTimeDateTime = ServerTime.UnixTimeStampToDateTime(startExpireDateTime);
            if (startExpireTimeDateTime.Month == ServerTime.Date.Month && startExpireTimeDateTime.Day == ServerTime.Date.Day)
            {
                btnConfirm.isEnabled = false;
                return;
            }
            // The passwords must be equal as exact, case-sensitive strings.
            if (inputPassword.value != inputPasswordConfirm.value)
            {
                btnConfirm.isEnabled = false;
            }
            else
            {
                btnConfirm.isEnabled = true;
            }
        }
    }

    void ConfirmInherit(GameObject go)
    {
        SetInheritanceAccountPasswordReq req = new SetInheritanceAccountPasswordReq();
        // Account is set to this device's identifier, not to a name the user typed.
        req.Account = SystemInfo.deviceUniqueIdentifier;
        req.Password = inputPassword.value;
        req.Token = Singleton<GameServerService>.Instance.Token;
        Singleton<LoginServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt != null)
            {
                SetInheritanceAccountPasswordRes res = evt.data as SetInheritanceAccountPasswordRes;
                if (res != null)
                {
                    // The returned expiry updates the notice, the time label and the field states.
                    UpdateTimeLabel(res.InheritanceExpireTime);
                }
            }
        });
    }

    void OnConfirmClick(GameObject go)
    {
        // Empty fields end the click silently, and mismatched passwords show message 183; the
        // start-day test is not repeated here.
        if (string.IsNullOrEmpty(inputPassword.value) || string.IsNullOrEmpty(inputPasswordConfirm.value))
        {
            return;
        }
        if (inputPassword.value != inputPasswordConfirm.value)
        {
            DNMTools.ShowMessage(183);
            return;
        }

        ButtonParam yes = new ButtonParam();
        yes.buttonText = ConstDataUtil.GetUIText(183);
        // Only the yes button has a callback, so choosing no sends nothing.
        yes.buttonCallback = ConfirmInherit;

        ButtonParam no = new ButtonParam();
        no.buttonText = ConstDataUtil.GetUIText(8);

        MessageBoxShower shower = new MessageBoxShower(ConstDataUtil.GetUIText(995), new ButtonParam[] { yes, no });
        Singleton<UIManager>.Instance.Popup(UIName.CheckBox, shower);
    }

}
