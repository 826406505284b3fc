/*
 * Defines the party messages: saving a list of parties, listing them together with the arena party
 * index, and switching that index. Group indexes are bytes, so they range from 0 to 255.
 * UpdatePartyRes reports failed groups by byte index.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.ComponentModel;

namespace DivinaMProtocol.House
{
    // UpdateParty
    public class UpdatePartyReq : GameServerReq
    {
        [JsonName("a"), DefaultValue(null)]
        public List<Common.PartyInfo> PartyList = null;

        /// <summary>
        /// UpdatePartyReq and PartyListReq each return their own fixed constant; ChangePVPPartyReq
        /// keeps the base value.
        /// </summary>
        public override long GetDBflag()
        {
            return 40L;
        }
    }

    public class UpdatePartyRes : GameServerRes
    {
        // 返回更新过程中出错的索引，该索引不会被更新
        [JsonName("a"), DefaultValue(null)]
        public List<Byte> FailGroups = null;
    }


    // 获取队伍编成
    public class PartyListReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 65536L;
        }
    }
    public class PartyListRes : GameServerRes
    {
        [DefaultValue(null), JsonName("a")]
        public List<Common.PartyInfo> PartyList;
        //竞技场队伍编组
        [DefaultValue(0), JsonName("b")]
        public Byte PVPPartyIndex;
    }

    // 切换竞技场的队伍编组
    public class ChangePVPPartyReq :GameServerReq
    {
        [DefaultValue(0), JsonName("a")]
        public Byte GroupIndex = 0;
    }
    /// <summary>
    /// Returns the group index under the same key a as the request.
    /// </summary>
    public class ChangePVPPartyRes : GameServerRes
    {
        [DefaultValue(0), JsonName("a")]
        public Byte GroupIndex = 0;
    }
}
