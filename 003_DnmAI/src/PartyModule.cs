/*
 * Keeps the player's card parties in memory and in step with server replies. PartyItem holds one
 * group: member CardSlots sized by MAX_MEMBER_NUM, a separate friend slot, and a list of per-group
 * flags that it indexes by its group index. PartyModule builds five PartyItems from server
 * PartyInfo lists, answers lookups by card UID or group, and works out chemistries from ASSEMBLE
 * rows. Edits follow an order: BackupParty clones the parties into tempPartyList, edits change
 * partyList directly, SendUpdateAllPartyCommand sends only the groups that differ from the backup,
 * and UpdatePartyHandler writes failed groups back from the backup and then drops it.
 */
using System.Collections.Generic;
using System;
using DivinaMProtocol.Common;
using DivinaMProtocol.House;
using Galnevia.Common;
using UnityEngine;

/// <summary>
/// The friend slot sits outside memberList, so member-only operations such as Cost, ListMemberUID
/// and Contains do not see the friend.
/// </summary>
public class PartyItem
{
    private byte groupIndex;
    /// <summary>
    /// Once constructed this list holds MAX_MEMBER_NUM slots, four with the current constant.
    /// Emptying a member cleans its slot instead of removing it, so positions stay fixed: index 0
    /// is the leader and index 3 is the supporter.
    /// </summary>
    private List<CardSlot> memberList;
    /// <summary>
    /// The list is shared, not copied. Every PartyItem built by CreatePartyList, and every clone,
    /// holds the same list and reads or writes only the entry at its own groupIndex.
    /// </summary>
    private List<bool> skillStatus;
    private CardSlot friendSlot;

    public PartyItem(byte groupIndex, List<bool> skillStatus)
    {

        this.groupIndex = groupIndex;

        int maxMemberNum = System.Convert.ToInt32(PartyModule.MAX_MEMBER_NUM);
        memberList = new List<CardSlot>(maxMemberNum);
        for (int i = 0; i < maxMemberNum; ++i)
        {
            memberList.Add(new CardSlot());
        }

        friendSlot = new CardSlot();
        friendSlot.IsFriend = true;

        this.skillStatus = skillStatus;
    }

    public event Action<CardSlot> OnLeaderChanged;

    /// <summary>
    /// Raised by ChangeMember and CleanMember with the affected slot unless isInternal is true.
    /// Exchange and UpdateFriend do not raise it.
    /// </summary>
    public event Action<CardSlot> OnMemberChanged;

    public CardItem Friend
    {
        get { return friendSlot.CurrentItem; }
    }

    public CardItem Leader
    {
        get { return memberList[0].CurrentItem; }
    }

    public CardItem Supporter
    {
        get { return memberList[3].CurrentItem; }
    }

    public byte GroupIndex
    {
        get { return this.groupIndex; }
    }

    public List<CardSlot> MemberList
    {
        get { return memberList; }
    }

    /// <summary>
    /// Builds a new list on each call, with the members first and the friend last at index 4
    /// (PartyModule.FRIEND_INDEX). Adding to this list leaves memberList unchanged, but the slot
    /// objects in it are the same ones.
    /// </summary>
    public List<CardSlot> MemberListWithFriend
    {
        get {
            List<CardSlot> list = new List<CardSlot>(memberList);
            list.Add(friendSlot);
            return list;
        }
    }

    public int Cost
    {
        get
        {
            int cost = 0;
            foreach (CardSlot slot in memberList) {
                cost += slot.Cost;
            }
            return cost;
        }
    }

    /// <summary>
    /// Needs the shared list to hold at least groupIndex+1 entries. CreatePartyList fills it with
    /// MAX_PARTY_NUM entries, one per group.
    /// </summary>
    public bool UseSecondLeaderSkill {
        get { return skillStatus[this.groupIndex]; }
        set { skillStatus[this.groupIndex] = value; }
    }

    public bool Contains(long cardUID)
    {
        return FindMemberByUID (cardUID) != null;
    }

