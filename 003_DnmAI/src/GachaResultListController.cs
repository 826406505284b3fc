/*
 * Shows the results of one gacha draw as up to two pages: bonus items first, then cards, and
 * closes after the last page. Show stores the GachaRes; OnShow checks the inspector references and
 * the data, then Initial splits each result into a card entry and a bonus item entry.
 * ShowResultList is a small state machine (None, Item, Card) that each confirm click advances, and
 * empty pages are skipped by calling it again. Hiding or destroying the view drops both lists, the
 * stored result and the list's data provider.
 */
using UnityEngine;
using DivinaMProtocol.Gacha;
using DivinaMProtocol.Common;
using System.Collections.Generic;

public class GachaResultListController : UIViewContainer
{
    /// <summary>
    /// Records which page was shown last; ShowResultList uses it to pick the next page.
    /// </summary>
    public enum ShowState : byte
    {
        None = 0,
        Item = 1,
        Card = 2,
    }

    #region Editor vars
    public const int CardResultTitleTextNumber = 793;
    public const int ItemResultTitleTextNumber = 794;
    public const int ConfirmButtonTextNumber = 360;
    public UISprite TitleMark;
    public UILabel TitleLabel;
	public UIButton ConfirmButton;
	public UIList ResultUIList;

    /// <summary>
    /// Returns false at the first missing reference and logs which one it was.
    /// </summary>
    private bool EditorVarsCheck()
    {
        if (TitleMark == null)
            return ErrorLog("TitleMark == null");
        if (TitleLabel == null)
            return ErrorLog("TitleLabel == null");
        if (ConfirmButton == null)
            return ErrorLog("ConfirmButton == null");
        if (ResultUIList == null)
            return ErrorLog("ResultUIList == null");

        return true;
    }
    #endregion

    #region Vars
    public GachaRes CurrentGachaRes { get; protected set; }
    private ShowState CurrentShowState { get; set; }
    private List<BackpackItem> CurrentCardRenderDataList;
    private List<BackpackItem> CurrentItemRenderDataList;
    #endregion

    #region Awake Show Hide Destroy
    protected override void Awake()
    {
        base.Awake();

        if (ConfirmButton != null)
        {
            UIEventListener.Get(ConfirmButton.gameObject).onClick = OnConfirmButtonClicked;
            var label = ConfirmButton.GetComponentInChildren<UILabel>();
            if (label != null)
                label.text = ConstDataUtil.GetUIText(ConfirmButtonTextNumber);
        }

        // The view starts hidden and only appears through Show.
        NGUITools.SetActiveSelf(cachedGameObject, false);
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        Debug.Log("Enter override show");
        // Data that is not a GachaRes becomes null here, and BeforeShowCheck then rejects it.
        CurrentGachaRes = data as GachaRes;
        base.Show(data, callback, useTransition);
    }

    protected override void OnShow(object info)
    {
        // Initial runs only if the checks pass; failure in either logs a warning and closes the
        // view through End.
        if (!(BeforeShowCheck()
            && Initial()))
            ErrorToEnd("Initial gacha result list failed.");
    }

    private bool BeforeShowCheck()
    {
        if (!EditorVarsCheck())
            return ErrorLog("Editor vars check fail.");
        if (CurrentGachaRes == null)
            return ErrorLog("data not is GachaRes.");
        // A result with no entries is rejected, so there is always something to parse.
        if (CurrentGachaRes.gachaResultList.Count <= 0)
            return ErrorLog("gacha result is empty");
        return true;
    }

    /// <summary>
    /// Hiding clears state right away, so reopening needs a fresh Show with new data.
    /// </summary>
    protected override void OnHide()
    {
        Close();
    }

    protected override void OnHideLater()
    {
        base.OnHideLater();
    }
    #endregion

    #region Title

    public override string Title
    {
        get
        {
            if (TitleLabel == null)
                return null;
            else
                return TitleLabel.text;
        }
    }
    #endregion

    #region Close
    protected virtual void OnDestroy()
    {
        Close();
    }

    private void Close()
    {
        ClearVars();
        ClearUI();
    }

    private void ClearVars()
    {
        if(CurrentCardRenderDataList != null)
        {
            CurrentCardRenderDataList.Clear();
            CurrentCardRenderDataList = null;
        }
        if (CurrentItemRenderDataList != null)
        {
            CurrentItemRenderDataList.Clear();
            CurrentItemRenderDataList = null;
        }
        CurrentGachaRes = null;
    }

