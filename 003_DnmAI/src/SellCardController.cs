/*
 * Sell bar for cards. A selection-changed message supplies the chosen list, and Redraw shows the
 * count against MaxNum and the summed Price, enabling Confirm only for a non-empty list. Confirm
 * sends the list to the card module's sell command.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class SellCardController : UIComponent
{
    public UILabel PriceField;
    public DNMText NumField;
 
    public UIButton ConfirmBtn;

    private List<CardItem> selectedList;
    public int MaxNum = CardCommonData.SellLimit;

    void OnSelectionChanged(object data)
    {
        selectedList = data as List<CardItem>; 
        Invalidate(false); 
    }
   
    protected override void Initialize()
    {
        // Assigns with = rather than +=, so this replaces any other click handler on the button.
        UIEventListener.Get(ConfirmBtn.gameObject).onClick = SellCardHandler;
        Invalidate(false);

    }

    protected override void Redraw()
    {
		if(selectedList != null)
		{
			NumField.UpdateText(selectedList.Count, MaxNum);
			int value = 0;
			foreach(CardItem card in selectedList)
			{
				// For example, prices of 100 and 250 show a total of 350.
				value += card.Price;
			}
			PriceField.text = value.ToString();
		}
        else
        {
            NumField.Clean();
            PriceField.text = string.Empty;
        }  
		ConfirmBtn.isEnabled = selectedList != null && selectedList.Count > 0; 
    }

    protected override void Destroy()
    {
    }

    void SellCardHandler(GameObject go)
    {
        ModuleBase<CardModule>.Instance.CommandSell(selectedList); 
    }
}
