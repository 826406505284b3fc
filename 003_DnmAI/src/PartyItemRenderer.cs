/*
 * Renders one party. Assigning Data moves the member-changed subscription from the old PartyItem
 * to the new one, and each member change calls Invalidate(false). Redraw gives MemberListView
 * either the member list or, when IncludeFriend is set, the list with the friend, and then
 * refreshes it. Member clicks are forwarded to the owning list view.
 */
using UnityEngine;

public class PartyItemRenderer : AbstractItemRenderer
{
    public bool IncludeFriend;
    public UISimpleList MemberListView;

    private PartyItem item;
    public override object Data
    {
        set
        {
            // The old item is unsubscribed first so that a party the renderer no longer shows
            // cannot keep invalidating it.
            if (item != null)
            {
                item.OnMemberChanged -= MemberChanedHandler;
            }
            item = value as PartyItem;
            base.Data = item;
            if (item != null)
            {
                item.OnMemberChanged += MemberChanedHandler;
            }
        }
    }

    protected override void Awake()
    {
        MemberListView.IsAutoHide = false;
        MemberListView.ItemClickEvent += MemberClickHandler;
        base.Awake();
    }


    private void MemberClickHandler(object obj)
    {
        listView.DispatchItemClick(obj);
    }

    protected override void Redraw()
    {
        if (item != null)
        {
            if (!IncludeFriend)
            {
                MemberListView.DataProvider = item.MemberList;
            }
            else
            {
                MemberListView.DataProvider = item.MemberListWithFriend;
            }
        }
        else
        {
            MemberListView.DataProvider = null;
        }
        MemberListView.Invalidate(true);
        MemberListView.Refresh();
    }

    private void MemberChanedHandler(CardSlot slot)
    {
        Invalidate(false);
    }
   
}
