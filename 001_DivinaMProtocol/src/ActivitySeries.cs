using System.Collections.Generic;
using System.ComponentModel;

namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		/// 向伺服器請求，請求活動資訊
		/// </summary>
		public class ActivitySeriesReq : GameServerReq
		{
			
		}

		/// <summary>
		/// 載入系列：伺服器答覆，活動資訊
		/// </summary>
		public class ActivitySeriesRes : GameServerRes
		{
			/// <summary>
			/// 目前上線中的活動
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public List<Common.ActivityData> m_listActiveActivity;

			/// <summary>
			/// 已經下線的最近活動
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public List<Common.ActivityData> m_listRecentActivity;

			/// <summary>
			/// 目前上線中的傳聞傳唱
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(null)]
			public List<Common.BonusAreaData> m_listActiveBonusArea;

			/// <summary>
			/// 已經下線的最近傳聞傳唱
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue(null)]
			public List<Common.BonusAreaData> m_listRecentBonusArea;

            /// <summary>
            /// 目前上線中的可請求援助資料
            /// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(null)]
			public List<Common.AssistBattle> m_listAssistBattle;

            /// <summary>
            /// 目前上線中的可援助活動資料
            /// </summary>
			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(null)]
            public List<Common.AssistActivityData> m_listAssistActivity;
		}
	}
}
