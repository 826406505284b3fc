/*
 * Two JsonFx data types: TerritoryInfo keeps the last harvest times of the gold mine and fountain,
 * and FountainItem is one produced item, an ItemID with its Heap.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	[Serializable]
    public class TerritoryInfo
    {
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
        public int GoldMineTime;             // 上次領取金礦的時間
		
        [JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int FountainTime;             // 上次領取生命之泉的時間
    }
	
	[Serializable]
    public class FountainItem
    {
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("a")]
        public int ItemID;
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("b")]
        public int Heap;
    }
}
