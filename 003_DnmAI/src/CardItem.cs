/*
 * Holds one card the player owns: the server's CardInfo record plus the table row from BaseCard,
 * and the equipment, skills, enhancement and lock state built from them. Level comes from
 * experience and rarity, and the stat properties add equipment bonuses and enhancement rows on top
 * of the BaseCard formulas. Each Update method writes into CardInfo, recomputes whatever depends
 * on it, and then raises OnVariablesChanged, so the screens showing the card can refresh.
 * CreateCardItem sets things up in a fixed order: the constructor computes the enhancement rows,
 * then RestructureEquipments fills the slot dictionary, then CreateSkillItem builds the skills.
 * Until the later two steps run, equipment adds nothing and the skills are null. The support-skill
 * helpers at the end compute support bonuses and check unlock conditions against the card level
 * and the player's stage progress.
 */
using UnityEngine;
using System;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using System.Collections.Generic;

//CardItem类型作为 主角卡、上阵队列卡、队伍列表等卡片发生改变的数据中心
//该类实际上应该命名为playerCard
public class CardItem : BaseCard 
{
    /// <summary>
    /// Chooses which equipment stat EquipmentExtend adds up; each member matches one of the stat
    /// overrides below.
    /// </summary>
    public enum AttributeModify : byte
    {
        HEALTHPOINT,
        ATTACK,
        DEFENCE,
        HITRATE,
        CRITICALRATE,
        CRITICALDAMAGE,
        RESISTCRITICAL,
        DODGE
    }
    #region 卡片基本信息
    /// <summary>
    /// Maps each slot to the item ID in it. It is filled only by RestructureEquipments and
    /// UpdateEquipment, so it is empty right after the constructor.
    /// </summary>
    protected Dictionary<DivinaMProtocol.ItemType, int> equipments = new Dictionary<DivinaMProtocol.ItemType, int>();
    private CardInfo cardSyncInfo;

    //判断是否可以点击该卡来查看对方玩家信息
    private bool longPressToShowPlayerInfo = true;
    /// <summary>
    /// Raised only after a value really changes: rarity, exp, equipment, protection, state or
    /// enhancement exp.
    /// </summary>
    public event Action OnVariablesChanged;

    public CardItem(CardInfo cardInfo, CARD_DATA cardData)
        : base(cardData)
    {
        this.cardSyncInfo = cardInfo;
        CardType = eCardType.PLAYERCARD;

        // Needs cardSyncInfo set first, because the enhancement cap depends on Level, which reads
        // exp and rarity from it.
        this.UpdateEnhanceInfo();  
    }
    
    public CardInfo CardInfo
    {
        get { return this.cardSyncInfo; }
    }

    public virtual long UniqueID
    {
        get{ return this.cardSyncInfo.m_iUniqueID; }
    }

    /// <summary>
    /// Stored separately from UniqueID; nothing here sets it, so it stays 0 until a caller assigns
    /// it.
    /// </summary>
    public virtual long BattleGameUniqueID
    {
        set
        {
            this.BattleUid = value;
        }
        get
        {
           return  this.BattleUid;
        }
    }

    private long BattleUid;
    /// <summary>
    /// 卡片等级
    /// </summary>
    public override int Level
    {
        get
        { 
            // Level is never stored; it is looked up from current exp and rarity each time, so
            // UpdateExp and UpdateRare both change it.
            return ConstDataUtil.GetCardLevel(Exp, Rare, 1);
        }
    }

    /// <summary>
    /// 卡片星级
    /// </summary>
    public override int Rare
    {
        get
        {
            int iRare = cardSyncInfo.m_iRare;
            // A synced rarity of 0 is read as 1, so level, cost and texture lookups always get a
            // rarity of at least 1.
            return Math.Max(iRare, (byte)1);
        }
    }

    /// <summary>
    /// 卡片经验值
    /// </summary>
	public virtual int Exp
	{
		get
		{
            return cardSyncInfo.m_iEXP;
		}
	}

