/*
 * Lets the player pick a comrade for a battle. The adventurer list is requested from SocialModule
 * on Show, and CheckCreated holds the page until that update arrives. OnShow stores the
 * BattlePrepareInfo that was passed in, and OnShowLater hands a list de-duplicated by player ID to
 * the selector. Clicking an entry writes the chosen leader card and player ID into that info and
 * opens BattlePrepare with it.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using System.Collections.Generic;
using System;

public class ComradeSelectUIController : AdventurerListUIController
{
    private BattlePrepareInfo prepareInfo;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(161);
        }
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        // The loading view stays open until OnShow, which runs only after CheckCreated sees the
        // adventurer list updated.
        Singleton<UIManager>.Instance.Open(UIName.Loading, null);
        ModuleBase<SocialModule>.Instance.UpdateAdventurerList();
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        return base.CheckCreated() && ModuleBase<SocialModule>.Instance.IsAdventurerUpdated;
    }

    protected override void OnShow(object info)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);

        if (info is BattlePrepareInfo)
        {
            prepareInfo = (info as BattlePrepareInfo);
        }
    }

    protected override void OnShowLater()
    {
        // With no comrades, the page opens BattlePrepare with the stored info, unless it came from
        // there. In that case it goes back, and the empty list is still bound below.
        if (ModuleBase<SocialModule>.Instance.ComradeList.Count <= 0)
        {
            if (Singleton<UIManager>.Instance.PrevPage != UIName.BattlePrepare)
            {
                Singleton<UIManager>.Instance.OpenNextPage(UIName.BattlePrepare, prepareInfo);
                return;
            }
            else
            {
                Singleton<UIManager>.Instance.OpenPrevPage(null);
            }
        }

        // Keeps the first entry for each player ID. Entries with IDs 5, 7, 5 become 5, 7. The
        // membership test scans testList, so the cost grows with the square of the list length.
        List<AdventurerInfo> realList = new List<AdventurerInfo>();
        List<long> testList = new List<long>();

        foreach (AdventurerInfo item in ModuleBase<SocialModule>.Instance.ComradeList)
        {
            if (testList.Contains(item.m_nPlayerID))
            {
                continue;
            }
            testList.Add(item.m_nPlayerID);
            realList.Add(item);
        }

        comradeSelector.DataProvider = realList;
    }

    protected override void OnHideLater()
    {
        comradeSelector.DataProvider = null;
    }

    private void AgentDetailInfoClick(System.Object obj)
    {
        AdventurerInfo friend = obj as AdventurerInfo;

        if (friend == null)
        {
            return;
        }

        Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, CardItem.CreateCardItem(friend.m_leaderCardInfo));
    }

    private void ComradeListItemClickEvent(System.Object obj)
    {
        AdventurerInfo comrade = obj as AdventurerInfo;

        // Both the comrade and the prepare info from OnShow are needed, otherwise the click is
        // ignored.
        if (comrade == null || prepareInfo == null)
        {
            return;
        }

        prepareInfo.friend = CardItem.CreateCardItem(comrade.m_leaderCardInfo, BaseCard.eCardType.AGENTCARD);
        prepareInfo.ComradeID = comrade.m_nPlayerID;

        Singleton<UIManager>.Instance.OpenNextPage(UIName.BattlePrepare, prepareInfo);
    }
}
