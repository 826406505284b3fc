/*
 * Screen that lists the scenes of one area under normal and elite tabs and drives the comic for
 * the selected scene. Show picks the area and requests the daily record, and CheckCreated holds
 * the view until that reply arrives and the comic player is idle. OnShow restores the last tab and
 * scene, then calls HideComicEndHandler, which loads the comic. From there control passes through
 * callbacks: LoadComicEndHandler pre-reads a page and runs the forward transition, and
 * WaitPageTransiton waits and then scrolls to the next playable stage. After that, ComicEndHandler
 * plays the unlock drama and CreateAreaEndCoroutine handles the assist battle effect and the
 * capacity prompt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using Galnevia.Tutorial;

public class SceneListController : UIViewContainer
{
	/// <summary>
	/// Number of extra end-of-frame yields that WaitPageTransiton adds after the page transition
	/// ends.
	/// </summary>
	private const int WAIT_FRAMES = 10;

	/// <summary>
	/// True from Show until WaitPageTransiton finishes, covering the whole load, transition and
	/// scroll sequence.
	/// </summary>
	public bool IsComicTransition { get { return isComicTransition; } }

	public ComicPlayer comicPlayer;
	public UISceneList sceneListView;
	public UIButton normalBtn;
	public UIButton eliteBtn;
	/// <summary>
	/// When true, a playable block opens BattlePrepare directly instead of ComradeList.
	/// </summary>
	public bool skipComrade = false;
	public GameObject eliteBtnGroup;
	public UIButton storyReviewButton;
	public TweenEffect comicTransiton;
    public DNMButton TipBtn;
	
	AreaItem currentArea;
	bool isUpdated = false;
	int selectedType = 0;
	bool isStoryReview = false;
	/// <summary>
	/// Drama ID taken from the stage the comic scrolled to, which ComicEndHandler plays if it has
	/// not been played yet.
	/// </summary>
	int stageDramaID = 0;
	bool isComicTransition = false;

    public override string Title
    {
        get
        {
            return(currentArea != null) ? ConstDataUtil.GetAreaName(currentArea.LocationID) : string.Empty;
        }
    }

	protected override void Awake ()
	{
		EventDelegate.Add (normalBtn.onClick, new EventDelegate.Callback (OnNormalBtnClick));
		EventDelegate.Add (eliteBtn.onClick, new EventDelegate.Callback (OnEliteBtnClick));
		EventDelegate.Add (storyReviewButton.onClick, new EventDelegate.Callback (OnStoryReviewButtonClick));
		
		if (comicTransiton != null)
		{
			comicTransiton.ignoreTimeScale = false;
		}

        NGUITools.SetActive(TipBtn.gameObject, true);
        UIEventListener.Get(TipBtn.gameObject).onClick += OnClickTip;

		base.Awake ();
	}

	public override void Show (object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		isComicTransition = true;
		// Story review stays disabled until ShowComic or WaitPageTransiton sets it again.
		storyReviewButton.isEnabled = false;

		currentArea = data as AreaItem;
		if (currentArea == null)
		{
			// Data that is null or not an AreaItem falls back to the last visited area.
			currentArea = WorldModule.Instance.LastArea;
		}

		if (!isUpdated)
		{
			// Requested once per controller. Only the reply sets isUpdated, and nothing here
			// clears it.
			WorldModule.Instance.SendCommand(new DailyStageRecordReq(), UpdateDailyRecordHandler);
		}
		
		base.Show (data, callback, useTransition);
	}
	
	protected override void OnShow (object info)
	{
		
		if (currentArea != null)
		{
            NGUITools.SetActive(eliteBtnGroup, currentArea.EliteSceneList != null && currentArea.EliteSceneList.Count > 0);
			
			// 判斷要直接開啟上次選過的區域
			SceneItem lastScene = WorldModule.Instance.LastScene;
			if (lastScene != null && currentArea.Contains(lastScene))
			{	
				// If the scene is missing from LocationList, selectedType keeps the value from the
				// previous show. A normal scene maps to tab 0 and any other type to tab 1.
				int index = currentArea.LocationList.IndexOf(lastScene);
				if (index != -1)
				{
					selectedType = (lastScene.SceneType == StageType.Normal) ? 0 : 1;
				}
			}
			else
			{	// 在Hide時會更新上次地點
				// A last scene from a different area is dropped, so SwitchScenes selects the first
				// entry of the normal list.
				selectedType = 0;
				lastScene = null;
			}
			SwitchScenes( selectedType , lastScene );
            // Loads the comic for the current selection right away, without the hide transition.
            HideComicEndHandler(null);
			// 註冊事件
			sceneListView.OnSelectionChanged += OnButtonClick;
		}
	}
	
	public override bool CheckCreated ()
	{
		// The view counts as created only after the daily record reply and once the comic player
		// has stopped loading.
		return base.CheckCreated() && isUpdated && !comicPlayer.IsLoading;
	}
	
	void OnNormalBtnClick ()
	{
		SwitchScenes (0 ,WorldModule.Instance.LastScene );
	}
	
	void OnEliteBtnClick ()
	{
		SwitchScenes (1 ,WorldModule.Instance.LastScene );
	}

	
	protected override void OnShowLater ()
	{
		// Closing first and then opening refreshes the title bar with this area's name.
		Singleton<UIManager>.Instance.Close (UIName.Title, false);
		Singleton<UIManager>.Instance.Open (UIName.Title, Title);
	}

	protected override void OnHideLater ()
	{
		// Selection and data are cleared here, and the next OnShow rebuilds both through
		// SwitchScenes.
		sceneListView.SelectedIndex = -1;
		sceneListView.DataProvider = null;
		isStoryReview = false;

		comicPlayer.Unload ();
	}

	protected override void OnHide ()
	{
		// 取消事件
		sceneListView.OnSelectionChanged -= OnButtonClick;

		// 更新上次地點
		SceneItem selectedScene = sceneListView.SelectedItem as SceneItem;
		if (selectedScene != null)
		{
			// Saves the selection so that the next OnShow can restore it.
			WorldModule.Instance.UpdateLastScene (selectedScene);
			WorldModule.Instance.LastPlayerLocation = LocationType.Scene;
		}
	}

	void OnButtonClick()
	{
		if (sceneListView.SelectedItem == null)
		{
			return;
		}
		
		ShowComic (true);
	}
	
	void ShowComic (bool useTransition)
	{
		isStoryReview = false;
		// Input stays blocked until HideComicEndHandler runs, whether after the reverse transition
		// or immediately.
		Singleton<UIManager>.Instance.IsBlock = true;

		// Read before HideComicEndHandler starts loading the newly selected scene.
		storyReviewButton.isEnabled = comicPlayer.Item.IsAvaiable;
		
		if (useTransition && comicTransiton != null)
		{
			comicTransiton.IsReverse = true;
			comicTransiton.Execute (HideComicEndHandler);
		}
		else
		{
			HideComicEndHandler(null);
		}
	}
	
	void HideComicEndHandler (IOperation op)
	{
		Singleton<UIManager>.Instance.IsBlock = false;
		// The loading screen stays open until LoadComicEndHandler closes it, whether loading
		// succeeded or failed.
		Singleton<UIManager>.Instance.Open (UIName.Loading, null);
		
		SceneItem selectedScene = sceneListView.SelectedItem as SceneItem;
		if (selectedScene != null)
		{
			comicPlayer.Load (selectedScene, LoadComicEndHandler);
			WorldModule.Instance.UpdateLastScene (selectedScene);
		}
		else
		{
			// With no selection, false is passed so the loading screen closes and nothing is read.
			LoadComicEndHandler (false);
		}
	}
	
	void SwitchScenes (int selectedType, SceneItem selectedScene = null)
	{
		// 0 selects the normal list, and any other value selects the elite list.
		this.selectedType = selectedType;
		
		// 切換
		List<SceneItem> data = null;
		if (selectedType == 0)
		{
			data = currentArea.NormalSceneList;
			normalBtn.isEnabled = false;
			eliteBtn.isEnabled = true;
		}
		else
		{
			data = currentArea.EliteSceneList;
			normalBtn.isEnabled = true;
			eliteBtn.isEnabled = false;
		}
		
		sceneListView.DataProvider = data;
		
		int index = 0;
		
		sceneListView.Invalidate (true);
		sceneListView.Refresh (true);
		
		if (selectedScene != null)
		{
			// For example, a scene absent from the chosen list gives -1, which then becomes 0.
			index = data.IndexOf (selectedScene);
			// 處理上一場是被蒙版住，沒資料，造成選到 無效index
			if ( index < 0 )
				index = 0;
		}
		
		sceneListView.SelectedIndex = index;
		sceneListView.Invalidate (true);
		sceneListView.Close ();
		
		// 更新上次地點
		SceneItem selectScene = sceneListView.SelectedItem as SceneItem;
		if (selectScene != null)
		{
			// The selection after a tab switch is saved, so the switch is remembered even if no
			// stage is entered.
			WorldModule.Instance.UpdateLastScene (selectScene);
		}
	}
	
	/// <summary>
	/// blockID is one-based, so block 1 maps to LocationList[0]. Clicks are ignored while the comic
	/// is loading or playing, or while story review is on.
	/// </summary>
	void OnBlockClick (int blockID)
	{
		if (comicPlayer.IsLoading || comicPlayer.IsPlaying)
		{
			return;
		}

		if ( isStoryReview )
		{
			return;
		}
		
		// 選到的場景
		SceneItem scene = sceneListView.SelectedItem as SceneItem;
		if (scene != null)
		{
			StageItem stage = scene.LocationList[blockID -1];
			// The limit is the base daily count plus the VIP bonus. For example, n_DAY_TIME 3 with
			// a bonus of 2 blocks the stage once PlayedCount reaches 5. A value of 0 or less
			// disables the check.
			if (stage.Data.n_DAY_TIME > 0 && stage.PlayedCount >= stage.Data.n_DAY_TIME + PlayerDataModule.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.EliteStageCount))
			{
				DNMTools.ShowMessage(653); // 今天的戰鬥次數已達上限
				return;
			}
			
			if (stage.IsAvaiable)
			{
				// Stops here when the action point check for this stage's cost fails.
				if ( DNMTools.CheckActionPointBeforeClickStage( stage.CalculateCost( ) ) == false )
				{
					return;
				}
				
				BattlePrepareInfo info = new BattlePrepareInfo();
				info.party = PartyModule.Instance.SelectedParty.Clone();
				info.stage = stage;
				info.type = BattleType.Normal;

				// 轉將導擊
				if (!skipComrade)
				{

					Singleton<UIManager>.Instance.OpenNextPage (UIName.ComradeList, info);
				}
				else
				{
					Singleton<UIManager>.Instance.OpenNextPage (UIName.BattlePrepare, info);
				}
			}
		}
	}

	void LoadComicEndHandler (bool isSuccess)
	{
		Singleton<UIManager>.Instance.Close (UIName.Loading, false);

		if (isSuccess)
		{
			if (comicPlayer.Item != null)
			{
				// 使用上次打過最後可玩的關卡
				SceneItem scene = comicPlayer.Item;
				StageItem stage = scene.FindLastAvaiable ();
				if (stage != null)
				{
					// A cleared stage gives Count, so ReadAt gets the last page. Otherwise ReadAt
					// gets the page before that stage; for example, an uncleared stage at index 2
					// reads page 1. WaitPageTransiton later reads the page itself.
					int i = (!stage.IsClear) ? scene.LocationList.IndexOf (stage) : scene.LocationList.Count;
                    comicPlayer.ReadAt(i - 1, false, false , null);
				}
				else
				{
					// -1 is passed when no stage is available or there is no comic item.
					comicPlayer.ReadAt (-1, false, null);
				}
			}
			else
			{
				comicPlayer.ReadAt (-1, false, null);
			}
			
			comicTransiton.IsReverse = false;
			// The forward transition reveals the comic, and when it ends it starts
			// WaitPageTransiton.
			comicTransiton.Execute (ShowComicEndHandler);
		}
		else
		{
			Debug.LogWarning ("讀取漫畫失敗");
		}
	}

	void ShowComicEndHandler (IOperation op)
	{
		StartCoroutine(WaitPageTransiton());
	}

	IEnumerator WaitPageTransiton()
	{
		// 等場景完全轉換結束，開始取的角色才會正確
		UIHelper.UseClick = false;
		while(Singleton<UIManager>.Instance.IsPageTransition)
		{
			yield return new WaitForEndOfFrame();
		}
		
		int frames = 0;

		// With WAIT_FRAMES at 10, this yields ten more frame ends.
		while(frames < WAIT_FRAMES) {
			yield return new WaitForEndOfFrame();
			frames++;
		}

		UIHelper.UseClick = true;
		isComicTransition = false;

		SceneItem scene = comicPlayer.Item;
		if (scene.IsAvaiable)
		{
			bool bShow = false;
			// Story review is enabled only for a cleared scene with at least one stage that has a
			// non-zero story unlock, story or story end ID.
			if(scene.IsClear)
			{
				foreach(StageItem st in scene.LocationList)
				{
					if(st == null)
						continue;

					if( st.Data.n_STORY_UNLOCK_ID != 0 		// 結束前顆粒起始劇情
                        || st.Data.n_STORY_ID != 0          // 開啟章節劇情
                        || st.Data.n_STORY_END_ID != 0      // 結束章節劇情
					  )
					{
						bShow = true;
						break;
					}

				}
			}

			storyReviewButton.isEnabled = bShow;
			
			// 讀取成功，滾到最後可玩的關卡的下一個關卡地圖
            StageItem nextStage = scene.FindLastAvaiable();            
            stageDramaID = nextStage.Data.n_STORY_UNLOCK_ID;

			// Uses the same index rule as LoadComicEndHandler but without the -1, so the comic
			// moves on from the pre-read page. The second argument is true only on the stage's
			// first visit, and the stage is marked visited right after.
			int index = (!nextStage.IsClear) ? scene.LocationList.IndexOf (nextStage) : scene.LocationList.Count;
			// 使用介面控制播放動畫
			UIHelper.UseClick = false;
            comicPlayer.ReadAt(index, !nextStage.IsVisited, true, ComicEndHandler);
			
			WorldModule.Instance.MakeStageIsVisited (nextStage.LocationID);
		}
	}

	void ComicEndHandler()
	{
		// 執行地圖最後劇情
		UIHelper.UseClick = true;

		// A drama that was already played, or an ID with no drama, goes straight to
		// CheckAssistBattle. Otherwise CheckAssistBattle runs as the popup's completion callback.
		DramaItem drama = DramaModule.Instance.FindDrama( stageDramaID );
		
		if (drama != null && !drama.IsPlayed)
		{
			DramaShowData d = new DramaShowData ();
			d.dramaID = stageDramaID;
			d.completeCallback = CheckAssistBattle;
			Singleton<UIManager>.Instance.Popup (UIName.Drama, d, false, false, false);
		}
		else
		{
			CheckAssistBattle();
		}
	}

	// 替換成直接讀取server的DailyRecord
	void UpdateDailyRecordHandler (ServerServiceEvent evt)
	{
		// The event's content is not read; only its arrival matters, because it lets CheckCreated
		// pass.
		isUpdated = true;
	}

	void OnStoryReviewButtonClick ()
	{
		if (comicPlayer == null)
		{
			return;
		}
		
		// Toggles the mode. While it is on, OnBlockClick ignores blocks, and both ShowComic and
		// OnHideLater turn it off.
		isStoryReview = !isStoryReview;
		
		if (isStoryReview)
		{
			comicPlayer.ShowStoryReviewMode();
		}
		else
		{
			comicPlayer.CloseStoryReviewMode();
		}
	}
	
	void CheckAssistBattle()
	{
		StartCoroutine (CreateAreaEndCoroutine ());
    }

	IEnumerator CreateAreaEndCoroutine()
	{
		// 等待一會，讓[發現劇情戰鬥]文字能夠播放後再繼續往下跑
		if (AssistModule.Instance.TriggeredAssistBattle != null)
		{
			AssistModule.Instance.ShowAssistBattleFoundFx ();
			// One 0.3 s pause after starting the effect, then polling every 0.3 s until the effect
			// closes.
			yield return new WaitForSeconds (0.3f);
		}

		while (AssistModule.Instance.IsAssistBattleFoundFXOpen)
		{
			yield return new WaitForSeconds (0.3f);
		}

        if (WorldModule.Instance.IsCheckCapacity)
        {
            // The flag is cleared before the check, so each time it is set the prompt is
            // considered once. During a running tutorial the prompt is skipped, not postponed.
            WorldModule.Instance.IsCheckCapacity = false;
            // 教學中，先不要跳出容量已滿提示
            if (!TutorialManager.Instance.IsRunning)
            {
                DNMTools.CheckCapacityFull(true);
            }
        }
	}

    void OnClickTip(GameObject go)
    {
        if (currentArea == null)
            return;

        // Passes currentArea as the popup data, and does nothing before an area is set.
        Singleton<UIManager>.Instance.Popup(UIName.StageDropTip, currentArea, true, false, false);
    }

}
