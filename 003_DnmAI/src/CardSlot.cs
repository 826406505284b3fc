/// <summary>
/// 技能卡片插槽。
/// </summary>
public class CardSlot : Slot<CardItem>
{
    /// <summary>
    /// 換場演出用，判斷是否為朋友的技能卡
    /// </summary>
    private bool isFriend = false;

    /// <summary>
    /// 換場演出用，判斷指令是否被使用
    /// </summary>
    private bool isUsed = false;

    /// <summary>
    /// 判斷是否可以選取此張技能卡作為打擊指令
    /// </summary>
    private bool isEnable = true;

    /// <summary>
    /// 換場演出用，判斷是否為朋友的技能卡
    /// </summary>
    public bool IsFriend
    {
        get { return isFriend; }
        set { isFriend = value; }
    }

    /// <summary>
    /// 換場演出用，判斷指令是否被使用
    /// </summary>
    public bool IsUsed
    {
        get { return isUsed; }
        set { isUsed = value; }
    }

    /// <summary>
    /// 判斷指令是否可以使用
    /// </summary>
    public bool IsEnable
    {
        get { return isEnable; }
        set { isEnable = value; }
    }

    /// <summary>
    /// CardItem的UniqueID
    /// </summary>
    public long UniqueID
    {
        // An empty slot reports 0, so callers cannot tell an empty slot from an item whose
        // UniqueID is 0.
        get { return (item != null) ? item.UniqueID : 0; }
    }

    /// <summary>
    /// CardItem的LeaderSkill
    /// </summary>
    public SkillItem LeaderSkill
    {
        // Only the first leader skill is exposed here; null when the slot is empty or the card has
        // none.
        get { return (item != null) ? item.LeaderSkill1 : null; }
    }

    /// <summary>
    /// CardItem的Cost
    /// </summary>
    public int Cost
    {
        // Empty slots count as zero cost, so summing over all slots needs no empty check.
        get { return (item != null) ? item.Cost : 0; }
    }

    /// <summary>
    /// CardItem的Level
    /// </summary>
    public int Level
    {
        // Empty slots report level 0 rather than throwing.
        get { return (item != null) ? item.Level : 0; }
    }
}
