/*
 * Declares a constant-data row: n_ID, icon, model and group strings, rank, cost and level ints,
 * and stat modifiers.
 */
using Galnevia.Common;

public class GUILDPET : ConstDataRow<GUILDPET>
{
    public int n_ID;
    public string s_ICON;
    public string s_MODEL;
    public string s_GROUP;
    public int n_PET_RANK;
    public int n_PET_COST;
    public int n_PET_LV;
    public int n_PET_MAXLV;
    public int n_PET_EXP;
    /// <summary>
    /// These eight n_MODIFY_ fields match the eight in ITEM_DATA, name for name and in the same
    /// order.
    /// </summary>
    public int n_MODIFY_ATK;
    public int n_MODIFY_DEF;
    public int n_MODIFY_HP;
    public int n_MODIFY_HITRATE;
    public int n_MODIFY_CRI;
    public int n_MODIFY_CRI_PROPORTION;
    public int n_MODIFY_ANTICRTHIT;
    public int n_MODIFY_DODGE;
    public int n_PET_SKILL_1;
    public int n_PET_UP;
}
