/*
 * Each show builds the menu button and then fills the rank reward grid twice. The first pass reads
 * the local PVP_RANK_REWARD and MAIL tables, and the second reads PVPModule's server data. Each
 * pass clears the grid only after its own data proves non-empty, so server rows replace the table
 * rows when there are any, and the table rows stay when the server data is null or empty. Every
 * row is a PVPRankRewardListItem, and the grid is asked to reposition after each pass that fills
 * it.
 */
using UnityEngine;
using DivinaMProtocol.Common;

public class PVPRankRewardUIController : UIViewContainer
{
    public GameObject rankRewardListGrid;   //  对战奖励列表GRID
    public GameObject listViewItemPrefab;   //  对战奖励列表Item
    public GameObject pvpMenuButtonGrid;    //  MENU
    public GameObject groupMenuButtonPrefab;    //  MENU_ITEM

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(637);
        }
    }

    protected override void OnShow(object info)
    {
        // The builders run in this order so that server rows, when present, overwrite the
        // table-based rows; swapping the two calls would let the table overwrite the server data.
        CreateMenuButton();
        CreateRankRewardList();                     //  从本地表拿
        CreateRankRewardListbyServerData();      //  从服务器拿
    }

    protected override void OnHideLater()
    {

    }

    protected override void OnHide()
    {

    }

    protected override void OnReset()
    {
    }

    protected override void OnShowLater()
    {
    }

    private void CreateMenuButton()
    {
        UIHelper.DestroyChild(pvpMenuButtonGrid);
        var listItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }

    //从本地表里获取展示数据
    private void CreateRankRewardList()
    {
        var pvpRankRewards = Galnevia.Common.ConstDataReader.Instance.GetTable("PVP_RANK_REWARD").ListRows<PVP_RANK_REWARD>();
        var pvpMessageTitle = Galnevia.Common.ConstDataReader.Instance.GetTable("MAIL").ListRows<MAIL>();

        // The MAIL row list is only tested for emptiness here, since rewards are later looked up
        // by row ID. On an early return the grid is not cleared, so existing rows stay.
        if (pvpRankRewards == null || pvpRankRewards.Count <= 0 || pvpMessageTitle == null || pvpMessageTitle.Count <= 0)
        {
            return;
        }

        UIHelper.DestroyChild(rankRewardListGrid);

        foreach (var globleData in pvpRankRewards)
        {
            // A reward row whose three mail links are all zero or negative gets no list item. For
            // example, links 0, 0 and 5 still produce a row.
            if (0 >= globleData.n_LINKMAIL_1 && 0 >= globleData.n_LINKMAIL_2 && 0 >= globleData.n_LINKMAIL_3)
            {
                continue;
            }

            var listItem = NGUITools.AddChild(rankRewardListGrid, listViewItemPrefab).GetComponent<PVPRankRewardListItem>();
            if (listItem != null)
            {
                listItem.SetRangeNameData(globleData.n_ID);

                // Up to three rewards are set, one per linked MAIL row, and each is skipped when
                // its lookup returns null.
                var pvpMessageTitle1 = Galnevia.Common.ConstDataReader.Instance.GetRow<MAIL>("MAIL", globleData.n_LINKMAIL_1);
                if (null != pvpMessageTitle1)
                {
                    listItem.SetRewardData(pvpMessageTitle1.n_TYPE, pvpMessageTitle1.n_VALUE1, pvpMessageTitle1.n_VALUE2);
                }

                var pvpMessageTitle2 = Galnevia.Common.ConstDataReader.Instance.GetRow<MAIL>("MAIL", globleData.n_LINKMAIL_2);
                if (null != pvpMessageTitle2)
                {
                    listItem.SetRewardData2(pvpMessageTitle2.n_TYPE, pvpMessageTitle2.n_VALUE1, pvpMessageTitle2.n_VALUE2);
                }

                var pvpMessageTitle3 = Galnevia.Common.ConstDataReader.Instance.GetRow<MAIL>("MAIL", globleData.n_LINKMAIL_3);
                if (null != pvpMessageTitle3)
                {
                    listItem.SetRewardData3(pvpMessageTitle3.n_TYPE, pvpMessageTitle3.n_VALUE1, pvpMessageTitle3.n_VALUE2);
                }
            }
        }

        // repositionNow makes the UIGrid lay out the newly added children.
        rankRewardListGrid.GetComponent<UIGrid>().repositionNow = true;
    }
    
    //  从服务器获取数据
    private void CreateRankRewardListbyServerData()
    {
        var pvpRankRewardData = ModuleBase<PVPModule>.Instance.PVPRankRewardData;
        if (pvpRankRewardData == null || pvpRankRewardData.Count <= 0)
        {
            return;
        }

        // Clearing happens only after the server data is known to be non-empty, which is what lets
        // it replace the table rows.
        UIHelper.DestroyChild(rankRewardListGrid);
        foreach (var rankRewardData in pvpRankRewardData)
        {
            // An entry needs a positive mail context ID and positive rank bounds, and it is
            // skipped otherwise, as is an entry with an empty reward list.
            if (0 >= rankRewardData.m_MailContextID || rankRewardData.m_RankMax <= 0 || rankRewardData.m_RankMin <= 0)
            {
                continue;
            }


            var rewardDetails = rankRewardData.listReward;
            if (null == rewardDetails || rewardDetails.Count <= 0)
            {
                continue;
            }

            var listItem = NGUITools.AddChild(rankRewardListGrid, listViewItemPrefab).GetComponent<PVPRankRewardListItem>();
            if (listItem != null)
            {
                listItem.SetRangeNameData((int)rankRewardData.m_RankMax, (int)rankRewardData.m_RankMin);

                // iNum numbers the rewards from 1 in list order but only counts entries with a
                // positive type. For example, types 0, 2 and 3 put the second entry in slot 1 and
                // the third in slot 2.
                int iNum = 1;
                foreach (var rewardDetail in rewardDetails)
                {
                    if (rewardDetail.m_RewardType > 0)
                    {
                        listItem.SetRewardData((int)rewardDetail.m_RewardType, rewardDetail.m_RewardID, (int)rewardDetail.m_RewardNum, iNum++);
                    }
                }
            }

        }

        rankRewardListGrid.GetComponent<UIGrid>().repositionNow = true;
    }
}
