/*
 * Party edit screen that shows the selected party's leader skill, cost, team number and active
 * chemistries. It lets the player swap the leader or support slot, replace or remove members
 * through the CardList page, and mark the party as the PVP one. A slot click either moves the
 * selection mark for a pending leader or support swap, or opens CardList. On return, OnShow
 * applies the chosen cards to the slot remembered in lastCardSlot. That field also tells OnHide
 * whether the panel is only stepping away to CardList or is being left, which sends all parties to
 * the server.
 */
using DivinaMProtocol;
using DivinaMProtocol.House;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyPanelController : UIViewContainer {
    private const string PVP_EFFECT_NAME = "PVPEffect";

    public LeaderSkillDisplay LeaderSkillDisplay;
    public PartyListController PartyListView;
    public UIButton LeaderBtn;
    public UIButton SupportBtn;
    public GameObject SelectedMark;
    public UIButton PVPBtn;
    public UIButton SaveBtn;
    public UIButton CancelBtn;
    public UIButton ChemistryBtn;
    public DNMText CostField;
    public DNMText TeamField;
    public ListSelector PartyIndexSelector;

    /// <summary>
    /// The two mode flags are cleared by OnShow, PartyChangedHandler, SaveHandler and
    /// CancelHandler, and UpdateButtons shows the selection mark while either is set.
    /// </summary>
    private bool isChangeLeader;
    private bool isChangeSupport;
    private PartyItem currentParty;
    /// <summary>
    /// Set when a slot opens CardList and kept across the hide/show round trip, so OnHide skips
    /// saving and OnShow knows which slot to change.
    /// </summary>
    private CardSlot lastCardSlot;
    /// <summary>
    /// The slot picked in a swap mode; SaveHandler exchanges it with index 0 for the leader or
    /// index 3 for support.
    /// </summary>
    private CardSlot selectedMember;
    private List<int> listActiveChemistries = new List<int>();
    private GameObject pvpEffectObj;

    public override string Title {
        get {
            return ConstDataUtil.GetUIText(621);
        }
    }

    protected override void Start() {
        UIEventListener.Get(LeaderBtn.gameObject).onClick += ChangeLeaderHandler;
        UIEventListener.Get(SupportBtn.gameObject).onClick += ChangeSupportHandler;
        UIEventListener.Get(SaveBtn.gameObject).onClick += SaveHandler;
        UIEventListener.Get(CancelBtn.gameObject).onClick += CancelHandler;
        UIEventListener.Get(PVPBtn.gameObject).onClick += PVPClickHandler;
        UIEventListener.Get(ChemistryBtn.gameObject).onClick += ChemistryClickHandler;

        this.LeaderSkillDisplay.IndexChangedEvent += SkillChangedHandler;
        this.PartyListView.PartySelector.ItemClickEvent += CardMemberClickHandler;
        this.PartyListView.PartyChangedEvent += PartyChangedHandler;

        // The effect is cloned under the PVP button only if the asset loads, and UpdateButtons
        // shows it while the button is disabled.
        GameObject effectObjToLoad = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(PVP_EFFECT_NAME), true, false);
        if (effectObjToLoad != null) {
            pvpEffectObj = DNMTools.ClonePrefabToParent(effectObjToLoad, PVPBtn.gameObject);
        }

        base.Start();
    }

    private void SkillChangedHandler(int index) {
        // Index 1 of the skill display selects the leader's second skill.
        currentParty.UseSecondLeaderSkill = (index == 1);
    }

    private void CardMemberClickHandler(object data) {
        if (this.PartyListView.IsMovingPage == true) {
            // 무시
            return;
        }

        lastCardSlot = data as CardSlot;
        // In either swap mode a click only moves the mark, and nothing changes until Save.
        if (isChangeLeader == true) {
            SelectMember(lastCardSlot);
            lastCardSlot = null;
        }
        else if (isChangeSupport == true) {
            SelectMember(lastCardSlot);
            lastCardSlot = null;
        }
        else {
            CardPanelOption option = new CardPanelOption();
            option.Type = CardListType.Select;
            if (lastCardSlot != null) {
                // The clicked slot's card is left out of the cost check, and removal is offered
                // for every slot except index 0, the leader.
                option.ExcludeCostTarget = lastCardSlot.UniqueID;
                // 리더는 해제할 수 없다
                if (currentParty.MemberList.IndexOf(lastCardSlot) != 0) {
                    option.RemoveTarget = option.ExcludeCostTarget;
                }
            }
            option.IsExcludeMainParty = true;
            option.CheckCost = true;
            option.moveToTargetPosition = Singleton<UIManager>.Instance.GetPreviousScrollBarPosition(UIName.CardList);
            Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, option);
        }
    }

    protected override void OnShow(object info) {
        // Only the first show has no info and no pending slot; it loads the list, backs up the
        // parties and jumps to the selected party.
        if (info == null && lastCardSlot == null) {
            // 먼저 보기는 이때만 넣어준다. 삭제 및 교체시에도 들어오지만 이때는 아직 서버 데이터가 갱신되지 않았으므로.
            this.PartyListView.DataProvider = ModuleBase<PartyModule>.Instance.PartyList;
            ModuleBase<PartyModule>.Instance.BackupParty();
            this.PartyListView.MoveToParty(ModuleBase<PartyModule>.Instance.SelectedPartyIndex);
        }
        else {
            CardItem[] cardItems = info as CardItem[];
            if (cardItems != null) {
                // A single card replaces the remembered slot at its index, and an array of any
                // other length, including empty, clears that slot.
                if (cardItems.Length == 1) {
                    int groupNumber = currentParty.MemberList.IndexOf(lastCardSlot);
                    currentParty.ChangeMember(groupNumber, cardItems[0], false);
                }
                else {
                    currentParty.CleanMember(lastCardSlot, false);
                }
            }
            PartyChangedHandler(ModuleBase<PartyModule>.Instance.SelectedParty);
        }
        // Cleared so that the next hide counts as leaving the screen and triggers the save in
        // OnHide.
        lastCardSlot = null;
        isChangeLeader = false;
        isChangeSupport = false;
    }

    protected override void OnShowLater() {
    }

    protected override void OnReset() {
        lastCardSlot = null;
        currentParty = null;
    }

    protected override void OnHideLater() {
    }

    protected override void OnHide() {
        if (lastCardSlot == null) {
            // 덱 저장을 위한 서버 커맨드.
            // lastCardSlot이 없으므로 카드 리스트 보여주다가 뒤로가기 한 경우가 아니므로
            ModuleBase<PartyModule>.Instance.SendUpdateAllPartyCommand();
        }
    }

    private void ChangeSupportHandler(GameObject go) {
        isChangeSupport = !isChangeSupport;
        // Index 3 is the support slot; toggling the mode off still calls SelectMember, but
        // UpdateButtons then hides the mark.
        this.SelectMember(currentParty.MemberList[3]);
        UpdateButtons();
    }

    private void ChangeLeaderHandler(GameObject go) {
        isChangeLeader = !isChangeLeader;
        this.SelectMember(currentParty.MemberList[0]);
        UpdateButtons();
    }

    private void SaveHandler(GameObject go) {
        if (isChangeLeader == true) {
            isChangeLeader = false;
            if (selectedMember.IsEmpty == false) {
                // An empty selection is ignored, so the leader slot is never emptied; selecting
                // slot 2 and saving calls Exchange(2, 0).
                currentParty.Exchange(currentParty.MemberList.IndexOf(selectedMember), 0);
            }
        }
        else if (isChangeSupport == true) {
            isChangeSupport = false;
            int selectIndex = currentParty.MemberList.IndexOf(selectedMember);
            // Slot 0 is skipped so the leader is never moved into the support slot.
            if (selectIndex != 0) {
                currentParty.Exchange(selectIndex, 3);
            }
        }
        UpdateInfo();
        UpdateButtons();
    }

    private void CancelHandler(GameObject go) {
        isChangeLeader = false;
        isChangeSupport = false;
        UpdateButtons();
    }

    private void SelectMember(CardSlot card) {
        // In support mode the leader's card cannot be picked: message 742 is shown and the
        // previous selection is kept.
        if (isChangeSupport == true && currentParty.Leader == card.CurrentItem) {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(742));
            return;
        }
        this.selectedMember = card;
        // The member's position is converted into this panel's local space, and only x is copied,
        // so the mark stays on its own row.
        Vector3 position = cachedTransform.InverseTransformPoint(this.PartyListView.FindMemberPosition(card));
        var markPos = this.SelectedMark.transform.localPosition;
        markPos.x = position.x;
        this.SelectedMark.transform.localPosition = markPos;
    }

    private void PVPClickHandler(GameObject go) {
        ChangePVPPartyReq req = new ChangePVPPartyReq();
        req.GroupIndex = ModuleBase<PartyModule>.Instance.SelectedPartyIndex;
        // Marks the selected party as the PVP party; the reply only refreshes the buttons.
        ModuleBase<PartyModule>.Instance.SendCommand(req, ChangePVPIndexHandler);
    }

    private void ChangePVPIndexHandler(ServerServiceEvent evt) {
        UpdateButtons();
    }

    private void ChemistryClickHandler(GameObject go) {
        Singleton<UIManager>.Instance.Popup(UIName.Chemistry, listActiveChemistries, false, false, false);
    }

    private void UpdateButtons() {
        bool showSelectMark = isChangeLeader == true || isChangeSupport == true;
        NGUITools.SetActive(SelectedMark, showSelectMark, false);
        // The PVP button is disabled while the selected party is already the PVP party.
        PVPBtn.isEnabled = !(ModuleBase<PartyModule>.Instance.SelectedPartyIndex == ModuleBase<PartyModule>.Instance.SelectedPVPIndex);
        if (pvpEffectObj != null) {
            pvpEffectObj.SetActive(!PVPBtn.isEnabled);
        }
        NGUITools.SetActive(ChemistryBtn.gameObject, listActiveChemistries.Count > 0 ? true : false);
    }

    private void PartyChangedHandler(PartyItem item) {
        currentParty = item;
        UpdateInfo();
        isChangeLeader = false;
        isChangeSupport = false;
        UpdateButtons();
    }

    private void UpdateInfo() {
        if (currentParty != null) {
            this.LeaderSkillDisplay.CurrentItem = currentParty.Leader;
            this.LeaderSkillDisplay.Invalidate(true);

            CostField.UpdateText(currentParty.Cost, ModuleBase<PlayerDataModule>.Instance.MaxCost);
            TeamField.UpdateText(currentParty.GroupIndex + 1, ModuleBase<PartyModule>.Instance.PartyList.Count);
            // The selected index is recomputed from the party's position in the list and cast to
            // byte.
            ModuleBase<PartyModule>.Instance.SelectedPartyIndex = (byte)PartyListView.DataProvider.IndexOf(currentParty);

            // 연금술 구하기
            List<int> listCards = new List<int>();
            // Slots whose UID finds no card add nothing, so empty slots do not affect the
            // chemistry lookup.
            foreach (CardSlot cardSlot in currentParty.MemberList) {
                CardItem cardItem = ModuleBase<CardModule>.Instance.FindCardByUID(cardSlot.UniqueID);
                if (cardItem != null) {
                    listCards.Add(cardItem.CardID);
                }
            }

            listActiveChemistries = ModuleBase<PartyModule>.Instance.GetActiveChemistiresByCards(listCards);

            // Over the cost limit the label pulses red with a ping-pong tween; otherwise any tween
            // on it is disabled and the color is reset to white.
            if (currentParty.Cost > ModuleBase<PlayerDataModule>.Instance.MaxCost) {
                // 파티 코스트 초과
                var tween = TweenColor.Begin(CostField.CachedGameObject, 0.5f, Color.red);
                tween.style = UITweener.Style.PingPong;
                tween.enabled = true;
            }
            else {
                var tweener = CostField.GetComponent<TweenColor>();
                if (tweener != null) {
                    tweener.enabled = false;
                }
                CostField.TextColor = Color.white;
            }
        }
        else {
            this.LeaderSkillDisplay.CurrentItem = null;
        }
    }
}
