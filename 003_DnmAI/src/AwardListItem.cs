/*
 * A button row in the award menu with a notify badge. Each Redraw hides the badge, then shows the
 * achievement or mail count for those entries when it is nonzero. The attendance row never shows a
 * count.
 */
using UnityEngine;

public class AwardListItem : ButtonListItem
{
    public NotifyMark notifyMark;

    protected override void Redraw()
	{
        base.Redraw();
        // Hiding first clears any badge a reused row still shows from its earlier entry.
        HideCount();
        if (param != null)
        {
            AwardFuncListPanel.AwardFuncID type = (AwardFuncListPanel.AwardFuncID)param.iCommandID;
            if (type == AwardFuncListPanel.AwardFuncID.ACHIEVEMENT)
            {
                int notifyCount = ModuleBase<AchievementModule>.Instance.NotifyCount;
                if (notifyCount != 0)
                {
                    ShowCount(notifyCount);
                }
            }
            else if (type == AwardFuncListPanel.AwardFuncID.MAIL)
            {
                int count = ModuleBase<MailModule>.Instance.NotifyCount;
                if (count != 0)
                {
                    ShowCount(count);
                }
            }

        }
    }

    public void HideCount()
    {
        notifyMark.Stop();
        NGUITools.SetActive(notifyMark.gameObject, false);
    }

    public void ShowCount(int num)
    {
        NGUITools.SetActive(notifyMark.gameObject, true);
        notifyMark.Show(num);
    }
}
