/*
 * Response carrying the TreasureRewardData from a search under key a, default null.
 */
using JsonFx.Json;

namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureInvestigateRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public DivinaMProtocol.Common.TreasureRewardData m_rewardItem;   // 传回宝箱资料
    }
}
