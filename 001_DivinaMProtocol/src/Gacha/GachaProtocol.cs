/*
 * Defines the gacha messages: drawing, fetching activity info by version, reading draw records for
 * a group, loading banners and loading an activity's settings. The fields of GachaReq and
 * GetGachaRecordsReq lack JsonName, so they are sent under their full field names; the rest use
 * short keys.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Gacha
{
    //Table GachaProtocol

    //----------Gacha----------
    public class GachaReq : GameServerReq
    {
        public int activityID;
        public bool useMulit;

        /// <summary>
        /// This draw request is the only one in the file that overrides GetDBflag.
        /// </summary>
        public override long GetDBflag()
        {
            return 5499772731608L;
        }
    }

    //Gacha返回列表
    public class GachaRes : GameServerRes
    {
        
        [JsonName("a")]
        public List<GachaResult> gachaResultList;
    }

    //----------GetGachaInfo----------
    public class GetGachaInfoReq : GameServerReq
    {
        [JsonName("a"), DefaultValue(0)]
        public int version;
    }

    /// <summary>
    /// Carries a version under key a, as the request does, next to the activity list.
    /// </summary>
    public class GetGachaInfoRes : GameServerRes
    {
        [JsonName("a"), DefaultValue(0)]
        public int version;

        [JsonName("b")]
        public List<GachaActivityInfo> activities;
    }

    //----------GetGachaRecords----------
    public class GetGachaRecordsReq : GameServerReq
    {
        /// <summary>
        /// Starts at -1 unless set; GachaRecordInfo.gachaGroup is the matching field in each
        /// record.
        /// </summary>
        public int group = -1;
    }

    //玩家查看抽卡记录
    public class GetGachaRecordsRes : GameServerRes
    {
        [JsonName("a"), DefaultValue(null)]
        public List<GachaRecordInfo> records;
    }

    //玩家查看抽卡信息
    public class GetBannerInfoReq : GameServerReq
    {
    }
    //玩家查看抽卡信息
    public class GetBannerInfoRes : GameServerRes
    {
        [JsonName("a")]
        public List<BannerInfo> bannerInfoList;
    }

    //-------GetGachaSetting
    //消息太长分3次发送请求
    public class GetGachaSettingReq : GameServerReq
    {
        [JsonName("a"), DefaultValue(0)]
        public int activityID;        
    }

    //消息太长分3次收到返回
    public class GetGachaSettingRes : GameServerRes
    {
        [JsonName("a"), DefaultValue(null)]
        public GachaSetting gachaSetting;
    }
}
