/*
 * Popup that shows one adventurer and gives its confirm and cancel buttons a social action chosen
 * by the page that opened it. Those actions are sending a friend request, deleting a friend,
 * accepting or rejecting an invitation, or setting an inviter. OnShow stores the adventurer and
 * the previous page and relabels the title and buttons. The click handlers branch on that same
 * stored page. The battle scene is checked before the page: there, confirm sends a friend request,
 * and cancel or the request's result ends the game through the AI module. Result handlers show the
 * returned code as a message and go back a page.
 */
using UnityEngine;

public class ComradeBriefUIController : UIViewContainer 
{
	/// <summary>
	/// 好友列表
	/// </summary>
	public ComradeListItem refComradeListItem;
	public UIButton btnConfirm;
	public UIButton btnCancel;
	public UILabel labelTitle;
    public UILabel labelConfirm;
    public UILabel labelCancel;
	
	private DivinaMProtocol.Common.AdventurerInfo tempComradeInfo;
	
	private UIName prePage;
	
	public override string Title 
	{
		get 
		{
			// Pages not listed, such as Gacha, leave the id at 0, so text 0 is looked up. This
			// getter reads the manager's previous page live rather than the stored prePage.
			int textId = 0;
			switch (Singleton<UIManager>.Instance.PrevPage) 
			{
				case UIName.Social_Search:
				case UIName.MyCardDetail:
					textId = 104;
					break;
				case UIName.Social_FriendList:
					textId = 123;
					break;
				case UIName.Social_InviteList:
					textId = 148;
					break;
				case UIName.Social_InviteCode:
					textId = 170;
					break;
			}
			return ConstDataUtil.GetUIText(textId);
		}
	}
	
	
	protected override void Awake ()
	{
		Debug.Log ("Awake");
		base.Awake ();
		UIEventListener.Get(btnConfirm.gameObject).onClick += this.OnConfirmClick;
		UIEventListener.Get(btnCancel.gameObject).onClick += this.OnCancelClick;
	}
	
	
	protected override void OnHideLater ()
	{
		
	}
	
	
	protected override void OnHide ()
	{
		
	}

	protected override void OnReset ()
	{

	}

	protected override void OnShowLater ()
	{
	
	}

	protected override void OnShow (object info)
	{
		// Stored so the click handlers act on the page that opened the popup, even if the
		// manager's previous page changes later.
		this.prePage = Singleton<UIManager>.Instance.PrevPage;

		Debug.Log ("Show");
		DivinaMProtocol.Common.AdventurerInfo param2 = info as DivinaMProtocol.Common.AdventurerInfo;
		// With no new info, the last shown adventurer is reused. If none was ever shown, nothing
		// here is updated.
		if (param2 == null && tempComradeInfo == null)
			return;
		if (param2 != null)
			tempComradeInfo = param2;
		refComradeListItem.Data = this.tempComradeInfo;
		refComradeListItem.ListType = ComradeListItem.ComradeListType.FRIEND;
		refComradeListItem.SortType = ComradeListItem.ComradeSortType.RANK;


		// In the battle scene only the title and cancel labels are set; the confirm label and
		// sprite keep their previous values.
		if (Application.loadedLevelName == "6Battle3DScene")
		{
			labelTitle.text = ConstDataUtil.GetUIText(110);
			labelCancel.text = ConstDataUtil.GetUIText(160);
			return;	
		}

		switch (this.prePage) 
		{
			case UIName.Social_Search:
			case UIName.Gacha:
			case UIName.MyCardDetail:
				labelTitle.text = ConstDataUtil.GetUIText(110);
                labelConfirm.text = ConstDataUtil.GetUIText(158);
                labelCancel.text = ConstDataUtil.GetUIText(160);
				btnConfirm.normalSprite = "U_MAIN_010_BUTTON";
				break;
			case UIName.Social_FriendList:
                labelTitle.text = ConstDataUtil.GetUIText(142);
                labelCancel.text = ConstDataUtil.GetUIText(160);
				btnConfirm.normalSprite = "U_MAIN_010_BUTTON";
				labelConfirm.text = ConstDataUtil.GetUIText(158);
				break;
			case UIName.Social_InviteList:
                labelTitle.text = ConstDataUtil.GetUIText(153);
                labelConfirm.text = ConstDataUtil.GetUIText(158);
                labelCancel.text = ConstDataUtil.GetUIText(159);
				btnConfirm.normalSprite = "U_MAIN_010_BUTTON";
				break;
			case UIName.Social_InviteCode:
                labelTitle.text = ConstDataUtil.GetUIText(174);
                labelConfirm.text = ConstDataUtil.GetUIText(158);
                labelCancel.text = ConstDataUtil.GetUIText(160);
				btnConfirm.normalSprite = "U_MAIN_010_BUTTON";
				break;
		}
	}
	
