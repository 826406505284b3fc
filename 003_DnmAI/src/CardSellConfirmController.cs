/*
 * Confirms the sale of a list of cards. OnShow takes a List<CardItem>, shows the sum of their
 * prices and turns off long-press player info on each card, and OnShowLater binds the same list to
 * the grid. Confirming asks DNMTools for cards that need a warning; if there are any, a warning
 * popup opens and its confirm callback performs the sale, otherwise the sale runs at once. Selling
 * and cancelling both clear the grid's data before closing.
 */
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;

public class CardSellConfirmController : UIViewContainer
{
	#region property
	public UIItemList CardItems;
	public UIButton confirmSoldButton;
	public UIButton cancelSoldButton;
	public UILabel  labelTotalSellPrice;
	public GameObject groupObject;

	List<CardItem> dataList;
	public GameObject objInfoMoney;
	public GameObject objInfoChip;
	public UISprite spriteBackground;
	public UILabel labelChip;
	
	[SerializeField]
	public int iPanelIdentify = 0;
	public override string Title
	{
		get { return string.Empty; }
	}
	#endregion

	#region life cycle   
	/// <summary>
	/// Nothing is bound until OnShow has received a list. Clean runs before rebinding so renderers
	/// from an earlier list do not remain.
	/// </summary>
	protected override void OnShowLater()
	{
		if (dataList == null)
		{
			return;
		}
		
		CardItems.Clean();
		CardItems.DataProvider = dataList;
		CardItems.Invalidate(true);
		CardItems.Refresh(true);
	}
	
	protected override void OnHide()
	{
		CardItems.DataProvider = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		CardItems.IsDragable = false;

		UIEventListener.Get(confirmSoldButton.gameObject).onClick += OnConfirmSoldButton;
		UIEventListener.Get(cancelSoldButton.gameObject).onClick += OnCancelSoldButton;
		
	}
	
	protected override void OnShow (object info)
	{
		if (info == null)
		{
			return;
		}
		
		dataList = (info as List<CardItem>);

		// The label shows the plain sum of every card's Price.
		labelTotalSellPrice.text =  GetSelectionPrice(dataList).ToString ();
        SetShowLongPressPlayerInfo(dataList);

		groupObject.SetActive(true);
		NGUITools.SetActive(objInfoChip,false);
		
	}

	
	#region string : button handler
	/// <summary>
	/// The sale uses the list bound to the grid, which is the list received in OnShow.
	/// </summary>
	void OnConfirmSoldButton(GameObject button)
	{
		List<CardItem> soldList = (CardItems.DataProvider as List<CardItem>);

		// Any card returned here sends the player through the warning popup instead of selling
		// straight away.
		List<CardItem> highLevelList = DNMTools.FindWarningCardOrItem<CardItem>(soldList);

		if (highLevelList.Count > 0)
		{
			HighLevelCardOrItemWarningSubPanelController.Data param = new HighLevelCardOrItemWarningSubPanelController.Data()
			{				
				ResultListData = highLevelList.ConvertAll(x=> (object)x),
				OnConfirmButtonClicked = OnSoldWarningFinished,
			};

			Singleton<UIManager>.Instance.Popup(UIName.HighLevelCardOrItemWarning, param, false, false, false);
		}
		else
		{
			DoSoldOut();	
		}		        
	}

	// HighLevelCardOrItemWarningSubPanelController Callback
	void OnSoldWarningFinished(UIView view)
	{
		DoSoldOut();	
	}

	void DoSoldOut()
	{
		// CommandSell gets the bound list before the grid's data is cleared.
		ModuleBase<CardModule>.Instance.CommandSell (CardItems.DataProvider as List<CardItem> );
		CardItems.DataProvider = null;
		Singleton<UIManager>.Instance.Close(this, false);       
	}

	void OnCancelSoldButton(GameObject button)
	{
		CardItems.DataProvider = null;
		Singleton<UIManager>.Instance.Close(this, false);
	}

	#endregion


	/// <summary>
	/// Adds up Price over the list; an empty list gives 0.
	/// </summary>
	int GetSelectionPrice(List<CardItem> dataList)
	{
		int sellMoneyNum = 0;
		int dataLength = dataList.Count;
		for (int i = 0; i < dataLength; i++)
		{
			int price =  dataList[i].Price;
			
			sellMoneyNum = sellMoneyNum + price;

		}
		return sellMoneyNum;
	}

    /// <summary>
    /// Null entries are skipped; the flag is cleared on each remaining card while it is in this
    /// confirmation list.
    /// </summary>
    private void SetShowLongPressPlayerInfo(List<CardItem> dataList)
    {
        foreach (var item in dataList)
        {
            if (item != null)
            {
                item.LongPressToShowPlayerInfo = false;
            }
        }
    }

    #endregion
}
