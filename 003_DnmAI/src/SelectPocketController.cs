/*
 * Shows details of one selected item above an equip button. Setting SelectedItem to a new value
 * calls Invalidate. Redraw then looks the item up in the POCKET_CONTEXT table and shows its
 * s_itemInfo text and an owned/stack count. A selection message with exactly one item selects it;
 * an empty, multiple or null selection clears it. The equip button clears the selection and sends
 * OnConfirmSelection to ancestors.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectPocketController : UIComponent
{
    public UILabel ContextField;
    public DNMText HintField;
    public UIButton EquipBtn;
    private ITEM_DATA selectedItem;

    public ITEM_DATA SelectedItem
    {
        get { return selectedItem; }
        set
        {
            if (selectedItem == value)
            {
                return;
            }
            selectedItem = value;
            Invalidate(false);
        }
    }

    protected override void Initialize()
    {
        UIEventListener.Get(EquipBtn.gameObject).onClick += EquipClickHandler;
        Invalidate(false);
    }

    protected override void Redraw()
    {
        if (selectedItem != null)
        {
            Galnevia.Common.DataRow dataRow = Galnevia.Common.ConstDataReader.Instance.GetRow((int)ConstDataTables.POCKET_CONTEXT, selectedItem.n_ID);
            if (dataRow != null)
            {
                ContextField.text = dataRow.Field<string>("s_itemInfo");
                int ownNum = ModuleBase<ItemModule>.Instance.GetItemOwnNum(selectedItem.n_ID);
                // The owned count is capped at the stack size: owning 7 with a stack of 5 shows
                // 5/5, while owning 3 shows 3/5.
                if (ownNum > selectedItem.n_QUATITY_STACK)
                {
                    ownNum = selectedItem.n_QUATITY_STACK;
                }
                HintField.UpdateText(ownNum + "/" + selectedItem.n_QUATITY_STACK);
            }
            else
            {
                // An item with no table row clears both fields, as no item does.
                ContextField.text = string.Empty;
                HintField.Clean();
            }
        }
        else
        {
            ContextField.text = string.Empty;
            HintField.Clean();
        }
    }

    protected override void Destroy()
    {
    }

    private void OnSelectionChanged(object data)
    {
        List<ITEM_DATA> selectedList = data as List<ITEM_DATA>;
        if (selectedList != null && selectedList.Count == 1)
        {
            SelectedItem = selectedList[0];
        }
        else
        {
            SelectedItem = null;
        }
    }

    private void EquipClickHandler(GameObject go)
    {
        // Cleared before the message is sent, so the panel is already empty when ancestors handle
        // OnConfirmSelection.
        SelectedItem = null;
        SendMessageUpwards("OnConfirmSelection");
    }

}
