/*
 * Runs the card list screen, which shows the player's cards in a CardSelector and changes its
 * buttons, selection limits and follow-up action to match a CardListType mode. Show keeps the
 * given CardPanelOption, or reuses the previous one, in lastOption. OnShow then reloads the cards
 * from CardModule, resolves the option's card IDs, switches mode through UpdateState and restores
 * the saved selection. Selection changes either open a follow-up page with the first selected
 * card, enable the confirm button, or show the total sell price. Before leaving, the scroll
 * position is stored with UIManager so StartReposition can restore it, and OnHideLater saves the
 * sort choice and, in sell mode, the selected IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps its mode-dependent state in type and lastOption. The mode setters below only change the
/// selector and button visibility.
/// </summary>
public class CardListPanelController : UIViewContainer
{
	public UISprite BackGround;
	public CardSelector CardSelectorView;
	public DNMText CardNumField;
	public TypeSelector SortSelector;
	public TypeSelector FilterSelector;
	public UIButton ConfirmBtn;
	/// <summary>
	/// Fallback sell confirmation popup. SellHandler uses it when seven or more cards are selected.
	/// </summary>
	public UIView ConfirmSoldView;
    public UIView ConfirmSoldViewOneCard;
    public UIView ConfirmSoldViewTwoCard;
    public UIView ConfirmSoldViewThreeCard;
    public UIView ConfirmSoldViewFourCard;
    public UIView ConfirmSoldViewFiveCard;
	public UIButton SellBtn;
	public UIButton CleanSelectionBtn;
	public UILabel SellSwitchField;
	public UILabel InfoField;

	/// <summary>
	/// The option currently in effect. Show reuses it when no option is passed, and OnHideLater
	/// writes the sell selection back into it so a later Show restores it.
	/// </summary>
	CardPanelOption lastOption;
	/// <summary>
	/// Mode applied by UpdateState. ConfirmHandler, Title and SelectionChangeHandler all branch on
	/// it.
	/// </summary>
	CardListType type;
	/// <summary>
	/// Gates CheckCreated. It starts true and is set true again at the end of modifyPanelClipping.
	/// </summary>
	bool isUpdateClipping = true;

	//TextTable
	private const int TEXT_EVOLVE_TITLE = 559;
	private const int TEXT_SELECT_TITLE = 559;
	private const int TEXT_DEFAULT_TITLE = 586;
	private const int TEXT_SELL_TITLE = 50;
	private const int TEXT_FUSION_TITLE = 559;
	private const int TEXT_AGENT_TITLE = 656;
	private const int TEXT_STRENGTHEN_TITLE = 559;

	public CardListType Type {
		get { return type; }
	}

	protected override void OnReset ()
	{
		CardSelectorView.Clean ();
	}

	/// <summary>
	/// Wires the buttons, selector events and the CardModule list-update event. It also fills the
	/// sort and filter menus once, from CardModule and SocialModule.
	/// </summary>
	protected override void Awake ()
	{
		UIEventListener.Get (CleanSelectionBtn.gameObject).onClick += CleanSelectionHandler;
		UIEventListener.Get (SellBtn.gameObject).onClick += SellHandler;
		UIEventListener.Get (ConfirmBtn.gameObject).onClick += ConfirmHandler;
		// The only subscription that OnDestroy removes.
		ModuleBase<CardModule>.Instance.OnCardListUpdated += CardListUpdatedHandler;
		CardSelectorView.OnRemoveClick += SelectRemoveHandler;
		CardSelectorView.OnSelectedListChanged += SelectionChangeHandler;	
		CardSelectorView.OnLockClick += OnLockClickHandler;
		CardSelectorView.Option = new CardSelectorOption ();
		SortSelector.OnSelectionChanged += SortSelectionChangedHandler;
		SortSelector.DataProvider =  ModuleBase<CardModule>.Instance.ListSortItem();
		FilterSelector.OnSelectionChanged += FilterSelectionChangedHandler;
		FilterSelector.DataProvider = ModuleBase<SocialModule>.Instance.ListFilterItem();

        NGUITools.SetActive(objInfoChip, false);
		base.Awake();
	}

	protected override void Start ()
	{
		// NGUI flag that tells the panel its widgets do not move on their own.
		CardSelectorView.Panel.widgetsAreStatic = true;
		base.Start ();
	}

	/// <summary>
	/// Five modes (Select, ChangeSkill, AssignSkill, FusionMaterial, EvolveMaterial) return the
	/// selected cards as an array to the previous page. Agent mode assigns the first selected card
	/// unless it is already the player's agent. All other modes do nothing in the switch.
	/// </summary>
	void ConfirmHandler (GameObject go)
	{
		switch (type) {
        case CardListType.Select:
            Singleton<UIManager>.Instance.OpenPrevPage(CardSelectorView.SelectedList.ToArray());
            break;
        case CardListType.Agent:
            if (CardSelectorView.SelectedList != null) {
                CardItem card = CardSelectorView.SelectedList [0];
                if (card != null && !card.IsPlayerAgent()) {
                    ModuleBase<SocialModule>.Instance.SetAgentCard (card.UniqueID, AgentState);
                }
            }
            break;
        case CardListType.ChangeSkill:
            Singleton<UIManager>.Instance.OpenPrevPage(CardSelectorView.SelectedList.ToArray());
            break;

        case CardListType.AssignSkill:
            Singleton<UIManager>.Instance.OpenPrevPage(CardSelectorView.SelectedList.ToArray());
            break;

        case CardListType.FusionMaterial:
            Singleton<UIManager>.Instance.OpenPrevPage(CardSelectorView.SelectedList.ToArray());
            break;
        case CardListType.EvolveMaterial:
            Singleton<UIManager>.Instance.OpenPrevPage(CardSelectorView.SelectedList.ToArray());
            break;
		}

        // Stores the scroll offset for this screen in every mode, so StartReposition can return to
        // the same place.
        if (CardSelectorView != null
        && CardSelectorView.ScrollView != null
        && CardSelectorView.ScrollView.panel != null)
        {
            Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
        }

	}

	void CleanSelectionHandler (GameObject go)
	{
		CardSelectorView.CleanSelection ();
	}

	void SellHandler (GameObject go)
	{
        // With nothing selected, no confirmation popup appears.
        if (CardSelectorView.SelectedList == null || CardSelectorView.SelectedList.Count <= 0) return;

        UIView sellConfirm = null;
        // The popup is chosen by how many cards are selected: 1, 2 and 3 each have their own view,
        // 4 to 6 share ConfirmSoldViewFourCard, and anything above 6 uses ConfirmSoldView. For
        // example, 5 cards gives FourCard and 8 cards gives ConfirmSoldView.
        switch (CardSelectorView.SelectedList.Count)
        {
            case 1:
                sellConfirm = ConfirmSoldViewOneCard;
                break;
            case 2:
                sellConfirm = ConfirmSoldViewTwoCard;
                break;
            case 3:
                sellConfirm = ConfirmSoldViewThreeCard;
                break;
            case 4:
            case 5:
            case 6:
                sellConfirm = ConfirmSoldViewFourCard;
                break;
            default:
                sellConfirm = ConfirmSoldView;
                break;
        }

        // An unassigned view in the inspector means no popup is shown.
        if(sellConfirm == null) return;

        sellConfirm.gameObject.SetActive(true);
        Singleton<UIManager>.Instance.Popup(sellConfirm, CardSelectorView.SelectedList,false, false,false);
	}

	/// <summary>
	/// Maps saved card IDs to CardItems by looking each one up with FindCardItemByUID. IDs with no
	/// match are dropped, so [10, 99] with 99 unknown gives one item. Null or empty input returns
	/// null, not an empty list.
	/// </summary>
	List<CardItem> ConvertToCardList (List<long> source)
	{
		if (source == null || source.Count == 0) {
			return null;
		}

		List<CardItem> cardItems = new List<CardItem> (source.Count);

		foreach (long uid in source) {
			CardItem data = CardSelectorView.FindCardItemByUID (uid);
			if (data != null) {
				cardItems.Add (data);
			}
		}

		return cardItems;
	}

	/// <summary>
	/// Saves the sort index under the current option's mode. In sell mode it copies the selected
	/// IDs into lastOption, reusing its list or creating one. The copy is made before the data
	/// provider is cleared, after which the new-card list is cleared and the card status is saved.
	/// </summary>
	protected override void OnHideLater ()
	{
		ModuleBase<CardModule>.Instance.SetPanelSortType (lastOption.Type, (CardSortType)SortSelector.TypeListView.SelectedIndex);
		if (lastOption.Type == CardListType.Sell) {
			if (lastOption.SelectedList != null) {
				lastOption.SelectedList.Clear ();
			} else {
				lastOption.SelectedList = new List<long> ();
			}
			foreach (CardItem item in CardSelectorView.SelectedList) {
				lastOption.SelectedList.Add (item.UniqueID);
			}
		}
		CardSelectorView.DataProvider = null;
        ModuleBase<CardModule>.Instance.ClearNewCardList();
        ModuleBase<CardModule>.Instance.CommandSaveCardStatus();
	}

	/// <summary>
	/// Resolves the option. If info is null or not a CardPanelOption, the previous option is used,
	/// or a new default one the first time. base.Show still receives the raw info, which is why
	/// OnShow reads lastOption instead.
	/// </summary>
	public override void Show (object info, Action<UIView> callback, bool useTransition)
	{	
		CardPanelOption option = info as CardPanelOption;

		if (option == null) {
			if (lastOption != null) {
				option = lastOption;
			} else {
				option = new CardPanelOption ();
			}
		}
		lastOption = option;
		
		base.Show (info, callback, useTransition);
	}

	/// <summary>
	/// Order matters here. The card list is loaded before any ID is looked up. UpdateState sets the
	/// mode before the saved selection is reapplied. The sort index and scroll position are
	/// restored last.
	/// </summary>
	protected override void OnShow (object info)
	{
		UpdateCardList ();

		CardSelectorView.RemoveTarget = CardSelectorView.FindCardItemByUID (lastOption.RemoveTarget);
		CardSelectorView.ExcludeCostTarget = CardSelectorView.FindCardItemByUID (lastOption.ExcludeCostTarget);
		CardSelectorView.ExcludeList = ConvertToCardList (lastOption.ExcludeList);
		UpdateState (lastOption.Type);

		// The saved ID list replaces any leftover selection, card by card.
		CardSelectorView.CleanSelection ();
		if (lastOption.SelectedList != null) {
			foreach (long uid in lastOption.SelectedList) {
				CardSelectorView.Select (CardSelectorView.FindCardItemByUID (uid));
			}
		}
        
		// Forces the selector to redraw and keeps the scroll view inside its bounds after the data
		// change.
		CardSelectorView.Invalidate (true);
		CardSelectorView.Refresh (true);
		CardSelectorView.Panel.SetDirty ();
        CardSelectorView.ScrollView.RestrictWithinBounds(true);

		// Restores the sort index that OnHideLater stored for this mode.
		SortSelector.TypeListView.SelectedIndex = ModuleBase<CardModule>.Instance.GetPanelSortType (lastOption.Type);
        
        StartCoroutine(StartReposition());
	}

	
    /// <summary>
    /// Restores the stored scroll offset after the frame has ended, once the refreshed list has
    /// been laid out. It is skipped in EvolveMaterial mode. A stored 0 means no move. Otherwise the
    /// offset is capped to MaxPosition.y, so a stored 850 with a maximum of 600 scrolls to 600.
    /// </summary>
    private IEnumerator StartReposition()
    {
        yield return new WaitForEndOfFrame();

        if (lastOption.Type == CardListType.EvolveMaterial) yield break;

        float curPos = Singleton<UIManager>.Instance.GetPreviousScrollBarPosition(UIName.CardList);
        if ( curPos != 0.0f)
        {
            Vector3 maxPos = CardSelectorView.MaxPosition;
            if (maxPos.y < curPos)
            {
                curPos = maxPos.y;
            }
            CardSelectorView.MoveToPosition(new Vector3(0, curPos), false);
        }
    }


	/// <summary>
	/// Reports creation only when the base view is created and isUpdateClipping is true.
	/// </summary>
	public override bool CheckCreated ()
	{
		return base.CheckCreated () && isUpdateClipping;
	}

	/// <summary>
	/// Waits one frame to update the panel anchors and reset the scroll position. It then waits
	/// another frame and rounds the clip region's width and height down.
	/// </summary>
	IEnumerator modifyPanelClipping ()
	{
		yield return new WaitForEndOfFrame ();
		CardSelectorView.gameObject.GetComponent<UIPanel> ().UpdateAnchors ();
		UIScrollView scrollView = CardSelectorView.gameObject.GetComponent<UIScrollView> ();
		scrollView.ResetPosition ();

		yield return new WaitForEndOfFrame ();
		Vector4 clipping = scrollView.panel.baseClipRegion;
		// In NGUI's baseClipRegion, z is the width and w is the height. Flooring turns a width of
		// 640.7 into 640.
		clipping.w = Mathf.Floor (clipping.w);
		clipping.z = Mathf.Floor (clipping.z);
		scrollView.panel.baseClipRegion = clipping;

		isUpdateClipping = true;
	}

	/// <summary>
	/// Maps the mode to a UI text entry, and several modes share one entry. Modes with no case
	/// here, such as EvolveMaterial, give a null title.
	/// </summary>
	public override string Title {
		get {
			string title = null;
			switch (type) {
				case CardListType.Default:
					title = ConstDataUtil.GetUIText (TEXT_DEFAULT_TITLE);
					break;
				case CardListType.Select:
					title = ConstDataUtil.GetUIText (TEXT_SELECT_TITLE);
					break;
				case CardListType.Sell:
					title = ConstDataUtil.GetUIText (TEXT_SELL_TITLE);
					break;
				case CardListType.Fusion:
					title = ConstDataUtil.GetUIText (TEXT_FUSION_TITLE);
					break;
				case CardListType.Strngthen:
					title = ConstDataUtil.GetUIText (TEXT_STRENGTHEN_TITLE);
					break;
				case CardListType.Agent:
					title = ConstDataUtil.GetUIText (TEXT_AGENT_TITLE);
					break;
				case CardListType.ChangeSkill:
					title = ConstDataUtil.GetUIText (TEXT_SELECT_TITLE);
					break;
				case CardListType.AssignSkill:
					title = ConstDataUtil.GetUIText (TEXT_SELECT_TITLE);
					break;
				case CardListType.FusionMaterial:
					title = ConstDataUtil.GetUIText (TEXT_SELECT_TITLE);
					break;
				case CardListType.Evolve:
					title = ConstDataUtil.GetUIText (TEXT_EVOLVE_TITLE);
					break;
			}
			return title;
		}
	}

	void OnDestroy ()
	{
		ModuleBase<CardModule>.Instance.OnCardListUpdated -= CardListUpdatedHandler;
	}

	/// <summary>
	/// Reloads the list whenever CardModule reports a change, so it stays current while open.
	/// </summary>
	void CardListUpdatedHandler (List<CardItem> cardList)
	{
		UpdateCardList ();
	}

	/// <summary>
	/// Stores the mode and hides the info panel and the three buttons through Clean. The mode's
	/// setter then shows what it needs. Four modes (ChangeSkill, AssignSkill, FusionMaterial,
	/// EvolveMaterial) reuse SelectState.
	/// </summary>
	void UpdateState (CardListType type)
	{
		this.type = type;
		Clean ();

		switch (type) {
			case CardListType.Default:
				DefaultState ();
				break;
			case CardListType.Select:
				SelectState ();
				break;
			case CardListType.Sell:
				SellState ();
				break;
			case CardListType.Fusion:
				FusionState ();
				break;
            case CardListType.Evolve:
                EvolveState();
                break;
			case CardListType.Agent:
				AgentState ();
				break;
			case CardListType.Strngthen:
				StrengthenState ();
				break;
			case CardListType.ChangeSkill:
				SelectState ();
				break;
			case CardListType.AssignSkill:
				SelectState ();
				break;
			case CardListType.FusionMaterial:
				SelectState ();
				break;
            case CardListType.EvolveMaterial:
                SelectState();
                break;
		}

		// Syncs the confirm button and info text with the current selection. In a navigating mode,
		// an existing selection opens the next page at once.
		SelectionChangeHandler (CardSelectorView.SelectedList);
	}

	void Clean ()
	{
		NGUITools.SetActive (InfoField.transform.parent.gameObject, false);
		NGUITools.SetActive (ConfirmBtn.gameObject, false);
		NGUITools.SetActive (SellBtn.gameObject, false);
		NGUITools.SetActive (CleanSelectionBtn.gameObject, false);
	}

	/// <summary>
	/// Default, Fusion, Evolve and Strngthen store the scroll offset and open their detail page
	/// with the first selected card. Sell shows the price total. Agent enables confirm only for a
	/// card that is not already the player's agent. The remaining modes enable confirm when
	/// anything is selected and set InfoField from GetSelectInfo.
	/// </summary>
	void SelectionChangeHandler (List<CardItem> selectedList)
	{
		switch (type) {
		case CardListType.Default:
			if (selectedList.Count > 0) {

                Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
				Singleton<UIManager>.Instance.OpenNextPage (UIName.MyCardDetail, selectedList [0]);
			}
			break;
		case CardListType.Select:
			ConfirmBtn.isEnabled = selectedList.Count > 0;
			InfoField.text = GetSelectInfo (selectedList);
			break;
		case CardListType.Sell:
			InfoField.text = GetSellInfo (selectedList);
			break;
		case CardListType.Fusion:
			if (selectedList.Count > 0) {
                Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
				Singleton<UIManager>.Instance.OpenNextPage (UIName.CardFusion, selectedList [0]);
			}
			break;
        case CardListType.Evolve:
            if (selectedList.Count > 0)
            {
                Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardEvolve, selectedList [0]);
            }
            break;
		case CardListType.Agent:
			ConfirmBtn.isEnabled = selectedList.Count > 0 && !selectedList [0].IsPlayerAgent ();
			break;
		case CardListType.ChangeSkill:
			ConfirmBtn.isEnabled = selectedList.Count > 0;
			InfoField.text = GetSelectInfo (selectedList);
			break;
		case CardListType.AssignSkill:
			ConfirmBtn.isEnabled = selectedList.Count > 0;
			InfoField.text = GetSelectInfo (selectedList);
			break;
		case CardListType.Strngthen:
			if (selectedList.Count > 0) {

                Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
				Singleton<UIManager>.Instance.OpenNextPage (UIName.CardStrengthen, selectedList [0]);
			}
			break;
		case CardListType.FusionMaterial:
			ConfirmBtn.isEnabled = selectedList.Count > 0;
			InfoField.text = GetSelectInfo (selectedList);
			break;
        case CardListType.EvolveMaterial:
            ConfirmBtn.isEnabled = selectedList.Count > 0;
            InfoField.text = GetSelectInfo(selectedList);
            break;
		}
	}

	/// <summary>
	/// Null gives an empty string, which SellState uses for a blank starting display. Otherwise it
	/// returns the price total as text.
	/// </summary>
	string GetSellInfo (List<CardItem> dataList)
	{
		if (dataList == null) {
			return string.Empty;
		}
		return GetSelectionPrice (dataList).ToString ();
	}

	/// <summary>
	/// Sums the Price of each card, so prices 100 and 250 give 350.
	/// </summary>
	int GetSelectionPrice (List<CardItem> dataList)
	{
		int money = 0;
		for (int i = 0, count = dataList.Count; i < count; i++) {
			money += dataList [i].Price;
		}
		return money;
	}

	/// <summary>
	/// Returns an empty string whatever the list holds, so the select modes leave InfoField blank.
	/// </summary>
	string GetSelectInfo (List<CardItem> cardItems)
	{
		return string.Empty;
	}

	void SortSelectionChangedHandler (MenuData item)
	{	
		// The menu data must be a boxed int, since unboxing to int fails for any other boxed type.
		CardSelectorView.SortType = (int)item.Data;
	}

	void FilterSelectionChangedHandler (MenuData item)
	{
		// The menu data must be a boxed byte, which is then converted to RoleType.
		CardSelectorView.RoleFilter = (DivinaMProtocol.RoleType)(byte)item.Data;
	}

	/// <summary>
	/// Returns to the previous page with an empty card array.
	/// </summary>
	private void SelectRemoveHandler (CardItem item)
	{
		Singleton<UIManager>.Instance.OpenPrevPage (new CardItem[0]);
	}


	/// <summary>
	/// Refreshes the card states, fills the counter text with the current and maximum card counts,
	/// and gives the selector the module's card list.
	/// </summary>
	void UpdateCardList ()
	{
		ModuleBase<CardModule>.Instance.UpdateAllCardState ();
        CardNumField.UpdateText(new object[] { ModuleBase<CardModule>.Instance.CardNum, ModuleBase<CardModule>.Instance.MaxCardNum });
		CardSelectorView.DataProvider = ModuleBase<CardModule>.Instance.CardList;
	}

	/// <summary>
	/// Applies the caller's option and sets the switch label. The hidden buttons repeat what Clean
	/// already did.
	/// </summary>
	void DefaultState ()
	{
		ResetToDefaultOption ();
		NGUITools.SetActive (SellBtn.gameObject, false);
		NGUITools.SetActive (CleanSelectionBtn.gameObject, false);
		NGUITools.SetActive (ConfirmBtn.gameObject, false);
		SellSwitchField.text = ConstDataUtil.GetUIText (495);
	}

	/// <summary>
	/// Shows confirm for returning a selection. The info panel stays hidden even though
	/// SelectionChangeHandler writes InfoField text.
	/// </summary>
	void SelectState ()
	{
		ResetToDefaultOption ();
		CardSelectorView.UseSelectEffect = true;
		NGUITools.SetActive (ConfirmBtn.gameObject, true);
		NGUITools.SetActive (InfoField.transform.parent.gameObject, false);
		
	}

	/// <summary>
	/// Uses its own option, with the lock, party and agent checks on, instead of lastOption. It
	/// allows multi-select up to a configured maximum, shows the sell and clear buttons, and starts
	/// the price display blank.
	/// </summary>
	void SellState ()
	{
		CardSelectorOption option = new CardSelectorOption ();
		option.CheckLock = true;
		option.CheckParty = true;
		option.CheckAgent = true;
		CardSelectorView.UseSelectEffect = true;
		CardSelectorView.AllowMultiSelect = true;
		CardSelectorView.MaxSelectedNum = ConstDataUtil.GetIVariable (112);
		CardSelectorView.Option = option;
		NGUITools.SetActive (SellBtn.gameObject, true);
		NGUITools.SetActive (CleanSelectionBtn.gameObject, true);
		NGUITools.SetActive (ConfirmBtn.gameObject, false);
		SellSwitchField.text = ConstDataUtil.GetUIText (497);
		NGUITools.SetActive (InfoField.transform.parent.gameObject, true);
		InfoField.text = GetSellInfo (null);
	}

    /// <summary>
    /// Single-select mode with no buttons. Selecting a card opens the fusion page, and the option
    /// excludes max-level cards.
    /// </summary>
    void FusionState()
    {
        CardSelectorOption option = new CardSelectorOption();
        option.CheckLock = false;
        option.CheckParty = false;
        option.CheckAgent = false;
        option.CheckCost = false;
        option.isExcludeMaxLevel = true;
        option.isExcludeMaxRare = false;
        CardSelectorView.UseSelectEffect = false;
        CardSelectorView.AllowMultiSelect = false;
        CardSelectorView.MaxSelectedNum = 1;
        CardSelectorView.Option = option;
        NGUITools.SetActive(SellBtn.gameObject, false);
        NGUITools.SetActive(CleanSelectionBtn.gameObject, false);
        NGUITools.SetActive(ConfirmBtn.gameObject, false);
        NGUITools.SetActive(InfoField.transform.parent.gameObject, false);
    }

	/// <summary>
	/// Same as FusionState, except the option excludes max-rarity cards instead of max-level ones.
	/// </summary>
	void EvolveState ()
	{
        CardSelectorOption option = new CardSelectorOption();
        option.CheckLock = false;
        option.CheckParty = false;
        option.CheckAgent = false;
        option.isExcludeMaxLevel = false;
        option.isExcludeMaxRare = true;
		CardSelectorView.UseSelectEffect = false;
		CardSelectorView.AllowMultiSelect = false;
		CardSelectorView.MaxSelectedNum = 1;
		CardSelectorView.Option = option;
		NGUITools.SetActive (SellBtn.gameObject, false);
		NGUITools.SetActive (CleanSelectionBtn.gameObject, false);
		NGUITools.SetActive (ConfirmBtn.gameObject, false);
		NGUITools.SetActive (InfoField.transform.parent.gameObject, false);
	}

	/// <summary>
	/// Same single-select layout with no level or rarity exclusion.
	/// </summary>
	void StrengthenState ()
	{
        CardSelectorOption option = new CardSelectorOption();
        option.CheckLock = false;
        option.CheckParty = false;
        option.CheckAgent = false;
        option.isExcludeMaxLevel = false;
        option.isExcludeMaxRare = false;
		CardSelectorView.UseSelectEffect = false;
		CardSelectorView.AllowMultiSelect = false;
		CardSelectorView.MaxSelectedNum = 1;
		CardSelectorView.Option = option;
		NGUITools.SetActive (SellBtn.gameObject, false);
		NGUITools.SetActive (CleanSelectionBtn.gameObject, false);
		NGUITools.SetActive (ConfirmBtn.gameObject, false);
		NGUITools.SetActive (InfoField.transform.parent.gameObject, false);
	}

	/// <summary>
	/// Confirm starts disabled until SelectionChangeHandler approves a card.
	/// </summary>
	void AgentState ()
	{
		ResetToDefaultOption ();
		CardSelectorView.UseSelectEffect = true;
		NGUITools.SetActive (ConfirmBtn.gameObject, true);
		ConfirmBtn.isEnabled = false;
		CardSelectorView.DataProvider = ModuleBase<CardModule>.Instance.CardList;
	}

	/// <summary>
	/// Uses the caller's CardPanelOption as the selector option, so its checks apply. Multi-select
	/// is enabled only when MaxSelectedNum is above 1, so the default of 1 gives single selection.
	/// </summary>
	void ResetToDefaultOption ()
	{
		CardSelectorView.Option = lastOption;
		CardSelectorView.AllowMultiSelect = lastOption.MaxSelectedNum > 1;
		CardSelectorView.MaxSelectedNum = lastOption.MaxSelectedNum;
		CardSelectorView.UseSelectEffect = false;
	}

	/// <summary>
	/// Records the current scroll offset for this screen.
	/// </summary>
	void OnLongPressHandler (CardItem data)
	{
        Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, CardSelectorView.NowRelatePosition.y);
	}

	/// <summary>
	/// Toggles the card's lock by sending the opposite of its current CardProtected value. A null
	/// card is ignored.
	/// </summary>
	void OnLockClickHandler (CardItem data)
	{
		if (data == null) {
			return;
		}
		ModuleBase<CardModule>.Instance.CommandLockCard (data.UniqueID, !data.CardProtected);
	}

    /// <summary>
    /// objInfoChip is hidden in Awake.
    /// </summary>
    public GameObject objInfoMoney;
    public GameObject objInfoChip;
    public UILabel labelChip;
}

/// <summary>
/// Describes how the panel should open: its mode, and cards given by unique ID. OnShow resolves the
/// IDs against the loaded card list.
/// </summary>
public class CardPanelOption : CardSelectorOption
{
	public CardListType Type;
	public long RemoveTarget;
	public long ExcludeCostTarget;
	/// <summary>
	/// Card IDs reselected on show. In sell mode, OnHideLater overwrites them with the current
	/// selection.
	/// </summary>
	public List<long> SelectedList;
	public List<long> ExcludeList;
	public long moveToTarget;
	public float moveToTargetPosition;
	/// <summary>
	/// Default 1 means single selection. Any value above 1 turns on multi-select in
	/// ResetToDefaultOption.
	/// </summary>
	public int MaxSelectedNum = 1;
}
