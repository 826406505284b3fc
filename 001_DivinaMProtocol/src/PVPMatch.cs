/*
 * PVP matchmaking request that returns a fixed DB flag of 8, answered by a list of RivalInfo that
 * stays null when no list is set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		/// <summary>
		/// PVP配對
		/// </summary>
		public class PVPMatchReq : GameServerReq
		{
			public override long GetDBflag()
			{
				const long flags = 8L;

				return flags;
			}
		}

		public class PVPMatchRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public List<Common.RivalInfo> m_listRival = null;
		}
	}
}
