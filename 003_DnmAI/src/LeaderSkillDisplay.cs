/*
 * Shows the names and scrolling descriptions of a card's two leader skills. Setting CurrentItem
 * raises isUpdateItem and invalidates. Redraw rewrites the labels only while that flag is set, and
 * it clears the flag first, so other redraws leave the text unchanged.
 */
using System;
using UnityEngine;

public class LeaderSkillDisplay : UIComponent
{
    public UILabel SkillName1Label;
    public ScrollingText AboutSkill1;
    public UILabel SkillName2Label;
    public ScrollingText AboutSkill2; 
    public event Action<int> IndexChangedEvent;

    private CardItem currentItem;
    public CardItem CurrentItem
    {
        get { return currentItem; }
        set
        {
            currentItem = value;
            isUpdateItem = true;
            Invalidate(false);
        }
    }
    private bool isUpdateItem;
    

    protected override void Initialize ()
    {
        SkillName1Label.text = string.Empty;
        SkillName2Label.text = string.Empty;
    }

    protected override void Redraw ()
    {
        if(isUpdateItem)
        {
            isUpdateItem = false;
            // A null item leaves the previous names and descriptions on screen.
            if(currentItem != null)
            {
                SkillName1Label.text = ConstDataUtil.GetSkillName(currentItem.LeadSkill1ID);
                AboutSkill1.Text = ConstDataUtil.GetSkillContent(currentItem.LeadSkill1ID);

                SkillName2Label.text = ConstDataUtil.GetSkillName(currentItem.LeadSkill2ID);
                AboutSkill2.Text = ConstDataUtil.GetSkillContent(currentItem.LeadSkill2ID); 
            }
        }
    }

    protected override void Destroy ()
    {
        
    }
}
