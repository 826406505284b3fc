/*
 * Helper picker for an assist battle, built on AdventurerListUIController. The selector shows
 * SocialModule's AssistHelpList on show and again when the random button is pressed. Confirm asks
 * AssistModule to send the help request and returns to the previous page when its callback fires.
 */
using UnityEngine;

public class AssistBattleHelperList : AdventurerListUIController {

    public DNMButton ButtonConfirm;
    public DNMButton ButtonRandomList;

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(548); }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(ButtonConfirm.gameObject).onClick += ConfirmHelpList;
        UIEventListener.Get(ButtonRandomList.gameObject).onClick += RandomHelpList;
    }

    protected override void OnShow(object info)
    {

        comradeSelector.DataProvider = ModuleBase<SocialModule>.Instance.AssistHelpList; 
    }

    public void ConfirmHelpList(GameObject go)
    {
        ModuleBase<AssistModule>.Instance.AssistBattleHelp(HelpCallBackHandler);
    }

    public void RandomHelpList(GameObject go)
    {
        // Reassigns the provider from AssistHelpList, the same source OnShow uses.
        comradeSelector.DataProvider = ModuleBase<SocialModule>.Instance.AssistHelpList; 
    }

    /// <summary>
    /// Returns to the previous page whatever the response code.
    /// </summary>
    public void HelpCallBackHandler(int response)
    {
        Singleton<UIManager>.Instance.OpenPrevPage();
    }

    /// <summary>
    /// Opens the card detail for an adventurer's leader card as an agent card. Anything that is not
    /// an AdventurerInfo is ignored.
    /// </summary>
    private void AgentDetailInfoClick(object obj)
    {
        var partner = obj as DivinaMProtocol.Common.AdventurerInfo;
        if (partner == null)
        {
            return;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, CardItem.CreateCardItem(partner.m_leaderCardInfo, BaseCard.eCardType.AGENTCARD));

    }
}
