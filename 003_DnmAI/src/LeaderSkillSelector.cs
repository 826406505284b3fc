/*
 * Paged selector for a card's two leader skills, one skill per page. Setting CurrentItem reloads
 * the page list with both skill slots and jumps to the selected page without animation; changing
 * SelectedIndex alone moves there with animation. Page changes in the list update the selected
 * index and the skill name, and each of these paths raises IndexChangedEvent with the list's
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;

public class LeaderSkillSelector : UIComponent
{
    public UIPagelist skillList;
    public GameObject infoView;
    public UIButton nextPageBtn;
    public UIButton prevPageBtn;
    public event Action<int> IndexChangedEvent;
    public UILabel SkillName;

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
    
    private int selectedIndex;
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex == value)
            {
                return;
            }
            selectedIndex = value;
            Invalidate(false);
        }
    }

    public SkillItem SelectedSkill
    {
        get { return skillList.SelectedItem as SkillItem; }
    }

    protected override void Initialize ()
    {
        // Dragging starts off; Redraw turns it on only when the card has both skills.
        skillList.IsDragable = false;
        skillList.IsAutoHide = false;
        skillList.PageChangedEvent += PageChangedHandler;
        NGUITools.SetActive(infoView, false);
        SkillName.text = System.String.Empty;
    }

    protected override void Redraw ()
    {
        if(isUpdateItem)
        {
            isUpdateItem = false;
            if (currentItem != null)
            {
                NGUITools.SetActive(infoView, true); 
                bool canSelected = currentItem.LeaderSkill2 != null && currentItem.LeaderSkill1 != null;
                if (!canSelected)
                {
                    // With only one skill, the index is forced to that skill: 0 when LeaderSkill1
                    // exists, otherwise 1.
                    selectedIndex = currentItem.LeaderSkill1 != null ? 0 : 1;
                }
                // The list always gets two entries, so a missing skill still occupies its page.
                skillList.DataProvider = new List<SkillItem>() { currentItem.LeaderSkill1, currentItem.LeaderSkill2 };
                skillList.SelectedIndex = selectedIndex;
                skillList.Invalidate(true);
                skillList.Refresh(true);
                skillList.IsDragable = canSelected; 
                if (IndexChangedEvent != null) IndexChangedEvent(skillList.SelectedIndex);
                MoveToSkill(false);

                NGUITools.SetActive(nextPageBtn.gameObject, canSelected);
                NGUITools.SetActive(prevPageBtn.gameObject, canSelected);
            }
            else
            {
                skillList.DataProvider = null;
                NGUITools.SetActive(infoView, false); 

                NGUITools.SetActive(nextPageBtn.gameObject, false);
                NGUITools.SetActive(prevPageBtn.gameObject, false);
            }
        }
        else  if (skillList.SelectedIndex != selectedIndex) //not update item from cardItem
        {
            // Reached when the item did not change but SelectedIndex differs from the list, and it
            // animates the move to that page.
            skillList.SelectedIndex = selectedIndex;
            if (IndexChangedEvent != null) 
            { 
                IndexChangedEvent(skillList.SelectedIndex);
            }
            MoveToSkill(true);
        }
    }

    private void PageChangedHandler()
    {
        // Pages are 1-based and indices 0-based, so page 2 selects index 1, LeaderSkill2. Only the
        // list's index is set here; the selectedIndex field keeps its value.
        skillList.SelectedIndex = skillList.CurrentPage - 1;
        if (IndexChangedEvent != null) 
        { 
            IndexChangedEvent(skillList.SelectedIndex);
        }

        // Reads currentItem directly, so a page change is expected only while an item is set.
        SkillItem skillItem = skillList.SelectedIndex == 0 ? currentItem.LeaderSkill1 : currentItem.LeaderSkill2;
        if(skillItem != null)
        {
            SkillName.text = ConstDataUtil.GetSkillName(skillItem.SkillID);
        }else{
            SkillName.text = string.Empty;
        }
    }

    protected override void Destroy ()
    {
    }
    
    private void MoveToSkill(bool useMotion)
    {
        // Converts back to a 1-based page number, so index 0 moves to page 1.
        skillList.MoveToPage(skillList.SelectedIndex + 1, useMotion);
    }
}
