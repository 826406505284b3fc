namespace DivinaMProtocol
{
	/// <summary>
	/// 兌換方式
	/// </summary>
	public enum ExchangeType : byte
	{
        /// <summary> 無 </summary>
		None = 0,
        /// <summary> 掉落物 </summary>	
		Item = 1,
        /// <summary> 金錢 </summary>
        Gold = 2,
        /// <summary> 友情點 </summary>
        Friend_Point = 3,
        /// <summary> 體力 </summary>
        Action_Point = 4,
        /// <summary> 鑽石 </summary>
        Diamond = 5,
        /// <summary> 角色 </summary>
        Card = 6,
        /// <summary> 收藏碎片 </summary>
        Fragment = 7,
        /// <summary> 掉落表 </summary>
        DropTable = 8,
        /// <summary> 聖靈片  </summary>
        Omni_Chip = 9,
        /// <summary> 活動點數 </summary>
        ActivityPoint = 10,
	}
}
