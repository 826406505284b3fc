/*
 * Draws one row of gacha history: a card icon, the player's name, a relative time label and a rank
 * label, plus a button that looks up that player by invite code. Awake sets up the card icon
 * options and wires the button once. Redraw reads the row's data as GachaRecordInfo on each
 * refresh. MakeFriendBtnHandler searches asynchronously and opens the social brief page only when
 * the search returns a result.
 */
using UnityEngine;
using System;
using DivinaMProtocol.Common;

public class GachaRecordRenderer : AbstractItemRenderer
{
    /// <summary>
    /// Upper bound on the day count shown, so a record 12 days old is shown as 7 days.
    /// </summary>
    private const int MAX_DISPLAY_DAY = 7;
    public CardItemRenderer cardRenderer;
    public UILabel timeField;
    public UILabel nameField;
    public UILabel rankField;
    public UIButton MakeFriend;

    protected override void Awake ()
    {
        base.Awake ();

        // The card icon is shown with its party mark hidden and with cost and evolution checks
        // off.
        CardSelectorOption option = new CardSelectorOption ();
        option.IsHidePartyMark = true;
        option.CheckCost = false;
        option.CheckEvolution = false;
        cardRenderer.Option = option;
        EventDelegate.Add (MakeFriend.onClick, new EventDelegate.Callback (MakeFriendBtnHandler));
    }

    protected override void Redraw ()
    {
        GachaRecordInfo info = data as GachaRecordInfo;

        if (info != null) {
            // A card item is built from the card ID alone, as a player card.
            cardRenderer.Data = CardItem.CreateCardItem (new CardInfo { m_iCardID = info.cardID }, BaseCard.eCardType.PLAYERCARD);
            nameField.text = info.playerName;
            timeField.text = FormateDateString (ServerTime.UnixTimeStampToDateTime (info.recordTime));
            // The rank shown is the player level derived from the record's exp value.
            rankField.text = ConstDataUtil.GetUIText (814, ConstDataUtil.GetPlayerLevel (info.exp, 1).ToString ());
        } else {
            // Only rank and card are cleared here, so name and time keep whatever the previous
            // data set.
            rankField.text = string.Empty;
            cardRenderer.Data = null;
        }
    }

    private void MakeFriendBtnHandler ()
    {
        GachaRecordInfo info = data as GachaRecordInfo;
        // A zero or negative invite code means there is no one to look up, so the click does
        // nothing.
        if (info == null || info.inviteCode <= 0)
            return;
        // Clicking on a record with the local player's own invite code shows message 812 and skips
        // the search.
        if (info.inviteCode == ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode) {
            DNMTools.ShowMessage (ConstDataUtil.GetUIText (812));
            return;
        }
        // The search answers through the callback; a null result shows message 109, otherwise the
        // brief page opens with the found adventurer.
        ModuleBase<SocialModule>.Instance.SearchAdventurer (info.inviteCode, delegate(AdventurerInfo obj) {
            if (obj == null) {
                DNMTools.ShowMessage (ConstDataUtil.GetUIText (109));
                return;
            }
            UIManager.Instance.OpenNextPage (UIName.Social_ComradeBrief, obj);
        });
    }

    private void OnClick ()
    {
    }

    private static string FormateDateString (DateTime time)
    {
        string dateString = string.Empty;
        // Age of the record against the server's current date; a record stamped in the future
        // gives a negative span.
        TimeSpan span = ServerTime.Date - time;
        // Example: 2 days 5 hours gives text 690 with 2, 0 days 3 hours gives 689 with 3, and 40
        // minutes gives 688 with 40; a future time has no positive days or hours and its negative
        // minutes are clamped to 0.
        if (span.Days > 0) {
            dateString = ConstDataUtil.GetUIText (690, Math.Min (span.Days, MAX_DISPLAY_DAY));
        } else if (span.Hours > 0) {
            dateString = ConstDataUtil.GetUIText (689, span.Hours);
        } else {
            dateString = ConstDataUtil.GetUIText (688, Mathf.Max (span.Minutes, 0));
        }

        return dateString;
    }
}
