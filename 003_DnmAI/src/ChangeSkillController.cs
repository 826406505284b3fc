/*
 * Lets the player pick a source card and a target card, choose one leader skill slot on each, and
 * send a transfer request to the world-tree module. Picking a card opens the card list page. The
 * `state` field remembers which side was being picked, so that OnShow, called again with the
 * chosen CardItem[] when that page returns, applies the pick to the right selector. UpdateInfo
 * recomputes the displayed percentage and the confirm button whenever a skill selection changes or
 * the view is shown. After a transfer reply an effect plays over ResultBlock; clicking it opens
 * ResultView with the target card and clears both sides.
 */
using DivinaMProtocol;
using DivinaMProtocol.WorldTree;
using Galnevia.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 换技能透过确认栏位
/// </summary>
public class ChangeSkillController : UIViewContainer
{
    /// <summary>
    /// Records which card list page was opened last, so OnShow knows whether incoming data is a
    /// source pick, a target pick, or nothing to apply.
    /// </summary>
    private enum State
    {
        Normal,
        SelectSource,
        SelectTarget
    }

    public UILabel percetangeField;
    public UISimpleList sourceSkillList;
    public UISimpleList targetSkillList;
    public CardItemRenderer sourceCardSelector;
    public CardItemRenderer targetCardSelector;
    public GameObject ChooseSource;
    public GameObject ChooseTarget;
    public UIButton confirmBtn;
    public UIButton doubleBtn;
    public MotionCursor arrow;
    public UIView AddPercentView;//双倍栏挖窟
    public UIView ResultView; //换技能结果迍窟
    public UIWidget ResultBlock; //跟ResultView一样
    public UILabel DiamondChangeLabel;//钻石显陧讼窟
    public UILabel DiamondChangeTip;//购买赠从陧讼窟
    public DNMText transferRateField;
    public GameObject ConfirmDoubleBtn;
    public GameObject CancelDoubleBtn;
    /// <summary>
    /// Set by the two select handlers just before they open the card list, and reset to Normal
    /// whenever OnShow receives null.
    /// </summary>
    private State state = State.Normal;

