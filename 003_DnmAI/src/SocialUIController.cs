using System;
using System.Collections.Generic;
using DivinaMProtocol;

/// <summary>
/// The top social menu: it builds the button entries, routes clicks to the search, friend list,
/// invite list and invite-code pages, and refreshes the friend notifications. Show requests a
/// notification update, and CheckCreated holds the page until it arrives. OnShow then refreshes the
/// list so each SocialListItem redraws with the new apply count for its badge.
/// </summary>
public class SocialUIController : FuncListPanel<SocialUIController.SocialFuncID>
{
    /// <summary>
    /// The values are stored as ButtonListParam.iCommandID and cast back in OnButtonClick and
    /// SocialListItem.Redraw.
    /// </summary>
    public enum SocialFuncID
    {
        Search = 0,
        FriendList = 1,
        Invite = 2,
        InviteCode = 3
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(98);
        }
    }
	
	public override List<ButtonListParam> CreateList()
	{
		List<ButtonListParam> result = new List<ButtonListParam>();

		// No iCommandID is set here, so it keeps the int default 0, which is SocialFuncID.Search.
		result.Add(new ButtonListParam()
		{
			buttonText = ConstDataUtil.GetUIText(99)
		});

		result.Add(new ButtonListParam()
		{
			iCommandID = (int)SocialFuncID.FriendList,
            buttonText = ConstDataUtil.GetUIText(100)
		});

		result.Add(new ButtonListParam()
		{
			iCommandID = (int)SocialFuncID.Invite,
			buttonText = ConstDataUtil.GetUIText(101)
		});

        // The invite-code entry is listed only when the server reports 1 for the invite-code
        // version.
        if (Singleton<GameServerService>.Instance.GetVersion(VersionType.Version_Invite_Code) == 1)
        {
            result.Add(new ButtonListParam()
            {
                iCommandID = (int)SocialFuncID.InviteCode,
                buttonText = ConstDataUtil.GetUIText(103)
            });
        }

		return result;
	}

	public override void OnButtonClick(SocialFuncID type)
	{
		switch (type)
		{
			case SocialFuncID.FriendList:
				Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_FriendList, null);
				break;
			case SocialFuncID.Search:
				Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_Search, null);
				break;
			case SocialFuncID.Invite:
				Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_InviteList, null);
				break;
            case SocialFuncID.InviteCode:
                // Once an inviter is set, message 1769 is shown instead of opening the page.
                if (ModuleBase<SocialModule>.Instance.HaveAlreadySetInviter)
                {
                     DNMTools.ShowMessage(1769);
                     return;
                }

                Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_InviteCode, null);
                break;
			default:
				break;
		}
	}

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
         ModuleBase<SocialModule>.Instance.UpdateFriendNotify();
         base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        return base.CheckCreated() && ModuleBase<SocialModule>.Instance.IsFriendNotifyUpdated;
    }

    protected override void OnShow(object info)
    {
        base.OnShow(info);
        // The refresh redraws the SocialListItem rows so the Invite badge uses the ApplyNumber
        // fetched in Show.
        listView.Refresh(false);
    }

    protected override void OnReset()
    {
    }
    
}
