namespace DivinaMProtocol
{
	namespace Common
	{
		/// <summary>
		/// 各種選單公用資料
		/// </summary>
		public static class PVPCommonData
		{
			/// <summary>
			/// 配對週期時間間隔(30分鐘)
			/// </summary>
			public static readonly int PVPRequestTimeInterval = 1800;

			/// <summary>
			/// 排行榜數量
			/// </summary>
			public static readonly int PVPRankingAmount = 30;

			/// <summary>
			/// 配對請求時間間隔(5分鐘)
			/// </summary>
			public static readonly int PVPMatchRequestTimeInterval = 300;
		}
	}
}
