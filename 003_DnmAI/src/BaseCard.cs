/*
 * Wraps one row of the card table and turns it into the values the card list shows: cost, level
 * cap, sell price and the computed attack, defence and health. Level and rarity are kept on the
 * object itself and both start at 1; the rarity methods keep it between 1 and MaxRare. Attack,
 * Defence and HealthPoint all go through AttributeCalculate, so they change whenever Level or Rare
 * changes. The skill objects stay null until CreateSkillItem or one of the Update skill methods
 * runs. CreateBaseItem converts the ID and looks up the row, so callers get null instead of a card
 * with no data.
 */
using UnityEngine;
using System;
using DivinaMProtocol;

/// <summary>
/// 卡片列表上显示的最基本数值集合,如需要通过道具让卡片在战斗时产生变化,请继承自PlayerCard
/// </summary>
public class BaseCard 
{
    /// <summary>
    /// Table row given at construction; every table-backed property reads it, and the constructor
    /// uses it at once to look up the support skill.
    /// </summary>
    protected CARD_DATA cardBaseData;
    protected SUPPORT_SKILL _supportSkillData;

	/// <summary>
	/// These stay null until CreateSkillItem, or the matching Update method, fills them.
	/// </summary>
	protected SkillItem 	activeSkill;
    private SkillItem 		leaderSkill1;
	private SkillItem 		leaderSkill2;
	
	/// <summary>
	/// Both values start at 1, so a fresh card counts as level 1 with rarity 1 until changed.
	/// </summary>
	private 	int	level = 1;
	private  int rare = 1;
	
	public enum eCardType	//卡片类型
	{
	    BASE = 0,	//仅作基本介绍的卡片
        PLAYERCARD,	//玩家拥有的卡片
        AGENTCARD,  //上阵卡片
        PVPCARD,    //皇都PVP卡片
    }

    public eCardType CardType { get; set; }
    
	public BaseCard(CARD_DATA cardData)
	{
	    cardBaseData = cardData;
        CardType = eCardType.BASE;        
        _supportSkillData = ConstDataUtil.GetRowData<SUPPORT_SKILL>(cardBaseData.n_SUPPORT_SKILL);
    }    
	
	/// <summary>
	/// 基表数据(卡片属性数据)
	/// </summary>
	public CARD_DATA Data
	{
		get
		{
			return cardBaseData;
		}
	}

    public SUPPORT_SKILL SupportSkillData
    {
        get
        {
            return _supportSkillData;
        }
    }
	
	/// <summary>
	/// 卡片编号
	/// </summary>
	public int CardID
	{
		get
		{
            return cardBaseData.n_ID;
		}
	}
	
	/// <summary>
	/// 卡片等级-不持久化,仅在游戏中显示及开启功能条件使用
	/// </summary>
	public virtual int Level
	{
		get
		{
			return level;
		}
        set
        {
            level = value;
        }
	}
	
	/// <summary>
	/// 星级
	/// </summary>
	public virtual int Rare 
	{
        get
        {
            return rare;
        }
	}

    /// <summary>
    /// 升阶
    /// </summary>
    /// <returns>是否可以升阶</returns>
    public bool UpgradeRare()
    {
        // Example: with MaxRare 5 and Rare 4 this raises rarity to 5 and returns true; a second
        // call returns false and changes nothing.
        if (Rare < MaxRare)
        {
            ++rare;
            return true;
        }

        return false;
    }

    public bool DowngradeRare()
    {
        // Rarity never drops below 1 through this method.
        if (Rare > 1)
        {
            --rare;
            return true;
        }

        return false;
    }

    public void UpgradeRareTo(int toRare)
    {
        // A target above MaxRare is ignored and rarity keeps its old value.
        if (toRare <= MaxRare)
        {
            rare = toRare;
        }
    }

    /// <summary>
    /// 带队成本
    /// </summary>
    public int Cost
    {
        get
        {
            // The table cost plus an extra amount that depends only on rarity, so upgrading rarity
            // can raise the cost even at the same level.
            return cardBaseData.n_COST + ConstDataUtil.GetExtraRareCost(Rare);
        }
    }

