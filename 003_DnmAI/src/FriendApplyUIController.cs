/*
 * Shows incoming friend applications in FRIEND mode. The apply list is requested on Show, and
 * CheckCreated waits for it before OnShow binds it. A long press opens the applicant's leader card
 * detail, and a click opens their brief page.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using System;

public class FriendApplyUIController : AdventurerListUIController
{
    public UILabel labelApplyAmount;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(148);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The mode is set after base.Awake, so the selector is taken from the base class.
        comradeSelector.ListType = ComradeListItem.ComradeListType.FRIEND;
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        ModuleBase<SocialModule>.Instance.UpdateFriendApplyList();
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        return base.CheckCreated() && ModuleBase<SocialModule>.Instance.IsApplyListUpdated;
    }

    protected override void OnShow(object info)
    {

        comradeSelector.DataProvider = ModuleBase<SocialModule>.Instance.ApplyList;

        // The apply-amount label is cleared on every show.
        labelApplyAmount.text = string.Empty;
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

        if (comrade == null)
        {
            return;
        }

        Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_ComradeBrief, comrade);
    }
}
