/*
 * Constant-data row of seventeen ints: n_ID, n_CHARACTER_ID, n_EXP, six fields from n_HEAD to
 * n_WEAPON, two ability and two leader-ability ints, n_RARE, and three n_ENHANCE_ fields.
 */
using Galnevia.Common;

public class PRESET_CHARACTER : ConstDataRow<PRESET_CHARACTER>
{
    public int n_ID;
    public int n_CHARACTER_ID;
    public int n_EXP;
    public int n_HEAD;
    public int n_BODY;
    public int n_ARM;
    public int n_FEET;
    public int n_RING;
    public int n_WEAPON;
    public int n_ABILITY1;
    public int n_ABILITY2;
    public int n_LEADERABILITY1;
    public int n_LEADERABILITY2;
    public int n_RARE;
    public int n_ENHANCE_HP_EXP;
    public int n_ENHANCE_DEF_EXP;
    public int n_ENHANCE_ATK_EXP;
}
