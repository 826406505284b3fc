using Galnevia.Common;
using DnmAI;

/// <summary>
/// 戰鬥內使用的道具
/// </summary>
public class BattleUsableItem
{

    /// <summary>
    /// 建構子
    /// </summary>
    public BattleUsableItem(int fullID)
    {
        // Throws if the item or its skill row is missing; no null checks are made.
        MEDICINAL record = ConstDataUtil.GetRowData<MEDICINAL>(fullID);

        TotalAmount = record.n_NUMBER;
        Amount = record.n_NUMBER;
        SkillData = ConstDataUtil.GetRowData<SKILL_DATA>(record.n_SKILL_ID);
        CooldownID = SkillData.n_COOLDOWN;
    }

    /// <summary>
    /// 總共可使用的數目
    /// </summary>
    public int TotalAmount { get; set; }

    /// <summary>
    /// 剩餘的數目
    /// </summary>
    public int Amount { get; set; }

    /// <summary>
    /// 用來其實施放道具技能的主體
    /// </summary>
    public SKILL_DATA SkillData { get; set; }

    /// <summary>
    /// 冷卻時間的ID
    /// </summary>
    public int CooldownID { get; set; }

    /// <summary>
    /// 重置數量
    /// </summary>
    public void Reset()
    {
        Amount = TotalAmount;
    }

    /// <summary>
    /// 使用此道具
    /// </summary>
    /// <returns>使用道具是否成功</returns>
    public bool Use(long targetActorID)
    {
        // The count drops only when the AI applies the skill; nothing here checks for zero.
        if (Singleton<DnmAIModule>.Instance.UseItemOnActor(targetActorID, SkillData))
        {
            Amount--;
            return true;
        }
        return false;
    }
}
