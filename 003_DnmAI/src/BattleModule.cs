/*
 * Drives one battle's client-server round trip. A caller fills CurrentBattleInfo, then
 * SendBattleStartReqToServer resets per-battle state, validates the stage and player resources
 * through CheckBattle, and sends a start request chosen by battle type. For ordinary battles,
 * OnBattleStartRes seeds SaveDataMgr with the returned pack, sets the time limit from the scene
 * config and loads the battle scene; assist and PVP starts go through their own modules. During
 * play, IsBattleTimeOver compares BattleLimitTime with the AI module's run time, and
 * SendBattleEndToServer uses those two values plus the special-skill flag to compute bonus gold.
 * Sudden-event resets and paid revival are separate requests that report success through a bool
 * callback.
 */
using UnityEngine;
using System;
using DnmAI;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;

public class BattleModule : ModuleBase<BattleModule>
{
    #region Property

    /// <summary>
    /// Written at each start request from the stage location in CurrentBattleInfo, and used as the
    /// stage ID in the validation and the start request.
    /// </summary>
    public int StageID
    {
        get;
        set;
    }

    public long TeammateID
    {
        get;
        set;
    }

    /// <summary>
    /// Time limit in seconds for the current battle, where 0 means untimed. It is written through
    /// BattleLimitTime, reset by ClearStaticData, and read by IsBattleTimeOver and
    /// SendBattleEndToServer.
    /// </summary>
    protected int m_nBattleSec = 0;
    /// <summary>
    /// Set only after a fully successful sudden-event reset response, and cleared by
    /// ClearStaticData at each battle start.
    /// </summary>
    public bool IsSuddenEventBattle = false;
    /// <summary>
    /// Cleared whenever a start request passes the checks. When it is true at battle end,
    /// SaveDataMgr.BonusMoney is added to the reported gold.
    /// </summary>
    private bool m_bSpecialSkillKill = false;

    public bool SpecialSkillKill
    {
        get { return m_bSpecialSkillKill; }
        set { m_bSpecialSkillKill = value; }
    }
    /// <summary>
    /// Recomputed on every SendBattleEndToServer call, so it reflects only the most recent battle
    /// end.
    /// </summary>
    private bool IsAchieveTimeEvent = false;
    public bool TimeEventAchievement
    {
        get { return IsAchieveTimeEvent; }
    }

    /// <summary>
    /// Must be set before SendBattleStartReqToServer, which returns without sending when it is
    /// null. GetParty, IsLeader and GetBattleType then fall back to null, false and
    /// BattleType.Normal.
    /// </summary>
    public BattlePrepareInfo CurrentBattleInfo
    {
        get;
        set;
    }

    #endregion

    public override void UpdateSyncData(GameServerRes res)
    {
    }

    public override void Initialize()
    {
    }

    public override void Startup()
    {
    }

    public PartyItem GetParty()
    {
        if (CurrentBattleInfo == null)
            return null;

        return CurrentBattleInfo.party;
    }

    /// <summary>
    /// Checks battle info, party and leader in turn, so any missing link gives false instead of an
    /// exception. The result is true only when the leader's UniqueID equals nActorID.
    /// </summary>
    public bool IsLeader(long nActorID)
    {
        if (CurrentBattleInfo == null)
            return false;

        if (CurrentBattleInfo.party == null)
            return false;

        if (CurrentBattleInfo.party.Leader == null)
            return false;

        if (CurrentBattleInfo.party.Leader.UniqueID == nActorID)
            return true;

        return false;
    }

    public BattleType GetBattleType()
    {
        // With no battle info the type reads as Normal, so a battle-end report made without info
        // is eligible for the Normal time bonus.
        if (CurrentBattleInfo == null)
            return BattleType.Normal;

        return CurrentBattleInfo.type;
    }

    public int BattleLimitTime
    {
        get { return m_nBattleSec; }
        // Negative values are clamped; for example, setting -5 stores 0, which IsBattleTimeOver
        // treats as no limit.
        set { m_nBattleSec = value < 0 ? 0 : value; }
    }

    /// <summary>
    /// 战斗开始Fx名称
    /// </summary>
    public string BattleStartFxName
    {
        // Each Fx name is both the asset name passed to AssetHelper.GetFX and the pool key in
        // LoadBattleUIFx, so changing a string here changes both.
        get { return "BattleStart"; }
    }

    /// <summary>
    /// Boss出现Fx名称
    /// </summary>
    public string BossApperanceFxName
    {
        get { return "U_MAIN_028_FX_01"; }
    }

    /// <summary>
    /// 战斗胜利Fx名称
    /// </summary>
    public string BattleWinFxName
    {
        get { return "BattleResult"; }
    }

