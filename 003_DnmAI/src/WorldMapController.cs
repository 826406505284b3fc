/*
 * Hosts the world map page: a list of world icons, the map view, and VIP and activity buttons.
 * Show picks a world, fills the icon list and runs WorldChangeHandler, which plays the change
 * effect in reverse and then shows the map view. ShowMapEndHandler marks loading done and replays
 * the effect forward. CreateAreaEndHandler turns clicks back on and may play an area story before
 * CheckAssistBattle ends the sequence. isPlaying covers that whole sequence, and CheckCreated also
 * waits for isLoaded.
 */
using System;
using UnityEngine;

public class WorldMapController : UIViewContainer {

	public UIGridList WorldIconList;

	public AreaMapController2 MapView;
	
	public UIButton ActivityBtn;

	public VIPLevelItemRenderer vipButton;

	private bool isLoaded;
	
	private bool isPlaying;
	
	public bool IsPlaying {
		get { return isPlaying; }
	}
	
	public UIEffect worldChangeEffect;
	
	public override string Title {
		get {
			return WorldIconList.SelectedItem != null ? ConstDataUtil.GetMapName(((WorldItem)WorldIconList.SelectedItem).LocationID) : string.Empty;
		}
	}
	
	protected override void Awake() {
		base.Awake();
		
		MapView.SelectAreaEvent += SelectAreaHandler;
		UIEventListener.Get(vipButton.gameObject).onClick += VIPButtonClickHandler;
		UIEventListener.Get(ActivityBtn.gameObject).onClick += ActivityBtnClickHandler;
	}
	
	public override void Show(object info, Action<UIView> callback, bool useTransition) {
		isLoaded = false;
		
		base.Show(info, callback, useTransition);
		
		// Unsubscribed while the list is refilled so selecting the target does not start a change;
		// the handler is run once and subscribed again below.
		WorldIconList.OnSelectionChanged -= WorldChangeHandler;
		
		WorldItem target = null; 
		// The target is the world passed in, else the last visited world, else the first available
		// one.
		if (info is WorldItem) {
			target = (WorldItem)info;
		}
		else if (ModuleBase<WorldModule>.Instance.LastWorld != null) {
			target = ModuleBase<WorldModule>.Instance.LastWorld;
		}
		else {
			target = ModuleBase<WorldModule>.Instance.FindFirstAvaiableWorld();
		}

		// With no world, isLoaded is set so CheckCreated can still report true.
		if (target == null) {
			OnReset();
			Debug.LogWarning("顯示地圖失敗，無可顯示的地圖");
			isLoaded = true;
			return;
		}		
		
		WorldIconList.DataProvider = ModuleBase<WorldModule>.Instance.ListAvaiableWorlds();
		WorldIconList.SelectedItem = target;
		// If the target is not in the list, the first world is selected.
		if (WorldIconList.SelectedItem == null) {
			WorldIconList.SelectedIndex = 0;
		}
		WorldIconList.Invalidate(true);
		WorldIconList.Refresh(true);
		
		WorldChangeHandler();
		WorldIconList.OnSelectionChanged += WorldChangeHandler;
		
		if (ModuleBase<PlayerDataModule>.Instance.VIPLevel > 0) {
			vipButton.Data = ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo;
			NGUITools.SetActive(vipButton.gameObject, true, false);
		}
		else {
			NGUITools.SetActive(vipButton.gameObject, false, false);
		}
	}
	
	public override bool CheckCreated() {
		return base.CheckCreated() && isLoaded;
	}

	protected override void OnReset() {
		WorldIconList.DataProvider = null;
		
		if (MapView.CheckCreated()) {
			MapView.ResetUI();
		}
	}

	protected override void OnHideLater() {
		MapView.Hide(true);
	}

	protected override void OnHide() {
		WorldIconList.OnSelectionChanged -= WorldChangeHandler;
		MapView.ShowEndEvent -= ShowMapEndHandler;
		MapView.createdEndEvent -= CreateAreaEndHandler;
	}

