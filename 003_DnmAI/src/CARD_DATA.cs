/*
 * One row of the CARD_DATA constant table, a ConstDataRow of its own type whose public fields are
 * integers, floats and strings.
 */
using Galnevia.Common;

public class CARD_DATA : ConstDataRow<CARD_DATA>
{
	public int n_ID;
	public string s_MODEL;
	public int n_TEXTURES;
	public int n_MODEL_RATE;
	public int n_DF_WEAPON;
	public int n_GALLERY_WEAPON;
	public int n_SPEED;
	public string s_FX_MOVE;
	public int n_GENDER;
	public int n_IDENTITY;
	public int n_INTENSITY;
	public int n_COST;
	public int n_ROLE_TYPE;
	public int n_MAGICAREA;
	public string s_ROAMING_MODE;
	public int n_ACTION;
	/// <summary>
	/// f_RADIUS_SCAN is one of five float fields; apart from the string fields, all the others are
	/// integers.
	/// </summary>
	public float f_RADIUS_SCAN;
	public int n_LEADER_SKILL_1;
	public int n_LEADER_SKILL_2;
	public int n_NORMAL_ATK;
	public int n_SPECIAL_ATK;
	public int n_BASIC_ATK;
	/// <summary>
	/// Attack, HP and defence each come as the same triple: an integer n_BASIC_ value, a float
	/// f_GROW_ value and an integer n_CONSTANT_ value.
	/// </summary>
	public float f_GROW_ATK;
	public int n_CONSTANT_ATK;
	public int n_BASIC_HP;
	public float f_GROW_HP;
	public int n_CONSTANT_HP;
	public int n_BASIC_DEF;
	public float f_GROW_DEF;
	public int n_CONSTANT_DEF;
	public int n_HITRATE;
	public int n_CRI;
	public int n_CRI_PROPORTION;
	public int n_ANTICRTHIT;
	public int n_DODGE;
	public int n_COMPOSE_GROUP;
	public int n_COMPOSE_LIMIT;
	public int n_COMPOSE_EXP;
	public float f_COMPOSE_BONUS;
	public int n_SELL;
	public int n_TEXTURE_MAX;
	public string s_VOICE_1;
	public string s_VOICE_2;
	public int n_Strength_Speed;
	public int n_IIIUSTRATIONS;
	public int n_SELL_CHIP;
	public int n_SUPPORT_COST;
	public int n_SUPPORTED_AMOUNT;
	public int n_SUPPORT_SKILL;
	public string s_TC_VER;
	public string s_CN_VER;
	public string s_JP_VER;
}
