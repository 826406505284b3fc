/*
 * Shows the details of one card and lets the player change its equipment. OnShow takes one of
 * three inputs: a CardItem becomes refCard and is displayed; a BackpackItem array equips its first
 * element onto the current refCard through CardModule; any other value redisplays the current
 * refCard. UpdateInfo fills the labels, leader skills, eight equipment slots, attribute values and
 * cheer section, then resets the scroll view and delays the table reposition. preservedWeaponID
 * records the weapon the loaded actor was built with. When an equip or auto-mount response reports
 * a different weapon, the actor is unloaded, and the auto-mount path also reloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;
using UnityEngine;

public class CardDetailPanelController : CardDetail<CardItem>
{
	private const int TEXT_LOCK	  = 91;
	private const int TEXT_UNLOCK = 90;

    /// <summary>
    /// Matches the eight SetupEquipment calls in UpdateInfo, which use slot indexes 0 to 7, so the
    /// equipment array needs at least eight renderers.
    /// </summary>
    private const int MAX_EQUIPMENTSLOT = 8;
    
	public UISprite		spriteLock;
	public UISprite     spriteUnLock;
	public BoxCollider	ButtonLock;	
	
	// Leader Skill
    public LeaderSkillRenderer	leaderSkill1;
	public LeaderSkillRenderer	leaderSkill2;
    public UIScrollView scrollView;
    public UITable tableView;
	
	/// <summary>
	/// Compared with refCard.WeaponID after equip and auto-mount responses to decide whether
	/// actorLoader must be unloaded. It is only set for non-agent cards.
	/// </summary>
	private int preservedWeaponID = 0;

    public MountEquipmentRenderer[] equipment;

    public UIButton btnAutoMountEquipment;
    public UIButton attributeSwitchButton;
    public UISprite attributeBackgroundSprite;
    public GameObject hpObject;
    public GameObject atkObject;
    public GameObject defObject;
    public GameObject hitObject;
    public GameObject lukObject;
    public GameObject criObject;
    public GameObject blkObject;
    public GameObject agiObject;
    public UILabel classLabel;
    public UILabel magicAreaLabel;

    /// <summary>
    /// Toggled by OnAttributeSwitchHandler; true selects the expanded layout with the five extra
    /// attribute rows visible.
    /// </summary>
    private Boolean bShowAttrbuteDetail = false;

    public GameObject GroupInfo;
    public GameObject GroupInfoCheer;
    public GameObject GroupLockCheerAttribute;
    public GameObject GroupLockCheerSkill;
    public DNMButton ButtonSwitch;
    public UILabel LabelCheerHP;
    public UILabel LabelCheerAtk;
    public UILabel LabelCheerDef;
    public UILabel LabelCheerSkillTip;
    public UILabel LabelLockCheerAttribute;
    public List<UILabel> LabelLockCheerSkill;

    /// <summary>
    /// Uses UI text 571, the same id OnShow and OnSwitchInfoHandler write to the title bar.
    /// </summary>
    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(571);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Click handlers are added with +=, but the press and drag handlers are assigned with =,
        // which replaces any handler already set on that listener.
        UIEventListener.Get(spriteActorAction.gameObject).onClick     += ChangeActionHandler;
		UIEventListener.Get(spriteActorAction.gameObject).onPress	  = PressHandler;
		UIEventListener.Get(spriteActorAction.gameObject).onDrag	  = DragHandler;
		UIEventListener.Get(btnChemistry.gameObject).onClick		  += ChemistryHandler;
		UIEventListener.Get(btnHelp.gameObject).onClick				  += HelpHandler;
        UIEventListener.Get(btnAutoMountEquipment.gameObject).onClick += AutoMountEquipmentHandler;
        UIEventListener.Get(attributeSwitchButton.gameObject).onClick += OnAttributeSwitchHandler;

        // The lock controls and the info/cheer switch button start hidden, and nothing in this
        // class shows them again.
        NGUITools.SetActive(ButtonLock.gameObject, false);
        NGUITools.SetActive(spriteLock.gameObject, false);
        NGUITools.SetActive(spriteUnLock.gameObject, false);

        NGUITools.SetActive(ButtonSwitch.gameObject, false);
    }

    void SetupEquipment(int index, ItemType type, int itemID)
    {
        // Out-of-range indexes are ignored silently, so a ninth slot would need both the constant
        // and the equipment array enlarged.
        if (index >= MAX_EQUIPMENTSLOT || index < 0)
            return;

        BaseItem item = BaseItem.CreateBaseItem(itemID);
        // When CreateBaseItem returns null, the renderer gets ItemID 0 rather than the requested
        // id, so the slot is set to 0 instead of holding an unresolved id.
        equipment[index].ItemID = item == null ? 0 : item.ItemID;
        equipment[index].Type = type;
        equipment[index].Invalidate();
    }

    /// <summary>
    /// 响应代理卡改变事件
    /// </summary>
    public void OnAgentChanged()
    {
        UpdateInfo();
    }

    void ChangeActionHandler(GameObject go)
    {
        // The current animation is applied before the index advances, and the index wraps at 4, so
        // clicks cycle through actions[0] to actions[3].
        Debug.Log(actions[currentAction]);
        actorLoader.CurrentAnimate = actions[currentAction];
        ++currentAction;
        if (currentAction >= 4)
            currentAction = 0;

        if (refCard != null)
        {
            DNMTools.StopVoice();
            // Range(0, 2) with integers excludes the upper bound, so it returns 0 or 1 and picks
            // each of the two voice lines with equal odds.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                DNMTools.PlayVoice(refCard.Data.s_VOICE_1);
            }
            else
            {
                DNMTools.PlayVoice(refCard.Data.s_VOICE_2);
            }
        }
    }

    public override void UpdateInfo()
    {
        base.UpdateInfo();
        classLabel.text = ConstDataUtil.GetVariableText(1, (int)refCard.Role);
        magicAreaLabel.text = ConstDataUtil.GetVariableText(2, refCard.MagicField);

        leaderSkill1.SkillID = refCard.LeadSkill1ID;
        leaderSkill2.SkillID = refCard.LeadSkill2ID;

        SetupEquipment(0, ItemType.HEAD_SLOT, refCard.Head);
        SetupEquipment(1, ItemType.HAND_SLOT, refCard.Hand);
        SetupEquipment(2, ItemType.BODY_SLOT, refCard.Body);
        SetupEquipment(3, ItemType.FEET_SLOT, refCard.Feet);
        SetupEquipment(4, ItemType.WEAPON_SLOT, refCard.Weapon);
        SetupEquipment(5, ItemType.RING_SLOT, refCard.Ring);
        SetupEquipment(6, ItemType.MAIN_SKILL_SLOT, refCard.MainSkill);
        SetupEquipment(7, ItemType.SUB_SKILL_SLOT, refCard.SubSkill);

        leaderSkill1.Invalidate();
        leaderSkill2.Invalidate();

        {
            // Each extend value is the part of the attribute contributed by equipment. It is used
            // only to choose the label colour below; the label text shows the full attribute.
            int attack_extend = refCard.EquipmentExtend(CardItem.AttributeModify.ATTACK);
            int defence_extend = refCard.EquipmentExtend(CardItem.AttributeModify.DEFENCE);
            int healthpoint_extend = refCard.EquipmentExtend(CardItem.AttributeModify.HEALTHPOINT);
            int hit_extend = refCard.EquipmentExtend(CardItem.AttributeModify.HITRATE);
            int critical_extend = refCard.EquipmentExtend(CardItem.AttributeModify.CRITICALRATE);
            int dmg_extend = refCard.EquipmentExtend(CardItem.AttributeModify.CRITICALDAMAGE);
            int resistC_extend = refCard.EquipmentExtend(CardItem.AttributeModify.RESISTCRITICAL);
            int dodge_extend = refCard.EquipmentExtend(CardItem.AttributeModify.DODGE);

            UpdateAttributeLabel(labelAttack, 0, refCard.Attack, false);
            UpdateAttributeLabel(labelDefence, 0, refCard.Defence, false);
            UpdateAttributeLabel(labelHealthPoint, 0, refCard.HealthPoint, false);
            UpdateAttributeLabel(labelHitRate, 0, refCard.HitRate, false);
            UpdateAttributeLabel(labelCriRate, 0, refCard.CriticalRate, false);
            UpdateAttributeLabel(labelCriDamage, 0, refCard.CriticalDamage, false);
            UpdateAttributeLabel(labelResistCri, 0, refCard.ResistCritical, false);
            UpdateAttributeLabel(labelDodge, 0, refCard.Dodge, false);

            // An attribute raised by equipment turns green and otherwise stays white, e.g.
            // attack_extend 15 gives green, while 0 or a negative value gives white.
            UpdateAttributeLabelColor(labelAttack, attack_extend);
            UpdateAttributeLabelColor(labelDefence, defence_extend);
            UpdateAttributeLabelColor(labelHealthPoint, healthpoint_extend);
            UpdateAttributeLabelColor(labelHitRate, hit_extend);
            UpdateAttributeLabelColor(labelCriRate, critical_extend);
            UpdateAttributeLabelColor(labelCriDamage, dmg_extend);
            UpdateAttributeLabelColor(labelResistCri, resistC_extend);
            UpdateAttributeLabelColor(labelDodge, dodge_extend);
        }

        UpdateCheerUI();

        // The scroll view is reset after all labels and visibility changes, so the content starts
        // at the top of the refreshed layout.
        scrollView.ResetPosition();
        scrollView.RestrictWithinBounds(true);
        StartCoroutine(rePositionTable());
    }

    IEnumerator rePositionTable()
    {
        // Waiting for two end-of-frame points moves the reposition out of the frame in which
        // UpdateInfo changed the rows and labels.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        tableView.Reposition();
    }

    protected override void OnShow(object info)
    {
        NGUITools.SetActive(GroupInfo.gameObject, true);
        NGUITools.SetActive(GroupInfoCheer.gameObject, false);
        TitleBarController title = Singleton<UIManager>.Instance.FindUI(UIName.Title) as TitleBarController;
        if (title != null)
        {
            title.SetTitle(ConstDataUtil.GetUIText(571));
        }

		// Agent cards hide the auto-mount button and set bIsTeammate. Other cards show the button
		// and record their weapon after UpdateInfo.
		if ( info is CardItem )
		{
			refCard = info as CardItem;
			if (refCard == null)
			{
				// Each early return in OnShow also skips base.OnShow at the end of the method.
				return;
			}

            
            if (refCard.CardType == BaseCard.eCardType.AGENTCARD)
			{
                btnAutoMountEquipment.gameObject.SetActive(false);
                bIsTeammate = true;
                UpdateInfo();
			}
			else
			{
                btnAutoMountEquipment.gameObject.SetActive(true);
                bIsTeammate = false;
                UpdateInfo();
                preservedWeaponID = refCard.WeaponID;
			}		
		}
		else if  ( info is BackpackItem[])
		{
            // Equipping needs a card from an earlier show, so this branch does nothing until a
            // CardItem has been shown.
            if (refCard == null)
            {
                return;
            }

            BackpackItem[] items = info as BackpackItem[];
            if (items == null)
            {
                return;
            }
            btnAutoMountEquipment.gameObject.SetActive(true);
            bIsTeammate = false;
            // Only the first element of the array is equipped. The panel refreshes when CardModule
            // calls CardModuleSyncDataUpdate.
            ModuleBase<CardModule>.Instance.CommandEquip(refCard, items[0], CardModuleSyncDataUpdate);
        }
        else
        {
            if (refCard == null)
            {
                return;
            }

            bool bIsAgent = refCard.CardType == BaseCard.eCardType.AGENTCARD;
            btnAutoMountEquipment.gameObject.SetActive(!bIsAgent);
            bIsTeammate = bIsAgent;
            UpdateInfo();
            if (!bIsAgent)
                preservedWeaponID = refCard.WeaponID;
        }

        base.OnShow(info); 
    }

    void CardModuleSyncDataUpdate(Response_Result iResult)
    {
        // Any result other than success_Equip is shown as a message using its numeric code.
        // UpdateInfo still runs in both cases, so the panel reflects the card's current state.
        if (iResult != Response_Result.success_Equip)
        {
            DNMTools.ShowMessage((int)iResult);
        }
		else
		{
			// A changed weapon unloads the actor and records the new id, so a later comparison
			// starts from the new weapon. This path does not reload the actor.
			if( preservedWeaponID != refCard.WeaponID )
			{
				actorLoader.Unload();
				preservedWeaponID = refCard.WeaponID;
			}
		}
	   
        UpdateInfo();
    }

	// 供外部调用CardDetailPanelController对象的CardModuleSyncDataUpdate方法的静态方法
    public static void NotifyEqDataUpdate(Response_Result iResult)
	{
	    // FindObjectOfType returns one active instance of this panel. If none is found, the
	    // notification is dropped.
	    CardDetailPanelController cardDetailPanelController = FindObjectOfType<CardDetailPanelController>();
		if ( cardDetailPanelController != null )
		{
			cardDetailPanelController.CardModuleSyncDataUpdate(iResult);
		}
	}

    protected override void OnHideLater()
    {
		// The actor is unloaded and the help info hidden in the later hide step, while the voice
		// is stopped at once in OnHide.
		actorLoader.Unload();
        HideHelpInfo();
    }

	protected override void OnHide()
	{
        DNMTools.StopVoice();
	}
    #region Event Handleer
    private void AutoMountEquipmentHandler(GameObject go)
    {
        // The result arrives in AutoMountCallBack, which compares the weapon against
        // preservedWeaponID.
        ModuleBase<CardModule>.Instance.AutoMountEquipment(refCard, AutoMountCallBack);
    }

    void AutoMountCallBack(Response_Result response)
    {
        if (response != Response_Result.success_AutoEquipItems)
        {
            DNMTools.ShowMessage((int)response);
        }
		else
		{
			// On a weapon change, the order is unload, record the new id, refresh, then reload the
			// actor with the new card data. Without a weapon change, only the labels are
			// refreshed.
			if( preservedWeaponID != refCard.WeaponID )
			{
				actorLoader.Unload();
				preservedWeaponID = refCard.WeaponID;
				UpdateInfo();
				
				actorLoader.Load(refCard, true, LoadActorEndHandler);
			}
			else
			{
				UpdateInfo();
			}
		}
    }

	void EquipmentItemClickHandler(object data)
	{
		// Only player cards open the item chooser; agent cards and other types ignore the click.
		if (refCard.CardType != BaseCard.eCardType.PLAYERCARD)
			return;

        if (data.GetType() != typeof(ItemType))
            return;

        // The payload must be a boxed ItemType. The slot type decides the item filter, the current
        // item passed as ClickItemID, and the sort order.
        ItemType type = (ItemType)(int)data;
        ItemPanelShower shower = new ItemPanelShower();
        shower.listItem = ModuleBase<ItemModule>.Instance.ItemList;
        shower.listFilter = ModuleBase<ItemModule>.Instance.ListFilterItem((int)type);
        shower.panelMode = ItemPanelMode.EQUIPMENT_CHOICE;
        // The chooser receives the card's level and role as conditions, and starts with
        // ClickItemID 0, which the slot branches replace.
        shower.LevelCondition = refCard.Level;
        shower.RoleCondition = (int)refCard.Role;
        shower.ClickItemID = 0;
        shower.ClickItemType = type;
        if (type == ItemType.HEAD_SLOT)
        {
            // Head and ring sort by HP, hand, body and feet by defence, and weapon by attack. The
            // two skill slots leave sortType at its default.
            shower.sortType = ItemModule.ItemSortType.HP_HIGHTOLOW;
            shower.ClickItemID = refCard.Head;
        }
        else if (type == ItemType.HAND_SLOT)
        {
            shower.sortType = ItemModule.ItemSortType.DEFENCE_HIGHTOLOW;
            shower.ClickItemID = refCard.Hand;
        }
        else if (type == ItemType.BODY_SLOT)
        {
            shower.sortType = ItemModule.ItemSortType.DEFENCE_HIGHTOLOW;
            shower.ClickItemID = refCard.Body;
        }
        else if (type == ItemType.FEET_SLOT)
        {
            shower.sortType = ItemModule.ItemSortType.DEFENCE_HIGHTOLOW;
            shower.ClickItemID = refCard.Feet;
        }
        else if (type == ItemType.WEAPON_SLOT)
        {
            shower.sortType = ItemModule.ItemSortType.ATTACK_HIGHTOLOW;
            shower.ClickItemID = refCard.Weapon;
        }
        else if (type == ItemType.RING_SLOT)
        {
            shower.sortType = ItemModule.ItemSortType.HP_HIGHTOLOW;
            shower.ClickItemID = refCard.Ring;
        }
        else if (type == ItemType.MAIN_SKILL_SLOT)
        {
            shower.ClickItemID = refCard.MainSkill;
        }
        else if (type == ItemType.SUB_SKILL_SLOT)
        {
            shower.ClickItemID = refCard.SubSkill;
        }
        
        // The shower carries the whole selection context to the ItemList page.
        Singleton<UIManager>.Instance.OpenNextPage(UIName.ItemList, shower);
    }
    #endregion

    #region 属性相关
    /// <summary>
    /// 设置属性加成颜色
    /// </summary>
    private void UpdateAttributeLabelColor(UILabel label,int extendValue)
    {
        if (label == null)
            return;
        // A value of zero or below counts as no bonus and resets the colour to white.
        if (extendValue <= 0)
            label.color = Color.white;
        else
            label.color = Color.green;
    }

    void OnAttributeSwitchHandler(GameObject obj)
    {
        bShowAttrbuteDetail = !bShowAttrbuteDetail;
        // Only hit, luk, cri, blk and agi rows are toggled; the hp, atk and def rows are not
        // touched here.
        hitObject.SetActive(bShowAttrbuteDetail);
        lukObject.SetActive(bShowAttrbuteDetail);
        criObject.SetActive(bShowAttrbuteDetail);
        blkObject.SetActive(bShowAttrbuteDetail);
        agiObject.SetActive(bShowAttrbuteDetail);
        Int32 iheight = 0;
        Vector3 localpos = attributeSwitchButton.transform.localPosition;
        if (bShowAttrbuteDetail)
        {
            // Expanded and collapsed layouts differ by 110 in both background height (400 vs 290)
            // and button y (-240 vs -130), so the button follows the bottom edge.
            iheight = 400;
            localpos.y = -240;
            // A 180-degree rotation in either direction flips the button on every toggle, keeping
            // it in step with bShowAttrbuteDetail.
            attributeSwitchButton.transform.Rotate(new Vector3(0, 0, -180));
        }
        else
        {
            iheight = 290;
            localpos.y = -130;
            attributeSwitchButton.transform.Rotate(new Vector3(0, 0, 180));
        }
        attributeBackgroundSprite.height = iheight;
        attributeSwitchButton.transform.localPosition = localpos;
        TweenPosition position = attributeSwitchButton.GetComponent<TweenPosition>();
        if (position != null)
        {
            // The tween bobs the button 5 units around its new position. For example, when
            // expanded it runs from y -245 to -235, and it must be reset because the base y
            // changed.
            position.from = new Vector3(localpos.x, localpos.y - 5, localpos.z);
            position.to = new Vector3(localpos.x, localpos.y + 5, localpos.z);
        }
        // The table is repositioned at once here, since only row visibility changed.
        tableView.Reposition();
    }
    #endregion

    #region 可变画面
    //切换详情, 应援
    void OnSwitchInfoHandler(GameObject go)
    {
        // Toggles between the info group and the cheer group, with the title switching between UI
        // text 1240 and 571 to match.
        if (GroupInfo.activeSelf)
        {
            TitleBarController title = Singleton<UIManager>.Instance.FindUI(UIName.Title) as TitleBarController;
            if (title != null)
            {
                title.SetTitle(ConstDataUtil.GetUIText(1240));
            }
            
            NGUITools.SetActive(GroupInfo.gameObject, false);
            NGUITools.SetActive(GroupInfoCheer.gameObject, true);
        }
        else
        {
            TitleBarController title = Singleton<UIManager>.Instance.FindUI(UIName.Title) as TitleBarController;
            if (title != null)
            {
                title.SetTitle(ConstDataUtil.GetUIText(571));
            }
            NGUITools.SetActive(GroupInfo.gameObject, true);
            NGUITools.SetActive(GroupInfoCheer.gameObject, false);
        }
    }

    private void UpdateCheerUI()
    { 
        //应援属性
        LabelCheerHP.text = refCard.GetCheerHP(false, false).ToString();
        LabelCheerAtk.text = refCard.GetCheerAtk(false, false).ToString();
        LabelCheerDef.text = refCard.GetCheerDef(false, false).ToString();

        //开启应援属性的等级
        Int32 iLockCheerAttributeLevel = ConstDataUtil.GetIVariable("SUPPORT_LV_LIMIT");
        // The lock overlay hides once the card reaches the configured level. For example, with a
        // limit of 30, a level 25 card shows text 1236 filled with 30.
        if (refCard.Level >= iLockCheerAttributeLevel)
        {
            NGUITools.SetActive(GroupLockCheerAttribute, false);
        }
        else
        {
            NGUITools.SetActive(GroupLockCheerAttribute, true);
            LabelLockCheerAttribute.text = ConstDataUtil.GetUIText(1236, iLockCheerAttributeLevel);
        }

        //应援技能
        LabelCheerSkillTip.text = ConstDataUtil.GetSkillContent(refCard.SupportSkillData.n_SUPPORT_SKILL);

        //开启应援技能的条件
        NGUITools.SetActive(GroupLockCheerSkill, true);
        Boolean bIsUnlock = true;
        // The three cheer skill conditions are checked one by one, so LabelLockCheerSkill needs at
        // least three labels. A met condition clears its label, and an unmet one shows its lock
        // text.
        for (Int32 i = 0; i < 3; ++i)
        {
            if (refCard.CheckCheerSkillCondition(i))
            {
                LabelLockCheerSkill[i].text = string.Empty;
            }
            else
            {
                LabelLockCheerSkill[i].text = refCard.GetCheerSkillLockText(i);
                bIsUnlock = false;
            }
        }

        //应援技能全部开启
        if (bIsUnlock)
        {
            NGUITools.SetActive(GroupLockCheerSkill, false);
        }
    }

    #endregion
}
