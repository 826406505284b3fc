/*
 * Shows the player's name, level, experience, action points (AP), currencies and challenge points,
 * and pops up achievement notices. While the view is shown it listens to PlayerDataModule's change
 * events and redraws through UpdatePlayerInfoUI; OnHide and OnDestroy detach again. AP
 * regeneration is computed locally in UpdateAP, which writes earned points back into
 * PlayerInfoData and reschedules itself every second while AP is below the cap. Achievement
 * notices are taken from AchievementModule one at a time and run through a fade-in, hold and
 * fade-out chain that pulls the next notice when it ends.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfoPanel : UIView
{
    #region NGUI相關
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UISlider expSlider;
    public UISlider apSlider;
    public DNMText apUpdateTimeLabel;
    public DNMText nowApLabel;
    public DNMText nowExpLabel;

    public UILabel goldLabel;
    public UILabel diamondLabel;
    public UILabel friendPointLabel;
    public UILabel challengePointLabel;

    public GameObject diamondGroup;
    #endregion
    #region AP相關
    /// <summary>
    /// Seconds needed to regain one AP, read from the AP_RESTORATION constant in Awake; UpdateAP
    /// divides by it, so it has to be positive or the integer division throws.
    /// </summary>
    private int mTimeForAPRestoration=0;
    /// <summary>
    /// Unix time at which the next AP is granted, computed by UpdateAP.
    /// </summary>
    private int mTimeForNextUpdate = 0;
    #endregion
    #region 挑戰點數相關
    [SerializeField]private UILabel mRecoverTimerLabel;
    #endregion

    #region 成就提醒相關

    public GameObject objNoticeItem;
    public UILabel NoticeAchievementText;
    /// <summary>
    /// True from the start of a notice's fade-in until Close, so only one notice shows at a time.
    /// </summary>
    private bool IsFading;
    #endregion

    #region 可存取的方法
    public override bool IsTransiting
    {
        get
        {
            // 基礎資料不需要有Transit效果
            return false;
        }
    }

    protected override void OnReset()
    {

    }

    protected override void Awake()
    {
        // Unity runs Awake before OnEnable, so this interval is loaded before OnEnable's first
        // UpdateAP uses it.
        mTimeForAPRestoration = ConstDataUtil.GetIVariable("AP_RESTORATION");
        UIEventListener.Get(diamondGroup).onClick = DiamondClickHandler;

        // The notice starts hidden and appears only through ShowAchievementNotify.
        NGUITools.SetActive(objNoticeItem.gameObject, false);
        base.Awake();

        UIEventListener.Get(objNoticeItem).onClick += OnClick;
    }

    protected override void OnShowLater()
    {
        ModuleBase<AchievementModule>.Instance.UpdateAchievementNotify();
        AchievementNotify();
    }

    protected override void OnShow(object info)
    {
        // Detaching before attaching keeps repeated shows from registering the handlers twice.
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= UpdatePlayerInfoUI;
        ModuleBase<PlayerDataModule>.Instance.OnPVPDataChanged -= UpdatePlayerInfoUI;
        UpdatePlayerInfoUI();
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged += UpdatePlayerInfoUI;
        ModuleBase<PlayerDataModule>.Instance.OnPVPDataChanged += UpdatePlayerInfoUI;
        // The module calls back here while the panel is shown; OnHide clears this callback.
        ModuleBase<AchievementModule>.Instance.AchievementNotify = AchievementNotify;

    }

    private void AchievementNotify()
    {
        // While a notice is fading, new requests wait; Close calls back here to take the next one.
        if (IsFading) return;
        var mNotifyAchievement = ModuleBase<AchievementModule>.Instance.GetAchievementNotify;
        if (mNotifyAchievement != null && mNotifyAchievement.Count > 0)
        {
            Debug.Log("剩餘" + mNotifyAchievement.Count + "待推");
            ShowAchievementNotify(mNotifyAchievement[0]);
            // The shown entry is removed from the module's list, so the next call moves on to the
            // following entry.
            ModuleBase<AchievementModule>.Instance.RemoveNotifyAchievement(mNotifyAchievement[0]);
        }
    }

    private void OnClick(GameObject go)
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.Achievement);
    }

    private void ShowAchievementNotify(int achievementID)
    {
        IsFading = true;
        Debug.Log("ShowAchievementNotify" + achievementID);
        NGUITools.SetActive(objNoticeItem.gameObject, true);
        NoticeAchievementText.text = ModuleBase<AchievementModule>.Instance.GetAchievementText(achievementID);

		DNMTools.PlaySound("U_MAIN_049_FX_01");

        // Fades in from 0 to 1 over 0.6 s; when it ends, HigeAchievementNotify starts the
        // fade-out.
        var tweenAlpha = TweenAlpha.Begin(objNoticeItem.gameObject, 0.6f, 1);
        tweenAlpha.delay = 0f;
        tweenAlpha.from = 0f;
        tweenAlpha.RemoveOnFinished();
        // Set replaces the tween's finish callbacks with this single one.
        EventDelegate.Set(tweenAlpha.onFinished, HigeAchievementNotify);
    }

    private void HigeAchievementNotify()
    {
        Debug.Log("HigeAchievementNotify");
        // Holds fully visible for 2 s, then fades to 0.01 over 0.6 s, so a notice lasts about 0.6
        // + 2 + 0.6 = 3.2 s before Close.
        var tweenAlpha = TweenAlpha.Begin(objNoticeItem.gameObject, 0.6f, 0.01f);
        tweenAlpha.delay = 2f;
        tweenAlpha.from = 1f;
        tweenAlpha.RemoveOnFinished();
        EventDelegate.Set(tweenAlpha.onFinished, Close);
    }

    private void Close()
    {
        // The flag is cleared before AchievementNotify runs, so the next queued notice is not
        // blocked.
        IsFading = false;
        Debug.Log("Close");
        NGUITools.SetActive(objNoticeItem.gameObject, false);
        AchievementNotify();
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnHide()
    {
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= UpdatePlayerInfoUI;
        ModuleBase<PlayerDataModule>.Instance.OnPVPDataChanged -= UpdatePlayerInfoUI;
        ModuleBase<AchievementModule>.Instance.AchievementNotify = null;
    }

    void OnDestroy()
    {
        if (GameSystem.isApplicationQuit)
            return;
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= UpdatePlayerInfoUI;
        ModuleBase<PlayerDataModule>.Instance.OnPVPDataChanged -= UpdatePlayerInfoUI;
    }
    #endregion

    #region private
    private void UpdatePlayerInfoUI()
    {
        nameLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;

        // 取得玩家等級訊息
        var level = ModuleBase<PlayerDataModule>.Instance.Level;

        // 抓下個等級的表就可找到 LEVEL_DATA 的數值
        var nextLevel = level + 1;
        // The next level's table row holds the targets for the current level; at MAX_LEVEL the
        // clamp makes it reuse the max level's own row.
        nextLevel = System.Math.Min(nextLevel, ConstDataUtil.MAX_LEVEL);
        var nextData = ConstDataUtil.GetRowData<LEVEL_DATA>(ConstDataUtil.HalfToFull(nextLevel, 4));
        
        // 取得自己的經驗值資訊
        var exp = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
        // 到下一等級的總經驗值
        var totalExp = nextData.n_TOTALEXP;
        // 下一等級需要升多少
        var needExp = nextData.n_EXP;
        // 最大行動次數
        var maxAP = nextData.n_MAX_ACT;
        nowExpLabel.UpdateText(exp, totalExp);

        // 設定顯示
        levelLabel.text = level.ToString();
		// Progress within the current level is needExp minus the exp still missing. Example:
		// totalExp 1000, needExp 300 and exp 850 leave 150 missing, so (300 - 150) / 300 = 0.5.
		expSlider.value = (float)(needExp - (totalExp - exp)) / (float)needExp;
        apSlider.value = (float)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint / (float)maxAP;

        goldLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold.ToString();
        diamondLabel.text = ModuleBase<PlayerDataModule>.Instance.TotalDiamond.ToString();
        friendPointLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint.ToString();
        challengePointLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint.ToString();
        mRecoverTimerLabel.text = string.Empty;
        // UpdateAP then sets the AP slider against the cap derived from exp and takes over the AP
        // countdown.
        UpdateAP();
        StartCoroutine(UpdateCP());
    }

    /// <summary>
    /// On resume, the challenge poll is restarted and AP is recomputed from the elapsed server
    /// time.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            StopCoroutine("UpdateCP");
            StartCoroutine(UpdateCP());
            UpdateAP();
        }
    }

    private void UpdateRecoverTimerLabel()
    {
        if (ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint >= ConstDataUtil.GetIVariable("PVP_NUMBER"))
        {
            mRecoverTimerLabel.text = string.Empty;
            return;
        }

        var lastUseTimeStamp = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengeUpdateTime;
        int _curTime = lastUseTimeStamp + ConstDataUtil.GetIVariable("PVP_POINTRESTORE");
        var nextTime = new System.DateTime(ServerTime.StandardTime.Ticks + (long)_curTime * 10000000);

        // 倒數時間(Second)
        var coundown = nextTime.Subtract(ServerTime.Date);
        mRecoverTimerLabel.text = coundown.Minutes.ToString().PadLeft(2, '0') + ":" + coundown.Seconds.ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// Refreshes the challenge point label once per second for as long as the coroutine runs.
    /// </summary>
    private IEnumerator UpdateCP()
    {
        while (true)
        {
            challengePointLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint.ToString();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Recomputes AP and restarts the one-second countdown whenever the object becomes active.
    /// </summary>
    private void OnEnable()
    {
        // 血量倒數
        UpdateAP();
    }

    /// <summary>
    /// Cancelling the pending UpdateAP invoke stops the AP countdown while the object is inactive.
    /// </summary>
    private void OnDisable()
    {
        // 當隱藏 Gameobject 時將不顯示時間倒數
        CancelInvoke();
    }

    private void UpdateAP()
    {
        // Cancels any pending self-invoke, so at most one one-second loop stays scheduled.
        CancelInvoke();
        // The cap comes from the level derived from exp, not from the Level property.
        var curLevel = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp);
        var apLimit = (short)ConstDataUtil.GetPlayerMaxAP(curLevel);
        if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint >= apLimit)
        {
            NGUITools.SetActive(apUpdateTimeLabel.CachedGameObject, false);
            apSlider.value = 1;
        }
        else
        {
            var diff = ServerTime.UnixTimeStamp - ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionUpdateTime;
            // Counts whole regeneration intervals since the last update. ActionUpdateTime advances
            // by whole intervals only, so leftover seconds stay pending. Example: with an interval
            // of 300 and 700 s elapsed, AP rises by 2 and ActionUpdateTime moves forward 600 s,
            // leaving 100 s toward the next point.
            var diffTick = diff / mTimeForAPRestoration;
            ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionUpdateTime += (diffTick) * mTimeForAPRestoration;
            ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint += (short)diffTick;
            
            // Points earned while away can overshoot, so AP is clamped to the cap and the
            // countdown is hidden.
            if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint >= apLimit) 
            {
                NGUITools.SetActive(apUpdateTimeLabel.CachedGameObject, false);
                ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint = apLimit;
                apSlider.value = 1;
            }
            else
            {
                NGUITools.SetActive(apUpdateTimeLabel.CachedGameObject, true);
                apSlider.value = (float)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint / (float)apLimit;

                mTimeForNextUpdate = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionUpdateTime + mTimeForAPRestoration;
                // Seconds left until the next point, floored at 0 and shown as mm:ss, so a 125 s
                // wait reads 02:05.
                var timeDiff = mTimeForNextUpdate - ServerTime.UnixTimeStamp;
                if (timeDiff < 0)
                {
                    timeDiff = 0;
                }
                var timeDelta = new System.TimeSpan(0, 0, timeDiff);
                apUpdateTimeLabel.UpdateText(string.Format("{0:00}:{1:00}", timeDelta.Minutes, timeDelta.Seconds));
                // Runs again after one second, so the countdown ticks and AP is granted once the
                // interval passes; the loop stops when AP reaches the cap.
                Invoke("UpdateAP", 1);

            }
        }
        nowApLabel.UpdateText(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint,apLimit);
    }

    private void DiamondClickHandler(GameObject go)
    {
		Singleton<UIManager>.Instance.Popup(UIName.AgeRequirement, null, true, false, false);
    }

    #endregion
}
