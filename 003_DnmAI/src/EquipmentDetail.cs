/*
 * Base view for an equipment detail popup over any BaseItem subtype. A subclass sets Data and
 * calls UpdateInfo. UpdateInfo writes the name, role, part, level condition and each combat stat
 * into fixed labels, builds the description tip, and shows only the role icons whose bits are set
 * in the item's role mask. Close is left to the subclass.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class EquipmentDetail<T> : UIView where T : BaseItem
{
    public UILabel labelName;
    public UILabel labelPart;
    public UILabel labelRole;
    public UILabel labelCondition;
    public UILabel labelAttack;
    public UILabel labelDefence;
    public UILabel labelHealthPoint;
    public UILabel labelAccuracy;
    public UILabel labelCri;
    public UILabel labelCriproprotion;
    public UILabel labelAntiCriHit;
    public UILabel labelDodge;
    public UILabel labelTip;
    public UIButton btnClose;    
    public DNMIcon ItemIcon;

    public UISprite spriteRank;

    public UIGrid roleSpriteGridList;
    public List<GameObject> roleSpriteList;
    
    /// <summary>
    /// Must be set through Data before UpdateInfo, which dereferences it without a null check.
    /// </summary>
    protected T refItem;

    public T Data
    {
        get { return refItem; }
        set { refItem = value; }
    }

    protected abstract void Close(GameObject go);
    
    public virtual void UpdateInfo()
    {
        // The name, role, part, condition and stat labels are required; only labelTip, ItemIcon
        // and spriteRank are checked for null.
        labelName.text = ConstDataUtil.GetItemName(refItem.ItemID);     
        labelRole.text = ConstDataUtil.GetVariableText(1, refItem.Role);
        labelPart.text = ConstDataUtil.GetVariableText(5, (int)refItem.Type);

        // zeroHide is left false, so a condition level of 0 still shows formatted text 507.
        UpdateAttributeLabel(labelCondition, 507, refItem.ConditionLv);

        labelAttack.text = refItem.Attack.ToString();
        labelDefence.text = refItem.Defence.ToString();
        labelHealthPoint.text = refItem.HealthPoint.ToString();
        labelAccuracy.text = refItem.Accuracy.ToString();
        labelDodge.text = refItem.Dodge.ToString();
        labelCri.text = refItem.CriticalRate.ToString();
        labelCriproprotion.text = refItem.CriticalDamage.ToString();
        labelAntiCriHit.text = refItem.ResistCritical.ToString();

        if (null != labelTip && (refItem.Type == DivinaMProtocol.ItemType.MAIN_SKILL_SLOT || refItem.Type == DivinaMProtocol.ItemType.SUB_SKILL_SLOT))
        {
            // Skill slot items append the description of level 1 of the skill group given by the
            // item data's n_USE_EFFECT.
            int nSkillID = ConstDataUtil.GetSkillIDBySkillGroupAndLv(refItem.Data.n_USE_EFFECT, 1);
            labelTip.text = ConstDataUtil.GetItemInfo(refItem.ItemID) + " " + ConstDataUtil.GetSkillContent(nSkillID);
        }
        else if (null != labelTip)
        {
            labelTip.text = ConstDataUtil.GetItemInfo(refItem.ItemID);   
        }

        if (null != ItemIcon)
        {
            ItemIcon.UpdateValue(refItem.ItemID);
        }

        if (null != spriteRank)
        {
            spriteRank.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(refItem.Data.n_INTENSITY); 
        }

        SetRoleSprite(refItem.Role);
        // Tip styling is reset after the text is set: no effect and black colour.
        if (null != labelTip)
        {
            labelTip.effectStyle = UILabel.Effect.None;
            labelTip.color = new Color(0, 0, 0);
        }
    }

    /// <summary>
    /// 更新属性标签
    /// </summary>
    public void UpdateAttributeLabel(UILabel label, int textID, int value, bool zeroHide = false)
    {
        // 属性值为0时是否显示
        if (value == 0 && zeroHide)
        {
            // zeroHide takes precedence over textID, so a zero value is blanked even when a text
            // ID is given.
            label.text = string.Empty;
        }
        // 是否显示文本信息
        else if (textID != 0)
        {
            label.text = ConstDataUtil.GetUIText(textID, value);
        }
        else
        {
            // e.g. textID 0 and value 7 show "7".
            label.text = value.ToString();
        }
    }


    /// <summary>
    /// 设置角色皮肤
    /// </summary>
    /// <param name="nRole"> 角色类型 </param>
    public  void SetRoleSprite(int nRole)
    {
        if (null == roleSpriteList || roleSpriteList.Count <= 0)
        {
            return;
        }
        // Entry i of roleSpriteList stands for role bit 1 << i; e.g. nRole 5 (binary 101) shows
        // entries 0 and 2 and hides entry 1.
        for (int i = 0; i < roleSpriteList.Count; i++)
        {
            int nRoleIndex = 1 << i;        //1,2,4,8,16

            if ((nRole & nRoleIndex) > 0)   //角色掩码判断
            {
                roleSpriteList[i].SetActive(true);
            }
            else
            {
                roleSpriteList[i].SetActive(false);
            }
        }
        // Asks the NGUI grid to re-lay out after the icons' active states change;
        // roleSpriteGridList must be assigned whenever the list is non-empty.
        roleSpriteGridList.repositionNow = true;
    }
}
