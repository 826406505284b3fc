/*
 * Keeps cooldowns per ID, loaded from the CD_TIME table, and counts them down by frame time. AddCD
 * creates a unit at its full time and starts the module running. Update, called each frame, lowers
 * every active unit's remaining seconds while m_Running is true, and IsCDing and the time getters
 * read units back by ID. Units stay in the table after reaching zero, so a used ID is restarted
 * with ReStart rather than added again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCoolDownUnit
{
    public CD_TIME m_CDTime;
    public float m_fSecTotal;
    public float m_fSecRemain;

    public CCoolDownUnit(CD_TIME Data)
    {
        m_CDTime = Data;
        // Total and remaining time both start at the table's f_TIME, so a new unit with a positive
        // time is cooling down at once.
        m_fSecTotal = Data.f_TIME;
        m_fSecRemain = Data.f_TIME;
    }
    public bool IsCDing()
    {
        if (m_fSecRemain > 0.0f)
            return true;
        return false;
    }
    public void Reset()
    {
        m_fSecRemain = m_fSecTotal;
    }
    public void ClearZero()
    {
        m_fSecRemain = 0.0f;
    }
}

public class CCDModule
{
    /// <summary>
    /// Cooldown units keyed by full ID, with at most one unit per ID.
    /// </summary>
    public Dictionary<int, CCoolDownUnit> m_dicCD;
    /// <summary>
    /// Gates Update and IsCDing; while it is false, nothing counts down and every ID reports that
    /// it is not cooling.
    /// </summary>
    public bool m_Running;

    public CCDModule()
    {
        m_dicCD = new Dictionary<int, CCoolDownUnit>();
        m_Running = false;
    }

    public bool AddCD(int nFullID)
    {
        if (nFullID <= 0)
            return false;

        //檢查是否有冷卻時間
        if (m_dicCD.Count > 0 && m_dicCD.ContainsKey(nFullID) == true)
        {
            //有舊的，表冷卻時間沒結束 無法新增
            return true;
        }

        // An ID already in the table returned true above without being reset and without setting
        // m_Running; only a new ID is looked up and added here.
        CD_TIME Data = ConstDataUtil.GetRowData<CD_TIME>(nFullID);
        if (Data == null)
        {
            //找不到冷卻時間設定檔
            return false;
        }

        CCoolDownUnit Unit = new CCoolDownUnit(Data);
        m_dicCD.Add(nFullID, Unit);
        m_Running = true;
        return true;
    }
    public CCoolDownUnit GetCD(int nFullID)
    {
        // A linear scan over the table; an unknown ID gives null, which the getters below turn
        // into 0.
        foreach (KeyValuePair<int, CCoolDownUnit> Pair in m_dicCD)
        {
            if (Pair.Value == null)
                continue;

            if (Pair.Key != nFullID)
                continue;

            return Pair.Value;
        }

        return null;
    }
    public float GetRemainingTime(int nFullID)
    {
        CCoolDownUnit Unit = GetCD(nFullID);
        if (Unit != null)
        {
            return Unit.m_fSecRemain;
        }
        return 0.0f;
    }
    public float GetTotalSec(int nFullID)
    {
        CCoolDownUnit Unit = GetCD(nFullID);
        if (Unit != null)
        {
            return Unit.m_fSecTotal;
        }
        return 0.0f;
    }
    public bool DelCD(int nFullID)
    {
        if (nFullID <= 0)
            return false;

        if (m_dicCD.Count <= 0)
            return false;

        if (m_dicCD.ContainsKey(nFullID) == false)
            return false;

        return m_dicCD.Remove(nFullID);
    }
    public bool IsCDing(int nFullID)
    {
        // A stopped module reports that an ID is not cooling even when time remains on its unit.
        if (m_Running == false)
            return false;

        CCoolDownUnit Unit = GetCD(nFullID);
        if (Unit == null)
            return false;

        bool bCD = Unit.IsCDing();

        return bCD;
    }
    public void ReStartAll()
    {
        foreach (KeyValuePair<int, CCoolDownUnit> Unit in m_dicCD)
        {
            if (Unit.Value == null)
                continue;

            // Remaining time goes back to the total, but m_Running is left as it is, so nothing
            // counts down until something turns it on.
            Unit.Value.Reset();
        }
    }
    public void ReStart(int nFullID)
    {
        if (m_dicCD == null)
        {
            return;
        }

        if (m_dicCD.Count <= 0)
            return;

        if (m_dicCD.ContainsKey(nFullID) == false)
            return;

        if (m_dicCD[nFullID] == null)
            return;

        m_dicCD[nFullID].Reset();
        // Restarting a single ID also turns the whole module on.
        m_Running = true;
    }
    public void SetRunCD(bool bON)
    {
        m_Running = bON;
    }

    /// <summary>
    /// 清除目前CD計時，所有都會歸零但Table並不會清除
    /// </summary>
    public void ClearAllCD()
    {
        foreach (KeyValuePair<int, CCoolDownUnit> Unit in m_dicCD)
        {
            if (Unit.Value == null)
                continue;

            Unit.Value.ClearZero();
        }
        // Stopping the module also makes IsCDing report false for every ID.
        SetRunCD(false);
    }
    /// <summary>
    /// 清除目前CD計時內容包含Table
    /// </summary>
    public void RemoveAllCD()
    {
        m_dicCD.Clear();
        m_Running = false;
    }

    public void Update()
    {
        if (m_Running == false)
            return;

        if (m_dicCD.Count <= 0)
            return;

        foreach (KeyValuePair<int, CCoolDownUnit> Unit in m_dicCD)
        {
            CCoolDownUnit CD = Unit.Value;
            if (CD == null)
                continue;

            if (CD.IsCDing() == false)
                continue;

            // The remaining time is clamped at zero rather than going negative; for example, 0.01
            // s left with a 0.016 s frame sets it to 0.
            if (CD.m_fSecRemain > (UnityEngine.Time.deltaTime))
            {
                CD.m_fSecRemain -= UnityEngine.Time.deltaTime;
            }
            else
            {
                CD.m_fSecRemain = 0.0f;
            }
        }
    }
}