    /// <summary>
    /// 卡片在被吞噬时所提供的经验值
    /// </summary>
    public virtual int FusionExp
    {
        get
        {
            // Example: n_COMPOSE_EXP 100, Exp 1000 and f_COMPOSE_BONUS 0.5 give 100 + 500 = 600;
            // any fraction is dropped by the int cast.
            return (int)(cardBaseData.n_COMPOSE_EXP + Exp * cardBaseData.f_COMPOSE_BONUS); 
        }
    }

    /// <summary>
    /// 卡片在吞噬时的炼金费用
    /// </summary>
    public virtual int FusionCost
    {
        get { return ConstDataUtil.GetCardFusionCostForLevel(this.Level); }
    }

    public override int Price
    {
        get
        {
            // The table sell price scales with level: level 10 and n_SELL 50 sell for 500.
            return Level * base.Price;
        }
    }

    public override int LeadSkill1ID
    {
        get
        {
            // Reads the ID from the skill object made in CreateSkillItem, so it is 0 until that
            // has run or when no leader skill is set.
            return (LeaderSkill1 != null) ? LeaderSkill1.SkillID : 0;
        }
    }

    public override int LeadSkill2ID
    {
        get
        {
            return (LeaderSkill2 != null) ? LeaderSkill2.SkillID : 0;
        }
    }
    #endregion

    #region 卡片属性
    public override int HealthPoint
    {
        get 
        {
            // Total health is the BaseCard level formula, plus the health of all equipped items,
            // plus the flat bonus from the capped enhancement row.
            return base.HealthPoint + EquipmentExtend(AttributeModify.HEALTHPOINT) + currentEnhanceHPInfo.n_STRENGTHE_HP;
        }
    }

    public override int Attack
    {
        get
        {
            // Same layering as HealthPoint: formula, then equipment, then the enhancement attack
            // row.
            return base.Attack + EquipmentExtend(AttributeModify.ATTACK) + currentEnhanceAtkInfo.n_STRENGTHE_ATK;
        }
    }

    public override int Defence
    {
        get
        {
            return base.Defence + EquipmentExtend(AttributeModify.DEFENCE) + currentEnhanceDefInfo.n_STRENGTHE_DEF;
        }
    }

    public override int HitRate
    {
        get
        {
            // Hit rate and the stats below have no enhancement part; only the table value and
            // equipment are added.
            return base.HitRate + EquipmentExtend(AttributeModify.HITRATE);
        }
    }

    public override int CriticalRate
    {
        get
        {
            return base.CriticalRate + EquipmentExtend(AttributeModify.CRITICALRATE);
        }
    }

    public override int CriticalDamage
    {
        get
        {
            return base.CriticalDamage + EquipmentExtend(AttributeModify.CRITICALDAMAGE);
        }
    }

    public override int ResistCritical
    {
        get
        {
            return base.ResistCritical + EquipmentExtend(AttributeModify.RESISTCRITICAL);
        }
    }

    public override int Dodge
    {
        get
        {
            return base.Dodge + EquipmentExtend(AttributeModify.DODGE);
        }
    }

    /// <summary>
    /// Builds a fresh BaseItem from each slot's ID on every call and adds the chosen stat. Slots
    /// whose ID gives no item are skipped, and an empty dictionary gives 0.
    /// </summary>
    public virtual int EquipmentExtend(AttributeModify modifyType)
    {
        int iResult = 0;
        foreach (KeyValuePair<ItemType, int> kvp in equipments)
        {
            BaseItem equip = BaseItem.CreateBaseItem(kvp.Value);
            if (null == equip) continue;
            switch (modifyType)
            {
                case AttributeModify.HEALTHPOINT: iResult += equip.FinalHealthPoint; break;
                case AttributeModify.ATTACK: iResult += equip.FinalAttack; break;
                case AttributeModify.DEFENCE: iResult += equip.FinalDefence; break;
                case AttributeModify.HITRATE: iResult += equip.HitRate; break;
                case AttributeModify.CRITICALRATE: iResult += equip.CriticalRate; break;
                case AttributeModify.CRITICALDAMAGE: iResult += equip.CriticalDamage; break;
                case AttributeModify.RESISTCRITICAL: iResult += equip.ResistCritical; break;
                case AttributeModify.DODGE: iResult += equip.Dodge; break;
            }
        }
        return iResult;
    }


