/*
 * Empty request for the player's own PVP rank, answered with a single int rank under key "a".
 */
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		/// <summary>
		/// 個人排名
		/// </summary>
		public class MyPVPRankReq : GameServerReq
		{

		}

		public class MyPVPRankRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0)]
			public int mMyRank;
		}
	}
}
