
/// <summary>
/// A creature whose settings come from a MOB_DATA row. Faction, DropRule, AIAction, AIChange,
/// MoveEffect, DropMoney and RecoverSec read that row and fall back to 0 or an empty string while
/// it is null. The setters that exist write into the row object itself. Team, BornArea, WaitBornSec
/// and the drop point are kept in fields of this instance. The scan radius starts at
/// DEFAULT_RADIUS_SCAN and changes only through SetRadiusScan.
/// </summary>
public class CMob : Creature.CCreature
{
    private float m_fRadiusScan = DEFAULT_RADIUS_SCAN;
    public int m_nTeam;                 //隊伍                              ConstData 
    public bool m_bBoss = false;        //是不是boss                         ConstData 
    public int m_nWaitBornSec;          //要等幾秒才會出現在場上            ConstData 
    public int m_nBornArea;             //所在的出生點                      ConstData 
    /// <summary>
    /// Backs DropPoint, whose setter keeps the value at 0 or above.
    /// </summary>
    public int m_nServivePt;            //存活的給訊速度                     

    public override int Faction
    {
        get
        {
            if (m_ConstData == null)
            {
                return 0;
            }
            return m_ConstData.n_FACTION;
        }
    }

    public MOB_DATA m_ConstData { get; set; }

    public override int DropRule
    {
        get
        {
            if (m_ConstData == null)
            {
                return 0;
            }
            return m_ConstData.n_DROP_RULE;
        }
        set
        {
            if (m_ConstData != null)
            {
                m_ConstData.n_DROP_RULE = value;
            }
        }
    }
    public override int DropPoint
    {
        get
        {
            return m_nServivePt;
        }
        set
        {
            m_nServivePt = value;
            // Negative values clamp to 0: setting -5 stores 0, and setting 7 stores 7.
            if (m_nServivePt < 0)
            {
                m_nServivePt = 0;
            }
        }
    }
    public override int WaitBornSec 
    { 
        get
        {
            return m_nWaitBornSec;
        }
        set
        {
            m_nWaitBornSec = value;
        }
    }

    public override int Team 
    { 
        get
        {
            return m_nTeam;
        }
        set
        {
            m_nTeam = value;
        }
    }

    public override int BornArea
    {
        get
        {
            return m_nBornArea;
        }
        set
        {
            m_nBornArea = value;
        }
    }

    public override bool IsBoss 
    { 
        get
        {
            return m_bBoss;
        }
    }

    public CMob()
    {
        m_bBoss = false;
    }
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
        set
        {
            // Writes into the MOB_DATA object itself, so any other reference to that same object
            // sees the new action.
            if (m_ConstData != null)
            {
                m_ConstData.n_ACTION = value;
            }
        }
    }

    public override int AIChange
    {
        get
        {
            if (m_ConstData == null)
            {
                return 0;
            }
            return m_ConstData.n_AI_CHANGEID;
        }
        set
        {
            if (m_ConstData != null)
            {
                m_ConstData.n_AI_CHANGEID = value;
            }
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
    /// In a sudden-event battle, only a CBoss with IsBoss true and m_nBossType 1 gets past the
    /// first check. Any mob that gets past it still needs a row with n_DROP_RULE 1 to return
    /// n_DROP_MONEY, and every other case returns 0. For example, a boss of type 2 in such a battle
    /// gets 0 whatever its row says.
    /// </summary>
    public override int DropMoney()
    {
        if (ModuleBase<BattleModule>.Instance.IsSuddenEventBattle)
        {
            if (!IsBoss)
            {
                return 0;
            }
            // IsBoss reads m_bBoss, which is set apart from the runtime type, so both the flag and
            // the CBoss cast are checked.
            CBoss Boss = this as CBoss;
            if (Boss == null)
            {
                return 0;
            }
            if (Boss.m_nBossType != 1)
            {
                return 0;
            }
        }
        if (m_ConstData == null)
        {
            return 0;
        }
        if (m_ConstData.n_DROP_RULE == 1)
        {
            return m_ConstData.n_DROP_MONEY;
        }
        return 0;
    }

    public override int RecoverSec()
    {
        if (m_ConstData == null)
        {
            return 0;
        }
        return m_ConstData.n_MOB_RECOVER;
    }

    /// <summary>
    /// This is the only way to change the radius, because CMob reads no table value for it.
    /// </summary>
    public void SetRadiusScan(float fRadiusScan)
    {
        m_fRadiusScan = fRadiusScan;
    }

    public override float RadiusScan
    {
        get
        {
            return m_fRadiusScan;
        }
    }

    /// <summary>
    /// Does nothing for ordinary mobs; CBoss overrides it to store escape data, so callers can pass
    /// any CMob.
    /// </summary>
    public virtual void AddEscData(int nKey, BossEscData EscData)
    {
    }
}
