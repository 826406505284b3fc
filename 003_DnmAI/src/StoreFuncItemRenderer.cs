/*
 * A store menu button that adds a notification count badge to the Gacha entry only, using the
 * gacha module's pending count.
 */
using UnityEngine;

public class StoreFuncItemRenderer : ButtonListItem
{
    public NotifyMark notifyMark;

    protected override void Redraw()
    {
        base.Redraw();
        // The badge is hidden first on every redraw, so reused rows and other entries never keep
        // an old count; it is shown only for a positive count.
        HideCount();
        if (param != null)
        {
            var funcID = (StoreMenuController.FuncID)param.iCommandID;
            switch (funcID)
            {
                case StoreMenuController.FuncID.Gacha:
                    int num = ModuleBase<GachaModule>.Instance.NotifyCount;
                    if (num > 0)
                        ShowCount(num);
                    break;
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
