/*
 * Drives the VIP screen: a list of VIP levels, and a detail view for the level that is selected.
 * Selecting a level rebuilds the feature list from three sources: an info entry, the functions
 * whose value is new or changed since the previous level, and that level's gift achievements.
 * Clicking a gift entry opens the matching card, item or fragment detail. The next and previous
 * buttons step through the level list, and UpdateButtons disables whichever direction has run out.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public class VIPPanelController : UIViewContainer
{
    public UIItemList levelListView;

    public GameObject infoView;

    public UIItemList vipFuncList;

    public VIPInfoView vipInfoView;

    public UIButton buyBtn;

    public UIButton nextBtn;

    public UIButton prevBtn;

    /// <summary>
    /// The level whose details are shown, set each time the selection changes.
    /// </summary>
    private VIPInfo currentInfo;

    private const string LINK_TYPE_GIFT = "gift";

    private bool isUpdteScrollBar;

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(309); }
    }

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(buyBtn.onClick, this.BuyBtnClickHandler);
        EventDelegate.Add(nextBtn.onClick, this.NextBtnClickHandler);
        EventDelegate.Add(prevBtn.onClick, this.PrevBtnClickHandler);
        vipFuncList.ItemClickEvent += ClickLinkHandler;
        // Scrolling the level list also refreshes the next and previous buttons.
        levelListView.PositionChangedEvent += this.UpdateButtons;
    }

    /// <summary>
    /// Only gift entries react; the awardID is looked up among the achievements of the entry's
    /// level, and an ID with no match does nothing.
    /// </summary>
    private void ClickLinkHandler(object obj)
    {
        VIPFuncInfo info = obj as VIPFuncInfo;
        if (info == null || info.Type != VIPFuncInfo.InfoType.Gift)
        {
            return;
        }

        List<ACHIEVEMENT> list = ModuleBase<AchievementModule>.Instance.GetVIPAchievement(info.Level);
        ACHIEVEMENT vip = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].n_ID == info.awardID)
            {
                vip = list[i];
                break;
            }
        }

        if (vip == null)
        {
            return;
        }

        // Card opens the gallery page only for a positive gallery ID. Item builds a one-off
        // ItemInfo from the reward quantities and picks the equipment or item popup. Fragment
        // resolves the card through the illustration row. Any other type does nothing.
        switch ((ExchangeType)vip.n_ITEMTYPE)
        {
            case ExchangeType.Card:
                int galleryID = ConstDataUtil.GetGalleryIDFromCard(vip.n_QUANTITY);
                if (galleryID > 0)
                {
                    UIManager.Instance.OpenNextPage(UIName.GalleryDetail, galleryID);
                }

                break;
            case ExchangeType.Item:
                ItemInfo item = new ItemInfo();
                item.m_iItemID = ConstDataUtil.FullToHalf(vip.n_QUANTITY);
                item.m_iStack = (short)vip.n_QUANTITY2;
                ITEM_DATA itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, item.m_iItemID);
                if (itemData != null)
                {
                    BackpackItem itemModel = new BackpackItem(item, itemData);
                    UIManager.Instance.Popup(itemModel.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail, itemModel, false, false, false);
                }

                break;
            case ExchangeType.Fragment:
                IIIUSTRATIONS ill = ConstDataUtil.GetRowData<IIIUSTRATIONS>(ConstDataTables.IIIUSTRATIONS, ConstDataUtil.FullToHalf(vip.n_QUANTITY));
                if (ill != null)
                {
                    CardInfo card = new CardInfo();
                    card.m_iCardID = ConstDataUtil.FullToHalf(ill.n_EXCHANGE_ID);
                    CardItem cardItem = CardItem.CreateCardItem(card, BaseCard.eCardType.PLAYERCARD);
                    if (cardItem != null)
                    {
                        UIManager.Instance.Popup(UIName.MyFragmentDetail, cardItem, false, false, false);
                    }
                }

                break;
        }
    }

    protected override void OnShow(object info)
    {
        // Detaching first keeps repeated shows from adding the handler twice, and the direct call
        // below is what fills the detail view for the initial selection.
        levelListView.OnSelectionChanged -= LevelSelectedHandler;
        if (levelListView.DataProvider == null)
        {
            // The level list is built only on the first show, and the player's VIP level is used
            // directly as its index.
            levelListView.DataProvider = VIPUtility.ListVIPInfos();
            levelListView.SelectedIndex = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
            levelListView.Invalidate(true);
            levelListView.Refresh(true);
        }
        else
        {
            levelListView.SelectedIndex = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
        }

        LevelSelectedHandler();

        levelListView.OnSelectionChanged += LevelSelectedHandler;
        // Scrolls the chosen level into view, then syncs the arrow buttons.
        levelListView.MoveToData(levelListView.SelectedItem);
        this.UpdateButtons();
    }

    private void LevelSelectedHandler()
    {
        currentInfo = levelListView.SelectedItem as VIPInfo;
        this.vipInfoView.Show(currentInfo, null, true);

        if (currentInfo != null)
        {
            NGUITools.SetActive(infoView, true);
            List<VIPFuncInfo> list = new List<VIPFuncInfo>();
            // Levels 2 and up start with a general info entry.
            if (currentInfo.Level >= 2)
            {
                list.Add(new VIPFuncInfo() { Type = VIPFuncInfo.InfoType.Info, Level = currentInfo.Level });
            }

            int currentLevel = currentInfo.Level;
            int lastLevel = currentInfo.Level - 1;
            VIPInfo lastInfo = VIPUtility.GetVIPInfo(lastLevel);
            VIPInfo currentLevelInfo = VIPUtility.GetVIPInfo(currentLevel);
            // Both levels must resolve, so a level with no previous level lists no functions.
            if (lastInfo != null && currentLevelInfo != null)
            {
                // Checks function types 2 to 23. A function is skipped when it is missing at this
                // level, or its value is 0, or its value equals the previous level's. For example,
                // if the previous level has 0 and this level has 5, the function is listed and
                // marked new. If both have 3, it is left out.
                for (int type = 2; type < 24; type++)
                {
                    VIPFunction function = (VIPFunction)type;
                    if (!currentLevelInfo.ContainsFunction(function))
                    {
                        continue;
                    }

                    int value = currentLevelInfo.GetFunctionValue(function);
                    int lastValue = lastLevel >= 0 ? lastInfo.GetFunctionValue(function) : -1;
                    if (value == 0 || value == lastValue)
                    {
                        continue;
                    }

                    var item = ConstDataUtil.DataReader.GetRow<VIP>(54, "n_TYPE", type);
                    if (item != null)
                    {
                        VIPFuncInfo info = new VIPFuncInfo();
                        info.Type = VIPFuncInfo.InfoType.VIP;
                        info.FuncType = function;
                        info.IconName = item.s_VIP_ICON;
                        info.Level = currentInfo.Level;
                        info.IsNew = lastValue == 0;
                        list.Add(info);
                    }
                }
            }

            var list2 = ModuleBase<AchievementModule>.Instance.GetVIPAchievement(currentInfo.Level);
            foreach (var vipAchievement in list2)
            {
                if (vipAchievement != null)
                {
                    VIPFuncInfo info = new VIPFuncInfo();
                    info.Type = VIPFuncInfo.InfoType.Gift;
                    info.Level = currentInfo.Level;
                    info.IsNew = true;
                    info.awardID = vipAchievement.n_ID;
                    list.Add(info);
                }
            }

            // Features come first and gifts after, in the order they were added.
            vipFuncList.DataProvider = list;
            vipFuncList.Invalidate(true);
            vipFuncList.Refresh(true);
        }
        else
        {
            // With no selection the feature list is cleared and the detail view is hidden.
            vipFuncList.DataProvider = null;
            NGUITools.SetActive(infoView, false);
        }
    }

    protected override void OnHide()
    {
        levelListView.OnSelectionChanged -= LevelSelectedHandler;
    }

    protected override void OnHideLater()
    {
        vipFuncList.DataProvider = null;
    }

    private void NextBtnClickHandler()
    {
        levelListView.MoveToNext();
        this.UpdateButtons();
    }

    private void PrevBtnClickHandler()
    {
        levelListView.MoveToPrevious();
        this.UpdateButtons();
    }

    private void UpdateButtons()
    {
        nextBtn.isEnabled = !levelListView.IsEnd;
        prevBtn.isEnabled = !levelListView.IsTop;
    }

    private void BuyBtnClickHandler()
    {
        UIManager.Instance.Popup(UIName.AgeRequirement, null, true, false, false);
    }
}
