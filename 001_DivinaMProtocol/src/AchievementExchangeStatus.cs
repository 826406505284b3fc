namespace DivinaMProtocol
{
	/// <summary>
	/// Stored as a short, with 0 as the default value.
	/// </summary>
	public enum AchievementExchangeStatus : short
	{
        /// <summary> 未達成、未兌換 </summary>   
		UnExchanged = 0,
		
        /// <summary> 已達成、已兌換 </summary>
		Exchanged = 1,
	}
}
