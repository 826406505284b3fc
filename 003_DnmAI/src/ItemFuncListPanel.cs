/*
 * Item menu panel. CreateList builds one button per ItemFuncID, with text looked up from a UI text
 * ID. OnButtonClick opens the matching item list, sell list or strengthen card list page.
 */
using System.Collections.Generic;
using System;
using DivinaMProtocol;
using UnityEngine;

public class ItemFuncListPanel:FuncListPanel<ItemFuncListPanel.ItemFuncID>
{

    public enum ItemFuncID
    {
        LISTVIEW,
        /// <summary>
        /// Button command IDs are the enum values 0, 3 and 4, which also index nListUIID.
        /// </summary>
        SELL = 3,
        STRENGTHEN,
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(599);
        }
    }

    public override List<ButtonListParam> CreateList()
    {
        List<ButtonListParam> list = new List<ButtonListParam>();
        

        int [] nListUIID = new int[]{600, 601, 632, 795, 886};

        foreach (ItemFuncID e in Enum.GetValues(typeof(ItemFuncID)))
        {
            // Each enum value indexes the text ID table: LISTVIEW 0 gives 600, SELL 3 gives 795
            // and STRENGTHEN 4 gives 886.
            list.Add(new ButtonListParam() { iCommandID = (int)e, buttonText = ConstDataUtil.GetUIText(nListUIID[(int)e]) });
        }
        return list;
    }

    public override void OnButtonClick(ItemFuncID type)
    {
        switch (type)
        {
            case ItemFuncID.LISTVIEW:

                ItemPanelShower listPs = new ItemPanelShower();
                // Both list modes pass the module's full item list, with the sort type
                // GetPanelSortType returns for that mode.
                listPs.listItem = ModuleBase<ItemModule>.Instance.ItemList;
                listPs.panelMode = ItemPanelMode.COMMON;
                listPs.sortType = ModuleBase<ItemModule>.Instance.GetPanelSortType(ItemPanelMode.COMMON);

                UIManager.Instance.OpenNextPage(UIName.ItemList, listPs);

                break;

            case ItemFuncID.SELL:

                ItemPanelShower sailPs = new ItemPanelShower();
                sailPs.listItem = ModuleBase<ItemModule>.Instance.ItemList;
                sailPs.panelMode = ItemPanelMode.SELL;
                sailPs.sortType = ModuleBase<ItemModule>.Instance.GetPanelSortType(ItemPanelMode.SELL);

                UIManager.Instance.OpenNextPage(UIName.ItemSold, sailPs);

                break;
            case ItemFuncID.STRENGTHEN:

                // Strengthening opens the card list in Strngthen mode, not an item page.
                UIManager.Instance.OpenNextPage(UIName.CardList, new CardPanelOption { Type = CardListType.Strngthen });
                break;
        }
    }

    protected override void OnReset()
    {
    }
}
