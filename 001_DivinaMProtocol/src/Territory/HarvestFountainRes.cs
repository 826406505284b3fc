/*
 * Harvest result: the produced FountainItem list under key a and this harvest's time under key b.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class HarvestFountainRes : GameServerRes
    {
		[JsonName("a")]
        public List<DivinaMProtocol.Common.FountainItem> ProducedItems;             // 生產出的物品
		
		[JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int FountainTime;             // 本次領取時間
    }
}
