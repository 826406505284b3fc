/*
 * Holds one set of a creature's stats and lets callers read or write them by a numeric effect
 * code, so a single switch maps each code to its field. Integer codes go through GetInt and
 * SetInt, float codes through GetFloat and SetFloat; an unknown code reads as 0, and a write to
 * one is dropped. Four dictionaries hold percentage modifiers keyed by single-bit flags. SetFloat
 * spreads one value over every bit set in a mask, while GetFloat reads back one key at a time. A
 * creature keeps two instances, a base set and an added set, and sums them per code.
 */
using System;
using System.Collections.Generic;

//角色的特別屬性內容
public class BaseAttr
{
    public float f_SPEED;                       //移動速度
    public int n_GENDER;                        //性別 P1男 P2女
    public int n_ROLE_TYPE;                     //角色型態
    public int n_MAGICAREA;                     //屬性型態
    public int n_HITRATE;                       //必中率
    public int n_CRI;                           //是否會心一擊
    public int n_CRI_PROPORTION;                //會心一擊比例
    public int n_ANTICRTHIT;                    //會心一擊抵消
    public int n_DODGE;                         //是否會閃躲
    public int n_ATK;                           //傷害判斷  
    public int n_DEF;                           //最低傷害判斷
    public int n_WEAK;                          //原始弱態HP數值
    public int n_HoldHP;                        //保留多少HP 只有isDead要判斷
    public int n_MaxHP;                         //最大血量 
    public string s_DROP_RULE;                  //擊殺專用
    public int n_MOB_RECOVER;                   //復原時間
    public int n_DROP_MATERIAL;                 //戰鬥佳寶箱時合成素材ID
    public int n_DROP_MONEY;                    //戰鬥佳寶箱時黃金數量
    public int n_DROP_CARDS;                    //戰鬥佳寶箱時卡片ID
    public int n_CARDS_ID;                      //卡片ID
    public float f_MODEL_RATE;                  //角色體積
    public float f_ACT_SPEED;                   //動畫速度

    /// <summary>
    /// Each dictionary is keyed by one flag bit (1, 2, 4, ...) rather than by a combined mask; the
    /// constructor seeds the keys and SetFloat fills them.
    /// </summary>
    public Dictionary<int, float> vPerMagicHurtHP;    //類型增傷百分比
    public Dictionary<int, float> vPerRoleHurtHP;     //職業增傷百分比
    public Dictionary<int, float> vPerCardHurtHP;     //對怪增傷百分比
    public Dictionary<int, float> vPerRoleAtkHp;     //依職業攻擊比例

    /// <summary>
    /// Seeds every key with 0 so GetFloat finds a value for each single bit: six keys (1 to 32) for
    /// the magic and card tables, and four keys (1 to 8) for the two role tables.
    /// </summary>
    public BaseAttr()
    {
        vPerMagicHurtHP = new Dictionary<int, float>();
        vPerMagicHurtHP.Add(1, 0);
        vPerMagicHurtHP.Add(2, 0);
        vPerMagicHurtHP.Add(4, 0);
        vPerMagicHurtHP.Add(8, 0);
        vPerMagicHurtHP.Add(16, 0);
        vPerMagicHurtHP.Add(32, 0);

        vPerRoleHurtHP = new Dictionary<int, float>();
        vPerRoleHurtHP.Add(1, 0);
        vPerRoleHurtHP.Add(2,  0);
        vPerRoleHurtHP.Add(4, 0);
        vPerRoleHurtHP.Add(8, 0);

        vPerCardHurtHP = new Dictionary<int, float>();
        vPerCardHurtHP.Add(1, 0);
        vPerCardHurtHP.Add(2, 0);
        vPerCardHurtHP.Add(4, 0);
        vPerCardHurtHP.Add(8, 0);
        vPerCardHurtHP.Add(16, 0);
        vPerCardHurtHP.Add(32, 0);

        vPerRoleAtkHp = new Dictionary<int, float>();
        vPerRoleAtkHp.Add(1, 0f);
        vPerRoleAtkHp.Add(2, 0f);
        vPerRoleAtkHp.Add(4, 0f);
        vPerRoleAtkHp.Add(8, 0f);
    }

