/*
 * Requests for system info and the response with server time, time zone and a version-control map
 * from string keys to Int32, plus a request and response that each carry one activation code
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		/// 向伺服器請求，請求遊戲系統相關資訊
		/// </summary>
		public class SystemSeriesReq : GameServerReq
		{

		}

		/// <summary>
		/// 載入系列：伺服器答覆，遊戲系統相關資訊
		/// </summary>
		public class SystemSeriesRes : GameServerRes
		{
			/// <summary>
			/// server時間
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(0)]
			public int serverTime;

			/// <summary>
			/// server時區
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(0)]
			public int serverTimeZone;

			/// <summary>
			/// 伺服器的版本控制資訊
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(null)]
			public Dictionary<System.String, System.Int32> m_dicVersionControl;
		}

		/// <summary>
		/// 傳送推廣碼，設定敟措客戶端使用
		/// </summary>
		public class ActivationCodeReq : GameServerReq
		{
			/// <summary>
			/// The empty-string DefaultValue only describes the field; an unset field holds null.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue("")]
			public String ActivationCode;
		}

		/// <summary>
		/// 回傳推廣碼，設定敟措客戶端使用
		/// </summary>
		public class ActivationCodeRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue("")]
			public String ActivationCode;
		}
	}
}
