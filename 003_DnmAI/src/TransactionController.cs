/*
 * Shows the trades the player can make now and opens detail popups for what a trade needs or
 * yields. Each refresh builds display entries by joining the server's transactable list from
 * TerritoryModule with rows of the TRANSACTION table. It then sorts them by end time and hands
 * them to the list view. TerritoryModule events drive the view once it is awake: a count change
 * rebuilds the list, and a change that carries a TransactionRes opens the success popup. The
 * detail click handlers pick one condition or the product from an entry and route it to a popup
 * chosen by its exchange type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Common;
using DivinaMProtocol.Common;
using DivinaMProtocol.Card;
using DivinaMProtocol.Territory;

public class TransactionController : UIViewContainer
{
	// Item List
	public UIItemList listView;
	
	// Info Chip
	public GameObject objInfoChip;
	public UILabel labelChip;
	
	public override string Title {
		get {
			return ConstDataUtil.GetUIText(918);
		}
	}
	
	protected override void Awake ()
	{
		// Subscribed before base.Awake. OnUpdateListView rebuilds the whole list, and
		// OnShowSuccessMessage ignores any payload that is not a TransactionRes.
		ModuleBase<TerritoryModule>.Instance.NotifyCountChangedEvent += OnUpdateListView;
		ModuleBase<TerritoryModule>.Instance.NotifyCountChangedEventWithObject += OnShowSuccessMessage;
		ModuleBase<CardModule>.Instance.UpdateAllCardState ();
		base.Awake ();
	}
	
	protected override void OnShow (object info)
	{
		// The list is rebuilt on every show, so it picks up the transactable list the module holds
		// at that moment.
		OnUpdateListView();
	}
	
	public void OnShowSuccessMessage(object data)
	{
		TransactionRes response = data as TransactionRes;
		if (response == null)
		{
			return;
		}
		Singleton<UIManager>.Instance.Popup(UIName.TransactionSuccess, data, true, false, false);
	}
	
	public void OnUpdateListView()
	{
		List<DivinaMProtocol.Common.TransactionCacheData> list = GetDisplayTradeItemListEx ();
		// The negated comparison gives descending order, so an entry ending at 200 comes before
		// one ending at 100. The value compared is the server end time written into each entry,
		// not the table value.
		list.Sort(delegate (TransactionCacheData x, TransactionCacheData y) {
			return -(x.ExchangableEndTime.CompareTo(y.ExchangableEndTime));
		});
		SetListViewEx(list);
		// The info chip is hidden after every rebuild.
		NGUITools.SetActive (objInfoChip, false);
	}
	
	private void SetListViewEx(List<DivinaMProtocol.Common.TransactionCacheData> list)
	{
		// Without an assigned list view, the built list is simply dropped.
		if (listView != null)
		{
			listView.DataProvider = list;
			listView.Invalidate (true);
			listView.Refresh (true);
		}
	}
	
	/// <summary>
	/// Each server TransactionInfo is matched to a TRANSACTION row by its m_iTransactionGroupID,
	/// and entries with no matching row are skipped. A null or empty server list yields an empty
	/// list.
	/// </summary>
	private List<DivinaMProtocol.Common.TransactionCacheData> GetDisplayTradeItemListEx()
	{
		List<DivinaMProtocol.Common.TransactionCacheData> list = new List<DivinaMProtocol.Common.TransactionCacheData>();
		DataTable table = ConstDataReader.Instance.GetTable("TRANSACTION");
		if (table == null)
		{
			Debug.Log("Load TRANSACTION Table Failed");
			return null;
		}
		
		List<TransactionInfo> serverData = ModuleBase<TerritoryModule>.Instance.GetTransactableList();
		if (serverData != null)
		{
			foreach (var data in serverData)
			{
				DivinaMProtocol.Common.TransactionCacheData tcdata = new DivinaMProtocol.Common.TransactionCacheData();
				TRANSACTION tRow = new TRANSACTION();
				tRow = table.GetRow<TRANSACTION>(data.m_iTransactionGroupID);
				if (tRow == null)
				{
					continue;
				}
				tcdata.m_ID = tRow.n_ID;
				tcdata.m_GroupID = tRow.n_GROUP;
				tcdata.m_OpenType = (short)tRow.n_OPENTYPE;
				tcdata.m_Stage = tRow.n_STAGENAME;
				tcdata.ExchangableMaxTimes = (short)tRow.n_EXCHANGEMAX;
				tcdata.ExchangableStartTime = tRow.n_EXCHANGESTART;
				tcdata.ExchangableEndTime = tRow.n_EXCHANGEEND;

				tcdata.m_ProductItem.m_ExchangeType = (short)tRow.n_EXCHANGETYPE;
				tcdata.m_ProductItem.m_ExchangeItem = tRow.n_EXCHANGE;
				tcdata.m_ProductItem.m_ExchangeNumber = tRow.n_EXCHANGENUMBER;
				
				// Up to three need columns become conditions, each added only when its type is
				// above zero. The list is compacted: if need 2 has type 0 and need 3 is set, need
				// 3 ends up at index 1.
				TransactionCondition transaction = new TransactionCondition();				
				
				transaction.m_ExchangeType = (short)tRow.n_NEEDTYPE1;
				transaction.m_ExchangeItem = tRow.n_NEED1;
				transaction.m_ExchangeNumber = tRow.n_NEEDNUMBER1;
				if (transaction.m_ExchangeType > 0)
				{
					tcdata.m_ListTransactions.Add(transaction);
				}
				
				TransactionCondition transaction2 = new TransactionCondition();
				transaction2.m_ExchangeType = (short)tRow.n_NEEDTYPE2;
				transaction2.m_ExchangeItem = tRow.n_NEED2;
				transaction2.m_ExchangeNumber = tRow.n_NEEDNUMBER2;
				if (transaction2.m_ExchangeType > 0)
				{
					tcdata.m_ListTransactions.Add(transaction2);
				}
				
				TransactionCondition transaction3 = new TransactionCondition();
				transaction3.m_ExchangeType = (short)tRow.n_NEEDTYPE3;
				transaction3.m_ExchangeItem = tRow.n_NEED3;
				transaction3.m_ExchangeNumber = tRow.n_NEEDNUMBER3;
				if (transaction3.m_ExchangeType > 0)
				{
					tcdata.m_ListTransactions.Add(transaction3);
				}
				
				// The remaining count is the table maximum minus the server's exchanged count, so
				// 5 and 2 give 3. A -1 on either side leaves the table maximum unchanged.
				if(tcdata.ExchangableMaxTimes != -1 && data.m_iExchangedTimes != -1)
				{
					tcdata.ExchangableMaxTimes -= (short)data.m_iExchangedTimes;
				}
				// The server's end time replaces the table end time, and the sort in
				// OnUpdateListView uses this value.
				tcdata.ExchangableEndTime = data.m_iEndTime;
				
				list.Add(tcdata);
			}
		}
		return list;
	}
	
	/// <summary>
	/// Item and fragment ids go through ConstDataUtil.FullToHalf before lookup, while card ids are
	/// used as given. Gold and Diamond conditions open no popup.
	/// </summary>
	private void PopOutDetailWindow(TransactionCondition conditionObj)
	{
		if(conditionObj == null)
		{
			return;
		}
		if(conditionObj.m_ExchangeType == (short)DivinaMProtocol.ExchangeType.Item)
		{
			ItemInfo iteminfo = new ItemInfo();
			iteminfo.m_iItemID = ConstDataUtil.FullToHalf(conditionObj.m_ExchangeItem);
			iteminfo.m_iStack = (short)conditionObj.m_ExchangeNumber;
			ITEM_DATA tableitem = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, iteminfo.m_iItemID);
			BackpackItem item = new BackpackItem(iteminfo, tableitem);
			if(item != null)
			{
				// The BackpackItem built from the table row decides whether the equipment popup or
				// the item popup opens.
				Singleton<UIManager>.Instance.Popup(item.IsEquipment()?UIName.EquipmentDetail:UIName.ItemDetail, item, false, false, false);
			}
		}
		else if(conditionObj.m_ExchangeType == (short)DivinaMProtocol.ExchangeType.Gold) // bind money
		{
		}
		else if(conditionObj.m_ExchangeType == (short)DivinaMProtocol.ExchangeType.Diamond) // money
		{
		}
		else if(conditionObj.m_ExchangeType == (short)DivinaMProtocol.ExchangeType.Card)
		{
			CardInfo cardinfo = new CardInfo();
			cardinfo.m_iCardID = conditionObj.m_ExchangeItem;
			CARD_DATA tablecard = ConstDataUtil.GetRowData<CARD_DATA>(conditionObj.m_ExchangeItem);
			CardItem item = new CardItem(cardinfo, tablecard);
			Singleton<UIManager>.Instance.Popup(UIName.SimpleCardDetail, item, false, false, false);
		}
		else if(conditionObj.m_ExchangeType == (short)DivinaMProtocol.ExchangeType.Fragment)
		{
			// A fragment is shown as the card named by the illustration row's n_EXCHANGE_ID. When
			// no row is found, nothing opens.
			IIIUSTRATIONS illustration = ConstDataUtil.GetRowData<IIIUSTRATIONS>(ConstDataTables.IIIUSTRATIONS, ConstDataUtil.FullToHalf(conditionObj.m_ExchangeItem));
			if(illustration != null)
			{
				CardInfo cardinfo = new CardInfo();
				cardinfo.m_iCardID = ConstDataUtil.FullToHalf(illustration.n_EXCHANGE_ID);
				CardItem item = CardItem.CreateCardItem(cardinfo, BaseCard.eCardType.PLAYERCARD);
				if(item != null)
				{
					Singleton<UIManager>.Instance.Popup(UIName.MyFragmentDetail, item, false, false, false);
				}
			}
		}
	}
	
	/// <summary>
	/// The three Need handlers index the compacted condition list, so Need0, Need1 and Need2 show
	/// the first, second and third present condition. Each does nothing when fewer conditions
	/// exist.
	/// </summary>
	private void OnItemDetailInfoClickNeed0(object data)
	{
		DivinaMProtocol.Common.TransactionCacheData cachedata = data as DivinaMProtocol.Common.TransactionCacheData;
		if(cachedata != null)
		{
			if(cachedata.m_ListTransactions.Count >= 1)
			{
				PopOutDetailWindow(cachedata.m_ListTransactions[0]);
			}
		}
	}
	
	private void OnItemDetailInfoClickNeed1(object data)
	{
		DivinaMProtocol.Common.TransactionCacheData cachedata = data as DivinaMProtocol.Common.TransactionCacheData;
		if(cachedata != null)
		{
			if(cachedata.m_ListTransactions.Count >= 2)
			{
				PopOutDetailWindow(cachedata.m_ListTransactions[1]);
			}
		}
	}
	
	private void OnItemDetailInfoClickNeed2(object data)
	{
		DivinaMProtocol.Common.TransactionCacheData cachedata = data as DivinaMProtocol.Common.TransactionCacheData;
		if(cachedata != null)
		{
			if(cachedata.m_ListTransactions.Count >= 3)
			{
				PopOutDetailWindow(cachedata.m_ListTransactions[2]);
			}
		}
	}
	
	/// <summary>
	/// The product is also a TransactionCondition, so it uses the same type-based popup routing.
	/// </summary>
	private void OnItemDetailInfoClickProduct(object data)
	{
		DivinaMProtocol.Common.TransactionCacheData cachedata = data as DivinaMProtocol.Common.TransactionCacheData;
		if(cachedata != null)
		{
			PopOutDetailWindow(cachedata.m_ProductItem);
		}
	}
}
