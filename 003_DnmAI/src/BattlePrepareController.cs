/*
 * Prepares a battle screen. OnShow takes either a BattlePrepareInfo for a new battle or a
 * SKILL_DATA array for the pocket. It shows the stage name and element icons, rebuilds the pocket
 * list and loads cloned parties with the chosen friend attached. The leader-skill selectors and
 * party list write the chosen skill slots and party back into the shared info object, and the
 * start button hands that object to the battle module. A call with only a pocket array reuses the
 * info stored by an earlier show, and OnReset clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;

public class BattlePrepareController: UIViewContainer
{
    /// <summary>
    /// Number of pocket slots this screen fills, and the most the pocket picker may select.
    /// </summary>
    private static readonly int MAX_POCKET_NUM = 1;

    public UILabel StageName;
    public PartyListController partyListView;
    public UIButton startBtn;
    public LeaderSkillSelector partyLeaderSkill;
    public LeaderSkillSelector friendLeaderSkill;
    public StageElementController stageElementController;
    public UIListBase pocketListView;
    public ListSelector partyIndexSelector;
    private BattlePrepareInfo info;
    private PocketItem tempPocket;

    public override string Title { get { return ConstDataUtil.GetUIText(721); } }

    protected override void Awake()
    {
        // Handlers are attached once here; pocket updates from the item module refresh the list
        // whenever they arrive.
        partyLeaderSkill.IndexChangedEvent += PartyLeaderSkillChangedHandler;
        friendLeaderSkill.IndexChangedEvent += FriendSkillChangedHandler;
        pocketListView.ItemClickEvent += PocketItemClickHandler;
        partyListView.PartySelector.ItemClickEvent += PartyItemClickHandler;

        ItemModule iMod = ModuleBase<ItemModule>.Instance;
        iMod.OnPocketUpdated += UpdatePocketList;

        UIEventListener.Get(startBtn.gameObject).onClick += StartBtnClickHandler;

        base.Awake();
    }

    private void UpdatePocketList()
    {
        // Rebinds the list to the live pocket's skill list and forces a full invalidate and
        // refresh so changed slots redraw.
        pocketListView.DataProvider = ModuleBase<ItemModule>.Instance.CurrentPocket.SkillList;
        pocketListView.Invalidate(true);
        pocketListView.Refresh(true);
    }

    protected override void OnShow(object data)
    {
        // Removed before the handler is added again near the end, so repeated shows keep a single
        // subscription.
        partyListView.PartyChangedEvent -= PartyChangedHandler;

        // data is only adopted when it is a BattlePrepareInfo; any other payload keeps the info
        // from an earlier show.
        BattlePrepareInfo tempInfo = data as BattlePrepareInfo;
        if (tempInfo != null)
        {
            this.info = tempInfo;
        }

        //若傳入的資料不正確，則關閉頁面
        if (info == null || info.stage == null)
        {
            Debug.LogWarning("顯示戰前準備失敗，不正確的傳入值");
            Singleton<UIManager>.Instance.OpenPrevPage(null);
            return;
        }

        // A SKILL_DATA array rewrites the pocket: slot i takes pocketData[i] for i below
        // MAX_POCKET_NUM and is cleared when the array is shorter, so with one slot an empty array
        // clears slot 0 and a two-item array keeps only the first. Edits go to a clone and reach
        // the item module through CommandSavePocket.
        SKILL_DATA[] pocketData = data as SKILL_DATA[];
        if (pocketData != null)
        {
            tempPocket = ModuleBase<ItemModule>.Instance.CurrentPocket.Clone();
            int tempLen = pocketData.Length;
            for (int i = 0; i < MAX_POCKET_NUM; ++i)
            {
                if (i < tempLen)
                {
                    tempPocket.PutAt(pocketData[i].n_ID, i);
                }
                else
                {
                    tempPocket.CleanAt(i);
                }
            }

            ModuleBase<ItemModule>.Instance.CommandSavePocket(tempPocket);
        }

        StageName.text = ConstDataUtil.GetStageName(info.stage.Data.n_ID);
        stageElementController.ElementValue = info.stage.Data.n_ELEMENT_TYPE;

        UpdatePocketList();

        // Parties are cloned so attaching the friend leaves the module's list as it is; the second
        // argument is false only for Living battles.
        List<PartyItem> partyList = ModuleBase<PartyModule>.Instance.ClonePartyList();
        foreach (PartyItem party in partyList)
        {
            party.UpdateFriend(info.friend, info.type != BattleType.Living);
        }
        partyListView.DataProvider = partyList;
        partyListView.MoveToParty(ModuleBase<PartyModule>.Instance.SelectedPartyIndex);
        // Subscribed after MoveToParty so that move does not fire it; the direct call that follows
        // syncs the selectors and info.party with the selected party.
        partyListView.PartyChangedEvent += PartyChangedHandler;

        //显示当前编队
        PartyChangedHandler(partyList[ModuleBase<PartyModule>.Instance.SelectedPartyIndex]);
    }

    protected override void OnShowLater()
    {
        // Scrolls to the selected party again in the later show step.
        partyListView.MoveToParty(ModuleBase<PartyModule>.Instance.SelectedPartyIndex);
    }

    protected override void OnReset()
    {
        info = null;
    }

    protected override void OnHideLater()
    {

    }

    protected override void OnHide()
    {

    }

    private void PartyLeaderSkillChangedHandler(int index)
    {
        // Index 1 picks the second leader skill and any other index the first; the flag is also
        // kept on the party so PartyChangedHandler restores it when that party is shown again.
        info.usePartySecondSkill = (index == 1);
        info.party.UseSecondLeaderSkill = (index == 1);
    }

    private void FriendSkillChangedHandler(int index)
    {
        // Stored only on info, so the friend's choice carries over when switching parties.
        info.useFriendSecondSkill = (index == 1);
    }

    private void PocketItemClickHandler(object data)
    {
        // The picker gets the current pocket's skills as its preselection and the same one-item
        // limit.
        PocketItemListOption option = new PocketItemListOption();
        option.maxSelectedNum = MAX_POCKET_NUM;
        option.selectedList = ModuleBase<ItemModule>.Instance.CurrentPocket.SkillList;

        Singleton<UIManager>.Instance.OpenNextPage(UIName.PocketItemList, option);
    }

    private void PartyItemClickHandler(object data)
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.Party, null);
    }

    private void StartBtnClickHandler(GameObject go)
    {
        //若背包溢出，則阻止玩家進行戰役，跳出溢出提示並引導其處理之
        if(DNMTools.CheckCapacityFull( true ))
        {
            return;
        }
        
        // A selected party whose cost exceeds the player's maximum blocks the start with a
        // message.
        if (ModuleBase<PartyModule>.Instance.SelectedParty.Cost > ModuleBase<PlayerDataModule>.Instance.MaxCost)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(851), ConstDataUtil.GetUIText(183), null, false);
            return;
        }
        // info now holds the chosen party and leader-skill flags and is handed to the battle
        // module before the start request is sent.
        ModuleBase<BattleModule>.Instance.CurrentBattleInfo = info;
        ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
    }

    private void PartyChangedHandler(PartyItem party)
    {
        partyLeaderSkill.CurrentItem = party.Leader;
        partyLeaderSkill.SelectedIndex = party.UseSecondLeaderSkill ? 1 : 0;

        friendLeaderSkill.CurrentItem = party.Friend;
        friendLeaderSkill.SelectedIndex = info.useFriendSecondSkill ? 1 : 0;

        // Records this party's position in the displayed list as the selected index, narrowed to a
        // byte.
        ModuleBase<PartyModule>.Instance.SelectedPartyIndex = (byte)partyListView.DataProvider.IndexOf(party);
        info.party = party;
    }

    private void ShowMemberInfo(object data)
    {
        // data must be a CardSlot or the cast throws; empty slots open nothing.
        CardSlot slot = (CardSlot)data;
        if (slot.CurrentItem != null)
        {
            Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, slot.CurrentItem);
        }
    }
}
