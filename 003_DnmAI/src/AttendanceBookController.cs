using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;

/// <summary>
/// Attendance book popup: one tile per row of this month's book, of the VIP book for the player's
/// VIP level and, while the newcomer book is on, of the newcomer rewards; a click on a claimable
/// tile claims its reward and plays the tile's effect.
/// </summary>
public class AttendanceBookController : UIViewContainer
{
    public UIItemList listView;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(715);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        listView.ItemClickEvent += ItemClickHandler;
    }

    protected override void OnShow(object info)
    {
        OnUpdateListView();
    }

    /// <summary>
    /// Slot 1 of a book row is its month; a VIP row also names its VIP range in slots 3 and 4.
    /// </summary>
    private void OnUpdateListView()
    {
        int month = ServerTime.Date.Month;
        int vipLevel = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
        AchievementModule module = ModuleBase<AchievementModule>.Instance;
        List<ACHIEVEMENT> list = module.GetSpecifyAchievement(AchievementType.AttendanceBook).FindAll(x => x.n_VALUE_1 == month);
        list.AddRange(module.GetSpecifyAchievement(AchievementType.VIP_Attendance).FindAll(x => x.n_VALUE_1 == month && vipLevel >= x.n_VALUE_3 && vipLevel <= x.n_VALUE_4));
        if (ModuleBase<PlayerDataModule>.Instance.LocalData.nowNewComerAttendBook)
        {
            list.AddRange(module.GetAchievemetByDisplayType(DisplayType.NewComeReward));
        }
        listView.DataProvider = list;
        listView.Invalidate(true);
        listView.Refresh(true);
    }

    /// <summary>
    /// Only a tile showing its reward as claimable sends a claim; a full bag or card box stops it first.
    /// </summary>
    private void ItemClickHandler(object data)
    {
        ACHIEVEMENT achievement = data as ACHIEVEMENT;
        AttendanceBookRewardItemRenderer tile = listView.FindItemRendererByData(achievement) as AttendanceBookRewardItemRenderer;
        if (tile == null || tile.Status != AchievementUtility.AchievementStatus.Ready)
        {
            return;
        }
        if (achievement.n_ITEMTYPE == (int)ExchangeType.Item && ModuleBase<ItemModule>.Instance.IsFull)
        {
            DNMTools.ShowItemFullMessage();
            return;
        }
        if (achievement.n_ITEMTYPE == (int)ExchangeType.Card && ModuleBase<CardModule>.Instance.IsFull)
        {
            DNMTools.ShowCardFullMessage();
            return;
        }
        if (!ModuleBase<AchievementModule>.Instance.RetrieveAchievementReward(achievement, RetrieveRewardHandler, true))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(848));
        }
    }

    /// <summary>
    /// A claimed tile plays its effect, then every tile draws its new status.
    /// </summary>
    private void RetrieveRewardHandler(ACHIEVEMENT data, Response_Result iResult)
    {
        if (iResult != Response_Result.success_AchievementClaim)
        {
            return;
        }
        AttendanceBookRewardItemRenderer tile = listView.FindItemRendererByData(data) as AttendanceBookRewardItemRenderer;
        if (tile != null)
        {
            tile.PlayAchievementEffect(op => listView.Refresh(true));
        }
    }
}
