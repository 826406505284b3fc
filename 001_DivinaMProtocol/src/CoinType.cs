namespace DivinaMProtocol
{
    /// <summary>
    /// Currency codes. These are not the same as GachaCoinType, where Diamond is 1 rather than 2.
    /// </summary>
    public enum CoinType : int
    {
        /// <summary> 金幣 </summary>
		Gold = 1,
        /// <summary> 鑽石 </summary>
        Diamond = 2,
        /// <summary> 友情點 </summary>
        FriendPoint = 3,
		/// <summary> 協助戰點數 </summary>
		CoordinationPoint = 4,
    }
}
