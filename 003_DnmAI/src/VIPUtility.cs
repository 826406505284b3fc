/*
 * Loads the VIP table once, in the static constructor, into one VIPInfo per level from 0 to
 * MAX_VIP_LEVEL; each row gives one function type and its value at every level, read from columns
 * n_VIP0 to n_VIP10. Lookups then read that cache: raw values, values scaled for display, the
 * level a diamond total reaches, and the bonus for a map bonus type at the player's level.
 * Attendance groups are loaded separately, on first use.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;

/// <summary>
/// VIP工具
/// </summary>
public static class VIPUtility
{
    /// <summary>
    /// VIP最大等級
    /// </summary>
    public const int MAX_VIP_LEVEL = 10;

    /// <summary>
    /// 快取
    /// </summary>
    private static Dictionary<int, VIPInfo> infoCache;

    /// <summary>
    /// VIP登入獎勵分組
    /// </summary>
    private static List<byte> vipAttendanceGroup;

    /// <summary>
    /// 靜態建構子
    /// </summary>
    static VIPUtility()
    {
        try
        {
            infoCache = new Dictionary<int, VIPInfo>();
            DataTable dt = ConstDataReader.Instance.GetTable(54);

            // Each row adds its function to all eleven levels; a missing column or bad cast ends
            // the loop, and the catch keeps whatever was already filled.
            foreach (VIP row in dt.RowList)
            {
                for (int i = 0; i <= MAX_VIP_LEVEL; i++)
                {
                    if (!infoCache.ContainsKey(i))
                    {
                        infoCache.Add(i, new VIPInfo(i));
                    }
                    VIPFunction vipFunction = (VIPFunction)row.n_TYPE;
                    int val = row.Field<int>("n_VIP" + i);
                    infoCache[i].AddFunction(vipFunction, val);
                }
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
        }
    }

    /// <summary>
    /// 取得VIP資訊
    /// </summary>
    /// <param name="level">等級</param>
    /// <returns>VIP資訊</returns>
    public static VIPInfo GetVIPInfo(int level)
    {
        if (infoCache == null || !infoCache.ContainsKey(level))
        {
            // Unknown levels get a fresh empty VIPInfo whose functions all read 0, not null.
            return new VIPInfo(0);
        }
        else
        {
            return infoCache[level];
        }
    }

    /// <summary>
    /// 取得VIP功能數值
    /// </summary>
    /// <param name="level">等級</param>
    /// <param name="type">種類</param>
    /// <returns>數值</returns>
    public static int GetFunctionValue(VIPFunction type, int level)
    {
        if (infoCache == null || !infoCache.ContainsKey(level))
        {
            return 0;
        }
        else
        {
            return infoCache[level].GetFunctionValue(type);
        }
    }

    /// <summary>
    /// 取得VIP功能真實數值
    /// </summary>
    /// <param name="type">種類</param>
    /// <param name="level">等級</param>
    /// <param name="isPercetange">是否為百分數</param>
    /// <returns>數值</returns>
    public static float GetFunctionFixedValue(VIPFunction type, int level, bool isPercetange = false)
    {
        float val = GetFunctionValue(type, level);

        switch (type)
        {
            case VIPFunction.DropIncrease:
            case VIPFunction.APDecrease:
            case VIPFunction.GoldIncrease:
            case VIPFunction.EXPIncrease:
                // These types divide by 100 only for a factor: a raw 150 gives 1.5 when
                // isPercetange is false and stays 150 when it is true.
                if (!isPercetange)
                {
                    val = val / 100;
                }
                break;
            case VIPFunction.PlayerPVPReScoreMagnification:
            case VIPFunction.APPurchaseCount:
            case VIPFunction.AssistRate:
            case VIPFunction.BossReScoreMagnification:
            case VIPFunction.BossDarkScoreMagnification:
                if (!isPercetange)
                {
                    // These types divide by 10000 for a factor or by 100 for a percentage, so a
                    // raw 12000 gives 1.2 or 120; unlisted types return the raw value.
                    val = val / 10000;
                }
                else
                {
                    val = val / 100;
                }
                break;
        }

        return val;
    }

    /// <summary>
    /// 根據鑽石取得對應的VIP等級
    /// </summary>
    /// <param name="diamondNum">鑽石</param>
    /// <param name="fromLevel">從哪個等級判斷</param>
    /// <returns>對應的VIP等級</returns>
    public static int GetLevel(int diamondNum, int fromLevel = 0)
    {
        if (infoCache == null || !infoCache.ContainsKey(fromLevel))
        {
            return 0;
        }

        int level = fromLevel;

        // Walks upward from fromLevel while the diamond count reaches each level's DiamondNum
        // threshold, keeping the last level reached. With thresholds 0, 100, 500, a count of 300
        // stops at level 2 and returns 1; if fromLevel's own threshold already exceeds the count,
        // fromLevel is still returned.
        for (int i = fromLevel; i <= MAX_VIP_LEVEL; i++)
		{
            VIPInfo info = infoCache[i];
            int val = info.GetFunctionValue(VIPFunction.DiamondNum);

            if (diamondNum < val)
            {
                break;
            }

            level = i;
		}

        return level;
    }

    /// <summary>
    /// 列出所有VIP資訊
    /// </summary>
    /// <returns>VIP資訊列表</returns>
    public static List<VIPInfo> ListVIPInfos()
    {
        if (infoCache == null)
        {
            return null;
        }
        List<VIPInfo> infoList = new List<VIPInfo>();
        foreach (KeyValuePair<int, VIPInfo> pair in infoCache)
        {
            infoList.Add(pair.Value);
        }
        return infoList;
    }

    /// <summary>
    /// 取得VIP獎勵倍率
    /// </summary>
    /// <param name="type">種類</param>
    /// <returns>獎勵倍率</returns>
    public static float GetVIPBonus(BonusMapType type)
    {
        // The APPurchaseCount start value is always replaced or bypassed: a BonusMapType outside
        // the four mapped ones returns 0 before any lookup.
        VIPFunction func = VIPFunction.APPurchaseCount;

        switch (type)
        {
            case BonusMapType.Drop:
                func = VIPFunction.DropIncrease;
                break;
            case BonusMapType.Gold:
                func = VIPFunction.GoldIncrease;
                break;
            case BonusMapType.AP:
                func = VIPFunction.APDecrease;
                break;
            case BonusMapType.EXP:
                func = VIPFunction.EXPIncrease;
                break;
            default:
                return 0;
        }

        return GetFunctionFixedValue(
            func,
            ModuleBase<PlayerDataModule>.Instance.VIPLevel,
            true);
    }

    /// <summary>
    /// 取得登入獎勵分組
    /// </summary>
    /// <param name="vipLevel">VIP等級</param>
    /// <returns>登入獎勵分組</returns>
    public static int GetAttendanceGroup(int vipLevel)
    {
        // Loaded on first call and kept; an empty or null query result leaves an empty list that
        // is not loaded again.
        if (vipAttendanceGroup == null)
        {
            vipAttendanceGroup = new List<byte>();
            ACHIEVEMENT[] rows = ConstDataUtil.DataReader.GetRows<ACHIEVEMENT>(
                19,
                new string[]
                {
                    "n_CONDITION_TYPE",
                    "n_VALUE_1",
                    "n_VALUE_2",
                },
                new object[]
                {
                    (byte)DivinaMProtocol.AchievementType.VIP_Attendance,
                    (int)1,
                    (int)1,
                });
            if (rows != null)
            {
                foreach (ACHIEVEMENT row in rows)
                {
                    vipAttendanceGroup.Add((byte)row.n_VALUE_3);
                }
                // Thresholds are sorted from highest to lowest, so the first one the level meets
                // is the highest it qualifies for.
                vipAttendanceGroup.Sort(
                    (x, y) =>
                    {
                        return y.CompareTo(x);
                    });
            }
        }

        int count = vipAttendanceGroup.Count;
        // Returns the position in that descending list: thresholds 8, 4, 0 map level 5 to 1 and
        // level 9 to 0, and a level below every threshold or an empty list also gives 0.
        for (int i = 0; i < count; i++)
        {
			int val = vipAttendanceGroup[i];
            if(vipLevel >= val)
            {
                return i;
            }
        }
        return 0;
    }
}
