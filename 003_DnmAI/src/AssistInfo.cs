/// <summary>
/// Holds a boss's stage, remaining HP, owner ID, attack, defence and maximum HP.
/// </summary>
public class AssistInfo
{
    public int m_nBossID;
    public int m_nStageID;
    public int m_nRemainHP;
    public long   m_AssistOwner;
    public int m_nAtk;
    public int m_nDef;
    public int m_nMaxHP;
}
