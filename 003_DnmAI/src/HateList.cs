/*
 * Keeps a threat table for one owner. Each HateData holds a permanent base value and a temporary
 * value, each clamped to 0..2,100,000,000. Every temporary addition that has a positive duration
 * gets its own countdown timer, and when that timer expires it subtracts the same amount. HateList
 * rejects the owner's own id and ids of the same sign, keeps at most 10 entries through AddData,
 * and re-sorts in descending SumValue after each add. Update ticks all timers and re-sorts only
 * when one has expired.
 */
using UnityEngine;

// 仇恨值排序
public class SortDesSumHelper : System.Collections.Generic.IComparer<HateData>, System.Collections.IComparer
{
    public int Compare( HateData x, HateData y )
    {
        HateData a = x;
        HateData b = y;
        // The comparison is reversed so that larger sums sort first. For example, comparing a sum
        // of 5 with a sum of 9 returns 1, which places 9 ahead.
        if ( a.SumValue < b.SumValue )
        {
            return 1;
        }
        else if ( a.SumValue > b.SumValue )
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// This is the non-generic IComparer entry point that SortDesSum hands out; it casts and
    /// forwards to the typed Compare.
    /// </summary>
    int System.Collections.IComparer.Compare( object x, object y )
    {
        return Compare( x as HateData, y as HateData );
    }
}

public class HateData : System.IComparable<HateData>
{
    /// <summary>
    /// Both caps are applied by AddBaseValue and AddTempValue. Values at or above the cap are set
    /// to exactly the cap.
    /// </summary>
    protected const int m_nMaxBase = 2100000000;  //( 21 ~ 9 Xs infinity )
    protected const int m_nMaxTemp = 2100000000;    //( 21 ~ 9 Xs infinity )  // ATK上限

    public long m_nIdentify;                                                // 4Byte->8Byte
    public int m_BaseValue;
    public int m_TempValue;
    public bool m_b1stLock;
    /// <summary>
    /// Maps each running timer to the temporary amount it added. That amount is taken back out of
    /// m_TempValue when the timer ends.
    /// </summary>
    public System.Collections.Generic.Dictionary<CCountDownTimer, int> m_dicTimer;
    // 建構 與 解構
    public HateData()
    {
        m_dicTimer = new System.Collections.Generic.Dictionary<CCountDownTimer, int>();
    }
    
    // 成員
    public int SumValue 
    {
        get 
        {
            return m_BaseValue + m_TempValue;
        }
    }
    public void ResetValue( int nValue )
    {
        m_BaseValue = nValue;
        m_TempValue = 0;
    }
    public void AddBaseValue( int nAdd )     // Base值不會消失的增加用
    {
        // Example: a base of 2,099,999,990 plus 20 gives 2,100,000,010, which is not below the
        // cap, so the base becomes 2,100,000,000. Any result below zero becomes 0.
        int nTemp = m_BaseValue + nAdd;
        if ( nTemp < m_nMaxBase )
        {
            m_BaseValue = nTemp;
        }
        else
        {
            m_BaseValue = m_nMaxBase;
        }
        if ( m_BaseValue < 0 )
        {
            m_BaseValue = 0;
        }
    }
    public void AddTempValue( int nAdd )     // Temp值會消失
    {
        int nTemp = m_TempValue + nAdd;
        if ( nTemp < m_nMaxTemp )
        {
            m_TempValue = nTemp;
        }
        else
        {
            m_TempValue = m_nMaxTemp;
        }
        if ( m_TempValue < 0 )
        {
            m_TempValue = 0;
        }
    }
    /// <summary>
    /// Returns true if at least one timer expired during this call, which tells HateList.Update
    /// that the sum changed and the list needs re-sorting.
    /// </summary>
    public bool UpdateTimer()
    {
        bool bDirty = false;
        System.Collections.Generic.List<CCountDownTimer> endList = null;
        foreach ( System.Collections.Generic.KeyValuePair<CCountDownTimer, int> Each in m_dicTimer )
        {
            // 無效資料
            CCountDownTimer Key = Each.Key;
            if ( Key == null )
            {
                continue;
            }
            if ( Each.Value == 0 )
            {
                continue;
            }
            // A timer that has ended is removed after the loop, so it subtracts its amount only
            // once; a zero amount skips the timer entirely.
            Key.Update();
            if ( Key.IsEnd )
            {
                // Example: a timer holding 30 expires while the temporary value is 50, so it drops
                // to 20. If other changes have already brought it under 30, it clamps at 0.
                int nReg = -Each.Value;
                bDirty = true;
                AddTempValue( nReg );
                if ( endList == null )
                {
                    endList = new System.Collections.Generic.List<CCountDownTimer>();
                }
                endList.Add( Key );
            }
        }
        // Removal waits until after the loop because a Dictionary cannot be modified while it is
        // being enumerated.
        if ( endList != null )
        {
            foreach ( CCountDownTimer EndKey in endList )
            {
                m_dicTimer.Remove( EndKey );
            }
        }
        return bDirty;
    }
    /// <summary>
    ///  用SumValue排序
    /// </summary>
    /// <param name="Obj"></param>
    /// <returns></returns>
    public int CompareTo( HateData Obj )
    {
        // A null argument ranks below any entry. The order here is ascending, the opposite of
        // SortDesSumHelper.
        if ( Obj == null )
        {
            return 1;
        }
        HateData bData = Obj as HateData;
        return this.SumValue.CompareTo( bData.SumValue );
    }
    public static System.Collections.IComparer SortDesSum()
    {
        return (System.Collections.IComparer)new SortDesSumHelper();
    }
    public void CreateTimer( int nAdd, float fTotalSec )
    {
        // A zero amount or a non-positive duration creates no timer, so nothing will later be
        // subtracted for that call.
        if ( nAdd == 0 )
        {
            return;
        }
        if ( fTotalSec <= 0.0f )
        {
            return;
        }
        CCountDownTimer newTimer = new CCountDownTimer( fTotalSec );
        // Every call makes a new timer key, so overlapping temporary additions each expire on
        // their own schedule.
        m_dicTimer[newTimer] = nAdd;
    }
}

/// <summary>
/// 仇恨值 Hate
/// </summary>
public class HateList
{
    /// <summary>
    /// Kept in descending SumValue order by the Sort at the end of AddData and by Update after any
    /// timer expires.
    /// </summary>
    public System.Collections.Generic.List<HateData> m_List;
    public long m_OwnerID;
    // 建構 與 解構
    public HateList()
    {
        m_List = new System.Collections.Generic.List<HateData>();
        // Capacity 10 also serves as the size limit in AddData. When the list is full, a new id
        // can only replace the last, lowest entry.
        m_List.Capacity = 10;
    }
    