    /// <summary>
    ///  战斗失败Fx名称
    /// </summary>
    public string BattleLoseFxName
    {
        get { return "BATTLE_RESULT_08"; }
    }

    /// <summary>
    /// 骑士必杀技Fx名称
    /// </summary>
    public string SpecialSkill_KnightFxName
    {
        get { return "U_FIGHT_FX_01"; }
    }

    /// <summary>
    /// 拳击家必杀技Fx名称
    /// </summary>
    public string SpecialSkill_FighterFxName
    {
        get { return "U_FIGHT_FX_02"; }
    }

    /// <summary>
    /// 武道家必杀技Fx名称
    /// </summary>
    public string SpecialSkill_MasterFxName
    {
        get { return "U_FIGHT_FX_03"; }
    }

    /// <summary>
    /// 牧师必杀技Fx名称
    /// </summary>
    public string SpecialSkill_PriestFxName
    {
        get { return "U_FIGHT_FX_04"; }
    }

    /// <summary>
    /// 领取宝箱奖励Fx名称
    /// </summary>
    public string BattleRewardFxName
    {
        get { return "BATTLE_RESULT_03"; }
    }


    //------------------------------------ 发送协议 -------------------------------------------//

    /// <summary>
    /// 检测进入战斗
    /// </summary>
    /// <param name="nStageID"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private bool CheckBattle(int nStageID, BattleType type)
    {
        //Check stage
        if (nStageID <= 0)
            return false;

        // A non-positive ID or a stage with no STAGE row fails without showing a message. Every
        // later failure shows its result code through Error.
        STAGE StageInfo = ConstDataUtil.GetRowData<STAGE>(nStageID);
        if (StageInfo == null)
            return false;

        //Check stage type
        if (type == BattleType.Normal || type == BattleType.Activity)
        {
            int ActionPointCost = StageInfo.n_COST;
            // Normal and Activity battles need positive action points, PVP needs challenge points
            // and Assist needs assist spirit. Living and any other type skip this resource check
            // entirely. Each test only requires a balance above zero.
            if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint <= 0)
            {
                Error(Response_Result.err_AP_Inadequate);
                return false;
            }
        }
        else if (type == BattleType.PVP)
        {
            if (ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint <= 0)
            {
                Error(Response_Result.err_ChallengePointNotEnough);
                return false;
            }
        }
        else if (type == BattleType.ASSIST)
        {
            if (ModuleBase<AssistModule>.Instance.AssistSpirit <= 0)
            {
                Error(Response_Result.err_AP_Inadequate);
                return false;
            }
        }

        int nLvLimit = StageInfo.n_LEVEL;
        // Player level is derived from total experience and must be at least the stage's n_LEVEL.
        // For example, level 9 against a limit of 10 fails with err_LV_Invalid.
        int lvplayer = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
        if (lvplayer < nLvLimit)
        {
            Error(Response_Result.err_LV_Invalid);
            return false;
        }

