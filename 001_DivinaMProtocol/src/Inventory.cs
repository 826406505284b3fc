/*
 * Load-series request with no fields and its response carrying the item bag under key "a" and the
 * card bag under key "b", both null when not set.
 */
using System.ComponentModel;

namespace DivinaMProtocol
{
    namespace Player
    {
		/// <summary>
		/// 傳給伺服器：需要玩家包包資料
		/// </summary>
		public class InventorySeriesReq : GameServerReq
		{

		}

		/// <summary>
        /// 載入系列：背包資訊
        /// </summary>
		public class InventorySeriesRes : GameServerRes
		{
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue(null)]
			public Common.ItemBag m_ItemBag;
			
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(null)]
			public Common.CardBag m_CardBag;
		}
    }
}
