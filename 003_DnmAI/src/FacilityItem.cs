/*
 * Holds one facility's current level over its per-level table rows, where a row's index is its
 * level minus one, so the row count is the top level. Levels change only through UpdateLevel,
 * which raises LevelChangeEvent just when the value differs. ListMaterials turns the current row's
 * five factor and amount slots into a material list, and MaterialData is one such pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;

/// <summary>
/// 設施資料項目
/// </summary>
public class FacilityItem
{
    
    FacilityType type;
    int level;
    List<DEVELOPLAB> dataRefList;

    public FacilityItem(FacilityType type, List<DEVELOPLAB> dataList)
    {
        this.type = type;
        this.dataRefList = dataList;
    }

    public event Action<int> LevelChangeEvent;

    /// <summary>
    /// 設施等級，從1起算
    /// </summary>
    public int Level { get { return level; } }

    /// <summary>
    /// 是否已達最高等級
    /// </summary>
    public bool IsMaxLevel { get { return level == MaxLevel; } }

    /// <summary>
    /// 現在等級的資料
    /// </summary>
    public DEVELOPLAB NowLevelData { get { return GetDataByLevel(level); } }

    /// <summary>
    /// 最大等級
    /// </summary>
    public int MaxLevel { get { return dataRefList.Count; } }

    public FacilityType Type { get { return type; } }

    public FacilityItem ShallowCopy()
    {
        // The copy shares the same row list and level but has no event subscribers, so raising its
        // level notifies no listener of the original.
        return new FacilityItem(type, dataRefList) { level = level} ;
    }

    public void UpdateLevel(int level)
    {
        if (this.level == level)
            return;

        this.level = level;
        if (LevelChangeEvent != null)
        {
            LevelChangeEvent(this.level);
        }
    }

    /// <summary>
    /// 取得設施指定等級的資料
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public DEVELOPLAB GetDataByLevel(int level)
    {
        // Levels start at 1, so level 3 reads index 2, while level 0 or a level above the row
        // count returns null instead of throwing.
        int index = level - 1;
        if (index < 0 || index >= dataRefList.Count)
            return null;

        return dataRefList[index];
    }

    public List<MaterialData> ListMaterials()
    {
        List<MaterialData> materials = new List<MaterialData>();
        // NowLevelData is null when the level is 0 or out of range, so this needs a valid current
        // level.
        DEVELOPLAB d = NowLevelData;
        if (d.n_FACTOR_1 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_1, d.n_AMOUNT_1));
        }
        if (d.n_FACTOR_2 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_2, d.n_AMOUNT_2));
        }
        if (d.n_FACTOR_3 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_3, d.n_AMOUNT_3));
        }
        if (d.n_FACTOR_4 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_4, d.n_AMOUNT_4));
        }
        if (d.n_FACTOR_5 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_5, d.n_AMOUNT_5));
        }
        return materials;
    }
}

public class MaterialData
{
    public int itemID;
    public int needNum;

    public MaterialData(int itemID, int needNum)
    {
        this.itemID = itemID;
        this.needNum = needNum;
    }
}
