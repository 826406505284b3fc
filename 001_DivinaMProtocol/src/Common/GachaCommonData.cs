/*
 * Describes gacha activities, draw records, draw results, banners and per-activity settings as
 * plain data. The first three classes have no JsonName attributes, so they serialize under their
 * full field names. BannerInfo and GachaSetting use short keys.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    // 抽卡活动信息
    public class GachaActivityInfo
    {
        public int id;
        public int startTime;
        public int endTime;
        public int groupID;
        public List<int> displayCards;
    }

    //抽卡记录公告
    public class GachaRecordInfo
    {
        public string playerName;
        public int cardID;
        public int recordTime;
        public int inviteCode;//邀请码
        public int exp;//获得的经验
        public int gachaGroup;//庆典群组，见GachaGroup
    }

    // 抽卡结果
    public class GachaResult
    {
        public GachaType type;
        public int id;
        public GachaBonusType bonusType;
        public int bonusID = 0;
        public int bonusNum = 0;
    }

    [Serializable]
    public class BannerInfo
    {
        [JsonName("a")]//图片地址
        public string ImageURL;
        [JsonName("b")]//对应的type
        public Byte Type = 0;
        [JsonName("c")]//对应的val
        public string Val;
    }
    //查看抽卡活动信息
    [Serializable]
    public class GachaSetting
    {
        [JsonName("a")]//页面ID
        public int id;
        /// <summary>
        /// GachaSetting uses the keys a, d and c, with no b. The mapping goes by key name, so the
        /// order of the keys and the gap do not matter.
        /// </summary>
        [JsonName("d")]//活动标题图片url(全系列时为具体说明图片URL)
        public List<string> imageURLs;
        [JsonName("c")]//活动描述文字
        public string message;
    }
}
