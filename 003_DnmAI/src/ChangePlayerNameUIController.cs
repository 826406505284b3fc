/*
 * Screen for picking a new player name. The confirm button is enabled only while the input holds
 * text. A click runs a dirty-word check and then sends a change-name request to the game server.
 * The reply's result code is shown as a message and the previous page is reopened. The cached
 * player name changes only when that code is 2300.
 */
using UnityEngine;

public class ChangePlayerNameUIController : UIViewContainer {

    public UIButton btnConfirm;
	
	public UIInput inputName;
	
	
	public override string Title 
	{
        get { return ConstDataUtil.GetUIText(928); }
	}
	
	
	protected override void Awake ()
	{
		base.Awake ();

        UIEventListener.Get(this.btnConfirm.gameObject).onClick += this.OnConfirmClick;
        EventDelegate.Add(inputName.onChange, InputHandler);
		// In NGUI, a character limit of 0 means the input has no length cap.
		this.inputName.characterLimit = 0;
	}
	
	
    protected override void OnShow(object info)
	{
		this.inputName.text = string.Empty;
        // Calling the handler directly makes the button state match the just-cleared field, so
        // confirm starts disabled each time the screen opens.
        InputHandler();
	}
	
	
	protected override void OnHide ()
	{
	
	}
	
	
	protected override void OnHideLater ()
	{
	
	}
	
	
	protected override void OnReset ()
	{
	}
	
    protected override void OnShowLater()
    {
    }

    void InputHandler()
    {
        if (string.IsNullOrEmpty(inputName.text))
        {
            btnConfirm.isEnabled = false;
        }
        else
        {
            btnConfirm.isEnabled = true;
        }
    }

    void OnConfirmClick(GameObject go)
    {
        string name = inputName.text;
        if (string.IsNullOrEmpty(name))
            return;
        // A name that fails the dirty-word check shows text 570 and sends nothing.
        if (ConstDataUtil.CheckDirtyName(name))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(570));
            return;
        }
        DivinaMProtocol.Common.ChangeNameReq request = new DivinaMProtocol.Common.ChangeNameReq()
            {
                Name = name
            };
        Singleton<GameServerService>.Instance.SendCommand(request, (evt) =>
            {
                DivinaMProtocol.Common.ChangeNameRes response = evt.data as DivinaMProtocol.Common.ChangeNameRes;
                // A reply of any other type is ignored, and the page stays open.
                if (response != null)
                {
                    if ((int)response.iResultValue == 2300)
                    {
                        // This uses the name captured before sending, not the input's current
                        // text.
                        ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name = name;
                    }
                    DNMTools.ShowMessage((int)response.iResultValue);
                    Singleton<UIManager>.Instance.OpenPrevPage();
                }
            });
    }
}
