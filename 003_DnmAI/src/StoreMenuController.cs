/*
 * Store menu that builds the store buttons and routes clicks by FuncID. Gacha and the pay store
 * open other pages. Each extend or refill entry first checks the diamond balance and its own
 * limit. It then opens a store confirmation box, and that box's callback sends a ConsumeReq to the
 * game server only when the player confirms.
 */
using System.Collections.Generic;
using DivinaMProtocol.Consume;
using DivinaMProtocol;
public class StoreMenuController : FuncListPanel<StoreMenuController.FuncID>
{
    /// <summary>
    /// The values match each button's iCommandID; Count is not a menu entry.
    /// </summary>
    public enum FuncID
    {
        Gacha = 0,
        PayStore = 1,
        ExtendCardSpace = 2,
        ExtendItemSpace = 3,
        ExtendFriendSpace = 4,
        RecoverAP = 5,
        RecoverCP = 6,
        Count
    }

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(693); }
    }

    public override List<ButtonListParam> CreateList()
    {
        // The first button leaves iCommandID at its default 0, which maps to FuncID.Gacha; the
        // list order (friend space before item space) differs from the enum order.
        List<ButtonListParam> list = new List<ButtonListParam> {
             new ButtonListParam{buttonText = ConstDataUtil.GetUIText(658), iconName = "U_MAIN_020_MENU_02"},
             new ButtonListParam{iCommandID = (int)FuncID.PayStore, buttonText = ConstDataUtil.GetUIText(657), iconName = "U_MAIN_020_MENU_01"},
             new ButtonListParam{iCommandID = (int)FuncID.ExtendCardSpace, buttonText = ConstDataUtil.GetUIText(659), iconName = "U_MAIN_020_MENU_03"},
             new ButtonListParam{iCommandID = (int)FuncID.ExtendFriendSpace, buttonText = ConstDataUtil.GetUIText(728), iconName = "U_MAIN_020_MENU_07"},
             new ButtonListParam{iCommandID = (int)FuncID.ExtendItemSpace, buttonText = ConstDataUtil.GetUIText(660), iconName = "U_MAIN_020_MENU_04"},
             new ButtonListParam{iCommandID = (int)FuncID.RecoverAP, buttonText = ConstDataUtil.GetUIText(661), iconName = "U_MAIN_020_MENU_05"},
             new ButtonListParam{iCommandID = (int)FuncID.RecoverCP, buttonText = ConstDataUtil.GetUIText(662), iconName = "U_MAIN_020_MENU_06"}
        };
        return list;
    }

    public override void OnButtonClick(FuncID type)
    {
        switch (type)
        {
            case FuncID.Gacha:
                UIManager.Instance.OpenNextPage(UIName.Gacha, null);
                break;
            case FuncID.ExtendCardSpace:
                DNMTools.ShowExtendCardMessage(null);
                break;
            case FuncID.ExtendFriendSpace:
                FriendSpaceBtnClickHandler();
                break;
            case FuncID.ExtendItemSpace:
                DNMTools.ShowExtendItemMessage(null);
                break;
            case FuncID.PayStore:
                // The pay store entry opens the age requirement popup instead of a store page.
                UIManager.Instance.Popup(UIName.AgeRequirement, null, true, false, false);
                break;
            case FuncID.RecoverAP:
                ActionPointBtnClickHandler();
                break;
            case FuncID.RecoverCP:
                ChellengePointBtnClickHandler();
                break;
        }
    }

    private void ActionPointBtnClickHandler()
    {
        int cost = ConstDataUtil.GetIVariable("RECUPERATE_COST");
        // The balance check comes first, so a short balance shows the diamond message and the AP
        // limit is never checked.
        if (!CheckDiamond(cost))
            return;

        var playerModule = ModuleBase<PlayerDataModule>.Instance;
        int curAP = playerModule.PlayerInfoData.ActionPoint;
        // AP already at the level's maximum shows message 698 and offers nothing.
        if (curAP >= playerModule.LevelData.n_MAX_ACT)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(698));
            return;
        }

        // The value shown after refill is current plus the level maximum, e.g. 20 AP with a
        // maximum of 50 shows 20 and 70.
        int maxAP = curAP + playerModule.LevelData.n_MAX_ACT;
        string body = ConstDataUtil.GetUIText(664, curAP, maxAP);

        DNMTools.ShowStoreMessage(ConstDataUtil.GetUIText(661), ConstDataUtil.GetUIText(663), body, CoinType.Diamond, cost, APMessageHandler);
    }

    private void FriendSpaceBtnClickHandler()
    {
        int cost = ConstDataUtil.GetIVariable(18);
        if(!CheckDiamond(cost))
            return;

        int curSpace = ModuleBase<SocialModule>.Instance.FriendSpace;
        // New friend space is the current space plus variable 169; a negative result or one above
        // variable 14 is refused with message 729.
        int maxSpace = curSpace + ConstDataUtil.GetIVariable(169);
        if(maxSpace < 0 || maxSpace > ConstDataUtil.GetIVariable(14))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(729));
            return;
        }

        string body = ConstDataUtil.GetUIText(730, curSpace, maxSpace);
        DNMTools.ShowStoreMessage(ConstDataUtil.GetUIText(728), ConstDataUtil.GetUIText(663), body, CoinType.Diamond, cost, FriendSpaceMessageHandler);
    }

    private void ChellengePointBtnClickHandler()
    {
        int cost = ConstDataUtil.GetIVariable("RECOVERY_COST");
        if (!CheckDiamond(cost))
            return;

        int challengePoint = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint;
        int challengePointMax = ConstDataUtil.GetIVariable("PVP_NUMBER");
        // Challenge points already at PVP_NUMBER or above show message 699 instead of the offer.
        if (challengePoint >= challengePointMax)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(699));
            return;
        }

        string body = ConstDataUtil.GetUIText(665, challengePoint, challengePointMax);
        DNMTools.ShowStoreMessage(ConstDataUtil.GetUIText(662), ConstDataUtil.GetUIText(663), body, CoinType.Diamond, cost, CPMessageHandler);
    }

    /// <summary>
    /// The message box callbacks send a request only on confirm; cancelling sends nothing.
    /// </summary>
    private void FriendSpaceMessageHandler(bool isSubmit)
    {
        if (isSubmit)
            SendConsumeCommand(ConsumeReq.ConsumptionType.EXPAND_FRIEND_SPACE);
    }

    private void APMessageHandler(bool isSubmit)
    {
        if(isSubmit)
            SendConsumeCommand(ConsumeReq.ConsumptionType.REFILL_ACTION_POINT);
    }

    private void CPMessageHandler(bool isSubmit)
    {
        if(isSubmit)
            SendConsumeCommand(ConsumeReq.ConsumptionType.REFILL_CHALLENGE_POINT);
    }

    /// <summary>
    /// The message box checks diamonds again on confirm, because the balance can change while it is
    /// open.
    /// </summary>
    private bool CheckDiamond(int cost)
    {
        bool isValid = ModuleBase<PlayerDataModule>.Instance.TotalDiamond >= cost;
        if (!isValid)
        {
            DNMTools.ShowDiamondNotEnoughMessage(null, null);
        }

        return isValid;
    }

    private void SendConsumeCommand(ConsumeReq.ConsumptionType type)
    {
        var request = new ConsumeReq();
        // The consumption type is sent as its byte value.
        request.type = (byte)type;
        GameServerService.Instance.SendCommand(request, SendConsumeCommandHandler);
    }

    private void SendConsumeCommandHandler(ServerServiceEvent evt)
    {
    }
}
