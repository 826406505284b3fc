/*
 * Sell mode of the item list. It reuses the base panel's selector with multi-selection and keeps a
 * running total of the selected items' sale value. On settle it opens one of five confirmation
 * layouts, chosen by the number of selected items, and passes the selection to it. Its OnShow
 * replaces the base one entirely, so the mode setup, scroll restore and equipment return handled
 * there do not run here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;

public class ItemSoldController : ItemPanelController
{
    public UIButton settleAccountButton;
    public UIButton clearButton;
    
    public UILabel sellPriceLabel;
    
    public UIView confirmSoldViewOneItem;
    public UIView confirmSoldViewTwoItems;
    public UIView confirmSoldViewThreeItems;
    public UIView confirmSoldViewTwoLines;
    public UIView confirmSoldView;

    public GameObject objInfoMoney;
    public GameObject objInfoChip;
    public UILabel labelChip;
    
    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(795);
        }
    }
    
    /// <summary>
    /// Left empty so that the base class's removal of the data provider after hiding, and its
    /// selector clean on reset, do not run for this panel.
    /// </summary>
    protected override void OnHideLater()
    {
    }
    
    protected override void OnReset()
    {
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        UIEventListener.Get(settleAccountButton.gameObject).onClick += OnSettleAccountButton;
        UIEventListener.Get(clearButton.gameObject).onClick += OnClearButton;
        
        // All five layouts start hidden; settle activates only the one it opens.
        confirmSoldViewOneItem.gameObject.SetActive(false);
        confirmSoldViewTwoItems.gameObject.SetActive(false);
        confirmSoldViewThreeItems.gameObject.SetActive(false);
        confirmSoldViewTwoLines.gameObject.SetActive(false);
        confirmSoldView.gameObject.SetActive(false);
       
        NGUITools.SetActive(objInfoChip, false);
    }

    protected override void OnShow(object info)
    {
        ItemPanelShower shower = info as ItemPanelShower;
        if (shower == null) { return; }

        currentMode = shower.panelMode;

        ModuleBase<ItemModule>.Instance.OnItemListUpdated += ItemListHandler;
        
        ItemSelectorView.DataProvider = shower.listItem;
        ItemSelectorView.PanelMode = currentMode;

        // Selection is capped by the same configured value used in browsing mode.
        ItemSelectorView.MaxSelectedNum = ConstDataUtil.GetIVariable(112);
        ItemSelectorView.CleanSelection();

        ItemSelectorView.AllowMultiSelect = true;
        ItemSelectorView.UseSelectEffect = true;
        
        NGUITools.SetActive(confirmButton.gameObject, false);

        if (shower.listFilter != null)
        {
            FilterSelector.DataProvider = shower.listFilter;
        }
        else
        {
            FilterSelector.DataProvider = ModuleBase<ItemModule>.Instance.ListFilterItem(1023, true);
        }

        ItemSelectorView.ExcludeList = ConvertToItemList(shower.ExcludeList);

        foreach (long selectedOne in shower.SelectedList)
        {
            ItemSelectorView.Select(ItemSelectorView.FindBackpackItemByUID(selectedOne));
        }

        UpdatePlayerItemsText();
        // Sets the price label to the total of any preselected items.
        MultiSelectClickHandler(null);

        ItemSelectorView.Invalidate(true);
        ItemSelectorView.Refresh(true);
        SortSelector.TypeListView.SelectedIndex = (int)shower.sortType;
    }

    void OnSettleAccountButton(GameObject button)
    {
        if(confirmSoldView == null)
        {
            return;
        }
        if(ItemSelectorView.SelectedList.Count <= 0)
        {
            return;
        }
        
        UIView view = null;
        // The layout depends on the count: 1, 2 and 3 items each have their own view, 4 to 6 share
        // the two-line view, and 7 or more use the general one. For example, 5 selected items open
        // the two-line view.
        switch(ItemSelectorView.SelectedList.Count)
        {
        case 1:
            view = confirmSoldViewOneItem;
            break;
        case 2:
            view = confirmSoldViewTwoItems;
            break;
        case 3:
            view = confirmSoldViewThreeItems;
            break;
        case 4:
        case 5:
        case 6:
            view = confirmSoldViewTwoLines;
            break;
        default:
            view = confirmSoldView;
            break;
        }
        
        view.gameObject.SetActive(true);
        Singleton<UIManager>.Instance.Popup(view, ItemSelectorView.SelectedList, false, false);
    }

    void OnClearButton(GameObject button)
    {
        ItemSelectorView.CleanSelection();
        MultiSelectClickHandler(null);
    }
    
    /// <summary>
    /// The base handler clears the selection, so the recomputed total comes out as 0.
    /// </summary>
    protected override void ItemListHandler(List<BackpackItem> list)
    {
        base.ItemListHandler(list);
        MultiSelectClickHandler(null);
    }

    /// <summary>
    /// Sums price times sell stack over the current selection; two items at 10 x 3 and 25 x 1 give
    /// 55. It runs after show, clear and every list update.
    /// </summary>
    void MultiSelectClickHandler(object data)
    {
        int totalSellPrice = 0;
        
        foreach (BackpackItem item in ItemSelectorView.SelectedList)
        {
            totalSellPrice += item.Price * item.SellStack;
        }
        
        sellPriceLabel.text = totalSellPrice.ToString();
    }
}
