/*
 * Request for the player's extended data and the response that returns it: tutorial state, all
 * career parties with the index of the PVP party, territory purchases, facilities, pocket items by
 * ID, talents, achievements and their counters, consumption records, added services and consumed
 * product sequence numbers. Every response field is null or 0 unless set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		/// 傳給伺服器：需要玩家額外資訊
		/// </summary>
		public class PlayerExtendInfoSeriesReq : GameServerReq
		{
			/// <summary>
			/// Returns one fixed constant in place of the base value; EnterGameServerReq returns
			/// long.MaxValue instead, which has every non-sign bit set and so covers any bit this
			/// positive constant contains.
			/// </summary>
			public override long GetDBflag()
			{
				// 需要玩家生涯編隊需資料
				const long dbFlag = 554050782208L;

				return dbFlag;
			}
		}

		/// <summary>
		/// 載入系列：玩家額外資訊
		/// </summary>
		public class PlayerExtendInfoSeriesRes : GameServerRes
		{
			/// <summary>教學官資訊</summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public Tutorial.TutorialInfo m_Tutorialinfo;

			/// <summary>
			/// 生涯所有的編隊(支援/援助自己)
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public List<Common.PartyInfo> m_PartyList;

			/// <summary>
			/// 介入PVP編隊的index
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0)]
			public byte m_PVPPartyIndex;

			/// <summary>
			/// 今日已購買之領域資訊
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(null)]
			public Common.TerritoryInfo m_TerritoryInfo;

			/// <summary>
			/// 此帳號所有的設施（如生活設施等）
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(null)]
			public Common.NotifyFacilityInfo m_Facility;

			/// <summary>
			/// 此帳號所有的道具(id:數量)
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(null)]
			public Dictionary<System.String,System.Int32> m_dicPocketItem = null;

			/// <summary>
			/// 此帳號I目前装高的天赋列表
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("g")]
			[DefaultValue(null)]
			public List<System.Int32> m_TalentList = null;

			/// <summary>
			/// 此帳號的成就清單
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("h")]
			[DefaultValue(null)]
			public Dictionary<System.String, Common.AchievementInfo> m_dicAchievement = null;

			/// <summary>
			/// 此帳號的成就計數器
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("i")]
			[DefaultValue(null)]
			public Dictionary<System.String, System.Int32> m_dicAchievementCounter = null;

			/// <summary>
			/// 此帳號的消費紀錄
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("j")]
			[DefaultValue(null)]
			public Dictionary<System.String, System.Int16> m_dicConsumptionRecord = null;

			/// <summary>
			/// 此帳號的加值服務
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("k")]
			[DefaultValue(null)]
			public List<Common.AddedServiceData> m_AddedServiceData;

			/// <summary>
			/// BILLING BY SEQ
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("l")]
			[DefaultValue(null)]
			public List<Int64> m_ConsumedProductSeq;
		}
	}
}
