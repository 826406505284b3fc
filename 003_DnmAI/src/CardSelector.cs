/*
 * Filters, sorts and enables the cards a player can pick from a list, all driven by a
 * CardSelectorOption. UpdateListView builds the visible list from the source: it always keeps the
 * remove target, then drops cards by role, lock, party, upgrade, evolution, agent, the exclusion
 * list and the Show criteria. SortList orders that list in place with a comparison chosen by
 * sortType. Redraw then walks the item renderers and greys out cards that fail the option's Check
 * rules, recording the first rule that failed. Setting RoleFilter flags the list for rebuilding
 * and invalidates the view.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;

public class CardSelector : SelectorBase<CardItem, CardSelectorOption>
{
	/// <summary>
	/// Role value that turns role filtering off in UpdateListView; any other RoleFilter keeps only
	/// cards whose Role equals it exactly.
	/// </summary>
	private const RoleType ALL_ROLES = (RoleType)15;
	/// <summary>
	/// Identity value that, when AllowMultiPurpose is set, lets a card skip the ShowID, ShowRole,
	/// ShowIntensity and ShowMagicArea match in UpdateListView.
	/// </summary>
	private const int MULTI_PURPOSE_IDENTITY = 5;

	/// <summary>
	/// Card whose cost Redraw subtracts from the selected party's cost, so each candidate is judged
	/// against the party without this card.
	/// </summary>
	public CardItem ExcludeCostTarget;

	private RoleType roleFilter;

	public RoleType RoleFilter
	{
		get { return roleFilter; }
		set
		{
			// Assigning the current value returns early and skips the list rebuild.
			if (roleFilter == value) { return; }

			roleFilter = value;
			// Sets the list-update flag before Invalidate so the refresh that follows applies the
			// new role.
			isUpdateList = true;
			Invalidate(false);
		}
	}

	public CardItem FindCardItemByUID(long uid)
	{
		// A zero or negative uid counts as not found without a scan; otherwise a linear scan
		// returns the first card with that UniqueID, or null.
		if (sourceDataProvider == null || uid <= 0) { return null; }

		foreach (CardItem item in sourceDataProvider)
		{
			if (item.UniqueID == uid) { return item; }
		}

		return null;
	}

	protected override void Redraw()
	{
		base.Redraw();

		PartyItem selectedParty = ModuleBase<PartyModule>.Instance.SelectedParty;
		// With no selected party, the starting cost is 0.
		int allPartyCost = (selectedParty != null ? selectedParty.Cost : 0);

		// Example: party cost 40, excluded card cost 12 and MaxCost 50 give 28. A card costing 20
		// gives 48, which is within 50, so it stays enabled; a card costing 25 gives 53 and is
		// disabled with reason Cost.
		if (ExcludeCostTarget != null) { allPartyCost -= ExcludeCostTarget.Cost; }

		// The player's MaxCost is the ceiling that each candidate's added cost is tested against.
		int remindPartyCost = ModuleBase<PlayerDataModule>.Instance.MaxCost;

		foreach (CardItemRenderer itemRenderer in itemRendererList)
		{
			CardItem itemData = (itemRenderer.Data as CardItem);

			bool isEnabled = true;

			// The remove target, non-card data or a missing option leave the renderer enabled, and
			// its previous DisableReason is left unchanged.
			if (itemRenderer.IsRemoveTarget || itemData == null || option == null)
			{
				itemRenderer.IsEnabled = isEnabled;
				continue;
			}

			CardItemRenderer.Disable_Reason disableReason = CardItemRenderer.Disable_Reason.None;
			// Each check runs only if every earlier one passed, so DisableReason names the first
			// rule that failed, and reordering the checks changes which reason is shown.
			if (isEnabled && option.CheckCost)
			{
				isEnabled = (allPartyCost + itemData.Cost <= remindPartyCost);
				if (!isEnabled) { disableReason = CardItemRenderer.Disable_Reason.Cost; }
			}

			if (isEnabled && option.CheckEvolution)
			{
				isEnabled = itemData.CanEvolution;
				if (!isEnabled) { disableReason = CardItemRenderer.Disable_Reason.Evolution; }
			}

			if (isEnabled && option.CheckLock)
			{
				isEnabled = !itemData.CardProtected;
				if (!isEnabled) { disableReason = CardItemRenderer.Disable_Reason.Lock; }
			}

			if (isEnabled && option.CheckParty)
			{
				// Cards in either the main or the sub party fail this check.
				isEnabled = (itemData.State != CardState.MAIN_PARTY && itemData.State != CardState.SUB_PARTY);
				if (!isEnabled) { disableReason = CardItemRenderer.Disable_Reason.Party; }
			}

			if (isEnabled && option.CheckAgent)
			{
				isEnabled = !itemData.IsPlayerAgent();
				if (!isEnabled) { disableReason = CardItemRenderer.Disable_Reason.Agent; }
			}

			itemRenderer.DisableReason = disableReason;
			itemRenderer.IsEnabled = isEnabled;
		}
	}

	protected override List<CardItem> UpdateListView(List<CardItem> source)
	{
		List<CardItem> resultList = new List<CardItem>();

		if (source != null)
		{
			foreach (CardItem item in source)
			{
				// The remove target is kept ahead of every filter, so it stays in the list even
				// when it no longer matches.
				if (item.Equals(removeTarget))
				{
					resultList.Add(item);
					continue;
				}

				if (roleFilter != ALL_ROLES && roleFilter != item.Role)
				{
					continue;
				}

				if (option.IsExcludeLock && item.CardProtected)
				{
					continue;
				}

				// IsExcludeParty drops both main and sub party cards, while IsExcludeMainParty
				// below drops only main party cards.
				if (option.IsExcludeParty && (item.State == CardState.MAIN_PARTY || item.State == CardState.SUB_PARTY))
				{
					continue;
				}

				if (option.IsExcludeMainParty && item.State == CardState.MAIN_PARTY)
				{
					continue;
				}

				if (option.isExcludeMaxLevel && (!item.CanUpgrade))
				{
					continue;
				}

				if (option.isExcludeMaxRare && (!item.CanEvolution))
				{
					continue;
				}

				if (option.IsExcludeAgent && (item.IsPlayerAgent()))
				{
					continue;
				}

				if (ExcludeList != null && ExcludeList.Contains(item))
				{
					continue;
				}

				// With AllowMultiPurpose set, cards of the multi-purpose identity bypass the Show
				// criteria entirely.
				if (option.AllowMultiPurpose && item.Data.n_IDENTITY == MULTI_PURPOSE_IDENTITY)
				{
					// pass
				}
				else if (option.ShowID > 0 || option.ShowRole > 0 || option.ShowIntensity > 0 || option.ShowMagicArea > 0)
				{
					// A card passes if it matches at least one Show field that is positive, and
					// fields of 0 or less are ignored. Example: ShowRole 2 with ShowIntensity 4
					// keeps a card with identity 2 or with intensity 4.
					bool isMatched = (option.ShowID > 0 && item.CardID == option.ShowID)
						|| (option.ShowRole > 0 && item.Data.n_IDENTITY == option.ShowRole)
						|| (option.ShowIntensity > 0 && item.Data.n_INTENSITY == option.ShowIntensity)
						|| (option.ShowMagicArea > 0 && item.MagicField == option.ShowMagicArea);
					if (!isMatched) { continue; }
				}

				resultList.Add(item);
			}
		}

		return resultList;
	}

	protected override void SortList()
	{
		Comparison<CardItem> sortFunc = null;

		// A sort type that is not listed leaves sortFunc null, and the list keeps its current
		// order.
		switch((CardSortType)sortType)
		{
			case CardSortType.ATTACK:
				sortFunc = SortByAttack;
				break;
			case CardSortType.COST:
				sortFunc = SortByCost;
				break;
			case CardSortType.DEFENCE:
				sortFunc = SortByDefence;
				break;
			case CardSortType.HP:
				sortFunc = SortByHP;
				break;
			case CardSortType.LEVEL:
				sortFunc = SortByLevel;
				break;
			case CardSortType.NO:
				sortFunc = SortByNo;
				break;
			case CardSortType.RARE:
				sortFunc = SortByIntensity;
				break;
			case CardSortType.TYPE:
				sortFunc = SortByType;
				break;
			case CardSortType.ATTRIBUTE:
				sortFunc = SortByAttribute;
				break;
		}

		if (sortFunc != null)
		{
			// Sorts the base dataProvider in place, treating it as a List<CardItem>.
			List<CardItem> resultList = dataProvider as List<CardItem>;
			resultList.Sort(sortFunc);
		}
	}

	/// <summary>
	/// Orders by State in descending order, so cards with a higher state value come first.
	/// </summary>
	private int SortByState(CardItem itemA, CardItem itemB)
	{
		return itemB.State.CompareTo(itemA.State);
	}

	/// <summary>
	/// Orders by card ID in ascending order; every sort chain uses it as the last tie-breaker.
	/// </summary>
	private int SortByCardID(CardItem itemA, CardItem itemB)
	{
		return itemA.CardID.CompareTo(itemB.CardID);
	}

	/// <summary>
	/// Puts the remove target before every other card; two cards with the same UniqueID compare
	/// equal.
	/// </summary>
	private int SortByRemoveTarget(CardItem itemA, CardItem itemB)
	{
		if (itemA.UniqueID == itemB.UniqueID) { return 0; }

		if (itemA.Equals(removeTarget)) { return -1; }
		if (itemB.Equals(removeTarget)) { return 1; }

		return 0;
	}

	/// <summary>
	/// The chain is: remove target first, then party state unless party cards are excluded, then
	/// attack in descending order, then card ID. The other Sort methods follow the same chain with
	/// their own key.
	/// </summary>
	private int SortByAttack(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			resultValue = itemB.Attack.CompareTo(itemA.Attack);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByCost(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0)
		{
			// Unlike the other sorts, cost sorting skips the state step, so party cards are mixed
			// with the rest by cost alone.
			resultValue = itemB.Cost.CompareTo(itemA.Cost);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByDefence(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			resultValue = itemB.Defence.CompareTo(itemA.Defence);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByHP(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			resultValue = itemB.HealthPoint.CompareTo(itemA.HealthPoint);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByLevel(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			resultValue = itemB.Level.CompareTo(itemA.Level);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByNo(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			// Orders by UniqueID in ascending order.
			resultValue = itemA.UniqueID.CompareTo(itemB.UniqueID);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByIntensity(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			// Orders by intensity from the card data, highest first.
			resultValue = itemB.Data.n_INTENSITY.CompareTo(itemA.Data.n_INTENSITY);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByType(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			// Orders by Role in ascending order, unlike the stat keys, which sort in descending
			// order.
			resultValue = itemA.Role.CompareTo(itemB.Role);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}

	private int SortByAttribute(CardItem itemA, CardItem itemB)
	{
		int resultValue = 0;

		if (removeTarget != null) { resultValue = SortByRemoveTarget(itemA, itemB); }

		if (resultValue == 0 && !option.IsExcludeParty)
		{
			resultValue = SortByState(itemA, itemB);
		}

		if (resultValue == 0)
		{
			// Orders by MagicField in ascending order.
			resultValue = itemA.MagicField.CompareTo(itemB.MagicField);
		}

		if (resultValue == 0)
		{
			resultValue = SortByCardID(itemA, itemB);
		}

		return resultValue;
	}
}
