/*
 * Renders one ITEM_DATA cell in a selector list with its name, icon, owned count and selection
 * state. While enabled, it redraws whenever ItemModule reports a sync update. For anything that is
 * not ITEM_DATA it shows RemoveView in place of the info view.
 */
using DivinaMProtocol;
using UnityEngine;

public class ItemDataItemRenderer : AbstractSelectorItemRenderer
{
    public UILabel InfoField;
    public DNMIcon ItemIcon;
    public DNMText NumField;
    public GameObject RemoveView;
    public GameObject InfoView;
    public UISprite SelectionMark;
    public GameObject BlackMark;
    public NumberController MultiSelectionNumber;

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so only enabled cells redraw on sync and the
        // handler does not outlive the enabled period.
        ModuleBase<ItemModule>.Instance.OnSyncDataUpdated += Invalidate; 
    }

    void OnDisable()
    {
        ModuleBase<ItemModule>.Instance.OnSyncDataUpdated -= Invalidate;
    }

    protected override void Redraw()
    {
        var itemData = data as ITEM_DATA;

        if (itemData != null)
        {
            var itemID = itemData.n_ID;

            NGUITools.SetActive(InfoView, true);
            NGUITools.SetActive(RemoveView, false);

            // A negative SelectedIndex means unselected; in multi-select the 1-based pick order is
            // shown, e.g. SelectedIndex 2 shows 3, otherwise just the mark sprite.
            if (SelectedIndex >= 0)
            {
                if (AllowMultiSelect)
                {
                    NGUITools.SetActive(MultiSelectionNumber.gameObject, true);
                    SelectionMark.enabled = false;
                    MultiSelectionNumber.Number = SelectedIndex + 1;
                }
                else
                {
                    NGUITools.SetActive(MultiSelectionNumber.gameObject, false);
                    SelectionMark.enabled = true;
                }
            }
            else
            {
                NGUITools.SetActive(MultiSelectionNumber.gameObject, false);
                SelectionMark.enabled = false;
            }
            NGUITools.SetActive(BlackMark, UseBlack);

            NumField.UpdateText(ModuleBase<ItemModule>.Instance.GetItemOwnNum(itemID));

            InfoField.text = ConstDataUtil.GetItemName(itemID);
            ItemIcon.UpdateValue(itemID);
        }
        else
        {
            NGUITools.SetActive(InfoView, false);
            NGUITools.SetActive(RemoveView, true);
        }
    }
}
