using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		/// 傳給伺服器：需要玩家社交（好友）資料
		/// </summary>
		public class SocietySeriesReq : GameServerReq
		{

		}

		/// <summary>
		/// 載入系列：社交
		/// </summary>
		public class SocietySeriesRes : GameServerRes
		{
			/// <summary>
			/// 好友名單
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public List<Common.AdventurerInfo> m_FriendList = null;

			/// <summary>
			/// 好友申請名單（別人申請加自己為好友，需等自己同意）
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public List<Common.AdventurerInfo> m_FriendApplyList = null;
			
			/// <summary>
			/// 郵件名單
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(null)]
			public List<Common.MailInfo> m_MailList = null;

			/// <summary>
			/// 刪除的好友ID名單（前提客戶端原本有好友）
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(null)]
			public List<long> m_BeDeletedFriendIDlist = null;

			/// <summary>
			/// 被同意的好友ID名單（前提客戶端原本有好友申請名單）
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(null)]
			public List<Common.AdventurerInfo> m_BeConfirmedFriendlist = null;
		}
	}
}
