namespace DivinaMProtocol
{
	/// <summary>
	/// 獎勿倍率類型
	/// </summary>
	public enum BonusMapType : byte
	{
		/// <summary> 掉落 </summary>
		Drop = 1,
		/// <summary> 金錢 </summary>
		Gold = 2,
		/// <summary> 體力 </summary>
		AP = 3,
		/// <summary> 經驗值 </summary>
		EXP = 4,
	}
}
