/*
 * One PVP leaderboard row with player name, score, rank and win total, serialized under keys a to
 * d; name defaults to null and the numbers to 0.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    [Serializable]
    public class PVPRankInfo
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
		public string name;									// 玩家名
        [JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int score;									// 積分
        [JsonName("c"), System.ComponentModel.DefaultValue(0)]
        public int rank;									// 排名
        [JsonName("d"), System.ComponentModel.DefaultValue(0)]
        public int totalWin;								// 勝利次數
    }
}
