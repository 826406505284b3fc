/*
 * Survival mode page showing the player's points and wins, the time left until the weekly reset,
 * the survival stage's cost and remaining daily tries, and the next reward to aim for. Show
 * subscribes to WorldModule's daily-record event and requests a record until one has arrived, and
 * CheckCreated reports the view ready only once that record has set isUpdated. OnShow fills the
 * labels from current data, and the event handler refills the stage and reward parts when the
 * record comes in. OnHide removes the subscription, and the start button checks level, remaining
 * tries and action points before opening battle preparation.
 */
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using Galnevia.Common;

using UnityEngine;

using System.Collections.Generic;

public class SurvivalUIController : UIViewContainer
{
    public UIButton btnStartSurvivalGame;
    public UIButton btnRewardList;
    public UILabel labelCurrentPointsValue;
    public UILabel labelChallengeTimesValue;
    public UILabel labelRemainDays;
    public UILabel labelAPCost;
    public DNMText labelNum;
    public GameObject rewardObj;
    public UILabel labelNextPoints;
    public UISprite spriteItemRewardBackGround;
    public UISprite spriteNormalReward;
    public DNMIcon itemReward;
    public UILabel labelReward;
    /// <summary>
    /// Set by the first daily record and never cleared here, so later shows skip the request.
    /// </summary>
    private bool isUpdated = false;
    /// <summary>
    /// Computed in UpdateSurvivalStageInfo and read by the start button; it stays 0 until the stage
    /// has been found.
    /// </summary>
    private int remainChallengeTimes;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(443);
        }
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        // Subscribes on every show and OnHide unsubscribes once, so the pair stays balanced only
        // while each show is matched by a hide.
        ModuleBase<WorldModule>.Instance.eventDailyRecoardUpdated += new System.Action(OnDailyRecordUpdated);
        if (isUpdated == false)
        {
            // Sent with no callback; this view learns of the update only through
            // eventDailyRecoardUpdated.
            ModuleBase<WorldModule>.Instance.SendCommand(new DailyStageRecordReq(), null);
        }
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        bool isNeedUpdate = true;

        // Ready only when the base check passes and isUpdated is true; comparing with a local that
        // is always true is the same as testing isUpdated.
        return base.CheckCreated() && (isUpdated == isNeedUpdate);
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnStartSurvivalGame.gameObject).onClick += OnStartSurvivalClick;
        UIEventListener.Get(btnRewardList.gameObject).onClick += OnRewardListClick;
    }

    public void OnDailyRecordUpdated()
    {
        isUpdated = true;
        UpdateSurvivalStageInfo();
        UpdateNextRewardInfo();
    }

    public void UpdateSurvivalStageInfo()
    {
        // The configured stage ID is converted with FullToHalf before the lookup, and a stage that
        // is not found leaves the labels and remaining tries unchanged.
        int stageID = ConstDataUtil.FullToHalf(ConstDataUtil.GetIVariable("SURVIVE_STAGE_ID"));

        StageItem recoard = ModuleBase<WorldModule>.Instance.FindStageByID(stageID);
        if (recoard != null)
        {
            // The label shows the row's base Cost, not the discounted value from CalculateCost.
            labelAPCost.text = ConstDataUtil.GetUIText(441, recoard.Cost);
            // Remaining tries are the daily limit minus today's played count, plus the VIP bonus
            // when VIP info exists: limit 3, played 1 and bonus 2 give 4.
            remainChallengeTimes = recoard.Data.n_DAY_TIME - recoard.PlayedCount;
            if (ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo != null)
            {
                remainChallengeTimes += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.SurvivalDailyCount);
            }
            labelNum.Text = ConstDataUtil.GetUIText(844, remainChallengeTimes);
        }
    }

    public void UpdateNextRewardInfo()
    {
        List<SURVIVE_GIFT> data = ConstDataUtil.DataReader.GetTable("SURVIVE_GIFT").ListRows<SURVIVE_GIFT>();
        int groupID = ConstDataUtil.GetIVariable("SURVIVE_GIFT_GROUP_ID"); 
        List<SURVIVE_GIFT> list = new List<SURVIVE_GIFT>();
        foreach (SURVIVE_GIFT sv in data)
        {
            if( sv.n_GROUP_ID == groupID )
            {
                list.Add(sv);
            }
        }
        // Takes the first group row, in table order, whose threshold exceeds the current points;
        // it is the nearest one only if the table lists thresholds in rising order. With 100, 300
        // and 600 and 250 points it picks 300, and at 600 points or more none is left.
        SURVIVE_GIFT nextReward = null;
        foreach (SURVIVE_GIFT sg in list)
        {
            if (sg.n_TOTAL_NUMBER > ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalPoint)
            {
                nextReward = sg;
                break;
            }
        }
        if (nextReward != null)
        {
            NGUITools.SetActive(rewardObj, true);
            labelNextPoints.text = ConstDataUtil.GetUIText(434, nextReward.n_TOTAL_NUMBER);
            SetRewardItem((ExchangeType)(byte)nextReward.n_ITEM_TYPE, nextReward.n_VALUE1, nextReward.n_VALUE2);
        }
        else
        {
            // With no reward left, the reward block is hidden and fixed texts replace the
            // threshold and reward labels.
            NGUITools.SetActive(rewardObj, false);
            labelNextPoints.text = ConstDataUtil.GetUIText(997);
            labelReward.text = ConstDataUtil.GetUIText(998);
        }
    }

    protected override void OnShow(object info)
    {
        labelCurrentPointsValue.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalPoint.ToString();
        labelChallengeTimesValue.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalWins.ToString();
        // Remaining time runs from server time to the date from GetTimeofPassWeek;
        // DateTimeToUnixtime takes only the year through the minute, so seconds are dropped.
        System.DateTime pNextWeek = DNMTimerManager.GetTimeofPassWeek(ServerTime.Date);
        int tNextWeek = DNMTimerManager.DateTimeToUnixtime(pNextWeek.Year, pNextWeek.Month, pNextWeek.Day, pNextWeek.Hour, pNextWeek.Minute);
        int remainTime = tNextWeek - ServerTime.UnixTimeStamp;
        labelRemainDays.text = DNMTimerManager.GetRemainTimeText(remainTime, 431, 0);
        UpdateSurvivalStageInfo();
        UpdateNextRewardInfo();
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnHide()
    {
        ModuleBase<WorldModule>.Instance.eventDailyRecoardUpdated -= OnDailyRecordUpdated;
    }

    protected override void OnReset()
    {
    }

    protected override void OnShowLater()
    {
    }

    private void OnRewardListClick(GameObject button)
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.SurvivalRewardList, null);
    }

    private void OnStartSurvivalClick(GameObject button)
    {
        int stageID = ConstDataUtil.FullToHalf(ConstDataUtil.GetIVariable("SURVIVE_STAGE_ID"));
        StageItem stage = ModuleBase<WorldModule>.Instance.FindStageByID(stageID);
        // A stage that is not found makes the click do nothing.
        if( stage != null )
        {
            // Checks run in order: level, remaining tries, then action points against the base
            // Cost; the first failing check stops the start, and a false from the action-point
            // check returns without a message here.
            if( ModuleBase<PlayerDataModule>.Instance.Level < stage.LevelLimit)
            {
                DNMTools.ShowMessage(651);
                return;
            }
            if( remainChallengeTimes <= 0 )
            {
                DNMTools.ShowMessage(653);
                return;
            }
            if (DNMTools.CheckActionPointBeforeClickStage(stage.Cost) == false)
            {
                return;
            }
            BattlePrepareInfo battlePrepareInfo = new BattlePrepareInfo();
            battlePrepareInfo.party = ModuleBase<PartyModule>.Instance.SelectedParty.Clone();
            battlePrepareInfo.stage = stage;
            battlePrepareInfo.type = BattleType.Living;

            Singleton<UIManager>.Instance.OpenNextPage(UIName.BattlePrepare, battlePrepareInfo);
        }
    }

    public void SetRewardItem(DivinaMProtocol.ExchangeType type, int param, int num)
    {
        // Item rewards show the icon and its background, with param as the icon value; other
        // rewards show the normal sprite instead. The sprite name and the description are written
        // in both cases.
        DNMTools.RewardItemStruct rewardItem = DNMTools.GetRewardItemStruct(type, param, num);
        NGUITools.SetActive(itemReward.gameObject, rewardItem.IsItem);
        if (rewardItem.IsItem)
        {
            itemReward.Type = rewardItem.itemIconType;
            itemReward.UpdateValue(param);
        }
        
        NGUITools.SetActive(spriteItemRewardBackGround.gameObject, rewardItem.IsItem);
        NGUITools.SetActive(spriteNormalReward.gameObject, !rewardItem.IsItem);
        spriteNormalReward.spriteName = rewardItem.normalRewardIconName;
        labelReward.text = rewardItem.rewardDescribe;
    }
}
