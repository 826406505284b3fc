/// <summary>
/// Bundles a long ID, a creature reference and a flag recording whether it is created.
/// </summary>
public class CJoinCreature
{
    public long m_nID;                 //非玩家類時的編號  兩個ID區別上要注意
    public Creature.CCreature m_Creature;
    public bool m_bCreate;                               //是不是已經實體化

    public CJoinCreature()
    {

    }
}