    /// <summary>
    /// Returns the first slot whose UniqueID matches, or null. An empty slot matches too if its
    /// UniqueID equals the value asked for.
    /// </summary>
    public CardSlot FindMemberByUID(long uniqueID)
    {
        if (memberList == null)
        {
            return null;
        }

        foreach (CardSlot slot in memberList)
        {
            if (slot.UniqueID == uniqueID)
            {
                return slot;
            }
        }

        return null;
    }

    /// <summary>
    /// Fills positions from 0 upward, one per ID. A list longer than the slot count is rejected
    /// with a warning and nothing changes. A shorter list leaves the trailing slots untouched, so
    /// two IDs on a four-slot party change positions 0 and 1 only. Each ID goes through the UID
    /// overload of ChangeMember, so an ID for which the card module returns null empties that
    /// position.
    /// </summary>
    public void UpdateMembers(List<long> cardInfoIDs, bool isInternal = false)
    {
        if (cardInfoIDs.Count > memberList.Count)
        {
            Debug.LogWarning(string.Format("隊伍數量不符, 預期數量={0}, 傳入數量={1}", memberList.Count, cardInfoIDs.Count));
            return;
        }

        int memCount = cardInfoIDs.Count;
        for (int i = 0; i < memCount; ++i)
        {
            ChangeMember(i, cardInfoIDs[i], isInternal);
        }
    }

    /// <summary>
    /// Puts the card into the friend slot and sets its enabled flag. No member event is raised.
    /// </summary>
    public void UpdateFriend(CardItem cardItem, bool isEnable)
    {
        friendSlot.Put(cardItem);
        friendSlot.IsEnable = isEnable;
    }

    /// <summary>
    /// An out-of-range position is ignored and no event fires. A card already in another slot is
    /// cleaned out of that slot first, which keeps one UID from sitting in two slots: moving card X
    /// from position 2 to position 0 leaves position 2 empty. A null card empties the position.
    /// </summary>
    public void ChangeMember(int position, CardItem cardItem, bool isInternal = false)
    {
        if (position < 0 || position >= memberList.Count)
        {
            return;
        }

        var slot = memberList[position];

        if (cardItem != null)
        {
			var memberWithUID = FindMemberByUID (cardItem.UniqueID);
			if (memberWithUID != null && memberWithUID != slot) {
				memberWithUID.Clean ();
			}

            slot.Put(cardItem);
        }
        else
        {
            slot.Clean();
        }

        // The event receives the slot after it has been filled or cleaned.
        if (!isInternal && OnMemberChanged != null)
        {
            OnMemberChanged(memberList[position]);
        }
    }

    /// <summary>
    /// Resolves the UID through the CardModule instance, then hands off to the CardItem overload,
    /// which also handles a null result.
    /// </summary>
    public void ChangeMember(int position, long cardUID, bool isInternal = false)
    {
        CardItem card = ModuleBase<CardModule>.Instance.FindCardByUID(cardUID);

        ChangeMember(position, card, isInternal);
    }

    /// <summary>
    /// IndexOf gives -1 for a slot that is not in this party, and the position overload turns that
    /// into a false return.
    /// </summary>
    public bool CleanMember(CardSlot slot, bool isInternal = false)
    {
        return CleanMember(memberList.IndexOf(slot), isInternal);
    }

    /// <summary>
    /// Returns false only for an out-of-range position. Otherwise it cleans the slot and returns
    /// true, even when the slot was already empty.
    /// </summary>
    public bool CleanMember(int position, bool isInternal = false)
    {
        if (position < 0 || position >= memberList.Count)
        {
            return false;
        }

        var slot = memberList[position];
        slot.Clean();

        if (!isInternal && OnMemberChanged != null)
        {
            OnMemberChanged(memberList[position]);
        }

        return true;
    }

    /// <summary>
    /// Gives one UID per member slot in position order, empty slots included. The list therefore
    /// has MAX_MEMBER_NUM entries and can be passed back to UpdateMembers to restore the same
    /// layout.
    /// </summary>
    public List<long> ListMemberUID()
    {
        List<long> result = new List<long>();
        foreach (CardSlot slot in memberList)
        {
            result.Add(slot.UniqueID);
        }

        return result;
    }

