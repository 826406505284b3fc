/*
 * Serial code redemption view. The confirm button and its label colour follow the input, grey and
 * disabled when it is empty and white and enabled when it holds text, unless a serial-number block
 * is recorded. FixedUpdate copies PlayerDataModule.IsBlockSerialNumber into IsButtonLock and the
 * button state whenever the flag changes. Confirming sends the entered code, shows the reply's
 * result value as a message, and either clears the block or records one failed input.
 */
using DivinaMProtocol;

using UnityEngine;


using DivinaMProtocol.Common;
using Galnevia.Common;

public class ExchangeCodeController : UIViewContainer
{
    public UIButton btnConfirm;
    public UIInput inputSerialNumber;
    public UILabel labelConfirm;
    private bool IsButtonLock = false;

    #region implemented abstract members of UIViewContainer

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(375);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnConfirm.gameObject).onClick += OnConfirmClick;
        EventDelegate.Add(inputSerialNumber.onChange, InputHandler);
    }

    protected override void OnShow(object info)
    {
        // Refreshes the button from the current text each time the view is shown.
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

    #endregion

    void FixedUpdate()
    {
        // Acts only when the flag changes, so the text-based state set by InputHandler is not
        // overwritten every frame; on a change the button follows the block flag alone, without
        // looking at the text.
        if (IsButtonLock != ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber)
        {
            IsButtonLock = ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber;
            btnConfirm.isEnabled = !ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber;
        }
    }

    void InputHandler()
    {
        // Empty input always disables the button; filled input enables it only while no lock is
        // recorded and otherwise leaves the button and colour as they were.
        if(string.IsNullOrEmpty(inputSerialNumber.text))
        {
            btnConfirm.isEnabled = false;
            labelConfirm.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        else if (!IsButtonLock)
        {
            btnConfirm.isEnabled = true;
            labelConfirm.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    void OnConfirmClick(GameObject go)
    {
        SerialNumberExchangeReq req = new SerialNumberExchangeReq();
        req.serialNumber = inputSerialNumber.text;

        Singleton<GameServerService>.Instance.SendCommand(req, (ServerServiceEvent evt) => {
            // Null replies and replies of any other type are ignored.
            if (evt != null && evt.data is SerialNumberExchangeRes)
            {
                SerialNumberExchangeRes rsp = evt.data as SerialNumberExchangeRes;
                DNMTools.ShowMessage((int)rsp.iResultValue);
                // Result 2500 clears the block flag; every other result counts as one failed input
                // through AddErrorInput.
                if ((int)rsp.iResultValue == 2500)
                {
                    ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber = false;
                }
                else
                {
                    ModuleBase<PlayerDataModule>.Instance.AddErrorInput(1);
                }
            }
        });
    }
}
