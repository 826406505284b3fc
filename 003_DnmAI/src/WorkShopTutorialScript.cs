/*
 * Teaches crafting at the workshop. A tutorial item already marked End stops at once. Otherwise it
 * plays a drama, blocks input and long-press, and opens the territory page. It covers the
 * blacksmith with a proxy collider, so the click tip targets the proxy and the facility's own
 * click handler is called after the click. The player then picks one fixed item from the workshop
 * list, reads two hints and confirms. After the craft response the item is marked End, and after a
 * closing tip input and long-press are restored, as OnTerminate also does.
 */
using System.Collections;
using System.Collections.Generic;

using DivinaMProtocol;
using DivinaMProtocol.Territory;

using Galnevia.Common;
using Galnevia.Tutorial;

using UnityEngine;

public class WorkShopTutorialScript : TutorialScript
{
	/// <summary>
	/// Matched against each workshop entry's itemDataRef.n_ID to find the entry to point at.
	/// </summary>
	private const int ITEM_ID = 34000;	// 印橙日金十字皮帶

	/// <summary>
	/// Taken from the Territory page; its BlacksmithFacility is sent the click after the proxy is
	/// clicked.
	/// </summary>
	private TerritoryController territoryPanel;

	public enum Status
	{
		Beginner,
		End
	}
	// ============================================================


	protected override IEnumerator OnTutorial(System.Object data)
	{
		TutorialItem tutorial = data as TutorialItem;
		// A finished tutorial stops before waiting for the main screen or playing the drama.
		if (tutorial != null && tutorial.Status == (int)Status.End)
		{
			this.Stop();
			yield break;
		}

		//等待主介面可以互動
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();

		//要打開鍛造前的演出
		UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(287), false, false, false);
		yield return new WaitForDrama();

		TutorialManager.Instance.IsBlockUI = true;
		LongPressDetector.GlobalEnabled = false;

		//打開領地
		UIManager.Instance.OpenNextPage(UIName.Territory, null);
		yield return new WaitForUI(UIName.Territory);
		this.territoryPanel = UIManager.Instance.FindUI(UIName.Territory, false) as TerritoryController;
		if (this.territoryPanel == null)
		{
			this.Stop();
			yield break;
		}

		// =============================================================
		// 提供一個 Proxy 作為 Click 對象,因為鍛造屋設施本身略偏大,提早觸發可以描述描述的更清楚點
		GameObject workshopProxy = TutorialManager.Instance.AddTutorialChild();
		workshopProxy.AddComponent<BoxCollider>();
		// The widget's pivot is at its bottom and it resizes the box collider to its 170 by 160
		// size, so the collider covers the proxy area.
		UIWidget widget = workshopProxy.AddComponent<UIWidget>();
		widget.pivot = UIWidget.Pivot.Bottom;
		widget.autoResizeBoxCollider = true;
		widget.width = 170;	// VALUE FROM BOX COLLDIER
		widget.height = 160;	// VALUE FROM BOX COLLDIER

		workshopProxy.transform.localPosition = new Vector3(-180.0f, -90.0f, 0f);
		// 這邊一定要繫結給 workshopProxy 這個暫時代理 因為箭頭等物件會繫結在這個了建物件上
		yield return new WaitForClickWithTip(workshopProxy,
											 ConstDataUtil.GetTutorialTip(1310) /* 這邊是 "點 鍛造屋" */ ,
											 null, false);

		// 模擬真實點擊 Blacksmith.cs 中的點擊行為
		territoryPanel.BlacksmithFacility.SendMessage("OnClick", SendMessageOptions.RequireReceiver);



		// =============================================================

		// 等待炫打造頁面打開
		yield return new WaitForUI(UIName.WorkshopList);
		WorkShopListController workshopListPanel = UIManager.Instance.FindUI(UIName.WorkshopList, false) as WorkShopListController;
		if (workshopListPanel == null)
		{
			this.Stop();
			yield break;
		}

		// The list's data provider is read one frame after the page opens.
		yield return new WaitForEndOfFrame();
		List<WorkshopItem> workshopItemList = workshopListPanel.workshopListView.DataProvider as List<WorkshopItem>;
		// The entry is matched by item ID, and the tutorial stops if it is absent.
		WorkshopItem targetItem = workshopItemList.Find((x) => x.itemDataRef.n_ID == ITEM_ID);
		if (targetItem == null)
		{
			this.Stop();
			yield break;
		}

		// 指號"點擊鍛造品項"
		yield return new DNMClickListItem(workshopListPanel.workshopListView,
			targetItem, 1311);

		// =============================================================

		// 等待鍛造結果頁面打開
		yield return new WaitForUI(UIName.Workshop);
		WorkShopController workshopPanel = UIManager.Instance.FindUI(UIName.Workshop, false) as WorkShopController;
		if (workshopPanel == null)
		{
			this.Stop();
			yield break;
		}

		// 指號"點更換素材"
		yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(1312) /* 需要使用藥水與礦石來製作, 點更換素材作選擇 並強制為 TRUE */, true);

		// 指號"服務器會幫忙自動篩選消耗藥水與礦石,不需玩家自行挑選素材。"
		yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(1313), true);

		// 指號"點此製作此道具"
		yield return new WaitForClickWithTip(workshopPanel.confirmBtn.gameObject,
			ConstDataUtil.GetTutorialTip(1314), null, true);

		// =============================================================

		//等待鍛造成功
		yield return new WaitForResponse(typeof(CraftReq), Response_Result.success_CraftItem);

		// Marked End before the closing tip, so stopping during that tip still leaves the tutorial
		// finished.
		if (tutorial != null)
		{
			tutorial.Status = (int)Status.End;
		}

		yield return new WaitForUI(UIName.EquipmentDetail);
		// A short pause after the equipment detail page opens, before the closing tip.
		yield return new WaitForSeconds(0.1f);

		yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(1315), true);	// 提示:鍛造成功,點擊任意處離開

		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
	}

	protected override void OnTerminate()
	{
		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
	}
}
