/*
 * List row for a party slot. It shows the slot's current card in a level-sorted icon and marks the
 * row at index 0 as leader. It subscribes to the bound CardSlot's OnVariablesChanged, so changes
 * to the slot redraw the row.
 */
using UnityEngine;

public class PartyCardItemRenderer : AbstractItemRenderer
{
    public CardIcon Icon;
    public GameObject LeaderMark;
	private CardSlot item;

    public override object Data 
    { 
        set
        {
            base.Data = value;
            // The old slot is unsubscribed before the new one is bound, so a reused row never
            // redraws for a slot it no longer shows. Destroy drops the last subscription.
            if(item != null)
            {
                item.OnVariablesChanged -= Invalidate;
            }
            item = data as CardSlot;
            if(item != null)
            {
                item.OnVariablesChanged += Invalidate;
            }
        }
    }

    protected override void Initialize()
    {
        Icon.SortType = CardSortType.LEVEL;
        
    }

    private void ItemClickHandler()
    {
        ItemClickHandler(null);
    }

    private void ItemClickHandler(object data)
    {
        if (item != null)
        {
            base.SendMessageUpwards("CardMemberClickHandler", item);
        }
    }

	protected override void Destroy()
	{
		if(item != null)
		{
			item.OnVariablesChanged -= Invalidate;
			item = null;
		}
	}

	protected override void Redraw()
    {
		if (item != null)
		{
            NGUITools.SetActive(LeaderMark, DataIndex == 0);
		    Icon.CardItem = item.CurrentItem;
            Icon.Invalidate(true);
		}
        else
        {
            Icon.CardItem = null;
            NGUITools.SetActive(LeaderMark, false);
        }
    }
}
