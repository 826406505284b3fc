using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainController : UIViewContainer
{
    const string SCENE_UI_NAME = "MainScene";
    const string PLATE_NAME = "DS_LOBBY_001_I";

    [SerializeField]
    UIView bannerPanel; // 廣告用的 panel, 使用 UIView 來進行 alpha 效果 (因為 banner 在渲染初期會影響 panel 的顯示)

    [SerializeField]
    GameObject bannerOffsetPanel;   // 廣告可被拉取的方式, 被拉取部分

    [SerializeField]
    UIImageBanner banner;   // 廣告來源

    [SerializeField]
    GameObject switchFoldBtn; // 展開廣告的按鈕

    [SerializeField]
    GameObject bannerEventListener; // 處理點擊

    static Quaternion SwitchBtnRotation_Unfold = Quaternion.Euler(new Vector3(0f, 0f, 180f));    // 展開時的按鈕轉向
    static Quaternion SwitchBtnRotation_Fold = Quaternion.Euler(new Vector3(0f, 0f, 0f));    // 收合時的按鈕轉向

    static bool Folded = false;   // 全域變數, 記錄是否為收合狀態
    static float FoldDx = 292f;   // 廣告被拉取的長度

    List<DivinaMProtocol.Common.BannerInfo> bannerInfos = null; // banner curl pictures
    System.DateTime lastGetDataTime;   // 最後一次讀取廣告的時間 (不同時間下會再廣告永遠被收合時觸發伺服端請求)

    float originOffsetX = -1f;  // 原始廣告的位置
    bool switchingFold = false; // 是否正在轉換收合狀態
    float totalDragX = 0f;  // 廣告移動的距離


    // banner 展示
    void OnShow__Banner()
    {
        bannerPanel.IsVisible = false;   // 初始為不可顯示

        // 紀錄原始廣告位置
        if (originOffsetX == -1f)
        {
            originOffsetX = bannerOffsetPanel.transform.localPosition.x;
        }

        // 取得廣告資料
        GetDataThenShow();
    }

    void OnHide__Banner()
    {
        // clear eventlistener
        UIEventListener.Get(bannerEventListener).onDrag -= OnDragBanner;
        UIEventListener.Get(bannerEventListener).onPress -= OnPressBanner;
        UIEventListener.Get(bannerEventListener).onClick -= OnClickBanner;
        UIEventListener.Get(switchFoldBtn).onClick -= OnClickSwitch;
        banner.Hide();
    }


    void GetDataThenShow()
    {
        bool needGetData = false;
        if (bannerInfos == null)
        {
            needGetData = true;
        }
        if (!needGetData)
        {
            if (System.DateTime.Now.Subtract(lastGetDataTime).TotalHours >= 1)
            {
                needGetData = true;
            }
        }

        System.Action showBanner = delegate
        {
            // add eventlistener
            UIEventListener.Get(bannerEventListener).onDrag += OnDragBanner;
            UIEventListener.Get(bannerEventListener).onPress += OnPressBanner;
            UIEventListener.Get(bannerEventListener).onClick += OnClickBanner;
            UIEventListener.Get(switchFoldBtn).onClick += OnClickSwitch;

            banner.Show(bannerInfos, BannerLoadedHandler);      // banner show
            setFold(Folded);
        };



        if (needGetData)
        {
            System.Action<ServerServiceEvent> apiOnFinishHandler = (evt) =>
            {
                if (evt.errorMessage != null)
                    return;

                var ret = evt.data as DivinaMProtocol.Gacha.GetBannerInfoRes;
                bannerInfos = ret.bannerInfoList;
                lastGetDataTime = System.DateTime.Now;

                if (this.gameObject == null)     // 當離開該畫面時, self卻仍存在, 直接進行return
                {
                    return;
                }

                if (bannerInfos.Count == 0)
                {
                  return; 
                }

                showBanner();
            };
            Singleton<GameServerService>.Instance.SendCommand(new DivinaMProtocol.Gacha.GetBannerInfoReq(), apiOnFinishHandler);
        }
        else
        {
            if (bannerInfos.Count > 0)  // 要先判斷廣告有沒有要顯示, 不然miniMap還是會直接顯示出來
            {
                showBanner();
            }
        }
    }

    // banner 顯示結束
    void BannerLoadedHandler(UIView target)
    {
        bannerPanel.IsVisible = true;   // 使廣告panel可被顯示

        // banner panel alpha 動畫
        TweenAlpha tweenAlpha = TweenAlpha.Begin(bannerPanel.gameObject, 0.2f, 1f);
        tweenAlpha.method = UITweener.Method.EaseIn;
        tweenAlpha.from = 0f;

        // 進入點
        tweenAlpha.Sample(0f, false);
    }


    void OnPressBanner(GameObject go, bool press)
    {
        totalDragX = 0f;
    }

    // 拖拽廣告
    void OnDragBanner(GameObject go, Vector2 delta)
    {
        if (banner.IsMoving)
        {
            totalDragX = 0f;
            return;
        }

        totalDragX += delta.x;  // 紀錄移動距離

        // curl 翻轉
        if (totalDragX > 100f)
        {
            banner.Last();
            totalDragX = 0f;
        }
        else if (totalDragX < -100f)
        {
            banner.Next();
            totalDragX = 0f;
        }
    }

    // 點擊廣告
    void OnClickBanner(GameObject go)
    {
        int cate = banner.getImageIdx();
        UIImageBannerRenderer tmp = banner.getImageObj(cate);
        DivinaMProtocol.Common.BannerInfo bannerInfo = tmp.bannerInfo;
        Debug.Log("click banner : " + cate);
        if (bannerInfo.Type == 0)   // 網址
        {
            Application.OpenURL(bannerInfo.Val);
        }
        else
        {
            int uiType = -1;
            if (int.TryParse(bannerInfo.Val, out uiType))
            {
                UIName targetUI = (UIName)System.Enum.ToObject(typeof(UIName), uiType);
                Singleton<UIManager>.Instance.OpenNextPage(targetUI);
            }
            else
            {
                Debug.LogWarning("banner 點擊資料填錯：" + bannerInfo.Val);
            }
        }
    }

    // 轉換廣告收合狀態
    void OnClickSwitch(GameObject go)
    {
        setFold(!Folded);
    }

    /// 設置廣告狀態
    //@ param : bool fold 要設置為狀態 (true / false)
    void setFold(bool fold)
    {
        if (switchingFold)
            return;

        switchingFold = true;

        Folded = fold;

        // 停止場景更換
        banner.PauseBanner();

        if (Folded)
        {
            // 收合
            EventDelegate.Callback callback = delegate()
            {
                switchingFold = false;
                banner.PauseBanner();   // 停止場景更換
            };
            switchFoldBtn.transform.localRotation = SwitchBtnRotation_Fold;
            UITweener tweener;
            tweener = TweenX.Begin(bannerOffsetPanel, 0.3f, originOffsetX + FoldDx);
            tweener.RemoveOnFinished();
            tweener.method = UITweener.Method.EaseIn;
            EventDelegate.Add(tweener.onFinished, callback, true);
        }
        else
        {
            // 展開
            EventDelegate.Callback callback = delegate()
            {
                switchingFold = false;
                banner.PlayBanner();    // 開啟場景更換
            };

            // 恢復第一頁
            banner.MoveToFirst();

            switchFoldBtn.transform.localRotation = SwitchBtnRotation_Unfold;
            UITweener tweener;
            tweener = TweenX.Begin(bannerOffsetPanel, 0.3f, originOffsetX);
            tweener.RemoveOnFinished();
            tweener.method = UITweener.Method.EaseOut;
            EventDelegate.Add(tweener.onFinished, callback, true);
        }
    }

    protected override void OnReset()
    {
        if (ActorPlate.IsOpened)
        {
            ActorPlate.Hide(true);
        }
    }

    public override string Title
    {
        get { return this.gameObject.name; }
    }

    public UICarouselController Menu;
    public ActorPlateController ActorPlate;
    public GameObject Group;
    public GameObject ButtonActivityQuest;
    bool isActorLoaded = false;
    GameObject scene3D;

    public override bool CheckCreated()
    {
        return base.CheckCreated() && isActorLoaded;
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        isActorLoaded = false;
        base.Show(data, callback, useTransition);

        ActorPlate.Show(ModuleBase<PartyModule>.Instance.SelectedParty, ShowActorEndHandler);
        ModuleBase<AssistModule>.Instance.UpdateAssistBattleList();

        NGUITools.SetActive(ButtonActivityQuest.gameObject, true);
        UIEventListener.Get(ButtonActivityQuest.gameObject).onClick += OnActivityQuestClick;
        ModuleBase<ActivityQuestModule>.Instance.UpdateActivityQuestList(null);
    }

    protected override void OnShowLater()
    {
        // 新手教學還在進行中時, 或尚未完成教學時, 不開啟公告及訓練所連流程
        if (ModuleBase<Galnevia.Tutorial.TutorialModule>.Instance.IsRunning || !ModuleBase<Galnevia.Tutorial.TutorialModule>.Instance.CheckTutorialIsComplete(13))
            return;

        System.DateTime tmpTime = ServerTime.Date;
        System.DateTime lastTime = ModuleBase<PlayerDataModule>.Instance.LocalData.LastShowMainTime;
        if (tmpTime.Year != lastTime.Year || tmpTime.Month != lastTime.Month || tmpTime.Day != lastTime.Day)
        {
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastShowMainTime = tmpTime;
            StartCoroutine(SyncServerRequest());
        }
    }

    System.Collections.IEnumerator SyncServerRequest()
    {
        UIHelper.UseClick = false;

        Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Common.ServerTimeSyncReq());
        Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Common.UpdateMyLastLoginTimeReq());
        Singleton<GameServerService>.Instance.SendAllTemparoryRequest();
        Singleton<GameServerService>.Instance.SendCommand(new DivinaMProtocol.Achievement.AchievementListReq());

        while (Singleton<GameServerService>.Instance.IsRunning)
            yield return 1;

        UIHelper.UseClick = true;

        Singleton<UIManager>.Instance.Popup(UIName.Bulletin);
        Singleton<UIManager>.Instance.HideEndEvent += HideEndHandler;
    }

    void HideEndHandler(UIView view)
    {
        UIManager.UIViewInfo info = Singleton<UIManager>.Instance.FindViewInfo(view);
        if (info == null || info.Name != UIName.Bulletin)
            return;

        Singleton<UIManager>.Instance.HideEndEvent -= HideEndHandler;
        CheckAttendanceBook();
    }

    void CheckAttendanceBook()
    {
        // 確認是否有任何一本新手登入獎勵成就達成
        bool needPop = false;
        if (ModuleBase<AchievementModule>.Instance.HasAchievedReward(DivinaMProtocol.AchievementType.AttendanceBook, DivinaMProtocol.AchievementType.VIP_Attendance))
        {
            needPop = true;
        }

        // 確認Main畫面是否需要顯示新的登入獎勵
        List<ACHIEVEMENT> achievementDataList;
        achievementDataList = ModuleBase<AchievementModule>.Instance.GetAchievemetByDisplayType(DisplayType.NewComeReward);
        foreach (ACHIEVEMENT achievementData in achievementDataList)
        {
            if (ModuleBase<AchievementModule>.Instance.GetAchievementStatus(achievementData) == DivinaMProtocol.Common.AchievementUtility.AchievementStatus.Ready)
            {
                ModuleBase<PlayerDataModule>.Instance.LocalData.nowNewComerAttendBook = needPop = true;
                break;
            }
        }

        if (needPop)
        {
            Singleton<UIManager>.Instance.Popup(UIName.AttendanceBook, true);
        }
    }

    protected override void OnHide()
    {
        DNMTools.StopVoice();
        base.OnHide();
        OnHide__Banner();   // hide banner
        UIEventListener.Get(ButtonActivityQuest.gameObject).onClick -= OnActivityQuestClick;
    }

    void PatchConfirmHandler(GameObject go)
    {
        DNMTools.LoadLevel("1AppStartup", false);
    }

    protected override void OnShow(object info)
    {
        if (scene3D == null)
        {
            GameObject asset = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetUI(SCENE_UI_NAME), true);
            if (asset != null)
            {
                scene3D = DNMTools.ClonePrefabToParent(asset, Group);
                if (scene3D != null)
                {
                    ActorPlate.Plate = scene3D.FindInChild(PLATE_NAME);
                }
            }
        }

        OnShow__Banner();   // 顯示廣告

