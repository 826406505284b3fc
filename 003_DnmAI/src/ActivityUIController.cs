/// <summary>
/// Activity list page that asks WorldModule for the daily stage record on each Show until a reply
/// arrives, and reports itself created only after that reply, since CheckCreated ANDs the base
/// check with isUpdated. OnShow copies ActivityModule's group list and drops groups whose
/// m_iExpireTime is at or before the server's Unix time. It walks the list backwards so RemoveAt
/// does not shift entries not yet visited, then hands the rest to the list view, which is
/// invalidated and refreshed.
/// </summary>
public class ActivityUIController : UIViewContainer
{
    public UIItemList listView;
    private bool isUpdated = false;
    /// <summary>
    /// 活动
    /// </summary>
    public override string Title
    {
        get { return ConstDataUtil.GetUIText(29); }
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        if (!isUpdated)
        {
            ModuleBase<WorldModule>.Instance.SendCommand(new DivinaMProtocol.Battle.DailyStageRecordReq(), UpdateDailyRecordHandler);
        }
        base.Show(data, callback, useTransition);
    }

    private void UpdateDailyRecordHandler(ServerServiceEvent evt)
    {
        isUpdated = true;
    }
    public override bool CheckCreated()
    {
        return base.CheckCreated() && isUpdated;
    }

    protected override void OnShow(object info)
    {
        var list = new System.Collections.Generic.List<ActivityGroupData>(ModuleBase<ActivityModule>.Instance.listActivityGroupData);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].m_iExpireTime <= ServerTime.UnixTimeStamp)
                list.RemoveAt(i);
        }
        SetListView<ActivityGroupData>(list);
    }

    protected void SetListView<T>(System.Collections.Generic.List<T> listActive)
    {
        if (listView != null)
        {
            listView.DataProvider = listActive;
            listView.Invalidate(true);
            listView.Refresh(true);
        }
    }
}
