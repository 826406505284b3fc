/*
 * Drives a download screen that fetches every asset the AssetManager lists as needing update. One
 * function button switches between a start state and a downloading state by swapping its sprite,
 * label and click handler. A MultiLoader feeds progress to the bar and label, and on completion or
 * stop the asset diff is saved and the Loading view closed; closing during a running download
 * first asks for confirmation.
 */
using UnityEngine;

public class DownloadUIController : UIViewContainer {

	private const string SPRITE_CANCEL = "U_MAIN_010_BUTTON_03";
	
	private const string SPRITE_START = "U_MAIN_010_BUTTON";
	
	public UIButton funcBtn;

	public UISprite funcBtnBackground;

	public UILabel funcBtnLabel;

	public UILabel percetangeField;

	public UIProgressBar progressBar;

	public UIButton closeBtn;
	
	private MultiLoader downloader;
	
	public override string Title {
		get {
			return ConstDataUtil.GetUIText((int)UITextType.SETTING_DOWNLOAD);
		}
	}
	
	protected override void Awake() {
		EventDelegate.Add(closeBtn.onClick,CloseHandler);
		base.Awake();
	}

	protected override void OnShow(object item) {
		StateStart();
	}
	
	protected override void OnHide() {
		StopDownload();
	}
	
	/// <summary>
	/// Calls StateDownloading and then overwrites its sprite, label and handler, so the button ends
	/// in the start state with progress at 0.
	/// </summary>
	private void StateStart() {
		StateDownloading();
		ProgressHandler(0);
		funcBtnBackground.spriteName = SPRITE_START;
		funcBtnLabel.text = ConstDataUtil.GetUIText((int)UITextType.SETTING_DOWNLOAD_RUNABLE);
		UIEventListener.Get(funcBtn.gameObject).onClick = StartHandler;
	}

	private void StateDownloading() {
		funcBtnBackground.spriteName = SPRITE_CANCEL;
		funcBtnLabel.text = ConstDataUtil.GetUIText((int)UITextType.SETTING_DOWNLOAD_RUNNING);
		UIEventListener.Get(funcBtn.gameObject).onClick = CancelHandler;
	}
	
	private void CancelHandler(GameObject go) {
		StopDownload();
		StateStart();
	}
	
	private void StartHandler(GameObject go) {
		// Stops any earlier downloader first so two never run or report at once.
		StopDownload();
		StateDownloading();
		Singleton<UIManager>.Instance.Open(UIName.Loading, true);
		downloader = new MultiLoader();
		downloader.UseLoaderCache = false;
        AssetFileInfo[] list = Singleton<AssetManager>.Instance.ListAllNeedUpdateAssets();
		for (int i = 0, count = list.Length; i < count; ++i) {
			AssetFileInfo info = list[i];
			downloader.AddRelativePath(info.Path, AssetType.BYTES, info.Size);
		}
		downloader.OnProgress += ProgressHandler;
		downloader.OnComplete += DownloadEndHandler;
		downloader.Start(3);
	}
	
	private void ProgressHandler(float progress) {
		progressBar.value = progress;
		// Progress is a 0 to 1 fraction floored to a whole percent, so 0.999 shows 99%.
		percetangeField.text = Mathf.FloorToInt(progress * 100) + "%";
	}
	
	private void DownloadEndHandler() {
		DNMTools.ShowMessage(ConstDataUtil.GetUIText((int)UITextType.SETTING_DOWNLOAD_FINISH));
		Singleton<AssetManager>.Instance.SaveDiff();
		Singleton<UIManager>.Instance.Close(UIName.Loading);
		Singleton<UIManager>.Instance.Close(this);
	}
	
	private void StopDownload() {
		if (downloader == null) {
			return;
		}
		// Handlers are removed before stopping so no late progress or completion reaches the view;
		// SaveDiff also runs on a stop.
		downloader.OnProgress -= ProgressHandler;
		downloader.OnComplete -= DownloadEndHandler;
		downloader.UnloadAndStop();
		downloader = null;
		Singleton<AssetManager>.Instance.SaveDiff();
		Singleton<UIManager>.Instance.Close(UIName.Loading);
	}
	
	private void CloseHandler() {
		// Only a running download asks for confirmation; confirming goes through ConfirmHandler,
		// which stops and closes.
		if (downloader != null && downloader.IsRunning) {
			DNMTools.ShowMessage(ConstDataUtil.GetUIText((int)UITextType.SETTING_DOWNLOAD_ALERT),
			                     ConstDataUtil.GetUIText((int)UITextType.CONFIRM),ConfirmHandler,
			                     ConstDataUtil.GetUIText((int)UITextType.CANCEL));
		}else {
			ConfirmHandler(null);
		}
	}
	
	private void ConfirmHandler(GameObject go) {
		StopDownload();
		Singleton<UIManager>.Instance.Close(this);
	}
}
