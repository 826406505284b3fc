/*
 * Builds the daily-wins reward screen. On show it fills a grid with one row per PVP_DailyWins
 * achievement and recreates the shared PVP menu button bar. Rows raise a claim through
 * RetrieveReward, which RewardListItem reaches with SendMessageUpwards. A successful claim
 * rebuilds both the list and the menu bar, so claimed states and notify counts refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DivinaMProtocol;

public class PVPDailyRewardUIController : UIViewContainer
{
    public GameObject dailyRewardListGrid;
    public GameObject listViewItemPrefab;

    public GameObject pvpMenuButtonGrid;
    public GameObject groupMenuButtonPrefab;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(411);
        }
    }

    protected override void OnShow(object info)
    {
        CreateDailyRewardList();
        CreateMenuButton();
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

    private void CreateDailyRewardList()
    {
        if (dailyRewardListGrid == null)
        {
            return;
        }
        // A null or empty list returns before the old rows are destroyed, so any previously built
        // rows stay on screen.
        List<ACHIEVEMENT> resultList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.PVP_DailyWins);

        if (resultList == null || resultList.Count <= 0)
        {
            Debug.Log("No RewardList");
            return;
        }

        UIHelper.DestroyChild(dailyRewardListGrid);

        foreach (ACHIEVEMENT achievementData in resultList)
        {
            PVPDailyRewardListItem scoreRewardListItem = NGUITools.AddChild(dailyRewardListGrid, listViewItemPrefab).GetComponent<PVPDailyRewardListItem>();

            if(scoreRewardListItem != null)
            {
                scoreRewardListItem.SetData(achievementData);
            }
        }
        // Flags the grid to lay out the rows just added.
        dailyRewardListGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    private void RetrieveReward(ACHIEVEMENT data)
    {
        if (data == null)
        {
            return;
        }
        // A claim is refused up front when the matching storage is full: item type 1 checks the
        // item module and type 6 checks the card module. Other types go straight to the claim
        // request, and a false return from that request shows UI text 848.
        if (data.n_ITEMTYPE == 1) // 道具
        {
            if (ModuleBase<ItemModule>.Instance.IsFull)
            {
                DNMTools.ShowItemFullMessage();
                return;
            }
        }
        else if (data.n_ITEMTYPE == 6)
        {
            if (ModuleBase<CardModule>.Instance.IsFull)
            {
                DNMTools.ShowCardFullMessage();
                return;
            }
        }
        if (!ModuleBase<AchievementModule>.Instance.RetrieveAchievementReward(data,RetrieveReponse, true))
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(848));
    }

    /// <summary>
    /// Any result other than success_AchievementClaim leaves the screen unchanged.
    /// </summary>
    private void RetrieveReponse(ACHIEVEMENT data,Response_Result iResult)
    {
        if (iResult == Response_Result.success_AchievementClaim)
        {
            CreateDailyRewardList();
            CreateMenuButton();
        }
    }

    private void CreateMenuButton()
    {
        UIHelper.DestroyChild(pvpMenuButtonGrid);

        PVPMenuButtonItem menuButtxonItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }
}
