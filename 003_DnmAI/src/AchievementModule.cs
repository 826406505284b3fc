/*
 * Keeps the player's achievement data on the client and works out which achievements can be
 * claimed. Startup turns each achievement table row into an AchievementCacheData with its non-zero
 * conditions. Server responses, incremental sync notifications and integrated player info then
 * replace or edit two dictionaries: player achievement info and counters, both keyed by id
 * strings. GetAchievementStatus loads the shared AchievementChecker with current player state and
 * lets AchievementUtility decide each definition's status. The counting and notify methods build
 * on that check, and claims go out through RetrieveAchievementReward.
 */
using System.Collections.Generic;
using System;
using DivinaMProtocol.Card;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Achievement;
using Galnevia.Common;
using UnityEngine;
public class AchievementModule : ModuleBase<AchievementModule>, INotifyCounter
{
    /// <summary>
    /// Invoked at the end of UpdateAchievementNotify, after the ready list has been saved to local
    /// data.
    /// </summary>
    public Action AchievementNotify;

    /// <summary>
    /// Keyed by the int achievement ID; UpdateAchievementDataDBHandler can later overwrite the
    /// reward fields of these entries.
    /// </summary>
    private Dictionary<int, AchievementCacheData> dicCacheAchievement = new Dictionary<int, AchievementCacheData>();//Static_Data Achievement Cache
    /// <summary>
    /// Keyed by the achievement id as a string; list responses and the integrate method replace it
    /// whole, UpdateSyncData edits it in place, and PassDay removes daily-reset entries.
    /// </summary>
    private Dictionary<string, AchievementInfo> dicPlayerAchievement = new Dictionary<string, AchievementInfo>();//Player Achievement
    /// <summary>
    /// Keyed by counter id as a string, so lookups convert int ids with ToString first.
    /// </summary>
    private Dictionary<string, int> dicPlayerAchievementCounter = new Dictionary<string, int>();//Player Achievement Counter

    /// <summary>
    /// Each id is held once, because NotifyAchievementDone checks Contains before adding.
    /// </summary>
    private List<int> listAchievementNotify = new List<int>();//For notify async achievement

    /// <summary>
    /// Static, so one checker is shared by every GetAchievementStatus call; each call refills all
    /// its fields before use, and they keep the values of the latest evaluation.
    /// </summary>
    private static AchievementChecker staticChecker = new AchievementChecker();
    #region Notify Count
    /// <summary>
    /// Raised only by UpdateSyncData, and only when at least one notify block was present in the
    /// response.
    /// </summary>
    public event System.Action OnSyncDataFinished;
    public event System.Action NotifyCountChangedEvent;
    #endregion
    #region For UI
    /// <summary>
    /// Returns the dictionary object itself; because handlers replace the field instead of clearing
    /// it, a reference kept by a caller stops following updates after the next list response.
    /// </summary>
    public Dictionary<string, AchievementInfo> AchievementData
    {
        get
        {
            return dicPlayerAchievement;
        }
    }
    public Dictionary<string, int> AchievementCounterData
    {
        get
        {
            return dicPlayerAchievementCounter;
        }
    }
    #endregion
    #region Implement of INotifyCount
    /// <summary>
    /// Re-evaluates every table row on each read, skipping activity, newcomer and hidden display
    /// types, and counts those whose status is Ready.
    /// </summary>
    public int NotifyCount
    {
        get
        {
            return GetAbletoRetrieveAchievement(true);
        }

    }
    #endregion
    public override void Initialize()
    {

    }

