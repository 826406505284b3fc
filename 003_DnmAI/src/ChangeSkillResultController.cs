/*
 * Pop-up that shows one card and its two leader skills after a skill transfer;
 * ChangeSkillController opens it with the target CardItem as payload. OnShow ignores null or
 * non-CardItem data and keeps the previous contents.
 */
using DivinaMProtocol;
using DivinaMProtocol.WorldTree;
using Galnevia.Common;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 换技能结果铺
/// </summary>
public class ChangeSkillResultController : UIViewContainer
{

    public UISimpleList resultSkillList;
    public CardItemRenderer cardSelector;


    public override string Title
    {
        get { return string.Empty; }
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // The listener sits on the view's own root object, so a click anywhere on the panel closes
        // it.
        UIEventListener.Get(gameObject).onClick += OnCloseHandler;
        CardSelectorOption option = new CardSelectorOption();
        option.IsHideEquipMark = true;
        option.IsHideLockMark = true;
        // Hides the equip and lock marks on the card renderer.
        cardSelector.Option = option;
        resultSkillList.IsAutoHide = false;
    }

    protected override void OnShow(object info)
    {
        if (info == null)
        {
            return;
        }
        CardItem card = info as CardItem;
        if (card == null)
        {
            return;
        }
        UpdateResult(card);
    }

    private void UpdateResult(CardItem item)
    {
        cardSelector.Data = item;
        if (item != null)
        {
            resultSkillList.DataProvider = new List<SkillItem>(2) { item.LeaderSkill1, item.LeaderSkill2 };
            // The list is invalidated and refreshed after new data is set, so both slots redraw
            // for the new card.
            resultSkillList.Invalidate();
            resultSkillList.Refresh();
        }
        else
        {
            resultSkillList.DataProvider = null;
        }
    }

    private void OnCloseHandler(GameObject obj)
    {
        Singleton<UIManager>.Instance.Close(this);
    }
}
