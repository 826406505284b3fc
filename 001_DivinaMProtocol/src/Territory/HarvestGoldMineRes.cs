/*
 * Gold mine harvest result: gold produced under key a and this harvest's time under key b.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class HarvestGoldMineRes : GameServerRes
    {
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
        public int ProducedGold;             // 生產出的金幣數量
		
		[JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int GoldMineTime;             // 本次領取金礦的時間
    }
}