    /// <summary>
    /// With includeEmpty the result keeps position order and holds nulls at the empty positions.
    /// Without it, the result holds only the cards that are present.
    /// </summary>
    public List<CardItem> ListCardItem(bool includeEmpty = false)
    {
        List<CardItem> result = new List<CardItem>();
        foreach (CardSlot slot in memberList)
        {
            if (includeEmpty || slot.CurrentItem != null)
            {
                result.Add(slot.CurrentItem);
            }
        }

        return result;
    }

    /// <summary>
    /// The clone gets fresh slots but the same skillStatus list, so a UseSecondLeaderSkill change
    /// on a clone also shows in the original. Members are copied by UID with isInternal set, so no
    /// events fire. The friend slot is not copied.
    /// </summary>
    public PartyItem Clone()
    {
        PartyItem clone = new PartyItem(this.groupIndex, this.skillStatus);
        clone.UpdateMembers(this.ListMemberUID(), true);

        return clone;
    }

    /// <summary>
    /// Swaps the cards at two positions by putting each card into the other slot. Out-of-range
    /// indices are ignored, and OnMemberChanged is not raised.
    /// </summary>
    public void Exchange(int idx1, int idx2)
    {
        if (idx1 < 0 || idx2 < 0 || idx1 >= memberList.Count || idx2 >= memberList.Count)
            return;

        var slot1 = memberList [idx1];
        var slot2 = memberList [idx2];

        var card = slot1.CurrentItem;
        slot1.Put (slot2.CurrentItem);
        slot2.Put (card);
    }
}

public class PartyModule : ModuleBase<PartyModule>
{
    public const int MAX_CHEMISTRY_COMRADE = 4;

    public const byte MAX_MEMBER_NUM = 4;
    public const byte MAX_PARTY_NUM = 5;
    public const int LEADER_INDEX = 0;
    public const int SUPPORTER_INDEX = 3;
    public const int FRIEND_INDEX = 4;

    /// <summary>
    /// Null until a list arrives from PartyListHandler or UpdatePartyFromIntegratePlayerExtendInfo;
    /// the lookup methods return null or empty results in that state.
    /// </summary>
    private List<PartyItem> partyList;
    /// <summary>
    /// Set by BackupParty and cleared by UpdatePartyHandler whatever the reply's result. It is used
    /// both to skip unchanged groups when sending and to restore failed groups.
    /// </summary>
    private List<PartyItem> tempPartyList;
    /// <summary>
    /// Set only from server data: the party list reply, the integrate-info update and the
    /// change-PVP reply. It has no public setter.
    /// </summary>
    private byte selectedPVPIndex;
    /// <summary>
    /// Assigned in Startup. SelectedPartyIndex reads 0 while this is null.
    /// </summary>
    private PlayerLocalData localData;
    
    #region event handling
    
    public event Action<PartyItem> SelectedPartyUpdateEvent;
    
    public event Action<PartyItem> PVPPartyChangedEvent;
    
    #endregion

    public List<PartyItem> PartyList
    {
        get { return partyList; }
    }

    public byte SelectedPartyIndex
    {
        get
        {
            return localData != null ? localData.SelectedParty : (byte)0;
        }

        set
        {
            // Out-of-range values are ignored. The event is raised before the new index is stored,
            // with the newly selected party.
            if (value < 0 || value >= partyList.Count)
            {
                return;
            }

            if (SelectedPartyUpdateEvent != null)
            {
                SelectedPartyUpdateEvent(partyList[value]);
            }

            localData.SelectedParty = value;
        }
    }

    public byte SelectedPVPIndex
    {
        get { return selectedPVPIndex; }
    }

