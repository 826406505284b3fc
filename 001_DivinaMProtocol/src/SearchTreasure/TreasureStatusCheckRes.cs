/*
 * Response carrying the current TreasureRewardData under key a, with default null.
 */
using JsonFx.Json;

namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureStatusCheckRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public DivinaMProtocol.Common.TreasureRewardData m_rewardItem;   // 传回宝箱资料
    }
}