        int nMaxItemNum = ModuleBase<ItemModule>.Instance.MaxItemNum;
        int nCurrentItemNum = ModuleBase<ItemModule>.Instance.ItemList.Count;
        // The item and card capacity checks fail only when the count is above the maximum, so a
        // bag exactly at its maximum passes.
        if (nCurrentItemNum > nMaxItemNum)
        {
            Error(Response_Result.err_Battle_ItemCapacityFull);
            return false;
        }
        int nMaxCardNum = ModuleBase<CardModule>.Instance.MaxCardNum;
        int nCurrentCardNum = ModuleBase<CardModule>.Instance.CardNum;
        if (nCurrentCardNum > nMaxCardNum)
        {
            Error(Response_Result.err_Battle_CardCapacityFull);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Static, but acts on the singleton instance. Clearing both values at each start keeps a
    /// previous sudden-event flag or time limit from carrying into the next battle.
    /// </summary>
    public static void ClearStaticData()
    {
        ModuleBase<BattleModule>.Instance.IsSuddenEventBattle = false;
        ModuleBase<BattleModule>.Instance.BattleLimitTime = 0;
    }


    public void SendBattleStartReqToServer()
    {
        // Runs before the null check, so even a call with no battle info clears the sudden-event
        // flag and the time limit.
        ClearStaticData();

        if (CurrentBattleInfo == null)
            return;

        // A non-positive derived stage ID shows an error and stops before any request is sent.
        StageID = ConstDataUtil.HalfToFull(CurrentBattleInfo.stage.LocationID, 9);
        TeammateID = CurrentBattleInfo.ComradeID;
        if (StageID <= 0)
        {
            Error(1854);
            return;
        }

        // CheckBattle has already shown its own message, so this return adds none. It also skips
        // the status updates and the flag reset after the switch.
        if (!CheckBattle(StageID, CurrentBattleInfo.type))
        {
            return;
        }

        // Only Normal, Activity and Living go through BattleStartReq and OnBattleStartRes. Assist
        // and PVP hand off to their modules. Any other type sends nothing but still reaches the
        // updates below.
        switch (CurrentBattleInfo.type)
        {
            case BattleType.Normal:
            case BattleType.Activity:
            case BattleType.Living:
                BattleStartReq world_request = new BattleStartReq();
                world_request.m_iStage = StageID;
                world_request.m_iComradeIdentify = TeammateID;
                world_request.m_SelectGroupIndex = CurrentBattleInfo.party.GroupIndex;
                SendCommand(world_request, OnBattleStartRes);
                break;

            case BattleType.ASSIST:
                {
                    // If no assist battle is found for the owner, the player sees the
                    // invalid-rival message and is returned to the main page instead of starting.
                    AssistBattle assistbattle = ModuleBase<AssistModule>.Instance.FindAssistBattle(CurrentBattleInfo.AssistOwnerID);
                    if (assistbattle != null)
                    {
                        ModuleBase<AssistModule>.Instance.SendAssistBattleStartToServer(CurrentBattleInfo.AssistOwnerID, TeammateID, ModuleBase<AssistModule>.Instance.UseSpirit,assistbattle.m_ExpireTime);
                    }
                    else
                    {
                        DNMTools.ShowMessage((int)(Response_Result.err_InvalidRival));
                        UIManager.Instance.OpenNewPage(UIName.Main);
                    }
                    break;
                }

            case BattleType.PVP:
                ModuleBase<PVPModule>.Instance.SendPVPBattleStartToServer(CurrentBattleInfo.PVPUniqueID);
                break;
        }
        // Runs for every type once the checks pass, including the Assist branch that fell back to
        // the main page.
        ModuleBase<CardModule>.Instance.UpdataCardGetStatus();
        ModuleBase<ItemModule>.Instance.UpdataItemGetStatus();
        m_bSpecialSkillKill = false;
        return;
    }

    /// <summary>
    /// 处理从服务端返回进入战斗的数据
    /// </summary>
    /// <param name="evt"></param>
    private void OnBattleStartRes(ServerServiceEvent evt)
    {
        // Responses of any other type are ignored, with no message.
        if (evt.data != null && evt.data is BattleStartRes)
        {
            BattleStartRes result = evt.data as BattleStartRes;
            // Any result other than success_EnterBattleScene is shown as an error, and nothing is
            // initialised.
            if ((int)result.iResultValue != (int)Response_Result.success_EnterBattleScene)
            {
                Error(result.iResultValue);
                return;
            }

            //初始化战斗存档数据(副本信息、玩家队伍信息)
            ModuleBase<SaveDataMgr>.Instance.InitSaveData(result.m_Pack);

            // Uses the stage ID from the returned pack rather than StageID. If that row is
            // missing, the scene still loads, but without DoBattle, drama IDs or a time limit.
            STAGE stageinfo = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, result.m_Pack.m_iStageID);
            if (stageinfo != null)
            {
                ModuleBase<WorldModule>.Instance.DoBattle(stageinfo);

                //加入推图剧情
                ModuleBase<SaveDataMgr>.Instance.AddBattleDramaID(stageinfo.n_STORY_ID);
                ModuleBase<SaveDataMgr>.Instance.AddBattleDramaID(stageinfo.n_STORY_END_ID);

                //判断是否进入计时战斗
                SCENE scenecfg = ConstDataUtil.GetRowData<SCENE>(stageinfo.n_SCENE_ID_1);
                // Only scenes whose first run type is Timeout_Success get a limit, taken from
                // n_RUN1_VALUE3. Other stages keep the 0 set by ClearStaticData and so are
                // untimed.
                if (scenecfg != null && scenecfg.n_RUN1_TYPE == (int)SceneRun1Type.Timeout_Success)
                    BattleLimitTime = scenecfg.n_RUN1_VALUE3;
            }

            // Marks the comrade ID echoed in the response, not TeammateID.
            ModuleBase<SocialModule>.Instance.MarkComradeBeUsed(result.m_iComradeIdentify);

            //Show the battle scene
            UIManager.Instance.LoadScene("6Battle3DScene", true);
        }
    }
    /// <summary>
    /// Requests a reset for the sudden event held by SaveDataMgr. If the event data is missing, it
    /// reports false at once and sends nothing. Otherwise the callback is stored and later answered
    /// by OnAcceptSuddenEventRes.
    /// </summary>
    public void SendAcceptSuddenEventToServer(Action<bool> callback)
    {
        SUDDEN DesignData = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(1);
        if (DesignData == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            Debug.Log("===== Sudden Event Error!!! Sudden event data is null =====");
            return;
        }
        SuddenEventResetBattleReq mReuest = new SuddenEventResetBattleReq();
        int nID = ConstDataUtil.HalfToFull(DesignData.n_ID, 23);
        mReuest.m_suddenEventID = nID;
        SendCommand(mReuest, OnAcceptSuddenEventRes);

        if (callback != null)
        {
            SuddenEventCallBack = callback;
        }
    }
    /// <summary>
    /// Shared between the request and its response handler. It holds the last non-null callback
    /// passed in.
    /// </summary>
    private Action<bool> SuddenEventCallBack;
    /// <summary>
    /// Reports false, each with its own log line, on a null event, a wrong response type, a
    /// non-success result or a missing pack. Only full success changes battle state and reports
    /// true.
    /// </summary>
    private void OnAcceptSuddenEventRes(ServerServiceEvent evt)
    {
        if (evt == null || evt.data == null)
        {
            if (SuddenEventCallBack != null)
            {
                SuddenEventCallBack(false);
            }
            Debug.Log("===== Sudden Event Error!!! Result is null =====");
            return;
        }
        SuddenEventResetBattleRes mResponse = evt.data as SuddenEventResetBattleRes;
        if (mResponse == null)
        {
            if (SuddenEventCallBack != null)
            {
                SuddenEventCallBack(false);
            }
            Debug.Log("===== Sudden Event Error!!! SuddenEventResetBattleRes is null =====");
            return;
        }
        if ((int)mResponse.iResultValue != (int)(Response_Result.success_SuddenEvent))
        {
            if (SuddenEventCallBack != null)
            {
                SuddenEventCallBack(false);
            }
            Debug.Log("===== Sudden Event Error!!! Result valus = " + mResponse.iResultValue + " =====");
            return;
        }
        if (mResponse.m_Pack == null)
        {
            if (SuddenEventCallBack != null)
            {
                SuddenEventCallBack(false);
            }
            Debug.Log("===== Sudden Event Error!!! StageDisplayPack is null =====");
            return;
        }
        // The event ID is saved before InitSaveData replaces the save data with the new pack, and
        // AssignDrop runs only after that replacement.
        IsSuddenEventBattle = true;
        ModuleBase<SaveDataMgr>.Instance.SaveEventIDToTempList();
        ModuleBase<SaveDataMgr>.Instance.InitSaveData(mResponse.m_Pack);
        ModuleBase<SaveDataMgr>.Instance.AssignDrop(); //刚进入战斗先随机，服务器没数据时用

        if (SuddenEventCallBack != null)
        {
            SuddenEventCallBack(true);
        }
    }