    /// <summary>
    /// Null when no list is loaded or when the stored index is past the end of the list.
    /// </summary>
    public PartyItem SelectedParty
    {
        get
        {
            if (partyList == null)
            {
                return null;
            }

            if (SelectedPartyIndex < 0 || SelectedPartyIndex >= partyList.Count)
            {
                return null;
            }

            return partyList[SelectedPartyIndex];
        }
    }

    public PartyItem SelectedPVPParty
    {
        get
        {
            if (partyList == null)
            {
                return null;
            }

            if(selectedPVPIndex < 0 || selectedPVPIndex >= partyList.Count)
            {
                return null;
            }
            
            return partyList[selectedPVPIndex];
        }
    }

    /// <summary>
    /// Clears the subscribers of both module events before the base disposal runs.
    /// </summary>
    public override void Dispose()
    {
        SelectedPartyUpdateEvent = null;
        PVPPartyChangedEvent = null;

        base.Dispose();
    }

    /// <summary>
    /// Must run before any party list is built, because CreatePartyList dereferences localData
    /// without a null check.
    /// </summary>
    public override void Startup()
    {
        localData = PlayerDataModule.Instance.LocalData;
    }


    public override void Initialize()
    {
        RegisterCommandHandler<PartyListReq>(PartyListHandler);

        RegisterCommandHandler<ChangePVPPartyReq>(ChangePVPPartyHandler);

        RegisterCommandHandler<UpdatePartyReq>(UpdatePartyHandler);
    }


