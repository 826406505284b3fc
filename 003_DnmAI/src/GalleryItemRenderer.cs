/*
 * Draws one cell of the gallery grid. The fragment count from GalleryModule decides what the cell
 * shows. At -1 it shows a question mark and a placeholder name, and clicks are ignored. Otherwise
 * it shows the icon and name of the card the entry exchanges into. A click is passed up the
 * hierarchy as OnGalleryDetailInfoClick with the row.
 */
using UnityEngine;
using Galnevia.Common;

/// <summary>
/// 圖鑑物件渲染
/// </summary>
public class GalleryItemRenderer : AbstractSelectorItemRenderer 
{
	/// <summary>
	/// 圖鑑名稱(顯示卡牌名稱)
	/// </summary>
	public UILabel labelGalleryName; 
	/// <summary>
	/// 可兌換
	/// </summary>
	public GameObject objMaterialize; 
	/// <summary>
	/// 卡牌頭像
	/// </summary>
	public DNMIcon galleryIcon;
	/// <summary>
	/// 圖鑑資訊
	/// </summary>
	public UIButton btnInfo;
	
	public UISprite spriteMagicField;
	
	public UISprite spriteIntensity;
	
	public UISprite SpriteActiveSkill;
	
	public GameObject labelQuestionMark;
	
	protected override void Awake ()
	{
		// Listens on the whole cell, not only btnInfo.
		UIEventListener.Get(gameObject).onClick += OnInfoClick;
		base.Awake();
	}
	
	public void OnInfoClick(GameObject go)
	{
		IIIUSTRATIONS temData = data as IIIUSTRATIONS;
		if(temData == null)
		{
			return;
		}
		int scrap = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(temData.n_ID);
		// Entries with -1 fragments are still hidden, so clicking them opens nothing.
		if(scrap == -1)
		{
			return;
		}
		SendMessageUpwards("OnGalleryDetailInfoClick", data);
	}
	
	protected override void Redraw ()
	{
		if(data is IIIUSTRATIONS)
		{
			IIIUSTRATIONS temData = data as IIIUSTRATIONS;
			if(temData == null)
			{
				return;
			}
			int scrap = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(temData.n_ID);
			// The exchange marker shows only when a positive requirement is met; zero-cost entries
			// never get it.
			if(temData.n_SCRAP <= 0)
			{
				NGUITools.SetActive(objMaterialize, false);
			}
			else if(scrap >= temData.n_SCRAP)
			{
				NGUITools.SetActive(objMaterialize, true);
			}
			else
			{
				NGUITools.SetActive(objMaterialize, false);	
			}
			
			if(scrap == -1)
			{
				NGUITools.SetActive(labelQuestionMark.gameObject, true);
				NGUITools.SetActive(galleryIcon.gameObject, false);
				labelGalleryName.text = ConstDataUtil.GetUIText(981);//卡牌名稱(？？？)
			}
			else
			{
				NGUITools.SetActive(labelQuestionMark.gameObject, false);
				NGUITools.SetActive(galleryIcon.gameObject, true);
				galleryIcon.UpdateValue(temData.n_EXCHANGE_ID);
				labelGalleryName.text = ConstDataUtil.GetCardName(temData.n_EXCHANGE_ID);//卡牌名稱
			}
			
			// Update rareness here
			CARD_DATA card =  ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, 
				ConstDataUtil.FullToHalf(temData.n_EXCHANGE_ID));
			
			if(card != null)
			{
				spriteIntensity.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(card.n_INTENSITY);
				SpriteActiveSkill.spriteName = ConstDataUtil.GetClassIconName((DivinaMProtocol.RoleType)card.n_ROLE_TYPE, card.n_MAGICAREA);
				// n_MAGICAREA is matched against the single bits 1 through 32, and the sprite
				// suffix is the bit position plus one. A value of 8 matches at i=3 and picks
				// suffix 4. A value with several bits or none matches nothing, and the sprite is
				// left as it was.
				for(int i=0; i<6; ++i)
				{
					int compareAreaEnum = 1 << i;
					if(card.n_MAGICAREA == (int)compareAreaEnum)
					{
						string areaImageName = string.Format("U_MAIN_016_ICON_FRIEND_{0}", i+1);
						spriteMagicField.spriteName = areaImageName;
						break;
					}
				}
			}
		}
	}
}