    /// <summary>
    /// Handlers are registered first, then the definition cache is rebuilt from the table and
    /// handed to AchievementUtility.
    /// </summary>
    public override void Startup()
    {
        RegisterCommandHandler<AchievementListReq>(AchievementListHandler);
        RegisterCommandHandler<AchievementCounterReq>(AchievementCounterHandler);
        RegisterCommandHandler<AchievementClaimActivityReq>(AchievementClaimActivityHandler);
        RegisterCommandHandler<AchievementClaimReq>(AchievementClaimHandler);
        RegisterCommandHandler<AchievementDataDBReq>(UpdateAchievementDataDBHandler);

        // Rows are read from table 19 as ACHIEVEMENT; clearing first lets Startup run again
        // without Add throwing on IDs already present.
        DataTable table = ConstDataUtil.DataReader.GetTable(19);
        dicCacheAchievement.Clear();
        foreach (ACHIEVEMENT achievement in table)
        {
            AchievementCacheData cacheData = new AchievementCacheData();
            cacheData.ID = achievement.n_ID;
            cacheData.m_AchievementType = (short)achievement.n_CONDITION_TYPE;
            cacheData.m_Reset = (short)achievement.n_RESET;
            cacheData.m_RewardType = (short)achievement.n_ITEMTYPE;
            cacheData.m_RewardParam1 = achievement.n_QUANTITY;
            cacheData.m_RewardParam2 = (short)achievement.n_QUANTITY2;
            cacheData.m_Preposition = achievement.n_PREPOSITION;
            cacheData.m_Count = achievement.n_COUNT;
            cacheData.m_CountID = achievement.n_COUNT_GROUP;
            cacheData.m_Display = (short)achievement.n_DISPLAY;
            // The six MUSTBE and VALUE columns are paired by position, so conditionList[i] goes
            // with valueList[i].
            List<int> conditionList = new List<int>() 
            {
                achievement.n_MUSTBE_1,
                achievement.n_MUSTBE_2,
                achievement.n_MUSTBE_3,
                achievement.n_MUSTBE_4,
                achievement.n_MUSTBE_5,
                achievement.n_MUSTBE_6
            };
            List<int> valueList = new List<int>() 
            {
                achievement.n_VALUE_1,
                achievement.n_VALUE_2,
                achievement.n_VALUE_3,
                achievement.n_VALUE_4,
                achievement.n_VALUE_5,
                achievement.n_VALUE_6
            };
            // Both lists hold six entries, so this loop relies on MAX_CONDITION being at most six.
            for (short i = 0; i < AchievementUtility.MAX_CONDITION; i++)
            {
                AchievementCondition condition = new AchievementCondition();
                // The index is 1-based and keeps the column slot even when earlier slots are
                // empty: MUSTBE_1 = 0 and MUSTBE_2 = 5 give one condition with m_Index 2.
                condition.m_Index = Convert.ToInt16(i + 1);
                condition.m_Condition = Convert.ToInt16(conditionList[i]);
                condition.m_Value = valueList[i];
                if (condition.m_Condition != 0)
                {
                    cacheData.listCondition.Add(condition);
                }
            }
            // Add throws on a repeated ID, so table IDs must be unique.
            dicCacheAchievement.Add(cacheData.ID, cacheData);
        }
        AchievementUtility.SetCacheData(dicCacheAchievement);
    }
    /// <summary>
    /// Any result other than success_AchievementClaim shows an error popup; success does nothing
    /// here.
    /// </summary>
    private void AchievementClaimHandler(object obj)
    {
        AchievementClaimRes res = (AchievementClaimRes)obj;
        if (res.iResultValue != Response_Result.success_AchievementClaim)
        {
            PopupError(res.iResultValue);
        }
    }
    /// <summary>
    /// Uses the same success code as the normal claim response.
    /// </summary>
    private void AchievementClaimActivityHandler(object obj)
    {
        AchievementClaimActivityRes res = (AchievementClaimActivityRes)obj;
        if (res.iResultValue != Response_Result.success_AchievementClaim)
        {
            PopupError(res.iResultValue);
        }
    }
    /// <summary>
    /// Converts the id to its string key; a counter with no entry reads as 0.
    /// </summary>
    public int GetAchievementCountByCounterID(int id)
    {
        if (dicPlayerAchievementCounter.ContainsKey(id.ToString()))
        {
            return dicPlayerAchievementCounter[id.ToString()];
        }
        return 0;
    }
    /// <summary>
    /// Keys are collected first and removed afterwards, since removing from a dictionary while
    /// enumerating it throws; entries whose row is missing count as NoReset and stay. A fresh list
    /// is then requested, and its response replaces the dictionary through AchievementListHandler.
    /// </summary>
    public override void PassDay()
    {
        List<string> listRemoveKey = new List<string>();
        foreach (KeyValuePair<string, AchievementInfo> pair in dicPlayerAchievement)
        {
            AchievementResetType resetType = GetAchieveResetType(pair.Value.m_iAchievementID);
            if (resetType == AchievementResetType.DailyReset)
            {
                listRemoveKey.Add(pair.Key);
            }
        }
        foreach (string key in listRemoveKey)
        {
            dicPlayerAchievement.Remove(key);
        }

        Singleton<GameServerService>.Instance.AddTemparoryCommand(new AchievementListReq(), AchievementListHandler, true);
    }
    /// <summary>
    /// Responses of any other type are ignored; after replacing the data it raises the count event
    /// and then recomputes newly completed achievements.
    /// </summary>
    public void AchievementListHandler(object obj)
    {
        AchievementListRes res = obj as AchievementListRes;
        if (res == null)
        {
            return;
        }
        dicPlayerAchievement = res.dicAchievement;

        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }

