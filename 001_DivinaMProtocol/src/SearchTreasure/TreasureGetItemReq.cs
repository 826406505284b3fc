/*
 * Request to claim one treasure reward, naming its item ID, count and type under keys a, b and c.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureGetItemReq : GameServerReq
    {
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
		public int m_rewardItemID;                            // 选要存回背包的物品ID
        [System.ComponentModel.DefaultValue(0), JsonName("b")]
        public int m_rewardItemNum;                            // 要领取数量
        /// <summary>
        /// The cast makes the default a short, which matches the field type.
        /// </summary>
        [JsonName("c"), System.ComponentModel.DefaultValue((short)0)]
        public short m_rewardItemType;                            // 选要存回背包的物品类型
		public override long GetDBflag()
		{
			return 5703718715646L;
		}
    }
}
