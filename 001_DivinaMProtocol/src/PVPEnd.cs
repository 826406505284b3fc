/*
 * Reports a finished PVP match with the rival's identifier and whether the player won; the
 * response has no fields.
 */
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		public class PVPEndReq : eGameServerReq
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0L)]
			public long m_rivalIdentify;

			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(false)]
			public bool m_bWinTheMatch;
		}

		public class PVPEndRes : GameServerRes
		{

		}
	}
}
