/*
 * Shows a preview, for each ten-level band, of what the treasure hunt can yield. Awake reads the
 * TREASURE table once to build the sorted set of level bands for the current item group. OnShow
 * gives that set to the level list view and loads the band that holds the player's level. Clicking
 * a band rebuilds the reward list for that band through ClickLevelButton: plain rows become
 * entries directly, drop-table rows expand into one entry per dropped item, and SortItemList then
 * reorders everything by type and rank. The up and down buttons scroll the band list and are
 * re-enabled from its top and end state.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;


public class TreasureHuntTipControl : UIViewContainer
{
    public UIButton downBtn;
    public UIButton upBtn;
    public UILabel levelLabel;
    public UIItemList levelListView;
    public UIItemList ItemListView;
    /// <summary>
    /// Distinct n_LEVEL_GROUP values in ascending order, used as the level list's data source.
    /// </summary>
    List<int> LevelList;
    /// <summary>
    /// Reward entries for the band on display; SortItemList replaces this reference with a new
    /// list, so read it only after sorting.
    /// </summary>
    List<TreasureHuntTipItem> ItemList;

    public TreasureHuntTipControl()
    {

    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText((int)DataTables.UI.TREASURE_HUNT_TIP_TITLE); //探宝说明
        }
    }
    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(upBtn.onClick, UpBtnClickHandler);
        EventDelegate.Add(downBtn.onClick, DownBtnClickHandler);
        // Scrolling the band list by dragging also refreshes the buttons, not just the up and down
        // clicks.
        levelListView.PositionChangedEvent += UpdateButtons;
        levelListView.ItemClickEvent += ClickLevelButton;
        LevelList = new List<int>();
        ItemList = new List<TreasureHuntTipItem>();
        // Runs once per instance, and OnShow reuses the result on every show.
        GetLevelListFromConstData();

    }

    protected override void OnShow(object info)
    {
        levelListView.DataProvider = LevelList;

        int iLevel = ModuleBase<PlayerDataModule>.Instance.Level;
        // Rounds down to the start of a ten-level band, e.g. level 37 becomes 30, which matches
        // the band label built in GetItemList.
        iLevel -= iLevel % 10;

        GetItemList(iLevel);
        // Sets the buttons directly rather than reading IsTop and IsEnd; UpdateButtons sets them
        // from the list's real state on the first scroll.
        upBtn.isEnabled = false;
        downBtn.isEnabled = true;
    }
    protected override void OnHide()
    {
        // Looks up the treasure hunt window; when it isn't found, nothing is switched back on.
        TreasureHuntControl parentUi = Singleton<UIManager>.Instance.FindUI(UIName.TreasureHunt, false) as TreasureHuntControl;
        if (parentUi != null)
        {
            parentUi.SwitchUIFx(true);
        }
    }
    void UpBtnClickHandler()
    {
        levelListView.MoveToPrevious(true);
        UpdateButtons();
    }

    void DownBtnClickHandler()
    {
        levelListView.MoveToNext(true);
        UpdateButtons();
    }

    void UpdateButtons()
    {

        upBtn.isEnabled = !levelListView.IsTop;
        downBtn.isEnabled = !levelListView.IsEnd;

    }
    void ClickLevelButton(object obj)
    {
        // The level renderer dispatches the start of its band as the click payload, so obj is a
        // level such as 30.
        int iLevel = Convert.ToInt32(obj);


        GetItemList(iLevel);
    }

    void GetLevelListFromConstData()
    {
        DataTable treasureLevelData = ConstDataReader.Instance.GetTable(ConstDataTables.TREASURE);
        foreach (TREASURE data in treasureLevelData)
        {
            // Rows from other groups are ignored, so only bands of TreasureItemView.ItemGroup
            // appear.
            if (data.n_GROUP != (int)TreasureItemView.ItemGroup) continue;
            // Many rows share a band, and Contains keeps each band once.
            if (LevelList.Contains(data.n_LEVEL_GROUP)) continue;
            LevelList.Add(data.n_LEVEL_GROUP);
        }
        LevelList.Sort();

    }

    void GetItemList(int iLV)
    {
        // Clears before rebuilding so entries from the previous band don't carry over, and
        // detaches the view while the list is rebuilt.
        ItemList.Clear();
        ItemListView.DataProvider = null;
        DataTable treasureData = ConstDataReader.Instance.GetTable(ConstDataTables.TREASURE);
        foreach (TREASURE data in treasureData)
        {
            if (data.n_GROUP != (int)TreasureItemView.ItemGroup) continue;
            if (data.n_LEVEL_GROUP != iLV) continue;
            // A drop-table row stands for several items, so GetItemListFromDropTable expands it
            // instead of showing the row itself.
            if (data.n_ITEMS_EVENT == (int)ExchangeType.DropTable)
            {
                GetItemListFromDropTable(data.n_ITEMS_VALUE_X);
            }
            else
            {
                TreasureHuntTipItem item = new TreasureHuntTipItem(data);
                ItemList.Add(item);
            }



        }
        // Must run before the assignment below, because sorting swaps ItemList for a new list.
        SortItemList();
        ItemListView.DataProvider = ItemList;
        ItemListView.Refresh();
        // Shows the band as its first and last level, e.g. 30 gives 30 and 39.
        levelLabel.text = ConstDataUtil.GetUIText((int)DataTables.UI.CASSINITERM_DIG_82, iLV, iLV + 10 - 1);
    }

    /// <summary>
    /// Adds one entry with quantity 1 for each positive item ID in columns n_ITEM_1 through
    /// n_ITEM_N, where N is DropPanelView.DropItemNum; a missing drop row adds nothing.
    /// </summary>
    void GetItemListFromDropTable(int iDropID)
    {
        DataRow dropRow = ConstDataReader.Instance.GetRowByFullID(iDropID);
        if (dropRow == null) return;
        string dataKey = string.Empty;
        for (int iIndex = 1; iIndex <= DropPanelView.DropItemNum; iIndex++)
        {
            dataKey = string.Format("n_ITEM_{0}", iIndex);
            int iItemID = Convert.ToInt32(dropRow[dataKey]);

            // Zero marks an empty drop slot and is skipped.
            if (iItemID > 0)
            {
                TreasureHuntTipItem item = new TreasureHuntTipItem();
                item.type = ExchangeType.Item;
                item.iValueX = iItemID;
                item.iValueY = 1;
                ItemList.Add(item);
            }
        }
    }

    /// <summary>
    /// Rebuilds ItemList in a fixed order: items by rank descending, then gold, friend points,
    /// action points and diamonds, then cards by rank descending, then fragments ranked by the card
    /// they exchange for. Entries of any other type are not copied into the result. Rank is
    /// n_INTENSITY, and the comparer returns 0 when either side's row is missing.
    /// </summary>
    private void SortItemList()
    {
       
        List<TreasureHuntTipItem> listFirstHalf = new List<TreasureHuntTipItem>();
        List<TreasureHuntTipItem> listSecondHalf = new List<TreasureHuntTipItem>();
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Item)
            {
                listSecondHalf.Add(item);
            }
        }

        listSecondHalf.Sort(delegate(TreasureHuntTipItem x, TreasureHuntTipItem y)
        {
           
            ITEM_DATA xData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(x.iValueX);
            ITEM_DATA yData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(y.iValueX);
            if (xData != null && yData != null)
            {
                // Negated so that higher intensity comes first, e.g. 5 before 3.
                return -xData.n_INTENSITY.CompareTo(yData.n_INTENSITY);
            }
            else
            {
                return 0;
            }
        }
        );
        // listFirstHalf is still empty here, so this just starts the result with the sorted items.
        listFirstHalf = listFirstHalf.Concat(listSecondHalf).ToList();
        // listSecondHalf is reused as scratch space, first for cards and then for fragments.
        listSecondHalf.Clear();
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Gold)
            {
                listFirstHalf.Add(item);
            }
        }
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Friend_Point)
            {
                listFirstHalf.Add(item);
            }
        }
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Action_Point)
            {
                listFirstHalf.Add(item);
            }
        }
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Diamond)
            {
                listFirstHalf.Add(item);
            }
        }
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Card)
            {
                listSecondHalf.Add(item);
            }
        }
        listSecondHalf.Sort(delegate(TreasureHuntTipItem x, TreasureHuntTipItem y)
        {
           
            CARD_DATA xData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(x.iValueX);
            CARD_DATA yData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(y.iValueX);
            if (xData != null && yData != null)
            {
                return -xData.n_INTENSITY.CompareTo(yData.n_INTENSITY);
            }
            else
            {
                return 0;
            }
        }
        );
        listFirstHalf = listFirstHalf.Concat(listSecondHalf).ToList();

        listSecondHalf.Clear();
        foreach (TreasureHuntTipItem item in ItemList)
        {
            if (item.type == ExchangeType.Fragment)
            {
                listSecondHalf.Add(item);
            }
        }
        listSecondHalf.Sort(delegate(TreasureHuntTipItem x, TreasureHuntTipItem y)
        {
          
            // A fragment has no rank of its own, so it takes the rank of the card its illustration
            // row exchanges for.
            IIIUSTRATIONS xData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(x.iValueX);
            IIIUSTRATIONS yData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(y.iValueX);
            if (xData != null && yData != null)
            {
                CARD_DATA xCardData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(xData.n_EXCHANGE_ID);
                CARD_DATA yCardData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(yData.n_EXCHANGE_ID);
                if (xCardData != null && yCardData != null)
                {
                    return -xCardData.n_INTENSITY.CompareTo(yCardData.n_INTENSITY);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        );
        listFirstHalf = listFirstHalf.Concat(listSecondHalf).ToList();
        // Replaces the field rather than editing it in place, which is why GetItemList assigns the
        // data provider after sorting.
        ItemList = listFirstHalf;
    }
}
