/*
 * Drives the backpack item list screen and its item selector. ItemPanelController takes an
 * ItemPanelShower in OnShow and sets up the ItemSelector for one mode: plain browsing, equipment
 * choice, enhance base choice or enhance material choice. It wires the type, class and sort
 * selectors to the selector's filter and sort properties, and it listens for item list updates
 * until OnHide. ItemSelector rebuilds its visible list from the source through type, exclusion and
 * class filters. It then sorts that list with comparers that keep a remove target first and marks
 * each drawn row with a disable reason. Chosen items leave the panel through OpenPrevPage, either
 * as the selected list or as one clicked item.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;

public class ItemPanelController : UIViewContainer
{
    public ItemSelector ItemSelectorView;
    public DNMText PlayerItemsText;
    public TypeSelector FilterSelector;
    public TypeSelector ClassFilterSelector;
    public TypeSelector SortSelector;
    public UIButton confirmButton;
    /// <summary>
    /// UID of an equipment item that is waiting for a card. The equipment detail panel sets it
    /// before the card list opens. OnShow uses it, and resets it to 0, when it receives a CardItem
    /// array.
    /// </summary>
    public long preservedEquipmentUID { get; set; }
    /// <summary>
    /// Mode from the last ItemPanelShower. It drives click and confirm handling, and OnHide saves
    /// the sort type under it.
    /// </summary>
    protected ItemPanelMode currentMode;

    /// <summary>
    /// Item ID and type of the equipment that a comparison starts from in EQUIPMENT_CHOICE mode.
    /// They are copied from the shower and read when an item is clicked.
    /// </summary>
    public int RefClickEqID { get; set; }
    public ItemType RefClickItemType { get; set; }
    
    /// <summary>
    /// OnShow resets this to false before it picks the filter data source.
    /// </summary>
    private bool bClassFilter = false;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(473);
        }
    }

    protected override void OnReset()
    {
        ItemSelectorView.Clean();
    }

    protected override void Awake()
    {
        base.Awake();
        // Sort options are loaded once from the item module. A change casts the chosen option's
        // Data to int and writes it into the selector's SortType.
        SortSelector.OnSelectionChanged += SorterSelectionChangedHandler;
        
        SortSelector.DataProvider = ModuleBase<ItemModule>.Instance.ListSorterItem();
        
        UIEventListener.Get(confirmButton.gameObject).onClick += OnConfirmButton;
        
        FilterSelector.OnSelectionChanged += FilterSelectionChangedHandler;
        ClassFilterSelector.OnSelectionChanged += ClassFilterSelectionChangedHandler;
    }
    
    protected override void Start()
    {
        ItemSelectorView.Panel.widgetsAreStatic = true;
        
        base.Start();
    }
    
    private void SorterSelectionChangedHandler(MenuData obj)
    {
        ItemSelectorView.SortType = (int)obj.Data;
    }

    private void FilterSelectionChangedHandler(MenuData item)
    {
        // An option that is not a BackpackFilter yields null, and UpdateListView then applies no
        // type filter.
        ItemSelectorView.TypeFilter = item as BackpackFilter;
    }

    private void ClassFilterSelectionChangedHandler(MenuData item)
    {
        // Data is unboxed as a byte before the conversion to RoleType, so it must hold a boxed
        // byte; any other boxed type throws InvalidCastException.
        ItemSelectorView.ClassFilter = (RoleType)(byte)item.Data;
    }

    protected override void OnShow(object info)
    {
        // This subscription is paired with the removal in OnHide. While the panel is shown, every
        // list change from the module goes to ItemListHandler.
        ModuleBase<ItemModule>.Instance.OnItemListUpdated += ItemListHandler;
        
        // Each show starts with the type filter visible and the class filter hidden.
        NGUITools.SetActive(FilterSelector.gameObject, true);
        NGUITools.SetActive(ClassFilterSelector.gameObject, false);
        
        bClassFilter = false;
        
        if (info is ItemPanelShower)
        {
            ItemPanelShower shower = info as ItemPanelShower;
            ItemSelectorView.DataProvider = shower.listItem;

            ItemSelectorView.PanelMode = shower.panelMode;
            currentMode = shower.panelMode;

            if (currentMode == ItemPanelMode.EQUIPMENT_CHOICE)
            {
                // The item being replaced is looked up by UID so the comparers can pin it to the
                // top. Only single selection is allowed, and rows that fail the level or role
                // condition are marked disabled in Redraw.
                ItemSelectorView.RemoveTarget = ModuleBase<ItemModule>.Instance.FindItemByUID(shower.RemoveTarget);
                ItemSelectorView.AllowMultiSelect = false;
                ItemSelectorView.UseSelectEffect = false;
                ItemSelectorView.SetConditionForExDisable(shower.LevelCondition, shower.RoleCondition);
                RefClickEqID = shower.ClickItemID;
                RefClickItemType = shower.ClickItemType;
                NGUITools.SetActive(confirmButton.gameObject, false);
            }
            else if (currentMode == ItemPanelMode.ENHANCE_BASE_CHOICE)
            {
                ItemSelectorView.AllowMultiSelect = false;
                ItemSelectorView.UseSelectEffect = false;
                NGUITools.SetActive(confirmButton.gameObject, false);
            }
            else if (currentMode == ItemPanelMode.ENHANCE_MATERIAL_CHOICE)
            {
                // Enhance materials allow up to five picks and show the confirm button, which
                // hands them back. Clearing the conditions leaves locked items as the only
                // disabled rows, because PanelMode is not COMMON.
                ItemSelectorView.MaxSelectedNum = 5;
                ItemSelectorView.AllowMultiSelect = true;
                ItemSelectorView.UseSelectEffect = true;
                ItemSelectorView.SetConditionForExDisable(0, 0);
                ItemSelectorView.StrengthenAttrGold = shower.StrengthenAttrGold;
                ItemSelectorView.Option = null;
                NGUITools.SetActive(confirmButton.gameObject, true);
            }
            else if (currentMode == ItemPanelMode.COMMON)
            {
                // Plain browsing clears any old selection, removes the conditions and turns on
                // lock icons. With PanelMode COMMON, locked items are not marked disabled.
                ItemSelectorView.MaxSelectedNum = ConstDataUtil.GetIVariable(112);
                ItemSelectorView.CleanSelection();

                ItemSelectorView.AllowMultiSelect = false;
                ItemSelectorView.UseSelectEffect = false;
                ItemSelectorView.SetConditionForExDisable(0, 0);
                ItemSelectorView.RemoveTarget = null;
                ItemSelectorView.Option = new ItemSelectorOption { IsShowLockIcon = true };
                NGUITools.SetActive(confirmButton.gameObject, false);
            }
            
            // Filter data comes from the shower when one is given; otherwise the item module
            // builds it from the fixed arguments 1023 and true.
            if (bClassFilter)
            {
                ClassFilterSelector.DataProvider = ModuleBase<SocialModule>.Instance.ListFilterItem();
            }
            else if (shower.listFilter != null)
            {
                FilterSelector.DataProvider = shower.listFilter;
            }
            else
            {
                FilterSelector.DataProvider = ModuleBase<ItemModule>.Instance.ListFilterItem(1023, true);
            }

            // Exclusions and preselections are resolved against the data provider set above, so
            // they must come after it. UIDs not found there are dropped from exclusions or passed
            // to Select as null.
            ItemSelectorView.ExcludeList = ConvertToItemList(shower.ExcludeList);

            foreach (long selectedOne in shower.SelectedList)
            {
                ItemSelectorView.Select(ItemSelectorView.FindBackpackItemByUID(selectedOne));
            }
		
            SortSelector.TypeListView.SelectedIndex = (int)shower.sortType;

            UpdatePlayerItemsText();
            
            // Invalidate and Refresh run after all setup, so one redraw reflects the filters,
            // exclusions and selections together.
            ItemSelectorView.Invalidate(true);
			ItemSelectorView.Refresh(true);
            // A nonzero position is the one OnConfirmButton stored when materials were confirmed.
            // The coroutine applies it after a delay.
            float position = Singleton<UIManager>.Instance.GetPreviousScrollBarPosition(UIName.ItemList);
            if (position != 0)
            {
                StartCoroutine(UpdateSelectorViewPosition(position));
            }
            
        }
        else if (info is CardItem[] && preservedEquipmentUID != 0)
        {
            // This is the return path from the card list that the equipment detail panel opened.
            // The first card is equipped to the preserved item; if there are no cards or the item
            // is gone, nothing happens. The UID is cleared either way, so a later return does not
            // equip again.
            CardItem[] cards = info as CardItem[];
            BackpackItem equipment = ModuleBase<ItemModule>.Instance.FindItemByUID(preservedEquipmentUID);
            
            if (cards.Length == 0 || equipment == null)
            {
            }
            else
            {
                ModuleBase<CardModule>.Instance.CommandEquip(cards[0], equipment, null);
            }
            
            preservedEquipmentUID = 0;
        }
    }
    
    IEnumerator UpdateSelectorViewPosition(float scrollBarPosition)
    {
        // Waits 0.3 seconds, then moves the scroll view to the saved y offset.
        yield return new WaitForSeconds(0.3f);
        ItemSelectorView.MoveToPosition(new Vector3(0, scrollBarPosition), false);
    }

    protected override void OnHide()
    {
        ItemSelectorView.CleanSelection();
        ModuleBase<ItemModule>.Instance.OnItemListUpdated -= ItemListHandler;

        // The selected sort index is stored in the item module under the current mode.
        ModuleBase<ItemModule>.Instance.SetPanelSortType(currentMode, (ItemModule.ItemSortType)SortSelector.TypeListView.SelectedIndex);
        
        // New-item markers are cleared only after the browsing and sell modes. Lock changes made
        // through LockClickHandler are saved on every hide.
        if (currentMode == ItemPanelMode.COMMON || currentMode == ItemPanelMode.SELL)
        {
            ModuleBase<ItemModule>.Instance.ClearNewItemList();
        }
        
        ModuleBase<ItemModule>.Instance.SaveItemLockData();
    }
    
    protected override void OnHideLater()
    {
        ItemSelectorView.DataProvider = null;
    }

    protected virtual void ItemListHandler(List<BackpackItem> list)
    {
        // Takes the module's new list, redraws it, refreshes the count text and clears the
        // selection made against the previous list.
        ItemSelectorView.DataProvider = list;
        ItemSelectorView.Invalidate(true);
        ItemSelectorView.Refresh(true);
        
        UpdatePlayerItemsText();
        ItemSelectorView.CleanSelection();
    }

    /// <summary>
    /// Shows the backpack count against its capacity through UI text 519, for example 45 and 100.
    /// It is skipped when the label or the module's list is missing.
    /// </summary>
    protected void UpdatePlayerItemsText()
    {
        if (PlayerItemsText != null && ModuleBase<ItemModule>.Instance.ItemList != null)
        {
            int curNum = ModuleBase<ItemModule>.Instance.ItemList.Count;
            int totalNum = ModuleBase<ItemModule>.Instance.MaxItemNum;
            
            PlayerItemsText.Text = ConstDataUtil.GetUIText(519, curNum, totalNum);
        }
    }
    
    void OnConfirmButton(GameObject go)
    {
        // Only the enhance material mode acts here. It saves the panel's y offset for the return
        // visit and passes the selected items, as an array, to the previous page.
        switch (currentMode)
        {
            case ItemPanelMode.COMMON:
                break;
            
            case ItemPanelMode.ENHANCE_MATERIAL_CHOICE:
                Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.ItemList, ItemSelectorView.ScrollView.panel.cachedTransform.localPosition.y);
                Singleton<UIManager>.Instance.OpenPrevPage(ItemSelectorView.SelectedList.ToArray());
                break;
            
            default:
                break;
        }
    }

    private void ItemClickHandler(object data)
    {
        switch (currentMode)
        {
            case ItemPanelMode.EQUIPMENT_CHOICE:
                if (data == null)
                {
                    break;
                }

                // The comparison runs from a new one-count item of RefClickEqID to the clicked
                // item. The current sort index goes along, or 0 if there is no sort selector. A
                // null click does nothing.
                EqCheckData itemCheckData = new EqCheckData
                {
                    m_nItemSortType = (SortSelector != null ? SortSelector.SelectedIndex : 0),
                    m_eItemType = RefClickItemType,
                    m_ItemFrom = BackpackItem.CreateNewItem(RefClickEqID, 1),
                    m_ItemTo = data as BackpackItem,
                };

                Singleton<UIManager>.Instance.Popup(UIName.EquipmentCheck, itemCheckData, false, false);
                
                break;
            
            case ItemPanelMode.ENHANCE_BASE_CHOICE:
                // Enhance base choice returns just the clicked item, wrapped in a one-element
                // array, to the previous page.
                BackpackItem[] items = new BackpackItem[] { (BackpackItem)data };
                Singleton<UIManager>.Instance.OpenPrevPage(items);
                break;
            
            case ItemPanelMode.COMMON:
                OnItemDetailInfoClick(data);
                break;
            
            case ItemPanelMode.ENHANCE_MATERIAL_CHOICE:
                break;
            
            default:
                break;
        }
    }

    private void MultiSelectClickHandler(object data)
    {
    }
    
    private void OnItemDetailInfoClick(object data)
    {
        BackpackItem item = data as BackpackItem;
        if (item != null)
        {
            // Equipment and other items open different detail popups. Data that is not a
            // BackpackItem is ignored.
            Singleton<UIManager>.Instance.Popup((item.IsEquipment() ? UIName.MyEquipmentDetail : UIName.MyItemDetail), item, false, false);
        }
    }
    
    /// <summary>
    /// Maps UIDs to items found in the selector's unfiltered source. An empty list gives null,
    /// which UpdateListView treats as no exclusions. Unknown UIDs are skipped, so [3, 99] with only
    /// 3 present yields one item.
    /// </summary>
    protected List<BackpackItem> ConvertToItemList(List<long> source)
    {
        if (source.Count == 0) { return null; }

        List<BackpackItem> result = new List<BackpackItem>(source.Count);

        foreach (long uid in source)
        {
            BackpackItem item = ItemSelectorView.FindBackpackItemByUID(uid);
            if (item != null)
            {
                result.Add(item);
            }
        }

        return result;
    }

    public void LockClickHandler(BackpackItem data)
    {
        if (data == null)
        {
            return;
        }
        
        // Flips the lock flag through the item module; OnHide later saves the lock data.
        ModuleBase<ItemModule>.Instance.UpdateItemLock(data.UniqueID, !data.IsLock);
    }
}

/// <summary>
/// Backpack item selector. It builds the visible list from the source through type, exclusion and
/// class filters, sorts it, and marks rows disabled by role, level or lock.
/// </summary>
public class ItemSelector : SelectorBase<BackpackItem, SelectorOption>
{
    /// <summary>
    /// Read in Redraw: only COMMON leaves locked items enabled.
    /// </summary>
    public ItemPanelMode PanelMode;
    
    /// <summary>
    /// A value of zero means no condition. Both values are set together by
    /// SetConditionForExDisable.
    /// </summary>
    private int RoleCondition;
    private int LevelCondition;

    BackpackFilter typeFilter;

    public BackpackFilter TypeFilter
    {
        get { return typeFilter; }
        set
        {
            // Setting a type filter switches class filtering off even when the filter value is
            // unchanged.
            bClassFilter = false;
            if (typeFilter == value)
            {
                return;
            }
            
            typeFilter = value;
            isUpdateList = true;
            Invalidate(false);
        }
    }
    
    bool bClassFilter = false;
    
    RoleType classFilter;
    
    public RoleType ClassFilter
    {
        get { return classFilter; }
        set
        {
            // Setting any class, even the current one, switches class filtering on; the type
            // filter stays as it was.
            bClassFilter = true;
            if (classFilter == value)
            {
                return;
            }
            
            classFilter = value;
            isUpdateList = true;
            Invalidate(false);
        }
    }
    
    #region Methods

    public void SetConditionForExDisable(int level, int role)
    {
        // Stores the role and level limits checked in Redraw and marks the list for rebuilding.
        RoleCondition = role;
        LevelCondition = level;
        isUpdateList = true;
        Invalidate(false);
    }
    
    public BackpackItem FindBackpackItemByUID(long uid)
    {
        // Searches the unfiltered source linearly. A missing source or a UID of zero or less gives
        // null, and so does a UID with no match.
        if (sourceDataProvider == null || uid <= 0) { return null; }
        
        foreach (BackpackItem item in sourceDataProvider)
        {
            if (item.UniqueID == uid)
            {
                return item;
            }
        }
        
        return null;
    }
    
    protected override List<BackpackItem> UpdateListView(List<BackpackItem> source)
    {
        // Filtering keeps the source order, and sorting is done separately in SortList. A null
        // source gives an empty list.
        List<BackpackItem> result = new List<BackpackItem>();

        if (source != null)
        {
            foreach (BackpackItem item in source)
            {
                if (typeFilter != null && !typeFilter.Contains(item.Type))
                {
                    continue;
                }
                
                if (ExcludeList != null && ExcludeList.Contains(item))
                {
                    continue;
                }
                
                // RoleType.ALL shows every item; otherwise the class bit must overlap the
                // item's role mask, e.g. a class of 4 with a role of 6 passes.
                if (bClassFilter && classFilter != RoleType.ALL && ((int)classFilter & item.Role) <= 0)
                {
                    continue;
                }

                result.Add(item);
            }
        }

        return result;
    }

    protected override void SortList()
    {
        // Only four sort types map to a comparer; any other value leaves the list in its current
        // order. When a comparer is chosen, the list is sorted in place.
        Comparison<BackpackItem> comparer = null;
        switch ((ItemModule.ItemSortType)sortType)
        {
            case ItemModule.ItemSortType.UPDATETIME_OLDTONEW:
                comparer = SortByUpdateOld;
                break;
            
            case ItemModule.ItemSortType.ATTACK_HIGHTOLOW:
                comparer = SortByAttackHigh;
                break;
            
            case ItemModule.ItemSortType.DEFENCE_HIGHTOLOW:
                comparer = SortByDefenceHigh;
                break;
            
            case ItemModule.ItemSortType.HP_HIGHTOLOW:
                comparer = SortByHealthPointHigh;
                break;
        }

        if (comparer != null)
        {
            List<BackpackItem> itemList = dataProvider as List<BackpackItem>;
            itemList.Sort(comparer);
        }
    }

    #region Sort Method
    
    int SortByItemID(BackpackItem itemA, BackpackItem itemB)
    {
        return itemA.ItemID.CompareTo(itemB.ItemID);
    }

    /// <summary>
    /// Places the remove target ahead of every other item. Any pair without it compares equal,
    /// which leaves the order to the next key.
    /// </summary>
    int SortByRemoveTarget(BackpackItem itemA, BackpackItem itemB)
    {
        if (itemA.UniqueID == itemB.UniqueID)
        {
            return 0;
        }

        if (itemA.Equals(removeTarget))
        {
            return -1;
        }
        
        if (itemB.Equals(removeTarget))
        {
            return 1;
        }
        
        return 0;
    }
    
    /// <summary>
    /// Each comparer below checks the remove target first, then its own stat, then item ID
    /// ascending as the tie breaker. For example, two items with attack 50 and IDs 12 and 7 sort as
    /// 7, then 12.
    /// </summary>
    int SortByAttackLow(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemA.Attack.CompareTo(itemB.Attack);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    /// <summary>
    /// High variants swap the operands so larger values come first: attacks 80 and 50 order as 80,
    /// 50.
    /// </summary>
    int SortByAttackHigh(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemB.Attack.CompareTo(itemA.Attack);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByUpdateOld(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemA.UpdateTime.CompareTo(itemB.UpdateTime);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByUpdateNew(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemB.UpdateTime.CompareTo(itemA.UpdateTime);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByDefenceLow(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemA.Defence.CompareTo(itemB.Defence);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByDefenceHigh(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemB.Defence.CompareTo(itemA.Defence);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByHealthPointLow(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemA.HealthPoint.CompareTo(itemB.HealthPoint);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByHealthPointHigh(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemB.HealthPoint.CompareTo(itemA.HealthPoint);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }

    int SortByPriceHigh(BackpackItem itemA, BackpackItem itemB)
    {
        int result = 0;
        if (removeTarget != null)
        {
            result = SortByRemoveTarget(itemA, itemB);
        }

        if (result == 0)
        {
            result = itemB.Price.CompareTo(itemA.Price);
        }

        if (result == 0)
        {
            result = SortByItemID(itemA, itemB);
        }

        return result;
    }
    #endregion

    #region Selector Method

    protected override void Redraw()
    {
        // After the base redraw, each backpack row gets exactly one disable reason, checked in the
        // order role, level, lock. With RoleCondition 2, an item whose role condition is 5 fails
        // because 5 & 2 is 0. With LevelCondition 20, an item that needs level 30 is marked Level.
        // Rows that pass get None, which replaces any reason set earlier on that renderer.
        base.Redraw();

        foreach (AbstractItemRenderer item in itemRendererList)
        {
            BackpackItemRenderer itemRenderer = item as BackpackItemRenderer;
            if (itemRenderer == null)
            {
            }
            else
            {
                BackpackItem itemData = itemRenderer.Data as BackpackItem;
                
                if (itemData == null)
                {
                    continue;
                }
                if (RoleCondition != 0 && !Convert.ToBoolean(itemData.Data.n_CONDITION_ROLE & RoleCondition))
                {
                    itemRenderer.SetDisableReason(BackpackItemRenderer.Disable_Reason.Role);
                }
                else if (LevelCondition != 0 && itemData.Data.n_CONDITION_LV > LevelCondition)
                {
                    itemRenderer.SetDisableReason(BackpackItemRenderer.Disable_Reason.Level);
                }
                else if (PanelMode != ItemPanelMode.COMMON && itemData.IsLock)
                {
                    itemRenderer.SetDisableReason(BackpackItemRenderer.Disable_Reason.Lock);
                }
                else
                {
                    itemRenderer.SetDisableReason(BackpackItemRenderer.Disable_Reason.None);
                }
            }
        }
    }
    #endregion
    #endregion
}

/// <summary>
/// Adds a flag for showing lock icons on rows; the browsing mode sets it to true.
/// </summary>
public class ItemSelectorOption : SelectorOption
{
    public bool IsShowLockIcon = false;
}