    // 成員
    public int GetCount()
    {
        if ( m_List == null )
        {
            return 0;
        }
        return m_List.Count;
    }
    public void Sort()
    {
        m_List.Sort( new SortDesSumHelper() );
    }
    public void AddValue( long nID, int nAddBase, int nAddTemp, float fTempSec )
    {
        // The loop does not stop at the first match, so every entry with this id receives the
        // change.
        for ( int i = 0; i < m_List.Count; ++i )
        {
            HateData Data = m_List[i];
            if ( Data == null )
            {
                continue;
            }
            if ( nID != Data.m_nIdentify )
            {
                continue;
            }
            if ( nAddBase != 0 )
            {
                Data.AddBaseValue( nAddBase );
            }
            // Temporary hate is applied here only with a positive duration, so every temporary
            // amount added through this path has a timer to remove it.
            if ( nAddTemp != 0 && fTempSec > 0.0f )
            {
                Data.AddTempValue( nAddTemp );
                Data.CreateTimer( nAddTemp, fTempSec );
            }
        }
    }
    public bool RemoveData( long nID )
    {
        for ( int i = 0; i < m_List.Count; ++i )
        {
            HateData Data = m_List[i];
            if ( Data == null )
            {
                continue;
            }
            if ( nID != Data.m_nIdentify )
            {
                continue;
            }
            // Only the first entry with a matching id is removed; the method returns whether
            // List.Remove succeeded.
            return m_List.Remove( Data );
        }
        return false;
    }
    /// <summary>
    /// TargetLock的功能
    /// </summary>
    public bool LockTargetTo1st( long nID )
    {
        // The lock value is added as base hate. If the id is already listed, AddData adds it to
        // the existing base through AddValue instead of creating a new entry.
        bool bResult = AddData( nID, (int)CConstant.ENUM_CONFIG.PRI_TARGET_LOCK_VALUE, 0, 0.0f );
        if ( bResult == true )
        {
            HateData dataValue = GetTargetWithID( nID );
            if ( dataValue != null )
            {
                // The flag is set only when AddData accepted the id and the entry can be found
                // again.
                dataValue.m_b1stLock = true;
            }
        }
        return bResult;
    }
    public void Update()
    {
        bool bSort = false;
        foreach ( HateData Each in m_List )
        {
            if ( Each == null )
            {
                continue;
            }
            // Every entry's timers are ticked before any re-sort, so one Sort covers all the
            // expirations in this update.
            bool bResult = Each.UpdateTimer();
            if ( bResult )
            {
                bSort = true;
            }
        }
        if ( bSort )
        {
            Sort();
        }
    }
    public bool AddData( long nIdentify, int AddBase, int AddTemp, float fLifeSec )
    {
        if ( m_List == null )
        {
            return false;
        }
        long nHateID = nIdentify;
        // The owner can never hate itself; the call is logged and rejected.
        if ( m_OwnerID == nHateID )
        {
            Debug.Log( "Add MySelf" + m_OwnerID );
            return false;
        }
        // 沒有這個人
        bool bExist = m_List.Exists( element => element.m_nIdentify == nHateID );
        if ( !bExist )
        {
            HateData newData = new HateData();
            newData.m_nIdentify = nIdentify;
            newData.AddBaseValue( AddBase );
            newData.AddTempValue( AddTemp );
            // For a new entry, the temporary amount is added even when fLifeSec is 0 or less, but
            // CreateTimer then makes no timer to remove it.
            newData.CreateTimer( AddTemp, fLifeSec );
            // The first entry is added directly unless it is of the same faction.
            if ( m_List.Count <= 0 && m_OwnerID * nHateID <= 0 )
            {
                m_List.Add( newData );
                return true;
            }
            else
            {
                // 不會有同陣營的
                if ( m_OwnerID * nHateID > 0 )
                {
                    Debug.Log( "" + m_OwnerID + " Add Same Faction " + nHateID );
                    return false;
                }
                // 還有空間
                int nCount = m_List.Count;
                // When the list is full, the lowest entry is replaced only by a strictly larger
                // new sum. Otherwise the new entry is dropped, yet the method still returns true.
                if ( nCount < m_List.Capacity )
                {
                    m_List.Add( newData );
                }
                else 
                {
                    int nLastIdx = nCount - 1;
                    HateData lastData = m_List[nLastIdx];
                    if ( lastData == null )
                    {
                        m_List[nLastIdx] = newData;
                    }
                    else if( newData.SumValue > lastData.SumValue )
                    {
                        m_List[nLastIdx] = newData;
                    }
                }
            }
        }
        else
        {
            AddValue( nHateID, AddBase, AddTemp, fLifeSec );
        }
        // Sorting after every accepted path keeps the highest-hate entry at index 0.
        Sort();
        return true;
    }
    /// <summary>
    /// 取得仇恨值最高的人
    /// </summary>
    /// <returns></returns>
    public HateData GetTarget()
    {
        if ( m_List == null )
        {
            return null;
        }
        if ( m_List.Count <= 0 )
        {
            return null;
        }
        // Because the list is sorted in descending order, the first non-null entry is the one with
        // the highest sum.
        for ( int i = 0; i < m_List.Count; ++i )
        {
            HateData Data = m_List[i];
            if ( Data == null )
            {
                continue;
            }
            return Data;
        }
        return null;
    }
    /// <summary>
    /// 依ID取得仇恨值最高的人
    /// </summary>
    public HateData GetTargetWithID( long nIdentify )
    {
        if ( m_List == null )
        {
            return null;
        }
        if ( m_List.Count <= 0 )
        {
            return null;
        }
        // Returns the first entry whose id matches, whatever its value.
        for ( int i = 0; i < m_List.Count; ++i )
        {
            HateData Data = m_List[i];
            if ( Data == null )
            {
                continue;
            }
            if ( Data.m_nIdentify == nIdentify )
            {
                return Data;
            }
        }
        return null;
    }
    /// <summary>
    /// 取得隨機一個人
    /// </summary>
    public HateData GetRandTarget()
    {
        if ( m_List == null )
        {
            return null;
        }
        if ( m_List.Count <= 0 )
        {
            return null;
        }
        int nRandIdx = MathUtils.ListRandomIdx( m_List.Count );
        // A negative index from the helper is treated as no pick.
        if ( nRandIdx < 0 )
        {
            return null;
        }
        return m_List[nRandIdx];
    }
    public HateData GetHateData( int nIdx )
    {
        if ( m_List == null )
        {
            return null;
        }
        if ( nIdx < 0 || nIdx >= m_List.Count )
        {
            return null;
        }
        return m_List[nIdx];
    }
    public System.Collections.Generic.List<int> GetRandIdxList()
    {
        if ( m_List == null )
        {
            return null;
        }
        if ( m_List.Count <= 0 )
        {
            return null;
        }
        System.Collections.Generic.List<int> rand = new System.Collections.Generic.List<int>();
        for ( int i = 0; i < m_List.Count; ++i )
        {
            rand.Add( i );
        }
        // The result is a shuffled copy of indices 0..Count-1, so callers can visit entries in
        // random order without reordering m_List.
        rand.Shuffle<int>();
        return rand;
    }
    public void Clear()
    {
        m_List.Clear();
    }
    public void ResetAllValue( int nValue )
    {
        if ( m_List == null )
        {
            return;
        }
        if ( m_List.Count <= 0 )
        {
            return;
        }
        for ( int i = 0; i < m_List.Count; ++i )
        {
            HateData Data = m_List[i];
            if ( Data == null )
            {
                continue;
            }
            // Every entry gets the same base value and has its temporary value set to 0.
            Data.ResetValue( nValue );
        }
    }
    public void OutputLog()
    {
        UILabel LabelLog = Singleton<DnmAI.DnmAIModule>.Instance.m_LabelLog;
        LabelLog.text = string.Empty;
        for ( int i = 0; i < m_List.Count; ++i )
        {
            long nID = 0;
            int nValue = 0;
            HateData Data = m_List[i];
            if ( Data != null )
            {
                // The log shows each entry's id and base value, not its sum. Null entries print as
                // ID 0, Value 0, and the label is rebuilt from empty on each call.
                nID = Data.m_nIdentify;
                nValue = Data.m_BaseValue;
            }
            string str = string.Format( "ID = {0}, Value = {1} \n", nID, nValue );
            LabelLog.text += str;
        }
    }
    public void ShowDebugValue( bool bShow )
    {
    }
}
