/*
 * Pages through parties with a UIPagelist. A page change from swiping, the arrow buttons or
 * MoveToParty selects the party at page minus one, raises PartyChangedEvent with it and updates
 * the arrows. Setting DataProvider clears the selection and redraws the pages. FindMemberPosition
 * returns a member's world position through the selected party's renderer and its member list
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;

public class PartyListController : UIView
{
    public UIPagelist PartySelector;
    public UIScrollView PartySelectorPanel;
    public DNMButton NextBtn;
    public DNMButton PrevBtn;
    private BattleType type;

    public event Action<PartyItem> PartyChangedEvent;

    public List<PartyItem> DataProvider
    {
        get { return PartySelector.DataProvider as List<PartyItem>; }
        set
        {
            PartySelector.DataProvider = value;
            // -1 leaves nothing selected until the first page change sets the index.
            PartySelector.SelectedIndex = -1;
            PartySelector.Invalidate(true);
        }
    }

     
    protected override void Awake()
    {
        base.Awake();
        PartySelector.PageChangedEvent += PageChangeHandler;

        NextBtn.clickSoundName = string.Empty;
        PrevBtn.clickSoundName = string.Empty;

        UIEventListener.Get(NextBtn.gameObject).onClick += NextBtnClickHandler;
        UIEventListener.Get(PrevBtn.gameObject).onClick += PrevBtnClickHandler;
    }

    protected override void Start()
    {
        base.Start();
        // The page-turn threshold is a third of the panel's clip width, which is the z of
        // baseClipRegion.
        PartySelector.nextPageThreshold = PartySelector.Panel.baseClipRegion.z / 3;
    }

    private void PageChangeHandler()
    {
        // Pages are numbered from 1 and selection indexes from 0, so page 2 selects index 1.
        var index = PartySelector.CurrentPage - 1;
        PartySelector.SelectedIndex = index;
        if (PartyChangedEvent != null)
        {
            PartyChangedEvent(PartySelector.SelectedItem as PartyItem);
        }
        UpdateBtn();
    }

    /// <summary>
    /// 更新切换箭头
    /// </summary>
    private void UpdateBtn()
    {
        // Each arrow is disabled at its own end of the page list.
        NextBtn.isEnabled = !PartySelector.IsEnd;
        PrevBtn.isEnabled = !PartySelector.IsTop;
    }

    protected override void OnHide()
    {
        PartySelector.Panel.enabled = false;
    }

    public bool IsMovingPage
    {
        get { return PartySelector.IsMoving; }
    }

    private void ShowMemberInfo(object data)
    {
        CardSlot slot = (CardSlot)data;
        if (slot.CurrentItem != null)
        {
            Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, slot.CurrentItem);
        }
    }

    public Vector3 FindMemberPosition(CardSlot slot)
    {
        if (slot == null)
        {
            return Vector3.zero;
        }
        // Needs a selected party whose renderer exists. The slot's index in MemberList picks the
        // matching member renderer.
        PartyItem item = (PartyItem)PartySelector.SelectedItem;
        PartyItemRenderer renderer = (PartyItemRenderer)PartySelector.FindItemRendererByData(item);
        int index = item.MemberList.IndexOf(slot);
        AbstractItemRenderer memberRenderer = renderer.MemberListView.FindItemRenderer(index);
        return memberRenderer.transform.position;
    }

    private void NextBtnClickHandler(GameObject go)
    {
        PartySelector.MoveToNext();
    }

    private void PrevBtnClickHandler(GameObject go)
    {
        PartySelector.MoveToPrevious();
    }

    /// <summary>
    /// 移动到指定编队
    /// </summary>
    /// <param name="index">编队下标：从0开始</param>
    public void MoveToParty(int index)
    {
        // MoveToParty takes a 0-based index, and MoveToPage takes a 1-based page.
        if (!PartySelector.MoveToPage(index + 1))
        {
            //  CurrentPage用于记录要刷新那边的界面
            //在当前显示编队，直接切换，不会触发页面切换事件，需要手动更新页面数据
            PageChangeHandler();
        }
    }

}
