/// 神器同步戰鬥的CMob(複製Player的資料)
public class CPVPMob : CMob
{
    public CPVPMob()
	{
	}

    /// <summary>
    /// Hides CMob's MOB_DATA property of the same name, so inherited members such as DropRule,
    /// MoveEffect and DropMoney still read the MOB_DATA one.
    /// </summary>
    public CARD_DATA m_ConstData { get; set; }

    public CardItem m_ServerData;
    
    public override CardItem ServerData
    {
        get
        {
            return m_ServerData;
        }
    }

	public override int Faction
	{
		get
		{
			return 2;
		}
	}

    /// <summary>
    /// Only the getter is overridden, so setting AIAction still runs CMob's setter on the MOB_DATA
    /// row.
    /// </summary>
    public override int AIAction
    {
        get
        {
            if (m_ConstData == null)
            {
                return 0;
            }
            return m_ConstData.n_ACTION;
        }
    }
}