    public virtual List<int> GetEQEffectList(ItemType eType)
    {
        List<int> resultEffectList = new List<int>();

        foreach (KeyValuePair<ItemType, int> kvp in equipments)
        {
            BaseItem equip = BaseItem.CreateBaseItem(kvp.Value);

            if (null == equip) continue;
            // ItemType is tested as bit flags, so one call can match several slot types at once.
            if ((equip.Type & eType) <= 0) continue;
            if (equip.EquipEffect <= 0) continue;

            // Only effects whose ID maps to skill table 3 are kept; the others are left out of the
            // list.
            int iSkillTableID = ConstDataUtil.GetTableID(equip.EquipEffect);
            if (iSkillTableID != 3) continue;

            resultEffectList.Add(equip.EquipEffect);
        }

        return resultEffectList;
    }

    public override int WeaponID
    {
        get
        {
            // Uses the equipped weapon when its slot holds a nonzero ID; otherwise it falls back
            // to the card's default weapon column, which is a different column from the one
            // BaseCard reads.
            if ((equipments.ContainsKey(ItemType.WEAPON_SLOT)) && (equipments[ItemType.WEAPON_SLOT] != 0))
                return equipments[ItemType.WEAPON_SLOT];

            return Data.n_DF_WEAPON;
        }
    }
    #endregion

    #region 装备部位
    public virtual int Weapon
    {
        get
        {
            return this.cardSyncInfo.m_iSlotWeapon;
        }
    }

    public virtual int Head
    {
        get
        {
            return this.cardSyncInfo.m_iSlotHead;
        }
    }

    public virtual int Body
    {
        get
        {
            return this.cardSyncInfo.m_iSlotBody;
        }
    }

    public virtual int Hand
    {
        get
        {
            return this.cardSyncInfo.m_iSlotArm;
        }
    }

    public virtual int Feet
    {
        get
        {
            return this.cardSyncInfo.m_iSlotFeet;
        }
    }

    public virtual int Ring
    {
        get
        {
            return this.cardSyncInfo.m_iSlotRing;
        }
    }

    public virtual int MainSkill
    {
        get
        {
            return this.cardSyncInfo.m_iSlotAbility1;
        }
    }

    public virtual int SubSkill
    {
        get
        {
            return this.cardSyncInfo.m_iSlotAbility2;
        }
    }
    #endregion

