/*
 * Popup listing obtained rewards. OnShow sizes the background to the item count, feeds the list to
 * rewardListView, and hides the list view and scrollbar. OnShowLater then reveals the list,
 * showing the scrollbar only when the content scrolls vertically. The close button sends
 * CloseMessage up the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetItemTipData
{
    public REWARD_ICON_TYPE iconType;
    public int itemID;
    public int itemNumber;
}


public class GetItemTipController : UIViewContainer
{
    private const int basePanelHeight = 125;
    private const int baseAddPanelHeight = 90;
    private const int maxItemNumber = 4;

    public UIButton closeBtn;
    public UIListBase rewardListView;
    public UISprite backgroundSprite;
    public DNMScrollbar scrollbar;

    private UIView rewardView;
    private UIScrollView rewardListScrollView;

    public override string Title
    {
        get { return string.Empty; }
    }

    protected override void Awake()
    {
        // The scroll view and its UIView are found before base.Awake; rewardListView must already
        // be assigned.
        rewardListScrollView = NGUITools.FindInParents<UIScrollView>(rewardListView.transform);
        rewardView = rewardListScrollView.GetComponent<UIView>();

        base.Awake();
    }

    protected override void Start()
    {
        EventDelegate.Add(closeBtn.onClick, closeBtnClickHandler);

        base.Start();
    }

    protected override void OnShow(object info)
    {
        // info must be a List<GetItemTipData>; another type throws on the cast.
        var list = (List<GetItemTipData>)info;
        int itemNumber = list.Count;

        if (itemNumber >= maxItemNumber)
        {
            itemNumber = maxItemNumber;
        }

        // Height grows by 90 per item after the first, capped at 4 items: 2 items give 125 + 90 =
        // 215, and 6 items give 125 + 3*90 = 395.
        int panelHeight = basePanelHeight + (itemNumber - 1) * baseAddPanelHeight;
        backgroundSprite.height = panelHeight;

        rewardListView.DataProvider = list;
        rewardListView.Invalidate(true);
        rewardListView.Refresh(true);

        rewardView.IsVisible = false;
        scrollbar.value = 0;
        scrollbar.gameObject.SetActive(false);
    }

    protected override void OnShowLater()
    {
        rewardView.IsVisible = true;

        if (rewardListScrollView.shouldMoveVertically)
        {
            scrollbar.gameObject.SetActive(true);
        }
    }

    protected override void OnHide()
    {
        rewardListView.DataProvider = null;
    }

    private void closeBtnClickHandler()
    {
        // DontRequireReceiver means no error when nothing above has CloseMessage;
        // GetItemTipWrapper's CloseMessage calls ShowNext.
        SendMessageUpwards("CloseMessage", SendMessageOptions.DontRequireReceiver);
    }
}
