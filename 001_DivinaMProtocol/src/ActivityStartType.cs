namespace DivinaMProtocol
{
	/// <summary>
	/// 遊戲活動開始方式
	/// </summary> 
	public enum ActivityStartType : byte
	{
		/// <summary> 以星期為單位無限重複(Relative Start Time) </summary>
		Weekly_Loop = 1,
        /// <summary> 固定發生時間(Fixed Start Time) </summary>   
		Fixed_Occasion = 2,
	}
}