    #region UpdateFunc
    /// <summary>
    /// No-op when the rarity is unchanged. A new rarity is truncated to a byte when stored, and the
    /// enhancement rows are recomputed because the level cap depends on rarity.
    /// </summary>
    public virtual void UpdateRare(int rare)
    {
        if (this.cardSyncInfo.m_iRare == rare)
        {
            return;
        }
        this.cardSyncInfo.m_iRare = (byte)rare;
        this.UpdateEnhanceInfo();
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }
    }

    public virtual void UpdateExp(int exp)
    {
        if (this.cardSyncInfo.m_iEXP == exp)
        {
            return;
        }
        this.cardSyncInfo.m_iEXP = exp;
        // The enhancement rows are recomputed before listeners are notified, so a handler that
        // reads Attack, Defence or HealthPoint sees the new enhancement cap.
        this.UpdateEnhanceInfo();
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }
    }

    public virtual void UpdateEquipment(int itemID, ItemType partType)
    {
        // The current ID is read from the synced record, not from the dictionary, so it still
        // works before RestructureEquipments has run.
        int oldItemID = this.cardSyncInfo.GetEquipmentByPart((int)partType);
        //如果部位未改变,不处理
        if (oldItemID == itemID)
        {
            return;
        }
        //赋值同步数据
        this.cardSyncInfo.SetEquipmentByPart(itemID, (int)partType);
        // Keeps the dictionary in step with the synced record so that EquipmentExtend and WeaponID
        // see the new item.
        if (this.equipments.ContainsKey(partType))
        {
            equipments[partType] = itemID;
        }
        else
        {
            equipments.Add(partType, itemID);
        }
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }

        BaseItem itemItem = BaseItem.CreateBaseItem(itemID);
        // Only the two skill slots carry a skill; other slot types change stats alone.
        if (partType == ItemType.MAIN_SKILL_SLOT)
        {
            UpdateMainSlotSkill(itemItem);
        }
        else if (partType == ItemType.SUB_SKILL_SLOT)
        {
            UpdateSubSlotSkill(itemItem);
        }
    }



    public virtual void RestructureEquipments()
    {
        // Cleared first so the Add calls below cannot hit a duplicate key; all eight slots are
        // rebuilt from the synced record, empty ones included.
        this.equipments.Clear();
        this.equipments.Add(DivinaMProtocol.ItemType.WEAPON_SLOT, this.cardSyncInfo.m_iSlotWeapon);
        this.equipments.Add(DivinaMProtocol.ItemType.HEAD_SLOT, this.cardSyncInfo.m_iSlotHead);
        this.equipments.Add(DivinaMProtocol.ItemType.HAND_SLOT, this.cardSyncInfo.m_iSlotArm);
        this.equipments.Add(DivinaMProtocol.ItemType.BODY_SLOT, this.cardSyncInfo.m_iSlotBody);
        this.equipments.Add(DivinaMProtocol.ItemType.FEET_SLOT, this.cardSyncInfo.m_iSlotFeet);
        this.equipments.Add(DivinaMProtocol.ItemType.RING_SLOT, this.cardSyncInfo.m_iSlotRing);
        this.equipments.Add(DivinaMProtocol.ItemType.MAIN_SKILL_SLOT, this.cardSyncInfo.m_iSlotAbility1);
        this.equipments.Add(DivinaMProtocol.ItemType.SUB_SKILL_SLOT, this.cardSyncInfo.m_iSlotAbility2);
    }

    //锁定卡片
    private bool isProtected = false;
    public bool CardProtected
    {
        get { return isProtected; }
    }

    /// <summary>
    /// Raises the event only when the lock flag actually flips.
    /// </summary>
    public void UpdateProtected(bool bProtected)
    {
        if (this.isProtected == bProtected)
        {
            return;
        }

        this.isProtected = bProtected;
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }
    }
    #endregion

    #region ExtendFunc
    /// <summary>
    /// 创建卡片的所有子元素
    /// </summary>
    public override void CreateSkillItem()
    {
        // The active skill comes from the table, but the two leader skills come from the synced
        // record, which can differ from the table row.
        UpdateActiveSkill(ActiveSkillID);
        UpdateLeaderSkill(this.cardSyncInfo.m_iLeaderAbility1);
        UpdateLeaderSkil2(this.cardSyncInfo.m_iLeaderAbility2);

        // A slot ID that gives no item sets the slot skill to null.
        BaseItem mainSlotItem = BaseItem.CreateBaseItem(this.cardSyncInfo.m_iSlotAbility1);
        UpdateMainSlotSkill(mainSlotItem);

        BaseItem subSlotItem = BaseItem.CreateBaseItem(this.cardSyncInfo.m_iSlotAbility2);
        UpdateSubSlotSkill(subSlotItem);
    }

    public void UpdateMainSlotSkill(BaseItem item)
    {
        if (item != null)
        {
            // The item's use-effect value is a skill group; the skill at level 1 of that group is
            // the one used.
            int skillID = ConstDataUtil.GetSkillIDBySkillGroupAndLv(item.Data.n_USE_EFFECT, 1);
            this.mainSlotSkill = SkillItem.Create(skillID);
        }
        else
        {
            this.mainSlotSkill = null;
        }
    }

    public void UpdateSubSlotSkill(BaseItem item)
    {
        if (item != null)
        {
            int skillID = ConstDataUtil.GetSkillIDBySkillGroupAndLv(item.Data.n_USE_EFFECT, 1);
            this.subSlotSkill = SkillItem.Create(skillID);
        }
        else
        {
            this.subSlotSkill = null;
        }
    }

    public override int NormalAttackSkillID
    {
        get
        {
            // An equipped weapon with its own normal attack takes priority; a weapon skill ID of 0
            // falls back to the card's table attack.
            BaseItem weaponItem = BaseItem.CreateBaseItem(this.Weapon);
            if (weaponItem != null && weaponItem.NormalAttackSkillID != 0)
            {
                return weaponItem.NormalAttackSkillID;
            }

            return base.NormalAttackSkillID;
        }
    }

    /// <summary>
    /// 卡片进行自动筛选后生成可直接调用的领袖技能
    /// </summary>
    /// <param name="bUse2nd">为true时返回第二个领袖技能,否则返回第一个</param>
    public virtual int LeaderSkillNow(bool bUse2nd)
    {
        if (bUse2nd)
        {
            return LeadSkill2ID;
        }
        else
        {
            return LeadSkill1ID;
        }
    }

	private SkillItem mainSlotSkill;
	private SkillItem subSlotSkill;


	public SkillItem MainSlotSkill 
	{
		get{ return mainSlotSkill; }
	}
	
	public SkillItem SubSlotSkill
	{
		get{ return subSlotSkill; }
	}
	
	private CardState state;
	
	public CardState State
	{
		get{ return state; }
	}
	
	/// <summary>
	/// Raises the event only when the new state differs from the current one.
	/// </summary>
	public void ChangeState(CardState state)
	{
		if( this.state == state )
		{
			return;
		}
        this.state = state;
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }
    }

    /// <summary>
    /// 是否为玩家星球的上阵卡
    /// </summary>
    /// <returns></returns>
    public virtual bool IsPlayerAgent()
    {
        // True when this card's unique ID matches the agent ID in the player data module.
        return this.UniqueID == ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AgentUID;
    }
    #endregion

    #region 竞技场用追加打造信息
    /// <summary>
    /// The cap row for the current level; the three rows below are the enhancement levels for each
    /// stat after that cap is applied.
    /// </summary>
    private STRENGTHEN_INFO limitedEnhanceInfo;
    private STRENGTHEN_INFO currentEnhanceHPInfo;
    private STRENGTHEN_INFO currentEnhanceAtkInfo;
    private STRENGTHEN_INFO currentEnhanceDefInfo;
    /// <summary>
    /// A notify type other than the three enhancement kinds stores nothing, but the rows are still
    /// recomputed and the event still fires.
    /// </summary>
    public void UpdateEnhanceExp(NotifyCardInfo.NotifyType type, int exp)
    {
        if( type == NotifyCardInfo.NotifyType.HPEnhanceExp )
        {
            cardSyncInfo.m_iHPEnhanceExp = exp;
        }
        else if( type == NotifyCardInfo.NotifyType.AtkEnhanceExp )
        {
            cardSyncInfo.m_iAtkEnhanceExp = exp;
        }
        else if (type == NotifyCardInfo.NotifyType.DefEnhanceExp)
        {
            cardSyncInfo.m_iDefEnhanceExp = exp;
        }
        this.UpdateEnhanceInfo();
        //触发事件
        if (null != this.OnVariablesChanged)
        {
            this.OnVariablesChanged();
        }
    }

    public STRENGTHEN_INFO EnhanceHPInfo
    {
        get { return currentEnhanceHPInfo; }
    }

    public STRENGTHEN_INFO EnhanceAtkInfo
    {
        get { return currentEnhanceAtkInfo; }
    }

    public STRENGTHEN_INFO EnhanceDefInfo
    {
        get { return currentEnhanceDefInfo; }
    }

    /// <summary>
    /// Looks up the row for each stat's enhancement exp and, if its experience maximum is above the
    /// cap row's, uses the cap row instead. Example: exp that reaches a row beyond what the current
    /// level allows is shown and counted at the cap row until Level rises. It reads Level, so it
    /// must run again after exp or rarity changes.
    /// </summary>
    public void UpdateEnhanceInfo()
    {
        limitedEnhanceInfo = ConstDataUtil.GetEnhanceLimitRowByCardLv(Level);
        currentEnhanceHPInfo = ConstDataUtil.GetEnhanceLevelByExp(GetEnhanceHPExp());
        currentEnhanceAtkInfo = ConstDataUtil.GetEnhanceLevelByExp(GetEnhanceAtkExp());
        currentEnhanceDefInfo = ConstDataUtil.GetEnhanceLevelByExp(GetEnhanceDefExp());

        if( currentEnhanceHPInfo.n_EXPERIENCE_MAX > limitedEnhanceInfo.n_EXPERIENCE_MAX )
        {
            currentEnhanceHPInfo = limitedEnhanceInfo;
        }

        if (currentEnhanceAtkInfo.n_EXPERIENCE_MAX > limitedEnhanceInfo.n_EXPERIENCE_MAX)
        {
            currentEnhanceAtkInfo = limitedEnhanceInfo;
        }

        if (currentEnhanceDefInfo.n_EXPERIENCE_MAX > limitedEnhanceInfo.n_EXPERIENCE_MAX)
        {
            currentEnhanceDefInfo = limitedEnhanceInfo;
        }
    }

    public int GetEnhanceHPExp()
    {
        return cardSyncInfo.m_iHPEnhanceExp;
    }

    public int GetEnhanceAtkExp()
    {
        return cardSyncInfo.m_iAtkEnhanceExp;
    }

    public int GetEnhanceDefExp()
    {
        return cardSyncInfo.m_iDefEnhanceExp;
    }
    #endregion

	/// <summary>
	/// 创建卡片对象
	/// </summary>
	/// <param name="cardInfo"></param>
	/// <returns></returns>
	public static CardItem CreateCardItem( CardInfo cardInfo, eCardType type = eCardType.PLAYERCARD )
	{
        // Same ID conversion as BaseCard.CreateBaseItem, but a missing row does not return null.
        int iCardID = ConstDataUtil.FullToHalf(cardInfo.m_iCardID);
        CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, iCardID);
		if( cardData == null )
		{
			Debug.LogWarning( "Create card fail, const data not found, id=" + iCardID );
			// An empty row with only the ID set lets the card still be created; its table-based
			// values are then the defaults of a new CARD_DATA.
			cardData = new CARD_DATA();
			cardData.n_ID = iCardID;
		}
		
		CardItem card = new CardItem( cardInfo, cardData );
		card.CardType = type;
		// Must come after the constructor and before any stat read that needs equipment;
		// CreateSkillItem then builds the slot skills from the same record.
		card.RestructureEquipments();
		card.CreateSkillItem();
        return card;
	}

    #region 卡片状态
    public bool LongPressToShowPlayerInfo
    {
        set { this.longPressToShowPlayerInfo = value; }
        get { return this.longPressToShowPlayerInfo; }
    }

    /// <summary>
    /// 获取此卡片支援技能的HP加成值
    /// </summary>
    public int GetCheerHP(bool sameMagicArea, bool sameType)
    {
        // Uses the BaseCard formula, so equipment and enhancement do not raise the support bonus.
        return (int)ComputeCheerBonus(base.HealthPoint, this.Data.n_INTENSITY, sameMagicArea, sameType);
    }

    /// <summary>
    /// 获取此卡片支援技能的攻击加成值
    /// </summary>
    public int GetCheerAtk(bool sameMagicArea, bool sameType)
    {
        return (int)ComputeCheerBonus(base.Attack, this.Data.n_INTENSITY, sameMagicArea, sameType);
    }

    /// <summary>
    /// 获取此卡片支援技能的防御加成值
    /// </summary>
    public int GetCheerDef(bool sameMagicArea, bool sameType)
    {
        return (int)ComputeCheerBonus(base.Defence, this.Data.n_INTENSITY, sameMagicArea, sameType);
    }

    /// <summary>
    /// 判断是否满足支援技条件
    /// </summary>
    public bool CheckCheerSkillCondition(int conditionNumber)
    {
        // Condition numbers 0 to 2 pick one of the support skill's three limit pairs; any other
        // number counts as not met.
        if( conditionNumber == 0 )
        {
            return CheckCheerSkillCondition( (CheerLockCondition)SupportSkillData.n_LIMIT_TYPE1, SupportSkillData.n_LIMIT_VALUE1 );
        }
        else if (conditionNumber == 1)
        {
            return CheckCheerSkillCondition((CheerLockCondition)SupportSkillData.n_LIMIT_TYPE2, SupportSkillData.n_LIMIT_VALUE2);
        }
        else if (conditionNumber == 2)
        {
            return CheckCheerSkillCondition((CheerLockCondition)SupportSkillData.n_LIMIT_TYPE3, SupportSkillData.n_LIMIT_VALUE3);
        }

        return false;
    }

    public string GetCheerSkillLockText(int conditionNumber)
    {
        switch( conditionNumber )
        {
            case 0:
                return GetCheerSkillLockText((CheerLockCondition)SupportSkillData.n_LIMIT_TYPE1, SupportSkillData.n_LIMIT_VALUE1);
            case 1:
                return GetCheerSkillLockText((CheerLockCondition)SupportSkillData.n_LIMIT_TYPE2, SupportSkillData.n_LIMIT_VALUE2);
            case 2:
                return GetCheerSkillLockText((CheerLockCondition)SupportSkillData.n_LIMIT_TYPE3, SupportSkillData.n_LIMIT_VALUE3);
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns an empty string for None or an unknown condition, so no lock text is shown for it.
    /// </summary>
    private string GetCheerSkillLockText( CheerLockCondition condition, int value )
    {
        switch( condition )
        {
            case CheerLockCondition.Level:
                return ConstDataUtil.GetUIText(1237, new object[] { value });
            case CheerLockCondition.NromalStage:
                return ConstDataUtil.GetUIText(1238, new object[] { ConstDataUtil.GetStageName(value) });
            case CheerLockCondition.EliteStage:
                return ConstDataUtil.GetUIText(1239, new object[] { ConstDataUtil.GetStageName(value) });
        }

        return string.Empty;
    }

    /// <summary>
    /// Level conditions check this card's level; stage conditions check the player's normal or
    /// elite progress. None or an unknown type counts as met.
    /// </summary>
    private bool CheckCheerSkillCondition( CheerLockCondition condition, int value )
    {
        if( condition == CheerLockCondition.Level )
        {
            return Level >= value;
        }
        else if( condition == CheerLockCondition.NromalStage )
        {
            return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress >= value;
        }
        else if (condition == CheerLockCondition.EliteStage)
        {
            return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ProgressElite >= value;
        }

        return true;
    }


    /// <summary>
    /// Intensity 1 to 6 picks a percentage variable, and any other intensity adds nothing. Matching
    /// magic area and matching type each add their own percentage. Example: base 1000 with a 25%
    /// intensity bonus and a 50% same-area bonus gives 1000 × 1.75 = 1750; callers then drop any
    /// fraction when casting to int.
    /// </summary>
    private float ComputeCheerBonus(int baseValue, int intensity, bool sameMagicArea, bool sameType)
    {
        float bonus1 = 0;
        switch (intensity)
        {
            case 1: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_E_ADDITION") / 100.0f; break;
            case 2: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_D_ADDITION") / 100.0f; break;
            case 3: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_C_ADDITION") / 100.0f; break;
            case 4: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_B_ADDITION") / 100.0f; break;
            case 5: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_A_ADDITION") / 100.0f; break;
            case 6: bonus1 = ConstDataUtil.GetIVariable("SUPPORTED_S_ADDITION") / 100.0f; break;
            default: bonus1 = 0; break;
        }
        float bonus2 = sameMagicArea ? ConstDataUtil.GetIVariable("SUPPORTED_ATTRIBUTE_ADDITION") / 100.0f : 0;
        float bonus3 = sameType ? ConstDataUtil.GetIVariable("SUPPORTED_PROFESSION_ADDITION") / 100.0f : 0;

        return baseValue * (1 + bonus1 + bonus2 + bonus3);
    }

    #endregion
}
