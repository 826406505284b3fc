/*
 * Builds, sorts and shows the achievements the player is allowed to see, and updates that list in
 * place after a reward is claimed. On show, OnUpdateListView runs every ACHIEVEMENT table row
 * through ShouldBeDisplay, copies cached condition and reward values into the kept rows, puts
 * Ready entries first and hands the result to listView. List items send "RetrieveReward" upward by
 * name, which reaches RetrieveReward here. RetrieveReward checks capacity, saves the scroll
 * position and sends the claim. On success, RetrieveRewardHandler edits listDisplayerAchievement,
 * re-sorts it and scrolls back to the saved position.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class AchievementController : UIViewContainer
{
    public UIItemList listView;
    /// <summary>
    /// Scroll position captured just before a claim request and restored after the list is rebuilt,
    /// so the view does not jump back to the top.
    /// </summary>
    private UnityEngine.Vector3 _previousListViewPosition;
    /// <summary>
    /// The set currently shown, unsorted. It is rebuilt by OnUpdateListView, edited in place by
    /// RetrieveRewardHandler, and set to null in OnHide.
    /// </summary>
    private List<ACHIEVEMENT> listDisplayerAchievement = null;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(275);
        }
    }

    protected override void OnShow(object info)
    {
        OnUpdateListView();
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnHide()
    {
        listDisplayerAchievement = null;
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }
    protected override void Start()
    {
        base.Start();
       
    }
    /// <summary>
    /// Rebuilds the list from the table on every call. The shown list is a sorted copy, while
    /// listDisplayerAchievement keeps the unsorted set.
    /// </summary>
    public void OnUpdateListView()
    {
        listDisplayerAchievement = GetDisplayAchieveList();
        List<ACHIEVEMENT> finalAchieves = SortAchieveList(listDisplayerAchievement);

        SetListView(finalAchieves);
    }
    /// <summary>
    /// A stable split by status: Ready entries first, then all others, each group keeping its input
    /// order. For example, [A unfit, B ready, C unfit] becomes [B, A, C].
    /// </summary>
    private List<ACHIEVEMENT> SortAchieveList(List<ACHIEVEMENT> list)
    {
        List<ACHIEVEMENT> finalAchieves = new List<ACHIEVEMENT>();
        List<ACHIEVEMENT> unGet = new List<ACHIEVEMENT>();

        foreach (ACHIEVEMENT achieve in list)
        {
            if (ModuleBase<AchievementModule>.Instance.GetAchievementStatus(achieve) == AchievementUtility.AchievementStatus.Ready)
            {
                finalAchieves.Add(achieve);
            }
            else
            {
                unGet.Add(achieve);
            }
        }
        finalAchieves.AddRange(unGet);
        return finalAchieves;
    }

    /// <summary>
    /// If listView is not assigned, the call does nothing. Otherwise the new provider is set before
    /// Invalidate and Refresh so the redraw reads the new data.
    /// </summary>
    private void SetListView(List<ACHIEVEMENT> list)
    {
        if (listView != null)
        {
            listView.DataProvider = list;
            listView.Invalidate(true);
            listView.Refresh(true);
        }
    }

    /// <summary>
    /// Returns whether a row may be listed. n_DISPLAY of 4 or more hides it, invite types are
    /// hidden while the exchange-serial version is 0, and a row whose prerequisite is missing,
    /// Unfit or Unknown is hidden. Got or Unknown rows are hidden, and after that n_DISPLAY
    /// decides.
    /// </summary>
    private bool ShouldBeDisplay(ACHIEVEMENT data)
    {
        if (data == null) return false;
        if (data.n_DISPLAY >= 4) return false;
        if (data.n_CONDITION_TYPE == (short)AchievementType.Invite_Number || data.n_CONDITION_TYPE == (short)AchievementType.Invite_Highest)
        {
            if (Singleton<GameServerService>.Instance.GetVersion(VersionType.Version_Exchange_Serial) == 0) return false;
        }

        // A nonzero n_PREPOSITION is the ID of another achievement that must be at least past
        // Unfit before this row can appear.
        if (data.n_PREPOSITION != 0)
        {
            ACHIEVEMENT achieveData = ModuleBase<AchievementModule>.Instance.GetAchievementData(data.n_PREPOSITION);
            if (achieveData == null) return false;

            AchievementUtility.AchievementStatus PreStatus =
            ModuleBase<AchievementModule>.Instance.GetAchievementStatus(achieveData);

            if (PreStatus == AchievementUtility.AchievementStatus.Unfit
                || PreStatus == AchievementUtility.AchievementStatus.Unknown) return false;
        }
        AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(data);

        if (status == AchievementUtility.AchievementStatus.Got || status == AchievementUtility.AchievementStatus.Unknown) return false;
        // Mode 1 shows a row only while it can be claimed, and mode 2 shows any row that is
        // neither Got nor Unknown.
        if (data.n_DISPLAY == 1 && status == AchievementUtility.AchievementStatus.Ready) return true;
        if (data.n_DISPLAY == 2) return true;
        // Mode 3 shows the row once the player has any progress for its condition type. For
        // example, a Level row is shown as soon as Level is 1.
        if (data.n_DISPLAY == 3)
        {
            switch ((AchievementType)data.n_CONDITION_TYPE)
            {
                case AchievementType.Login_Day:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AccumulateLogin > 0) return true;
                    break;
                case AchievementType.TopUp:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Consumption > 0) return true;
                    break;
                case AchievementType.Level:
                    if (ModuleBase<PlayerDataModule>.Instance.Level > 0) return true;
                    break;
                case AchievementType.Invite_Number:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InvitedNumber > 0) return true;
                    break;
                case AchievementType.Invite_Highest:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.HighestInviter > 0) return true;
                    break;
                case AchievementType.Survival_TotalWins:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalWins > 0) return true;
                    break;
                case AchievementType.CoordinationLevel:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationLevel > 0) return true;
                    break;
                case AchievementType.CoordinationKilled:
                    if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationKilled > 0) return true;
                    break;
                // Counter-based types and any type not listed above are shown when the counter
                // data has a key equal to the count group written as text, so group 12 looks up
                // "12".
                case AchievementType.UnLockBook_20:
                case AchievementType.UnLockMagicCircle_21:
                case AchievementType.UnLockSkill_22:
                case AchievementType.UnLockSuccessSkill_23:
                case AchievementType.UnLockSkillEffect_24:
                default:
                    if (ModuleBase<AchievementModule>.Instance.AchievementCounterData.ContainsKey(data.n_COUNT_GROUP.ToString()))
                        return true;
                    break;
            }
        }
        // Reached by mode 0, by negative modes, by mode 1 rows that are not Ready, and by mode 3
        // rows with no progress.
        return false;
    }

    /// <summary>
    /// Filters the whole table and then overwrites condition type and reward fields from the module
    /// cache. The overwrite goes into the same objects the table enumeration yielded.
    /// </summary>
    private List<ACHIEVEMENT> GetDisplayAchieveList()
    {
        List<ACHIEVEMENT> tempList = new List<ACHIEVEMENT>();
        //所有成就
        DataTable table = ConstDataReader.Instance.GetTable("ACHIEVEMENT");
        foreach (ACHIEVEMENT data in table)
        {
            if (ShouldBeDisplay(data))
            {
                tempList.Add(data);
            }
        }

        // Filtering runs before this overwrite, so ShouldBeDisplay sees the values the rows held
        // before the cache is applied in this call.
        foreach (ACHIEVEMENT data in tempList)
        {
            AchievementCacheData temp = ModuleBase<AchievementModule>.Instance.GetAchievementCache(data.n_ID);
            if (temp != null)
            {
                data.n_CONDITION_TYPE = temp.m_AchievementType;
                data.n_ITEMTYPE = temp.m_RewardType;
                data.n_QUANTITY = temp.m_RewardParam1;
                data.n_QUANTITY2 = temp.m_RewardParam2;
            }
        }

        return tempList;
    }

    /// <summary>
    /// Reward type 1 is held back while ItemModule is full, and type 6 while CardModule is full,
    /// each with its own message. Other types go straight to the claim.
    /// </summary>
    void RetrieveReward(ACHIEVEMENT data)
    {
        if (data == null) return;
        if (data.n_ITEMTYPE == 1)
        {
            if (ModuleBase<ItemModule>.Instance.IsFull)
            {
                DNMTools.ShowItemFullMessage();
                return;
            }
        }
        else if (data.n_ITEMTYPE == 6)
        {

            if (ModuleBase<CardModule>.Instance.IsFull)
            {
                DNMTools.ShowCardFullMessage();
                return;
            }
        }
        // The position must be saved before the request because the handler may run later and
        // rebuild the list.
        _previousListViewPosition = listView.NowRelatePosition;
        // A false return means the request was not sent, and UI text 848 is shown; the handler is
        // only passed along as the callback.
        if (!ModuleBase<AchievementModule>.Instance.RetrieveAchievementReward(data, RetrieveRewardHandler, true))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(848));
        }
    }

    private void RetrieveRewardHandler(ACHIEVEMENT data, Response_Result iResult)
    {
        // Any result other than a successful claim leaves the list untouched.
        if (data == null || iResult != Response_Result.success_AchievementClaim) return;

        // The first entry with the claimed ID is removed. The break stops the enumeration right
        // after the list is modified.
        foreach (ACHIEVEMENT achieve in listDisplayerAchievement)
        {
            if (achieve.n_ID == data.n_ID)
            {
                listDisplayerAchievement.Remove(achieve);
                break;
            }
        }

        // Adds achievements that name the claimed one as their prerequisite and now pass
        // ShouldBeDisplay, and skips any already in the list.
        DataTable table = ConstDataReader.Instance.GetTable("ACHIEVEMENT");
        foreach (ACHIEVEMENT data2 in table)
        {
            if (data2.n_PREPOSITION != data.n_ID) continue;
            if (!ShouldBeDisplay(data2)) continue;
            if (!listDisplayerAchievement.Contains(data2))
            {
                listDisplayerAchievement.Add(data2);
            }
            else
            {
                UnityEngine.Debug.Log("成就已存在列表內");
            }
        }

        // Only the reward fields are refreshed here. The condition type keeps whatever value each
        // object already holds.
        foreach (ACHIEVEMENT temp in listDisplayerAchievement)
        {
            AchievementCacheData temp2 = ModuleBase<AchievementModule>.Instance.GetAchievementCache(temp.n_ID);
            if (temp2 != null)
            {
                temp.n_ITEMTYPE = temp2.m_RewardType;
                temp.n_QUANTITY = temp2.m_RewardParam1;
                temp.n_QUANTITY2 = temp2.m_RewardParam2;
            }
        }

        List<ACHIEVEMENT> finalAchieves = SortAchieveList(listDisplayerAchievement);
        SetListView(finalAchieves);
        // Moves back to where the player was before claiming, after the new provider has been
        // drawn.
        listView.MoveToPosition(_previousListViewPosition, true);
    }
}
