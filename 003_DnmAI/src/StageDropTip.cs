/*
 * Popup that lists an area's stages under normal and elite tabs and shows the recommended drops
 * for one stage. SwitchStageType flattens every scene's stages into rows holding an ID and a
 * cleared flag, then loads drops for a first stage ID. A row click sends its stage ID through
 * ClickStageButton to GetItemList. GetItemList reads the stage's n_DROP_RECOMMEND row, collects up
 * to 20 type and value pairs, and has SortItemList reorder ItemList before binding it to
 * ItemListView.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using Galnevia.Common;

/// <summary>
/// Row data for the stage list. StageDropTipRenderer shows the stage name and enables the button
/// only when Clear is true.
/// </summary>
public class StageDropTipItem
{
    public int StageID;
    public bool Clear;

    public StageDropTipItem() { }

    public StageDropTipItem (int satgeID , bool clear)
    {
        StageID = satgeID;
        Clear = clear;
    }
}

public class StageDropTipControl : UIViewContainer
{
    public UIButton normalBtn;
    public UIButton eliteBtn;
    public GameObject eliteBtnGroup;
    public UIItemList StageListView;
    public UIItemList ItemListView;

    /// <summary>
    /// Upper bound for the numbered column pairs n_TYPE_i and n_VALUE_i read from a DROP_RECOMMEND
    /// row, with i running from 1 to 20.
    /// </summary>
    private int MaxDropRecommedItemNum = 20;
    private List<StageDropTipItem> StageList;
    private List<TreasureHuntTipItem> ItemList;
    
    AreaItem currentArea;
    StageType SelectedStageType = new StageType();
    
    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(1203);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        
        EventDelegate.Add(normalBtn.onClick, new EventDelegate.Callback(OnNormalBtnClick));
        EventDelegate.Add(eliteBtn.onClick, new EventDelegate.Callback(OnEliteBtnClick));
        StageListView.ItemClickEvent += ClickStageButton;

        StageList = new List<StageDropTipItem>();
        ItemList = new List<TreasureHuntTipItem>();
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        currentArea = (data as AreaItem);
        if (currentArea == null)
        {
            // Data that is null or not an AreaItem falls back to the last visited area.
            currentArea = WorldModule.Instance.LastArea;
        }

        base.Show(data, callback, useTransition);
    }

    protected override void OnShow(object info)
    {

        if (currentArea != null)
        {
            NGUITools.SetActive(eliteBtnGroup, currentArea.EliteSceneList != null && currentArea.EliteSceneList.Count > 0);

            SceneItem lastScene = WorldModule.Instance.LastScene;
            // Every show starts on the normal tab.
            SwitchStageType(StageType.Normal);
        }
    }
    protected override void OnHide()
    {
    }

    void OnNormalBtnClick()
    {
        SwitchStageType(StageType.Normal);
    }

    void OnEliteBtnClick()
    {
        SwitchStageType(StageType.Elite);
    }

    void ClickStageButton(object obj)
    {
        // obj is the stage ID that StageDropTipRenderer dispatches. Convert.ToInt32 throws if the
        // value cannot be converted.
        int StageID = Convert.ToInt32(obj);
        GetItemList(StageID);
    }

    void SwitchStageType(StageType stageType, SceneItem selectedScene = null)
    {
        SelectedStageType = stageType;
        int FirstStageID = 0;
        if (stageType == StageType.Normal) // 切換
        {
            normalBtn.isEnabled = false;
            eliteBtn.isEnabled = true;
            StageListView.DataProvider = ParseStageID(currentArea.NormalSceneList, out FirstStageID);
        }
        else
        {
            normalBtn.isEnabled = true;
            eliteBtn.isEnabled = false;
            StageListView.DataProvider = ParseStageID(currentArea.EliteSceneList, out FirstStageID);
        }

        StageListView.Invalidate(true);
        StageListView.Refresh(true);

        // Drops load for firstStageID, which ParseStageID leaves at 0 unless the very first stage
        // is cleared.
        GetItemList(FirstStageID);
    }

    List<StageDropTipItem> ParseStageID(List<SceneItem> sceneList, out int firstStageID)
    {
        firstStageID = 0;
        var StageList = new List<StageDropTipItem>();

        foreach (SceneItem scene in sceneList)
        {
            foreach (StageItem stage in scene.LocationList)
            {
                // The count is 0 only before the first Add, so only the first stage can set
                // firstStageID. For example, a cleared 101 followed by 102 gives 101, while an
                // uncleared 101 followed by a cleared 102 gives 0.
                if (StageList.Count == 0 && stage.IsClear)
                {
                    firstStageID = stage.Data.n_ID;
                }
                StageList.Add(new StageDropTipItem(stage.Data.n_ID , stage.IsClear));
            }
        }
        return StageList;
    }

    void GetItemList(int stageID)
    {
        // Cleared first, so any early return below leaves an empty drop list.
        ItemList.Clear();
        ItemListView.DataProvider = null;

        var stage = ConstDataReader.Instance.GetRow("STAGE", stageID);
        if (stage == null)
            return;

        var drop_ReomdID = stage.Field<int>("n_DROP_RECOMMEND");

        var dataTable = ConstDataReader.Instance.GetTable("DROP_RECOMMEND");
        if (dataTable == null)
            return;

        var drop_Reomd = ConstDataReader.Instance.GetRowByFullID<DROP_RECOMMEND>( drop_ReomdID);
        if (drop_Reomd == null)
            return;


        // Columns are numbered 1 to 20. A type of 0 or less marks an empty slot and is skipped, so
        // gaps do not end the scan.
        for (int i = 1; i <= MaxDropRecommedItemNum; i++)
        {
            var type = drop_Reomd.Field<int>(string.Format("n_TYPE_{0}", i));
            var value = drop_Reomd.Field<int>(string.Format("n_VALUE_{0}", i));

            if (type <= 0)
                continue;
            
            var item = new TreasureHuntTipItem()
            {
                type = (ExchangeType)(byte)type,
                iValueX = value
            };

            ItemList.Add(item);
        }

        // SortItemList replaces ItemList with a new ordered list, which is the one bound to the
        // view.
        SortItemList();

        ItemListView.DataProvider = ItemList;
        ItemListView.Refresh(true);
        
    }

    /// <summary>
    /// Final order: items by intensity, then gold, diamond, friend point and action point in table
    /// order, then cards and fragments by intensity. Entries of any other type are dropped.
    /// </summary>
    void SortItemList()
    {

        var destItem = new List<TreasureHuntTipItem>();
        var currItem = new List<TreasureHuntTipItem>();

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Item)
            {
                currItem.Add(item);
            }
        }

        currItem.Sort((x, y) =>
        {
            var xData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(x.iValueX);
            var yData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(y.iValueX);

            if (xData != null && yData != null)
            {
                // The negated comparison sorts by descending intensity, and a pair with a missing
                // row compares equal. List.Sort is not stable, so equal entries may change order.
                return -xData.n_INTENSITY.CompareTo(yData.n_INTENSITY);
            }
            return 0;
        });

        destItem = destItem.Concat(currItem).ToList();
        currItem.Clear();

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Gold)
            {
                destItem.Add(item);
            }
        }

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Diamond)
            {
                destItem.Add(item);
            }
        }

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Friend_Point)
            {
                destItem.Add(item);
            }
        }

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Action_Point)
            {
                destItem.Add(item);
            }
        }


        // currItem was cleared above and is reused here for cards.
        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Card)
            {
                currItem.Add(item);
            }
        }

        currItem.Sort((x, y) =>
        {
            var xData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(x.iValueX);
            var yData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(y.iValueX);

            if (xData != null && yData != null)
            {
                return -xData.n_INTENSITY.CompareTo(yData.n_INTENSITY);
            }
            return 0;
        });


        destItem = destItem.Concat(currItem).ToList();
        currItem.Clear();

        foreach (var item in ItemList)
        {
            if (item.type == ExchangeType.Fragment)
            {
                currItem.Add(item);
            }
        }

        currItem.Sort((x, y) =>
        {
            // Fragments are ranked by the intensity of the card their n_EXCHANGE_ID refers to, and
            // a missing illustration or card row compares equal.
            var xData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(x.iValueX);
            var yData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(y.iValueX);

            if (xData != null && yData != null)
            {
                var xCard = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(xData.n_EXCHANGE_ID);
                var yCard = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(yData.n_EXCHANGE_ID);

                if (xCard != null && yCard != null)
                {
                    return -xCard.n_INTENSITY.CompareTo(yCard.n_INTENSITY);
                }
                return 0;
            }
            return 0;
        });


        destItem = destItem.Concat(currItem).ToList();
        ItemList = destItem;
    }
}
