/*
 * Renders one workshop list entry: item name, a tip chosen by the list's sort type, icon, a new
 * badge, and dimmed colors when the item cannot be crafted. A long press sends the entry's data up
 * the hierarchy as OnItemDetailInfoClick.
 */
using UnityEngine;

public class WorkShopItemRenderer : AbstractSelectorItemRenderer
{
    public Color disableColor;

    public GameObject infoView;

    public UILabel nameField;

    public UILabel tipField;

    public DNMIcon iconField;

    public ColorController colorController;

    private Color defaultColor;

    public UISprite newIcon;

    protected override void Redraw()
    {
        WorkshopItem item = data as WorkshopItem;
        if (item != null)
        {
            NGUITools.SetActive(infoView, true);
            nameField.text = ConstDataUtil.GetItemName(item.itemDataRef.n_ID);
            tipField.text = ItemModule.GetSortTip(item.itemDataRef, (ItemModule.ItemSortType)SortType);
            iconField.UpdateValue(item.itemDataRef.n_ID);

            if (newIcon)
            {
                // The badge shows only while the player data still marks this recipe as newly
                // obtained.
                newIcon.gameObject.SetActive(ModuleBase<PlayerDataModule>.Instance.IsNewGetForWorkShop(item.dataRef.n_ID));
            }

            if (colorController != null)
            {
                // Items that fail the workshop availability check are tinted with disableColor.
                // Available ones get their original colors back.
                if (ModuleBase<ItemModule>.Instance.CheckWorkShopIsAvaiable(item))
                {
                    colorController.ResetColor();
                }
                else
                {
                    colorController.ChangeColor(disableColor);
                }

                if (newIcon)
                {
                    // Whenever a color controller is present, the badge gets this half grey tint,
                    // whether or not the item is available.
                    newIcon.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }
            }
        }
        else
        {
            // An empty entry hides its info and clears any leftover tint.
            NGUITools.SetActive(infoView, false);
            if (colorController != null)
            {
                colorController.ResetColor();
            }
        }
    }

    private void OnLongPress()
    {
        // SendMessageUpwards reaches a handler with this name on any parent, such as
        // WorkShopListController's detail popup.
        base.SendMessageUpwards("OnItemDetailInfoClick", data);
    }
}
