namespace DivinaMProtocol
{
    /// <summary>
    /// Keys for NotifyFacilityInfo; the level lookup uses the integer value of each member.
    /// </summary>
    public enum FacilityType : short
    {        
        /// <summary> 金礦 </summary> FacilityID
        GoldMine = 1,
        /// <summary> 金礦上限 </summary>
        GoldMineLimit = 2,
        /// <summary> 生命之泉 </summary>
        Fountain = 3,
        /// <summary> 生命之泉上限 </summary>
        FountainLimit = 4,
        /// <summary> 生命之泉產出量 </summary>
        FountainRate = 5,
        /// <summary> 工房1 </summary>
        Craft1 = 6,
        /// <summary> 工房2 </summary>
        Craft2 = 7,
        /// <summary> 工房3 </summary>
        Craft3 = 8,
        /// <summary> 醫療所 </summary>
        Medicinal = 9,
    }
}
