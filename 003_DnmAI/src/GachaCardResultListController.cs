/*
 * Shows gacha results as up to two pages in one list: bonus rewards first, then the main rewards,
 * with the confirm button moving between them. Show stores the GachaRes, OnShow validates the
 * fields and data, and Initial splits each result into the two CardItem lists. ShowResultList is a
 * small state machine on CurrentShowState: None shows items, Item shows cards, and Card ends. An
 * empty list skips straight to the next state. End resets the state and closes the view through
 * UIManager. Hiding or destroying the view clears both lists, the result and the list's data
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using DivinaMProtocol.Common;
using DivinaMProtocol.Gacha;

public class GachaCardResultListController : UIViewContainer
{
	public const int CardResultTitleTextNumber = 793;
	public const int ItemResultTitleTextNumber = 794;
	public const int ConfirmButtonTextNumber = 360;

	public UISprite TitleMark;
	public UILabel TitleLabel;
	public UIButton ConfirmButton;
	public UIList ResultUIList;

	private List<CardItem> CurrentCardRenderDataList;
	private List<CardItem> CurrentItemRenderDataList;
    
	private ShowState CurrentShowState { get; set; }
	
    /// <summary>
    /// Checks the inspector references in order and returns false at the first missing one, after
    /// logging it.
    /// </summary>
    private bool EditorVarsCheck()
	{
		if(TitleMark == null)
		{
			return ErrorLog("TitleMark == null");
		}

		if(TitleLabel == null)
		{
			return ErrorLog("TitleLabel == null");
		}

		if(ConfirmButton == null)
		{
			return ErrorLog("ConfirmButton == null");
		}

		if(ResultUIList == null)
		{
			return ErrorLog("ResultUIList == null");
		}

        return true;
    }

	public GachaRes CurrentGachaRes { get; protected set; } 
    
    protected override void Awake ()
    {
		base.Awake ();

		if(ConfirmButton != null)
		{
			UIEventListener.Get(ConfirmButton.gameObject).onClick = OnConfirmButtonClicked;
			var confirmButtonLabel = ConfirmButton.GetComponentInChildren<UILabel>();
			if(confirmButtonLabel != null)
			{
				confirmButtonLabel.text = ConstDataUtil.GetUIText(ConfirmButtonTextNumber);
			}
		}
		NGUITools.SetActiveSelf(cachedGameObject, false);
	}
	
	public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		Debug.Log("Enter override show");
		// Any other data type leaves CurrentGachaRes null, which BeforeShowCheck then rejects, so
		// the view ends.
		CurrentGachaRes = data as GachaRes;
		base.Show(data, callback, useTransition);
	}
	
	protected override void OnShow(object info)
	{
		// Either failure logs a warning and closes the view through End.
		if(!BeforeShowCheck () ||
		   !Initial ())
		{
			ErrorToEnd("Initial gacha result list failed.");
			return;
		}
	}
	
	private bool BeforeShowCheck()
	{
		if(!EditorVarsCheck())
		{
			return ErrorLog ("Editor vars check fail.");
		}

		if(CurrentGachaRes == null)
		{
			return ErrorLog("data not is GachaRes.");
		}
		
		if(CurrentGachaRes.gachaResultList.Count <= 0)
		{
			return ErrorLog("gacha result is empty");
		}
		
		return true;
	}
	
	/// <summary>
	/// Clears the lists and the list's data provider whenever the view hides.
	/// </summary>
	protected override void OnHide()
	{
		Close ();
	}

	protected override void OnHideLater ()
	{
		base.OnHideLater ();
	}
	
	public override string Title
	{
		get
		{
			if(TitleLabel == null)
			{
				return null;
			}

			return TitleLabel.text;
		}
	}

	protected virtual void OnDestroy()
	{
		Close ();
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

		if(CurrentItemRenderDataList != null)
		{
			CurrentItemRenderDataList.Clear();
			CurrentItemRenderDataList = null;
		}

		CurrentGachaRes = null;
	}

	private void RemoveItemRenderScriptOnItemPrefab()
	{
		if(ResultUIList == null)
		{
			return;
		}
		
		if(ResultUIList.itemRendererPrefab == null)
		{
			return;			
		}

		DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<GachaResultListItemRenderer> (), true);
		DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<UIDragScrollView> (), true);
	}

    private void ClearUI()
    {
		ResultUIList.DataProvider = null;
		ResultUIList.Invalidate (true);
	}
	
	private void ParseGachaResult()
	{
		CurrentCardRenderDataList = new List<CardItem>();
		CurrentItemRenderDataList = new List<CardItem>();
		
		// Each result may add one entry to each list, to only one list, or to neither, depending
		// on whether its type and bonus type map to a reward icon.
		foreach(var gachaResult in CurrentGachaRes.gachaResultList)
		{
			var cardRenderData = ParseGachaTypeAndCreateItemData(gachaResult);
			if(cardRenderData != null)
			{
				CurrentCardRenderDataList.Add(cardRenderData);
			}

			var itemRenderData = ParseGachaBonusTypeAndCreateItemData(gachaResult);
			if(itemRenderData != null)
			{
				CurrentItemRenderDataList.Add(itemRenderData);
			}
		}
	}
	
	/// <summary>
	/// 透過轉蛋結果判定，回傳一般獎勵
	/// </summary>
	private CardItem ParseGachaTypeAndCreateItemData(GachaResult aResult)
    {
        // Results whose type maps to REWARD_ICON_TYPE.None give no card entry. Any other result
        // becomes a player card with the result's id and with long-press info turned off.
        REWARD_ICON_TYPE rewardType = DNMTools.GachaTypeToRewardIconType(aResult.type);

        if (rewardType == REWARD_ICON_TYPE.None)
		{
            return null;
		}

        CardInfo tCardInfo = new CardInfo();
        tCardInfo.m_iCardID = aResult.id;
        CardItem tCard = CardItem.CreateCardItem(tCardInfo, BaseCard.eCardType.PLAYERCARD);

		tCard.LongPressToShowPlayerInfo = false;
        return tCard;
    }
	
	/// <summary>
	/// 透過轉蛋結果判定，回傳 bonus 獎勵
	/// </summary>
    private CardItem ParseGachaBonusTypeAndCreateItemData(GachaResult aResult)
    {
        // Works like the method above but is keyed by bonusType and bonusID.
        REWARD_ICON_TYPE rewardType = DNMTools.GachaBonusTypeToRewardIconType(aResult.bonusType);
        if (rewardType == REWARD_ICON_TYPE.None)
		{
            return null;
		}

        CardInfo tCardInfo = new CardInfo();
        tCardInfo.m_iCardID = aResult.bonusID;

        CardItem tCard = CardItem.CreateCardItem(tCardInfo, BaseCard.eCardType.PLAYERCARD);
		tCard.LongPressToShowPlayerInfo = false;
        return tCard;
    }
	
	private bool Initial()
	{
		if(ResultUIList.itemRendererPrefab == null)
		{
			return ErrorLog("ResultUIList item prefab == null");
		}
	    
		ParseGachaResult ();

		return ShowResultList ();
	}

	private bool ShowResultList()
	{
		// Example: with items and cards present, showing moves None to Item and shows the items.
		// The first confirm moves Item to Card and shows the cards, and the second confirm hits
		// Card and calls End. With no items, ShowGachaItemResultList sets Item and recurses at
		// once, so the cards show first.
		switch(CurrentShowState)
		{
		case ShowState.None:
			return ShowGachaItemResultList();
			
		case ShowState.Item:
			return ShowGachaCardResultList();

		case ShowState.Card:
			End ();
			return true;
			
		default:
			return ErrorLog("ShowResultList enter default case.");
		}
	}
	
	private bool ShowGachaCardResultList()
	{
		// The state is set before the empty check, so the recursive call below advances to End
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
		CurrentShowState = ShowState.Item;
		if(CurrentItemRenderDataList.Count <= 0)
		{
			ShowResultList ();
			return true;
		}
		
		TitleLabel.text = ConstDataUtil.GetUIText(ItemResultTitleTextNumber);
		ResultUIList.DataProvider = CurrentItemRenderDataList;
		ResultUIList.Invalidate(true);
		ResultUIList.Refresh(true);

		return true;
    }
	
	private bool ErrorLog(string errorLog)
	{
		Debug.LogWarning(errorLog);
		return false;
	}
	
	private bool ErrorToEnd(string errorLog)
	{
		ErrorLog(errorLog);
		End ();
		return false;
	}

	private void End()
	{
		Debug.Log ("enter End");
		// Resetting to None makes the next show start again from the item page.
		CurrentShowState = ShowState.None;
		Singleton<UIManager>.Instance.Close(this);
	}
    
	private void OnConfirmButtonClicked(GameObject clickObj)
	{
		// Each click advances one state: Item to cards, or Card to End.
		ShowResultList ();
    }
    
    public enum ShowState : byte
    {
		None = 0x00,
		Item = 0x01,
		Card = 0x02,
    }
}
