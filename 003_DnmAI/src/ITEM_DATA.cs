/*
 * Declares a constant-data row: n_ID, icon and weapon-model strings, condition, type, price, stack
 * and effect ints, eight stat modifiers, and version strings.
 */
using Galnevia.Common;

public class ITEM_DATA : ConstDataRow<ITEM_DATA>
{
    public int n_ID;
    public string s_ICON;
    public string s_WEP_MODEL;
    public int n_WEP_TEXTURES;
    public int n_CONDITION_LV;
    public int n_INTENSITY;
    public int n_CONDITION_ROLE;
    public int n_TYPE;
    public int n_TAG;
    public int n_PRICE_BUY;
    public int n_QUATITY_STACK;
    public int n_EQUIP_EFFECT;
    public int n_USE_EFFECT;
    public int n_LVUP;
    public int n_STRENGTHEN_INFO;
    /// <summary>
    /// These are the same eight modifiers, in the same order, as in GUILDPET.
    /// </summary>
    public int n_MODIFY_ATK;
    public int n_MODIFY_DEF;
    public int n_MODIFY_HP;
    public int n_MODIFY_HITRATE;
    public int n_MODIFY_CRI;
    public int n_MODIFY_CRI_PROPORTION;
    public int n_MODIFY_ANTICRTHIT;
    public int n_MODIFY_DODGE;
    public int n_SKILL_ID;
    public int n_STRENGTHEN_ITEM;
    public int n_SELL_CHIP;
    /// <summary>
    /// Declared in TC, CN, JP order, unlike the TC, JP, CN order of DEVELOPLAB, GACHA_LIST, MAIL
    /// and MAP.
    /// </summary>
    public string s_TC_VER;
    public string s_CN_VER;
    public string s_JP_VER;
}
