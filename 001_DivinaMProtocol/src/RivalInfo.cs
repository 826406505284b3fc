/*
 * Serializable summary of one PVP opponent, as listed in PVPMatchRes: name, experience, score,
 * leader card, identifier and total wins.
 */
using System;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Common
	{
		/// <summary>
		/// 對手資訊
		/// </summary>
		[Serializable]
		public class RivalInfo
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public string name;

			/// <summary>
			/// 玩家等級
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(0)]
			public int exp;

			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0)]
			public int score;

			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(null)]
			public CardInfo leaderCard;

			/// <summary>
			/// Same long type as PVPStartReq.m_rivalIdentify.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(0L)]
			public long Identify;

			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(0)]
			public int totalWin;
		}
	}
}
