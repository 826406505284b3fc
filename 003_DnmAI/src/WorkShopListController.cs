/*
 * Shows the list of workshop recipes with sort, type and role selectors, and opens the crafting
 * page for a clicked item. Before leaving, it saves the list's scroll offset, and on the next show
 * it restores that offset after a short delay. Hiding clears the workshop new-item flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkShopListController : UIViewContainer
{
    public WorkShopItemSelector workshopListView;

    public TypeSelector sortSelector;

    public TypeSelector roleSelector;

    public TypeSelector filterSelector;

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(544); }
    }

    protected override void Awake()
    {
        base.Awake();
        sortSelector.OnSelectionChanged += this.SortChangeHandler;
        filterSelector.OnSelectionChanged += this.FilterChangeHandler;
        roleSelector.OnSelectionChanged += this.RoleChangeHandler;
        workshopListView.ItemClickEvent += ItemClickHandler;
        // The selectors' options are filled once, when the page is created.
        sortSelector.DataProvider = ModuleBase<ItemModule>.Instance.ListSorterItem();
        filterSelector.DataProvider = ModuleBase<ItemModule>.Instance.ListFilterItem(255, true);
        roleSelector.DataProvider = ModuleBase<SocialModule>.Instance.ListFilterItem();
    }

    protected override void OnShow(object info)
    {
        workshopListView.DataProvider = ModuleBase<TerritoryModule>.Instance.ListWorkShopItems();
        float position = UIManager.Instance.GetPreviousScrollBarPosition(UIName.WorkshopList);
        // A stored offset of 0 is treated as nothing to restore.
        if (position != 0)
        {
            StartCoroutine(UpdateSelectorViewPosition(position));
        }
    }

    private IEnumerator UpdateSelectorViewPosition(float scrollBarPosition)
    {
        // The 0.2 second wait lets the new data lay itself out before it is scrolled.
        yield return new WaitForSeconds(0.2f);
        workshopListView.MoveToPosition(new Vector3(0, scrollBarPosition));
    }

    protected override void OnHide()
    {
        // Clearing these flags on hide means the new badges only show until the player leaves this
        // list.
        ModuleBase<PlayerDataModule>.Instance.ClearNewItemListForWorkShop();
    }

    protected override void OnHideLater()
    {
        workshopListView.DataProvider = null;
    }

    //列表选择了某个项目时,准备完成制作
    private void ItemClickHandler(object data)
    {
        if (workshopListView != null && workshopListView.ScrollView != null && workshopListView.ScrollView.panel != null)
        {
            // The panel's local y is the value that UpdateSelectorViewPosition later passes back
            // to MoveToPosition.
            UIManager.Instance.SetPreviousScrollBarPosition(UIName.WorkshopList, workshopListView.ScrollView.panel.cachedTransform.localPosition.y);
        }

        UIManager.Instance.OpenNextPage(UIName.Workshop, data);
    }

    private void SortChangeHandler(MenuData data)
    {
        workshopListView.SortType = (int)data.Data;
    }

    private void FilterChangeHandler(MenuData data)
    {
        // For this selector the menu entry itself is the filter object, not its Data.
        workshopListView.TypeFilter = (BackpackFilter)data;
    }

    private void RoleChangeHandler(MenuData data)
    {
        // The menu data is unboxed as a byte before it becomes a RoleType.
        workshopListView.RoleFilter = (DivinaMProtocol.RoleType)(byte)data.Data;
    }

    /// <summary>
    /// Reached through SendMessageUpwards from WorkShopItemRenderer's long press; it opens the
    /// equipment detail without leaving the list.
    /// </summary>
    private void OnItemDetailInfoClick(object data)
    {
        WorkshopItem item = (WorkshopItem)data;
        UIManager.Instance.Popup(UIName.EquipmentDetail, new BaseItem(item.itemDataRef), false, false, false);
    }
}
