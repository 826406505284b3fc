/// <summary>
/// A creature backed by a CARD_DATA row and a CardItem server record, both assigned from outside
/// after construction. Faction is 1 once the row is set and 0 before that. RadiusScan uses the base
/// default while AutoAI is on; otherwise it is 10 without a row, or the row's scan radius. AIAction
/// and AIChange always read 0 and drop writes.
/// </summary>
public class CActor : Creature.CCreature
{
    public CardItem m_ServerData;

    public CActor()
    {
    }

    public CARD_DATA m_ConstData { get; set; }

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
            if (m_ConstData == null)
            {
                return 0;
            }
            return 1;
        }
    }

    public override float RadiusScan
    {
        get
        {
            if (AutoAI)
            {
                return base.RadiusScan;
            }

            if (m_ConstData == null)
            {
                return 10f;
            }
            return m_ConstData.f_RADIUS_SCAN;
        }
    }

    public override string MoveEffect
    {
        get
        {
            if (m_ConstData == null)
            {
                return string.Empty;
            }
            return m_ConstData.s_FX_MOVE;
        }
    }
    /// <summary>
    /// There is no null check here, so m_ConstData must be assigned before INTENSITY is read.
    /// </summary>
    public override int INTENSITY
    {
        get
        {
            return m_ConstData.n_INTENSITY;
        }
    }
    public override int AIAction
    {
        get
        {
            return 0;
        }
        set
        {
        }
    }
    public override int AIChange
    {
        get
        {
            return 0;
        }
        set
        {
        }
    }
}
