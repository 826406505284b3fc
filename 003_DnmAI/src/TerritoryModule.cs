/*
 * Client-side territory state: the server's territory info with its harvest timestamps, per-type
 * facility levels built from the facility table at Startup, and the exchange list. Initialize
 * routes each response type to a handler that stores data, syncs levels or shows errors, and
 * raises NotifyCountChangedEvent. NotifyCount and the end-time methods derive fountain and gold
 * mine readiness from the timestamps and table limits. CheckFacilityAvaiable combines facility,
 * player level, gold and material checks to decide whether an upgrade is possible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Territory;

/// <summary>
/// 領地設施模組
/// </summary>
public class TerritoryModule : ModuleBase<TerritoryModule>, INotifyCounter
{
    /// <summary>
    /// Null until a successful territory response or UpdateTerritoryFromIntegratePlayerExtendInfo
    /// sets it. The end-time getters catch the resulting exception and fall back to
    /// ServerTime.StandardTime.
    /// </summary>
    DivinaMProtocol.Common.TerritoryInfo info;
    /// <summary>
    /// Filled once by InitFacility with one item per facility type, and each item keeps its own
    /// level.
    /// </summary>
    Dictionary<FacilityType, FacilityItem> facilityMap;

    #region INotifyCounter
    public event System.Action NotifyCountChangedEvent;
    public event System.Action<object> NotifyCountChangedEventWithObject;
    #endregion

    /// <summary>
    /// 交易所可交易列表info
    /// </summary>
    List<TransactionInfo> listTransactionInfo = new List<TransactionInfo>();

    public DivinaMProtocol.Common.TerritoryInfo Info { get { return info; } }

    public int NotifyCount
    {
        get
        {
            int count = 0;
            // nowDate carries no time of day, so a timer ending at 15:00 counts only from the next
            // day's date on. Each ready timer adds 1, giving a count from 0 to 2.
            DateTime nowDate = ServerTime.Date; //當下時間只取日期部分(刪除時分秒)
            //感應地下水的通知數
            if (nowDate >= GetFountainEndTime())
            {
                count += 1;
            }
            //感應礦脈的通知數
            if (nowDate >= GetGoldMineEndTime())
            {
                count += 1;
            }
            return count;
        }
    }

    public override void Startup()
    {
        // Facilities must exist before FindFacility or the list methods run, and they sit at level
        // 1 until server data syncs them.
        InitFacility();

        
    }

    public override void Initialize()
    {
        // Each request type's response is routed to one handler below.
        RegisterCommandHandler<TerritoryInfoReq>(TerritoryInfoHandler);
        RegisterCommandHandler<HarvestGoldMineReq>(HarvestGoldMineHandler);
        RegisterCommandHandler<HarvestFountainReq>(HarvestFountainHandler);
        RegisterCommandHandler<CraftReq>(CraftHandler);
        RegisterCommandHandler<FacilityUpgradeReq>(FacilityUpgradeHandler);
        RegisterCommandHandler<FacilityInformationReq>(FacilityInfoHandler);
        RegisterCommandHandler<GetTransactableListReq>(GetTransactableListHandler);
        RegisterCommandHandler<TransactionReq>(TransactionReqHandler);


    }

    public FacilityItem FindFacility(DivinaMProtocol.FacilityType type)
    {
        // Returns null for a type that has no rows in the facility table.
        if (!facilityMap.ContainsKey(type))
            return null;

        return facilityMap[type];
    }

    /// <summary>
    /// 列出所有設施
    /// </summary>
    public List<FacilityItem> ListFacilities()
    {
        List<FacilityItem> list = new List<FacilityItem>();
        foreach (KeyValuePair<FacilityType, FacilityItem> kvp in facilityMap)
        {
            list.Add(kvp.Value);
        }
        return list;
    }

    /// <summary>
    /// 取得所有工房物品
    /// </summary>
    public List<WorkshopItem> ListWorkShopItems()
    {
        List<WorkshopItem> items = new List<WorkshopItem>();
        // Results are joined in Craft1, Craft2, Craft3 order.
        items.AddRange(ListWorkShopItemByType(FacilityType.Craft1));
        items.AddRange(ListWorkShopItemByType(FacilityType.Craft2));
        items.AddRange(ListWorkShopItemByType(FacilityType.Craft3));
        return items;
    }

    List<WorkshopItem> ListWorkShopItemByType(FacilityType type)
    {
        FacilityItem facilityItem = FindFacility(type);

        int nowID = 0;
        // With no active assist activity nowID is 0 (None). Otherwise the first activity's assist
        // ID is used, so only Assist rows tied to that ID pass the filter.
        if (ModuleBase<AssistModule>.Instance.IsAnyActiveActivity() == false)
        {
            nowID = (int)DISPLAY_TYPE.None;
        }
        else
        {
            nowID = ModuleBase<AssistModule>.Instance.AssistActivityList[0].m_iAssistID;
        }

        WORKSHOP[] data = ConstDataUtil.DataReader.GetRows<WORKSHOP>(45, "n_DEVTYPE_NEED", (int)type);
        List<WorkshopItem> items = new List<WorkshopItem>(data.Length);
        foreach (WORKSHOP d in data)
        {
            // At facility level 3, rows needing levels 1 to 3 are listed and a row needing 4 is
            // skipped. FindFacility must return an item for this type.
            if (facilityItem.Level < d.n_DEVLV_NEED)
            {
                continue;
            }

            //天空場依照活動狀況決定要開放的功能
            if (d.n_DISPLAY_TYPE == (int)DISPLAY_TYPE.Assist)
            {
                if (d.n_DISPLAY_VALUE != nowID)
                {
                    continue;
                }
            }

            // A row whose output item is missing from the item table gives null and is logged and
            // skipped.
            WorkshopItem item = WorkshopItem.Create(d);
            if (item != null)
            {
                items.Add(item);
            }
            else
            {
                Debug.LogWarning("無法建立工房物品, id=" + d.n_ID);
            }
        }
        return items;
    }


    public List<WorkshopItem> ListWorkShopItemByTypeInNowLv(FacilityType type)
    {
        FacilityItem facilityItem = FindFacility(type);
        WORKSHOP[] data = ConstDataUtil.DataReader.GetRows<WORKSHOP>(45, "n_DEVTYPE_NEED", (int)type);
        List<WorkshopItem> items = new List<WorkshopItem>(data.Length);
        foreach (WORKSHOP d in data)
        {
            // Only rows whose required level equals the current level are kept, and there is no
            // activity filter.
            if (facilityItem.Level != d.n_DEVLV_NEED)
            {
                continue;
            }

            WorkshopItem item = WorkshopItem.Create(d);
            if (item != null)
            {
                items.Add(item);
            }
            else
            {
                Debug.LogWarning("無法建立工房物品, id=" + d.n_ID);
            }
        }
        return items;
    }

    /// <summary>
    /// 藥草莊園
    /// </summary>
    /// <returns></returns>
    public List<MEDICINAL> ListMedicinalItemByTypeInNowLv()
    {
        FacilityItem facilityItem = FindFacility(FacilityType.Medicinal);
        MEDICINAL[] data = ConstDataUtil.DataReader.GetRows<MEDICINAL>(71, "n_DEVTYPE_NEED", (int)FacilityType.Medicinal);
        List<MEDICINAL> items = new List<MEDICINAL>(data.Length);
        foreach (MEDICINAL d in data)
        {
            // This uses the same exact-level match and returns the raw table rows.
            if (facilityItem.Level != d.n_DEVLV_NEED)
            {
                continue;
            }
            items.Add(d);
        }
        return items;
    }

    public DateTime GetGoldMineLastTime()
    {
        // GoldMineTime is a Unix timestamp converted through ServerTime.
        return ServerTime.UnixTimeStampToDateTime(info.GoldMineTime);
    }

    public DateTime GetGoldMineEndTime()
    {
        try
        {
            int limitLv = FindFacility(FacilityType.GoldMineLimit).Level;
            MINE_LIMIT goldLimitData = ConstDataUtil.DataReader.GetRow<MINE_LIMIT>(
                73, new string[] {"n_DEVTYPE_NEED", "n_DEVLV_NEED"}, new object[]{ (int)FacilityType.GoldMineLimit, limitLv}
            );
            int goldLv = FindFacility(FacilityType.GoldMine).Level;
            GOLD_MINE goldData = ConstDataUtil.DataReader.GetRow<GOLD_MINE>(
                69, new string[] { "n_DEVTYPE_NEED", "n_DEVLV_NEED" }, new object[] { (int)FacilityType.GoldMine, goldLv }
            );
            int unitSec = ConstDataUtil.GetIVariable("GOLD_GAP");
            // The limit divided by the yield per tick gives the number of ticks, and each tick
            // lasts GOLD_GAP seconds. A limit of 100 at 10 each with a gap of 60 gives 600
            // seconds.
            float sec =  (float)goldLimitData.n_GOLD_LIMIT / (float)goldData.n_GOLD_EACH * unitSec;
            DateTime lastTime = GetGoldMineLastTime();
            return lastTime.AddSeconds(sec);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            // Any failure, such as a missing row, facility or info, is logged and returns
            // ServerTime.StandardTime.
            return ServerTime.StandardTime;
        }
    }


    public DateTime GetFountainLastTime()
    {
        return ServerTime.UnixTimeStampToDateTime(info.FountainTime);
    }

    public DateTime GetFountainEndTime()
    {
        try
        {
            int lv = FindFacility(FacilityType.FountainLimit).Level;
            // If there is no limit row, sec stays 0 and the end time equals the last harvest time.
            int sec = 0; //表格有資料再給值
            FOUNTAIN_LIMIT fountainData = ConstDataUtil.DataReader.GetRow<FOUNTAIN_LIMIT>(
                74, new string[] { "n_DEVTYPE_NEED", "n_DEVLV_NEED" }, new object[] { (int)FacilityType.FountainLimit, lv }
            );
            if (fountainData != null)
            {
                int unitSec = ConstDataUtil.GetIVariable("MYSTERY_GAP");
                // A limit of 5 items with MYSTERY_GAP 3600 gives 18000 seconds after the last
                // harvest.
                sec = fountainData.n_ITEM_LIMIT * unitSec;
            }
         

            DateTime lastTime = ServerTime.UnixTimeStampToDateTime(info.FountainTime);
            return lastTime.AddSeconds(sec);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            return ServerTime.StandardTime;
        }
    }

    void TerritoryInfoHandler(object obj)
    {
        DivinaMProtocol.Territory.TerritoryInfoRes response = obj as DivinaMProtocol.Territory.TerritoryInfoRes;
        if (response == null)
            return;

        // 正式實作Response處理方式
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_Territory)
        {
            info = response.Info;            
        }
        else
        {
            PopupError(response.iResultValue);
        }

        // Listeners are notified after both success and failure, so they re-read NotifyCount
        // either way.
        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }
    }

    public void UpdateTerritoryFromIntegratePlayerExtendInfo(DivinaMProtocol.Common.TerritoryInfo info)
    {



        // A null info keeps the previous state and raises no event.
        if (info != null)
        {
            this.info = info;
            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
    }

    /// <summary>
    /// 初始化設施資訊
    /// </summary>
    void InitFacility()
    {
        facilityMap = new Dictionary<FacilityType, FacilityItem>();
        try
        {
            // Rows are grouped by n_DEVTYPE in table order, which must ascend by level because
            // FacilityItem reads rows by level minus one.
            Dictionary<int, List<DEVELOPLAB>> typeListMap = new Dictionary<int, List<DEVELOPLAB>>();
            Galnevia.Common.DataTable table = Galnevia.Common.ConstDataReader.Instance.GetTable(41);
            foreach (DEVELOPLAB row in table)
            {
                if (!typeListMap.ContainsKey(row.n_DEVTYPE))
                {
                    typeListMap[row.n_DEVTYPE] = new List<DEVELOPLAB>();
                }
                List<DEVELOPLAB> list = typeListMap[row.n_DEVTYPE];
                list.Add(row);
            }

            foreach (KeyValuePair<int, List<DEVELOPLAB>> kvp in typeListMap)
            {
                FacilityType type = (FacilityType)(Int16)kvp.Key;
                FacilityItem item = new FacilityItem(type, kvp.Value);
                // Every facility starts at level 1, and nothing has subscribed to its event yet.
                item.UpdateLevel(1);
                facilityMap.Add(type, item);
            }
        }
        catch (System.Exception ex)
        {
            // A failure leaves facilityMap empty or partly filled rather than null, since it was
            // assigned before the try.
            Debug.LogException(ex);
        }
    }

    void HarvestGoldMineHandler(object obj)
    {
        DivinaMProtocol.Territory.HarvestGoldMineRes response = obj as DivinaMProtocol.Territory.HarvestGoldMineRes;
        if (response == null)
            return;

        // 正式實作Response處理方式
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_Territory)
        {
            // Only the gold mine timestamp is replaced, which moves its computed end time forward.
            info.GoldMineTime = response.GoldMineTime;
      
            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
        else
        {
            PopupError(response.iResultValue);
        }
    }

    void CraftHandler(object obj)
    {
        DivinaMProtocol.Territory.CraftRes response = obj as DivinaMProtocol.Territory.CraftRes;
        if (response == null)
            return;

        // The three shortage and capacity results get no popup here, and every other result value
        // is passed to PopupError.
        if (response.iResultValue != DivinaMProtocol.Response_Result.err_NotEnoughCraftGold 
            && response.iResultValue != DivinaMProtocol.Response_Result.err_NotEnoughCraftItem
            && response.iResultValue != DivinaMProtocol.Response_Result.err_Territory_ItemCapacityFull)
        {
            // 處理不同狀態
            PopupError(response.iResultValue);
        }
    }

    void HarvestFountainHandler(object obj)
    {
        DivinaMProtocol.Territory.HarvestFountainRes response = obj as DivinaMProtocol.Territory.HarvestFountainRes;
        if (response == null)
            return;

        // 正式實作Response處理方式
        if (response.iResultValue == DivinaMProtocol.Response_Result.success_Territory)
        {
            info.FountainTime = response.FountainTime;

            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
        else
        {
            PopupError(response.iResultValue);
        }
    }

    private void FacilityInfoHandler(object data)
    {
        FacilityInformationRes response = data as FacilityInformationRes;
        if (response != null)
        {
            // Info responses sync levels without checking the result value.
            SyncFacilityInfo(response.m_Facility);
        }
    }

    private void FacilityUpgradeHandler(object data)
    {
        FacilityUpgradeRes response = data as FacilityUpgradeRes;
        if (response != null)
        {
            if (response.iResultValue == DivinaMProtocol.Response_Result.success_Upgrade)
            {
                SyncFacilityInfo(response.m_Facility);
            }
            else
            {
                // 處理不同狀態
                PopupError(response.iResultValue);
            }

        }
    }

    public void SyncFacilityInfo(NotifyFacilityInfo facilityNotify)
    {
        if (facilityNotify == null || facilityNotify.dicNotifyInfo == null)
            return;

        // Keys are facility type numbers held as strings and values are new levels, so key "3"
        // with value 2 sets type 3 to level 2. Convert.ToInt32 throws on a non-numeric key.
        foreach (KeyValuePair<string, short> kvp in facilityNotify.dicNotifyInfo)
        {
            //場景ID系統轉換過來是string型別
            FacilityType type = (FacilityType)Convert.ToInt32(kvp.Key);
            FacilityItem item = FindFacility(type);
            if (item != null)
            {
                item.UpdateLevel(kvp.Value);
            }
            else
            {
                Debug.LogWarning("更新設施等級失敗, 設施不存在, type=" + type);
            }
        }
    }

    void GetTransactableListHandler(object data)
    {
        GetTransactableListRes response = data as GetTransactableListRes;
        if (response != null)
        {
            // The list is replaced wholesale and can become null, which the other methods check
            // for.
            listTransactionInfo = response.listTransactable;
        }
    }

    void TransactionReqHandler(object data)
    {
        TransactionRes response = data as TransactionRes;
        if (response != null)
        {
            if (response.iResultValue == DivinaMProtocol.Response_Result.success_Transaction)
            {
                // The stored list is patched before listeners run so they read the new state, and
                // the object event also receives the response.
                UpdateTransactinoData(response);
                if(NotifyCountChangedEvent != null)
                {
                    NotifyCountChangedEvent();
                }
               
				if(NotifyCountChangedEventWithObject!= null)
				{
				     NotifyCountChangedEventWithObject(data);
				}
            }
            else if(response.iResultValue == DivinaMProtocol.Response_Result.err_RequirementItemNotEnough)
            {
                 DNMTools.ShowMessage(ConstDataUtil.GetUIText(962));
            }
            else
            {
                Debug.Log(" transaction error message" + response.iResultValue);
            }
        }
    }

    void UpdateTransactinoData(TransactionRes res)
    {
        if (listTransactionInfo == null)
            return;

        // forCancel is true when the returned group ID differs from the requested transaction ID.
        bool forCancel = (res.m_transactionInfo.m_iTransactionGroupID != res.m_iTransactionID);
        foreach(var info in listTransactionInfo)
        {
            // Only the first entry whose group ID matches the requested ID is updated.
            if (res.m_iTransactionID == info.m_iTransactionGroupID)
            {
                if (forCancel)
                {
                    // A returned group of 0 clears the entry, and any other group replaces both
                    // the group and the exchange count.
                    if (res.m_transactionInfo.m_iTransactionGroupID == 0)
                    {//是取消
                        info.m_iTransactionGroupID = 0;
                        info.m_iExchangedTimes = 0;
                    }
                    else
                    {//是另外種交易
                        info.m_iTransactionGroupID = res.m_transactionInfo.m_iTransactionGroupID;
                        info.m_iExchangedTimes = res.m_transactionInfo.m_iExchangedTimes;
                    }
                }
                else
                {
                    // When the group is unchanged, only the count is copied, and a count of 0 also
                    // resets the group to 0.
                    info.m_iExchangedTimes = res.m_transactionInfo.m_iExchangedTimes;
                    if(info.m_iExchangedTimes == 0)
                    {//0次為取消交換
                        info.m_iTransactionGroupID = 0;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// 交易是否有可進行的交易列表
    /// </summary>
    /// <returns>可交易表為null或數量為0，回傳false</returns>
    public bool CheckTransactableList()
    {
        if(listTransactionInfo != null && listTransactionInfo.Count > 0)
        {
            return true;
        }
        return false;
    }

    public List<TransactionInfo> GetTransactableList()
    {
        return listTransactionInfo;
    }

    public static bool CheckFacilityAvaiable(FacilityItem item)
    {
        // 只要其中一項不合格，則回傳不能強化
        if(item == null || item.IsMaxLevel)
            return false;

        // The next level's row is read through a copy, so the real item's level stays unchanged
        // and its listeners do not fire.
        FacilityItem nextitem = item.ShallowCopy();
        nextitem.UpdateLevel(nextitem.Level + 1);

        // A required type of 0 or less means there is no prerequisite, and a required facility
        // that cannot be found also counts as met.
        FacilityItem needFacility = nextitem.NowLevelData.n_DEVTYPE_NEED > 0 ? 
            TerritoryModule.Instance.FindFacility((DivinaMProtocol.FacilityType)(Int16)nextitem.NowLevelData.n_DEVTYPE_NEED) : null;
        bool result = (needFacility == null) || (needFacility.Level >= nextitem.NowLevelData.n_DEVLV_NEED);

        if (result)
            result = nextitem.NowLevelData.n_PLAYERLV <= PlayerDataModule.Instance.Level;

        if(result)
            result = PlayerDataModule.Instance.PlayerInfoData.Gold >= item.NowLevelData.n_DEVCOST;

        if (result)
        {
            foreach(MaterialData m in item.ListMaterials())
            {
                // Each material must be owned in at least its needed amount, and the first
                // shortfall ends the loop.
                int own = ItemModule.Instance.GetItemOwnNum(m.itemID, m.needNum);
                result = own >= m.needNum; 
                if (result == false)
                    break; // 只要其中一項不符合，就能確定強化不開啟
            }
        }
            
        return result;
    }

    public List<MenuData> ListFilterItem()
    {
        // Each filter entry pairs a UI text with a role, ending with the all-roles entry.
        return new List<MenuData>() {
            new MenuData(ConstDataUtil.GetUIText(1045),RoleType.TANK),
            new MenuData(ConstDataUtil.GetUIText(1046),RoleType.MELEE),
            new MenuData(ConstDataUtil.GetUIText(1047),RoleType.MAGIC),
            new MenuData(ConstDataUtil.GetUIText(1048),RoleType.HEAL),
            new MenuData(ConstDataUtil.GetUIText(1049),RoleType.ALL) };
    }

    /// <summary>
    /// These values are compared with WORKSHOP.n_DISPLAY_TYPE, and None also serves as the assist
    /// ID when no activity runs.
    /// </summary>
    enum DISPLAY_TYPE
    {
        None = 0,
        Assist = 1,
    }
}
