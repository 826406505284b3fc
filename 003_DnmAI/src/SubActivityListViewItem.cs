/*
 * Renders one entry in a sub-activity list and starts its battle on click. Redraw resolves the
 * activity through the SCHEDULE_ACTIVITY table, its group through SCHEDULE_ACTIVITY_NAME and its
 * stage through WorldModule, then fills the type, name, cost, remaining time, daily plays and
 * banner sprite. OnClick checks level, action points and the daily play limit with its VIP bonus
 * before opening the comrade list with a prepared battle.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public class SubActivityListViewItem : AbstractItemRenderer
{
    public UILabel activityType;
    public UILabel activityName;
    public UILabel activityTime;
    public UILabel activityCost;
    public UISprite backgroundSprite;

    /// <summary>
    /// Set through Data; anything that is not an ActivityData leaves it null, and both Redraw and
    /// OnClick then do nothing.
    /// </summary>
    private ActivityData activity;

    public UnityEngine.GameObject activityTimesObj;
    public UILabel activityRemainTimes;

    /// <summary>
    /// Banner kinds stored in SCHEDULE_ACTIVITY.n_BANNER_TYPE; each value other than NONE picks a
    /// background sprite below.
    /// </summary>
    private enum ACTIVITY_BANNER_TYPE
    {
        NONE = 0,
        MONEY = 1,
        FERTILIZER = 2,
        EXP = 3,
        SKILL = 4,
        ROLE = 5,
    }

    public override object Data
    {
        set
        {
            this.activity = value as ActivityData;
            base.Data = this.activity;
        }
    }

    protected override void Redraw()
    {
        if (this.activity == null)
        {
            return;
        }

        SCHEDULE_ACTIVITY tempActivityInfo = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY>(ConstDataTables.SCHEDULE_ACTIVITY, this.activity.m_iActivityID);
        // Without a schedule row nothing is redrawn, so the labels keep whatever they showed
        // before.
        if (tempActivityInfo == null)
        {
            return;
        }

        SCHEDULE_ACTIVITY_NAME groupActivityInfo = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY_NAME>(ConstDataTables.SCHEDULE_ACTIVITY_NAME, tempActivityInfo.n_GROUP);
        if (groupActivityInfo != null)
        {
            StageItem stage = ModuleBase<WorldModule>.Instance.FindStageByID(this.activity.m_iStageID);
            if (stage != null)
            {
                activityCost.text = stage.Cost.ToString();
                // A daily limit of 0 means unlimited, so the counter is hidden. For example, a
                // limit of 5 with 2 plays shows "3/5".
                if (stage.Data.n_DAY_TIME == 0)
                {                  
                    NGUITools.SetActive(activityTimesObj, false);
                }
                else
                {
                    NGUITools.SetActive(activityTimesObj, true);
                    int numDailyActivityCount = stage.Data.n_DAY_TIME;
                    activityRemainTimes.text = string.Format("{0}/{1}", numDailyActivityCount - stage.PlayedCount, numDailyActivityCount);
                }
            }
            activityType.text = groupActivityInfo.s_TYPE_NAME;
            activityName.text = ConstDataUtil.GetStageName(this.activity.m_iStageID);
            // Remaining seconds are the expiry minus the current server time, formatted with text
            // 431.
            activityTime.text = DNMTimerManager.GetRemainTimeText(this.activity.m_iExpireTime - ServerTime.UnixTimeStamp, 431, 0);
        }
        else
        {
            // If the group row is missing, every label is blanked but the banner is still set
            // below.
            activityType.text = string.Empty;
            activityName.text = string.Empty;
            activityTime.text = string.Empty;
            activityCost.text = string.Empty;
        }

        #region Banner Type UI Change 
        int type = tempActivityInfo.n_BANNER_TYPE;
        // NONE and unknown values fall through and keep the sprite the item already had.
        switch (type)
        {
            case (int)ACTIVITY_BANNER_TYPE.MONEY:
                backgroundSprite.spriteName = "U_MAIN_021_01";
                break;
            case (int)ACTIVITY_BANNER_TYPE.FERTILIZER:
                backgroundSprite.spriteName = "U_MAIN_021_02";
                break;
            case (int)ACTIVITY_BANNER_TYPE.EXP:
                backgroundSprite.spriteName = "U_MAIN_021_03";
                break;
            case (int)ACTIVITY_BANNER_TYPE.SKILL:
                backgroundSprite.spriteName = "U_MAIN_021_04";
                break;
            case (int)ACTIVITY_BANNER_TYPE.ROLE:
                backgroundSprite.spriteName = "U_MAIN_021_05";
                break;
        }
        #endregion   
    }

    public void OnClick()
    {
        if (this.activity == null)
        {
            return;
        }

        //AP값 비교 로직
        StageItem stage = ModuleBase<WorldModule>.Instance.FindStageByID(this.activity.m_iStageID);
        if (stage != null)
        {
            // Each failed check shows its message and stops, so the page opens only if all checks
            // pass.
            if (ModuleBase<PlayerDataModule>.Instance.Level < stage.LevelLimit)
            {
                DNMTools.ShowMessage(651);
                return;
            }

            // Returns without a message of its own, since the helper is what reports a shortage.
            if (!DNMTools.CheckActionPointBeforeClickStage(stage.Cost))
                return;

            //하루 클리어 갯수 체크
            if (stage.Data.n_DAY_TIME > 0 && stage.PlayedCount >= stage.Data.n_DAY_TIME + ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.ActivityCount))
            {
                DNMTools.ShowMessage(653);
                return;
            }            

            BattlePrepareInfo temp = new BattlePrepareInfo();
            // The comrade list receives a clone of the selected party rather than the party object
            // itself.
            temp.party = ModuleBase<PartyModule>.Instance.SelectedParty.Clone();
            temp.stage = stage;
            temp.type = BattleType.Activity;

            Singleton<UIManager>.Instance.OpenNextPage(UIName.ComradeList, temp);
        }
    }
}