    private void RemoveItemRenderScriptOnItemPrefab()
	{
		if (ResultUIList == null)
			return;

		if (ResultUIList.itemRendererPrefab == null)
			return;

        DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<GachaResultListItemRenderer>(), true);
        DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<UIDragScrollView>(), true);
	}

    private void ClearUI()
    {
        // Removing the provider and invalidating the list empties the rows already drawn.
        ResultUIList.DataProvider = null;
        ResultUIList.Invalidate(true);
    }
    #endregion

    #region Item Data

    /// <summary>
    /// One gacha result can produce both a card entry (from its type and id) and an item entry
    /// (from its bonus fields); either list can end up empty.
    /// </summary>
    private void ParseGachaResult()
    {
        CurrentCardRenderDataList = new List<BackpackItem>();
        CurrentItemRenderDataList = new List<BackpackItem>();
        foreach (var iResult in CurrentGachaRes.gachaResultList)
        {
            var cardItemData = ParseGachaTypeAndCreateItemData(iResult);
            if (cardItemData != null)
                CurrentCardRenderDataList.Add(cardItemData);

            var itemData = ParseGachaBonusTypeAndCreateItemData(iResult);
            if(itemData != null)
                CurrentItemRenderDataList.Add(itemData);
        }
    }

    private BackpackItem ParseGachaTypeAndCreateItemData(DivinaMProtocol.Common.GachaResult aResult)
    {
        // A type with no reward icon mapping yields no card entry.
        var type = DNMTools.GachaTypeToRewardIconType(aResult.type);
        if (type == REWARD_ICON_TYPE.None)
            return null;

        var data = new ItemInfo();
        // The id goes through FullToHalf before it is used as the item id and table key; the stack
        // is fixed at 1.
        data.m_iItemID = ConstDataUtil.FullToHalf(aResult.id);
        data.m_iStack = 1;

        var uiData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, data.m_iItemID);
        // Ids with no ITEM_DATA row are dropped rather than shown blank.
        if (uiData == null)
            return null;

        return new BackpackItem(data, uiData);
    }

    private BackpackItem ParseGachaBonusTypeAndCreateItemData(DivinaMProtocol.Common.GachaResult aResult)
    {
        var type = DNMTools.GachaBonusTypeToRewardIconType(aResult.bonusType);
        if (type == REWARD_ICON_TYPE.None)
            return null;

        var data = new ItemInfo();
        data.m_iItemID = ConstDataUtil.FullToHalf(aResult.bonusID);
        // The bonus count becomes the stack size, cast to short.
        data.m_iStack = (short)aResult.bonusNum;

        var uiData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, data.m_iItemID);
        if (uiData == null)
            return null;

        return new BackpackItem(data, uiData);
    }
    #endregion

    #region Show List
    private bool Initial()
    {
        // Without a row prefab the list cannot draw, so parsing is not attempted.
        if (ResultUIList.itemRendererPrefab == null)
            return ErrorLog("ResultUIList item prefab == null");

        ParseGachaResult();
        return ShowResultList();
    }

    private bool ShowResultList()
    {
        // Flow: the first call (None) shows items; confirm (Item) shows cards; confirm again
        // (Card) calls End, which resets to None and closes. If both lists are empty, the first
        // call passes straight through both pages to End.
        switch(CurrentShowState)
        {
            case ShowState.None:
                return ShowGachaItemResultList();
            case ShowState.Item:
                return ShowGachaCardResultList();
            case ShowState.Card:
                End();
                return true;
        }
        return ErrorLog("ShowResultList enter default case.");
    }

    private bool ShowGachaCardResultList()
    {
        // The state is set before the emptiness check so the recursive call moves on to End
        // instead of repeating this page.
        CurrentShowState = ShowState.Card;

        if(CurrentCardRenderDataList.Count <= 0)
        {
            ShowResultList();
            return true;
        }

        TitleLabel.text = ConstDataUtil.GetUIText(CardResultTitleTextNumber);

        ResultUIList.DataProvider = CurrentCardRenderDataList;
        return true;
    }

    private bool ShowGachaItemResultList()
    {
        // Same pattern as the card page: the state moves first, then an empty list falls through
        // to the next step.
        CurrentShowState = ShowState.Item;

        if (CurrentItemRenderDataList.Count <= 0)
        {
            ShowResultList();
            return true;
        }

        TitleLabel.text = ConstDataUtil.GetUIText(ItemResultTitleTextNumber);
        
        ResultUIList.DataProvider = CurrentItemRenderDataList;
        ResultUIList.Invalidate(true);
        ResultUIList.Refresh(true);

        return true;
    }
    #endregion

    #region Common Code
    /// <summary>
    /// Always returns false, so callers can write return ErrorLog(...) to fail and log in one step.
    /// </summary>
    private bool ErrorLog(string errorLog)
    {
        Debug.LogWarning(errorLog);
        return false;
    }

    private bool ErrorToEnd(string errorLog)
    {
        ErrorLog(errorLog);
        End();
        return false;
    }

    /// <summary>
    /// Resetting to None means the next Show starts again from the item page.
    /// </summary>
    private void End()
    {
        Debug.Log("enter End");
        CurrentShowState = ShowState.None;
        UIManager.Instance.Close(this, false);
    }
    #endregion

    #region Button Handler
    /// <summary>
    /// Each confirm click moves to the next page or closes the view.
    /// </summary>
    private void OnConfirmButtonClicked(GameObject clickObj)
    {
        ShowResultList();
    }
    #endregion
}
