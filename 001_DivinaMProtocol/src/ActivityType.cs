namespace DivinaMProtocol
{
	/// <summary>
	/// 遊戲活動類型
	/// </summary> 
	public enum ActivityType : byte
	{
		/// <summary> 固定型活動 </summary>
		Fixed = 1,
        /// <summary> 彈性型活動 </summary>   
		Flexible = 2,
        /// <summary> 抽卡活動 </summary>
		Gacha = 3,
	}
}
