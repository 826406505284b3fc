namespace DivinaMProtocol
{
	/// <summary>
	/// Values are stored as shorts. 8 is not defined, so it has no name when cast to this enum.
	/// </summary>
	public enum AchievementResetType : short
	{
        /// <summary> 已兌換,目前使用預設給與值為 1 </summary>   
		Exchanged = 1,
		
        /// <summary> 每日重置 + 兌換 </summary>
		DailyResetAndExchaged = 2,
		
        /// <summary> 成就不重置 </summary>
		NoReset = 3,
		
        /// <summary> 會被重置 </summary>
		DailyReset = 4,

        ///每PVP賽季
        PVPSeasonReset = 5,

        //學期重置
        AttendanceBook = 6,

        //VIP月重置
        VIP_AttendanceBook = 7,

        PurchaseDiamond = 9,

	}
}
