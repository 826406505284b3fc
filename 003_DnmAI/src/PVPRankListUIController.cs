/*
 * Shows the PVP ranking board and the player's own row. Show fires two server requests whose
 * callbacks fill the board and the own row. CheckCreated reports ready only after the PVP module
 * has received both the first rank list and the first own rank. The menu bar is created once in
 * Awake, not on each show.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class PVPRankListUIController : UIViewContainer
{
    public GameObject rankListGrid;
    public GameObject listViewItemPrefab;

    public PVPRankListItem myPVPRankListItem;

    public GameObject pvpMenuButtonGrid;
    public GameObject groupMenuButtonPrefab;
    protected int pvpConstDataID = 0;

    protected override void Awake()
    {
        base.Awake();
        
        CreateMenuButton();
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(401);
        }
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        pvpConstDataID = ModuleBase<PVPModule>.Instance.IsPvpRuning();
        // When IsPvpRuning returns a positive id and the locally stored nowPVPSeasonID is 0, the
        // rank request time is reset before the two requests below.
        if (pvpConstDataID > 0 && ModuleBase<PlayerDataModule>.Instance.LocalData.nowPVPSeasonID == 0)
        {
            ModuleBase<PVPModule>.Instance.ResetPVPRankRequestTime();
        }
        ModuleBase<PVPModule>.Instance.GetPVPRankFromServer(SetPVPRankListData);
        ModuleBase<PVPModule>.Instance.GetMyPVPRankFromServer(SetMyPVPRankData);

        base.Show(data, callback, useTransition);

    }

    public override bool CheckCreated()
    {
        var bCreated = true;
        return base.CheckCreated() && ModuleBase<PVPModule>.Instance.IsReceivedFirstPVPRankList && ModuleBase<PVPModule>.Instance.IsReceivedFirstMyPVPRank == bCreated;
    }

    protected override void OnShow(object info)
    {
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

    private void SetMyPVPRankData()
    {
        PVPRankInfo myPvpInfo = new PVPRankInfo();
        // The rank comes from the PVP module, while name, score and wins come from the player data
        // module; a score of 0 forces the rank to 0 below.
        myPvpInfo.rank = ModuleBase<PVPModule>.Instance.MyPVPRank;
        myPvpInfo.name = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;
        myPvpInfo.score = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score;
        myPvpInfo.totalWin = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.TotalWin;
        //try to fix change teams rank remains
        if (myPvpInfo.score == 0)
        {
            myPvpInfo.rank = 0;
        }
        myPVPRankListItem.SetData(myPvpInfo);
    }

    private void SetPVPRankListData()
    {
        if(rankListGrid == null || ModuleBase<PVPModule>.Instance.PVPRankInfoList == null)
        {
            return;
        }
        UIHelper.DestroyChild(rankListGrid);

        // Ties share a rank and the next distinct score skips ahead. Scores 900, 900, 700 give
        // ranks 1, 1, 3: the first sets nRank to 0 + 1, the second raises nSameRankCount to 2, and
        // the third adds it for 1 + 2. Only adjacent equal scores count as ties, and entries with
        // score 0 or less are skipped without using up a rank.
        int nRank = 0;
        int nSameRankCount = 1;
        int pvpRank = -1;
        foreach (PVPRankInfo rankInfo in ModuleBase<PVPModule>.Instance.PVPRankInfoList)
        {
            //if your pvp score is 0  do not show the 0pvpscore people
            if (rankInfo.score <= 0)
                continue;
            PVPRankListItem rankItem = NGUITools.AddChild(rankListGrid, listViewItemPrefab).GetComponent<PVPRankListItem>();
            if (rankItem != null)
            {
                if(rankInfo.score == pvpRank)
                {
                    nSameRankCount++;
                }
                else
                {
                    nRank += nSameRankCount;
                    pvpRank = rankInfo.score;
                    nSameRankCount = 1;
                }
                // The computed rank is written into the module's list entry itself.
                rankInfo.rank = nRank;
                rankItem.SetData(rankInfo);
            }
        }

        rankListGrid.GetComponent<UIGrid>().repositionNow = true;

    }

    private void CreateMenuButton()
    {
        UIHelper.DestroyChild(pvpMenuButtonGrid);

        PVPMenuButtonItem menuButtonItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }
}
