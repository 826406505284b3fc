/*
 * Draws one entry of the card function list; each redraw first hides the notification badge, then,
 * for the GALLERY entry only, shows it with the gallery module's pending count when that count is
 * not zero.
 */
using UnityEngine;

public class CardFuncListItem : ButtonListItem
{
    public NotifyMark notifyMark;

    protected override void Redraw()
    {
        base.Redraw();
        HideCount();
        if (param != null)
        {
            CardFuncListPanel.CardFuncID id = (CardFuncListPanel.CardFuncID)param.iCommandID;
            if (id == CardFuncListPanel.CardFuncID.GALLERY)
            {
                int count = ModuleBase<GalleryModule>.Instance.NotifyCount;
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