    /// <summary>
    /// 最大等级
    /// </summary>
    public int MaxLevel
    {
        get
        {
            // The cap is looked up from rarity, so changing Rare also changes MaxLevel and
            // therefore CanUpgrade.
            return ConstDataUtil.GetLvCapByRare(Rare);
        }
    }

    /// <summary>
    /// 出售时卡片的金币价格
    /// </summary>
    public virtual int Price
    {
        get
        {
            return cardBaseData.n_SELL;
        }
    }

    /// <summary>
    /// 最大进阶等级
    /// </summary>
    public int MaxRare
    {
        get
        {
            return cardBaseData.n_COMPOSE_LIMIT;
        }
    }

	/// <summary>
	/// 卡片的英雄类型
	/// </summary>
	public DivinaMProtocol.RoleType Role
	{
		get
		{
			return (DivinaMProtocol.RoleType)cardBaseData.n_ROLE_TYPE;
		}
	}

	/// <summary>
	/// 卡片魔域类型
	/// </summary>
	public int MagicField
	{
		get
		{
			return cardBaseData.n_MAGICAREA;
		}
	}
	
	/// <summary>
	/// 卡片属性类型
	/// </summary>
	public DivinaMProtocol.ElementType Element
	{
		get
		{
			return (DivinaMProtocol.ElementType)cardBaseData.n_MAGICAREA;
		}
	}

	public string GetCardName()
	{
		return ConstDataUtil.GetCardName(CardID);
	}
    
    /// <summary>
    /// 主动技能ID(战斗用SkillItem)
    /// </summary>
    public int ActiveSkillID
    {
        get
        {
            return cardBaseData.n_SPECIAL_ATK;
        }
    }

    public enum CheerLockCondition
    {
        None,
        Level,
        NromalStage,
        EliteStage
    }

	/// <summary>
	/// 领袖技能1编号
	/// </summary>
    /// <remarks>
    /// 改到了子类,由CardItem覆写来获取
    /// </remarks>
	public virtual int LeadSkill1ID
	{
		get
		{
            return cardBaseData.n_LEADER_SKILL_1;
		}
	}
	
	/// <summary>
	/// 领袖技能2编号
	/// </summary>
    /// <remarks>
    /// 改到了子类,由CardItem覆写来获取
    /// </remarks>
	public virtual int LeadSkill2ID
	{
		get
		{
            return cardBaseData.n_LEADER_SKILL_2;
		}
	}

    /// <summary>
    /// Example: iBase 100, iValue 2000, fValue 1.0, lv 11 gives 100 + 2.0 × 10 = 120, times 1.0 to
    /// the 11th power = 120, times the STAR_BONUS variable for this rarity (say 1.5) = 180. iValue
    /// is read in thousandths; fValue compounds once per level.
    /// </summary>
    public int AttributeCalculate(int iBase, int iValue, float fValue, int lv, int rare)
    {
        float temp1 = iValue / 1000.0f;
        float temp2 = iBase + temp1 * (lv - 1);
        double temp3 =  Math.Pow(fValue, lv);
        // The variable name is built from the rarity number, so each rarity needs its own
        // STAR_BONUS entry in the constants.
        float temp4 = ConstDataUtil.GetFVariable(string.Format("STAR_BONUS_{0}", rare));
        float temp = temp2*((float)temp3)*temp4;
        // The cast drops the fraction, so 180.9 becomes 180.
        return (int)(temp);
    }

	/// <summary>
	/// 攻击力
	/// </summary>
	public virtual int Attack
	{
		get
		{
            return this.AttributeCalculate(cardBaseData.n_BASIC_ATK, cardBaseData.n_CONSTANT_ATK, cardBaseData.f_GROW_ATK, Level, Rare);
		}
	}
	
	/// <summary>
	/// 防御力
	/// </summary>
	public virtual int Defence
	{
		get
		{
            return this.AttributeCalculate(cardBaseData.n_BASIC_DEF, cardBaseData.n_CONSTANT_DEF, cardBaseData.f_GROW_DEF, Level, Rare);
		}
	}
	
	/// <summary>
	/// 体力
	/// </summary>
	public virtual int HealthPoint
	{
		get
		{
            return this.AttributeCalculate(cardBaseData.n_BASIC_HP, cardBaseData.n_CONSTANT_HP, cardBaseData.f_GROW_HP, Level, Rare);
		}
	}
	
