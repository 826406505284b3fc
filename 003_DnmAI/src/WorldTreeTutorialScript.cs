/*
 * Runs the world tree tutorial as one coroutine. After the opening drama, it blocks other UI and
 * leads the player home if needed, then through the menu's territory button to a tap area over the
 * world tree. From there it guides the player to the harvest button, then waits for a successful
 * harvest response and the leader skill view. Each required panel is found with FindObjectOfType;
 * if one is missing, the script calls Stop and ends. UI blocking and long press are switched back
 * on only at the normal end, while OnTerminate restores long press.
 */
using UnityEngine;
using System.Collections;
using Galnevia.Tutorial;

public class WorldTreeTutorialScript : TutorialScript
{
	#region implemented abstract members of TutorialScript
	
	protected override IEnumerator OnTutorial (object data)
	{
		// First waits for the 4Main tutorial UI, then for popups to close, before the drama chosen
		// by int variable 213 plays.
		yield return new WaitForTutorialUI("4Main", -1f);
		
		yield return new WaitForPopup();
		
		Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(213), false, false, false);
		yield return new WaitForDrama();
		
		TutorialManager.Instance.IsBlockUI = true;
		LongPressDetector.GlobalEnabled = false;

		// 等待底 Bar 建立
		yield return new WaitForUI(UIName.HomeBar, true, 10f);
		
		//非主頁之外的王國主頁為必須因素
		if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main)
		{
			// 底 Bar 為必須元素
			HomeBarController homeBar = Object.FindObjectOfType(typeof(HomeBarController)) as HomeBarController;
			if (homeBar == null)
			{
				// 底部按鈕沒有開啟，直接中斷教學
				Stop();
				yield break;
			}
			
			yield return new WaitForTweener(homeBar.gameObject, 300f);
			yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(802), null, true);
		}
		
		// 等待底王國主頁建立
		yield return new WaitForUI(UIName.Main, true, 10f);
		
		// 等待選單建立
		yield return new WaitForUI(UIName.MenuBar, true, 10f);
		
		// 選單為必須元素
		MenuBarController menuBar = Object.FindObjectOfType(typeof(MenuBarController)) as MenuBarController;
		if (menuBar == null)
		{
			Debug.LogWarning("教學失敗，選單不存在");
			
			// 選單沒有開啟，直接中斷教學
			Stop();
			yield break;
		}
		
		yield return new WaitForTweener(menuBar.gameObject, 300f);
		
		// 指引移動到領地外層
		TutorialManager.Instance.MoveToTutorial(menuBar.territoryBtn.transform.parent.gameObject);
		
		// 點擊領地按鈕
		yield return new WaitForClickWithTip(menuBar.territoryBtn.gameObject, ConstDataUtil.GetTutorialTip(803), null, true);
		
		// 指引移除領地
		TutorialManager.Instance.MoveToUI(menuBar.territoryBtn.transform.parent.gameObject);
		
		//等待領地界面
		yield return new WaitForUI(UIName.Territory, true);
		
		TerritoryController territoryPanel = Object.FindObjectOfType(typeof(TerritoryController)) as TerritoryController;
		if (territoryPanel == null)
		{
			Debug.LogWarning("教學失敗，領地不存在");
			
			// 領地沒有開啟，直接中斷教學
			Stop();
			yield break;
		}
		
		// 世界樹點擊判斷
		GameObject worldTreeProxy = TutorialManager.Instance.AddTutorialChild();
		// The proxy is a 135 by 180 widget with a bottom pivot at local (180, -54).
		// autoResizeBoxCollider keeps its BoxCollider the same size, so it serves as the tap
		// target for the world tree.
		worldTreeProxy.AddComponent<BoxCollider>();
		UIWidget widget = worldTreeProxy.AddComponent<UIWidget>();
		widget.pivot = UIWidget.Pivot.Bottom;
		widget.autoResizeBoxCollider = true;
		widget.width = 135;
		widget.height = 180;
		worldTreeProxy.transform.localPosition = new Vector3(180, -54, 0);
			
		// 世界樹引導
		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(804), worldTreeProxy.transform);
		// 說明強制點一次
		yield return new WaitForClick(worldTreeProxy.gameObject);
		//隱藏第一次的教學
		TutorialManager.Instance.HideTip();
		
		// 開啟世界樹
		Singleton<UIManager>.Instance.OpenNextPage(UIName.WorldTree, null);
		yield return new WaitForUI(UIName.WorldTree, true);
		
		WorldTreeController worldTreePanel = Object.FindObjectOfType(typeof(WorldTreeController)) as WorldTreeController;
		if (worldTreePanel == null || worldTreePanel.worldTreeView.gameObject.activeInHierarchy == false)
		{
			Debug.LogWarning("教學失敗，世界樹培養介面不存在");
			
			// 世界樹沒有開啟，直接中斷教學
			Stop();
			yield break;
		}
		
		// If harvest is not yet available, the player is first guided to funcBtn, then, after 5
		// seconds, to a DNMClickAny step with ID 806.
		if (worldTreePanel.worldTreeView.harvestBtn.gameObject.activeInHierarchy == false || worldTreePanel.worldTreeView.harvestBtn.isEnabled == false)
		{
			// 引導元集氣
			yield return new WaitForClickWithTip(worldTreePanel.worldTreeView.funcBtn.gameObject, ConstDataUtil.GetTutorialTip(805), null, true);
			yield return new WaitForSeconds(5f);
			
			// 集氣引導說明
			yield return new DNMClickAny(806, Vector3.zero);
		}
		
		yield return new WaitForObjectActived(worldTreePanel.worldTreeView.harvestBtn.gameObject, true);
		yield return new WaitForTweener(worldTreePanel.worldTreeView.harvestBtn.gameObject, 300f);
		yield return new WaitForClickWithTip(worldTreePanel.worldTreeView.harvestBtn.gameObject, ConstDataUtil.GetTutorialTip(807), null, true);
		// Waits for HarvestSkillReq to return succes_WorldTree before going on to the leader skill
		// view.
		yield return new WaitForResponse(typeof(DivinaMProtocol.WorldTree.HarvestSkillReq), DivinaMProtocol.Response_Result.succes_WorldTree, -1f);
		
		yield return new WaitForObjectActived(worldTreePanel.leaderSkillView.gameObject, true, 30);
		yield return new WaitForTweener(worldTreePanel.leaderSkillView.gameObject, 300);
		
		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
	}
	
	#endregion

	/// <summary>
	/// Turns long-press detection back on, which OnTutorial switched off near its start.
	/// </summary>
	protected override void OnTerminate ()
	{
		LongPressDetector.GlobalEnabled = true;
	}
}
