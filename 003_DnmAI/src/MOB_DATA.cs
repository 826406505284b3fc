/*
 * Declares a constant-data row of 44 fields: three are strings (s_MODEL, s_FX_MOVE,
 * s_ROAMING_MODE) and the rest are ints.
 */
using Galnevia.Common;

public class MOB_DATA : ConstDataRow<MOB_DATA>
{
    public int n_ID;
    public string s_MODEL;
    public int n_TEXTURES;
    public int n_MODEL_RATE;
    public int n_DF_WEAPON;
    public int n_GALLERY_WEAPON;
    public int n_SPEED;
    public string s_FX_MOVE;
    public int n_ROLE_TYPE;
    public int n_MAGICAREA;
    public int n_FACTION;
    public string s_ROAMING_MODE;
    public int n_ACTION;
    public int n_AI_CHANGEID;
    public int n_WEAK;
    public int n_NORMAL_ATK;
    public int n_SKILL_1;
    public int n_SKILL_2;
    public int n_SKILL_3;
    /// <summary>
    /// These eight ints share their names with the n_MODIFY_ fields of ITEM_DATA and GUILDPET, but
    /// here n_HITRATE comes after n_ANTICRTHIT rather than after n_HP.
    /// </summary>
    public int n_ATK;
    public int n_DEF;
    public int n_HP;
    public int n_CRI;
    public int n_CRI_PROPORTION;
    public int n_ANTICRTHIT;
    public int n_HITRATE;
    public int n_DODGE;
    public int n_DROP_RULE;
    public int n_MOB_RECOVER;
    public int n_DROP_MONEY;
    public int n_DROP_CARDS;
    public int n_CARDS_ID;
    public int n_CARDS_RANGE;
    /// <summary>
    /// n_CARDS_MINLEVEL and n_CARDS_MAXLEVEL form a minimum and maximum pair, as do
    /// n_BONUS_MINSCRAP and n_BONUS_MAXSCRAP.
    /// </summary>
    public int n_CARDS_MINLEVEL;
    public int n_CARDS_MAXLEVEL;
    public int n_IIIUSTRATIONS;
    public int n_CHANCE;
    public int n_SCRAP;
    public int n_BONUS_CHANCE;
    public int n_BONUS_MINSCRAP;
    public int n_BONUS_MAXSCRAP;
    public int n_GENDER;
    public int n_LEVEL;
    public int n_MOB_MAX;
}
