/*
 * Client-side PVP state: the rival match list, rank lists, grade lookups from the PVP table, the
 * battle start and end exchange, and the season schedule. Rival list, last match time and expiry
 * are copied from persisted LocalData in Startup and written back when a new match list arrives,
 * so Startup must run before IsReceivedRivalList reads listMatchRival. Rank requests are throttled
 * by next-allowed timestamps, and a value of 0 doubles as "never received". A battle runs
 * SendPVPBattleStartToServer, then ReceivePVPBattleStartRes builds rivalParty and loads the battle
 * scene, then SendPVPBattleEndToServer sends the result using the rival stored at start.
 * IsPvpRuning returns the current season's schedule ID, or 0 outside a season, and the start and
 * rival-list paths gate on it.
 */
using System.Collections.Generic;
using System;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class PVPModule : ModuleBase<PVPModule>
{
    public event Action OnPVPBattleStartRes;
    public event Action OnPVPBattleEndRes;

    /// <summary>
    /// Server time after which another rank-list request may be sent; 0 until the first response
    /// and again after ResetPVPRankRequestTime.
    /// </summary>
    private int nextAllowedPVPRankRequestTime = 0;
    private int nextAllowedMyPVPRankRequestTime = 0;

    private List<PVPRankInfo> pvpRankInfoList = null;

    /// <summary>
    /// Score and buff captured just before the end-of-battle request, exposed through MyOldPVPScore
    /// and MyOldPVPBonusBuffID.
    /// </summary>
    private int nMyOldPVPScore;
    private int nMyOldPVPBonusBuffID;

    public bool IsReceivedFirstPVPRankList
    {
        get { return nextAllowedPVPRankRequestTime != 0; }
    }

    public bool IsReceivedFirstMyPVPRank
    {
        get { return nextAllowedMyPVPRankRequestTime != 0; }
    }

    public void ResetPVPRankRequestTime()
    {
        nextAllowedPVPRankRequestTime = 0;
        nextAllowedMyPVPRankRequestTime = 0;
    }

    public List<PVPRankInfo> PVPRankInfoList
    {
        get { return pvpRankInfoList; }
        set { pvpRankInfoList = value; }
    }

    public int MyPVPRank
    {
        get { return PlayerDataModule.Instance.LocalData.PVPRank; }
        set { PlayerDataModule.Instance.LocalData.PVPRank = value; }
    }

    public int MyOldPVPScore
    {
        get { return nMyOldPVPScore; }
    }

    public int MyOldPVPBonusBuffID
    {
        get { return nMyOldPVPBonusBuffID; }
    }

    private int pvpStageID;
    public int PVPStageID
    {
        get
        {
            // Cached after the first non-zero read; a value of 0 is read again on every call.
            if (pvpStageID == 0)
            {
                pvpStageID = ConstDataUtil.GetIVariable(172);
            }
            return pvpStageID;
        }
    }

    private List<RivalInfo> listMatchRival;
    private int lastMatchTime = 0;

    public List<RivalInfo> RivalList
    {
        get { return listMatchRival; }
    }

    private int rivalListExpireTime;

    public bool IsReceivedRivalList
    {
        get
        {
            // Needs both enough rivals, by the PVP_LIST_LIMIT constant, and an expiry still in the
            // future. Starting a battle removes a rival, which can drop the count below the limit.
            return listMatchRival.Count >= ConstDataUtil.GetIVariable("PVP_LIST_LIMIT")
                && rivalListExpireTime > ServerTime.UnixTimeStamp;
        }
    }

    public bool IsAllowRequestNewMatchList
    {
        // Strictly greater than, so a request at exactly lastMatchTime + interval is still
        // refused.
        get { return ServerTime.UnixTimeStamp > lastMatchTime + PVPCommonData.PVPMatchRequestTimeInterval; }
    }

    public override void Initialize()
    {
        RegisterCommandHandler<DivinaMProtocol.PVP.PVPRankRewardReq>(UpdatePVPRankRewardDataDBHandler);
    }

    public override void Startup()
    {
        listMatchRival = PlayerDataModule.Instance.LocalData.listRivalList;
        if (listMatchRival == null)
        {
            listMatchRival = PlayerDataModule.Instance.LocalData.listRivalList = new List<RivalInfo>();
        }

        lastMatchTime = PlayerDataModule.Instance.LocalData.PVPLastMatchTime;
        rivalListExpireTime = PlayerDataModule.Instance.LocalData.PVPRivalListExpiretime;

    }

    public void UpdatePVPRivalList()
    {
        // Stops when no season is running, when the player is below the level threshold read from
        // constant 158, or when a valid list is already held.
        if (IsPvpRuning() == 0)
            return;

        int nPlayerLevel = ConstDataUtil.GetPlayerLevel(PlayerDataModule.Instance.PlayerInfoData.Exp, 1);
        if (nPlayerLevel < ConstDataUtil.GetIVariable(158))
        {
            UnityEngine.Debug.Log("Not enough player level");
            return;
        }

        if (IsReceivedRivalList)
            return;

        UnityEngine.Debug.Log("Doesn't have valid rivalist , try to send request!");

        if (IsAllowRequestNewMatchList)
        {
            var req = new DivinaMProtocol.PVP.PVPMatchReq();

            // The callback does not check a result code; any PVPMatchRes replaces the list and
            // restarts the expiry window.
            GameServerService.Instance.SendCommand(req, evt =>
            {
                if (evt.data != null && evt.data is DivinaMProtocol.PVP.PVPMatchRes)
                {
                    DivinaMProtocol.PVP.PVPMatchRes backRes = evt.data as DivinaMProtocol.PVP.PVPMatchRes;

                    listMatchRival = backRes.m_listRival;

                    lastMatchTime = ServerTime.UnixTimeStamp;
                    // The expiry is the PVP_MATCHTIME constant after now; it is persisted together
                    // with the list so Startup can restore both.
                    rivalListExpireTime = ServerTime.UnixTimeStamp + ConstDataUtil.GetIVariable("PVP_MATCHTIME");

                    PlayerDataModule.Instance.LocalData.PVPLastMatchTime = lastMatchTime;
                    PlayerDataModule.Instance.LocalData.PVPRivalListExpiretime = rivalListExpireTime;
                    PlayerDataModule.Instance.LocalData.listRivalList = listMatchRival;
                }
            });
        }
    }

    public void GetMyPVPRankFromServer(Action callbackFunc)//向server要排名
    {
        if (ServerTime.UnixTimeStamp > nextAllowedMyPVPRankRequestTime)
        {
            var req = new DivinaMProtocol.PVP.MyPVPRankReq();
            GameServerService.Instance.SendCommand(req, evt =>
            {
                if (evt.data != null && evt.data is DivinaMProtocol.PVP.MyPVPRankRes)
                {
                    DivinaMProtocol.PVP.MyPVPRankRes backRes = evt.data as DivinaMProtocol.PVP.MyPVPRankRes;

                    // A rank of 0 or below leaves the stored rank as it was.
                    if (backRes.mMyRank > 0)
                    {
                        MyPVPRank = backRes.mMyRank;
                    }

                    // else do nothing
                    nextAllowedMyPVPRankRequestTime = ServerTime.UnixTimeStamp + PVPCommonData.PVPRequestTimeInterval;
                    PlayerDataModule.Instance.LocalData.nowPVPSeasonID = PVPModule.Instance.IsPvpRuning();
                    if (callbackFunc != null)
                        callbackFunc();
                }
            });
        }

        // The callback runs right away with whatever is cached, whether or not a request was sent;
        // when a request goes out, it runs again on the response.
        if (callbackFunc != null)
            callbackFunc();
    }

    public void GetPVPRankFromServer(Action callbackFunc)//向server要PVP名次
    {
        if (ServerTime.UnixTimeStamp > nextAllowedPVPRankRequestTime)
        {
            var req = new DivinaMProtocol.PVP.PVPRankListReq();
            GameServerService.Instance.SendCommand(req, evt =>
            {
                if (evt.data != null && evt.data is DivinaMProtocol.PVP.PVPRankListRes)
                {
                    DivinaMProtocol.PVP.PVPRankListRes backRes = evt.data as DivinaMProtocol.PVP.PVPRankListRes;

                    PVPRankInfoList = backRes.m_listPVPRank;
                    // Throttles the next request by PVPRequestTimeInterval and records the season
                    // that is running now.
                    nextAllowedPVPRankRequestTime = ServerTime.UnixTimeStamp + PVPCommonData.PVPRequestTimeInterval;
                    PlayerDataModule.Instance.LocalData.nowPVPSeasonID = PVPModule.Instance.IsPvpRuning();
                    if (callbackFunc != null)
                        callbackFunc();

                }
            });
        }

        if (callbackFunc != null)
            callbackFunc();
    }

    public int GetPVPGradeByPoint(int nPoint)
    {
        DataTable PVPData = ConstDataUtil.DataReader.GetTable((int)ConstDataTables.PVP);
        List<PVP> PVPRowList = PVPData.ListRows<PVP>();

        // Reversing the rows makes the scan hit the highest threshold at or below nPoint first,
        // assuming rows ascend by n_RANKPOINT. Example: thresholds 0, 100, 300 and nPoint 150 give
        // the row with 100. A score below every threshold returns 1.
        PVPRowList.Reverse();
        foreach (PVP row in PVPRowList)
        {
            if (nPoint >= row.n_RANKPOINT)
            {
                return row.n_ID;
            }
        }
        return 1;
    }

    //依積分取得稱號名稱
    public string GetGradeName(int nPoint)
    {
        int id = GetPVPGradeByPoint(nPoint);

        // Looks up PVP_TIP by the grade ID; an empty string means no tip row exists.
        PVP_TIP pvpTipRow = ConstDataUtil.DataReader.GetRow<PVP_TIP>("PVP_TIP", id);

        if (pvpTipRow != null)
        {
            return pvpTipRow.s_RANK_NAME;
        }

        return string.Empty;
    }
    //依積分取得稱號icon name
    public string GetGradeIconName(int nPoint)
    {
        DataTable PVPData = ConstDataReader.Instance.GetTable("PVP");
        List<PVP> PVPRowList = PVPData.ListRows<PVP>();

        PVPRowList.Reverse();
        // Same reversed scan as GetPVPGradeByPoint, but it returns the row's icon name, or an
        // empty string when nPoint is below every threshold.
        foreach (PVP row in PVPRowList)
        {
            if (nPoint >= row.n_RANKPOINT)
            {
                return row.s_RANKICON;
            }
        }
        return string.Empty;
    }

    //依積分取得稱號icon background name
    public string GetGradeIconBackgroundName(int nPoint)
    {
        DataTable PVPData = ConstDataReader.Instance.GetTable("PVP");
        List<PVP> PVPRowList = PVPData.ListRows<PVP>();

        PVPRowList.Reverse();
        foreach (PVP row in PVPRowList)
        {
            if (nPoint >= row.n_RANKPOINT)
            {
                return row.s_RANKICON2;
            }
        }
        return string.Empty;
    }

    //下一階分
    public int GetPVPNextRankScore()
    {
        int score = PlayerDataModule.Instance.PlayerPVPInfoData.score;
        DataTable PVPData = ConstDataReader.Instance.GetTable("PVP");
        // Returns the first threshold above the current score, in table order. Example: thresholds
        // 0, 100, 300 and score 150 give 300; a score at or above every threshold gives 0.
        foreach (PVP row in PVPData)
        {
            if (score >= row.n_RANKPOINT)
                continue;
            else
                return row.n_RANKPOINT;
        }
        return 0;
    }

    //上一階分
    public int GetPVPPreRankScore()
    {
        int score = PlayerDataModule.Instance.PlayerPVPInfoData.score;
        int preScore = 0;
        DataTable PVPData = ConstDataReader.Instance.GetTable("PVP");

        // Keeps the last threshold not above the score and stops at the first one above it.
        // Example: thresholds 0, 100, 300 and score 150 give 100; a score below every threshold
        // gives 0.
        foreach (PVP row in PVPData)
        {
            if (score >= row.n_RANKPOINT)
            {
                preScore = row.n_RANKPOINT;
            }
            else
                return preScore;
        }
        return preScore;
    }

    public string GetPVPBuffName(int nBuffID)
    {
        // Returns null when there is no buff row, when the buff type is 0, or when there is no tip
        // row for the type.
        string nSkillText = null;
        RANDOMBUFF rowBuff = ConstDataReader.Instance.GetRow<RANDOMBUFF>("RANDOMBUFF", nBuffID);
        if (rowBuff == null)
            return nSkillText;

        int nBuffType = rowBuff.n_TYPE;
        if (nBuffType == 0)
            return nSkillText;

        int nBuffValue = rowBuff.n_VALUE;
        RANDOMBUFF_TIP rowSkill = ConstDataReader.Instance.GetRow<RANDOMBUFF_TIP>("RANDOMBUFF_TIP", nBuffType);
        if (rowSkill == null)
            return nSkillText;

        nSkillText = rowSkill.s_CONTENT;
        // Fills the $V1 placeholder with the buff's value. Example: "$V1" and value 5 give "5".
        nSkillText = nSkillText.Replace("$V1", nBuffValue.ToString());

        return nSkillText;
    }
    public void UpdatePVPRankRewardDataDBHandler(object obj)
    {
        // Registered in Initialize; other payload types are ignored and the stored list is left
        // unchanged.
        var res = obj as DivinaMProtocol.PVP.PVPRankRewardRes;
        if (res == null) return;
        PVPRankRewardData = res.listPVPRankRewardDBData;
    }
    private List<DivinaMProtocol.Common.PVPRankRewardData> listPVPRankRewrdData;
    public List<DivinaMProtocol.Common.PVPRankRewardData> PVPRankRewardData
    {
        get { return listPVPRankRewrdData; }
        set { listPVPRankRewrdData = value; }
    }

    #region Start / End BattleInfo

    public void SendPVPBattleStartToServer(Int64 rivalIdentify)
    {
        // Checks the level and the running season locally, and shows a message instead of sending
        // when either fails.
        int nPlayerLevel = ConstDataUtil.GetPlayerLevel(PlayerDataModule.Instance.PlayerInfoData.Exp, 1);
        if (nPlayerLevel < ConstDataUtil.GetIVariable(158))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(835));
            return;
        }

        if (IsPvpRuning() == 0)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(635));
            return;
        }

        var req = new DivinaMProtocol.PVP.PVPStartReq();
        req.m_rivalIdentify = rivalIdentify;
        GameServerService.Instance.SendCommand(req, ReceivePVPBattleStartRes);
    }

    

    private void ReceivePVPBattleStartRes(ServerServiceEvent evt)
    {
        if (evt.data != null && evt.data is DivinaMProtocol.PVP.PVPStartRes)
        {
            DivinaMProtocol.PVP.PVPStartRes backRes = evt.data as DivinaMProtocol.PVP.PVPStartRes;

            //remove rival on matchList.
            foreach (RivalInfo rival in listMatchRival)
            {
                if (rival.Identify == backRes.m_rivalIdentify)
                {
                    listMatchRival.Remove(rival);
                    break;
                }
            }

            if (backRes.iResultValue == DivinaMProtocol.Response_Result.err_PreviousProcessing)
            {
                DNMTools.ShowMessage((int)backRes.iResultValue);
                return;
            }

            if (backRes.iResultValue != DivinaMProtocol.Response_Result.success_PermitPVPStart)
            {
                DNMTools.ShowMessage((int)backRes.iResultValue);
                return;
            }

            //init rivalParty
            if (CreateRivalParty(backRes.m_rivalBag, backRes.m_leaderIdentify) == false)
            {
                UnityEngine.Debug.Log("===== 對手隊伍建立失敗 =====");
                return;
            }

            // Sets the battle time limit from constant 145 and stores the rival, which
            // SendPVPBattleEndToServer later sends back to the server.
            BattleModule.Instance.BattleLimitTime = ConstDataUtil.GetIVariable(145);
            currentRivalIdentify = backRes.m_rivalIdentify;

            if (OnPVPBattleStartRes != null)
                OnPVPBattleStartRes();

            // Save data is prepared for the PVP stage before the battle scene loads.
            SaveDataMgr.Instance.InitSaveData(PVPStageID);

            UIManager.Instance.LoadScene("6Battle3DScene", true);
        }
    }

    private long currentRivalIdentify = 0;
    /// <summary>
    /// Remembered from the end request because the response handler builds the result popup from
    /// it, not from the server response.
    /// </summary>
    private bool bWinOrLose = false;

    public void SendPVPBattleEndToServer(bool bResult)
    {
        // Takes the pre-battle score and buff before the request, so the old values stay available
        // after the response.
        nMyOldPVPScore = PlayerDataModule.Instance.PlayerPVPInfoData.score;
        nMyOldPVPBonusBuffID = PlayerDataModule.Instance.PlayerPVPInfoData.Buff;

        bWinOrLose = bResult;

        var req = new DivinaMProtocol.PVP.PVPEndReq();
        req.m_rivalIdentify = currentRivalIdentify;
        req.m_bWinTheMatch = bResult;
        GameServerService.Instance.SendCommand(req, ReceivePVPEndStartRes);
    }

    private void ReceivePVPEndStartRes(ServerServiceEvent evt)
    {
        if (evt.data != null && evt.data is DivinaMProtocol.PVP.PVPEndRes)
        {
            BattleResultUIData resultUIData = new BattleResultUIData();
            resultUIData.bWin = bWinOrLose;

            UIManager.Instance.Popup(UIName.Battle_Result, resultUIData, false, false, false);

            if (OnPVPBattleEndRes != null)
                OnPVPBattleEndRes();
        }
    }

    #endregion

    #region PVP Rival Party

    /// <summary>
    /// Rebuilt by each successful CreateRivalParty; the chemistry lookups below read the rival's
    /// cards from it.
    /// </summary>
    public PartyItem rivalParty;

    private bool CreateRivalParty(CardBag cardBag, Int64 leaderID)
    {
        // A null or empty bag fails, so a rival with no cards never reaches the battle.
        if (cardBag == null || cardBag.Cards == null || cardBag.Cards.Count <= 0)
        {
            UnityEngine.Debug.Log("====== 隊伍資料為NULL ======");
            return false;
        }

        var nowMembers = new List<CardItem>();
        foreach (CardInfo info in cardBag.Cards)
        {
            if (info == null)
                continue;

            var newMember = CardItem.CreateCardItem(info, BaseCard.eCardType.PVPCARD);
            if (newMember == null) continue;

            nowMembers.Add(newMember);
            UnityEngine.Debug.Log("====== 隊伍成員:" + newMember.CardID + " ======");

        }

        if (rivalParty != null)
        {
            rivalParty = null;
        }

        var lockList = new List<bool>();
        lockList.Add(false);
        // The party size comes from a PartyItem built with a single lock entry; more cards than
        // its MemberList slots fail the build.
        rivalParty = new PartyItem(0, lockList);

        if (nowMembers.Count > rivalParty.MemberList.Count)
        {
            UnityEngine.Debug.Log("====== 隊伍成員數量大於預設上限 ======");
            return false;
        }

        UnityEngine.Debug.Log("====== 隊伍成員數量 : " + nowMembers.Count + " ======");

        for (int i = 0; i < rivalParty.MemberList.Count; i++)
        {
            // Slots past the last card are filled with null so no stale member from earlier use
            // remains.
            CardItem nextMember = nowMembers.Count > i ? nowMembers[i] as CardItem : null;
            rivalParty.ChangeMember(i, nextMember, false);

            // When the card matching leaderID is found at slot i, it is swapped into slot 0. Slot
            // 0 needs no swap, and after a swap slot i holds the card that was in slot 0.
            if (nextMember != null && i != 0 && nextMember.UniqueID == leaderID)
            {
                rivalParty.Exchange(0, i);
            }
        }

        return true;
    }

    public Dictionary<int, List<int>> GetPVPRivalActiveChemistries()
    {
        // Returns null with no party and omits any card that has no active chemistry. A card ID
        // that appears twice is looked up only once.
        if (rivalParty == null || rivalParty.MemberList.Count <= 0)
            return null;

        var result = new Dictionary<int, List<int>>();
        foreach (CardSlot cardSmile in rivalParty.MemberList)
        {
            if (cardSmile == null || cardSmile.CurrentItem == null)
                continue;

            if (result.ContainsKey(cardSmile.CurrentItem.CardID))
                continue;

            List<int> actList = GetActiveChemistriesByCard(cardSmile.CurrentItem);
            if (actList != null)
                result.Add(cardSmile.CurrentItem.CardID, actList);
        }

        return result;
    }

    public List<int> GetActiveChemistriesByCard(CardItem card)
    {
        if (card == null)
            return null;

        // Only chemistries whose required comrades are all in rivalParty count, whichever card is
        // passed in.
        List<int> chemistryIDs = ModuleBase<PartyModule>.Instance.GetChemistries(card.CardID);//查護主卡至少有一個以上化學反應
        if (chemistryIDs == null)
            return null;

        // Stays null unless at least one chemistry is active, so callers get null rather than an
        // empty list.
        List<int> actChemistries = null;

        foreach (int id in chemistryIDs)
        {
            var reqCmrIDs = ModuleBase<PartyModule>.Instance.GetChemistryRequiredComrade(id);
            bool allComradeAct = true;

            foreach (int cmradeID in reqCmrIDs)
            {
                if (!FindComradeInParty(cmradeID))
                {
                    allComradeAct = false;
                    break;
                }
            }

            if (allComradeAct)
            {
                if (actChemistries == null)
                    actChemistries = new List<int>();

                // The list holds each active chemistry's n_RESULT from the ASSEMBLE table, and
                // chemistry IDs without a row are skipped.
                ASSEMBLE row = ConstDataUtil.GetRowData<ASSEMBLE>(ConstDataTables.ASSEMBLE, id);
                if (row != null)
                    actChemistries.Add(row.n_RESULT);
            }
        }

        return actChemistries;
    }

    public bool FindComradeInParty(int comradeID)
    {
        if (rivalParty == null || rivalParty.MemberList.Count <= 0)
            return false;

        // Matches by CardID and skips empty slots.
        foreach (CardSlot cardSmile in rivalParty.MemberList)
        {
            if (cardSmile.CurrentItem == null)
                continue;

            if (cardSmile.CurrentItem.CardID == comradeID)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region pvp openTime

    private List<PVP_SCHEDULE> listPVPSchedule;

    public int IsPvpRuning()
    {
        // The schedule table is read once and cached for both schedule methods.
        if (listPVPSchedule == null)
            listPVPSchedule = ConstDataReader.Instance.GetTable("PVP_SCHEDULE").ListRows<PVP_SCHEDULE>();

        if (listPVPSchedule == null)
            return 0;

        foreach (PVP_SCHEDULE pvpSchedule in listPVPSchedule)
        {
            int year_start, month_start, day_start, hour_start;
            // The start and end values are strings converted to int and passed to
            // ConstDataTimeToRealDay; the resulting DateTime uses whole hours only.
            DivinaMProtocol.Common.ActivityMethod.ConstDataTimeToRealDay(Convert.ToInt32(pvpSchedule.s_START_TIME), out year_start, out month_start, out day_start, out hour_start);

            int year_end, month_end, day_end, hour_end;
            DivinaMProtocol.Common.ActivityMethod.ConstDataTimeToRealDay(Convert.ToInt32(pvpSchedule.s_END_TIME), out year_end, out month_end, out day_end, out hour_end);

            var realTimeStart = new DateTime(year_start, month_start, day_start, hour_start, 0, 0);
            var realTimeEnd = new DateTime(year_end, month_end, day_end, hour_end, 0, 0);
            // Both bounds are strict, so the season is not running at the exact start or end hour.
            // The first matching row in table order wins.
            if (ServerTime.Date < realTimeEnd && ServerTime.Date > realTimeStart)
            {
                return pvpSchedule.n_ID;
            }
        }

        return 0;
    }

    public PVP_SCHEDULE FindNextPvpSchedule()
    {
        if (listPVPSchedule == null)
            listPVPSchedule = ConstDataReader.Instance.GetTable("PVP_SCHEDULE").ListRows<PVP_SCHEDULE>();

        if (listPVPSchedule == null)
            return null;

        // Returns the first row in table order whose start is still in the future, so it is the
        // nearest season only if rows are sorted by start time.
        foreach (PVP_SCHEDULE pvpSchedule in listPVPSchedule)
        {
            int year_start, month_start, day_start, hour_start;
            DivinaMProtocol.Common.ActivityMethod.ConstDataTimeToRealDay(Convert.ToInt32(pvpSchedule.s_START_TIME), out year_start, out month_start, out day_start, out hour_start);

            var realTimeStart = new DateTime(year_start, month_start, day_start, hour_start, 0, 0);
            if (ServerTime.Date < realTimeStart)
            {
                return pvpSchedule;
            }
        }

        return null;
    }

    #endregion
}
