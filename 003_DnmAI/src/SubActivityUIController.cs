/*
 * When shown with an int group ID, lists that group's activities from ActivityModule, dropping
 * those that have expired by server time or whose stage WorldModule cannot find, and passes the
 * rest to SetListView. Any other info leaves the list view as it was.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public class SubActivityUIController : ActivityUIController
{
    protected override void OnShow(object info)
    {
        if (info is int)
        {
            List<ActivityData> activityList = new List<ActivityData>(ModuleBase<ActivityModule>.Instance.ActivityGroupDetailData((int)info));
            // Walking backwards keeps indexes valid after RemoveAt. The continue stops an expired
            // entry's removed index from being reused for the stage check.
            for (int i = activityList.Count - 1; i >= 0; i--)
            {
                if (activityList[i].m_iExpireTime <= ServerTime.UnixTimeStamp)
                {
                    activityList.RemoveAt(i);
                    continue;
                }

                StageItem stage = ModuleBase<WorldModule>.Instance.FindStageByID(activityList[i].m_iStageID);
                if (stage == null)
                {
                    activityList.RemoveAt(i);
                }
            }

            this.SetListView(activityList);
        }
    }
}
