/*
 * Shows one backpack item in an equipment comparison. UpdateItem fills the icon, name, rank sprite
 * and attribute label from the item, and AttrValue reads a number back out of that label so a
 * caller can compare two renderers. ChangeBackground gives a slot placeholder image for when no
 * item is shown. Each setter returns early when its widget is unassigned, so any widget may be
 * left empty.
 */
using System;
using UnityEngine;
using DivinaMProtocol;
using System.Text.RegularExpressions;

public class EqItemRenderer : MountEquipmentRenderer
{
    public UISprite m_SpriteRank; 
    public UISprite m_SpriteItemBackground;
    public UILabel m_LabelItemName;
    public UILabel m_LabelAttr;


    public string LabAttr
    {
        get
        {
            // An unassigned label reads as empty, which AttrValue turns into 0.
            if (null == m_LabelAttr)
            {
                return  String.Empty;
            }
            return m_LabelAttr.text;
        }
    }

    public int AttrValue
    {
        get 
        { 
            if (string.IsNullOrEmpty(LabAttr))
            {
                return 0;
            }

            // Strips every non-digit, so "ATK +125" becomes "125" and parses to 125; digits beyond
            // int range make TryParse fail, giving 0.
            string str = Regex.Replace(LabAttr, @"\D", String.Empty);

            int nValue = 0;
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            bool bRet = int.TryParse(str, out nValue);
            if (bRet)
            {
                return nValue;
            }
            return 0; 
        }
    }

    public virtual void ActiveGameObj(bool bShow)
    {
        NGUITools.SetActive(gameObject, bShow);
    }

    public void UpdateItem(BackpackItem RefItem, Color TextColor , int nItemSortType)
    {
        if (null == RefItem)
        {
            return;
        }

        ChangeIcon(RefItem.ItemID);
        ChangeItemName(RefItem.ItemID);
        ChangeRank(RefItem.ItemID);
        ChangeAttr(RefItem, TextColor, nItemSortType);
    }

    public void ChangeBackground(ItemType eItemType)
    {
        if (null == m_SpriteItemBackground)
        {
            return;
        }
        string sBgName = string.Empty;
        // Maps each of the eight equipment slot types to its own placeholder sprite.
        switch(eItemType)
        {
            case ItemType.HEAD_SLOT:    sBgName = "ICON_EQUIP_1";    break;
            case ItemType.BODY_SLOT:    sBgName = "ICON_EQUIP_2";    break;
            case ItemType.HAND_SLOT:   sBgName = "ICON_EQUIP_3";    break;
            case ItemType.FEET_SLOT:    sBgName = "ICON_EQUIP_4";    break;
            case ItemType.RING_SLOT:    sBgName = "ICON_EQUIP_5";    break;
            case ItemType.WEAPON_SLOT:    sBgName = "ICON_EQUIP_6";    break;
            case ItemType.MAIN_SKILL_SLOT:    sBgName = "ICON_EQUIP_7";    break;
            case ItemType.SUB_SKILL_SLOT:    sBgName = "ICON_EQUIP_8";    break;

        }
        m_SpriteItemBackground.spriteName = sBgName;
    }

    public void ChangeIcon(int nItemID)
    {
        // IDs of zero or below all collapse to 0 before reaching the inherited ItemID.
        if (nItemID <= 0)
        {
            nItemID = 0;
        }

        ItemID = nItemID;        
    }

    public void ChangeItemName(int nItemID)
    {
        if (null == m_LabelItemName)
        {
            return;
        }


        m_LabelItemName.text = ConstDataUtil.GetItemName(nItemID) ;
    }

    public void ChangeAttr(BackpackItem RefItem, Color TextColor, int nItemSortType)
    {
        if (null == m_LabelAttr)
        {
            return;
        }
        if (null == RefItem)
        {
            return;
        }

        // The sort type is cast to ItemModule.ItemSortType and passed to GetSortTip, so the text
        // shown here, and the number AttrValue later reads, follow the caller's sort type.
        m_LabelAttr.text = ItemModule.GetSortTip(RefItem, (ItemModule.ItemSortType)nItemSortType);
        m_LabelAttr.color = TextColor;
    }

    public void ChangeRank(int nItemID)
    {
        if (null == m_SpriteRank)
        {
            return;
        }
        // A missing table row leaves the previous rank sprite in place.
        ITEM_DATA rowData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, nItemID);
        if (null == rowData)
        {
            return;
        }
        m_SpriteRank.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(rowData.n_INTENSITY);
    }

    /// <summary>
    /// Empty override, so a click on this renderer runs no handler of its own.
    /// </summary>
    public override void OnClick()
    {
        
    }

}
