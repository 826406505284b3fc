/*
 * Shows the player's friends in FRIEND mode, together with a count-versus-capacity label. A long
 * press opens a friend's leader card detail, and a click opens their brief page.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using System;

public class FriendListUIController : AdventurerListUIController
{
    public UILabel labelFriendSpace;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(123);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        comradeSelector.ListType = ComradeListItem.ComradeListType.FRIEND;
    }

    protected override void OnShow(object info)
    {
        comradeSelector.DataProvider = ModuleBase<SocialModule>.Instance.FriendList;

        // Text 124 is formatted with the friend count, then its "$V2" marker is replaced with the
        // capacity. If it produced "12/$V2" with a capacity of 50, the label would read "12/50".
        string template = ConstDataUtil.GetUIText(124, ModuleBase<SocialModule>.Instance.FriendNumber);
        labelFriendSpace.text = template.Replace("$V2", ModuleBase<SocialModule>.Instance.FriendSpace.ToString());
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
