/*
 * Keeps the client's copy of the logged-in player's profile, PVP state and per-player local
 * settings, and keeps them current from server messages. Initialize registers handlers for login,
 * player creation, bundled series replies, cheat codes and time sync. A successful login or
 * creation reply installs the PlayerInfo through UpdatePlayerInfo, which loads the PlayerLocalData
 * record keyed by the invite code and recomputes level and VIP data. After that, UpdateSyncData
 * applies each response's field-by-field notifications and raises change events, while the series
 * handlers pass their bundled parts on to other modules. PVP challenge points regenerate lazily
 * whenever PlayerPVPInfoData is read, and local data is written back by SaveLocalData and Dispose.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Player;

/// <summary>
/// Per-player client state persisted as JSON through LocalDataUtil. SaveLocalData stores it under
/// the invite code's string form, and UpdatePlayerInfo reads it back from there. Each JsonName
/// attribute fixes the short key a field is written under, so changing a key leaves that field
/// unread in records already saved.
/// </summary>
[System.Serializable]
public class PlayerLocalData
{
    /// <summary>
    /// Storage key under which UpdatePlayerInfo saves the current invite code itself. This is
    /// separate from the record, which is keyed by the code's value.
    /// </summary>
    public static string inviteCode = "INVITE_CODE";

    [JsonFx.Json.JsonName("a")]
    public Dictionary<string, bool> CardLockStatus;
    [JsonFx.Json.JsonName("b")]
    public int PVPRank;
    [JsonFx.Json.JsonName("c")]
    public List<int> AchievementList;
    [JsonFx.Json.JsonName("d")]
    public Dictionary<string, short> GalleryFragment;
    [JsonFx.Json.JsonName("e")]
    public int GalleryUpdateTime;

    [JsonFx.Json.JsonName("h")]
    public System.DateTime LastShowMainTime;
    [JsonFx.Json.JsonName("k")]
    public List<long> MailReadMark;
    [JsonFx.Json.JsonName("l")]
    public Dictionary<string, bool> DramaPlayedStatus;
    [JsonFx.Json.JsonName("m")]
    public byte SelectedParty;
    [JsonFx.Json.JsonName("n")]
    public int PVPLastMatchTime;
    [JsonFx.Json.JsonName("o")]
    public int PVPRivalListExpiretime;
    [JsonFx.Json.JsonName("p")]
    public List<RivalInfo> listRivalList;
    [JsonFx.Json.JsonName("q")]
    public List<bool> PartySkillStatus;
    [JsonFx.Json.JsonName("r")]
    public StoreKitTransaction LastStoreTransaction;
    [JsonFx.Json.JsonName("s")]
    public int LastWorldID;
    [JsonFx.Json.JsonName("t")]
    public int LastSceneID;
    [JsonFx.Json.JsonName("u")]
    public int LastAreaID;
    [JsonFx.Json.JsonName("v")]
    public Dictionary<string, short> CardGetStatus;
    [JsonFx.Json.JsonName("w")]
    public Dictionary<string, int> TutorialStatus;
    [JsonFx.Json.JsonName("x")]
    public Dictionary<string, short> CardListPanelSortType;
    [JsonFx.Json.JsonName("y")]
    public Dictionary<string, short> ItemListPanelSortType;
    [JsonFx.Json.JsonName("z")]
    public List<long> newCardUIDList;
    [JsonFx.Json.JsonName("a1")]
    public List<long> newItemUIDList;
    [JsonFx.Json.JsonName("a2")]
    public Dictionary<string, bool> ItemLockStatus;
    [JsonFx.Json.JsonName("tr")]
    public int LastTreasureInvestigateTime;
    [JsonFx.Json.JsonName("b1")]
    public Dictionary<string, short> ItemGetStatus;
    [JsonFx.Json.JsonName("b2")]
    public StoreKitProduct LastStoreItem;
    /// <summary>
    /// Holds ids added by CheckWorkShopItemIsNew after conversion through ConstDataUtil.HalfToFull.
    /// It is null in a new record and is created on the first add.
    /// </summary>
    [JsonFx.Json.JsonName("b3")]
    public List<long> newWorkShopItemList;
    [JsonFx.Json.JsonName("c1")]
    public int nowPVPSeasonID;
    [JsonFx.Json.JsonName("d1")]
    public bool nowNewComerAttendBook;
}

/// <summary>
/// Holds the server-sent PlayerInfo and PlayerPVPInfo plus the derived level row and VIP info. The
/// derived values change only through UpdatePlayerLevel and UpdateVIPLevel, which compare against
/// the previous level and do nothing when it is unchanged.
/// </summary>
public class PlayerDataModule : ModuleBase<PlayerDataModule>
{
    #region 事件

    // 状态变更事件
    public event System.Action<int> ProgressChangedEvent;
    /// <summary>
    /// Raised once per SyncPlayerInfo call after all fields are applied, even when the notification
    /// dictionary is empty. OnPVPDataChanged does the same for SyncPlayerPVPInfo.
    /// </summary>
    public event System.Action OnPlayerDataChanged;
    public event System.Action OnPVPDataChanged;
    /// <summary>
    /// Arguments are the previous and the new level. The previous level is 0 the first time a row
    /// is loaded, because Level reads 0 while levelData is null.
    /// </summary>
    public event System.Action<int, int> PlayerLevelChangedEvent;
    /// <summary>
    /// Raised only when VIP is enabled and the computed VIP level differs from the previous one.
    /// </summary>
    public event System.Action<int, int> VIPLevelChangedEvent;

    #endregion

    #region 属性

    /// <summary>
    /// True once Startup has run; nothing in this class sets it back.
    /// </summary>
    public bool Started
    {
        get
        {
            return started;
        }
    }

    /// <summary>
    /// Level is the n_ID of the loaded LEVEL_DATA row, so it stays 0 until UpdatePlayerLevel first
    /// loads one.
    /// </summary>
    public int Level
    {
        get
        {
            return levelData == null ? 0 : levelData.n_ID;
        }
    }

    public int VIPLevel
    {
        get
        {
            return currentVIPInfo == null ? 0 : currentVIPInfo.Level;
        }
    }

    public LEVEL_DATA LevelData
    {
        get
        {
            return levelData;
        }
    }

    public VIPInfo CurrentVIPInfo
    {
        get
        {
            return currentVIPInfo;
        }
    }

    /// <summary>
    /// Filled by PlayerExtendInfoSeriesHandler through SetData; Initialize creates an empty handler
    /// so it is usable before that.
    /// </summary>
    public AddedServicesHandler AddedServices
    {
        get
        {
            return addedServices;
        }
        set
        {
            addedServices = value;
        }
    }

    /// <summary>
    /// Replaced wholesale by PlayerExtendInfoSeriesHandler with the server's consumed product
    /// sequence.
    /// </summary>
    public List<long> ConsumedProduct
    {
        get
        {
            return consumedProduct;
        }
        set
        {
            consumedProduct = value;
        }
    }

    /// <summary>
    /// Cached by UpdateVIPAttendanceGroup; it stays 0 until that method first runs.
    /// </summary>
    public int VipAttendanceGroup
    {
        get
        {
            return vipAttendanceGroup;
        }
    }
    #endregion

    #region 数据

    /// <summary>
    /// Null after UpdatePlayerInfo(null). Otherwise it is the loaded, or freshly created, record
    /// for the current invite code.
    /// </summary>
    private PlayerLocalData localData;
    /// <summary>
    /// Replaced only by UpdatePlayerLevel when the computed level changes; null until then.
    /// </summary>
    private LEVEL_DATA levelData;
    /// <summary>
    /// Replaced only by UpdateVIPLevel when the VIP level changes.
    /// </summary>
    private VIPInfo currentVIPInfo;
    private AddedServicesHandler addedServices;
    private List<long> consumedProduct;
    #endregion

    #region 标志位
    private bool started;
    private int vipAttendanceGroup;

    #endregion

    #region 函数
    public override void Startup()
    {
        started = true;
    }

    /// <summary>
    /// Saving here means local edits reach storage on disposal even if SaveLocalData was never
    /// called directly.
    /// </summary>
    public override void Dispose()
    {
        SaveLocalData();
        base.Dispose();
    }

    /// <summary>
    /// The level row's base cost plus the VIP PartyCost bonus. For example, n_MAX_COST 40 with a
    /// bonus of 5 gives 45.
    /// </summary>
    public int MaxCost
    {
        get
        {
            int result = levelData.n_MAX_COST;
            result += CurrentVIPInfo.GetFunctionValue(VIPFunction.PartyCost);

            return result;
        }
    }
   
    /// <summary>
    /// Both EnterGameServerReq and CreatePlayerReq route to UpdatePlayerHandler, which tells the
    /// two replies apart by runtime type. The defaults created afterwards let LocalData, VIP
    /// lookups and AddedServices be used before any login reply arrives.
    /// </summary>
    public override void Initialize()
    {
        base.RegisterCommandHandler<EnterGameServerReq>(UpdatePlayerHandler);
        base.RegisterCommandHandler<CreatePlayerReq>(UpdatePlayerHandler);
        base.RegisterCommandHandler<DivinaMProtocol.Common.CheatCodeRes>(CheatCodeHandler);
        base.RegisterCommandHandler<InventorySeriesReq>(InventorySeriesHandler);
        base.RegisterCommandHandler<SocietySeriesReq>(SocietySeriesHandler);
        base.RegisterCommandHandler<PlayerExtendInfoSeriesReq>(PlayerExtendInfoSeriesHandler);
        base.RegisterCommandHandler<ActivitySeriesReq>(ActivitySeriesReqHandler);
        base.RegisterCommandHandler<SystemSeriesReq>(SystemSeriesReqHandler);
        base.RegisterCommandHandler<ServerTimeSyncReq>(OnServerTimeSyncRes);


        localData = new PlayerLocalData();
        currentVIPInfo = new VIPInfo(0);
        addedServices = new AddedServicesHandler();

    }

    /// <summary>
    /// Returns eight ids read from integer constants 135 through 142 inclusive, in that order.
    /// </summary>
    public List<int> ListInitActorIDs()
    {
        List<int> result = new List<int>();
        for(int i=135;i<=142;i++)
        {
            result.Add(ConstDataUtil.GetIVariable(i));
        }

        return result;
    }

    /// <summary>
    /// Acts only on a successful login or creation result; failures and other payload types leave
    /// state untouched. The PVP info is replaced together with the profile.
    /// </summary>
    private void UpdatePlayerHandler(object data)
    {
        if (data is EnterGameServerRes)
        {
            EnterGameServerRes res = (EnterGameServerRes)data;
            if (res.iResultValue == DivinaMProtocol.Response_Result.success_LoginToGameServer)
            {
                UpdatePlayerInfo(res.Info);
                this.mPlayerPVPInfo = res.mPVPInfo;
            }
        }
        else if (data is CreatePlayerRes)
        {
            CreatePlayerRes res = (CreatePlayerRes)data;
            if (res.iResultValue == DivinaMProtocol.Response_Result.success_PlayerCreated)
            {
                UpdatePlayerInfo(res.Info);
                this.mPlayerPVPInfo = res.mPVPInfo;
            }
        }
    }

    /// <summary>
    /// Order matters here. mPlayerInfo is assigned first because UpdatePlayerLevel and
    /// UpdateVIPLevel read Exp and Consumption through PlayerInfoData.
    /// </summary>
    public void UpdatePlayerInfo(PlayerInfo data)
    {

        mPlayerInfo = data;

        if (mPlayerInfo != null)
        {
            // The record is keyed by the invite code's string form, the same key SaveLocalData
            // uses. A missing record yields a new empty one.
            localData = LocalDataUtil.Load<PlayerLocalData>(mPlayerInfo.InviteCode.ToString());
            if (localData == null)
            {
                localData = new PlayerLocalData();
            }

            UpdatePlayerLevel();
            UpdateVIPLevel();
            LocalDataUtil.Save(PlayerLocalData.inviteCode, mPlayerInfo.InviteCode);
        }
        else
        {
            // With no player, local data is dropped, so SaveLocalData writes nothing.
            // PlayerInfoData will hand out a new empty PlayerInfo on its next read.
            localData = null;
        }
    }
    
    /// <summary>
    /// Called with each game server response. Profile notifications are applied before PVP ones,
    /// and each set raises its own change event.
    /// </summary>
    public override void UpdateSyncData(GameServerRes res)
    {
        SyncPlayerInfo(res.PlayerNotifyInfo);
        SyncPlayerPVPInfo(res.PlayerPVPNotifyInfo);

    }

    /// <summary>
    /// VIPUtility.GetLevel receives the current level along with Consumption. Nothing happens when
    /// VIP is disabled or the level is unchanged, so repeated calls with the same consumption
    /// neither reload VIPInfo nor raise the event.
    /// </summary>
    public void UpdateVIPLevel()
    {
        if (!VersionControl.IsEnabledVIP)
        {
            return;
        }

        int prevLevel = this.VIPLevel;
        int level = VIPUtility.GetLevel(PlayerInfoData.Consumption, prevLevel);

        if (prevLevel == level)
        {
            return;
        }

        currentVIPInfo = VIPUtility.GetVIPInfo(level);

        if (VIPLevelChangedEvent != null)
        {
            this.VIPLevelChangedEvent(prevLevel, level);
        }
    }

    /// <summary>
    /// The group is derived from the current VIPLevel, so this must run after UpdateVIPLevel, as
    /// the Consumption case in SyncPlayerInfo does.
    /// </summary>
    public void UpdateVIPAttendanceGroup()
    {
        int attendanceGroup = VIPUtility.GetAttendanceGroup(VIPLevel);
        if (vipAttendanceGroup != attendanceGroup)
        {
            this.vipAttendanceGroup = attendanceGroup;
        }
    }

    /// <summary>
    /// Example: with no row loaded, Level is 0. If Exp maps to level 12, row 12 of LEVEL_DATA is
    /// loaded, the event fires with (0, 12) and the analytics call reports the same pair. A second
    /// call with the same Exp returns early.
    /// </summary>
    public void UpdatePlayerLevel()
    {
        int prevLevel = this.Level;
        int level = ConstDataUtil.GetPlayerLevel(PlayerInfoData.Exp, this.Level);

        if (prevLevel == level)
        {
            return;
        }

        LEVEL_DATA data = ConstDataUtil.GetRowData<LEVEL_DATA>(ConstDataTables.LEVEL_DATA, level);
        levelData = data;

        if (PlayerLevelChangedEvent != null)
        {
            this.PlayerLevelChangedEvent(prevLevel, level);
        }
		// Reported after listeners have run, and only on an actual level change.
		com.adjust.sdk.Adjust.eventLVUP(prevLevel, level);
    }

    #endregion

    #region 数据层

    // 玩家数据
    public PlayerInfo PlayerInfoData
    {
        // Lazily creates an empty PlayerInfo so callers never get null. Such a placeholder is
        // replaced by the next UpdatePlayerInfo.
        get
        {
            if (mPlayerInfo == null)
            {
                mPlayerInfo = new PlayerInfo();
            }
            return mPlayerInfo;
        }
    }

    /// <summary>
    /// Free diamonds plus the store diamonds that StoreDiamond picks for the current platform.
    /// </summary>
    public int TotalDiamond
    {
        get
        {
            return StoreDiamond + PlayerInfoData.FreeDiamond;
        }
    }

    /// <summary>
    /// On Android only DiamondAndroid counts, and on iPhone only DiamondIOS. On any other platform,
    /// such as the editor, both are summed: 100 iOS and 30 Android give 130.
    /// </summary>
    public int StoreDiamond
    {
        get
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                return PlayerInfoData.DiamondAndroid;
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                return PlayerInfoData.DiamondIOS;
            }
            else
            {
                return PlayerInfoData.DiamondIOS + PlayerInfoData.DiamondAndroid;
            }
        }
    }

    // PVP数据

    public PlayerPVPInfo PlayerPVPInfoData
    {
        // Reading this property applies challenge-point regeneration, so each read may change
        // challengePoint and challengeUpdateTime. A newly created record is returned without
        // regeneration.
        get
        {
            if (mPlayerPVPInfo == null)
            {
                mPlayerPVPInfo = new PlayerPVPInfo();
            }
            else
            {
                int maxCost = ConstDataUtil.GetIVariable("PVP_NUMBER");
                // Regeneration runs only below the cap read from the PVP_NUMBER constant. At or
                // above the cap nothing changes, including the update time.
                if (mPlayerPVPInfo.challengePoint < maxCost)
                {
                    int restoreCostCD = ConstDataUtil.GetIVariable("PVP_POINTRESTORE");
                    int currentTimeStamp = ServerTime.UnixTimeStamp;
                    // Example: 2 points, cap 5, cooldown 600, update time 1000 and now 2500 give
                    // recoverCount 1500 / 600 = 2. Points become 4 and the update time moves to
                    // 2200, which keeps the 300 seconds already elapsed toward the next point.
                    int recoverCount = (currentTimeStamp - mPlayerPVPInfo.challengeUpdateTime) / restoreCostCD;

                    if (recoverCount > 0)
                    {
                        int challengePoint = mPlayerPVPInfo.challengePoint + recoverCount;
                        // If the cap is reached, the update time still advances by the full
                        // recoverCount intervals.
                        if (challengePoint > maxCost)
                        {
                            challengePoint = maxCost;
                        }

                        mPlayerPVPInfo.challengePoint = (short)challengePoint;

                        mPlayerPVPInfo.challengeUpdateTime += restoreCostCD * recoverCount;
                    }
                }
            }
            return mPlayerPVPInfo;
        }
    }


    /// <summary>
    /// Null after UpdatePlayerInfo(null). The workshop methods below read it without a null check,
    /// so they expect a player to be loaded.
    /// </summary>
    public PlayerLocalData LocalData
    {
        get
        {
            return localData;
        }
    }

    /// <summary>
    /// Skipped while localData is null, so nothing is saved after UpdatePlayerInfo(null). The key
    /// comes from PlayerInfoData, matching the load in UpdatePlayerInfo.
    /// </summary>
    public void SaveLocalData()
    {
        if (localData != null)
        {
            LocalDataUtil.Save(PlayerInfoData.InviteCode.ToString(), localData);
        }
    }

    /// <summary>
    /// Returns GetFunctionValue of the current VIP info, or 0 when none exists.
    /// </summary>
    public int VIPFuncValue(VIPFunction eType)
    {
        if (currentVIPInfo == null)
        {
            return 0;
        }
        return currentVIPInfo.GetFunctionValue(eType);
    }

    /// <summary>
    /// Each key must be the name of a NotifyType member, since Enum.Parse throws on any other
    /// string. Each value is a string converted to its field's own width, and Convert throws for a
    /// value outside that width, such as 40000 for a short field. Types without a case are ignored.
    /// </summary>
    public void SyncPlayerInfo(NotifyPlayInfo playerNotifyInfo)
    {
        if (playerNotifyInfo != null)
        {
            foreach (KeyValuePair<string, string> data in playerNotifyInfo.dicNotifyInfo)
            {
                NotifyPlayInfo.NotifyType key = (NotifyPlayInfo.NotifyType)System.Enum.Parse(typeof(NotifyPlayInfo.NotifyType), data.Key);
                switch (key)
                {
                    case NotifyPlayInfo.NotifyType.Name:
                        PlayerInfoData.Name = data.Value;
                        break;
                    case NotifyPlayInfo.NotifyType.ActionPoint:
                        PlayerInfoData.ActionPoint = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.ActionUpdateTime:
                        PlayerInfoData.ActionUpdateTime = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.EXP:
                        PlayerInfoData.Exp = System.Convert.ToInt32(data.Value);
                        // Recomputed right after Exp changes, so the level and its event follow
                        // the new experience.
                        this.UpdatePlayerLevel();
                        break;
                    case NotifyPlayInfo.NotifyType.FriendPoint:
                        PlayerInfoData.FriendPoint = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.DiamondIOS:
                        PlayerInfoData.DiamondIOS = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.DiamondAndroid:
                        PlayerInfoData.DiamondAndroid = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.Gold:
                        PlayerInfoData.Gold = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.Progress:
                        PlayerInfoData.Progress = System.Convert.ToInt32(data.Value);
                        // Listeners receive the new Progress value.
                        if (ProgressChangedEvent != null)
                        {
                            ProgressChangedEvent(PlayerInfoData.Progress);
                        }
                        break;
                    case NotifyPlayInfo.NotifyType.ProgressElite:
                        PlayerInfoData.ProgressElite = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.ContinuousLogin:
                        PlayerInfoData.ContinuousLogin = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.ExtraFriendSpace:
                        PlayerInfoData.ExtraFriendSpace = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.ExtraItemSpace:
                        PlayerInfoData.ExtraItemSpace = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.ExtraCardSpace:
                        PlayerInfoData.ExtraCardSpace = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.AccumulateLogin:
                        PlayerInfoData.AccumulateLogin = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.InviterID:
                        PlayerInfoData.InviterID = System.Convert.ToInt64(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.InvitedNumber:
                        PlayerInfoData.InvitedNumber = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.HighestInviter:
                        PlayerInfoData.HighestInviter = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.SurvivalPoint:
                        PlayerInfoData.SurvivalPoint = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.SurvivalWins:
                        PlayerInfoData.SurvivalWins = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.AgentIdentify:
                        PlayerInfoData.AgentUID = System.Convert.ToInt64(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.CoordinationPoint:
                        PlayerInfoData.CoordinationPoint = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.CoordinationLevel:
                        PlayerInfoData.CoordinationLevel = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.CoordinationSpirit:
                        PlayerInfoData.CoordinationSpirit = System.Convert.ToSByte(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.CoordinationUpdateTime:
                        PlayerInfoData.CoordinationUpdateTime = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.CoordinationKilled:
                        PlayerInfoData.CoordinationKilled = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.FeverPoint:
                        PlayerInfoData.FeverPoint = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.AttendanceCount:
                        PlayerInfoData.AttendanceCount = System.Convert.ToByte(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.Consumption:
                        PlayerInfoData.Consumption = System.Convert.ToInt32(data.Value);
                        // VIP level is updated before the attendance group because the group is
                        // derived from VIPLevel.
                        this.UpdateVIPLevel();
                        this.UpdateVIPAttendanceGroup();
                        break;
                    case NotifyPlayInfo.NotifyType.DeadCount:
                        PlayerInfoData.DeadCount = System.Convert.ToByte(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.VIPAttendanceCount:
                        PlayerInfoData.VIPAttendanceCount = System.Convert.ToByte(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.TreasurePoint:
                        PlayerInfoData.TreasurePoint = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.TreasurePointUpdateTime:
                        PlayerInfoData.TreasureUpdateTime = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.FreeDiamond:
                        PlayerInfoData.FreeDiamond = System.Convert.ToInt32(data.Value);
                        break;
                    case NotifyPlayInfo.NotifyType.MonthConsumption:
                        PlayerInfoData.MonthConsumption = System.Convert.ToInt32(data.Value);
                        break;
                }
            }

            if (OnPlayerDataChanged != null)
            {
                OnPlayerDataChanged();
            }
        }
    }

    /// <summary>
    /// PlayerPVPInfoData is read once before the loop, so regeneration runs against the old values
    /// before the server's values overwrite them. Values arrive as ints, and only ChallengePoint is
    /// narrowed, to short.
    /// </summary>
    public void SyncPlayerPVPInfo(NotifyPlayPVPInfo playerPVPNotifyInfo)
    {
        if (playerPVPNotifyInfo != null)
        {
            PlayerPVPInfo pvpInfo = PlayerPVPInfoData;
            foreach (KeyValuePair<string, int> data in playerPVPNotifyInfo.dicNotifyInfo)
            {
                NotifyPlayPVPInfo.NotifyType key = (NotifyPlayPVPInfo.NotifyType)System.Enum.Parse(typeof(NotifyPlayPVPInfo.NotifyType), data.Key);
                switch (key)
                {

                    case NotifyPlayPVPInfo.NotifyType.ChallengePoint:
                        // Written to the record itself: a read of PlayerPVPInfoData between the
                        // writes would run regeneration with the old update time.
                        pvpInfo.challengePoint = System.Convert.ToInt16(data.Value);
                        break;
                    case NotifyPlayPVPInfo.NotifyType.ChallengeUpdateTime:
                        pvpInfo.challengeUpdateTime = data.Value;
                        break;
                    case NotifyPlayPVPInfo.NotifyType.Buff:
                        pvpInfo.Buff = data.Value;
                        break;
                    case NotifyPlayPVPInfo.NotifyType.BuffFinishTime:
                        pvpInfo.BuffFinishTime = data.Value;
                        break;

                    case NotifyPlayPVPInfo.NotifyType.Score:
                        pvpInfo.score = data.Value;
                        break;

                    case NotifyPlayPVPInfo.NotifyType.TotalWin:
                        pvpInfo.TotalWin = data.Value;
                        break;
                    case NotifyPlayPVPInfo.NotifyType.DailyWin:
                        pvpInfo.DailyWin = data.Value;
                        break;
                    case NotifyPlayPVPInfo.NotifyType.LastMatchTime:
                        pvpInfo.lastMatchTime = data.Value;
                        break;
                }
            }

            if (OnPVPDataChanged != null)
            {
                OnPVPDataChanged();
            }
        }
    }

    #endregion

    #region 数据访问

    // 玩家数据
    private PlayerInfo mPlayerInfo;
    // PVP数据
    private PlayerPVPInfo mPlayerPVPInfo;

    #endregion

    #region 本地数据

    /// <summary>
    /// Counts failed serial-number entries since the last block or reset.
    /// </summary>
    private int AccumulationInputError = 0;

    /// <summary>
    /// Example: with the default step, the third failure sets the block and returns the counter to
    /// 0, so three more failures are needed after the block expires. A step of 3 blocks at once.
    /// </summary>
    public void AddErrorInput(int a = 1)
    {
        AccumulationInputError += a;
        if (AccumulationInputError >= 3)
        {
            IsBlockSerialNumber = true;
            AccumulationInputError = 0;
        }
    }

    /// <summary>
    /// Clears both the failure count and any active block.
    /// </summary>
    public void ResetErrorInput()
    {
        AccumulationInputError = 0;
        IsBlockSerialNumber = false;
    }

    /// <summary>
    /// Blocked while the stored end time is later than the current server Unix timestamp. Setting
    /// true puts the end at now plus integer constant 108; setting false stores 0, which ends the
    /// block.
    /// </summary>
    public bool IsBlockSerialNumber
    {
        get
        {
            if (InputSerialNumberBlockTime > ServerTime.UnixTimeStamp)
            {
                return true;
            }
            return false;
        }
        set
        {
            if (value)
            {
                InputSerialNumberBlockTime = ServerTime.UnixTimeStamp + ConstDataUtil.GetIVariable(108);
            }
            else
            {
                InputSerialNumberBlockTime = 0;
            }
        }
    }

    private int InputSerialNumberBlockTime = 0;

    public int BugReportBlockTime { get; set; }

    /// <summary>
    /// Only the card-and-item success result is handled. It sends a new assist battle list request
    /// with no callback; other results are ignored.
    /// </summary>
    void CheatCodeHandler(object data)
    {
        DivinaMProtocol.Common.CheatCodeRes res = data as DivinaMProtocol.Common.CheatCodeRes;

        if (res != null)
        {
            switch(res.iResultValue)
            {
                case DivinaMProtocol.Response_Result.CheatCode_Giv_Card_And_Item_Success:
                    DivinaMProtocol.Assist.AssistBattleListReq assistListReq = new DivinaMProtocol.Assist.AssistBattleListReq();
                    Singleton<GameServerService>.Instance.SendCommand(assistListReq, null);
                    break;

            }
        }
    }

    /// <summary>
    /// Resets the daily PVP win count. mPlayerPVPInfo is used directly rather than through
    /// PlayerPVPInfoData, so no regeneration runs here.
    /// </summary>
    public override void PassDay()
    {
        mPlayerPVPInfo.DailyWin = 0;
    }

    /// <summary>
    /// Each series handler splits one bundled server reply and forwards each part to the module
    /// that owns it. Payloads of another type fail the as-cast and are ignored.
    /// </summary>
    void InventorySeriesHandler(object data)
    {
        InventorySeriesRes res = data as InventorySeriesRes;

        if (res != null)
        {
            ModuleBase<ItemModule>.Instance.UpdateItemBagFromIntegrateReq(res.m_ItemBag);
            ModuleBase<CardModule>.Instance.UpdateCardBagFromIntegrateReq(res.m_CardBag);
        }
    }

    /// <summary>
    /// Friend notifications and mail are wrapped into their single-request response types with a
    /// success result. The Social and Mail modules' own handlers then process them as if each had
    /// been requested alone.
    /// </summary>
    void SocietySeriesHandler(object data)
    {
        SocietySeriesRes res = data as SocietySeriesRes;

        if (res != null)
        {
            ModuleBase<SocialModule>.Instance.UpdateFriendListFromIntegrateReq(res.m_FriendList);
            ModuleBase<SocialModule>.Instance.UpdateFriendApplyListFromIntegrateReq(res.m_FriendApplyList);
            ModuleBase<SocialModule>.Instance.FriendNotifyHandler(new DivinaMProtocol.Friend.GetMyFriendNotifyRes()
                                                                  {
                                                                      m_BeConfirmedFriendlist = res.m_BeConfirmedFriendlist,
                                                                      m_BeDeletedFriendIDlist = res.m_BeDeletedFriendIDlist,
                                                                      iResultValue = DivinaMProtocol.Response_Result.success_SocialFriendStatus
                                                                  });
            ModuleBase<MailModule>.Instance.MailListHanlder(new DivinaMProtocol.Mail.MailListRes()
                                                            {
                                                                mListMail = res.m_MailList,
                                                                iResultValue = DivinaMProtocol.Response_Result.success_GetMailList
                                                            });
        }
    }

    /// <summary>
    /// Tutorial info is forwarded only when present, while the other parts are forwarded even if
    /// null. ConsumedProduct is replaced by the server's list.
    /// </summary>
    void PlayerExtendInfoSeriesHandler(object data)
    {
        PlayerExtendInfoSeriesRes res = data as PlayerExtendInfoSeriesRes;

        if (res != null)
        {
            ModuleBase<ItemModule>.Instance.UpdatePocket(res.m_dicPocketItem);
            ModuleBase<PartyModule>.Instance.UpdatePartyFromIntegratePlayerExtendInfo(res.m_PartyList, res.m_PVPPartyIndex);
            ModuleBase<TerritoryModule>.Instance.UpdateTerritoryFromIntegratePlayerExtendInfo(res.m_TerritoryInfo);
            ModuleBase<TerritoryModule>.Instance.SyncFacilityInfo(res.m_Facility);
            ModuleBase<AchievementModule>.Instance.UpdateAchievementFromIntegratePlayerExtendInfo(res.m_dicAchievement);
            ModuleBase<AchievementModule>.Instance.UpdateAchievementCounterFromIntegratePlayerExtendInfo(res.m_dicAchievementCounter);
            AddedServices.SetData(res.m_AddedServiceData);
            ConsumedProduct = res.m_ConsumedProductSeq;
            if (res.m_Tutorialinfo != null)
            {
                ModuleBase<Galnevia.Tutorial.TutorialModule>.Instance.GetTutorialInfoHandler(new DivinaMProtocol.Tutorial.GetTutorialInfoRes()
                                                                                            {
                                                                                                info = res.m_Tutorialinfo,
                                                                                                iResultValue = DivinaMProtocol.Response_Result.success_Tutorial
                                                                                            });
            }
            
        }
    }

    /// <summary>
    /// Passes the active and recent lists together to each module.
    /// </summary>
    void ActivitySeriesReqHandler(object data)
    {
        ActivitySeriesRes res = data as ActivitySeriesRes;

        if (res != null)
        {
            ModuleBase<ActivityModule>.Instance.UpdateActivity(res.m_listActiveActivity, res.m_listRecentActivity);

            ModuleBase<BonusModule>.Instance.UpdateBonusAreaList(res.m_listActiveBonusArea, res.m_listRecentBonusArea);

            ModuleBase<AssistModule>.Instance.FirstUpdateAssistBattleData(res.m_listAssistActivity, res.m_listAssistBattle);
        }
    }

    /// <summary>
    /// Sets up ServerTime from the server's time and zone before starting the timer manager. It
    /// also stores the server's version-control dictionary on GameServerService.
    /// </summary>
    void SystemSeriesReqHandler(object data)
    {
        SystemSeriesRes res = data as SystemSeriesRes;

        if (res != null)
        {
            ServerTime.Startup(res.serverTime, res.serverTimeZone);
            Singleton<GameServerService>.Instance.VersionControl = res.m_dicVersionControl;
            DNMTimerManager.Instance.Startup();
        }
    }

    /// <summary>
    /// Uses a direct cast, so a payload of another type throws instead of being skipped as in the
    /// other handlers.
    /// </summary>
    void OnServerTimeSyncRes(object data)
    {
        ServerTimeSyncRes res = (ServerTimeSyncRes)data;
        ServerTime.SyncServerTime(res.serverTime);
    }

    /// <summary>
    /// Marks the id as new. After conversion through HalfToFull with 45, the id is added at most
    /// once, and the list is created on first use, so it holds no duplicates.
    /// </summary>
    public void CheckWorkShopItemIsNew(int id)
    {
        int Id = ConstDataUtil.HalfToFull(id, 45);
        if (LocalData.newWorkShopItemList == null)
            LocalData.newWorkShopItemList = new List<long>();
        if (LocalData.newWorkShopItemList != null && !LocalData.newWorkShopItemList.Contains((long)Id))
        {
            LocalData.newWorkShopItemList.Add((long)Id);
        }
    }

    /// <summary>
    /// Converts the id the same way as CheckWorkShopItemIsNew, so the lookup matches what was
    /// stored. Returns false when the list is missing or empty.
    /// </summary>
    public bool IsNewGetForWorkShop(int id)
    {
        int Id = ConstDataUtil.HalfToFull(id, 45);
        if (LocalData.newWorkShopItemList == null || LocalData.newWorkShopItemList.Count <= 0)
            return false;
        return LocalData.newWorkShopItemList.Contains((long)Id);
    }

    /// <summary>
    /// Clears all workshop new marks; the change reaches storage only at the next SaveLocalData.
    /// </summary>
    public void ClearNewItemListForWorkShop()
    {
        if (LocalData.newWorkShopItemList == null || LocalData.newWorkShopItemList.Count <= 0)
            return;
        LocalData.newWorkShopItemList.Clear();
    }

    #endregion

}
