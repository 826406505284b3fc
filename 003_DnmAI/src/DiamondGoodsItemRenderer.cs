/*
 * Draws one row of a paid store list from a PayStoreProduct and forwards buy clicks to the owning
 * list view. Redraw first resets the sprites and the buy button, then fills the name, detail and
 * price labels, then branches. VIP_VALIDATE products show service details and are disabled while
 * the player's matching service is still active. Other products show the double badge for a
 * one-time diamond bonus that has not been used yet.
 */
using UnityEngine;
using DivinaMProtocol.Player;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class DiamondGoodsItemRenderer : AbstractItemRenderer
{
	public UILabel nameField;
	public UILabel priceField;
	public UILabel detailField;
	public UIButton buyBtn;
	public UISprite ServiceSprite;
	public UISprite DoubleSprite;

	protected override void Awake()
	{
		EventDelegate.Add(buyBtn.onClick, BuyBtnClickHandler);
        base.Awake();
    }

	protected override void Redraw()
	{
		var dsb = data as PayStoreProduct;
		// Resets every state the branches below can change, so a disabled button or a badge from
		// an earlier draw does not carry over.
		NGUITools.SetActive(ServiceSprite.gameObject,false);
		NGUITools.SetActive(DoubleSprite.gameObject,false);
		buyBtn.enabled=true;
		buyBtnDarkColor(false);

    int gemAmount = 0;
		if (dsb != null)
		{
			// VIP products take the displayed amount from ConsumeNum, and all other products take
			// it from CurrentNum.
			if(dsb.ProductType == (int)DivinaMProtocol.ShopProductType.VIP_VALIDATE)
			{
				gemAmount = dsb.ConsumeNum;
			} else
			{
				gemAmount = dsb.CurrentNum;
			}
			nameField.text = ConstDataUtil.GetUIText(966, gemAmount);
			detailField.text = ConstDataUtil.GetUIText(967, dsb.ConsumeNum, dsb.FreeNum);
			priceField.text = dsb.GetPriceLocalString();
		}
		else  
		{
			nameField.text = string.Empty;
			priceField.text = string.Empty;
		}

        if (dsb == null) return;

		if(dsb.ProductType == (int)DivinaMProtocol.ShopProductType.VIP_VALIDATE)
		{
			AddedServiceData addedservice = ModuleBase<PlayerDataModule>.Instance.AddedServices.GetServiceByType(dsb.ProductType);
			int amount = 1;
			int totalHour = 720;
			// FreeNum is the row key here. If no row is found, the defaults stay: amount 1 and
			// totalHour 720.
			SERVICESHOP shoproData = ConstDataReader.Instance.GetRow<SERVICESHOP>(89, dsb.FreeNum);
			if(shoproData != null)
			{
				amount = shoproData.Field<int>("n_VALUE_1");
				totalHour = shoproData.Field<int>("n_SERVICE_HOUR");
			}
			
			detailField.text = ConstDataUtil.GetUIText(1117,amount);
			// 120 * 6 is 720, so the default totalHour, or any value of at least 720, picks the
			// first sprite.
			ServiceSprite.spriteName = (totalHour >= 120 * 6) ? ("U_MAIN_020_01_02") : ("U_MAIN_020_01_03");
			NGUITools.SetActive(ServiceSprite.gameObject,true);
			// While the service is active, this appends the remaining days, replaces the price
			// text and darkens the disabled button.
			if(addedservice!=null && !ModuleBase<PlayerDataModule>.Instance.AddedServices.IsExpire(addedservice))
			{

				detailField.text += "  ";
				detailField.text += ConstDataUtil.GetUIText(1118,ModuleBase<PlayerDataModule>.Instance.AddedServices.GetResDays(addedservice));
				priceField.text = ConstDataUtil.GetUIText(1116);
				buyBtn.enabled = false;
				buyBtnDarkColor(true);
			}
		}
		else 
		{ 
			bool showDoubleSprite=false;
			if( dsb.AddedProductType == (int)DivinaMProtocol.ShopProductType.Diamond && dsb.AddedProductLimitOnce==1)
			{
				showDoubleSprite =!ModuleBase<PlayerDataModule>.Instance.ConsumedProduct.Contains(dsb.ProductSeq);
			}
			NGUITools.SetActive(DoubleSprite.gameObject,showDoubleSprite);
		}
	}
	
	private void buyBtnDarkColor(bool b)
	{
		Transform back = buyBtn.transform.FindChild("Background");
		if(back!=null)
		{
			UISprite sp = back.gameObject.GetComponent<UISprite>();
			if (sp != null) 
			{
				if (b) 
				{
					sp.color = new Color (0.2f, 0.2f, 0.2f, 1.0f);
				} else 
				{
					sp.color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
				}
			}
		}
	}

	private void BuyBtnClickHandler()
	{
		listView.DispatchItemClick(data);
	}
}
