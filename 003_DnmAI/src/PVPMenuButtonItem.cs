/*
 * Holds the PVP navigation bar placed on the PVP list screens. Each button opens its page through
 * UIManager, and two notify marks show how many PVP_Rank and PVP_DailyWins rewards can be claimed.
 * The counts are taken in Awake, so screens recreate the bar to refresh them. The join button runs
 * a chain of checks before it opens the rival list.
 */
using UnityEngine;
using DivinaMProtocol;

public class PVPMenuButtonItem : UIComponent
{
    public UIButton btnRankingList;
    public UIButton btnRankingReward;
    public UIButton btnDailyRewardList;
    public UIButton btnGradeList;
    public UIButton btnPVPJoin;

    public NotifyMark notifyMarkRankingReward;
    public NotifyMark notifyMarkDailyReward;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(btnRankingList.gameObject).onClick += OnClickRanking;
        UIEventListener.Get(btnRankingReward.gameObject).onClick += OnClickRankingReward;
        UIEventListener.Get(btnDailyRewardList.gameObject).onClick += OnClickDailyReward;
        UIEventListener.Get(btnGradeList.gameObject).onClick += OnClickGrade;
        UIEventListener.Get(btnPVPJoin.gameObject).onClick += OnClickPVPJoin;

        UpdateRankingRewardCount();
    }

    protected override void Initialize()
    {
        Invalidate();
    }

    protected override void Redraw()
    {
    }

    protected override void Destroy()
    {
    }

    private void OnClickRanking(GameObject Obj)
    {
        UIManager.Instance.OpenNextPage(UIName.PVP_RankingList, null);
    }

    private void OnClickRankingReward(GameObject Obj)
    {
        UIManager.Instance.OpenNextPage(UIName.PVP_RankRewardList, null);
    }

    private void OnClickDailyReward(GameObject Obj)
    {
        UIManager.Instance.OpenNextPage(UIName.PVP_DailyRewardList, null);
    }

    private void OnClickGrade(GameObject Obj)
    {
        UIManager.Instance.OpenNextPage(UIName.PVP_GradeRewardList, null);
    }

    private void OnClickPVPJoin(GameObject Obj)
    {
        // The checks run in order, and each failure shows a message and stops: a level below
        // variable 158, a zero from IsPvpRuning, an empty rival list, then a rival list not yet
        // received or one allowed to be refreshed.
        int iPlayerLv = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
        int iLevelLimit = ConstDataUtil.GetIVariable(158);
        if(iLevelLimit > iPlayerLv)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(835));
            return;
        }

        // The rank list screen keeps this result as an id; here only zero blocks.
        if(ModuleBase<PVPModule>.Instance.IsPvpRuning() == 0)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(635));
            return;
        }

        if(ModuleBase<PVPModule>.Instance.RivalList == null || ModuleBase<PVPModule>.Instance.RivalList.Count <= 0)
        {
            DNMTools.ShowMessage(2253);
            return;
        }

        if(!ModuleBase<PVPModule>.Instance.IsReceivedRivalList || ModuleBase<PVPModule>.Instance.IsAllowRequestNewMatchList)
        {
            // A new rival list is also requested here, so a later press can pass this check once
            // the list is received and no new request is allowed.
            ModuleBase<PVPModule>.Instance.UpdatePVPRivalList();
            DNMTools.ShowMessage(2253);
            return;
        }

        UIManager.Instance.OpenNextPage(UIName.PVP_RivalList, null);
    }

    public void UpdateRankingRewardCount()
    {
        // Each mark is activated and shown with its count when the count is positive; at zero or
        // less it is stopped and deactivated.
        int iRankingRewardCount = ModuleBase<AchievementModule>.Instance.GetAbletoRetrieveAchievement(false, (short)AchievementType.PVP_Rank);
        if (iRankingRewardCount > 0)
        {
            NGUITools.SetActive(notifyMarkRankingReward.gameObject, true);
            notifyMarkRankingReward.Show(iRankingRewardCount);
        }
        else
        {
            notifyMarkRankingReward.Stop();
            NGUITools.SetActive(notifyMarkRankingReward.gameObject, false);
        }
        int iDailyRewardCount = ModuleBase<AchievementModule>.Instance.GetAbletoRetrieveAchievement(false, (short)AchievementType.PVP_DailyWins);
        if (iDailyRewardCount > 0)
        {
            NGUITools.SetActive(notifyMarkDailyReward.gameObject, true);
            notifyMarkDailyReward.Show(iDailyRewardCount);
        }
        else
        {
            notifyMarkDailyReward.Stop();
            NGUITools.SetActive(notifyMarkDailyReward.gameObject, false);
        }
    }
}
