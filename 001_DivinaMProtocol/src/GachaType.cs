namespace DivinaMProtocol
{
    /// <summary>
    /// Each enum here numbers its values separately, so the same name can carry a different value
    /// in another enum.
    /// </summary>
    public enum GachaType : int
    {
        /// <summary> 角色 </summary>
		Card = 1,
        /// <summary> 道具 </summary>
        Item = 2,
    }

    /// <summary>
    /// Diamond is 1 here but 2 in CoinType, so never cast one enum to the other.
    /// </summary>
    public enum GachaCoinType : int
    {
        /// <summary> 鑽石 </summary>
		Diamond = 1,
        /// <summary> 友情點 </summary>
        FriendPoint = 2,
		/// <summary> 協力者卡 </summary>
        CoordinationPoint = 3,
    }

    /// <summary>
    /// The bonus kinds; 0 means no bonus.
    /// </summary>
    public enum GachaBonusType : int
    {
        None = 0,
        Diamond = 1,
        FriendPoint = 2,
        CoordinationPoint = 3,  // 協力者卡(協力戰)
        Gold = 4,
        Card = 5,
        Item = 6,
        GalleryFragment = 7,
    }
}
