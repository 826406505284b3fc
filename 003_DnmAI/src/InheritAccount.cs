/*
 * Lets a player take over another account by entering its account name and password. Both fields
 * are cleared on each show, and the start button is enabled only while both are non-empty; the
 * click handler checks this again before sending. The request pairs the entered credentials with
 * this device's unique identifier and goes to the login server. When an InheritOthersAccountRes
 * comes back, the page closes and shows a message chosen by the result value.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Login;

public class InheritAccount : UIViewContainer
{
	public UIButton btnStartGame;
	
	public UIButton btnClose;
	
	public UIInput inputAccount;
	
	public UIInput inputPassword;
	
	public override string Title
	{
		get { return ConstDataUtil.GetUIText(375); }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		UIEventListener.Get (btnStartGame.gameObject).onClick += OnStartGameClick;
		UIEventListener.Get (btnClose.gameObject).onClick += OnCloseClick;
		EventDelegate.Add (inputAccount.onChange, InputHandler);
		EventDelegate.Add (inputPassword.onChange, InputHandler);
	}
	
	protected override void OnShow (object info)
	{
		inputAccount.value = string.Empty;
		inputPassword.value = string.Empty;
		// Running the handler here sets the button state to match the fields that were just
		// cleared.
		InputHandler ();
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
	
	protected override void OnShowLater ()
	{
	}
	
	void InputHandler ()
	{
		if (string.IsNullOrEmpty (inputAccount.value) || string.IsNullOrEmpty (inputPassword.value)) {
			btnStartGame.isEnabled = false;
		} else {
			btnStartGame.isEnabled = true;
		}
	}

    void OnStartGameClick(GameObject go)
    {
        if (string.IsNullOrEmpty (inputAccount.value) || string.IsNullOrEmpty (inputPassword.value)) {
            return;
        }
        
        InheritOthersAccountReq request = new InheritOthersAccountReq ();
        // The request names this device as the new device for the account.
        request.NewDeviceAccount = SystemInfo.deviceUniqueIdentifier;
        request.Account = inputAccount.value;
        request.Password = inputPassword.value;
        Singleton<LoginServerService>.Instance.SendCommand (request, delegate(ServerServiceEvent evt) {
            if (evt != null) {
                var res = evt.data as InheritOthersAccountRes;
                // If the event is null or the response is of another type, the page stays open and
                // no message is shown.
                if (res is InheritOthersAccountRes) {
                    Singleton<UIManager>.Instance.Close (UIName.InheritAccount, false);
                    DNMTools.ShowMessage ((int)res.iResultValue);
                }
            }
        });
    }
	void OnCloseClick (GameObject go)
	{
		Singleton<UIManager>.Instance.Close (UIName.InheritAccount, false);
	}
}