    /// <summary>
    /// IsReceive must not be null, because both response paths call it. Win and Living battles
    /// snapshot the old experience and gold before the request goes out.
    /// </summary>
    public void SendBattleEndToServer(bool bWin, bool bInTime, Action<bool> IsReceive)
    {
        //保存战斗结果
        if (bWin || ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
        {
            ModuleBase<SaveDataMgr>.Instance.SaveOldExpAndGold();//保存
        }

        BattleEndReq request = new BattleEndReq();
        int nBouns = 0;

        IsAchieveTimeEvent = false;
        // The time bonus needs a Normal battle, a win, and a limit above the truncated run time.
        // For example, a limit of 90 with 45.7 seconds run gives 90 > 45, so TimeBonusMoney is
        // added. An untimed battle (limit 0) gets no bonus for any non-negative run time.
        if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Normal && bWin &&
            m_nBattleSec > (int)DnmAIModule.Instance.m_fRunGameSec)
        {
            IsAchieveTimeEvent = true;
            nBouns += ModuleBase<SaveDataMgr>.Instance.TimeBonusMoney;
        }
        // The special-skill bonus stacks with the time bonus, so both can be added in one report.
        if (m_bSpecialSkillKill == true)
        {
            nBouns += ModuleBase<SaveDataMgr>.Instance.BonusMoney;
        }

        request.m_iFlexibleGold = nBouns;
        request.m_bWinTheMatch = bWin;
        request.m_bInLimitTime = IsAchieveTimeEvent;
        // Tells the server whether the player currently owns an assist battle.
        request.m_bAssistBattleExist = ModuleBase<AssistModule>.Instance.FindMyAssistBattle() == null ? false : true;
        request.m_survivalPoint = ModuleBase<SaveDataMgr>.Instance.SurvivalPoints;

        SendCommand(request,
        delegate(ServerServiceEvent evt)
        {
            // Each drop dictionary is replaced only when the response carries it, so absent info
            // leaves the previous value in SaveDataMgr.
            if (evt.data != null && evt.data is BattleEndRes)
            {
                BattleEndRes response = evt.data as BattleEndRes;
                //获取掉落信息
                if (response.ItemNotifyInfo != null)
                    ModuleBase<SaveDataMgr>.Instance.DropItem = response.ItemNotifyInfo.dicMultipleNotifyInfo;
                if (response.CardNotifyInfo != null)
                    ModuleBase<SaveDataMgr>.Instance.DropCard = response.CardNotifyInfo.dicMultipleNotifyInfo;
                IsReceive(true);
            }
            else
                IsReceive(false);
        });
    }
    /// <summary>
    /// callback must not be null, because every response path calls it. Revival happens only after
    /// the server confirms the deduction with success_deduct; the actor is then revived and the
    /// result page closed before true is reported.
    /// </summary>
    public void SendBattleRebornToServer(Action<bool> callback)
    {
        ConsumeReq request = new ConsumeReq();
        request.type = (int)ConsumeReq.ConsumptionType.REBORN;

        Action<ServerServiceEvent> backFun = delegate(ServerServiceEvent evt)
        {
            if (evt == null || evt.data == null)
            {
                callback(false);
                return;
            }
            ConsumeRes response = evt.data as ConsumeRes;
            if (response == null)
            {
                callback(false);
                return;
            }
            //判断结果成功
            if ((int)response.iResultValue != (int)Response_Result.success_deduct)
            {
                callback(false);
                return;
            }
            //复活
            DnmAIModule.Instance.DoReliveActor();
            UIManager.Instance.Close(UIName.Battle_Result, false);
            callback(true);
        };
        SendCommand(request, backFun);
    }

