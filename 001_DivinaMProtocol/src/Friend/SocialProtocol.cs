/*
 * Defines the friend and adventurer messages: setting an agent or an inviter, listing adventurers,
 * friends and pending applications, and searching by invite code. It also covers sending,
 * confirming or rejecting friend applications, deleting friends and polling for friend changes.
 * Search, friend and inviter codes are int, and player numbers are long. Five requests override
 * GetDBflag with fixed constants; the rest inherit the base behavior.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Friend
{
    //Table SocialProtocol

    //SetPlayerAgent
    public class SetPlayerAgentReq : GameServerReq
    {
        //邀请码编号
        [JsonName("a"), DefaultValue(0L)]
        public long m_iAgentIdentify;

        override public long GetDBflag()
        {
            return 33554432L;
        }
    }

    /// <summary>
    /// Empty responses such as this one carry only what GameServerRes defines.
    /// </summary>
    public class SetPlayerAgentRes : GameServerRes
    {
    }

    //AgentList
    public class AdventurerListReq : GameServerReq
    {
        override public long GetDBflag()
        {
            return 8L;
        }
    }

    /// <summary>
    /// Unlike the other list responses, this one starts with an empty list. A response built or
    /// read without this key still holds an empty list rather than null.
    /// </summary>
    public class AdventurerListRes : GameServerRes
    {
        [JsonName("a")]
        public  List<Common.AdventurerInfo> m_AdventurerList = new List<Common.AdventurerInfo>();
    }

    //FriendList
    public class FriendListReq : GameServerReq
    { 
    }

    /// <summary>
    /// Defaults to null, so a missing friend list arrives as null.
    /// </summary>
    public class FriendListRes : GameServerRes
    {
        //冒险者信息队列
        [JsonName("a"), DefaultValue(null)]
        public List<Common.AdventurerInfo> m_FriendList;
    }

    //SearchPlayer
    public class SearchPlayerReq : GameServerReq
    {
        //搜索指定邀请码的玩家
        [JsonName("a"), DefaultValue(0)]
        public int m_nSearchInviteCode;
    }

    public class SearchPlayerRes : GameServerRes
    {
        //冒险者信息
        [JsonName("a"), DefaultValue(null)]
        public Common.AdventurerInfo m_AdventurerInfo;
    }

    //BeFriend
    public class BeFriendReq : GameServerReq
    {
        //寻找的玩家邀请码
        [JsonName("a"), DefaultValue(0)]
        public int m_nTargetInviteCode;

        //寻找的玩家编号
        [JsonName("b"), DefaultValue(0L)]
        public long m_nTargetIdentify;

        /// <summary>
        /// Names the target player by both invite code and player number.
        /// </summary>
        override public long GetDBflag()
        {
            return 12288L;
        }
    }

    public class BeFriendRes : GameServerRes
    {
    }

    //DeleteFriend
    public class DeleteFriendReq : GameServerReq
    {
        //被解除好友关系的玩家编号
        [JsonName("a"), DefaultValue(0L)]
        public long m_nPlayerID;
    }

    public class DeleteFriendRes : GameServerRes
    {
    }

    //FriendApplyList
    public class FriendApplyListReq : GameServerReq
    { 
    }

    public class FriendApplyListRes : GameServerRes
    {
        //冒险者信息队列
        [JsonName("a"), DefaultValue(null)]
        public List<Common.AdventurerInfo> m_FriendApplyList;
    }

    //ConfirmFriendApply
    public class ConfirmFriendApplyReq : GameServerReq
    {
        //被确认的玩家编号
        [JsonName("a"), DefaultValue(0L)]
        public long m_nPlayerID;

        override public long GetDBflag()
        {
            return 8192L;
        }
    }

    public class ConfirmFriendApplyRes : GameServerRes
    {
    }

    //RejectFriendApply
    public class RejectFriendApplyReq : GameServerReq
    {
        //被拒绝的玩家编号
        [JsonName("a"), DefaultValue(0L)]
        public long m_nPlayerID;
    }

    /// <summary>
    /// Returns the rejected player's number under key a, the same key the request uses.
    /// </summary>
    public class RejectFriendApplyRes : GameServerRes
    {
        //被拒绝者的Identify
        [JsonName("a"), DefaultValue(0L)]
        public long m_nPlayerID;
    }

    //GetMyFriendNotify
    public class GetMyFriendNotifyReq : GameServerReq
    { 
    }

    /// <summary>
    /// Reports two kinds of change in one poll: the numbers of friends removed, as longs, and full
    /// adventurer info for confirmed friends.
    /// </summary>
    public class GetMyFriendNotifyRes : GameServerRes
    {
        //被删除好友关系的玩家编号
        [JsonName("a"), DefaultValue(null)]
        public List<long> m_BeDeletedFriendIDlist;

        //被确认好友关系的玩家信息
        [JsonName("b"), DefaultValue(null)]
        public List<Common.AdventurerInfo> m_BeConfirmedFriendlist;
    }

    //SetInviter
    public class SetInviterReq : GameServerReq
    {
        //指定邀请者的邀请码
        [JsonName("a"), DefaultValue(0)]
        public int m_nInviteCode;

        override public long GetDBflag()
        {
            return 266248L;
        }
    }

    public class SetInviterRes : GameServerRes
    { 
    }
}