	/// <summary>
	/// 精准
	/// </summary>
	public virtual int HitRate
	{
		get
		{
            return cardBaseData.n_HITRATE;
		}
	}
	
	/// <summary>
	/// 暴击率
	/// </summary>
	public virtual int CriticalRate
	{
		get
		{
            return cardBaseData.n_CRI;
		}
	}
	
	/// <summary>
	/// 暴击伤害系数
	/// </summary>
	public virtual int CriticalDamage
	{
		get
		{
            return cardBaseData.n_CRI_PROPORTION;
		}
	}
	
	/// <summary>
	/// 抗暴击
	/// </summary>
	public virtual int ResistCritical
	{
		get
		{
            return cardBaseData.n_ANTICRTHIT;
		}
	}
	
	/// <summary>
	/// 闪避
	/// </summary>
	public virtual int Dodge
	{
		get
		{
            return cardBaseData.n_DODGE;
		}
	}
	
	/// <summary>
	/// 英雄默认武器
	/// </summary>
	public virtual int WeaponID
	{
		get
		{
			return cardBaseData.n_GALLERY_WEAPON;
		}
	}

    /// <summary>
    /// 是否可以进化
    /// </summary>
    public bool CanEvolution
    {
        get
        {
            // A card whose identity value is 5, or one already at its rarity limit, cannot evolve.
            if ((Data.n_IDENTITY == 5) || (Rare >= MaxRare))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// 是否可以进阶
    /// </summary>
    public bool CanUpgrade
    {
        get
        {
            return Level < MaxLevel;
        }
    }

    /// <summary>
    /// 卡片图片ID
    /// </summary>
    public int TextureID
    {
        get
        { 
            // Both texture IDs are keyed by card ID and current rarity; only the final flag
            // differs between this and IconTextureID.
            return ConstDataUtil.GetCardTextureID(Data.n_ID, Rare, true); 
        }
    }
    public int IconTextureID
    {
        get
        {
            return ConstDataUtil.GetCardTextureID(Data.n_ID, Rare, false);
        }
    }

    /// <summary>
    /// Takes the leader skill IDs from the table row; CardItem overrides this to read them from the
    /// synced card state instead.
    /// </summary>
    public virtual void CreateSkillItem()
    {
        UpdateActiveSkill(ActiveSkillID);
        UpdateLeaderSkill(LeadSkill1ID);
        UpdateLeaderSkil2(LeadSkill2ID);
    }

    public void UpdateActiveSkill(int iSkillID)
    {
        // Any ID of zero or below clears the skill to null instead of creating one.
        if(iSkillID > 0)
        {
            activeSkill = SkillItem.Create(iSkillID);
        }
        else
        {
            activeSkill = null;
        }
    }


    public void UpdateLeaderSkill(int iSkillID)
    {
        if (iSkillID > 0)
        {
            leaderSkill1 = SkillItem.Create(iSkillID);
        }
        else
        {
            leaderSkill1 = null;
        }
    }

    public void UpdateLeaderSkil2(int iSkillID)
    {
        if (iSkillID > 0)
        {
            leaderSkill2 = SkillItem.Create(iSkillID);
        }
        else
        {
            leaderSkill2 = null;
        }
    }

    public virtual int NormalAttackSkillID
    {
        get
        {
            // The table holds a short form of the ID; HalfToFull with 3 turns it into the full
            // skill ID.
            int halfID = cardBaseData.n_NORMAL_ATK; 
            return ConstDataUtil.HalfToFull(halfID, 3);
        }
    }

    public SkillItem ActiveSkill
    {
        get { return activeSkill; }
    }

    public SkillItem LeaderSkill1
    {
        get { return leaderSkill1; }
    }

    public SkillItem LeaderSkill2
    {
        get { return leaderSkill2; }
    }

    /// <summary>
    /// 创建一个基表卡片
    /// </summary>
    /// <returns></returns>
    public static BaseCard CreateBaseItem(int cardID)
    {
        // Callers pass the full card ID; the table is keyed by its short form, so it is converted
        // before the lookup.
        cardID = ConstDataUtil.FullToHalf(cardID);
        CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, cardID);

        // Returns null when the table has no row, so callers must check before use.
        if (cardData == null)
        {
            return null;
        }

        return new BaseCard(cardData);
    }

}