    /// <summary>
    /// Both overloads show the result code as a message; the enum overload casts to its int value.
    /// </summary>
    private void Error(int nResultValue)
    {
        DNMTools.ShowMessage(nResultValue);
    }
    private void Error(Response_Result response)
    {
        DNMTools.ShowMessage((int)response);
    }

    /// <summary>
    /// Preloads each battle UI effect from local assets into the object pool under its Fx name. An
    /// effect that fails to load is skipped without a message, and the rest still load.
    /// </summary>
    public void LoadBattleUIFx()
    {
        GameObject battlestartFx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(BattleStartFxName));
        if (battlestartFx != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(BattleStartFxName, battlestartFx);
        }
        GameObject bossAppearanceFx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(BossApperanceFxName));
        if (bossAppearanceFx != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(BossApperanceFxName, bossAppearanceFx);
        }
        GameObject battleWinFx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(BattleWinFxName));
        if (battleWinFx != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(BattleWinFxName, battleWinFx);
        }
        GameObject battleLoseFx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(BattleLoseFxName));
        if (battleLoseFx != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(BattleLoseFxName, battleLoseFx);
        }
        GameObject skillKnight = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(SpecialSkill_KnightFxName));
        if (skillKnight != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(SpecialSkill_KnightFxName, skillKnight);
        }
        GameObject skillFighter = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(SpecialSkill_FighterFxName));
        if (skillFighter != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(SpecialSkill_FighterFxName, skillFighter);
        }
        GameObject skillMaster = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(SpecialSkill_MasterFxName));
        if (skillMaster != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(SpecialSkill_MasterFxName, skillMaster);
        }
        GameObject skillPriest = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(SpecialSkill_PriestFxName));
        if (skillPriest != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(SpecialSkill_PriestFxName, skillPriest);
        }
        GameObject BattleReward = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(BattleRewardFxName));
        if (BattleReward != null)
        {
            Singleton<ObjectPoolManager>.Instance.AddPrefab(BattleRewardFxName, BattleReward);
        }
        return;
    }

    private void HandleOnError(IAssetToken arg1, string arg2)
    {
        Debug.Log(arg2);
    }

    /// <summary>
    /// Returns true once the elapsed run time reaches the limit. With a 60-second limit, 59.5 gives
    /// 0.5 &gt; 0 and returns false, while 60 gives 0 and returns true. A limit of 0 never times
    /// out.
    /// </summary>
    public bool IsBattleTimeOver()
    {
        if (BattleLimitTime <= 0)
            return false;

        if (BattleLimitTime - DnmAIModule.Instance.m_fRunGameSec > 0)
            return false;

        return true;
    }
}
