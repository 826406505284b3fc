using System;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Common
	{
		/// <summary>
		/// 管理好友的基本資訊
		/// </summary>
		[Serializable]
		public class AdventurerInfo
		{
			/// <summary>
			/// 冒險帳號ID
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0L)]
			public long m_nPlayerID { get; set; }

			/// <summary>
			/// 冒險帳號名稱
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public String m_sPlayerName { get; set; }

			/// <summary>
			/// 冒險帳號等級
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0)]
			public int m_nPlayerLevel { get; set; }

			/// <summary>
			/// 最後上線時間
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(0)]
			public int m_nLastLoginTime { get; set; }

			/// <summary>
			/// 好友名單是否已滿
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(false)]
			public bool m_bFriendListFull { get; set; }


			/// <summary>
			/// 是否已為好友
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(false)]
			public bool m_bIsFriend { get; set; }

			/// <summary>
			/// 用戶中心該用戶是否已被使用
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("g")]
			[DefaultValue(false)]
			public bool m_bIsUsed { get; set; }
			
			/// <summary>
			/// 冒險帳號推廣碼
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("h")]
			[DefaultValue(0)]
			public int m_nInviteCode { get; set; }

			/// <summary>
			/// 冒險世界
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("i")]
			[DefaultValue(0)]
			public Int16 m_World { get; set; }

			/// <summary>
			/// 好友隊長角色資訊
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("j")]
			public CardInfo m_leaderCardInfo = new CardInfo();
		}
	}
}
