/*
 * Holds the player's backpack as a list of BackpackItem built from server item bags, and keeps it
 * in step with item sync data from server responses. It also tracks the quick-use pocket. Replies
 * reach it through command handlers registered in Initialize and through UpdateSyncData. The list
 * stays null until a bag arrives, which IsInitialized reports. Several kinds of per-player state
 * live in PlayerDataModule's local data and are read or written here: lock flags, new-item unique
 * ids, first-get status per item id, and per-panel sort choices. It also sends sell and pocket
 * requests, and answers sorting, filtering, medicinal and best-equipment queries over the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemModule : ModuleBase<ItemModule>
{
    #region Data
    public event System.Action OnSyncDataUpdated;

    /// <summary>
    /// 當新的ItemList更新時，觸發
    /// </summary>
    public event System.Action<System.Collections.Generic.List<BackpackItem>> OnItemListUpdated;

    /// <summary>
    /// 當快捷道具更新時，觸發
    /// </summary>
    public event System.Action OnPocketUpdated;

    public const int MATERIAL_NUM = 5;//合成
    /// <summary>
    /// Number of pocket slots; it sizes every PocketItem created here and bounds the slot loop in
    /// CommandSavePocket.
    /// </summary>
    public const int MAX_EQUIP_NUM = 1;
	/// <summary>
	/// Both overloads feed FormatSortTip the same set of stats. This one takes a live item's final
	/// values; the other takes the table row's base modifiers and buy price.
	/// </summary>
	public static string GetSortTip(BackpackItem item, ItemSortType sortType){
		return FormatSortTip( item.FinalAttack, item.FinalDefence, item.FinalHealthPoint, item.Price, sortType, item.Type );
    }

    public static string GetSortTip(ITEM_DATA data, ItemSortType sortType){
        return FormatSortTip( data.n_MODIFY_ATK, data.n_MODIFY_DEF, data.n_MODIFY_HP, data.n_PRICE_BUY, sortType, (DivinaMProtocol.ItemType)data.n_TYPE);
    }

    /// <summary>
    /// Picks the stat that matches the sort type and formats it into that stat's UI text. For the
    /// update-time sort the stat follows the slot: weapon shows attack, ring shows the HP text and
    /// value, and body, head and feet show defence. The result is empty when the chosen value is
    /// zero or below, which includes slot types that match no branch.
    /// </summary>
    private static string FormatSortTip(int atk, int def, int hp, int price, ItemSortType sortType, DivinaMProtocol.ItemType itemType){
        int value = 0;
        string parseStr = string.Empty;
        switch(sortType){
            case ItemSortType.ATTACK_HIGHTOLOW:
                parseStr = ConstDataUtil.GetUIText(498);
                value = atk;
                break;
            case ItemSortType.UPDATETIME_OLDTONEW:
                if(itemType == DivinaMProtocol.ItemType.WEAPON_SLOT){
                    parseStr = ConstDataUtil.GetUIText(498);
                    value = atk;
                }else if(itemType == DivinaMProtocol.ItemType.RING_SLOT || itemType == DivinaMProtocol.ItemType.RING_SLOT){
                    parseStr = ConstDataUtil.GetUIText(501);
                    value = hp;
                }else if(itemType == DivinaMProtocol.ItemType.BODY_SLOT || itemType == DivinaMProtocol.ItemType.HEAD_SLOT || itemType == DivinaMProtocol.ItemType.FEET_SLOT){
                    parseStr = ConstDataUtil.GetUIText(499);
                    value = def;
                }
                break;
            case ItemSortType.DEFENCE_HIGHTOLOW:
                parseStr = ConstDataUtil.GetUIText(499);
                value = def;
                break;
            case ItemSortType.HP_HIGHTOLOW:
                parseStr = ConstDataUtil.GetUIText(501);
                value = hp;
                break;
        }
        if( value <= 0 ) return string.Empty;
        return StringParseUtil.Parse( parseStr, new object[]{ value } );
    }

	/// <summary>
	/// Must run before any first-get status call, because m_DicItemGetStatus stays null until then
	/// and those methods return early on null. A missing map is created in local data with an
	/// ordinal comparer and then read back.
	/// </summary>
	public override void Startup(){
        _currentPocket = new PocketItem(MAX_EQUIP_NUM);
        m_DicItemGetStatus = ModuleBase<PlayerDataModule>.Instance.LocalData.ItemGetStatus;
        if(m_DicItemGetStatus == null)
        {
            ModuleBase<PlayerDataModule>.Instance.LocalData.ItemGetStatus = new Dictionary<string, short>(StringComparer.Ordinal);
            m_DicItemGetStatus = ModuleBase<PlayerDataModule>.Instance.LocalData.ItemGetStatus;
        }
    }

    #endregion

    #region Common

    /// <summary>
    /// Handlers are bound by request type. The item list reply replaces the whole list, while the
    /// pocket replies update slots.
    /// </summary>
    public override void Initialize()
    {
        this.RegisterCommandHandler<DivinaMProtocol.Item.ItemListReq>(UpdateItemBagHandler);
        this.RegisterCommandHandler<DivinaMProtocol.Item.PocketItemSettingReq>(PocketSettingHandler);
        this.RegisterCommandHandler<DivinaMProtocol.Item.PocketItemListReq>(PocketListHandler);
    }

    /// <summary>
    /// Applies per-item changes keyed by unique id. Stack sets the count and marks the item new,
    /// Add creates it, Delete removes it, and UpdateTime refreshes its time. Per-change list events
    /// are suppressed, and OnItemListUpdated fires once at the end. The sync is ignored until the
    /// list has arrived, since every case works on it.
    /// </summary>
    public override void UpdateSyncData(DivinaMProtocol.GameServerRes res)
    {
        var notifyInfo = res.ItemNotifyInfo;
        if(notifyInfo == null || notifyInfo.dicMultipleNotifyInfo == null) return;
        if(!IsInitialized) {
            UnityEngine.Debug.LogWarning("Item module is not initialized, ignore sync");
            return;
        }

        foreach(var pair in notifyInfo.dicMultipleNotifyInfo)
        {
            long itemUniqueID;
            if(!System.Int64.TryParse(pair.Key, out itemUniqueID)){
                UnityEngine.Debug.LogWarning("Sync item data fail, can't convert uniqueID to Int64");
                continue;
            }
            foreach(var pair1 in pair.Value.dicNotifyInfo)
            {
                // Enum.Parse throws on an unknown key, which stops the rest of the sync.
                var notifyType = (DivinaMProtocol.Common.NotifyItemInfo.NotifyType)System.Enum.Parse(typeof(DivinaMProtocol.Common.NotifyItemInfo.NotifyType), pair1.Key);
                switch(notifyType)
                {
                    case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.Stack:
                        var updStackItem = FindItemByUID(itemUniqueID);
                        if(updStackItem != null) {
                            updStackItem.UpdateStackNum(System.Convert.ToInt16(pair1.Value));
                            GetNewItem(updStackItem.UniqueID);
                        }else{
                            UnityEngine.Debug.LogWarning("Update stack fail, item not found, uid="+itemUniqueID);
                        }
                        break;
                    case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.Add:
                        // The notified value is the item id. AddItem skips unique ids already
                        // present, so a repeated Add for the same unique id has no effect.
                        AddItem(itemUniqueID, (int)pair1.Value, false);
                        break;
                    case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.Delete:
                        RemoveItem(itemUniqueID, false);
                        break;
                    case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.UpdateTime:
                        var bItem = FindItemByUID(itemUniqueID);
                        if (bItem != null) bItem.UpdateUpdateTime((int)pair1.Value);
                        break;
                }
            }
        }

        // trigger item list updated sync
        if(OnItemListUpdated != null) OnItemListUpdated(_itemList);
        // trigger sync data updated
        if(OnSyncDataUpdated != null) OnSyncDataUpdated();
    }
    #endregion

    #region Item

    /// <summary>
    /// On success the list is rebuilt from scratch; the pocket is left as it is, unlike in
    /// UpdateItemBagFromIntegrateReq.
    /// </summary>
    private void UpdateItemBagHandler(object data)
    {
        var res = (DivinaMProtocol.Item.ItemListRes)data;
        if( res.iResultValue == DivinaMProtocol.Response_Result.success_ItemList){
            _itemList = CreateBackpackItemList(res.m_ItemBag);
            return;
        }
        PopupError(res.iResultValue);
    }

    /// <summary>
    /// A null bag leaves both the list and the pocket unchanged. Otherwise the pocket is also reset
    /// to empty slots.
    /// </summary>
    public void UpdateItemBagFromIntegrateReq(DivinaMProtocol.Common.ItemBag itemBag)
    {
        if(itemBag != null){
			_itemList = CreateBackpackItemList(itemBag);
            _currentPocket = new PocketItem(MAX_EQUIP_NUM);
		}
    }

    public bool IsInitialized { get { return _itemList != null; } }

    /// <summary>
    /// Base capacity from the ITEM_MAX variable plus ExtraItemSpace from player info.
    /// </summary>
    public int MaxItemNum{ 
        get{
            int maxItemNum = ConstDataUtil.GetIVariable( (int)IVariableType.ITEM_MAX );
            maxItemNum += ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ExtraItemSpace;
            return maxItemNum;
        }
    }

    public int ItemNum { get { return _itemList == null? 0: _itemList.Count; } }

    /// <summary>
    /// Counts entries, not stacks, so one entry with StackNum 10 uses a single slot.
    /// </summary>
    public bool IsFull { get { return ItemNum >= MaxItemNum; } }

    public List<BackpackItem> ItemList { get { return _itemList; } }

    List<BackpackItem> _itemList;

    public PocketItem CurrentPocket { get { return _currentPocket; } }

    PocketItem _currentPocket;
    private bool _itemLockChange;
    private Dictionary<string ,short> m_DicItemGetStatus;

    /// <summary>
    /// Lock flags saved by SaveItemLockData are reapplied by unique id. Bag entries whose id has no
    /// ITEM_DATA row are logged and dropped, so the list can be shorter than the bag.
    /// </summary>
    List<BackpackItem> CreateBackpackItemList(DivinaMProtocol.Common.ItemBag itemBag){
        var itemLockData = ModuleBase<PlayerDataModule>.Instance.LocalData.ItemLockStatus;

        var itemList = new List<BackpackItem>();
        if(itemBag != null && itemBag.Items != null)
        {
            foreach(var item in itemBag.Items)
            {
                var memItem = CreateBackpackItem(item);
                if(memItem != null){
                    var uniqueID = memItem.UniqueID.ToString();
                    if(itemLockData != null && itemLockData.ContainsKey(uniqueID))
                    {
                        memItem.UpdateLock(itemLockData[uniqueID]);
                    }
                    itemList.Add(memItem);
                }else{
                    UnityEngine.Debug.LogWarning("Create BackpackItem fail, id=" + item.m_iItemID);
                }
            }
        }
        return itemList;
    }

    BackpackItem CreateBackpackItem(DivinaMProtocol.Common.ItemInfo syncItem){
        // The id is normalised with FullToHalf and written back into the sync object before the
        // lookup, so the caller's ItemInfo changes too.
        syncItem.m_iItemID = ConstDataUtil.FullToHalf(syncItem.m_iItemID);
        var itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, syncItem.m_iItemID);
        if(itemData != null){
            return new BackpackItem(syncItem, itemData);
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry with that item id after normalising it. It needs the list to be
    /// loaded, unlike FindItemByUID, which checks for null.
    /// </summary>
    public BackpackItem FindItemByID(int itemID){
        itemID = ConstDataUtil.FullToHalf(itemID);
        foreach(var item in _itemList){
            if(item.ItemID == itemID) return item;
        }
        return null;
    }

    #endregion

    #region Equip

    /// <summary>
    /// Only failures act here: any result other than success_Equip shows an error popup.
    /// </summary>
    void EquipItemHandler(ServerServiceEvent evt){
        var data = (DivinaMProtocol.Item.ItemEquipRes)evt.data;
        if(data.iResultValue != DivinaMProtocol.Response_Result.success_Equip)                           
            PopupError(data.iResultValue);
    }

    #endregion

    #region Pocket

    void PocketListHandler(object data){
        var res = (DivinaMProtocol.Item.PocketItemListRes)data;
        if(res.iResultValue == DivinaMProtocol.Response_Result.success_PocketItemList){
            if(res.m_dicPocketItem != null){
                UpdatePocket(res.m_dicPocketItem);
            }
            return;
        }
        PopupError(res.iResultValue);
    }

    /// <summary>
    /// Only a success result puts the item into the slot and raises OnPocketUpdated.
    /// </summary>
    void PocketSettingHandler(object data){
        var res = (DivinaMProtocol.Item.PocketItemSettingRes)data;
        if(res.iResultValue == DivinaMProtocol.Response_Result.success_PocketSettingChanged) {
            _currentPocket.PutAt( res.m_iItemID, (int)res.m_iLocation);
            if(OnPocketUpdated != null) OnPocketUpdated();
        }else{
            PopupError(res.iResultValue);
        }
    }

    /// <summary>
    /// Keys are slot numbers as strings and values are item ids. Non-numeric keys are skipped, and
    /// the event fires once after all slots are set, even for an empty map.
    /// </summary>
    public void UpdatePocket( Dictionary<string, int> itemMap ){
        if(itemMap != null){
            foreach(var pair in itemMap){
                int slotStr = 0;
                if( int.TryParse(pair.Key, out slotStr) )
                    _currentPocket.PutAt( pair.Value, slotStr);
            }
            if(OnPocketUpdated != null) OnPocketUpdated();
        }
    }
    #endregion

    #region Other

    /// <summary>
    /// Sums StackNum over every entry with the id. A positive max stops early and caps the result:
    /// with max 3 and stacks 2 then 5 it returns 3. The default of -1 counts everything, and an
    /// unloaded list gives 0.
    /// </summary>
    public  int GetItemOwnNum( int itemID, int max = -1)
    {
        itemID = ConstDataUtil.FullToHalf(itemID);
        var ownNum = 0;
        if(_itemList != null){
            foreach(var item in _itemList){
                if( item.ItemID == itemID ){
                    ownNum += item.StackNum;
                }
                if( max > 0 && ownNum >= max ){
                    return max;
                }
            }
        }
        return ownNum;
    }

	/// <summary>
	/// Gives the same uncapped total as the other overload, plus the part held in locked entries;
	/// locked stacks count in both outputs.
	/// </summary>
	public void GetItemOwnNum(int itemID, out int itemCount, out int lockItemCount)
	{
		itemCount = 0;
		lockItemCount = 0;
		itemID = ConstDataUtil.FullToHalf (itemID);

		if (null != _itemList) {
			foreach (var item in _itemList) {
				if (item.ItemID == itemID) {
					itemCount += item.StackNum;
					if (item.IsLock) {
						lockItemCount += item.StackNum;
					}
				}
			}
		}
	}

    /// <summary>
    /// Ids of zero or below are treated as absent and return null without a search.
    /// </summary>
    public BackpackItem FindItemByUID(long uniqueID){
        if(uniqueID <= 0 || _itemList == null) return null;
        foreach(var item in _itemList){
            if(item.UniqueID == uniqueID) return item;
        }
        return null;
    }

    /// <summary>
    /// Convert Flag value type in ConstData.UI.INTEGRATE_BUTTON to List of BackpackFilter.
    /// </summary>
    public List<BackpackFilter> ListFilterItem(int hybridType, bool excludeAll = false)
    {                                                 
        // Bit i of hybridType selects the item type whose value is 1 << i, for the low 16 bits.
        // With excludeAll a combined filter of every selected type comes first, then one filter
        // per set bit; hybridType 5 yields types 1 and 4.
        var backpackFilters = new List<BackpackFilter>();
        if(excludeAll){
			var typeList = new List<DivinaMProtocol.ItemType>();
            for(var iLoop=0;iLoop<16;++iLoop){
                var flagValue = 1<<iLoop;
                if(Convert.ToBoolean(hybridType & flagValue))
                    typeList.Add((DivinaMProtocol.ItemType)flagValue);
            }

            backpackFilters.Add(new BackpackFilter(ConstDataUtil.GetUIText(517),//装备类
                    typeList.ToArray()
                ));
        }
        for(var iLoop=0;iLoop<16;++iLoop){
            var flagValue = 1<<iLoop;
            if(Convert.ToBoolean(hybridType & flagValue)){

                var typeList = new []{
                    (DivinaMProtocol.ItemType)flagValue,
                };
                backpackFilters.Add(new BackpackFilter(GetBackpackFilterName((DivinaMProtocol.ItemType)flagValue), typeList));
            }
        }
        return backpackFilters;
    }

    public string GetBackpackFilterName(DivinaMProtocol.ItemType type)
    {
		return ConstDataUtil.GetVariableText(5, (int)type);
    }

    public enum ItemPrior{
        HEALTHPOINT,
        ATTACKPOINT,
        DEFENCEPOINT,
    }

    /// <summary>
    /// Values double as indexes into the label ids in ListSorterItem and are saved as shorts per
    /// panel. Reordering members therefore changes both labels and saved choices.
    /// </summary>
    public enum ItemSortType {
        UPDATETIME_OLDTONEW = 0,
        ATTACK_HIGHTOLOW, 
        DEFENCE_HIGHTOLOW,
        HP_HIGHTOLOW,
        MAX,
    }   

    /// <summary>
    /// Adds one entry per sort type in enum order and stops when the label array runs out, so MAX
    /// gets no entry.
    /// </summary>
    public List<MenuData> ListSorterItem(){
        var sorterIndex = new int[]{487, 488, 490, 492};
        var sortableItems = new List<MenuData>();
        foreach(ItemSortType sortType in System.Enum.GetValues(typeof(ItemSortType))){
            if((int)sortType >= sorterIndex.Length) break;
            sortableItems.Add(new MenuData(ConstDataUtil.GetUIText(sorterIndex[(int)sortType]), sortType));
        }           
        return sortableItems;
    }          

    /// <summary>
    /// Builds the entry from the item id alone. A new entry is marked new by unique id and recorded
    /// as first obtained for its item id. The list must already be loaded; UpdateSyncData checks
    /// this before calling.
    /// </summary>
    public void AddItem(long uniqueID, int itemID, bool notifyItemListUpdated = true)
    {
        // 如果已經有該物品，先不增加，等SyncData進來再加入
        if(FindItemByUID(uniqueID) != null) return;
        var backPackItem = CreateBackpackItem(new DivinaMProtocol.Common.ItemInfo{
            m_iUniqueID = uniqueID, m_iItemID = itemID,
        });
        if(backPackItem != null){
            _itemList.Add( backPackItem );
            GetNewItem(backPackItem.UniqueID);
            AddNewItemStatus(itemID);

            if( OnItemListUpdated != null && notifyItemListUpdated )
                OnItemListUpdated(_itemList);
        }
    }
        
    /// <summary>
    /// Removes only the first entry with that unique id. The list event is raised only when
    /// something was removed and notification was asked for.
    /// </summary>
    public void RemoveItem(long uniqueID, bool notifyItemListUpdated = true){
        if(uniqueID <= 0 || _itemList == null) return;
        var iNum = _itemList.Count;
        for(int iLoop = 0;iLoop<iNum;++iLoop){
            var item = _itemList[iLoop];
            if(item.UniqueID == uniqueID){
                _itemList.RemoveAt(iLoop);
                if( OnItemListUpdated != null && notifyItemListUpdated )
                    OnItemListUpdated(_itemList);
                break;
            }
        }
    }

    /// <summary>
    /// Failure results are only logged and no popup is shown; a success needs no action here.
    /// </summary>
    void CraftItemHandler(ServerServiceEvent evt){

        var data = (DivinaMProtocol.Territory.CraftRes)evt.data;
        if(data.iResultValue != DivinaMProtocol.Response_Result.success_CraftItem ){

            Debug.Log("fail : " + data.iResultValue.ToString());
            if( data.iResultValue == DivinaMProtocol.Response_Result.err_InvalidCraftLv ){               
                Debug.Log("InvalidCraftLv");
            }else if( data.iResultValue == DivinaMProtocol.Response_Result.err_NotEnoughCraftGold) {              
                Debug.Log("err_NotEnoughCraftGold");
            }else if( data.iResultValue == DivinaMProtocol.Response_Result.err_NotEnoughCraftItem ) {
                Debug.Log("err_NotEnoughCraftItem");
            }

            return;
        }
    }

    #endregion

    #region Set Pocket

    /// <summary>
    /// Sends one PocketItemSettingReq per slot whose item differs from the current pocket. The
    /// current pocket changes only as each success reply arrives, so calling again before the
    /// replies return sends the same requests again.
    /// </summary>
    public void CommandSavePocket(PocketItem pocket){

        for(int index=0; index<MAX_EQUIP_NUM; ++index ){
            var itemID = pocket.FindItemID(index);
            if(itemID == _currentPocket.FindItemID(index)) continue;
            var req = new DivinaMProtocol.Item.PocketItemSettingReq();

            req.m_iLocation = Convert.ToByte(index);
            req.m_iItemID = itemID;  

            Singleton<GameServerService>.Instance.SendCommand(req, SettingPocketHandler);
        }
    }

    /// <summary>
    /// Unlike PocketSettingHandler, this reply path sets the slot without raising OnPocketUpdated.
    /// </summary>
    void SettingPocketHandler(ServerServiceEvent evt){

        var data = (DivinaMProtocol.Item.PocketItemSettingRes)evt.data;
        if(data.iResultValue == DivinaMProtocol.Response_Result.success_PocketSettingChanged){        
            _currentPocket.PutAt( data.m_iItemID, (int)data.m_iLocation);
        }else{
            PopupError(data.iResultValue);
        }
    }

    #endregion

    #region Sell Item

    /// <summary>
    /// The sell count defaults to 1, or takes the number chosen in an open CheckPopController,
    /// which is then closed. The confirm text shows price times count, so price 40 with 3 chosen
    /// shows 120. Confirming calls SellItem with the same item.
    /// </summary>
    public void SellItemMessageBox(BackpackItem refItem)
    {
        if(refItem == null) return;
        refItem.SellStack = 1;
        var ctrl = Singleton<UIManager>.Instance.FindUI(UIName.CheckPopController, false) as CheckPopController;
        if( ctrl != null ){
            refItem.SellStack = (short)ctrl.GetSelectNum();
            Singleton<UIManager>.Instance.Close(UIName.CheckPopController, false);
        }

		var confirmButton = new ButtonParam ();
		confirmButton.buttonText = ConstDataUtil.GetUIText (522);
		confirmButton.buttonCallback = (GameObject newObj) => { SellItem( refItem ); };
		var cancelButton = new ButtonParam ();
		cancelButton.buttonText = ConstDataUtil.GetUIText (523);
		var msg = ConstDataUtil.GetUIText ( 505, new object[]{ refItem.Price * refItem.SellStack } );
		Singleton<UIManager>.Instance.Popup (UIName.CheckBox, new MessageBoxShower (msg, new ButtonParam[]{ confirmButton, cancelButton }), false, false, false );
    }

    /// <summary>
    /// If the picker is still open its number overrides SellStack again; otherwise the count set
    /// earlier is sent.
    /// </summary>
    public void SellItem(BackpackItem sellItem)
    {
		// 記錄賣物品的數量，因為sellitem物件會變...
		var ctrl = Singleton<UIManager>.Instance.FindUI(UIName.CheckPopController, false) as CheckPopController;
		if( ctrl != null ){
			var num = (short)ctrl.GetSelectNum();
			sellItem.SellStack = num;
			Singleton<UIManager>.Instance.Close(UIName.CheckPopController, false);
		}
		ModuleBase<ItemModule>.Instance.SellItem(sellItem.UniqueID,sellItem.ItemID,sellItem.SellStack);
    }

    public void SellItem( long uniqueID, int ItemID, short nNum ){
        var req = new DivinaMProtocol.Item.ItemSellReq();
        req.m_iItemUniqueID = uniqueID;
        req.m_iItemID = ItemID;
        req.m_iAmount = nNum;

        Singleton<GameServerService>.Instance.SendCommand(req, SellItemHandler);
    }
    // 批量出售
    public void SellListItem(List<BackpackItem> listItem){
        // Each item is sent with its current SellStack as the amount, so counts must be set before
        // the call. Both sell paths share SellItemHandler.
        var req = new DivinaMProtocol.Item.SellListItemReq();
        foreach (BackpackItem item in listItem)
        {
            var sellItem = new DivinaMProtocol.Common.TradeItemInfo();
            sellItem.m_iItemUniqueID = item.UniqueID;
            sellItem.m_iItemID = item.ItemID;
            sellItem.m_iAmount = item.SellStack;
            req.listItemSellList.Add(sellItem);
        }
        Singleton<GameServerService>.Instance.SendCommand(req, SellItemHandler);
    }
    #endregion

    #region Medicinal
    /// <summary>
    /// 素材清単
    /// 【メッセージ】
    /// 公用
    /// 【使用技@用】
    /// 素材ウィンドウ
    /// </summary>
    /// <returns>The avaiable medicinals.</returns>
    public List<SKILL_DATA> ListAvaiableMedicinals()
    {
        // Lists the skill rows of MEDICINAL entries that need the Medicinal facility and whose
        // required level is within that facility's level. The facility must exist, since its Level
        // is read without a check. Skill ids are normalised with FullToHalf, and whatever
        // GetRowData returns is added without a null check.
        var result = new List<SKILL_DATA>();
        var backpack = ModuleBase<TerritoryModule>.Instance.FindFacility(DivinaMProtocol.FacilityType.Medicinal);

        //找item_back的类型需求
        var medicinals = ConstDataUtil.DataReader.GetRows<MEDICINAL>((int)ConstDataTables.MEDICINAL, "n_DEVTYPE_NEED", (int)DivinaMProtocol.FacilityType.Medicinal);
        if( medicinals != null ){
            foreach( var medicinal in medicinals ){
                if ( medicinal.n_DEVLV_NEED > backpack.Level) continue;
                var sid = medicinal.n_SKILL_ID;
                sid = ConstDataUtil.FullToHalf(sid);
                var skillData = ConstDataUtil.GetRowData<SKILL_DATA>( ConstDataTables.SKILL_DATA, sid);
                result.Add(skillData);
            }
        }
        return result;
    }
    /// <summary>
    /// 取得技能的素材上限
    /// 【メッセージ】
    /// 公用
    /// </summary>
    /// <returns>技能所能使用素材的最大数量</returns>
    /// <param name="skillID">sub skill [9999x] or major skill[999]</param>
    public int GetMedicinalMaxNum(int skillID)
    {
        // Returns 0 when GetMedicinalData finds no usable row; otherwise it returns that row's
        // n_NUMBER.
        skillID = ConstDataUtil.HalfToFull(skillID, 3);
        var row = GetMedicinalData(skillID);
        return row == null? 0: row.n_NUMBER;
    }
    /// <summary>
    /// 取得素材資訊，彈窗耗材
    /// </summary>
    /// <returns>The medicinal data.</returns>
    /// <param name="skillID">Skill C.</param>
    public MEDICINAL GetMedicinalData(int skillID){
        // Returns null when the row is missing, belongs to another facility type, or needs a
        // higher facility level than the one built.
        skillID = ConstDataUtil.HalfToFull(skillID, 3);
        var backpack = ModuleBase<TerritoryModule>.Instance.FindFacility(DivinaMProtocol.FacilityType.Medicinal);
        var row = ConstDataUtil.DataReader.GetRow<MEDICINAL>((int)ConstDataTables.MEDICINAL, "n_SKILL_ID", skillID);
        if( row != null ){
            if ( row.n_DEVTYPE_NEED != (int)DivinaMProtocol.FacilityType.Medicinal ) return null;
            if ( row.n_DEVLV_NEED > backpack.Level ) return null;
        }
        return row;
    }

    #endregion

    #region Sell

    /// <summary>
    /// On success it closes the confirm box and zeroes SellStack on every entry, so old counts do
    /// not carry into the next sale. Failures are only logged.
    /// </summary>
    private void SellItemHandler(ServerServiceEvent evt){
        var rData = (DivinaMProtocol.GameServerRes)evt.data;
		if( rData.iResultValue == DivinaMProtocol.Response_Result.success_Sell ){
			Singleton<UIManager>.Instance.Close(UIName.CheckBox, false);
			foreach (var item in ItemList)
				item.SellStack = 0;
		} else
			Debug.Log ("sell item fail");
    }

    #endregion

    #region Equip

    /// <summary>
    /// GetBackpackItemByPrior
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="prior">Prior.</param>
    /// <param name="excludeEquipedItem">背句批包unique ID</param>
    /// <param name="limitLevel">Limit level.</param>
    /// <param name="role">Role.</param>
    /// <param name="CurEqItem">Current eq item.</param>
    public BackpackItem GetBackpackItemByPrior(DivinaMProtocol.ItemType type, ItemPrior prior, long excludeEquipedItem, int limitLevel = 0,
        DivinaMProtocol.RoleType role = DivinaMProtocol.RoleType.ALL, BackpackItem CurEqItem = null)
    {                                       
        // Starts from CurEqItem, then scans entries that match a type bit, meet limitLevel (0
        // means no limit) and allow the role. An entry replaces the best so far when its chosen
        // stat is higher, or equal with a higher n_INTENSITY. For example, attack 50 against 50
        // with intensity 3 against 2 picks the intensity 3 entry. Full ties keep the earlier one.
        var result = CurEqItem;
        foreach(var item in ItemList){
            // 類型
            if( !Convert.ToBoolean(item.Type & type) ) continue;
            // 角色等級
            if( limitLevel != 0 && limitLevel < item.ConditionLv) continue;
            
            //  專職
			if( !Convert.ToBoolean((int)role & item.Role) ) continue;
            // 第一次比較都塞進去
            if(result == null) { result = item; continue; }
            // 開始比較，裝備用
            int value1;
            int value2;
            switch(prior){
                case ItemPrior.HEALTHPOINT:
                    value1 = result.FinalHealthPoint;
                    value2 = item.FinalHealthPoint;
                break;
                case ItemPrior.ATTACKPOINT:
                    value1 = result.FinalAttack;
                    value2 = item.FinalAttack;
                break;
                case ItemPrior.DEFENCEPOINT:
                    value1 = result.FinalDefence;
                    value2 = item.FinalDefence;
                break;
                default:
                    continue;
            }
            bool isBetter = false;
            // 比數值
            if (value2 > value1) {
                isBetter = true;

            }
            // 數值相同比素質
            else if(value2 == value1 && item.Data.n_INTENSITY > result.Data.n_INTENSITY){
                isBetter = true;
            }
            if(isBetter){
                result = item;
            }
        }
        // 返回條件最優
        return result;
    }

    #endregion

    #region SortType

    /// <summary>
    /// Accepts panel values 0 to 4 and sort values below MAX and ignores anything else. The choice
    /// is stored under the panel number as a string key.
    /// </summary>
    public void SetPanelSortType( ItemPanelMode panelType, ItemSortType sortType ){
        var panelValue = (int)panelType;
        var sortValue = (int)sortType;
        if(panelValue < 0 || panelValue >= 5) return;
        if(sortValue < 0 || sortValue >= (int)ItemSortType.MAX) return;
		if (ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType == null) {
			ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType = new Dictionary<string, short>();
		}
              
		if( ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType.ContainsKey(""+panelValue) )
			ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType[""+panelValue] = (short)sortValue;
		else
			ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType.Add("" + panelValue, (short)sortValue);
    }

    /// <summary>
    /// An out-of-range panel, no saved map, or no entry for the panel all give UPDATETIME_OLDTONEW,
    /// because TryGetValue leaves 0 on a miss.
    /// </summary>
    public ItemSortType GetPanelSortType( ItemPanelMode panelType ){
        var panelValue = (int)panelType;
        if(panelValue < 0 || panelValue >= 5) return ItemSortType.UPDATETIME_OLDTONEW;
		if (ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType == null)
			return ItemSortType.UPDATETIME_OLDTONEW;
		short value = 0;
		ModuleBase<PlayerDataModule>.Instance.LocalData.ItemListPanelSortType.TryGetValue("" + panelValue, out value);
		return (ItemSortType)value;
    }
	#endregion
	#region getNewItem
	/// <summary>
	/// 取得新物品
	/// </summary>
	/// <param name="uniqueID">Unique I.</param>
	private void GetNewItem(long uniqueID)
	{
		// Adds the unique id to the local new-item list at most once; ids of zero or below are
		// ignored.
		if(uniqueID <= 0) return;
		if(ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList == null)
			ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList = new List<long>();
		if (ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList !=null &&
			!ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Contains(uniqueID)) {
			ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Add(uniqueID);
		}
	}
	/// <summary>
	/// 是否是新收到的Item
	/// </summary>
	/// <returns><c>true</c>, if new get was ised, <c>false</c> otherwise.</returns>
	/// <param name="uniqueID">Unique I.</param>
	public bool IsNewGet(long uniqueID)
	{
		if (ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList == null
			|| ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Count <= 0)
			return false;
		return ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Contains(uniqueID);
	}

    /// <summary>
    /// True when the id has no status yet or still holds 2, the value AddNewItemStatus writes; once
    /// UpdataItemGetStatus sets it to 1 this returns false. Ids of zero or below, and a map not yet
    /// set by Startup, give false.
    /// </summary>
    public bool IsFirstGetItem(int nItemID)
    {
        if(m_DicItemGetStatus == null) return false;
        if(nItemID <= 0) return false;
        short itemGetStatus = 0;
        var strItemID = nItemID.ToString();
        if(string.IsNullOrEmpty(strItemID)) return false;
        if (m_DicItemGetStatus.TryGetValue(strItemID,out itemGetStatus))
        {
            if (itemGetStatus == 2)
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Records only the first sighting of an id; an existing status, including 1, is left alone.
    /// </summary>
    public void AddNewItemStatus(int nItemID)
    {
        if(m_DicItemGetStatus == null) return;
        if(nItemID <= 0) return;
        var strItemID = nItemID.ToString();
        if(string.IsNullOrEmpty(strItemID)) return;
        if(m_DicItemGetStatus.ContainsKey(strItemID)) return;
        m_DicItemGetStatus.Add(strItemID,2);
    }

    /// <summary>
    /// Sets every status to 1 and then saves. The keys are copied into a list first, so the values
    /// are changed in a second loop outside the dictionary's own enumeration.
    /// </summary>
    public void UpdataItemGetStatus()
    {
        if(m_DicItemGetStatus == null) return;
        if(m_DicItemGetStatus.Count <=0) return;
        var key = new List<string>();
        foreach (var itemGetStatus  in m_DicItemGetStatus)
        {
            if (string.IsNullOrEmpty(itemGetStatus.Key))
            {
                continue;
            }
            key.Add(itemGetStatus.Key);
        }
        for (var i = 0; i < key.Count; i++)
        {
            var index = key[i];
            if (string.IsNullOrEmpty(index))
            {
                continue;
            }
            if(m_DicItemGetStatus.ContainsKey(index))
                m_DicItemGetStatus[index] = 1;
        }
        SaveItemGetStatus();
    }

    public void SaveItemGetStatus()
    {
        // An empty or missing map is not written to local data.
        if(m_DicItemGetStatus == null) return;
        if(m_DicItemGetStatus.Count <=0) return;
        ModuleBase<PlayerDataModule>.Instance.LocalData.ItemGetStatus = m_DicItemGetStatus;
    }
    /// <summary>
    /// 清列表
    /// </summary>
    public void ClearNewItemList()
	{
		if (ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList == null
			|| ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Count <= 0)
			return;
		ModuleBase<PlayerDataModule>.Instance.LocalData.newItemUIDList.Clear();		
	}
    #endregion

    #region Item lock
    /// <summary>
    /// 鎖定/解鎖物品
    /// </summary>
    /// <param name="uniqueID">Unique I.</param>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void UpdateItemLock(long uniqueID, bool value)
    {
        // Unknown ids are ignored, and only a real change of state marks the lock data as changed.
        var item = FindItemByUID(uniqueID);
        if(item == null) return;
        if(item.IsLock == value) return;
        item.UpdateLock(value);
        _itemLockChange = true;
    }

    /// <summary>
    /// Writes nothing unless a lock changed, and rebuilds the map from locked entries only, so
    /// unlocked items drop out of the saved data.
    /// </summary>
    public void SaveItemLockData()
    {
        if(!_itemLockChange) return;
        var itemLock = new Dictionary<string, bool>(StringComparer.Ordinal);
        foreach(var item in _itemList)
        {
            if(item.IsLock)
                itemLock.Add(item.UniqueID.ToString(), item.IsLock);
        }
        ModuleBase<PlayerDataModule>.Instance.LocalData.ItemLockStatus = itemLock;
    }

    #endregion

    #region WorkShop
    /// <summary>
    /// 检查武器制作素材是否足够
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool CheckWorkShopIsAvaiable(WorkshopItem item)
    {
        // Needs enough gold for n_COSTCOIN and, for each material, at least needNum owned. The
        // owned count is capped at needNum so its scan can stop early. Locked items count as
        // owned.
        if (item == null) return false;
        var enought = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold >= item.dataRef.n_COSTCOIN;
        if (enought)
        {
            foreach (var tempData in item.ListMaterials())
            {
                var ownNum = ModuleBase<ItemModule>.Instance.GetItemOwnNum(tempData.itemID,tempData.needNum);
                enought = ownNum >= tempData.needNum;
                if (!enought) break;
            }
        }
        return enought;
    }
    #endregion
}
