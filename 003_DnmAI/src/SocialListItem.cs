using UnityEngine;

/// <summary>
/// A social menu button that can carry a notification badge. On each redraw the badge is hidden,
/// then shown with ApplyNumber only on the Invite entry and only when that count is non-zero.
/// </summary>
public class SocialListItem : ButtonListItem
{
    public NotifyMark notifyMark;

    protected override void Redraw()
    {
        base.Redraw();

        HideCount();
        if (param != null)
        {
            SocialUIController.SocialFuncID id = (SocialUIController.SocialFuncID)param.iCommandID;

            if (id == SocialUIController.SocialFuncID.Invite && ModuleBase<SocialModule>.Instance.ApplyNumber != 0)
            {
                ShowCount(ModuleBase<SocialModule>.Instance.ApplyNumber);
            }
        }
    }

    public void HideCount()
    {
        // The mark is stopped before its object is deactivated. ShowCount does the reverse and
        // activates the object before calling Show.
        notifyMark.Stop();
        NGUITools.SetActive(notifyMark.gameObject, false);

    }

    public void ShowCount(int num)
    {
        NGUITools.SetActive(notifyMark.gameObject, true);
        notifyMark.Show(num);
    }
}
