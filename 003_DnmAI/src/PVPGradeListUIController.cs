/*
 * Shows the player's current PVP grade with progress toward the next one, a list of grade-reward
 * rows built from PVP_Rank achievements, and the shared PVP menu bar. Claims from rows arrive in
 * RetrieveReward via SendMessageUpwards from RewardListItem. After a successful claim, the list
 * and the menu bar are rebuilt so row states and notify counts update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DivinaMProtocol;

public class PVPGradeListUIController : UIViewContainer
{
    public UISprite spritePlayerGrade;
    public UISprite spritePlayerGradeBackground;
    public UILabel labelGradeName;
    public UILabel labelRequireScore;
    public UISlider sliderPVPScore;

    public GameObject gradeListGrid;
    public GameObject listViewItemPrefab;

    PVPGradeListItem curRequireRewardData = null;

    public GameObject pvpMenuButtonGrid;
    public GameObject groupMenuButtonPrefab;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(406);
        }
    }

    protected override void OnShow(object info)
    {
        SetMyPVPData();
        CreateGradeRewardList();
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

    private void SetMyPVPData()
    {
        int iScore = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score;
        labelGradeName.text = ModuleBase<PVPModule>.Instance.GetGradeName(iScore);
        int nextRankScore = ModuleBase<PVPModule>.Instance.GetPVPNextRankScore();
        // The remaining score is clamped at 0, so a score already past the next threshold never
        // shows a negative requirement.
        int requireScore = nextRankScore - iScore;
        requireScore = Math.Max(0, requireScore);
        labelRequireScore.text = ConstDataUtil.GetUIText(410, requireScore);
        if (sliderPVPScore != null)
        {
            int preRankScore = ModuleBase<PVPModule>.Instance.GetPVPPreRankScore();
            // Progress is measured within the current band: score 1200 with thresholds 1000 and
            // 1500 gives 200 / 500 = 0.4. A band of zero or negative width shows a full bar
            // instead of being divided by.
            int allScore = nextRankScore - preRankScore;
            int haveScore = iScore - preRankScore;
            if (allScore <= 0)
            {
                sliderPVPScore.value = 1f;
            }
            else
            {
                sliderPVPScore.value = (float)haveScore / (float)allScore;
            }
            
        }
        spritePlayerGrade.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(iScore);
        spritePlayerGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(iScore);
    }

    private void CreateGradeRewardList()
    {
        if (gradeListGrid == null)
        {
            return;
        }
        List<ACHIEVEMENT> resultList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.PVP_Rank);

        // A null or empty list keeps whatever rows were already built.
        if (resultList == null || resultList.Count <= 0)
            return;

        //赋值
        Transform transTable = gradeListGrid.transform ;
        if (transTable != null && transTable.childCount != 0)
        {
            // The loop relies on each destroyed child leaving this transform at once; if
            // childCount did not drop, the loop would never end.
            while (transTable.childCount > 0)
            {
                Transform child = transTable.GetChild(0);
                if (child != null)
                    NGUITools.Destroy(child.gameObject);
            }
        }
        foreach (ACHIEVEMENT achievementData in resultList)
        {
            PVPGradeListItem scoreRewardListItem = NGUITools.AddChild(gradeListGrid, listViewItemPrefab).GetComponent<PVPGradeListItem>();

            if (scoreRewardListItem != null)
            {
                scoreRewardListItem.SetData(achievementData);
            }
        }
        gradeListGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    private void RetrieveReward(ACHIEVEMENT data)
    {
        if (data == null)
        {
            return;
        }
        // Same full-storage gate as the daily reward screen: type 1 checks items and type 6 checks
        // cards. A refused request shows UI text 848.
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

    private void RetrieveReponse(ACHIEVEMENT data, DivinaMProtocol.Response_Result iResult)
    {
        // The menu bar is recreated because its Awake recounts the claimable rewards shown on its
        // notify marks.
        if (iResult == Response_Result.success_AchievementClaim)
        {
            CreateGradeRewardList();
            CreateMenuButton();
        }
    }

    private void CreateMenuButton()
    {
        // Any existing bar is destroyed first so only one instance sits in the grid.
        UIHelper.DestroyChild(pvpMenuButtonGrid);
        PVPMenuButtonItem menuButtonItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }
}