    /// <summary>
    /// On success it replaces the whole list with new PartyItems, so callers still holding earlier
    /// PartyItem references keep the old objects. It also takes the PVP index from the reply. On
    /// failure nothing local changes.
    /// </summary>
    private void PartyListHandler(object data)
    {
        PartyListRes response = (PartyListRes)data;
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_House)
        {
            partyList = CreatePartyList(response.PartyList);
            selectedPVPIndex = response.PVPPartyIndex;
        }
        else
        {
            this.PopupError(response.iResultValue);
        }
    }

    /// <summary>
    /// Rebuilds the list the same way as the party list reply, from a different data source and
    /// without a result check.
    /// </summary>
    public void UpdatePartyFromIntegratePlayerExtendInfo(List<PartyInfo> list, byte pvpIndex)
    {
        partyList = CreatePartyList(list);
        selectedPVPIndex = pvpIndex;
    }

    /// <summary>
    /// A successful reply can still list failed groups. For each one, the backed-up copy is found
    /// by group index and removed from tempPartyList, so each backup entry is used at most once.
    /// Its member UIDs are then written back into the live party. These writes are not internal, so
    /// OnMemberChanged fires for each restored position.
    /// </summary>
    private void UpdatePartyHandler(object data)
    {
        UpdatePartyRes response = (UpdatePartyRes)data;
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_House)
        {
            List<byte> failGroups = response.FailGroups;
            if (failGroups != null && tempPartyList != null)
            {
                int failNumber = failGroups.Count;
                for (int i = 0; i < failNumber; ++i )
                {
                    PartyItem oldOne = null; 
                    int count = tempPartyList.Count;
                    for (int j = 0; j < count; j++)
                    {
                        if (tempPartyList[j].GroupIndex == failGroups[i])
                        {
                            oldOne = tempPartyList[j];
                            tempPartyList.RemoveAt(j);
                            break;
                        }
                    }
                    
                    if (oldOne != null)
                    { 
                        PartyItem newOne = this.FindPartyByGroup(oldOne.GroupIndex);

                        newOne.UpdateMembers(oldOne.ListMemberUID());
                    }
                }
            }
        }
        else
        {
            this.PopupError(response.iResultValue);
        }

        this.tempPartyList = null;
    }

    /// <summary>
    /// 建立一個新PartyItem並依partyInfo設定ItemCard
    /// partyInfo可以為null
    /// </summary>
    private List<PartyItem> CreatePartyList(List<PartyInfo> infos)
    {
        // The skill flags live in local data, so they are kept when the party list is rebuilt. If
        // the list is missing, it is created with one false entry per group, five in all.
        var skillStatus = localData.PartySkillStatus;
        if (skillStatus == null)
        {
            skillStatus = localData.PartySkillStatus = new List<bool>(PartyModule.MAX_PARTY_NUM);

            for (byte i = 0; i < PartyModule.MAX_PARTY_NUM; ++i)
            {
                skillStatus.Add(false);
            }
        }

        List<PartyItem> list = new List<PartyItem>();
        for (byte i = 0; i < MAX_PARTY_NUM; ++i)
        {
            // Each group from 0 to 4 gets a PartyItem even when the server sends no info for it,
            // so the list index equals GroupIndex.
            list.Add(new PartyItem(i, skillStatus));
        }

        if (infos != null)
        {
            foreach (PartyInfo info in infos)
            {
                // PartyGroup is used directly as the list index. Members are set internally, so no
                // events fire while the list is built.
                PartyItem party = list[Convert.ToInt32(info.PartyGroup)];
                party.UpdateMembers(info.Members, true);
            }
        }

        return list;
    }

    /// <summary>
    /// Searches the groups in list order and returns the first group holding the card as a member;
    /// friend slots are not checked.
    /// </summary>
    public PartyItem FindFirstPartyByCardUID(long cardUID)
    {
        if (partyList == null)
        {
            return null;
        }

        foreach (PartyItem party in partyList)
        {
            if (party.Contains(cardUID))
            {
                return party;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects every group holding the card. The result is an empty list, not null, when no
    /// parties are loaded.
    /// </summary>
    public List<PartyItem> ListCardPartys(long cardUID)
    {
        List<PartyItem> partys = new List<PartyItem>();

        if(partyList != null)
        {
            foreach (PartyItem party in partyList)
            {
                if (party.Contains(cardUID))
                {
                    partys.Add(party);
                }
            }
        }

        return partys;
    }

    public bool CheckInParty(long cardUID)
    {
		return FindFirstPartyByCardUID (cardUID) != null;
    }


    /// <summary>
    /// A linear search by GroupIndex. Lists built by CreatePartyList have index equal to
    /// GroupIndex, so for those lists this gives the same result as indexing.
    /// </summary>
    public PartyItem FindPartyByGroup(int groupID)
    {
        if (partyList == null)
        {
            return null;
        }

        foreach (PartyItem item in partyList)
        {
            if (item.GroupIndex == groupID)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// On success it stores the new PVP group and then raises PVPPartyChangedEvent with
    /// SelectedPVPParty. That value is null if no list is loaded or the index is past the end of
    /// the list.
    /// </summary>
    private void ChangePVPPartyHandler(object data)
    {
        ChangePVPPartyRes response = (ChangePVPPartyRes)data;
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_House)
        {
            selectedPVPIndex = response.GroupIndex;

            if (PVPPartyChangedEvent != null)
            {
                PVPPartyChangedEvent(SelectedPVPParty);
            }
        }
        else
        {
            this.PopupError(response.iResultValue);
        }
    }

    /// <summary>
    /// 複製一份隊伍，到EditForm用
    /// </summary>
    public List<PartyItem> ClonePartyList()
    {
        List<PartyItem> list = new List<PartyItem>();
        foreach (PartyItem item in partyList)
        {
            list.Add(item.Clone());
        }

        return list;
    }

    /// <summary>
    /// Without a backup, every group is sent. With one, group i is compared with backup entry i,
    /// and the group is sent only if some member position differs. No request goes out when nothing
    /// has changed. The backup is kept so that UpdatePartyHandler can restore failed groups.
    /// </summary>
    public void SendUpdateAllPartyCommand()
    {
        List<PartyInfo> list = new List<PartyInfo>();

        int count = partyList.Count;
        for (int i = 0; i < count; ++i)
        {
            PartyItem party = partyList[i];

            if (tempPartyList != null)
            {
                var localParty = tempPartyList[i];
                if (!CheckPartyHasChanged(party, localParty))
                    continue;
            }

            PartyInfo info = new PartyInfo();
            info.PartyGroup = party.GroupIndex;
            info.Members = party.ListMemberUID();

            list.Add(info);
        }

        if (list.Count > 0)
        {
            UpdatePartyReq request = new UpdatePartyReq();
            request.PartyList = list;
            this.SendCommand(request);
        }
    }

    /// <summary>
    /// The comparison is by position: [A,B,C,D] against [B,A,C,D] counts as a change even though
    /// the same cards are present. Friend slots are not compared.
    /// </summary>
    private bool CheckPartyHasChanged(PartyItem party1, PartyItem party2)
    {
        for (int j = 0; j < MAX_MEMBER_NUM; ++j)
        {
            if (party1.MemberList[j].UniqueID != party2.MemberList[j].UniqueID)
            {
                return true;
            }
        }
        
        return false;
    }


    /// <summary>
    /// 複製一份隊伍，到EditForm用
    /// </summary>
    public void BackupParty()
    {
        // Call this before editing if unchanged groups should be skipped when sending and failed
        // groups should be restored afterwards.
        tempPartyList = ClonePartyList();
    }

    /// <summary>
    /// Static, so every instance shares it, and it is not reset here. It is built on the first
    /// GetChemistries call that finds a readable table. It maps a role key to the n_ID values of
    /// the ASSEMBLE rows that list that role.
    /// </summary>
    static Dictionary<int, List<int>> mmapChemistries = null;

    public Dictionary<int, List<int>> GetCurrentPartyActiveChemistries()
    {
        return GetActiveChemistries(this.SelectedPartyIndex);
    }

    /// <summary>
    /// Maps each distinct CardID in the group to the n_RESULT values of its chemistries whose
    /// required comrades are all in that group. Two cards with the same CardID are evaluated once.
    /// A card with no satisfied chemistry is left out, because the per-card call returns null for
    /// it.
    /// </summary>
    public Dictionary<int, List<int>> GetActiveChemistries(int partyIdx)
    {
        Dictionary<int, List<int>> dict = new Dictionary<int, List<int>>();

        PartyItem member = FindPartyByGroup(partyIdx);
        if (member != null && member.MemberList != null)
        {
            foreach (CardSlot cs in member.MemberList)
            {
                if (cs.CurrentItem == null)
                {
                    continue;
                }
                if (dict.ContainsKey(cs.CurrentItem.CardID))
                {
                    continue;
                }

                List<int> activeChems = GetActiveChemistriesByCard(cs.CurrentItem, partyIdx);
                if (activeChems != null)
                {
                    dict.Add(cs.CurrentItem.CardID, activeChems);
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Returns null when no chemistry is satisfied. For each satisfied chemistry it adds the row's
    /// n_RESULT rather than the chemistry ID. A chemistry with an empty required list counts as
    /// satisfied.
    /// </summary>
    public List<int> GetActiveChemistriesByCard(CardItem card, int partyIdx)
    {
        List<int> chems = GetChemistries(card.CardID);
        if (chems == null)
        {
            return null;
        }

        List<int> activeChems = null;
        foreach (int chem in chems)
        {
            List<int> required = GetChemistryRequiredComrade(chem);
            bool bEnable = true;
            foreach (int comrade in required)
            {
                if (!FindComradeInParty(partyIdx, comrade))
                {
                    bEnable = false;
                    break;
                }
            }

            if (bEnable)
            {
                if (activeChems == null)
                {
                    activeChems = new List<int>();
                }

                var assemble = ConstDataUtil.GetRowData<ASSEMBLE>(ConstDataTables.ASSEMBLE, chem);
                if (assemble != null)
                {
                    activeChems.Add(assemble.n_RESULT);
                }
            }
        }

        return activeChems;
    }

    /// <summary>
    /// Matches on CardID rather than UniqueID, so any copy of the card in the group counts. The
    /// friend slot is not searched.
    /// </summary>
    public bool FindComradeInParty(int partyIdx, int comradeID)
    {
        PartyItem itemList = FindPartyByGroup(partyIdx);
        if (itemList == null)
        {
            return false;
        }

        foreach (CardSlot member in itemList.MemberList)
        {
            if (member.CurrentItem == null)
                continue;

            if (member.CurrentItem.CardID == comradeID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// On first use it walks every row of the table and keys each of the four role values modulo
    /// 100000. Roles 100023 and 23 both give key 23, and row n_ID is added under that key only
    /// once. If the table is missing or unreadable, the map stays null and the build is retried on
    /// the next call. An unknown ID gets a new empty list, while a known ID returns the cached list
    /// itself.
    /// </summary>
    public List<int> GetChemistries(int srcCardID)
    {
        if (mmapChemistries == null)
        {
            DataTable table = ConstDataReader.Instance.GetTable(58);

            if (table != null && table.IsReadable)
            {
                mmapChemistries = new Dictionary<int, List<int>>();

                foreach (ASSEMBLE assemble in table)
                {
                    // 借用array簡化邏輯
                    int[] roles =  {assemble.n_ROLE1, assemble.n_ROLE2, assemble.n_ROLE3, assemble.n_ROLE4 };
                    foreach (int roleValue in roles)
                    {
                        int id = roleValue % 100000;

                        if (mmapChemistries.ContainsKey(id))
                        {
                            if (!mmapChemistries[id].Contains(assemble.n_ID))
                            {
                                mmapChemistries[id].Add(assemble.n_ID);
                            }
                        }
                        else
                        {
                            var chems = new List<int>();
                            chems.Add(assemble.n_ID);
                            mmapChemistries.Add(id, chems);
                        }
                    }
                }
            }
        }

        if (mmapChemistries != null && mmapChemistries.ContainsKey(srcCardID))
        {
            return mmapChemistries[srcCardID];
        }
        else
        {
            return new List<int>();
        }
    }

    /// <summary>
    /// Reads the columns n_ROLE1 to n_ROLE4 by name and converts each value with
    /// ConstDataUtil.FullToHalf. Values that are zero after conversion are dropped. Returns null
    /// only when the row is missing.
    /// </summary>
    public List<int> GetChemistryRequiredComrade(int chemistry)
    {
        var assemble = ConstDataUtil.GetRowData<ASSEMBLE>(ConstDataTables.ASSEMBLE, chemistry);
        if (assemble == null)
        {
            return null;
        }

        List<int> ids = new List<int>();
        for (int i = 1; i <= 4; i++)
        {
            string colName = string.Format("n_ROLE{0}", i);
            int cardId = assemble.Field<int>(colName);
            cardId = ConstDataUtil.FullToHalf(cardId);
            if (cardId != 0)
            {
                ids.Add(cardId);
            }
        }

        return ids;
    }

    /// <summary>
    /// 依照目前佈陣的卡片給出所有可能的羈絆
    /// </summary>
    public List<int> GetActiveChemistiresByCards(List<int> cards)
    {
        List<int> activeTmpChems = new List<int>();
        foreach (int card in cards)
        {
            List<int> chems = GetChemistries(card);
            if (chems != null) {
                foreach (int chem in chems) {
                    if (!activeTmpChems.Contains(chem)) {
                        activeTmpChems.Add(chem);
                    }
                }
            }
        }

        List<int> activeChems = new List<int>();

        foreach (int chem in activeTmpChems)
        {
            List<int> required = GetChemistryRequiredComrade(chem);
            if (required != null)
            {
                bool bEnable = false;
                foreach (int comrade in required)
                {
                    if (!cards.Contains(comrade))
                    {
                        bEnable = true;
                        break;
                    }
                }

                if (bEnable) {
                    continue;
                }

                activeChems.Add(chem);
            }
        }

        return activeChems;
    }

    /// <summary>
    /// Returns true as soon as any group's member cost exceeds the player's MaxCost. Friend slots
    /// are not counted.
    /// </summary>
    public bool CheckPartyOverCost()
    {
        int maxCost = PlayerDataModule.Instance.MaxCost;
        foreach (var party in PartyList)
        {
            if (party.Cost > maxCost)
            {
                return true;
            }
        }

        return false;
    }
}
