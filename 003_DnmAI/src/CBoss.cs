/*
 * Extends CMob with boss state: numbered escape conditions walked in order by a cursor, and a map
 * from FxSet keys to effect full IDs. SaveData pulls a reference boss's state into this instance,
 * and LoadData pushes this instance's state into another boss. Both methods share the dictionaries
 * by reference and give the target its own avatar copy through CopyData. BossEscData holds the
 * fields of one escape condition.
 */
using System.Collections.Generic;

public class CBoss : CMob
{
    public int m_n_RUN_SING_TIME;           //吟唱時間
    public static int m_nEscNum = 2;                       //逃跑時間要記錄的數目
    public int m_nCurCondEsc;//目前在條件逃跑到哪一段了
    public int m_nJoinType;                 //七天挑戰類型
    public int m_nBossType;                 //BOSS類型
    public Dictionary<int, BossEscData> m_dicEscData;   //逃跑條件的資料
    /// <summary>
    /// Replaces an entry already stored under nKey instead of throwing on a duplicate key.
    /// </summary>
    public override void AddEscData(int nKey, BossEscData EscData)
    {
        if (m_dicEscData.ContainsKey(nKey))
        {
            m_dicEscData[nKey] = EscData;
        }
        else
        {
            m_dicEscData.Add(nKey, EscData);
        }
    }

    public BossEscData GetEscData(int nKey)
    {
        if (!m_dicEscData.ContainsKey(nKey))
        {
            return null;
        }
        return m_dicEscData[nKey];
    }

    /// <summary>
    /// Advances the cursor before reading, so starting from 0 the first call returns key 1 and the
    /// next returns key 2. Keys must run from 1 without gaps: a missing key returns null, but the
    /// cursor still moves past it.
    /// </summary>
    public BossEscData GetEscNext()
    {
        m_nCurCondEsc += 1;
        BossEscData EscData = GetEscData(m_nCurCondEsc);
        return EscData;
    }

    public Dictionary<int, int> m_dicFxSet;           //FullID組
    /// <summary>
    /// Returns 0 when the map is null or has no entry, so 0 serves as the value for no effect set.
    /// </summary>
    public int GetFxSetFullID(FxSet eKey)
    {
        if (m_dicFxSet == null)
        {
            return 0;
        }

        int nKey = (int)eKey;
        if (!m_dicFxSet.ContainsKey(nKey))
        {
            return 0;
        }
        return m_dicFxSet[nKey];
    }

    public void AddFxSet(FxSet eKey, int nFxSetFullID)
    {
        if (m_dicFxSet == null)
        {
            return;
        }

        // Non-positive IDs are ignored, which keeps 0 free as the missing-value result of
        // GetFxSetFullID.
        if (nFxSetFullID <= 0)
        {
            return;
        }

        int nKey = (int)eKey;
        if (m_dicFxSet.ContainsKey(nKey))
        {
            m_dicFxSet[nKey] = nFxSetFullID;
        }
        else
        {
            m_dicFxSet.Add(nKey, nFxSetFullID);
        }
    }

    public CBoss()
    {
        m_dicEscData = new Dictionary<int, BossEscData>();
        m_dicFxSet = new Dictionary<int, int>();
        m_nCurCondEsc = 0;
    }
    /// <summary>
    /// m_Attribute, m_BaseData, m_ConstData and both dictionaries are assigned by reference, so
    /// afterwards this boss and RefBoss change the same objects; the escape cursor is copied by
    /// value.
    /// </summary>
    public void SaveData(CBoss RefBoss)
    {
        this.m_Attribute = RefBoss.m_Attribute;
        this.m_BaseData = RefBoss.m_BaseData;
        this.m_ConstData = RefBoss.m_ConstData;   
        this.m_nBornArea = RefBoss.m_nBornArea; 
        this.m_nJoinType = RefBoss.m_nJoinType;
        this.m_nBossType = RefBoss.m_nBossType;
        this.m_n_RUN_SING_TIME = RefBoss.m_n_RUN_SING_TIME;     //吟唱時間
        m_nCurCondEsc = RefBoss.m_nCurCondEsc;
        m_dicEscData = RefBoss.m_dicEscData;//逃跑條件的資料 
        this.m_dicFxSet = RefBoss.m_dicFxSet;
        if (RefBoss.m_PreAvatar != null)
        {
            if (m_PreAvatar == null) 
            {
                m_PreAvatar = new Creature.CAvatar();
            }

            m_PreAvatar.CopyData(RefBoss.m_PreAvatar);
        }
    }

    public void LoadData(CBoss RefBoss)
    {
        // Only the HP value is written into RefBoss's own attribute object, so RefBoss keeps its
        // m_Attribute, m_ConstData and other fight state.
        RefBoss.m_Attribute.m_nHP = this.m_Attribute.m_nHP;
        RefBoss.m_BaseData = this.m_BaseData;
        RefBoss.m_nBornArea = this.m_nBornArea;
        RefBoss.m_nJoinType = this.m_nJoinType;
        RefBoss.m_nBossType = this.m_nBossType;
        RefBoss.m_n_RUN_SING_TIME = this.m_n_RUN_SING_TIME;     //吟唱時間
        RefBoss.m_nCurCondEsc = m_nCurCondEsc;
        RefBoss.m_dicEscData = m_dicEscData;//逃跑條件的資料 
        RefBoss.m_dicFxSet = m_dicFxSet;
        RefBoss.m_PreAvatar = null;
        if (m_PreAvatar != null) {
            RefBoss.m_PreAvatar = new Creature.CAvatar();
            RefBoss.m_PreAvatar.CopyData(this.m_PreAvatar);
        }
    }

    public Creature.CAvatar m_PreAvatar;
}

public class BossEscData
{
    public int m_n_RUN_TYPE;
    public int m_n_RUN_VALUE1;
    public int m_n_RUN_VALUE2;
    public int m_n_RUN_VALUE3;
    public int m_n_RUN_METHOD;
}