    /// <summary>
    /// Codes with no case here, such as 4, 5 or 6, fall to default and read 0, so summing the base
    /// and added sets for them gives 0.
    /// </summary>
    public int GetInt(int nEffAttr)
    {
        switch (nEffAttr)
        {
            case 7:           // 會心一撃
                return n_CRI;

            case 9:			// 會心一撃抵消
                return n_ANTICRTHIT;

            case 10:			// 必中率
                return n_HITRATE;

            case 11:			// 閃躲
                return n_DODGE;

            case 2:				// 提升普通攻撃的魔法效果ID
                return n_ATK;

            case 3:				// 提升普通防禦的魔法效果ID
                return n_DEF;

            case 8:		// 會心一撃時的傷害比例
                return n_CRI_PROPORTION;

            case 1://最大hp
                return n_MaxHP;

            case 25:			// 出戦限制HP值魔法效果ID
                return n_HoldHP;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Covers the same nine codes as GetInt; a code with no case is ignored without error, so a
    /// mistyped code changes nothing.
    /// </summary>
    public void SetInt(int nEffAttr, int nValue)
    {
        switch (nEffAttr)
        {
            case 7:           // 會心一撃
                n_CRI = nValue;
                break;

            case 9:			// 會心一撃抵消
                n_ANTICRTHIT = nValue;
                break;

            case 10:			// 必中率
                n_HITRATE = nValue;
                break;

            case 11:			// 閃躲
                n_DODGE = nValue;
                break;

            case 2:				// 提升普通攻撃的魔法效果ID
                n_ATK = nValue;
                break;

            case 3:				// 提升普通防禦的魔法效果ID
                n_DEF = nValue;
                break;

            case 8:		// 會心一撃時的傷害比例
                n_CRI_PROPORTION = nValue;
                break;

            case 1://最大hp
                n_MaxHP = nValue;
                break;

            case 25:			// 出戦限制HP值魔法效果ID
                n_HoldHP = nValue;
                break;
        }
    }

    /// <summary>
    /// nX is used as one whole key and is not split into bits: with the seeded keys nX = 4 returns
    /// that slot, while nX = 5 returns 0 unless 5 is itself a key. Codes 13 and 14 both read the
    /// role-hurt table, and code 16 reads the card table.
    /// </summary>
    public float GetFloat(int nEffAttr, int nX = 0)
    {
        switch (nEffAttr)
        {
            case 17:		// 魔法類型增傷
                if (vPerMagicHurtHP.ContainsKey(nX))
                {
                    return vPerMagicHurtHP[nX];
                }
                break;

            case 13:
            case 14:
                if (vPerRoleHurtHP.ContainsKey(nX))
                {
                    return vPerRoleHurtHP[nX];
                }
                break;

            case 12:		// 攻撃職業類型
                if (vPerRoleAtkHp.ContainsKey(nX))
                {
                    return vPerRoleAtkHp[nX];
                }
                break;
            case 800:		// 動畫速度
                return f_ACT_SPEED;

            case 19:		// 角色體積百分比
                return f_MODEL_RATE;

            case 18:		// 位移速度提高魔法效果ID
                return f_SPEED;
            case 16:
                if (vPerCardHurtHP.ContainsKey(nX))
                {
                    return vPerCardHurtHP[nX];
                }
                break;
        }
        // Reached by any unknown code and by a table lookup that misses its key.
        return 0;
    }

    /// <summary>
    /// For each enum value, nX &amp; value &gt; 0 marks that slot: if the enum has values 1, 2 and
    /// 4 and nX = 5, slots 1 and 4 get fValue and slot 2 keeps its old value. An enum value that is
    /// not yet a key is added by the indexer.
    /// </summary>
    public void SetFloat(int nEffAttr, float fValue, int nX)
    {
        switch (nEffAttr)
        {
            case 17:		//魔法類型增傷
                foreach (int nCurValue in Enum.GetValues(typeof(MAGIC_AREA)))
                {
                    int nGetValue = nX & nCurValue;
                    if (nGetValue > 0)
                    {
                        vPerMagicHurtHP[nCurValue] = fValue;
                    }
                }
                break;

            // Card code 16 walks the MAGIC_AREA values, so its table uses the same bit layout as
            // the magic-area table.
            case 16:       //卡片等級
                foreach (int nCurValue in Enum.GetValues(typeof(MAGIC_AREA)))
                {
                    int nGetValue = nX & nCurValue;
                    if (nGetValue > 0)
                    {
                        vPerCardHurtHP[nCurValue] = fValue;
                    }
                }
                break;

            // Codes 13 and 14 write the same table, so for a shared bit the later write wins.
            case 13:
            case 14:      //擊殺職業類型
                foreach (int nCurValue in Enum.GetValues(typeof(ROLE_TYPE)))
                {
                    int nGetValue = nX & nCurValue;
                    if (nGetValue > 0)
                    {
                        vPerRoleHurtHP[nCurValue] = fValue;
                    }
                }
                break;

            case 12:		//攻撃職業類型
                foreach (int nCurValue in Enum.GetValues(typeof(ROLE_TYPE)))
                {
                    int nGetValue = nX & nCurValue;
                    if (nGetValue > 0)
                    {
                        vPerRoleAtkHp[nCurValue] = fValue;
                    }
                }
                break;
        }
    }
}
