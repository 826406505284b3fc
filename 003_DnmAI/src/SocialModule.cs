/*
 * Holds the client's friend list, pending friend applications, a server-supplied list of
 * non-friend adventurers and cooldowns on friends already borrowed, and sends the friend-related
 * server requests. Request methods send a command through GameServerService and change the local
 * lists only inside the reply callback, after checking the reply is the expected response type.
 * Several Update methods skip their request until a per-request interval has passed since the last
 * stored update time, compared against ServerTime.UnixTimeStamp. ComradeList lazily rebuilds a
 * shuffled, capped mix of friends off cooldown and adventurers whenever IsNeedtoReGenerating is
 * set, which adventurer refreshes and MarkComradeBeUsed do. NotifyCount is the apply-list size,
 * announced through NotifyCountChangedEvent after apply-list refreshes and confirmations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Friend;
using UnityEngine;

public class SocialModule : ModuleBase<SocialModule>,INotifyCounter
{
    /// <summary>
    /// Pending applications to this player; refreshes replace it only with a non-null list, and
    /// ConfirmApply and RejectApply remove single entries.
    /// </summary>
    List<AdventurerInfo> listApply = new List<AdventurerInfo>();
    /// <summary>
    /// Friends; FriendListHandler and UpdateFriendListFromIntegrateReq swap in a new list object,
    /// so a reference taken earlier from FriendList is not the one updated afterwards.
    /// </summary>
    List<AdventurerInfo> listFriend = new List<AdventurerInfo>();
    /// <summary>
    /// Each read builds a fresh copy of the friends, drops those below the RAID_LV level, shuffles,
    /// then trims to RAID_FRIEND_MAX, so two reads can return different friends. Example: 12
    /// qualifying friends with a maximum of 5 gives RemoveRange(5, 7), leaving 5 random ones. The
    /// result is also stored in listAssistHelpFriend.
    /// </summary>
    public List<AdventurerInfo> AssistHelpList
    {
        get
        {
            listAssistHelpFriend = new List<AdventurerInfo>(listFriend);
            listAssistHelpFriend.RemoveAll(x=>{return x.m_nPlayerLevel<ConstDataUtil.GetIVariable("RAID_LV",25);});
            listAssistHelpFriend.Shuffle();
            if (listAssistHelpFriend.Count > ConstDataUtil.GetIVariable("RAID_FRIEND_MAX"))
            {
                listAssistHelpFriend.RemoveRange(ConstDataUtil.GetIVariable("RAID_FRIEND_MAX"), listAssistHelpFriend.Count - ConstDataUtil.GetIVariable("RAID_FRIEND_MAX"));
            }
            lastShuffleHelpListTime = ServerTime.UnixTimeStamp + AssistCommonData.ShuffleHelpListTimeInterval;
            return listAssistHelpFriend;
        }
    }
    public bool HaveAlreadySetInviter
    {
        get
        {
            // An InviterID of zero means no inviter is recorded in the player data.
            return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviterID != 0;
        }
    }

    private int lastShuffleHelpListTime;
    public List<AdventurerInfo> listAssistHelpFriend;
    private int lastUpdateFriendNotifyTime;
    /// <summary>
    /// Starts true so the first ComradeList read builds the list.
    /// </summary>
    public bool IsNeedtoReGenerating = true;

    public bool IsFriendNotifyUpdated
    {
        get
        {
            // True while the last notify update is within the interval. Example: last 1000,
            // interval 60 gives true up to 1060; at 1061 it is false, exactly when
            // UpdateFriendNotify's strict check sends a request.
            return lastUpdateFriendNotifyTime + SocialCommonData.FriendNotifyRequestTimeInterval >= ServerTime.UnixTimeStamp;
        }

    }
    private int lastUpdateApplyListTime;

    public bool IsApplyListUpdated
    {
        get
        {
            // Same window rule as IsFriendNotifyUpdated, against the apply-list time that
            // UpdateFriendApplyList checks.
            return lastUpdateApplyListTime + SocialCommonData.ApplyListRequestTimeInterval >= ServerTime.UnixTimeStamp;
        }

    }
    private int lastUpdateAdventurerTime;

    /// <summary>
    /// Output of GenerateRealListForSelecting, returned by ComradeList.
    /// </summary>
    List<AdventurerInfo> listComrade = new List<AdventurerInfo>();
    /// <summary>
    /// Adventurers from the last AdventurerListRes with current friends removed; shrinks as
    /// MarkComradeBeUsed and ConfirmApply take entries out.
    /// </summary>
    List<AdventurerInfo> listAdventurer = new List<AdventurerInfo>();
    List<AdventurerInfo> listGiver = new List<AdventurerInfo>();

    public List<AdventurerInfo> ApplyList
    {
        get
        {
            return listApply;
        }
    }
    public int ApplyNumber
    {
        get
        {
            return listApply.Count;
        }
    }
    public List<AdventurerInfo> FriendList
    {
        get
        {
            return listFriend;
        }
    }
    public int FriendNumber
    {
        get
        {
            return listFriend.Count;
        }
    }
    /// <summary>
    /// Friend capacity: a base value from ConstDataUtil plus the player's ExtraFriendSpace;
    /// SendFriendApply and ConfirmApply refuse locally once FriendNumber reaches it.
    /// </summary>
    public int FriendSpace
    {
        get
        {
            return ConstDataUtil.GetIVariable(13) + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ExtraFriendSpace;
        }
    }

    public int NotifyCount
    {
        get
        {
            // Reports zero when no apply list is held.
            return listApply != null ? listApply.Count : 0;
        }
    }

    public List<AdventurerInfo> ComradeList
    {
        get
        {
            // The flag keeps the same selection across reads until an adventurer refresh or
            // MarkComradeBeUsed sets it again, since each rebuild reshuffles.
            if (IsNeedtoReGenerating)
            {
                GenerateRealListForSelecting();
                IsNeedtoReGenerating = false;
            }
            return listComrade;
        }
    }
    public bool IsAdventurerUpdated
    {
        get
        {
            // Same window rule as IsFriendNotifyUpdated, for the adventurer list time stamped by
            // UpdateAdventurerList.
            return lastUpdateAdventurerTime + SocialCommonData.AdventurerRequestTimeInterval >= ServerTime.UnixTimeStamp;
        }
    }

    /// <summary>
    /// Set by MarkComradeBeUsed only when the chosen comrade came from listAdventurer; choosing a
    /// friend leaves it null.
    /// </summary>
    private AdventurerInfo currentTeammateInfo;
    public AdventurerInfo CurrentTeammateInfo
    {
        get
        {
            return currentTeammateInfo;
        }
    }
    public void ClearCurrentTeammateInfo()
    {
        currentTeammateInfo = null;
    }

    private int lastUpdateAPGiver;

    public bool IsAPGiverUpdated
    {
        get
        {
            // Same window rule as the other Is...Updated properties, for lastUpdateAPGiver.
            return lastUpdateAPGiver + SocialCommonData.ComplimentaryAPRequestTimeInterval >= ServerTime.UnixTimeStamp;
        }
    }
    public List<AdventurerInfo> ComplimentaryAPList
    {
        get
        {
            return listGiver;
        }
    }

    public void GetMyComplimentaryAPGiverList()
    {
        if (IsAPGiverUpdated)
        {
            return;
        }
    }

    public override void Startup()
    {

    }

    public override void Initialize()
    {
        // Registers the three reply handlers by request type; FriendApplyListHandler and
        // FriendNotifyHandler are also passed directly as reply callbacks by their Update methods.
        RegisterCommandHandler<FriendListReq>(FriendListHandler);
        RegisterCommandHandler<FriendApplyListReq>(FriendApplyListHandler);
        RegisterCommandHandler<GetMyFriendNotifyReq>(FriendNotifyHandler);

    }

    public override void UpdateSyncData(GameServerRes res)
    {

    }

    /// <summary>
    /// Clears only the used flag on each friend; cooldown entries in dicFriendCoolDown stay until
    /// their time passes.
    /// </summary>
    public override void ResetDaily()
    {
        foreach (var item in FriendList)
        {
            item.m_bIsUsed = false;
        }
    }

    /// <summary>
    /// Friend player ID mapped to the Unix time until which that friend is left out of the
    /// selection; MarkComradeBeUsed writes it, and expired entries stay but no longer match.
    /// </summary>
    Dictionary<long, int> dicFriendCoolDown = new Dictionary<long, int>();

    /// <summary>
    /// Collects friends with no cooldown entry or an expired one. Example: cooldown until 2000
    /// excludes the friend at time 1999 and includes them at 2000, because the test is strictly
    /// greater.
    /// </summary>
    private List<AdventurerInfo> GetLimitedFriendList()
    {
        List<AdventurerInfo> list = new List<AdventurerInfo>();
        foreach (var item in listFriend)
        {
            if (dicFriendCoolDown.ContainsKey(item.m_nPlayerID) && dicFriendCoolDown[item.m_nPlayerID] > ServerTime.UnixTimeStamp)
            {
                continue;
            }
            else
            {
                list.Add(item);
            }
        }
        return list;
    }

    public void GetFriendList()
    {
        FriendListReq req = new FriendListReq();
        Singleton<GameServerService>.Instance.SendCommand(req);
    }

    /// <summary>
    /// Friends come first, then adventurers, each shuffled and capped separately. Example: 8
    /// friends off cooldown with a limit of 3 and 20 adventurers with a limit of 5 give 3 + 5 = 8
    /// entries. Copying listAdventurer keeps the stored list's order unchanged by the shuffle.
    /// </summary>
    public void GenerateRealListForSelecting()
    {
        listComrade.Clear();

        List<AdventurerInfo> l1 = GetLimitedFriendList();
        List<AdventurerInfo> l2 = new List<AdventurerInfo>(listAdventurer);

        l1.Shuffle();
        l2.Shuffle();

        if (l1.Count > SocialCommonData.FriendLimitInPrepareBattle)
        {
            l1.RemoveRange(SocialCommonData.FriendLimitInPrepareBattle, l1.Count - SocialCommonData.FriendLimitInPrepareBattle);
        }
        
        if (l2.Count > SocialCommonData.AdventurerLimitInPrepareBattle)
        {
            l2.RemoveRange(SocialCommonData.AdventurerLimitInPrepareBattle, l2.Count - SocialCommonData.AdventurerLimitInPrepareBattle);
        }

        listComrade.AddRange(l1);
        listComrade.AddRange(l2);
    }

    /// <summary>
    /// Sends only when the card differs from the current AgentUID; otherwise no request is made and
    /// callbackFunc is not invoked. The callback runs only for a SetPlayerAgentRes reply.
    /// </summary>
    public void SetAgentCard(long agentIdentify, Action callbackFunc)
    {
        if (agentIdentify != ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AgentUID)
        {
            SetPlayerAgentReq req = new SetPlayerAgentReq();
            req.m_iAgentIdentify = agentIdentify;
            Singleton<GameServerService>.Instance.SendCommand(req, evt =>
            {
                if (evt.data != null && evt.data is SetPlayerAgentRes)
                {
                    if (callbackFunc != null)
                    {
                        callbackFunc();
                    }
                }
            });
        }
    }

    public void UpdateAdventurerList()
    {
        // Refetches once the interval has passed, or at any time while the list holds fewer than
        // the minimum, even if it is still fresh.
        if (ServerTime.UnixTimeStamp > lastUpdateAdventurerTime + SocialCommonData.AdventurerRequestTimeInterval || listAdventurer.Count < SocialCommonData.AdventurerListMinimum)
        {
            AdventurerListReq req = new AdventurerListReq();
            Singleton<GameServerService>.Instance.SendCommand(req, evt =>
            {
                if (evt.data != null && evt.data is AdventurerListRes)
                {
                    AdventurerListRes res = evt.data as AdventurerListRes;
                    // The reply's list object replaces the old one, and friends are filtered out
                    // of it below.
                    this.listAdventurer = res.m_AdventurerList;
                    lastUpdateAdventurerTime = ServerTime.UnixTimeStamp;
                    // Walking backwards keeps the remaining indices valid after each Remove.
                    for (int i = listAdventurer.Count - 1; i >= 0; i--)
                    {
                        AdventurerInfo info = listAdventurer[i];
                        bool isFound = false;
                        foreach (var item in listFriend)
                        {
                            if (item.m_nPlayerID == info.m_nPlayerID)
                            {
                                isFound = true;
                                break;
                            }
                        }

                        if (isFound)
                        {
                            Debug.Log(string.Format("Remove {0} from listAdventurer", info.m_nPlayerID));
                            listAdventurer.Remove(info);
                        }
                    }

                    // Makes the next ComradeList read rebuild from the new adventurers.
                    IsNeedtoReGenerating = true;
                }
            });
        }
    }

    public List<MenuData> ListSorterItem()
    {
        // The array length must equal the number of ComradeSortType values, and each enum value is
        // used as an index into it, so the values must run 0..n-1.
        int[] indexlsit = { 256, 126, 127, 125, 743 };

        List<MenuData> list = new List<MenuData>();
        if(indexlsit.Length != System.Enum.GetValues(typeof(ComradeListItem.ComradeSortType)).Length)
        {
            // A length mismatch yields an empty menu rather than indexing out of range.
            return list;
        }

        foreach (int value in System.Enum.GetValues(typeof(ComradeListItem.ComradeSortType)))
        {
            list.Add(new MenuData(ConstDataUtil.GetUIText(indexlsit[value]),value));
        }
        return list;
    }

    public List<MenuData> ListFilterItem()
    {
        // The All entry first, then one entry per role, each carrying its RoleType as the menu
        // value.
        List<MenuData> list = new List<MenuData>()
        {
            new MenuData(ConstDataUtil.GetUIText(517),  RoleType.ALL),
            new MenuData(ConstDataUtil.GetVariableText(1, 1), RoleType.TANK),
            new MenuData(ConstDataUtil.GetVariableText(1, 2), RoleType.MELEE),
            new MenuData(ConstDataUtil.GetVariableText(1, 4), RoleType.MAGIC),
            new MenuData(ConstDataUtil.GetVariableText(1, 8), RoleType.HEAL),
        };
        return list;
    }

    /// <summary>
    /// Resets the current teammate and flags the selection for rebuild. A matching friend gets a
    /// cooldown and m_bIsUsed; a matching adventurer becomes currentTeammateInfo and is dropped
    /// from listAdventurer. An ID found in neither list leaves currentTeammateInfo null.
    /// </summary>
    public void MarkComradeBeUsed(long comradeIdentify)
    {
        currentTeammateInfo = null;
        IsNeedtoReGenerating = true;
        foreach (var item in listFriend)
        {
            if (item.m_nPlayerID == comradeIdentify)
            {
                // Cooldown end is now plus a configured number of seconds. Example: now 1000 and a
                // value of 3600 give 4600.
                int nCool_time = ServerTime.UnixTimeStamp + ConstDataUtil.GetIVariable(198);
                if (dicFriendCoolDown.ContainsKey(comradeIdentify))
                {
                    dicFriendCoolDown[comradeIdentify] = nCool_time;
                }
                else
                {
                    dicFriendCoolDown.Add(comradeIdentify, nCool_time);
                }
                item.m_bIsUsed = true;
                break;
            }
        }

        foreach (var item in listAdventurer)
        {
            if (item.m_nPlayerID == comradeIdentify)
            {
                currentTeammateInfo = item;
                listAdventurer.Remove(item);
                // Leaving the foreach right after Remove avoids the List enumerator's exception on
                // the next step.
                break;
            }
        }
    }

    void FriendListHandler(object obj)
    {
        // Any other object type is ignored without touching the list.
        FriendListRes res = obj as FriendListRes;
        if (res == null) { return; }
        listFriend = res.m_FriendList;
    }

    /// <summary>
    /// 從網路訊息接手處理好友資訊封包 for the notify
    /// </summary>
    public void UpdateFriendListFromIntegrateReq(List<AdventurerInfo> list)
    {
        // Unlike FriendListHandler, this also removes each new friend from listAdventurer; the
        // inner break after Remove keeps that foreach valid.
        listFriend = list;

        foreach (var item in listFriend)
        {
            foreach (var item2 in listAdventurer)
            {
                if (item.m_nPlayerID == item2.m_nPlayerID)
                {
                    listAdventurer.Remove(item2);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The friend is removed locally and the callback invoked only when the reply reports success;
    /// other results give no callback.
    /// </summary>
    public void DeleteFriend(long playerID, System.Action deleteFriendResponse)
    {
        DeleteFriendReq req = new DeleteFriendReq();
        req.m_nPlayerID = playerID;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is DeleteFriendRes)
            {
                DeleteFriendRes res = evt.data as DeleteFriendRes;
                if (res.iResultValue == Response_Result.success_SocialDeleteFriend)
                {
                    foreach (var item in listFriend)
                    {
                        if (item.m_nPlayerID == playerID)
                        {
                            listFriend.Remove(item);
                            break;
                        }
                    }

                    if (deleteFriendResponse != null)
                    {
                        deleteFriendResponse();
                    }
                }
            }
        });
    }

    public void SearchAdventurer(int inviteCode, System.Action<AdventurerInfo> searchResponse)
    {
        SearchPlayerReq req = new SearchPlayerReq();
        req.m_nSearchInviteCode = inviteCode;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is SearchPlayerRes)
            {
                SearchPlayerRes res = evt.data as SearchPlayerRes;
                // The callback gets the reply's adventurer info as delivered, with no local list
                // changes.
                if (searchResponse != null)
                {
                    searchResponse(res.m_AdventurerInfo);
                }
            }
        });
    }

    /// <summary>
    /// Three local checks answer through the callback without contacting the server: own invite
    /// code gives err_SocialSelf, own list full, then target's list full. Otherwise the server's
    /// result is passed through and no local list changes.
    /// </summary>
    public void SendFriendApply(AdventurerInfo info, System.Action<Response_Result> applyResponse)
    {
        if (info.m_nInviteCode == ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialSelf);
            }
            return;
        }

        if (FriendNumber >= FriendSpace)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialMyFriendListFull);
            }
            return;
        }

        if (info.m_bFriendListFull)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialPlayerFriendListFull);
            }
            return;
        }
            
        BeFriendReq req = new BeFriendReq();
        req.m_nTargetIdentify = info.m_nPlayerID;
        req.m_nTargetInviteCode = info.m_nInviteCode;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is BeFriendRes)
            {
                BeFriendRes res = evt.data as BeFriendRes;
                if (applyResponse != null)
                {
                    applyResponse(res.iResultValue);
                }
            }
        });
    }

    void FriendApplyListHandler(object obj)
    {
        FriendApplyListRes res = obj as FriendApplyListRes;
        if (res == null) { return; }
        // A reply without a list keeps the current one but still stamps the time and raises the
        // event.
        if (res.m_FriendApplyList != null)
        {
            listApply = res.m_FriendApplyList;
        }
        lastUpdateApplyListTime = ServerTime.UnixTimeStamp;
        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }
    }

    /// <summary>
    /// 從網路訊息接手處理好友申請封包 for the notify
    /// </summary>
    public void UpdateFriendApplyListFromIntegrateReq(List<AdventurerInfo> list)
    {
        if (list != null)
        {
            listApply = list;
        }

        lastUpdateApplyListTime = ServerTime.UnixTimeStamp;
        if (NotifyCountChangedEvent != null)
        {
            NotifyCountChangedEvent();
        }
    }


    public void UpdateFriendApplyList()
    {
        if (ServerTime.UnixTimeStamp > lastUpdateApplyListTime + SocialCommonData.ApplyListRequestTimeInterval)
        {
            FriendApplyListReq req = new FriendApplyListReq();
            // The reply goes to the same handler Initialize registered for this request type.
            Singleton<GameServerService>.Instance.SendCommand(req, FriendApplyListHandler);
        }
    }

    /// <summary>
    /// Runs the same capacity checks as SendFriendApply, minus the self check. On success or
    /// err_SocialPlayerFriendListFull the applicant leaves the apply and adventurer lists, but only
    /// success adds them as a friend; every matching reply's result reaches the callback.
    /// </summary>
    public void ConfirmApply(AdventurerInfo info, System.Action<Response_Result> applyResponse)
    {
        if (FriendNumber >= FriendSpace)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialMyFriendListFull);
            }
            return;
        }

        if (info.m_bFriendListFull)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialPlayerFriendListFull);
            }
            return;
        }

        ConfirmFriendApplyReq req = new ConfirmFriendApplyReq();
        req.m_nPlayerID = info.m_nPlayerID;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is ConfirmFriendApplyRes)
            {
                ConfirmFriendApplyRes res = evt.data as ConfirmFriendApplyRes;
                Debug.Log("Confirm" + res.iResultValue);
                if (res.iResultValue == Response_Result.err_SocialPlayerFriendListFull || res.iResultValue == Response_Result.success_SocialConfirmFriendApply)
                {
                    foreach (var item in listApply)
                    {
                        if (item.m_nPlayerID == info.m_nPlayerID)
                        {
                            Debug.Log("Remove from apply list");
                            listApply.Remove(item);
                            break;
                        }
                    }

                    foreach (var item in listAdventurer)
                    {
                        if (item.m_nPlayerID == info.m_nPlayerID)
                        {
                            Debug.Log("Remove from guest list");
                            listAdventurer.Remove(item);
                            break;
                        }
                    }

                    if (res.iResultValue == Response_Result.success_SocialConfirmFriendApply)
                    {
                        Debug.Log("Add to Friend list");
                        // The same info object passed in is added, so it is shared with the
                        // caller.
                        listFriend.Add(info);
                    }

                    if (NotifyCountChangedEvent != null)
                    {
                        NotifyCountChangedEvent();
                    }
                }
                if (applyResponse != null)
                {
                    applyResponse(res.iResultValue);
                }
            }
        });
    }

    /// <summary>
    /// The entry is removed only on success, yet the callback runs for every RejectFriendApplyRes
    /// and receives no result.
    /// </summary>
    public void RejectApply(AdventurerInfo info, System.Action applyResponse)
    {
        RejectFriendApplyReq req = new RejectFriendApplyReq();
        req.m_nPlayerID = info.m_nPlayerID;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is RejectFriendApplyRes)
            {
                RejectFriendApplyRes res = evt.data as RejectFriendApplyRes;
                if (res.iResultValue == Response_Result.success_SocialRejectFriendApply)
                {
                    foreach (var item in listApply)
                    {
                        if (item.m_nPlayerID == info.m_nPlayerID)
                        {
                            listApply.Remove(item);
                            break;
                        }
                    }
                }

                if (applyResponse != null)
                {
                    applyResponse();
                }
            }
        });
    }

    public void UpdateFriendNotify()
    {
        // Requests only once IsFriendNotifyUpdated has become false.
        if (ServerTime.UnixTimeStamp > lastUpdateFriendNotifyTime + SocialCommonData.FriendNotifyRequestTimeInterval)
        {
            GetMyFriendNotifyReq req = new GetMyFriendNotifyReq();
            Singleton<GameServerService>.Instance.SendCommand(req, FriendNotifyHandler);
        }
    }

    /// <summary>
    /// Updates the friend list incrementally instead of replacing it: confirmed friends are
    /// appended and deleted IDs removed one match each, then the time is stamped even when both
    /// lists were null.
    /// </summary>
    public void FriendNotifyHandler(object obj)
    {
        GetMyFriendNotifyRes res = obj as GetMyFriendNotifyRes;
        if (res == null)
        {
            return;
        }

        if (res.m_BeConfirmedFriendlist != null)
        {
            Debug.Log("Combine new Friend =>" + res.m_BeConfirmedFriendlist.Count);
            listFriend.AddRange(res.m_BeConfirmedFriendlist);
        }

        if (res.m_BeDeletedFriendIDlist != null)
        {
            Debug.Log(res.m_BeDeletedFriendIDlist + " friends must be remove");
            foreach (var item in res.m_BeDeletedFriendIDlist)
            {
                foreach (var item2 in listFriend)
                {
                    if (item2.m_nPlayerID == item)
                    {
                        listFriend.Remove(item2);
                        // Breaking after Remove keeps the inner foreach from failing on the next
                        // step.
                        break;
                    }
                }
            }
        }

        lastUpdateFriendNotifyTime = ServerTime.UnixTimeStamp;
    }

    /// <summary>
    /// Own invite code is refused locally with err_SocialSelf; otherwise the server result is
    /// passed on. InviterID is not changed here, so HaveAlreadySetInviter reflects only what
    /// PlayerInfoData holds.
    /// </summary>
    public void SetInviter(int nInviteCode, System.Action<Response_Result> applyResponse)
    {
        if (nInviteCode == ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode)
        {
            if (applyResponse != null)
            {
                applyResponse(Response_Result.err_SocialSelf);
            }

            return;
        }
        SetInviterReq req = new SetInviterReq();
        req.m_nInviteCode = nInviteCode;
        Singleton<GameServerService>.Instance.SendCommand(req, evt =>
        {
            if (evt.data != null && evt.data is SetInviterRes)
            {
                SetInviterRes res = evt.data as SetInviterRes;
                if(applyResponse != null)
                {
                    applyResponse(res.iResultValue);
                }
            }
        });
    }

    /// <summary>
    /// Linear search returning the first friend with the ID, or null when none matches.
    /// </summary>
    public AdventurerInfo GetFriendData(long friendID)
    {
        foreach (var item in listFriend)
        {
            if (item.m_nPlayerID == friendID)
            {
                return item;
            }
        }

        return null;
    }
    public string GetFriendName(long friendID)
    {
        AdventurerInfo info = GetFriendData(friendID);
        // A null name means the ID is not among current friends.
        if (info == null)
        {
            return null;
        }

        return info.m_sPlayerName;
    }

    /// <summary>
    /// Raised after apply-list refreshes and after ConfirmApply results that change the lists;
    /// subscribers can re-read NotifyCount.
    /// </summary>
    public event Action NotifyCountChangedEvent;
}
