/*
 * Rather than drawing itself, each row adds the card's actor at its own index in the party
 * portrait singleton. It removes that index's actor when the slot is empty or the data is not a
 * CardSlot.
 */
using UnityEngine;

public class PortraitItemRenderer : AbstractItemRenderer
{
    public CardTypeController TypeController;

    protected override void Redraw()
    {
        CardSlot slot = data as CardSlot;
        if(slot != null)
        {
            if (slot.CurrentItem != null)
            {
                Singleton<PartyPortraitController>.Instance.AddActor(DataIndex, slot.CurrentItem.CardID);
            }
            else
            {
                Singleton<PartyPortraitController>.Instance.RemoveActor(DataIndex);
            }
        }
        else
        {
            Singleton<PartyPortraitController>.Instance.RemoveActor(DataIndex);
        }
    }
}
