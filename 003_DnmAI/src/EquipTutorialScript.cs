/*
 * Guides the player through equipping a weapon on a card. After the main scene, any popup and an
 * intro drama, it requires a fixed run of clicks: the home button if needed, the actor menu
 * button, the list entry with command 2, the target card, equipment slot 4, the target weapon and
 * the confirm button. Each step finds its panel with FindObjectOfType and calls Stop if that panel
 * or the needed card or item is missing. UI blocking and long-press detection are held off during
 * the guided part and restored at the end.
 */
using System.Linq;
using Galnevia.Tutorial;
using UnityEngine;

public class EquipTutorialScript : TutorialScript
{
	public EquipTutorialScript()
	{
	}

	protected override System.Collections.IEnumerator OnTutorial(object data)
	{
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();
		// Default IDs, used unless the tutorial data has at least two needed entries; then the
		// first entry's value1 becomes the weapon ID and the second entry's value1 becomes the
		// card ID.
		int targetWeaponID = 5111284;
		int targetCardID = 210127;
		TutorialItem item = data as TutorialItem;
		if (null != item && Enumerable.Count(item.needList) >= 2)
		{
			targetWeaponID = Enumerable.ElementAt(item.needList, 0).value1;
			targetCardID = Enumerable.ElementAt(item.needList, 1).value1;
		}
		Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(209));
		yield return new WaitForDrama();
		TutorialManager.Instance.IsBlockUI = true;
		LongPressDetector.GlobalEnabled = false;
		yield return new WaitForUI(UIName.HomeBar);
		// Home is clicked only when another page is current; if Main is already showing, the flow
		// goes straight to waiting for Main and the menu bar.
		if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main)
		{
			HomeBarController homeBar = Object.FindObjectOfType<HomeBarController>();
			if (null == homeBar)
			{
				Stop();
				yield break;
			}
			yield return new WaitForTweener(homeBar.gameObject);
			yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(0x44d), null, true);
		}
		yield return new WaitForUI(UIName.Main);
		yield return new WaitForUI(UIName.MenuBar);
		MenuBarController menuBar = Object.FindObjectOfType<MenuBarController>();
		if (null == menuBar)
		{
			Stop();
			yield break;
		}
		yield return new WaitForTweener(menuBar.gameObject);
		yield return new WaitForClickWithTip(menuBar.actorBtn.gameObject, ConstDataUtil.GetTutorialTip(0x44e), null, true);
		yield return new WaitForUI(UIName.CardFuncList);
		CardFuncListPanel cardFuncPanel = Object.FindObjectOfType<CardFuncListPanel>();
		if (null == cardFuncPanel)
		{
			Stop();
			yield break;
		}
		System.Collections.Generic.List<ButtonListParam> partyButtons = (System.Collections.Generic.List<ButtonListParam>)(object)cardFuncPanel.listView.DataProvider;
		// The entry the player must click is the one in the list's data provider whose command ID
		// is 2.
		ButtonListParam buttonData = partyButtons.Find((ButtonListParam x) => x.iCommandID == 2);
		yield return new DNMClickListItem(cardFuncPanel.listView, buttonData, 0x44f);
		yield return new WaitForUI(UIName.CardList);
		// The card is looked up by the target card ID; a missing card or a missing list panel ends
		// the tutorial.
		CardItem targetCard = ModuleBase<CardModule>.Instance.FindCardByCardID(targetCardID);
		CardListPanelController cardListController = Object.FindObjectOfType<CardListPanelController>();
		if (null == cardListController || null == targetCard)
		{
			Stop();
			yield break;
		}
		yield return new DNMClickListItem(cardListController.CardSelectorView, targetCard, 0x450);
		yield return new WaitForUI(UIName.MyCardDetail);
		CardDetailPanelController detailPanel = Object.FindObjectOfType<CardDetailPanelController>();
		if (null == detailPanel)
		{
			Stop();
			yield break;
		}
		// Requires a click on index 4 of the detail panel's equipment array, after which the
		// script waits for the item list.
		yield return new WaitForClickWithTip(detailPanel.equipment[4].gameObject, ConstDataUtil.GetTutorialTip(0x451), null, true);
		yield return new WaitForUI(UIName.ItemList);
		BackpackItem weaponItem = ModuleBase<ItemModule>.Instance.FindItemByID(targetWeaponID);
		ItemPanelController itemListPanel = Object.FindObjectOfType<ItemPanelController>();
		if (null == itemListPanel || null == weaponItem)
		{
			Stop();
			yield break;
		}
		// The selector is scrolled to the weapon before its renderer is looked up. That renderer
		// must exist, be enabled and not be a remove target, otherwise the tutorial stops.
		itemListPanel.ItemSelectorView.MoveToData(weaponItem);
		BackpackItemRenderer itemRenderer = itemListPanel.ItemSelectorView.FindItemRendererByData(weaponItem) as BackpackItemRenderer;
		if (null == itemRenderer || !itemRenderer.IsEnabled || itemRenderer.IsRemoveTarget)
		{
			Stop();
			yield break;
		}
		LongPressDetector.GlobalEnabled = false;
		yield return new WaitForClickWithTip(itemRenderer.gameObject, ConstDataUtil.GetTutorialTip(0x452), null, true);
		yield return new WaitForUI(UIName.EquipmentCheck, true, -1f);
		EquipmentCheckPanel equipCheckPanel = Object.FindObjectOfType<EquipmentCheckPanel>();
		if (null == equipCheckPanel)
		{
			Stop();
			yield break;
		}
		yield return new WaitForClickWithTip(equipCheckPanel.m_BtnOK.gameObject, ConstDataUtil.GetTutorialTip(0x454), null, true);
		// The script moves on only after the equip request gets the success_Equip result, then
		// waits for the card detail page again and looks up its panel anew.
		yield return new WaitForResponse(typeof(DivinaMProtocol.Item.ItemEquipReq), DivinaMProtocol.Response_Result.success_Equip);
		yield return new WaitForUI(UIName.MyCardDetail);
		detailPanel = Object.FindObjectOfType<CardDetailPanelController>();
		if (null == detailPanel)
		{
			Stop();
			yield break;
		}
		// One frame passes before the DetailGroup child is searched. If that child is absent, only
		// a warning is logged and the tutorial still finishes.
		yield return new UnityEngine.WaitForEndOfFrame();
		UnityEngine.GameObject detailGroup = detailPanel.gameObject.FindInChild("DetailGroup");
		if (null != detailGroup)
		{
			yield return new WaitForClickAnyWithTip(detailGroup, ConstDataUtil.GetTutorialTip(0x453), true);
		}
		else
		{
			UnityEngine.Debug.LogWarning("找不到DetailGroup，物件不存在");
		}
		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
		yield break;
	}

	/// <summary>
	/// Runs when the tutorial ends early and re-enables only long-press detection.
	/// </summary>
	protected override void OnTerminate()
	{
		LongPressDetector.GlobalEnabled = true;
	}
}
