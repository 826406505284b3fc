/*
 * Keeps the client's active and recent activity lists and groups the active ones by the n_GROUP
 * column of the SCHEDULE_ACTIVITY table. A server ActivityListRes reaches UpdateActivity in one of
 * two ways: through the command handler registered in Initialize, or through ActivityListResponse,
 * which also raises OnActivityChanged. UpdateActivity replaces both lists, sorts them by activity
 * ID and rebuilds the group map along with one representative entry per group. Readers can then
 * fetch a group by ID, take a copy of the recent list, or ask whether any activity exists.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol.Common;
using DivinaMProtocol.Battle;

/// <summary>
/// Holds a copy of one activity's data plus the group it belongs to; UpdateActivity makes one for
/// the first activity it meets in each group.
/// </summary>
public class ActivityGroupData : ActivityData
{   
    public int iGroupID;

    public ActivityGroupData(ActivityData data)
        : base(data)
    {
    }
}

public class ActivityModule : ModuleBase<ActivityModule>
{
    public event Action OnActivityChanged;

    private List<ActivityData> listActiveActivity = new List<ActivityData>();
    private List<ActivityData> listRecentActivity = new List<ActivityData>();
    /// <summary>
    /// Maps a schedule group ID to its active activities; because the active list is sorted first,
    /// each group's list is in ascending activity ID order.
    /// </summary>
    private Dictionary<int, List<ActivityData>> dicOrganizedActiveActivity = 
        new Dictionary<int,List<ActivityData>>();

    public List<ActivityGroupData> listActivityGroupData = new List<ActivityGroupData>();

    /// <summary>
    /// Returns null when no active activity maps to groupID; otherwise returns the list held in the
    /// map, not a copy.
    /// </summary>
    public List<ActivityData> ActivityGroupDetailData(int groupID)
    {
        if (dicOrganizedActiveActivity.ContainsKey(groupID) )
        {
            return dicOrganizedActiveActivity[groupID];
        }
        else
        {
            return null;
        }
    }


    public override void Dispose()
    {
        OnActivityChanged = null;
        base.Dispose();
    }

    public override void Startup()
    {
    }

    public override void Initialize()
    {
        RegisterCommandHandler<ActivityListReq>(UpdateActivityhandler);   
    }

    /// <summary>
    /// Copies only the recent list, so callers can change the result without touching module state.
    /// </summary>
    public List<ActivityData> ListAllActivities()
    {
        return new List<ActivityData>(listRecentActivity);
    }

    private void UpdateActivityhandler(object data)
    {
        ActivityListRes res = (ActivityListRes)data;
        UpdateActivity(res.listActiveActivity, res.listRecentActivity);
    }

    /// <summary>
    /// Keeps references to both lists and sorts them in place, so the caller's lists are reordered
    /// too. Activities with no SCHEDULE_ACTIVITY row stay in the flat lists but join no group.
    /// Example: active IDs 5, 2, 9 in groups 1, 1, 3 sort to 2, 5, 9; group 1 gets [2, 5], and its
    /// ActivityGroupData is built from activity 2.
    /// </summary>
    public void UpdateActivity(List<ActivityData> listActive, List<ActivityData> listRecent)
    {
        this.listActiveActivity = listActive;
        this.listRecentActivity = listRecent;

        this.listActiveActivity.Sort((x, y) => x.m_iActivityID - y.m_iActivityID);
        this.listRecentActivity.Sort((x, y) => x.m_iActivityID - y.m_iActivityID);

        // Both collections are cleared before the rebuild so that groups from the previous
        // response do not linger.
        dicOrganizedActiveActivity.Clear();
        listActivityGroupData.Clear();
        foreach (ActivityData activityData in this.listActiveActivity)
        {
            var data = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY>(ConstDataTables.SCHEDULE_ACTIVITY, 
                activityData.m_iActivityID);
            if (data == null)
                continue;

            if (dicOrganizedActiveActivity.ContainsKey(data.n_GROUP))
            {
                dicOrganizedActiveActivity[data.n_GROUP].Add(activityData);
            }
            else
            {
                var childList = new List<ActivityData>();
                childList.Add(activityData);
                dicOrganizedActiveActivity.Add(data.n_GROUP, childList);

                listActivityGroupData.Add(new ActivityGroupData(activityData) { iGroupID = data.n_GROUP });
            }
        }
    }

    /// <summary>
    /// Ignores null events and payloads of any other type; listeners are called only after the data
    /// has been rebuilt.
    /// </summary>
    public void ActivityListResponse(ServerServiceEvent evt)
    {
        if (evt != null && evt.data is ActivityListRes)
        {
            var res = evt.data as ActivityListRes;
            UpdateActivity(res.listActiveActivity, res.listRecentActivity);
            if (OnActivityChanged != null)
            {
                OnActivityChanged();
            }
        }
    }

    public bool IsAnyActivityExist()
    {
        return listActiveActivity.Count > 0 || listRecentActivity.Count > 0;
    }
}
