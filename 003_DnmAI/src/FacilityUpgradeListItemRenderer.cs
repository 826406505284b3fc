/*
 * Draws one entry of the facility upgrade list. A workshop item shows its item name, a sort tip
 * for the base class's SortType, and an item icon. A medicinal record shows its skill name, empty
 * level text and a skill icon. Any other data, including null, hides the info view.
 */
using System;

using DivinaMProtocol;

using UnityEngine;

public class FacilityUpgradeListItemRenderer : AbstractSelectorItemRenderer
{
    public Color disableColor;
    public UILabel NameField;
    public UILabel LevelField;
    public DNMIcon IconLoader;
    public ColorController colorController;
    public GameObject InfoView;

    protected override void Redraw()
    {
        WorkshopItem itemData = data as WorkshopItem;
        if(itemData != null)
        {
            NGUITools.SetActive(InfoView, true);

            NameField.text = ConstDataUtil.GetItemName(itemData.itemDataRef.n_ID);
            LevelField.text = ItemModule.GetSortTip(itemData.itemDataRef, (ItemModule.ItemSortType)SortType);

            IconLoader.Type = DNMIcon.IconType.ITEM;
            IconLoader.UpdateValue(itemData.itemDataRef.n_ID);
        }

        MEDICINAL medData = data as MEDICINAL;
        if (medData != null)
        {
            NGUITools.SetActive(InfoView, true);

            NameField.text = ConstDataUtil.GetSkillName(medData.n_SKILL_ID);
            LevelField.text = string.Empty;

            IconLoader.Type = DNMIcon.IconType.SKILL;
            IconLoader.UpdateValue(medData.n_SKILL_ID);
        }

        // Both casts fail for null or foreign data, so the entry is hidden rather than left
        // showing its previous text.
        if (itemData == null && medData == null)
        {
            NGUITools.SetActive(InfoView, false);
        }
    }
}
