/*
 * PVP stats serialized under keys "a" to "l", plus a rival identifier marked JsonIgnore and kept
 * out of JSON; NotifyPlayPVPInfo lists notification kinds for the first eight of those stats, from
 * Score to BuffFinishTime.
 */
using System;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Common
	{
		/// <summary>
		/// PVP數值資訊
		/// </summary>
		[Serializable]
		public class PlayerPVPInfo
		{
			/// <summary>
			/// RivalInfo.score carries an opponent's score as the same int type.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0)]
			public int score;

			/// <summary>
			/// Int16, range -32768 to 32767.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(0)]
			public Int16 challengePoint;

			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0)]
			public Int32 challengeUpdateTime;

			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(0)]
			public Int32 lastMatchTime;

			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(0)]
			public int TotalWin;

			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(0)]
			public int DailyWin;

			/// <summary>
			/// 目前擁有的Buff
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("g")]
			[DefaultValue(0)]
			public int Buff;

			/// <summary>
			/// Unix time in seconds, as ServerTime.UnixTimeStamp
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("h")]
			[DefaultValue(0)]
			public int BuffFinishTime;

			/// <summary>
			/// Rank可領取時間(yyyyMMdd)
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("i")]
			[DefaultValue(0)]
			public int LastRankGetTime;

			/// <summary>
			/// Same byte type as PartyInfo.PartyGroup.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("j")]
			[DefaultValue(0)]
			public byte PartyGroup;

			
			[JsonFx.Json.JsonNameAttribute("k")]
			[DefaultValue(0)]
			public short BonusReMatch;

            /// <summary>
			/// 是否使用第二技能
            /// </summary>
			[JsonFx.Json.JsonNameAttribute("l")]
			[DefaultValue(0)]
			public bool UseSecondSkill;

			/// <summary>
			/// 對手identify
			/// </summary>
			[JsonFx.Json.JsonIgnore]
			[JsonFx.Json.JsonNameAttribute("m")]
			[DefaultValue(0L)]
			public long RivalIdentify;
		}

		/// <summary>
		/// 玩家PVP通知資訊
		/// </summary>
		[Serializable]
		public class NotifyPlayPVPInfo : NotifyInfo<Int32>
		{
			/// <summary>
			/// Implicit values run Score 0, ChallengePoint 1 through BuffFinishTime 7, matching the
			/// order of fields "a" to "h"; adding a member in the middle renumbers the rest.
			/// </summary>
			public enum NotifyType : Int16
			{
				Score,
				ChallengePoint,
				ChallengeUpdateTime,
				LastMatchTime,
				TotalWin,
				DailyWin,
				Buff,
				BuffFinishTime
			}
		}
	}
}
