/*
 * World tree state sent under keys a to e: level, free count, last leader skill, transfer rate and
 * energy.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    [Serializable]
    public class WorldTreeInfo
    {
		/// <summary>
		/// level is a byte, so it holds 0 to 255.
		/// </summary>
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
		public byte level;
		[JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int FreeCount;
        [JsonName("c"), System.ComponentModel.DefaultValue(0)]
		public int LastLeaderSkill;
        [JsonName("d"), System.ComponentModel.DefaultValue(0)]
		public int TransRate;
		[JsonName("e"), System.ComponentModel.DefaultValue(0)]
		public int Energy;

    }
}
