/*
 * Displays one backpack item. Setting EquipItem to a different value stores it and calls
 * Invalidate, and Initialize invalidates as well. Redraw only handles the null case, clearing the
 * icon, name and detail text. Destroy does nothing.
 */
using UnityEngine;
using DivinaMProtocol;

public class CardEquipController : UIComponent
{

    public DNMIcon Icon;
    public UILabel DetailField;
    public UILabel NameField;

    private BackpackItem equipItem = null;
    public BackpackItem EquipItem
    {
        get
        {
            return equipItem;
        }
        set
        {
            if (equipItem == value)
            {
                return;
            }

            equipItem = value;
            Invalidate();
        }
    }

	protected override void Initialize()
	{
        Invalidate();
	}

    protected override void Redraw()
    {
        if (equipItem == null)
        {
            Icon.Clean();
            NameField.text = string.Empty;
            DetailField.text = string.Empty;
        }
    }

	protected override void Destroy()
	{

	}
}
