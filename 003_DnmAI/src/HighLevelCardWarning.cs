/*
 * Warning panel for a card upgrade. On show it writes the warning text using the threshold from
 * variable 179, keeps only the selected cards at or above that intensity and shows them in the
 * fertilizer slots through the upgrade controller. Confirm closes the panel and then starts the
 * upgrade; Cancel only closes it.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using UnityEngine;

public class HighLevelCardWarning : UIViewContainer
{
	public UILabel Warningtext;
	public GameObject ConfirmBtn;
	public GameObject CancelBtn;
	public CardUpgradePanelController upgradeController;
    public UISprite[] fertilizerSlots;
	public DNMIcon[] iconFertilizers;
	

	public override string Title 
	{get{return ConstDataUtil.GetUIText(560);}}

	protected override void OnShow (object info)
	{
		List<CardItem> selectCards = info as List<CardItem>; 
		if(selectCards == null)
		{
			return;
		}
        int Boundary = ConstDataUtil.GetIVariable(179);
		Warningtext.text = ConstDataUtil.GetUIText(785,ConstDataUtil.GetVariableText(3, Boundary));
		selectCards = selectCards.FindAll((CardItem card) =>
		{
			return card.Data.n_INTENSITY >= Boundary;
		});
        upgradeController.UpdateFertilizers(iconFertilizers, fertilizerSlots, selectCards.ToArray());
	}
	
	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so each activation holds one
		// subscription per button.
		UIEventListener.Get(ConfirmBtn).onClick += CardUpgrade;
		UIEventListener.Get(CancelBtn).onClick += ClosePanel;
		
	}

	void OnDisable()
	{
		UIEventListener.Get(ConfirmBtn).onClick -= CardUpgrade;
		UIEventListener.Get(CancelBtn).onClick -= ClosePanel;
	}

	private void ClosePanel(GameObject go)
	{
		Singleton<UIManager>.Instance.Close(this, false);
	}

	private void CardUpgrade(GameObject go)
	{
		ClosePanel(null);
		upgradeController.CardUpgrade(null);
	}
}