        UpdateAchievementNotify();
    }
    /// <summary>
    /// Unlike the list handler, this does not call UpdateAchievementNotify, so counter changes
    /// alone do not queue new notifications.
    /// </summary>
    public void AchievementCounterHandler(object obj)
    {
        AchievementCounterRes res = obj as AchievementCounterRes;
        if (res == null)
        {
            return;
        }
        dicPlayerAchievementCounter = res.m_dicAchievementCounter;

        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }
    }
    /// <summary>
    /// A null argument leaves the current data and raises no event.
    /// </summary>
    public void UpdateAchievementFromIntegratePlayerExtendInfo(Dictionary<string, AchievementInfo> dicAchievement)
    {
        if (dicAchievement != null)
        {
            dicPlayerAchievement = dicAchievement;

            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
    }
    public void UpdateAchievementCounterFromIntegratePlayerExtendInfo(Dictionary<string, int> dicAchievementCounter)
    {
        if (dicAchievementCounter != null)
        {
            dicPlayerAchievementCounter = dicAchievementCounter;

            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
    }
    /// <summary>
    /// Applies incremental changes: each outer key is an achievement or counter id string, and each
    /// inner pair names a NotifyType with its value. For achievements, INSERT adds an empty info,
    /// DELETE removes one, and UPDATE stores the value as the status. For counters, INSERT adds 0
    /// and UPDATE sets the value. Both events fire only if a block was present. Example: outer key
    /// "1203" with pair ("UPDATE", 2) sets the status of entry "1203" to 2.
    /// </summary>
    public override void UpdateSyncData(GameServerRes res)
    {
        MutipleNotifyInfo<NotifyAchievementInfo, Int32> AchievementInfoTableInfos = res.AchievementNotifyInfo;
        bool sync = false;
        if (AchievementInfoTableInfos != null && AchievementInfoTableInfos.dicMultipleNotifyInfo != null)
        {
            sync = true;
            foreach (KeyValuePair<string, NotifyAchievementInfo> touple in AchievementInfoTableInfos.dicMultipleNotifyInfo)
            {
                int key;
                // An id that does not parse as an int skips that whole block with a warning.
                if (!Int32.TryParse(touple.Key, out key))
                {
                    Debug.LogWarning("Sync achievement data fail, can't convert id");
                    continue;
                }
                foreach (KeyValuePair<string, int> pair in touple.Value.dicNotifyInfo)
                {
                    // Enum.Parse throws ArgumentException when the inner key is not a NotifyType
                    // member name.
                    NotifyAchievementInfo.NotifyType type = (NotifyAchievementInfo.NotifyType)Enum.Parse(typeof(NotifyAchievementInfo.NotifyType), pair.Key);
                    switch (type)
                    {
                        case NotifyAchievementInfo.NotifyType.INSERT:
                            // The insert applies only when the value equals the parsed id and the
                            // id is not yet stored.
                            if (!dicPlayerAchievement.ContainsKey(pair.Value.ToString()) && key == pair.Value)
                            {
                                AchievementInfo info = new AchievementInfo();
                                info.m_iAchievementID = key;
                                dicPlayerAchievement.Add(key.ToString(), info);
                            }
                            break;
                        case NotifyAchievementInfo.NotifyType.DELETE:
                            if (dicPlayerAchievement.ContainsKey(key.ToString()) && key == pair.Value)
                            {
                                dicPlayerAchievement.Remove(key.ToString());
                            }
                            break;
                        case NotifyAchievementInfo.NotifyType.UPDATE:
                            // An UPDATE for an id not already stored is dropped; it needs an
                            // earlier INSERT or list response.
                            if (dicPlayerAchievement.ContainsKey(key.ToString()))
                            {
                                AchievementInfo info;
                                dicPlayerAchievement.TryGetValue(key.ToString(), out info);
                                if (info != null)
                                {
                                    info.m_iStatus = (short)pair.Value;
                                    //if complete to claim, send adjust event
                                    if (info.m_iStatus == (short)AchievementUtility.AchievementStatus.Ready)
                                    {
                                        // Each time a status becomes Ready through sync, the
                                        // achievement id is reported to the Adjust SDK.
                                        com.adjust.sdk.Adjust.eventStage(key);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        MutipleNotifyInfo<NotifyAchievementCounter, Int32> AchievementCounterTableInfos = res.AchievementCounterNotifyInfo;
        if (AchievementCounterTableInfos != null && AchievementCounterTableInfos.dicMultipleNotifyInfo != null)
        {
            sync = true;
            foreach (KeyValuePair<string, NotifyAchievementCounter> touple in AchievementCounterTableInfos.dicMultipleNotifyInfo)
            {
                int key;
                if (!Int32.TryParse(touple.Key, out key))
                {
                    Debug.LogWarning("Sync achievement data fail, can't convert id");
                    continue;
                }
                foreach (KeyValuePair<string, int> pair in touple.Value.dicNotifyInfo)
                {
                    Debug.Log(pair.Key + " " + pair.Value);
                    NotifyAchievementCounter.NotifyType type = (NotifyAchievementCounter.NotifyType)Enum.Parse(typeof(NotifyAchievementCounter.NotifyType), pair.Key);
                    switch (type)
                    {
                        case NotifyAchievementCounter.NotifyType.INSERT:
                            // A new counter always starts at 0; a later UPDATE in the same
                            // dictionary sets its real value.
                            if (!dicPlayerAchievementCounter.ContainsKey(pair.Value.ToString()) && key == pair.Value)
                            {
                                dicPlayerAchievementCounter.Add(key.ToString(), 0);
                            }
                            break;
                        case NotifyAchievementCounter.NotifyType.UPDATE:
                            if (dicPlayerAchievementCounter.ContainsKey(key.ToString()))
                            {
                                dicPlayerAchievementCounter[key.ToString()] = pair.Value;
                            }
                            break;
                    }
                }
            }
        }
        if (!sync)
        {
            return;
        }
        if (OnSyncDataFinished != null)
        {
            OnSyncDataFinished();
        }
        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }
    }

    /// <summary>
    /// Returns false without sending when checkAvaiable is set and the DNMTools check rejects the
    /// reward type and quantity. Otherwise it sends the request and returns true at once, so true
    /// means sent, not claimed. The result arrives later through retrieveResponse, which is called
    /// only when the response has the expected type.
    /// </summary>
    public bool RetrieveAchievementReward(ACHIEVEMENT achievement, Action<ACHIEVEMENT, Response_Result> retrieveResponse, bool checkAvaiable = true)
    {
        if (checkAvaiable && !DNMTools.CheckExcnangeValueAvaiable((ExchangeType)(byte)achievement.n_ITEMTYPE, achievement.n_QUANTITY))
        {
            return false;
        }
        // COMMISSION and COMMISSION2 achievements use the activity claim request; every other type
        // uses the plain claim request.
        if (achievement.n_CONDITION_TYPE == (short)AchievementType.COMMISSION ||
            achievement.n_CONDITION_TYPE == (short)AchievementType.COMMISSION2)
        {
            AchievementClaimActivityReq req = new AchievementClaimActivityReq();
            req.m_iAchievementID = achievement.n_ID;
            Singleton<GameServerService>.Instance.SendCommand(req, (evt) =>
            {
                AchievementClaimActivityRes result = evt.data as AchievementClaimActivityRes;
                if (result != null && retrieveResponse != null)
                {
                    retrieveResponse(achievement, result.iResultValue);
                }
            });
        }
        else
        {
            AchievementClaimReq req = new AchievementClaimReq();
            req.m_iAchievementID = achievement.n_ID;
            Singleton<GameServerService>.Instance.SendCommand(req, (evt) =>
            {
                AchievementClaimRes result = evt.data as AchievementClaimRes;
                if (result != null && retrieveResponse != null)
                {
                    retrieveResponse(achievement, result.iResultValue);
                }
            });
        }
        return true;
    }

    /// <summary>
    /// The id goes through FullToHalf before the row lookup; a missing row returns null. Cached
    /// reward values, which the server may have updated, overwrite the reward fields on the
    /// returned row.
    /// </summary>
    public ACHIEVEMENT GetAchievementData(int AchieveID)
    {
        AchieveID = ConstDataUtil.FullToHalf(AchieveID);
        ACHIEVEMENT data = ConstDataUtil.GetRowData<ACHIEVEMENT>(ConstDataTables.ACHIEVEMENT, AchieveID);
        if (data != null)
        {
            AchievementCacheData cacheData = Instance.GetAchievementCache(data.n_ID);
            if (cacheData != null)
            {
                data.n_ITEMTYPE = (int)cacheData.m_RewardType;
                data.n_QUANTITY = cacheData.m_RewardParam1;
                data.n_QUANTITY2 = cacheData.m_RewardParam2;
            }
        }
        return data;
    }

    /// <summary>
    /// A missing row is treated as NoReset; n_RESET is cast through short to the enum.
    /// </summary>
    private AchievementResetType GetAchieveResetType(int AchieveID)
    {
        ACHIEVEMENT data = ConstDataUtil.GetRowData<ACHIEVEMENT>(ConstDataTables.ACHIEVEMENT, AchieveID);
        if (data == null)
        {
            return AchievementResetType.NoReset;
        }
        return (AchievementResetType)(short)data.n_RESET;
    }

    /// <summary>
    /// Returns true at the first Ready achievement of any listed type; a null or empty array gives
    /// false.
    /// </summary>
    public bool HasAchievedReward(params AchievementType[] types)
    {
        if (types == null)
        {
            return false;
        }
        foreach (AchievementType type in types)
        {
            List<ACHIEVEMENT> listAchieve = GetSpecifyAchievement(type);
            foreach (ACHIEVEMENT achieve in listAchieve)
            {
                AchievementUtility.AchievementStatus status = Instance.GetAchievementStatus(achieve);
                if (status == AchievementUtility.AchievementStatus.Ready)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The indexer requires data.n_ID to be a cached definition. Every call refills the shared
    /// checker with the player, PVP, level, VIP, time, counter and activity-point state, and
    /// AchievementUtility.IsAchieved makes the decision. Because GetActivityPoint runs inside, each
    /// status check also walks the whole cache.
    /// </summary>
    public AchievementUtility.AchievementStatus GetAchievementStatus(ACHIEVEMENT data)
    {
        AchievementCacheData cacheData = dicCacheAchievement[data.n_ID];
        if (cacheData == null)
        {
            return AchievementUtility.AchievementStatus.Unfit;
        }
        AchievementChecker checker = staticChecker;
        checker.playerInfo = PlayerDataModule.Instance.PlayerInfoData;
        checker.playerPVPInfo = PlayerDataModule.Instance.PlayerPVPInfoData;
        checker.dicAchievedAchievement = AchievementData;
        // Reads the first condition; a definition with no non-zero conditions gets stage type 0.
        checker.stageType = cacheData.listCondition.Count > 0 ? GetStageType(cacheData.listCondition[0].m_Value) : 0;
        checker.playerLevel = ConstDataUtil.GetPlayerLevel(PlayerDataModule.Instance.PlayerInfoData.Exp, 1);
        checker.currentTime = ServerTime.Date;
        checker.vipLevel = PlayerDataModule.Instance.VIPLevel;
        checker.dicAchievementCounter = AchievementCounterData;
        checker.activityPoint = GetActivityPoint();
        checker.pvpGrade = ModuleBase<PVPModule>.Instance.GetPVPGradeByPoint(PlayerDataModule.Instance.PlayerPVPInfoData.score);
        return AchievementUtility.IsAchieved(cacheData, checker);
    }
    /// <summary>
    /// Returns the STAGE row's n_TYPE, or 0 when the id is not a stage.
    /// </summary>
    int GetStageType(int stageid)
    {
        STAGE stage = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, stageid);
        if (stage == null)
        {
            return 0;
        }
        return stage.n_TYPE;
    }
    /// <summary>
    /// Works in two passes, first filtering rows by condition type and then copying cached reward
    /// values onto those rows. Rows without a cache entry keep their table values.
    /// </summary>
    public List<ACHIEVEMENT> GetSpecifyAchievement(AchievementType type)
    {
        DataTable table = ConstDataReader.Instance.GetTable(19);
        List<ACHIEVEMENT> listAchieve = new List<ACHIEVEMENT>();
        foreach (ACHIEVEMENT achieve in table)
        {
            if (achieve.n_CONDITION_TYPE == (short)type)
            {
                listAchieve.Add(achieve);
            }
        }

        foreach (ACHIEVEMENT achievement in listAchieve)
        {
            AchievementCacheData cacheData = Instance.GetAchievementCache(achievement.n_ID);
            if (cacheData != null)
            {
                achievement.n_ITEMTYPE = (int)cacheData.m_RewardType;
                achievement.n_QUANTITY = cacheData.m_RewardParam1;
                achievement.n_QUANTITY2 = cacheData.m_RewardParam2;
            }
        }
        return listAchieve;
    }

    /// <summary>
    /// Same as the type-only overload, but the row's n_COUNT_GROUP must also equal group.
    /// </summary>
    public List<ACHIEVEMENT> GetSpecifyAchievement(AchievementType type, int group)
    {
        DataTable table = ConstDataReader.Instance.GetTable(19);
        List<ACHIEVEMENT> listAchieve = new List<ACHIEVEMENT>();
        foreach (ACHIEVEMENT achieve in table)
        {
            if (achieve.n_CONDITION_TYPE == (short)type && achieve.n_COUNT_GROUP == group)
            {
                listAchieve.Add(achieve);
            }
        }

        foreach (ACHIEVEMENT achievement in listAchieve)
        {
            AchievementCacheData cacheData = Instance.GetAchievementCache(achievement.n_ID);
            if (cacheData != null)
            {
                achievement.n_ITEMTYPE = (int)cacheData.m_RewardType;
                achievement.n_QUANTITY = cacheData.m_RewardParam1;
                achievement.n_QUANTITY2 = cacheData.m_RewardParam2;
            }
        }
        return listAchieve;
    }

    /// <summary>
    /// Filters on n_COUNT_GROUP alone, across all condition types.
    /// </summary>
    public List<ACHIEVEMENT> GetSpecifyAchievement(int group)
    {
        DataTable table = ConstDataReader.Instance.GetTable(19);
        List<ACHIEVEMENT> listAchieve = new List<ACHIEVEMENT>();
        foreach (ACHIEVEMENT achieve in table)
        {
            if (achieve.n_COUNT_GROUP == group)
            {
                listAchieve.Add(achieve);
            }
        }

        foreach (ACHIEVEMENT achievement in listAchieve)
        {
            AchievementCacheData cacheData = Instance.GetAchievementCache(achievement.n_ID);
            if (cacheData != null)
            {
                achievement.n_ITEMTYPE = (int)cacheData.m_RewardType;
                achievement.n_QUANTITY = cacheData.m_RewardParam1;
                achievement.n_QUANTITY2 = cacheData.m_RewardParam2;
            }
        }
        return listAchieve;
    }

    /// <summary>
    /// Matches n_DISPLAY against the enum value, then overlays cached rewards as the other filters
    /// do.
    /// </summary>
    public List<ACHIEVEMENT> GetAchievemetByDisplayType(DisplayType displayType)
    {
        DataTable table = ConstDataReader.Instance.GetTable(19);
        List<ACHIEVEMENT> listAchievement = new List<ACHIEVEMENT>();
        foreach (ACHIEVEMENT achieve in table)
        {
            if (achieve.n_DISPLAY == (int)displayType)
            {
                listAchievement.Add(achieve);
            }
        }

        foreach (ACHIEVEMENT achievement in listAchievement)
        {
            AchievementCacheData cacheData = Instance.GetAchievementCache(achievement.n_ID);
            if (cacheData != null)
            {
                achievement.n_ITEMTYPE = (int)cacheData.m_RewardType;
                achievement.n_QUANTITY = cacheData.m_RewardParam1;
                achievement.n_QUANTITY2 = cacheData.m_RewardParam2;
            }
        }
        return listAchievement;
    }

    /// <summary>
    /// Selects TopUp achievements whose first condition value equals vipLevel, and overlays the
    /// cached rewards in the same pass.
    /// </summary>
    public List<ACHIEVEMENT> GetVIPAchievement(int vipLevel)
    {
        List<ACHIEVEMENT> listAchievement = new List<ACHIEVEMENT>();
        DataTable table = ConstDataReader.Instance.GetTable(19);
        foreach (ACHIEVEMENT achievement in table)
        {
            if (achievement.n_CONDITION_TYPE == (short)AchievementType.TopUp && achievement.n_VALUE_1 == vipLevel)
            {
                AchievementCacheData cacheData = Instance.GetAchievementCache(achievement.n_ID);
                if (cacheData != null)
                {
                    achievement.n_ITEMTYPE = (int)cacheData.m_RewardType;
                    achievement.n_QUANTITY = cacheData.m_RewardParam1;
                    achievement.n_QUANTITY2 = cacheData.m_RewardParam2;
                }
                listAchievement.Add(achievement);
            }
        }
        return listAchievement;
    }

    /// <summary>
    /// Reads the name from ACHIEVEMENT_TIP with the same id; an unknown id gives an empty string.
    /// </summary>
    public string GetAchievementText(int achievementID)
    {
        ACHIEVEMENT_TIP achieve = ConstDataUtil.GetRowData<ACHIEVEMENT_TIP>(ConstDataTables.ACHIEVEMENT_TIP, achievementID);
        if (achieve == null)
        {
            return string.Empty;
        }
        return achieve.s_NAME;
    }
    /// <summary>
    /// nAchievementType 0 means all types. With eliminateHideItem, every display value at or above
    /// Hidden is skipped, so this depends on the enum's ordering. Activity and newcomer display
    /// types are never counted.
    /// </summary>
    public int GetAbletoRetrieveAchievement(bool eliminateHideItem = false, int nAchievementType = 0)
    {
        int count = 0;
        DataTable dataTable = ConstDataReader.Instance.GetTable("ACHIEVEMENT");
        foreach (ACHIEVEMENT achievement in dataTable)
        {
            if (achievement == null)
            {
                continue;
            }
            if (achievement.n_DISPLAY == (int)DisplayType.ActivityItem ||
                achievement.n_DISPLAY == (int)DisplayType.ActivityReward ||
                achievement.n_DISPLAY == (int)DisplayType.NewComeReward)
            {
                continue;
            }
            if (nAchievementType != 0 && achievement.n_CONDITION_TYPE != nAchievementType)
            {
                continue;
            }
            if (eliminateHideItem && achievement.n_DISPLAY >= (int)DisplayType.Hidden)
            {
                continue;
            }
            AchievementUtility.AchievementStatus state = GetAchievementStatus(achievement);
            if (state == AchievementUtility.AchievementStatus.Ready)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Adds m_RewardParam1 of every ActivityItem definition whose counter has reached m_Count.
    /// Example: two ActivityItem entries on counter 7 needing 5 and 10, each worth 20, with counter
    /// 7 at 8, give 20.
    /// </summary>
    public int GetActivityPoint()
    {
        int activityPoint = 0;
        foreach (KeyValuePair<int, AchievementCacheData> pair in dicCacheAchievement)
        {
            if (pair.Value.m_Display != (short)DisplayType.ActivityItem)
            {
                continue;
            }
            int counterValue = 0;
            //Since activity counter point use separate counter id, no need to check by achievement id
            if (AchievementCounterData.TryGetValue(pair.Value.m_CountID.ToString(), out counterValue) && counterValue >= pair.Value.m_Count)
            {
                activityPoint += pair.Value.m_RewardParam1;
            }
        }
        return activityPoint;
    }

    /// <summary>
    /// Returns null when the ID is not cached.
    /// </summary>
    public AchievementCacheData GetAchievementCache(int AchievementID)
    {
        AchievementCacheData cacheData = null;
        if (dicCacheAchievement.TryGetValue(AchievementID, out cacheData))
        {
            return cacheData;
        }
        return null;
    }
    /// <summary>
    /// Overwrites the reward fields of cached definitions with the server's values, then hands the
    /// cache to AchievementUtility again. An empty list logs a warning and leaves the cache as it
    /// was. Each ConstDataID must already be a cached definition.
    /// </summary>
    void UpdateAchievementDataDBHandler(object obj)
    {
        AchievementDataDBRes res = obj as AchievementDataDBRes;
        if (res == null)
        {
            return;
        }
        if (res.listAchievementDataCache.Count <= 0)
        {
            Debug.LogWarning("listAchievementDataCache is Empty!!!");
            return;
        }
        foreach (AchievementDataDBCache cache in res.listAchievementDataCache)
        {
            AchievementCacheData cacheData = GetAchievementCache(cache.ConstDataID);
            cacheData.m_RewardType = cache.m_RewardType;
            cacheData.m_RewardParam1 = cache.m_RewardParam1;
            cacheData.m_RewardParam2 = cache.m_RewardParam2;
        }
        AchievementUtility.SetCacheData(dicCacheAchievement);
    }
    /// <summary>
    /// Reocrd this achievement has been done but not claim reward
    /// </summary>
    public void NotifyAchievementDone(int achievementID)
    {
        // Keeps the list free of duplicates.
        if (!listAchievementNotify.Contains(achievementID))
        {
            listAchievementNotify.Add(achievementID);
        }
    }
    /// <summary>
    /// Returns the list itself, so callers see and share later additions and removals.
    /// </summary>
    public List<int> GetAchievementNotify
    {
        get
        {
            return listAchievementNotify;
        }
    }
    public void RemoveNotifyAchievement(int achievementID)
    {
        if (listAchievementNotify.Contains(achievementID))
        {
            listAchievementNotify.Remove(achievementID);
        }
    }
    public void ClearAchievementNotify()
    {
        listAchievementNotify.Clear();
    }

    /// <summary>
    /// Rows with n_VISIBLE_CHECK 0 are skipped, and nAchievementType 0 means all types. Unlike
    /// GetAbletoRetrieveAchievement, activity and hidden display types are not excluded.
    /// </summary>
    public List<int> GetAchievedAchievementList(int nAchievementType = 0)
    {
        List<int> returnList = new List<int>();
        DataTable dataTable = ConstDataReader.Instance.GetTable("ACHIEVEMENT");
        foreach (ACHIEVEMENT achievement in dataTable)
        {
            if (achievement == null || achievement.n_VISIBLE_CHECK == 0)
            {
                continue;
            }
            if (nAchievementType != 0 && achievement.n_CONDITION_TYPE != nAchievementType)
            {
                continue;
            }
            AchievementUtility.AchievementStatus state = GetAchievementStatus(achievement);
            if (state == AchievementUtility.AchievementStatus.Ready)//Reach for claim
            {
                returnList.Add(achievement.n_ID);
            }
        }
        return returnList;
    }

    /// <summary>
    /// Ids that are now Ready but missing from the saved list are queued, and the saved list is
    /// then replaced and persisted, so each id is queued only once. Example: saved [101, 102], now
    /// ready [102, 103] queues 103, and [102, 103] is saved. If the saved list is null, every ready
    /// id is queued. Ids that stop being ready stay queued.
    /// </summary>
    public void UpdateAchievementNotify()
    {
        List<int> newList = GetAchievedAchievementList();
        foreach (var item in newList)
        {
            if (PlayerDataModule.Instance.LocalData.AchievementList == null || !PlayerDataModule.Instance.LocalData.AchievementList.Contains(item))
            {
                NotifyAchievementDone(item);
            }
        }
        PlayerDataModule.Instance.LocalData.AchievementList = newList;
        PlayerDataModule.Instance.SaveLocalData();
        if (AchievementNotify != null)
        {
            AchievementNotify.Invoke();
        }
    }
}
