/// <summary>
/// 技能
/// </summary>
public class SkillItem
{
    /// <summary>
    /// 設定技能資料
    /// </summary>
    private SKILL_DATA data;

    /// <summary>
    /// 建構子
    /// </summary>
    /// <param name="data"></param>
    protected SkillItem(SKILL_DATA data)
    {
        // The row is kept by reference; every property below reads straight from it, so data must
        // not be null.
        this.data = data;
    }

    /// <summary>
    /// 技能ID。
    /// </summary>
    public int SkillID
    {
        get { return data.n_ID; }
    }

    /// <summary>
    /// 戰鬥開始時需要扣除(召喚消耗)的費用
    /// </summary>
    public int Cost
    {
        get { return data.n_COST; }
    }

    /// <summary>
    /// 技能資料。
    /// </summary>
    public SKILL_DATA Data
    {
        get { return data; }
    }

    /// <summary>
    /// 技能的等級
    /// </summary>
    public int Level
    {
        get { return data.n_SKILL_LV; }
    }

    /// <summary>
    /// 排列順序
    /// </summary>
    public int Rank
    {
        get { return data.n_SKILL_RANG; }
    }

    /// <summary>
    /// 根據技能id取得技能實體。
    /// </summary>
    /// <param name="id">技能id</param>
    /// <param name="isNormalSkill">是否為一般技能</param>
    /// <returns>技能實體</returns>
    public static SkillItem Create(int id, bool isNormalSkill = true)
    {
        // Zero and negative ids mean "no skill" and yield null without touching the table.
        if (id <= 0)
        {
            return null;
        }

        // The id is normalised before lookup; the table is keyed by the converted value, not the
        // raw one.
        id = ConstDataUtil.FullToHalf(id);
        SKILL_DATA data = ConstDataUtil.GetRowData<SKILL_DATA>(ConstDataTables.SKILL_DATA, id);
        // A missing row also yields null, so callers must null-check every Create result.
        if (data == null)
        {
            // 資料不存在
            return null;
        }

        // The constructor is protected, so this factory is the only way outside subclasses to get
        // an instance.
        return new SkillItem(data);
    }
}
