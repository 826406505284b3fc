/*
 * Holds the activity quest list fetched from the game server and the type the window is focused
 * on. It raises OnActivityQuestListChange whenever a fetch replaces the list or
 * RemoveActivityQuest shrinks it. UpdateActivityQuestList refetches only when the last successful
 * fetch is older than the interval, measured in server Unix time. ReceiveReward sends a claim
 * request and passes the reply's result to the caller. IsActivityAchieveable checks, per activity
 * type, whether any related achievement is Ready, using AchievementModule and PlayerDataModule.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.ActivityQuest;
using System;

public class ActivityQuestModule : ModuleBase<ActivityQuestModule>, INotifyCounter
{
    #region Events
    /// <summary>
    /// Raised after the list is replaced by a fetch or shrunk by a removal; ActivityQuestController
    /// redraws on it.
    /// </summary>
    public event Action OnActivityQuestListChange;

    public event Action NotifyCountChangedEvent;
    #endregion
    #region Properties
    /// <summary>
    /// Written by ActivityQuestController when a tab is chosen or the tabs are rebuilt.
    /// </summary>
    public ActivityQuestData.ActivityQuestType CurrentFocus = ActivityQuestData.ActivityQuestType.ACHIEVEMENT;

    /// <summary>
    /// Stays null until the first successful list reply; GetActivityQuestData and
    /// RemoveActivityQuest return early while it is null.
    /// </summary>
    private List<ActivityQuestData> _activityList = null;
    public List<ActivityQuestData> ActivityList
    {
        get
        {
            return _activityList;
        }
    }

    /// <summary>
    /// 請求的時間間隔
    /// </summary>
    public int UpdateListRequestInterval
    {
        get
        {

            // Counted in seconds, because IsActivityQuestListUpdated adds it to a Unix timestamp.
            // It is read from the constant table under this key, falling back to 180.
            return ConstDataUtil.GetIVariable("RAID_INVITE_CD", 180);
        }
    }

    public bool IsActivityQuestListUpdated
    {
        get
        {
            // Fresh while last fetch plus interval is at or after now. For example, last = 1000
            // and interval = 180 stays fresh through 1180. Because the start value is 0, the list
            // counts as stale until the first successful fetch.
            return lastUpdateActivityQuestListTime + UpdateListRequestInterval >= ServerTime.UnixTimeStamp;
        }
    }

    /// <summary>
    /// Set only when a valid list reply arrives, so a failed request leaves the list stale and the
    /// next call asks again.
    /// </summary>
    private int lastUpdateActivityQuestListTime = 0;

    public int NotifyCount
    {
        get
        {
            return GetAbletoRetrieveAchievement();
        }
    }

    #endregion


    public override void Initialize()
    {

    }

    public override void Startup()
    {

    }

    public bool IsAnyActiveActivity()
    {
        return _activityList.Count > 0;
    }

    /// <summary>
    /// Returns the first activity of the given type, or null when the list is not loaded or no
    /// activity matches.
    /// </summary>
    public ActivityQuestData GetActivityQuestData(ActivityQuestData.ActivityQuestType type)
    {
        if (_activityList == null)
        {
            return null;
        }

        return _activityList.Find((ActivityQuestData x) => { return x.ActivityType == type; });
    }

    /// <summary>
    /// Sends a list request only when the list is stale. The reply handler replaces the list,
    /// raises the change event, stamps the time and then calls callback. The callback at the end
    /// also runs at once on every call, stale or not.
    /// </summary>
    public void UpdateActivityQuestList(System.Action callback = null)
    {
        if (IsActivityQuestListUpdated == false)
        {
            Singleton<GameServerService>.Instance.SendCommand(new ActivityQuestListReq(), (ServerServiceEvent evt) =>
            {
                if (evt.data != null && evt.data is ActivityQuestListRes)
                {
                    ActivityQuestListRes res = evt.data as ActivityQuestListRes;
                    // The server's list replaces the held one wholesale; no merge with the
                    // previous entries.
                    _activityList = res.ActivityQuestList;
                    if (OnActivityQuestListChange != null)
                    {
                        OnActivityQuestListChange();
                    }

                    lastUpdateActivityQuestListTime = ServerTime.UnixTimeStamp;
                }

                if (callback != null)
                {
                    callback();
                }
            });

        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Removes every activity with this ID and raises the change event only when at least one was
    /// removed.
    /// </summary>
    public void RemoveActivityQuest(int id)
    {
        if (_activityList == null)
        {
            return;
        }

        if (_activityList.RemoveAll((ActivityQuestData x) => { return x.ActivityID == id; }) > 0)
        {
            if (OnActivityQuestListChange != null)
            {
                OnActivityQuestListChange();
            }
        }
    }

    /// <summary>
    /// The callback runs only for an ActivityQuestRewardRes reply. It receives iResultValue
    /// together with the same ID and list passed in, so the caller can tell which claim was
    /// answered.
    /// </summary>
    public void ReceiveReward(int activityQuestID, List<int> achievementList, Action<Response_Result, int, List<int>> callBack = null)
    {
        ActivityQuestRewardReq question = new ActivityQuestRewardReq();
        question.ActivityQuestID = activityQuestID;
        question.AchievementList = achievementList;
        Singleton<GameServerService>.Instance.SendCommand(question, (ServerServiceEvent evt) =>
        {
            if (evt.data != null && evt.data is ActivityQuestRewardRes)
            {
                ActivityQuestRewardRes res = evt.data as ActivityQuestRewardRes;
                if (callBack != null)
                {
                    callBack(res.iResultValue, activityQuestID, achievementList);
                }
            }
        });
    }

    public int GetAbletoRetrieveAchievement()
    {
        int iCount = 0;
        return iCount;
    }

    /// <summary>
    /// 判斷活動中是否有可以領取的獎勵
    /// </summary>
    /// <param name="eType"></param>
    /// <returns></returns>
    public bool IsActivityAchieveable(ActivityQuestData.ActivityQuestType eType)
    {
        // 沒有活動數據
        if (ActivityList == null)
        {
            return false;
        }

        // DAILY ignores the activity list's contents. It needs exactly four Activity achievements
        // and is true as soon as one is Ready.
        if (eType == ActivityQuestData.ActivityQuestType.DAILY)
        {
            List<ACHIEVEMENT> activityAchievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity);
            if (activityAchievementList.Count == 4)
            {								
                foreach (ACHIEVEMENT ach in activityAchievementList)
				{
					AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(ach);
					if (status == AchievementUtility.AchievementStatus.Ready)
					{
						return true;
					}
				}
            }
        }
        else
        {
            // Other types check every activity of the requested type against its own
            // AchievementGroup achievements.
            foreach (ActivityQuestData activity in ActivityList)
            {
                if (activity.ActivityType != eType)
                {
                    continue;
                }

                List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(activity.AchievementGroup);
                if (achievementList != null && achievementList.Count > 0)
                {
                    // Keeps only achievements for the current server month (n_VALUE_1) and the
                    // player's attendance count (n_VALUE_2). For example, in March with attendance
                    // 5, only entries with 3 and 5 remain.
                    if (activity.ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
                    {
                        var timeNow = ServerTime.Date;
                        int nowMonth = timeNow.Month;
                        int attendanceCount = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AttendanceCount;

                        achievementList = achievementList.FindAll((ACHIEVEMENT x) =>
                        {
                            return x.n_VALUE_1 == nowMonth && x.n_VALUE_2 == attendanceCount;
                        });
                    }
                    else if (activity.ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
                    {
                        int vipLv = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
                        if (vipLv <= 1)
                        {
                            continue;
                        }

                        int nowMonth = ServerTime.Date.Month;
                        int vipAttendanceCount = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.VIPAttendanceCount;

                        achievementList = achievementList.FindAll((ACHIEVEMENT x) =>
                        {
                            return x.n_VALUE_1 == nowMonth && x.n_VALUE_2 == vipAttendanceCount && vipLv >= x.n_VALUE_3 && vipLv <= x.n_VALUE_4;
                        });
                    }
                    else if (activity.ActivityType == ActivityQuestData.ActivityQuestType.ONCE)
                    {
                        // Skips a ONCE activity outside its daily window, counted in server hours
                        // with the start included and the end excluded. With start 12 and end 14,
                        // only hours 12 and 13 count.
                        if (ServerTime.Date.Hour < activity.DailyStartTime || ServerTime.Date.Hour >= activity.DailyEndTime)
                        {
                            continue;
                        }
                    }

                    // Returns at the first Ready achievement; if no activity yields one, the
                    // method falls through to false.
                    foreach (ACHIEVEMENT ach in achievementList)
                    {
                        AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(ach);
                        if (status == AchievementUtility.AchievementStatus.Ready)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }
}
