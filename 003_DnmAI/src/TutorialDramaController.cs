/*
 * Runs the opening tutorial scene that ends in character creation. Show loads map 1 into AreaMap,
 * and CheckCreated stays false until the map reports that it has finished. OnShowLater plays a
 * flash FX and, after flashTime seconds, a wake-up chat box. Touching the screen or the skip
 * button hides the chat box and previews area 1, then chains two dramas: the first leads to name
 * entry, the second to actor selection. Confirming an actor sends CreatePlayerReq. On success the
 * controller loads first data, changes scene and marks itself done for ITutorialOperation.
 */
using System;
using UnityEngine;
using Galnevia.Tutorial;
using DivinaMProtocol.Player;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class TutorialDramaController : UIViewContainer, ITutorialOperation
{
	/// <summary>
	/// 白光的 FX 名稱
	/// </summary>
	private const string FX_NAME = "U_MAIN_047_FX_01";
	public AreaMapController2 AreaMap;
	public UIChatBox weakupView;
	public UIButton skipWeakupBtn;
	
	public GameObject touchscreenBtn;

	private bool mapLoaded;
	private AreaController currentArea;

	private bool isDone;
	public SelectActorController SelectActorView;
	public EnterNameController EnterNameView;
	public ActivationCodeController ActivationCodeView;
	
	bool ITutorialOperation.IsDone { get { return isDone; } }
	
	bool ITutorialOperation.IsCancel { get { return false; } }

	/// <summary>
	/// 畫面轉換用的 Fx
	/// </summary>
	private GameObject fx;
	/// <summary>
	/// 畫面轉換用的 FxPrefab
	/// </summary>
	private GameObject fxPrefab;
	
	public float flashTime = 5.2f;

	public override string Title
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Keeps the view counted as not created until ShowMapEndHandler sets mapLoaded.
	/// </summary>
	public override bool CheckCreated()
	{
		return base.CheckCreated() && mapLoaded;
	}
	
	protected override void Awake()
	{
		base.Awake();
		SelectActorView.ConfirmActorEvent += ConfirmActorHandler;
		EnterNameView.ConfirmNameEvent += ConfirmNameHandler;
		EventDelegate.Add(skipWeakupBtn.onClick, WeakupEndHandler);
		UIEventListener.Get(touchscreenBtn).onClick += TouchScreenHandler;
	}

	protected override void OnReset()
	{
		EnterNameView.gameObject.SetActive(false);
		SelectActorView.gameObject.SetActive(false);
		AreaMap.gameObject.SetActive(false);
		weakupView.gameObject.SetActive(false);
		skipWeakupBtn.isEnabled = false;
		skipWeakupBtn.gameObject.SetActive(false);
		touchscreenBtn.SetActive(false);
	}

	public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		base.Show(data, callback, useTransition);
		// Cleared before loading, so CheckCreated waits for this load's ShowEndEvent.
		mapLoaded = false;
		WorldItem item = WorldItem.Create(ConstDataUtil.GetRowData<MAP>(ConstDataTables.MAP, 1));
		item.UpdateState(-1, 0, 0);
		AreaMap.gameObject.SetActive(true);
		AreaMap.ShowEndEvent += ShowMapEndHandler;
		AreaMap.Show(item, null, true);
		ActivationCodeView.gameObject.SetActive(false);
	}
	
	protected override void OnShow(object info)
	{
		AreaMap.gameObject.SetActive(false);			
	}
	
	/// <summary>
	/// 第一次載入此面板時比 OnShow 多呼叫一次，可在此方法做一次性的事。
	/// </summary>
	protected override void OnShowLater()
	{
		fxPrefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(FX_NAME));
		if (fxPrefab != null)
		{
			fx = NGUITools.AddChild(gameObject, fxPrefab);
			fx.AddComponent<FXPlayEndDetector>();
			
			// prefab 上做好的 fx 會被 transform.parent.localScale 影響，
			// 造成顯示不正確,所以要特別同步 prefab 的 transform.scale
			fx.transform.localRotation = fxPrefab.transform.localRotation;
			fx.transform.localScale = fxPrefab.transform.localScale;
			// The chat box waits flashTime seconds, 5.2 by default, so the flash can play first.
			// Clean cancels this timer if the flow finishes earlier.
			Invoke("ShowWeakup", flashTime);
		}
		else
		{
			// Without the FX asset there is nothing to wait for, so the chat box appears at once.
			ShowWeakup();
		}
	}

	private void TouchScreenHandler(GameObject go)
	{
		touchscreenBtn.SetActive(false);
		WeakupEndHandler();
	}

	/// <summary>
	/// Reached from the skip button or the touch button. It shows the map under the chat box before
	/// hiding the box, then plays the map effect once hiding ends.
	/// </summary>
	private void WeakupEndHandler()
	{
		AreaMap.gameObject.SetActive(true);
		weakupView.ShowPageEndEvent -= WeakupEndHandler;
		weakupView.Hide(false, HideWeakupEndHandler);
	}

	private void HideWeakupEndHandler(UIView view)
	{
		ShowMapEffect();
	}
	
	/// <summary>
	/// UIChatBox splits the tip text into pages, and ShowPageEndEvent fires when a page has
	/// finished typing.
	/// </summary>
	private void ShowWeakup()
	{
		skipWeakupBtn.gameObject.SetActive(true);
		skipWeakupBtn.isEnabled = true;
		weakupView.gameObject.SetActive(true);
		weakupView.ShowPageEndEvent += WeakPageEndHandler;
		weakupView.Show(ConstDataUtil.GetTutorialTip(1009));
	}

	private void WeakPageEndHandler()
	{
		weakupView.ShowPageEndEvent -= WeakupEndHandler;

		// Shows the touch prompt and starts its TweenEffect, if it has one, once the page has
		// fully appeared.
		touchscreenBtn.SetActive(true);
		var arrowArrowEft = touchscreenBtn.GetComponent<TweenEffect>();
		if (arrowArrowEft != null)
		{
			arrowArrowEft.Execute();
		}
	}


	private void ShowMapEffect()
	{
		// Input stays blocked while area 1 previews, and ShowCreatePlayer turns it back on. If
		// area 1 is not found, the preview is skipped.
		NGUITools.SetActive(BattleSceneLoader.Instance.gameObject, false);
		UIHelper.UseClick = false;
		currentArea = AreaMap.FindAreaByID(1);
		if (currentArea != null)
		{
			currentArea.Preview(ShowCreatePlayer);
		}
		else
		{
			ShowCreatePlayer();
		}
	}

	private void Done()
	{
		Clean();
		isDone = true;
	}

	private void ShowMapEndHandler(bool success)
	{
		AreaMap.ShowEndEvent -= ShowMapEndHandler;
		mapLoaded = true;
	}

	private void Clean()
	{
		if (currentArea != null)
		{
			currentArea = null;
		}

		// 清除 FX 及其計時器
		if (fx != null)
		{
			NGUITools.Destroy(fx);
			fx = null;
		}
		CancelInvoke();
	}

	protected void ShowCreatePlayer()
	{
		UIHelper.UseClick = true;
		// The drama is looked up right after Popup. If it cannot be found, the handler runs
		// directly so the flow still reaches name entry.
		Singleton<UIManager>.Instance.Popup(UIName.Drama,
			DramaItem.Create(ConstDataUtil.GetIVariable(191)));

		var drama = Singleton<UIManager>.Instance.FindUI(UIName.Drama, false) as DramaController;
		if (drama != null)
		{
			drama.DramaCompleteEvent += EnterNameDramaEndHandler;
		}
		else
		{
			EnterNameDramaEndHandler();
		}
	}

	private void EnterNameDramaEndHandler()
	{
		var drama = Singleton<UIManager>.Instance.FindUI(UIName.Drama, false) as DramaController;
		if (drama != null)
		{
			// Unsubscribing here keeps a later drama completion from reopening name entry.
			drama.DramaCompleteEvent -= EnterNameDramaEndHandler;
		}
		
		NGUITools.SetActive(EnterNameView.gameObject, true);
		Singleton<UIManager>.Instance.Popup(EnterNameView);
	}

	private void ConfirmNameHandler(string name)
	{
		Singleton<UIManager>.Instance.Close(EnterNameView);
		// Stores the name, then plays the second drama before actor selection.
		ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name = name;
		Singleton<UIManager>.Instance.Popup(UIName.Drama,
			DramaItem.Create(ConstDataUtil.GetIVariable(204)));
		var drama = Singleton<UIManager>.Instance.FindUI(UIName.Drama, false) as DramaController;
		if (drama != null)
		{
			drama.DramaCompleteEvent += SelectActorDramaEndHandler;
		}
		else
		{
			SelectActorDramaEndHandler();
		}
	}

	private void SelectActorDramaEndHandler()
	{
		var drama = Singleton<UIManager>.Instance.FindUI(UIName.Drama, false) as DramaController;
		if (drama != null)
		{
			drama.DramaCompleteEvent -= SelectActorDramaEndHandler;
		}
		// Clicks stay off until SelectActorView finishes showing.
		UIHelper.UseClick = false;
		NGUITools.SetActive(SelectActorView.gameObject, true);
		SelectActorView.Show(null, SelectActorEndHandler);
	}

	private void SelectActorEndHandler(UIView view)
	{
		UIHelper.UseClick = true;
	}

	private void ConfirmActorHandler(int index)
	{
		var evt = new CreatePlayerReq();
		// The name is read again from the entry field, and the index is cast to a byte.
		evt.Name = EnterNameView.NameField.value;
		evt.ActorIndex = (byte)index;
		evt.UnityID = SystemInfo.deviceUniqueIdentifier;
		ModuleBase<PlayerDataModule>.Instance.SendCommand(evt, CreateEndHandler);
	}

	private void CreateEndHandler(ServerServiceEvent evt)
	{
		var rc = evt.data as CreatePlayerRes;
		if (rc != null)
		{
			if (rc.iResultValue == DivinaMProtocol.Response_Result.success_PlayerCreated)
			{
				com.adjust.sdk.Adjust.eventLVUP(-1,1);
		
				// Patch files are listed now, but the scene is chosen only after LoadFirstDataStep
				// finishes. It picks the patch scene if any files are pending, the map if a
				// PartyTutorialScript is running, and otherwise the main UI.
				AssetFileInfo[] list = Singleton<AssetManager>.Instance.ListPatchFiles();
				Action nextAction = () =>
				                    {
									    if (list.Length > 0)
									    {
									    	DNMTools.LoadLevel("3Patch", true);
									    }
									    else if (TutorialManager.Instance.IsRunning && TutorialManager.Instance.CurrentScript is PartyTutorialScript)
									    {
									    	DNMTools.LoadLevel("4Main", UIName.Map);
									    }
									    else
									    {
									    	DNMTools.LoadLevel("4Main", UIName.Main);
									    }
								};
						var work = new LoadFirstDataStep(null, nextAction);
						work.Start();
						// Done runs right after the step starts, without waiting for it to finish.
						Done();
			}
			else
			{
				// Any other result code is shown as a message, and isDone stays false.
				DNMTools.ShowMessage((int)rc.iResultValue);
			}
		}
		else
		{
			Debug.LogWarning("創角失敗，回傳資料不正確");
		}
	}

	public void UpdateState()
	{
	}
}