#if !UNITY_EDITOR
        if (Singleton<GameServerService>.Instance.ServerResourcesVersion != Singleton<AssetManager>.Instance.NowVersion)
        {
            ButtonParam buttonParam = new ButtonParam();
            buttonParam.buttonText = ConstDataUtil.GetUIText(183);
            buttonParam.buttonCallback = PatchConfirmHandler;
            DNMTools.ShowMessage(new MessageBoxShower(ConstDataUtil.GetUIText(357), buttonParam), false, true);
            Debug.Log("Server上版號=" + Singleton<GameServerService>.Instance.ServerResourcesVersion + ", 目前版號=" + Singleton<AssetManager>.Instance.NowVersion);
        }
#endif
    }

    void ShowActorEndHandler(UIView view)
    {
        isActorLoaded = true;
    }

    void OnActivityQuestClick(GameObject go)
    {
        ModuleBase<ActivityQuestModule>.Instance.UpdateActivityQuestList(OnActivityQuestListResult);
    }

    void OnActivityQuestListResult()
    {
        if (!ModuleBase<ActivityQuestModule>.Instance.IsAnyActiveActivity())
        {
            DNMTools.ShowMessage("No any activityQuect", "Confirm");
        }
        else
        {
            Singleton<UIManager>.Instance.OpenNewPage(UIName.ActivityQuest);
        }
    }
}
