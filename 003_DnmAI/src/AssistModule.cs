/*
 * Client-side state for cooperative raid battles. It holds the activity definitions and the raid
 * list, and it works out the spirit (raid point) pool from server time. It sends the server
 * requests that start, end, give up, ask for help on and retrieve raids, and it handles their
 * replies. The list comes either in one piece through FirstUpdateAssistBattleData or from
 * AssistBattleListRes through the handler that Initialize registers, and many changes are
 * signalled through OnListChanged. OnOneMinuteTimer prunes expired raids. Starting a raid stores
 * an AssistInfo in SaveDataMgr before the battle scene is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnevia.Common;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Assist;
using DivinaMProtocol.Battle;

public class AssistModule : ModuleBase<AssistModule>, INotifyCounter
{
    public event System.Action NotifyCountChangedEvent;
    private byte _useSpirit = 1;//要使用的lifepoint，预设值为1，没有改变UI状态按钮因为进入战斗的时候会改掉

    /// <summary>
    /// These values are read from constant data on every access. RecorverSpiritTime uses this one
    /// as the number of Unix-timestamp seconds needed to recover one point.
    /// </summary>
    public int CoordinationRecorverTime { get { return ConstDataUtil.GetIVariable("RAIDPOINT_RESTORE", 1800); } }
    /// <summary>
    /// The minimum gap in seconds between list refreshes. Both IsAssistBattleListUpdated and
    /// UpdateAssistBattleList compare against it.
    /// </summary>
    public int UpdateListRequestInterval { get { return ConstDataUtil.GetIVariable("RAID_INVITE_CD", 180); } }
    
    /// <summary>
    /// Convert.ToSByte throws OverflowException if the configured limit falls outside -128..127.
    /// </summary>
    public sbyte CoordinationSpiritMax { get { return System.Convert.ToSByte(ConstDataUtil.GetIVariable("RAIDPOINT_LIMIT", 5)); } }

    public int PriceForRecoverySpirit { get { return System.Convert.ToInt32(ConstDataUtil.GetIVariable("RAID_RECUPERATE_COST", 1)); } }
   
    /// <summary>
    /// Reports zero until a raid list has arrived.
    /// </summary>
    public int NotifyCount { get { return AssistBattleList != null ? AssistBattleList.Count : 0; } }

    //回复后真正总体力
    public int AssistSpirit
    {
        // Adds the points that DNMTools.ComputeRecorverPoint reports since CoordinationUpdateTime
        // to the stored value and caps the sum at the maximum. With stored 2, 2 recovered and max
        // 5 the result is 4. With stored 4 and 3 recovered it is 5.
        get
        {
            int currentSpirit = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationSpirit;
            if (currentSpirit >= CoordinationSpiritMax)
                return CoordinationSpiritMax;
            int recorverPoint = DNMTools.ComputeRecorverPoint(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationUpdateTime, CoordinationRecorverTime, CoordinationSpiritMax);
            int totalPoint = currentSpirit + recorverPoint;
            if (totalPoint >= CoordinationSpiritMax)
                return CoordinationSpiritMax;
            return totalPoint;
        }
    }

    public int RecorverSpiritTime
    {
        get
        {
            // Reports zero when the pool is full, or when the stored update time is not in the
            // past. Otherwise it returns the time left in the current recovery cycle. With an
            // interval of 1800 and 4000 seconds elapsed, 4000 % 1800 = 400, so 1400 is returned.
            if (AssistSpirit >= CoordinationSpiritMax)
                return 0;
            int timeSpan = ServerTime.UnixTimeStamp - ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationUpdateTime;
            if (timeSpan <= 0)
                return 0;
            return CoordinationRecorverTime - (timeSpan % CoordinationRecorverTime);
        }
    }
    public int AssistBattleBuffID
    {
        get
        {
            // Only spirit amounts 2 to 5 map to a buff. Any other amount, including the default of
            // 1, gives 0.
            switch (UseSpirit)
            {
                case 2:
                    return ConstDataUtil.GetIVariable("RAID_BUFF1", 385000);
                case 3:
                    return ConstDataUtil.GetIVariable("RAID_BUFF2", 385001);
                case 4:
                    return ConstDataUtil.GetIVariable("RAID_BUFF3", 385002);
                case 5:
                    return ConstDataUtil.GetIVariable("RAID_BUFF4", 385003);
                default:
                    return 0;
            }
        }
    }

    public string PurchaseSpiritUIMessage
    {
        get {
            return ConstDataUtil.GetUIText(991,
                                           new object[] { ModuleBase<AssistModule>.Instance.AssistSpirit, ModuleBase<AssistModule>.Instance.CoordinationSpiritMax });
        }
    }

    private int lastUpdateAssistBattleListTime = 0;
    /// <summary>
    /// Stays true through the last second of the interval. If the last refresh was at 1000 and the
    /// interval is 180, the list counts as fresh up to 1180. UpdateAssistBattleList, which uses a
    /// strict greater-than, sends its next request at 1181.
    /// </summary>
    public bool IsAssistBattleListUpdated { get { return lastUpdateAssistBattleListTime + UpdateListRequestInterval >= ServerTime.UnixTimeStamp; } }

    public System.Action OnListChanged;

    private List<AssistActivityData> listAssistActivity;
    public List<AssistActivityData> AssistActivityList { get { return listAssistActivity; } }

    private List<AssistBattle> listAssistBattle;
    public List<AssistBattle> AssistBattleList { get { return listAssistBattle; } }

    private AssistBattle triggeredAssistBattle;
    public AssistBattle TriggeredAssistBattle
    {
        get { return triggeredAssistBattle; }
        // A non-null raid is added to the list only when the list holds no raid the player owns.
        // Assigning null clears just the field. Neither case raises OnListChanged.
        set {
            triggeredAssistBattle = value;
            if (triggeredAssistBattle != null) {
                if (FindMyAssistBattle() == null) {
                    if (listAssistBattle == null) {
                        listAssistBattle = new List<AssistBattle>();
                    }
                    listAssistBattle.Add(triggeredAssistBattle);
                }
            }
        }
    }

    public byte UseSpirit { get { return _useSpirit; } }

    public bool IsAssistBattleFoundFXOpen { get; private set;}

    public override void Startup()
    {}

    public override void Initialize()
    {
        // The handler gets the pushed object and casts it to AssistBattleListRes itself.
        RegisterCommandHandler<AssistBattleListReq>(UpdateAssistBattlehandler);
    }

    /// <summary>
    /// Drops raids owned by other players whose owner has no friend data. Null entries and the
    /// player's own raid stay. Removals are collected first because removing from a List&lt;T&gt;
    /// during foreach makes the enumerator throw. OnListChanged is not raised.
    /// </summary>
    public void RemoveInvalidAssistBattle() {
        if (listAssistBattle == null) {
            return;
        }
        List<AssistBattle> removeQueue = new List<AssistBattle>();
        foreach (var b in listAssistBattle) {
            if (b == null) {
                continue;
            }
            if (b.m_IamOwner) {
                continue;
            }
            if (ModuleBase<SocialModule>.Instance.GetFriendData(b.m_Owner) == null) {
                removeQueue.Add(b);
            }
        }
        foreach (var item in removeQueue) {
            listAssistBattle.Remove(item);
        }
    }

    /// <summary>
    /// A linear scan that returns the first raid whose owner matches, or null if there is no list
    /// or no match.
    /// </summary>
    public AssistBattle FindAssistBattle(long ownerID)
    {
        if (listAssistBattle == null)
            return null;
        foreach (AssistBattle item in listAssistBattle)
        {
            if (item.m_Owner == ownerID)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first raid marked as owned by the player. Several callers use this as the
    /// player's single raid.
    /// </summary>
    public AssistBattle FindMyAssistBattle()
    {
        if (listAssistBattle == null)
            return null;
        foreach (AssistBattle item in listAssistBattle)
        {
            if (item.m_IamOwner)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches the activity ID, which callers take from a raid's m_ID. It returns null if the
    /// activity list has not arrived.
    /// </summary>
    public AssistActivityData FindAssistActivity(int ID)
    {
        if (listAssistActivity == null)
            return null;
        foreach (AssistActivityData item in listAssistActivity)
        {
            if (item.m_iAssistID == ID)
            {
                return item;
            }
        }
        return null;
    }

    public bool IsAssistBattleOverTime(AssistBattle battle) {
        if (battle == null) {
            return false;
        }
        // Strictly later than the expiry, so a raid is still valid at its exact expire second. A
        // null raid counts as not expired.
        if (ServerTime.UnixTimeStamp > battle.m_ExpireTime) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the caller's list references as they are. It raises no event and does not touch the
    /// refresh timestamp, so UpdateAssistBattleList can still request a fresh list right after.
    /// </summary>
    public void FirstUpdateAssistBattleData(List<AssistActivityData> activityData, List<AssistBattle> assistBattle)
    {
        listAssistActivity = activityData;
        listAssistBattle = assistBattle;
    }

    public void UpdateAssistBattlehandler(object obj) {
        AssistBattleListRes data = obj as AssistBattleListRes;
        if (data == null)
            return;

        // Replaces the whole list with the server's list, including any raid that
        // TriggeredAssistBattle added earlier.
        listAssistBattle = data.listAssistBattle;
        if (listAssistBattle != null) {
            // If any raid from another player has an owner with no friend data, the friend list is
            // requested once and the scan stops. The raids themselves are kept here, unlike in
            // RemoveInvalidAssistBattle.
            foreach (var b in listAssistBattle) {
                if (b == null) {
                    continue;
                }
                if (b.m_IamOwner) {
                    continue;
                }
                if (ModuleBase<SocialModule>.Instance.GetFriendData(b.m_Owner) == null) {
                    ModuleBase<SocialModule>.Instance.GetFriendList();
                    break;
                }
            }
            // The comparer puts the player's own raid first. The others go by earliest expiry. The
            // comparer does not check null entries.
            listAssistBattle.Sort(
                    (AssistBattle x, AssistBattle y) => {
                        if (x.m_IamOwner && !y.m_IamOwner) {
                            return -1;
                        }
                        if (y.m_IamOwner && !x.m_IamOwner) {
                            return 1;
                        }
                        return x.m_ExpireTime - y.m_ExpireTime;
                    }
                );
            if (NotifyCountChangedEvent != null)
            {
                NotifyCountChangedEvent();
            }
        }
        // The timestamp is updated even when the response carries no list, so further requests
        // wait a full interval.
        lastUpdateAssistBattleListTime = ServerTime.UnixTimeStamp;
        if (OnListChanged != null) {
            OnListChanged();
        }

        // Runs after the listeners are notified. An expired raid owned by the player triggers a
        // give-up request, and the list changes again once that reply succeeds.
        AssistBattle myBattle = FindMyAssistBattle();
        if (myBattle != null) {
            if (IsAssistBattleOverTime(myBattle)) {
                GiveUp();
            }
        }
    }

    public void UpdateAssistBattleList() {
        // Does nothing while no activity is running. It passes no callback, so the reply reaches
        // the module only through the handler registered in Initialize.
        if (IsAnyActiveActivity() == false) {
            return;
        }
        if (ServerTime.UnixTimeStamp > lastUpdateAssistBattleListTime + UpdateListRequestInterval) {
            AssistBattleListReq req = new AssistBattleListReq();
            Singleton<GameServerService>.Instance.SendCommand(req, null);
        }
    }

    public bool IsAnyActiveActivity() {
        if (listAssistActivity == null) {
            return false;
        }
        foreach (var item in listAssistActivity) {
            if (item == null) {
                continue;
            }
            if (IsActive(item)) {
                return true;
            }
        }
        return false;
    }

    public bool IsActive(ActivityBase activity)
    {
        System.DateTime now = ServerTime.Date;
        // A negative begin or end time marks the activity as unscheduled, and it is never active.
        if (activity.m_iBeginTime < 0 || activity.m_iEndTime < 0)
        {
            return false;
        }

        int year, month, day, hour;
        ActivityMethod.ConstDataTimeToRealDay(activity.m_iBeginTime, out year, out month, out day, out hour);
        System.DateTime beginDate = new System.DateTime(year, month, day, hour, 0, 0);

        int year2, month2, day2, hour2;
        ActivityMethod.ConstDataTimeToRealDay(activity.m_iEndTime, out year2, out month2, out day2, out hour2);
        System.DateTime endDate = new System.DateTime(year2, month2, day2, hour2, 0, 0);

        // Begin is inclusive and end is exclusive, at hour precision. With a begin of 10:00 and an
        // end of 18:00, 10:00 counts as active and 18:00 does not.
        if (ServerTime.Date >= beginDate && ServerTime.Date < endDate)
        {
            return true;
        }
       
        return false;
    }

    public void AssistBattleHelp(System.Action<int> callbackFunc) {
        // With an empty help list nothing is sent and callbackFunc is never called.
        if (ModuleBase<SocialModule>.Instance.AssistHelpList.Count > 0) {
            AssistBattleHelpReq req = new AssistBattleHelpReq();
            foreach (var item in ModuleBase<SocialModule>.Instance.AssistHelpList) {
                req.listRequireAssister.Add(item.m_nPlayerID);
            }
            Singleton<GameServerService>.Instance.SendCommand(req, delegate(ServerServiceEvent evt) {
                if (evt.data != null && evt.data is AssistBattleHelpRes) {
                    AssistBattleHelpRes res = evt.data as AssistBattleHelpRes;
                    // Only a success marks the player's own raid as having asked for help and
                    // shows text 552. The callback below gets the result code for any
                    // AssistBattleHelpRes, including failures.
                    if(res.iResultValue == Response_Result.success_HelpSent) {
                        foreach (var item in listAssistBattle) {
                            if (item.m_IamOwner) {
                                item.m_RequiredHelp = true;
                                break;
                            }
                        }
                        DNMTools.ShowMessage(ConstDataUtil.GetUIText(552));
                        if (OnListChanged != null) {
                            OnListChanged();
                        }
                    }
                    if (callbackFunc != null) {
                        callbackFunc((int)res.iResultValue);
                    }
                }
            });
        }
    }

    public void RetrieveFinderPoint() {
        AssistBattleFinderRetrieveReq req = new AssistBattleFinderRetrieveReq();
        Singleton<GameServerService>.Instance.SendCommand(req, delegate(ServerServiceEvent evt) {
            if (evt.data != null && evt.data is AssistBattleFinderRetrieveRes) {
                AssistBattleFinderRetrieveRes res = evt.data as AssistBattleFinderRetrieveRes;
                if (res.iResultValue == Response_Result.success_FinderRetrieve) {
                    foreach (var item in listAssistBattle) {
                        if (item.m_IamOwner) {
                            // The break right after Remove matters, because continuing a foreach
                            // over a List<T> after changing it would throw.
                            listAssistBattle.Remove(item);
                            if (OnListChanged != null) {
                                OnListChanged();
                            }
                            break;
                        }
                    }
                }
            }
        });
    }

    public void GiveUp() {
        AssistBattleGiveupReq req = new AssistBattleGiveupReq();
        // The result arrives in ReceiveAssistBattleGiveUpRes. The own raid is removed locally only
        // after the server confirms.
        Singleton<GameServerService>.Instance.SendCommand(req, ReceiveAssistBattleGiveUpRes);
    }

    public void ReceiveAssistBattleGiveUpRes(ServerServiceEvent evt) {
        if (evt.data != null && evt.data is AssistBattleGiveupRes) {
            AssistBattleGiveupRes res = evt.data as AssistBattleGiveupRes;
            if(res.iResultValue == Response_Result.success_Giveup) {
                var battle = FindMyAssistBattle();
                if (battle != null) {
                    listAssistBattle.Remove(battle);
                    if (OnListChanged != null) {
                        OnListChanged();
                    }
                }
            } else {
                DNMTools.ShowMessage(ConstDataUtil.GetMessage((int)res.iResultValue));
            }
        }
    }

    public void AssistBattleOnChallenge(AssistBattle battle) {
        if(battle == null) {
            return;
        }
        // Looks up the activity from the raid, then the stage from the activity. It stops silently
        // if either is missing or if DNMTools.CheckActionPointBeforeClickStage rejects the stage
        // cost.
        var activity = FindAssistActivity(battle.m_ID);
        if (activity == null) {
            return;
        }
        var stageItem = ModuleBase<WorldModule>.Instance.FindStageByID(activity.m_iStageID);
        if (stageItem == null) {
            return;
        }
        if (DNMTools.CheckActionPointBeforeClickStage(stageItem.Cost) == false) {
            return;
        }
        // The prepare info carries the raid owner's ID into the comrade selection page, which
        // opens next.
        var prepareInfo = new BattlePrepareInfo();
        prepareInfo.party = ModuleBase<PartyModule>.Instance.SelectedParty.Clone();
        prepareInfo.type = BattleType.ASSIST;
        prepareInfo.stage = stageItem;
        prepareInfo.AssistOwnerID = battle.m_Owner;
        Singleton<UIManager>.Instance.OpenNextPage(UIName.ComradeList, prepareInfo);
    }

    public void SendAssistBattleStartToServer(long assistOwner, long comradeIdentify, byte useSpirit, int expireTime) {
        AssistBattleStartReq req = new AssistBattleStartReq();
        req.m_AssistOwner = assistOwner;
        req.m_iComradeIdentify = comradeIdentify;
        req.m_iSpiritAmount = useSpirit;
        req.m_iBattleExpireTime = expireTime;
        // BattleModule.CurrentBattleInfo and its party must already be set when this is called,
        // because the group index is read from them.
        req.m_SelectGroupIndex = ModuleBase<BattleModule>.Instance.CurrentBattleInfo.party.GroupIndex;
        Singleton<GameServerService>.Instance.SendCommand(req, ReceiveAssistBattleStartRes);
    }

    public void ReceiveAssistBattleStartRes(ServerServiceEvent evt) {
        if (evt.data != null && evt.data is AssistBattleStartRes) {
            AssistBattleStartRes res = evt.data as AssistBattleStartRes;
            if (res.iResultValue == Response_Result.success_AssistBattleStart) {
                foreach (var item in listAssistBattle) {
                    // The raid is matched by the owner ID echoed in the response. Every matching
                    // entry in the list goes through this block.
                    if (item.m_Owner == res.m_AssistOwner) {
                        int remainHp = item.m_RemainHP;
                        AssistActivityData assist = ModuleBase<AssistModule>.Instance.FindAssistActivity(item.m_ID);
                        if (assist != null) {
                            int stageID = assist.m_iStageID;
                            int bossID = assist.m_iBossID;
                            // The boss is looked up before any ID is validated. A missing MOB_DATA
                            // row returns without a message.
                            MOB_DATA mob = ConstDataUtil.GetRowData<MOB_DATA>(ConstDataTables.MOB_DATA, ConstDataUtil.FullToHalf(assist.m_iBossID));
                            if (mob == null) {
                                return;
                            }
                            // The boss stats are scaled to this raid's level along the activity's
                            // curves by CalculateMobData. The remaining HP, however, comes
                            // straight from the server's raid entry.
                            int atk = ModuleBase<AssistModule>.Instance.CalculateMobData(mob.n_ATK, assist.m_iMaxAtk, assist.m_fAtkCurve, item.m_Level, assist.m_iMaxLevel);
                            int def = ModuleBase<AssistModule>.Instance.CalculateMobData(mob.n_DEF, assist.m_iMaxDef, assist.m_fDefCurve, item.m_Level, assist.m_iMaxLevel);
                            int maxHp = ModuleBase<AssistModule>.Instance.CalculateMobData(mob.n_HP, assist.m_iMaxHP, assist.m_fHPCurve, item.m_Level, assist.m_iMaxLevel);
                            if (stageID <= 0) {
                                DNMTools.ShowMessage(string.Format("!!!Error StageID <= {0}!!!", stageID));
                                return;
                            }
                            if (bossID <= 0) {
                                DNMTools.ShowMessage(string.Format("!!!Error BossID <= {0}!!!", bossID));
                                return;
                            }
                            if (remainHp <= 0) {
                                DNMTools.ShowMessage(string.Format("!!!Error RemainHP <= {0}!!!", remainHp));
                                return;
                            }
                            if (res.m_AssistOwner <= 0) {
                                DNMTools.ShowMessage(string.Format("!!!Error AssistOwner <= {0}!!!", res.m_AssistOwner));
                                return;
                            }
                            // All battle inputs are stored in SaveDataMgr before the save data is
                            // initialised for the stage and the battle scene load is requested.
                            ModuleBase<SaveDataMgr>.Instance.m_AssistInfo = new AssistInfo() {
                                m_nBossID = bossID,
                                m_nRemainHP = remainHp,
                                m_nStageID = stageID,
                                m_AssistOwner = item.m_Owner,
                                m_nAtk=atk,
                                m_nDef=def,
                                m_nMaxHP=maxHp
                            };
                            ModuleBase<SocialModule>.Instance.MarkComradeBeUsed(res.m_iComradeIdentify);  
                            STAGE curr_stage = ConstDataReader.Instance.GetRowByFullID<STAGE>(stageID);
                            if (curr_stage != null)
                            {
								SCENE curr_scene = ConstDataUtil.GetRowData<SCENE>(curr_stage.n_SCENE_ID_1);
								if (curr_scene != null && curr_scene.n_RUN1_TYPE == 4) //時間限制戰
									ModuleBase<BattleModule>.Instance.BattleLimitTime = curr_scene.n_RUN1_VALUE3;
							}
                            ModuleBase<SaveDataMgr>.Instance.InitSaveData(stageID);
                            Singleton<UIManager>.Instance.LoadScene("6Battle3DScene", true);
                        }
                    }
                }
            }
            else if (res.iResultValue == Response_Result.err_AssistRetrieve_BossDead) {
                // On this error the player's own raid is kept but shown as defeated, with HP zero,
                // while another player's raid is dropped. The owner ID comes from the current
                // battle info, not from the response.
                AssistBattle battle = FindAssistBattle(ModuleBase<BattleModule>.Instance.CurrentBattleInfo.AssistOwnerID);
                if (battle != null) {
                    if (battle.m_IamOwner) {
                        battle.m_RemainHP = 0;
                    } else {
                        listAssistBattle.Remove(battle);
                        if (OnListChanged != null) {
                            OnListChanged();
                        }
                    }
                }
                // Both error branches show a message and then return to the main page.
                DNMTools.ShowMessage((int)Response_Result.err_AssistBattle_BattleNotExist);
                Singleton<UIManager>.Instance.OpenNewPage(UIName.Main, null, true);
            }
            else if (res.iResultValue == Response_Result.err_AssistBattle_BattleNotExist) {
                // If the raid no longer exists, the player's own raid is given up on the server,
                // which removes it locally on success. Another player's raid is removed at once.
                AssistBattle battle = FindAssistBattle(ModuleBase<BattleModule>.Instance.CurrentBattleInfo.AssistOwnerID);
                if (battle != null) {
                    if (battle.m_IamOwner) {
                        GiveUp();
                    } else {
                        listAssistBattle.Remove(battle);
                        if (OnListChanged != null) {
                            OnListChanged();
                        }
                    }
                }
                DNMTools.ShowMessage((int)res.iResultValue);
                Singleton<UIManager>.Instance.OpenNewPage(UIName.Main, null, true);
            }
        }
    }

    public void SendAssistBattleEndToServer(long assistOwner, int nHurtHP, bool bWin)
    {
        ModuleBase<SaveDataMgr>.Instance.SaveOldExpAndGold();
        AssistBattleEndReq req = new AssistBattleEndReq();
        req.m_AssistOwner = assistOwner;
        req.m_DealHP = nHurtHP;
        req.m_bWinTheMatch = bWin;
        Singleton<GameServerService>.Instance.SendCommand(req, ReceiveAssistBattleEndRes);
    }

    public void ReceiveAssistBattleEndRes(ServerServiceEvent evt)
    {
        if (evt.data != null && evt.data is AssistBattleEndRes) {
            AssistBattleEndRes res = (AssistBattleEndRes)evt.data;
            if (res.iResultValue == Response_Result.success_AssistBattleEnd) {
                if (res.ItemNotifyInfo != null)
                {
                    ModuleBase<SaveDataMgr>.Instance.DropItem = res.ItemNotifyInfo.dicMultipleNotifyInfo;
                }
                if (res.CardNotifyInfo != null)
                {
					ModuleBase<SaveDataMgr>.Instance.DropCard = res.CardNotifyInfo.dicMultipleNotifyInfo;
                }
                
                // The old entry is replaced with the updated raid from the response, or just
                // removed if the response has none. The break keeps the modified list from being
                // enumerated further. OnListChanged is not raised here.
                foreach (var item in listAssistBattle) {
                    if (item.m_Owner == res.m_AssistOwner) {
                        listAssistBattle.Remove(item);
                        if (res.m_AssistBattle != null) {
                            listAssistBattle.Add(res.m_AssistBattle);
                        }
                        break;
                    }
                }
                // The result popup gets the win flag and the kill, damage and found points from
                // the server, not values computed on the client.
                var uiData = new BattleResultUIData();
                uiData.bWin = res.m_bWin;
                uiData.killPoints = res.m_iKillPoint;
                uiData.hurtPoints = res.m_iDamagePoint;
                uiData.findPoints = res.m_iFoundPoint;
                Singleton<UIManager>.Instance.Popup(UIName.Battle_Result, uiData, false, false, false);
            }
        }
    }

    public void ShowAssistBattleFoundFx() {
        if (triggeredAssistBattle == null) {
            return;
        }
        // The flag stays set until CloseAssistBattleFoundFx runs. Closing clears the triggered
        // raid but leaves it in the raid list.
        IsAssistBattleFoundFXOpen = true;
        Singleton<UIManager>.Instance.Popup(UIName.AssistBattle_Found, triggeredAssistBattle, false, false, false);
    }

    public void CloseAssistBattleFoundFx() {
        triggeredAssistBattle = null;
        IsAssistBattleFoundFXOpen = false;
    }

    public void SetUseSpirit(byte value) {
        // Clamps the amount to the range from 1 to AssistSpirit. A value of 0 becomes 1, and a
        // value of 4 with only 2 spirit becomes 2. If AssistSpirit is 0, the second clamp lowers
        // the value to 0.
        if (value <= 0) {
            value = 1;
        }
        if (value > AssistSpirit) {
            value = (byte)AssistSpirit;
        }
        _useSpirit = value;
    }

    public int CalculateMobData(int baseAttr, int maxAttr, float attrCurve, int currentLevel, int maxLevel) {
        // A max level of 1 or less gives 0 rather than the base value. This also keeps the
        // division below from dividing by zero.
        if (maxLevel <= 1) {
            return 0;
        }
        int attrRange = maxAttr - baseAttr;
        float levelRange = (float)(currentLevel - 1) / (float)(maxLevel - 1);
        // Interpolates from base to max along a power curve and truncates toward zero. With base
        // 100, max 500, curve 2, level 3 and max level 5: (3-1)/(5-1) = 0.5, 0.5^2 = 0.25, and 100
        // + 400*0.25 = 200. Level 1 gives the base value and the max level gives the max value.
        return baseAttr + (int)(attrRange * System.Math.Pow(levelRange, attrCurve));
    }

    public void OnOneMinuteTimer() {
        if (listAssistBattle == null) {
            return;
        }
        AssistBattle mine = FindMyAssistBattle();
        if (mine != null) {
            // The give-up request only goes out here. The RemoveAll below also drops the player's
            // own expired raid at once, so when the give-up reply succeeds it finds nothing left
            // to remove.
            if (IsAssistBattleOverTime(mine)) {
                GiveUp();
            }
        }
        if (listAssistBattle != null
            && listAssistBattle.RemoveAll(x => {
                return IsAssistBattleOverTime(x);
            }) > 0) {
            if (OnListChanged != null) {
                OnListChanged();
            }
        }
    }
}
