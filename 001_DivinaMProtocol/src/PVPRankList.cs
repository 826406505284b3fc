/*
 * Empty request for the PVP ranking, answered by a list of PVPRankInfo under key "a", null by
 * default.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		/// <summary>
		/// 排名列表
		/// </summary>
		public class PVPRankListReq : GameServerReq
		{

		}

		public class PVPRankListRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public List<Common.PVPRankInfo> m_listPVPRank = null;
		}
	}
}
