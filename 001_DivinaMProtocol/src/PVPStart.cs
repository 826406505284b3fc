/*
 * Starts a PVP fight against one rival: the request names the rival and returns DB flag 8 like
 * matchmaking, and the response echoes the rival identifier with the rival's card bag and leader
 * identifier.
 */
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		public class PVPStartReq : GameServerReq
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0L)]
			public long m_rivalIdentify;

			public override long GetDBflag()
			{
				const long flags = 8L;

				return flags;
			}
		}

		public class PVPStartRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0L)]
			public long m_rivalIdentify;

			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public Common.CardBag m_rivalBag;

			/// <summary>
			/// 隊長編號
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0L)]
			public long m_leaderIdentify;
		}
	}
}