	private void OnConfirmClick (GameObject go)
	{
		if (tempComradeInfo == null)
			return;

		// The battle scene check must come first so the stored page is ignored there.
		if (Application.loadedLevelName == "6Battle3DScene")
		{
			ModuleBase<SocialModule>.Instance.SendFriendApply (this.tempComradeInfo, this.BeFriendResult);
			return;	
		}

		switch (this.prePage) 
		{
			case UIName.Social_Search:
			case UIName.Gacha:
			case UIName.MyCardDetail:
				ModuleBase<SocialModule>.Instance.SendFriendApply (this.tempComradeInfo, this.BeFriendResult);
				break;
			case UIName.Social_FriendList:
				// Deleting needs only the player id; the page goes back once the module invokes
				// the callback.
				ModuleBase<SocialModule>.Instance.DeleteFriend (this.tempComradeInfo.m_nPlayerID, delegate
				{
					Singleton<UIManager>.Instance.OpenPrevPage ();
				});
				break;
			case UIName.Social_InviteList:
				ModuleBase<SocialModule>.Instance.ConfirmApply (this.tempComradeInfo, this.ConfirmFriendApplyResult);
				break;
			case UIName.Social_InviteCode:
				// The inviter is set by the adventurer's invite code, not by player id.
				ModuleBase<SocialModule>.Instance.SetInviter (this.tempComradeInfo.m_nInviteCode, this.ConfirmSetInviter);
				break;
		}
	}
	
	private void OnCancelClick (GameObject go)
	{

		if (Application.loadedLevelName == "6Battle3DScene")
		{
			Singleton<DnmAI.DnmAIModule>.Instance.DoGameOver();
			return;	
		}

		// Only the invitation list rejects the application before going back; every other page
		// just goes back.
		switch (this.prePage) 
		{
			case UIName.Social_InviteList:
				ModuleBase<SocialModule>.Instance.RejectApply (this.tempComradeInfo, delegate
				{
					Singleton<UIManager>.Instance.OpenPrevPage ();
				});
				break;
				default:
				Singleton<UIManager>.Instance.OpenPrevPage ();
				break;
		}
	}
	
	/// <summary>
	/// The result code is shown first. In battle, the game then ends instead of returning to a
	/// page.
	/// </summary>
	private void BeFriendResult (DivinaMProtocol.Response_Result applyResponse)
	{
		DNMTools.ShowMessage((int) applyResponse);
		if (Application.loadedLevelName == "6Battle3DScene")
		{
			Singleton<DnmAI.DnmAIModule>.Instance.DoGameOver();
			return;	
		}
		Singleton<UIManager>.Instance.OpenPrevPage ();
	}
	
	private void ConfirmFriendApplyResult (DivinaMProtocol.Response_Result confirmApplyResponse)
	{
		DNMTools.ShowMessage((int) confirmApplyResponse);
		Singleton<UIManager>.Instance.OpenPrevPage ();
	}
	
	private void ConfirmSetInviter (DivinaMProtocol.Response_Result confirmSetInviterResponse)
	{
		DNMTools.ShowMessage((int) confirmSetInviterResponse);
		Singleton<UIManager>.Instance.OpenPrevPage ();
	}
	
	
	/// <summary>
	/// Opens the card detail page for the adventurer's leader card, after clearing the manager's
	/// block flag. It does nothing in the battle scene or for objects that are not AdventurerInfo.
	/// </summary>
	private void AgentDetailInfoClick(object obj)
    {
		if (Application.loadedLevelName == "6Battle3DScene")
			return;
        DivinaMProtocol.Common.AdventurerInfo info = obj as DivinaMProtocol.Common.AdventurerInfo;

        if (info == null)
            return;

        Singleton<UIManager>.Instance.IsBlock = false;
        Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, CardItem.CreateCardItem(info.m_leaderCardInfo, global::BaseCard.eCardType.AGENTCARD));
	}
}
