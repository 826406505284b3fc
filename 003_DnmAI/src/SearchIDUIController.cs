/*
 * Looks up another player by numeric ID and shows the player's own invite code. Search parses the
 * typed ID and asks SocialModule for the adventurer. A result opens the brief page, and an empty
 * result shows text 109. Copy puts the invite code on the clipboard.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using System.Globalization;

public class SearchIDUIController : UIViewContainer
{
    public UIButton btnSearch;
    public UIButton btnCopyID;
    public UIInput inputTargetID;
    public UILabel labelMyInviteID;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(104);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(btnSearch.gameObject).onClick += OnSearchClick;
        UIEventListener.Get(btnCopyID.gameObject).onClick += OnCopyClick;
    }
    protected override void OnShow(object info)
    {
        var code = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
        // "N0" with invariant culture adds comma group separators and no decimals, so 1234567
        // appears as "1,234,567".
        labelMyInviteID.text = code.ToString("N0", CultureInfo.InvariantCulture);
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

    private void OnCopyClick(GameObject button)
    {
        // The copied value uses plain ToString, so it has no separators and can be typed back as
        // an ID.
        string RMB = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode.ToString();
        Clipboard.ExportString(RMB);
    }

    private void OnSearchClick(GameObject button)
    {
        try
        {
            // Empty, non-numeric or out-of-range input makes int.Parse throw, and the catch below
            // shows the same text 109 as a not-found result.
            int targetID = int.Parse(inputTargetID.value);
            ModuleBase<SocialModule>.Instance.SearchAdventurer(targetID, (AdventurerInfo info) =>
            {
                if (info == null)
                {
                    DNMTools.ShowMessage(ConstDataUtil.GetUIText(109));
                    return;
                }

                Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_ComradeBrief, info);
            });
        }
        catch
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(109));
        }


    }

}
