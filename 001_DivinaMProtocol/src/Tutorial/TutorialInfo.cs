/*
 * Tutorial flags as ints under key a, suited to FlagArray(int[]), and the executing ID under b.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Tutorial
{
    /// <summary>
    /// 新手指引的flags
    /// </summary>
	[Serializable]
    public class TutorialInfo
    {
		[JsonName("a")]
		public int[] flags;

        [JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int executingID;
    }
}
