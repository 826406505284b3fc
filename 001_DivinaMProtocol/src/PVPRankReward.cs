/*
 * Empty request to collect the ranking-period reward, answered by a list of PVPRankRewardData that
 * starts as null.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace PVP
	{
		/// <summary>
		/// 取得排名期間獎勵
		/// </summary>
		public class PVPRankRewardReq : GameServerReq
		{

		}

		public class PVPRankRewardRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0)]
			public List<Common.PVPRankRewardData> listPVPRankRewardDBData = null;
		}
	}
}