	private void WorldChangeHandler() {
		// A change made during a map load is ignored, and loading is counted as done.
		if (MapView.isLoadingMap) {
			isLoaded = true;
			return;
		}
		
		isPlaying = true;
		// UseClick stays false until CreateAreaEndHandler sets it back.
		UIHelper.UseClick = false;
		
		MapView.gameObject.SetActive(true);
		
		if (worldChangeEffect != null) {
			worldChangeEffect.IsReverse = true;
			worldChangeEffect.Execute(WorldChangeEffectEndHandler);
		}
		else {
			WorldChangeEffectEndHandler(null);
		}
	}

	private void WorldChangeEffectEndHandler(IOperation op) {
		WorldItem item = WorldIconList.SelectedItem as WorldItem;
		
		// Subscribed on each change; each handler removes itself when called, and OnHide removes
		// any left.
		MapView.ShowEndEvent += ShowMapEndHandler;
		MapView.createdEndEvent += CreateAreaEndHandler;
		MapView.Show(item, null, true);

		// The title page is reopened to show the new world's name.
		Singleton<UIManager>.Instance.Close(UIName.Title, false);
		Singleton<UIManager>.Instance.Open(UIName.Title, Title);

		ModuleBase<WorldModule>.Instance.LastPlayerLocation = LocationType.World;
	}
	
	private void ShowMapEndHandler(bool success) {
		isLoaded = true;
		
		MapView.ShowEndEvent -= ShowMapEndHandler;
		
		// A failed map load goes back to the main page.
		if (!success) {
			Singleton<UIManager>.Instance.OpenNewPage(UIName.Main);
		}
		
		if (worldChangeEffect != null) {
			worldChangeEffect.IsReverse = false;
			worldChangeEffect.Execute(null);
		}
	}

	private void SelectAreaHandler(AreaItem item) {
		Singleton<UIManager>.Instance.OpenNextPage(UIName.SceneList, item);
	}
	
	private void ActivityBtnClickHandler(GameObject go) {
		Singleton<UIManager>.Instance.OpenNextPage(UIName.Activity, null);	
	}
	
	private void VIPButtonClickHandler(GameObject go) {
		Singleton<UIManager>.Instance.OpenNextPage(UIName.VIP, null);
	}
	
	private void CreateAreaEndHandler(AreaItem area) {
		UIHelper.UseClick = true;
		
		MapView.createdEndEvent -= CreateAreaEndHandler;
		
		if (area != null) {
			Debug.Log(area.LocationID);
		}
		
		// A story scene plays only on the first visit and only if it has not been played;
		// CheckAssistBattle then runs when it ends. Otherwise CheckAssistBattle runs at once.
		if (area != null && area.DataRef != null && !area.IsVisited) {
			
			DramaItem item = ModuleBase<DramaModule>.Instance.FindDrama(area.DataRef.n_STORY_ID);
			if (item != null && !item.IsPlayed) {
				DramaShowData data = new DramaShowData();
				data.dramaID = area.DataRef.n_STORY_ID;
				data.completeCallback = CheckAssistBattle;
				
				Singleton<UIManager>.Instance.Popup(UIName.Drama, data, false, false, false);
			}
			else {
				CheckAssistBattle();
			}
		}
		else {
			CheckAssistBattle();
		}
	}
	
	private void CheckAssistBattle() {
		// The flag is cleared even when the tutorial skips the capacity check, so the check is
		// offered only once.
		if (ModuleBase<WorldModule>.Instance.IsCheckCapacity) {
			ModuleBase<WorldModule>.Instance.IsCheckCapacity = false;
			if (!Galnevia.Tutorial.TutorialManager.Instance.IsRunning) {
				DNMTools.CheckCapacityFull(true);
			}
		}
		
		if (ModuleBase<AssistModule>.Instance.TriggeredAssistBattle != null) {
			ModuleBase<AssistModule>.Instance.ShowAssistBattleFoundFx();
		}
		
		// Ends the sequence begun in WorldChangeHandler.
		isPlaying = false;
	}
}
