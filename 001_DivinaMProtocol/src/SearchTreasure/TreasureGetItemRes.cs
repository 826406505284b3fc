/*
 * Response returning the reward data actually granted, under key a, default null.
 */
using JsonFx.Json;

namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureGetItemRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public DivinaMProtocol.Common.TreasureRewardData m_rewardItem;   // 传回实际领取到的物品
    }
}
