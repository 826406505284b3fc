/*
 * Teaches card upgrading. It picks a target card the player owns and a material card ID, which can
 * be overridden by the tutorial item's needList. It then blocks input, turns off long-press
 * zooming and plays a drama. The player is led through the home button, the actor menu, the card
 * list, the first material slot, choosing the material, confirming and upgrading. The coroutine
 * waits for the server's upgrade response, and OnTerminate switches long-press back on if the
 * tutorial stops early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Card;
using Galnevia.Common;
using Galnevia.Tutorial;


public class UpgradeTutorialScript : TutorialScript
{
	protected override IEnumerator OnTutorial(System.Object data)
	{
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();
		
		//檢查目標卡片
		int targetCardID = 1;
		int materialCardID = 210005;
		// Checks constant variables 135 to 142 in order, and the first card the player owns
		// becomes the target; if none is owned, targetCardID stays 1.
		for (int i = 135; i <= 142; i++)
		{
			int cardID = ConstDataUtil.GetIVariable(i);
			if (ModuleBase<CardModule>.Instance.FindCardByCardID(cardID) != null)
			{
				targetCardID = cardID;
				break;
			}
		}

		TutorialItem tutorialItem = data as TutorialItem;
		// The first needList entry's value1 replaces the default material card 210005.
		if (tutorialItem != null && tutorialItem.needList.Count > 0)
		{
			materialCardID = tutorialItem.needList[0].value1;
		}

		TutorialManager.Instance.IsBlockUI = true;
		/// 強制不放大
		LongPressDetector.GlobalEnabled = false;

		//等待主選單打開
		yield return new WaitForUI(UIName.HomeBar, true, 10f);
		// An extra one-second wait is taken only when the current page is the scene list.
		if (Singleton<UIManager>.Instance.CurrentPage == UIName.SceneList)
		{
			yield return new WaitForSeconds(1f);
		}
		// Input is unblocked for the drama and blocked again right after it.
		TutorialManager.Instance.IsBlockUI = false;

		//演出
		Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(206),
		    false, false, false);
		yield return new WaitForDrama();
		TutorialManager.Instance.IsBlockUI = true;

		//回主介面
		if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main)
		{
			HomeBarController homeBar = Object.FindObjectOfType<HomeBarController>();
			if (homeBar == null)
			{
				this.Stop();
				yield break;
			}
			yield return new WaitForTweener(homeBar.gameObject, 300);
			yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject,
				ConstDataUtil.GetTutorialTip(203),
				null, true);
		}

		//點夥伴
		yield return new WaitForUI(UIName.Main);
		yield return new WaitForUI(UIName.MenuBar, true, 10f);
		MenuBarController menuUI = Object.FindObjectOfType<MenuBarController>();
		if (menuUI == null)
		{
			this.Stop();
			yield break;
		}
		yield return new WaitForTweener(menuUI.gameObject, 300);
		yield return new WaitForClickWithTip(menuUI.actorBtn.gameObject,
			ConstDataUtil.GetTutorialTip(204),
			null, true);
		
		//進夥伴頁
		yield return new WaitForUI(UIName.CardFuncList, true, 10f);
		CardFuncListPanel cardFunc = Object.FindObjectOfType<CardFuncListPanel>();
		if (cardFunc == null)
		{
			this.Stop();
			yield break;
		}

		// The list's data provider is cast to a list of button parameters, and the button with
		// command ID 0 is the one pointed at.
		List<ButtonListParam> partyButtons = (List<ButtonListParam>)cardFunc.listView.DataProvider;
		ButtonListParam buttonData = partyButtons.Find((x) => x.iCommandID == 0);
		yield return new DNMClickListItem(cardFunc.listView,
		                                  buttonData,
		                                  205);
		
		//找目標卡
		yield return new WaitForUI(UIName.CardList, true, 10f);
		// The target is looked up again here; with no such card or card list the tutorial stops.
		CardItem targetCard = ModuleBase<CardModule>.Instance.FindCardByCardID(targetCardID);
		CardListPanelController cardListController = UnityEngine.Object.FindObjectOfType<CardListPanelController>();
		if (targetCard == null || cardListController == null)
		{
			this.Stop();
			yield break;
		}
		yield return new DNMClickListItem(cardListController.CardSelectorView,
		                                  targetCard, 206);
		
		//進強化頁面
		yield return new WaitForUI(UIName.CardFusion, true, 10f);
		CardUpgradePanelController upgradePanel = Object.FindObjectOfType<CardUpgradePanelController>();
		if (upgradePanel == null)
		{
			this.Stop();
			yield break;
		}

		//找素材槽
		GameObject selectSlot = upgradePanel.fertilizerSlots[0].gameObject;
		yield return new WaitForClickWithTip(selectSlot, ConstDataUtil.GetTutorialTip(207), null, true);
		
		//找素材卡
		yield return new WaitForUI(UIName.CardList, true, 10f);
		// Only a material card in the IDLE state is accepted.
		CardItem materialCard = ModuleBase<CardModule>.Instance.FindCardByCardID(materialCardID, CardState.IDLE);
		// The card list was reopened for the material slot, so its controller is found again.
		cardListController = UnityEngine.Object.FindObjectOfType<CardListPanelController>();
		if (materialCard == null || cardListController == null)
		{
			Debug.LogWarning("找不到可用素材或介面不存在");
			this.Stop();
			yield break;
		}
		yield return new DNMClickListItem(cardListController.CardSelectorView,
		                                  materialCard, 208);
		
		//結束選卡
		yield return new WaitForClickWithTip(cardListController.ConfirmBtn.gameObject, ConstDataUtil.GetTutorialTip(209), null, true);
		
		//顯示強化介面
		yield return new WaitForUI(UIName.CardFusion, true, 10f);
		// The upgrade panel is found again after returning from the card list.
		upgradePanel = Object.FindObjectOfType<CardUpgradePanelController>();
		if (upgradePanel == null)
		{
			this.Stop();
			yield break;
		}


		//提示金幣
		GameObject goldTarget = upgradePanel.gameObject.FindInChild("mid");
		// The gold hint is shown only if a child named "mid" exists.
		if (goldTarget != null)
		{
			yield return new WaitForClickAnyWithTip(goldTarget.gameObject, ConstDataUtil.GetTutorialTip(210), true);
		}

		//提示點強化
		yield return new WaitForClickWithTip(upgradePanel.confirmButton.gameObject, ConstDataUtil.GetTutorialTip(211), null, true);
		
		//等待服務器回應
		yield return new WaitForResponse(typeof(UpgradeCardReq), Response_Result.success_Upgrade);
		// Waits three seconds after the successful upgrade before restoring long-press and input.
		yield return new WaitForSeconds(3f);

		LongPressDetector.GlobalEnabled = true;
		TutorialManager.Instance.IsBlockUI = false;
	}

	/// <summary>
	/// Restores long-press only; the input block is not reset here.
	/// </summary>
	protected override void OnTerminate()
	{
		LongPressDetector.GlobalEnabled = true;
	}
}
