/*
 * Extends UIWebView so pages load with the server token and the frame's x scale as name=value
 * parameters. A "/error" message from the page opens a retry/cancel box. The component is disabled
 * while that box is shown; either button re-enables it, and retry also refreshes the page.
 */
using UnityEngine;

public class DNMWebView : UIWebView {

	private const string PARAM_TOKEN = "token";
	private const string PARAM_FRAMEWIDTH = "frameWidth";

	public void LoadURLWithToken(string url)
	{
		// The token is URL-escaped; the frame width is the transform's local x scale.
		LoadURL(url, new string[]{string.Format("{0}={1}", PARAM_TOKEN, WWW.EscapeURL(Singleton<GameServerService>.Instance.Token)), string.Format("{0}={1}", PARAM_FRAMEWIDTH, this.cachedTransform.localScale.x)});
	}

    protected override void MessageHandler(WebMediatorMessage message)
    {
        if (message.path == "/error")
        {
			ShowRetryDialog();
        }
		else
		{
			base.MessageHandler(message);
		}
    }
	
	public void ShowRetryDialog()
	{
		ButtonParam retryParam = new ButtonParam();
		retryParam.buttonText = ConstDataUtil.GetUIText(348);
		retryParam.buttonCallback = this.RetryHandler;
		ButtonParam cancelParam = new ButtonParam();
		cancelParam.buttonText = ConstDataUtil.GetUIText(349);
		cancelParam.buttonCallback = this.RetryCancelHandler;
		this.enabled = false;
		Singleton<UIManager>.Instance.Popup(UIName.CheckBox, new MessageBoxShower(ConstDataUtil.GetUIText(346), new ButtonParam[]{cancelParam, retryParam}), false, false, false);
	}

	private void RetryHandler(GameObject go)
	{
		this.enabled = true;
		this.Refresh();
	}
	
	private void RetryCancelHandler(GameObject go)
	{
		this.enabled = true;
	}
}