    /// <summary>
    /// Effect instance created by TransferSkillEndHandler and destroyed by ResultBlockHandler when
    /// the player dismisses the result.
    /// </summary>
    private GameObject mResultObj;//换技能动画结果栏

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(459); }
    }

    /// <summary>
    /// Wires the buttons and both card selectors to their handlers before base.Awake runs. The card
    /// frame and its choose button on each side open the same picker. Both selectors share one
    /// option object that hides the equip and lock marks.
    /// </summary>
    protected override void Awake()
    {
        UIEventListener.Get(ConfirmDoubleBtn.gameObject).onClick += ConfirmDoubleHandler;
        UIEventListener.Get(CancelDoubleBtn.gameObject).onClick += CancelDoubleHandler;
        UIEventListener.Get(confirmBtn.gameObject).onClick += ConfirmHandler;
        UIEventListener.Get(doubleBtn.gameObject).onClick += DoubleHandler;
        UIEventListener.Get(ChooseSource.gameObject).onClick += SelectSourceHandler;
        UIEventListener.Get(sourceCardSelector.gameObject).onClick += SelectSourceHandler;
        UIEventListener.Get(ChooseTarget.gameObject).onClick += SelectTargetHandler;
        UIEventListener.Get(targetCardSelector.gameObject).onClick += SelectTargetHandler;
        UIEventListener.Get(ResultBlock.gameObject).onClick += ResultBlockHandler;
        // Any change of the selected slot on either side reruns UpdateInfo, which is what enables
        // the confirm button and arrow.
        sourceSkillList.OnSelectionChanged += UpdateInfo;
        targetSkillList.OnSelectionChanged += UpdateInfo;
        sourceSkillList.IsAutoHide = false;
        targetSkillList.IsAutoHide = false;

        CardSelectorOption option = new CardSelectorOption();
        option.IsHideEquipMark = true;
        option.IsHideLockMark = true;
        sourceCardSelector.Option = option;
        targetCardSelector.Option = option;

        sourceCardSelector.SortType = (int)CardSortType.LEVEL;
        targetCardSelector.SortType = (int)CardSortType.LEVEL;

        base.Awake();
    }

    /// <summary>
    /// Fetches the world-tree info if it is not loaded yet; CheckCreated reports not-ready until it
    /// arrives, and UpdateInfo reads Info.TransRate, so it needs that info to be present.
    /// </summary>
    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        base.Show(data, callback, useTransition);
        if (ModuleBase<WorldTreeModule>.Instance.Info == null)
        {
            GetWorldTreeInfoReq req = new GetWorldTreeInfoReq();
            ModuleBase<WorldTreeModule>.Instance.SendCommand(req);
        }
    }

    public override bool CheckCreated()
    {
        // Adds the world-tree info as a readiness condition on top of the base check.
        return base.CheckCreated() && ModuleBase<WorldTreeModule>.Instance.Info != null;
    }

    /// <summary>
    /// A null payload means a fresh open: state returns to Normal and the current selector contents
    /// are re-applied. When returning from the card list the payload is a CardItem[]. Exactly one
    /// element selects that card, and any other length clears the side being picked. A payload that
    /// is not a CardItem[] leaves both sides unchanged.
    /// </summary>
    protected override void OnShow(object info)
    {
        if (info == null)
        {
            state = State.Normal;
        }
        switch (state)
        {
            case State.SelectSource:
                CardItem[] cardArr = info as CardItem[];
                if (cardArr != null)
                {
                    // Example: an empty array from the picker gives item1 = null, which empties
                    // the source selector and its skill list.
                    CardItem item1 = cardArr.Length == 1 ? cardArr[0] : null;
                    UpdateSource(item1);
                }
                break;
            case State.SelectTarget:
                CardItem[] cardArr2 = info as CardItem[];
                if (cardArr2 != null)
                {
                    CardItem item2 = cardArr2.Length == 1 ? cardArr2[0] : null;
                    UpdateTarget(item2);
                }
                break;
            default:
                UpdateSource(sourceCardSelector.Data as CardItem);
                UpdateTarget(targetCardSelector.Data as CardItem);
                break;
        }
        UpdateInfo();
    }

    /// <summary>
    /// The percentage is GetTransferRate of the two cards' rarities divided by 100. A VIP fixed
    /// bonus is added when the current VIP info grants LeaderSkillTransRate, and the total is
    /// capped at 100. Example: a rate of 9500 gives 95, a bonus of 10 makes 105, and the cap shows
    /// "100.00%". With either card missing the base is 0, but the bonus is still added.
    /// </summary>
    void UpdateInfo()
    {
        CardItem sourceCard = sourceCardSelector.Data as CardItem;
        CardItem targetCard = targetCardSelector.Data as CardItem;
        SkillItem sourceSkill = sourceSkillList.SelectedItem as SkillItem;

        // The arrow and confirm need a source skill object and any target slot index; the cards
        // themselves are not checked here.
        bool skillsSelected = sourceSkill != null && targetSkillList.SelectedIndex != -1;
        bool cardFlag = sourceCard != null && targetCard != null;

        float percentage = cardFlag ? WorldTreeModule.GetTransferRate(sourceCard.Rare, targetCard.Rare) / 100f : 0f;// 传承率
        if (ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.LeaderSkillTransRate) != 0)
        {
            percentage += VIPUtility.GetFunctionFixedValue(VIPFunction.LeaderSkillTransRate, ModuleBase<PlayerDataModule>.Instance.VIPLevel, true);
        }
        if (percentage > 100f) percentage = 100f;
        percetangeField.text = percentage.ToString("N2") + "%";
        arrow.enabled = skillsSelected;
        confirmBtn.isEnabled = skillsSelected;
        // The extra transfer-rate text is shown only when the world tree's TransRate is non-zero.
        NGUITools.SetActive(transferRateField.gameObject, ModuleBase<WorldTreeModule>.Instance.Info.TransRate != 0);
        transferRateField.UpdateText(ModuleBase<WorldTreeModule>.Instance.Info.TransRate);
    }


    /// <summary>
    /// Opens the single-pick card list for the target side. The current source card is excluded so
    /// one card cannot fill both sides, and the current target is passed as RemoveTarget. Setting
    /// state first is what makes OnShow route the returned pick to UpdateTarget.
    /// </summary>
    private void SelectTargetHandler(GameObject go)
    {
        state = State.SelectTarget;
        CardPanelOption option = new CardPanelOption();
        option.Type = CardListType.ChangeSkill;
        option.MaxSelectedNum = 1;
        if (sourceCardSelector.Data != null)
        {
            option.ExcludeList = new List<long>(1);
            option.ExcludeList.Add(((CardItem)sourceCardSelector.Data).UniqueID);
        }
        if (targetCardSelector.Data != null)
        {
            CardItem card = (CardItem)targetCardSelector.Data;
            option.RemoveTarget = card.UniqueID;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, data: option);
    }

    /// <summary>
    /// Mirrors the target picker for the source side, with lock and party checks also enabled on
    /// the list.
    /// </summary>
    private void SelectSourceHandler(GameObject go)
    {
        state = State.SelectSource;
        CardPanelOption option = new CardPanelOption();
        option.Type = CardListType.ChangeSkill;
        option.MaxSelectedNum = 1;
        option.CheckLock = true;
        option.CheckParty = true;
        if (targetCardSelector.Data != null)
        {
            option.ExcludeList = new List<long>(1);
            option.ExcludeList.Add(((CardItem)targetCardSelector.Data).UniqueID);
        }
        if (sourceCardSelector.Data != null)
        {
            CardItem card = (CardItem)sourceCardSelector.Data;
            option.RemoveTarget = card.UniqueID;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, data: option);
    }

    /// <summary>
    /// Opens the double-rate popup only when total diamonds cover DoublePrice. The label shows the
    /// balance before and after paying: 500 diamonds and a price of 120 show 500 and 380. Otherwise
    /// the not-enough-diamond message appears and no popup opens.
    /// </summary>
    void DoubleHandler(GameObject go)
    {
        if (AddPercentView == null) return;
        int checkDiamond = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;
        int price = ModuleBase<WorldTreeModule>.Instance.DoublePrice;
        if (checkDiamond < price)
        {
            DNMTools.ShowDiamondNotEnoughMessage();
        }
        else
        {
            DiamondChangeLabel.text = ConstDataUtil.GetUIText(803, checkDiamond, checkDiamond - price);
            DiamondChangeTip.text = ConstDataUtil.GetUIText(804, ConstDataUtil.GetIVariable(66));
            AddPercentView.gameObject.SetActive(true);
            Singleton<UIManager>.Instance.Popup(AddPercentView);
        }
    }

    /// <summary>
    /// Dismisses the transfer animation by destroying the effect and hiding the click-catching
    /// block. It then pops up ResultView with the target card and clears both selectors. The popup
    /// has to receive the target before UpdateTarget(null) empties that selector.
    /// </summary>
    void ResultBlockHandler(GameObject go)
    {
        if (mResultObj != null)
        {
            NGUITools.DestroyImmediate(mResultObj);
        }
        NGUITools.SetActive(ResultBlock.gameObject, false);
        NGUITools.SetActive(ResultView.gameObject, true);
        Singleton<UIManager>.Instance.Popup(ResultView, targetCardSelector.Data as CardItem);
        UpdateSource(null);
        UpdateTarget(null);
        UpdateInfo();
    }

    /// <summary>
    /// 执彾2倍传承
    /// </summary>
    void ConfirmDoubleHandler(GameObject go)
    {
        RefreshTransferRateReq req = new RefreshTransferRateReq();

        // The reply is not inspected: the popup closes and the displayed rate is refreshed in
        // every case.
        Singleton<GameServerService>.Instance.SendCommand(req, delegate(ServerServiceEvent evt)
        {
            Singleton<UIManager>.Instance.Close(AddPercentView);
            UpdateInfo();
        });
    }

    void CancelDoubleHandler(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(AddPercentView);
    }


    /// <summary>
    /// When the chosen target slot holds a skill at or above the threshold from variable 67, the
    /// warning box must be accepted before the transfer is sent; otherwise it is sent at once.
    /// </summary>
    private void ConfirmHandler(GameObject go)
    {
        if (CheckReplaceWarning())
        {
            ShowReplaceWarning(delegate(GameObject t)
            {
                TransferSkill();
            });
        }
        else
        {
            TransferSkill();
        }
    }

    private void TransferSkill()
    {
        if (sourceSkillList.SelectedItem == null && targetSkillList.SelectedIndex != -1)
        {
            return;
        }
        // Returns without sending when either card is missing; slot indexes go out as bytes taken
        // straight from the lists' selected indexes.
        CardItem sourceCard = sourceCardSelector.Data as CardItem;
        CardItem targetCard = targetCardSelector.Data as CardItem;
        if (sourceCard == null || targetCard == null)
        {
            return;
        }
        // The card whose UniqueID equals the player's AgentUID cannot be the source; message 1561
        // is shown instead and nothing is sent.
        if (sourceCard.UniqueID == ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AgentUID)
        {
            DNMTools.ShowMessage(1561);
            return;
        }
        TransferLeaderSkillReq req = new TransferLeaderSkillReq();
        req.SourceCard = sourceCard.UniqueID;
        req.SourceSkillIndex = (byte)sourceSkillList.SelectedIndex;
        req.TargetCard = targetCard.UniqueID;
        req.TargetSkillIndex = (byte)targetSkillList.SelectedIndex;
        ModuleBase<WorldTreeModule>.Instance.SendCommand(req, TransferSkillEndHandler);
    }

    /// <summary>
    /// Only the first button carries a callback, so choosing the second sends nothing.
    /// </summary>
    private void ShowReplaceWarning(UIEventListener.VoidDelegate callbck)
    {
        ButtonParam param = new ButtonParam();
        param.buttonText = ConstDataUtil.GetUIText(183);
        param.buttonCallback = callbck;
        ButtonParam param2 = new ButtonParam();
        param2.buttonText = ConstDataUtil.GetUIText(8);
        Singleton<UIManager>.Instance.Popup(UIName.CheckBox, new MessageBoxShower(ConstDataUtil.GetUIText(466, ConstDataUtil.GetVariableText(3, ConstDataUtil.GetIVariable(67))), param, param2));
    }

    /// <summary>
    /// Compares the target slot's n_SKILL_RANG with the threshold from variable 67; an empty slot
    /// never warns.
    /// </summary>
    private bool CheckReplaceWarning()
    {
        SkillItem skill = targetSkillList.SelectedItem as SkillItem;
        if (skill != null)
        {
            int leaderStar = ConstDataUtil.GetIVariable(67);
            return (skill.Data.n_SKILL_RANG >= leaderStar);
        }
        return false;
    }

    /// <summary>
    /// Ignores replies with no data. Result code 2800 plays an animation: IsSuccess picks between
    /// two effect prefabs, and ResultBlock is shown either way so the player can click through. Any
    /// other code is shown as a message, and the selections stay as they are.
    /// </summary>
    private void TransferSkillEndHandler(ServerServiceEvent evt)
    {
        if (evt.data == null)
        {
            return;
        }
        TransferLeaderSkillRes res = (TransferLeaderSkillRes)evt.data;
        if ((int)res.iResultValue == 2800)
        {
            if (res.IsSuccess)
            {
                GameObject FXObj = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_036_FX_03"));
                if (FXObj != null)
                {
                    mResultObj = NGUITools.AddChild(gameObject, FXObj);
                }
            }
            else
            {
                GameObject FXObj = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_036_FX_04"));
                if (FXObj != null)
                {
                    mResultObj = NGUITools.AddChild(gameObject, FXObj);
                }
            }
            NGUITools.SetActive(ResultBlock.gameObject, true);
        }
        else
        {
            DNMTools.ShowMessage((int)res.iResultValue);
        }
    }

    private void UpdateTarget(CardItem item)
    {
        // Shows the card frame or the choose button depending on whether a card is given, then
        // fills the list with the card's two leader skill slots.
        switchButtonContent(targetCardSelector.transform.parent.gameObject, ChooseTarget, item != null);
        targetCardSelector.Data = item;
        if (item != null)
        {
            targetSkillList.DataProvider = new List<SkillItem>(2) { item.LeaderSkill1, item.LeaderSkill2 };
            targetSkillList.Invalidate();
            targetSkillList.Refresh();
        }
        else
        {
            targetSkillList.DataProvider = null;
        }
    }

    private void UpdateSource(CardItem item)
    {
        // Source-side counterpart of UpdateTarget, toggling the frame and button and filling the
        // source skill list with the card's two leader skills.
        switchButtonContent(sourceCardSelector.transform.parent.gameObject, ChooseSource, item != null);
        sourceCardSelector.Data = item;
        if (item != null)
        {
            sourceSkillList.DataProvider = new List<SkillItem>(2) { item.LeaderSkill1, item.LeaderSkill2 };
        }
        else
        {
            sourceSkillList.DataProvider = null;
        }
    }

    //酤栏或挑酉栏
    private void switchButtonContent(GameObject contentObject, GameObject buttonObject, bool OpenContent)
    {
        // The content and the button are always set to opposite states, so exactly one of them is
        // visible.
        NGUITools.SetActive(contentObject, OpenContent);
        NGUITools.SetActive(buttonObject, !OpenContent);
    }
}
