/*
 * Guides the player through a first battle using elemental advantage and skills. It waits for the
 * main screen, plays a drama and checks that area 1 and its second comic entry are open. It then
 * leads the player through the home button, the battle button, the scene list and the
 * battle-prepare screen into the 3D battle scene. In battle it locks the creatures and the actor
 * UI, walks one actor through a click, a move and a skill, then unlocks everything and waits for
 * the battle to end. The panel fields hold whichever panels the coroutine has changed, so
 * OnTerminate can put back only the ones still held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DnmAI;
using Galnevia.Common;
using Galnevia.Tutorial;
using UnityEngine;

public class ThirdBattleTutorialScript : TutorialScript
{
	private const string CUSTOM_MASK_PATH1 = "Tutorial/Mask/Tutorial6_1";

	/// <summary>
	/// Passed as the timeout to each WaitForTweener wait in this script.
	/// </summary>
	private const float WAIT_TIMEOUT = 300f;

	private ComradeSelectUIController comradePanel;

	/// <summary>
	/// Held only while its Menu is disabled for the battle-button click; cleared once the scene
	/// list opens, so OnTerminate re-enables the menu only if the tutorial stops before then.
	/// </summary>
	private MainController mainPanel;

	/// <summary>
	/// Held while skipComrade is forced true; OnTerminate resets the flag if the tutorial stops
	/// before it is reset.
	/// </summary>
	private SceneListController scenePanel;

	/// <summary>
	/// Held while the full-auto toggle and the function view are hidden, so OnTerminate can show
	/// them again.
	/// </summary>
	private BattleUIController battlePanel;

	/// <summary>
	/// Stored as an int in TutorialItem.Status; BattleEnd makes a later run skip the whole
	/// tutorial.
	/// </summary>
	public enum Status
	{
		Beginner,
		BattleEnd
	}

	// =============================================================

	protected override IEnumerator OnTutorial(System.Object data)
	{
		//等待主介面可以互動
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();

		//配置
		string battleBtnName = "01";
		int areaID = 1;
		int comicIdx = 1;
		int attackCardID = 230003;
		UnityEngine.Vector3 tipPos = new UnityEngine.Vector3(0f, 190f, 0f);
		UnityEngine.Vector3 tipPos2 = new UnityEngine.Vector3(0f, -72f, 0f);
		UnityEngine.Vector3 tipPos3 = new UnityEngine.Vector3(0f, 258f, 0f);
		UnityEngine.Vector3 actorMoveTo = new UnityEngine.Vector3(22.16f, 0f, -3.8f);
		float moveRadius = 5f;
		//

		GameObject customMask1 = Resources.Load<GameObject>(CUSTOM_MASK_PATH1);

		TutorialItem item = data as TutorialItem;
		// The first needList entry's value1 replaces the default actor card ID 230003 that is
		// searched for in battle.
		if (item != null && item.needList.Count >= 1)
		{
			attackCardID = item.needList[0].value1;
		}
		// A finished tutorial calls Skip rather than Stop, and exits before any drama or UI
		// change.
		if (item != null && item.Status == (int)Status.BattleEnd)
		{
			this.Skip();
			yield break;
		}

		UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(207), false, false, false);
		yield return new WaitForDrama();

		//檢查遊戲狀態
		AreaItem area = ModuleBase<WorldModule>.Instance.FindAreaByID(areaID);
		// Both the area and entry comicIdx of its first location list must be available; comicIdx
		// 1 is the second entry.
		if (area == null || !area.IsAvaiable || !area.LocationList[0].LocationList[comicIdx].IsAvaiable)
		{
			Debug.LogWarning("教學失敗，指定的區域尚未開啟");
			this.Stop();
			yield break;
		}

		TutorialManager.Instance.IsBlockUI = true;

		//等待主選單打開
		yield return new WaitForUI(UIName.HomeBar, true, 10f);
		// If the player is on another page, the home button is pointed out first so the main
		// screen is reached.
		if (UIManager.Instance.CurrentPage != UIName.Main)
		{
			HomeBarController homeBar = UnityEngine.Object.FindObjectOfType<HomeBarController>();
			if (homeBar == null)
			{
				this.Stop();
				yield break;
			}
			yield return new WaitForTweener(homeBar.gameObject, WAIT_TIMEOUT);
			yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject,
			                              ConstDataUtil.GetTutorialTip(301),
			                              null, true);
		}

		//嘗試點擊戰鬥按鈕
		yield return new WaitForUI(UIName.Main);
		this.mainPanel = UnityEngine.Object.FindObjectOfType<MainController>();
		if (this.mainPanel == null)
		{
			this.Stop();
			yield break;
		}
		GameObject battleBtn = this.mainPanel.Menu.gameObject.FindInChild(battleBtnName);
		if (battleBtn == null)
		{
			this.Stop();
			yield break;
		}

		// Disabling the menu and zeroing its Angle holds the battle button still while the tip
		// targets it; the menu is re-enabled right after the click.
		this.mainPanel.Menu.enabled = false;
		this.mainPanel.Menu.Angle = 0f;
		yield return new WaitForClickWithTip(battleBtn.gameObject, ConstDataUtil.GetTutorialTip(302), null, true);
		this.mainPanel.Menu.enabled = true;

		//打開場景列表(抓戰役名稱)
		UIManager.Instance.OpenNextPage(UIName.SceneList, area);

		//等待場景列表打開
		yield return new WaitForUI(UIName.SceneList);
		this.scenePanel = UnityEngine.Object.FindObjectOfType<SceneListController>();
		if (this.scenePanel == null)
		{
			this.Stop();
			yield break;
		}
		this.mainPanel.Menu.enabled = true;
		this.mainPanel = null;
		// The comic blocks are looked up only after the comic player stops loading and the panel
		// tween finishes.
		while (this.scenePanel.comicPlayer.IsLoading)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForTweener(this.scenePanel.gameObject, WAIT_TIMEOUT);

		// The DNMComicBlock is the clickable entry whose Cost is checked, while the template block
		// only supplies the NewMark badge.
		DNMComicBlock comic = this.scenePanel.comicPlayer.FindComicBlock(comicIdx) as DNMComicBlock;
		if (comic == null)
		{
			this.Stop();
			yield break;
		}
		ComicBlock comicBlock = this.scenePanel.comicPlayer.FindTemplateBlock(comicIdx);
		GameObject newMark = null;
		if (comicBlock != null)
		{
			newMark = comicBlock.gameObject.FindInChild("NewMark");
			if (newMark != null)
			{
				// The badge is lifted onto the tutorial layer here and returned with MoveToUI
				// after the comic is clicked.
				TutorialManager.Instance.MoveToTutorial(newMark, 0);
			}
		}

		this.scenePanel.skipComrade = true;
		while (this.scenePanel.IsComicTransition || this.scenePanel.comicPlayer.IsPlaying
			|| this.scenePanel.comicPlayer.IsLoading)
		{
			yield return new WaitForEndOfFrame();
		}

		// Each time the message popup closes, action points are checked again, so the loop only
		// ends once they reach the comic's cost.
		while (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint < comic.Cost)
		{
			DNMTools.ShowMessage(ConstDataUtil.GetUIText(810));
			yield return new WaitForPopup();
		}
		yield return new WaitForClickWithTip(comic.gameObject,
		                              ConstDataUtil.GetTutorialTip(303),
		                              null, true);
		this.scenePanel.skipComrade = false;

		//移動到UI上
		this.scenePanel = null;
		if (newMark != null)
		{
			TutorialManager.Instance.MoveToUI(newMark);
		}

		//點關卡, 等待出現備戰介面
		yield return new WaitForUI(UIName.BattlePrepare, true, 10f);
		BattlePrepareController preparePanel = UnityEngine.Object.FindObjectOfType<BattlePrepareController>();
		if (preparePanel == null)
		{
			this.Stop();
			yield break;
		}

		//遮掉非目標UI, 指向元素相剋UI並顯示指示文字
		GameObject mask1 = null;
		// The custom mask is optional; without the prefab only the standard mask is shown.
		if (customMask1 != null)
		{
			mask1 = TutorialManager.Instance.AddTutorialChild(customMask1);
		}

		TutorialManager.Instance.ShowMask();
		TutorialManager.Instance.MoveToTutorial(preparePanel.stageElementController.gameObject, 0);
		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(305), new Vector3(-168f, 81f));

		//等待玩家點任意地方
		yield return new WaitForClickAny();

		//解遮罩
		TutorialManager.Instance.MoveToUI(preparePanel.stageElementController.gameObject);
		TutorialManager.Instance.HideTip();
		TutorialManager.Instance.HideMask();
		if (mask1 != null)
		{
			UnityEngine.Object.Destroy(mask1);
		}

		//點擊開始按鈕
		yield return new WaitForClickWithTip(preparePanel.startBtn.gameObject, ConstDataUtil.GetTutorialTip(306), null, true);

		//等待戰鬥場景
		yield return new WaitForResponse(typeof(BattleStartReq), Response_Result.success_EnterBattleScene);
		// The panels from before the battle are dropped here, so OnTerminate does not touch them
		// after the scene changes.
		this.mainPanel = null;
		this.scenePanel = null;
		this.comradePanel = null;

		// =============================================================

		yield return new WaitForTutorialUI("6Battle3DScene");
		TutorialManager.Instance.IsBlockUI = true;

		//關掉功能列
		this.battlePanel = UnityEngine.Object.FindObjectOfType<BattleUIController>();
		if (this.battlePanel == null)
		{
			this.Stop();
			yield break;
		}
		// Falls back to the pause button when the top-right anchor is missing; OnTerminate uses
		// the same lookup.
		GameObject funcView = this.battlePanel.uiGroup.FindInChild("Anchor - TopRight");
		if (funcView == null)
		{
			funcView = this.battlePanel.pauseButton.gameObject;
		}
		this.battlePanel.m_TwRotationFullAuto.gameObject.SetActive(false);
		funcView.SetActive(false);

		//等AI開始
		TutorialManager.Instance.IsBlockUI = false;
		// Polls each frame until the AI module's game timer exists and is enabled, meaning the
		// battle is running.
		while (Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer == null || !Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer.IsEnable())
		{
			yield return new WaitForEndOfFrame();
		}

		// From here every creature is disabled, god mode is on and scene clicks are blocked;
		// OnTerminate undoes the first three if the tutorial stops inside the battle scene.
		Singleton<BattleUIController>.Instance.LockAllActorUI(true);
		TutorialUtility.EnableAllCreature(false);

		//開啟無敵模式, 敵我鎖定
		TutorialUtility.EnableGodMode(true);

		//遮掉戰場
		TutorialUtility.EnableBattleSceneClick(false);

		//文字提示"點畫面繼續"
		yield return new DNMClickAny(307, tipPos, false);

		//找到我方角色, 指出角色
		var attackAI = TutorialUtility.FindFirstActorByCardID(attackCardID);
		// The actor is found by the card ID, which may come from needList.
		if (attackAI == null)
		{
			Debug.Log("教學失敗, 找不到場上角色");
			this.Stop();
			yield break;
		}
		// Only this actor is enabled, so it alone can be clicked.
		TutorialUtility.EnableCreature(attackAI.MyCreature.ID, true);

		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(308), tipPos3);

		//等角色點擊
		yield return new DNMActorClick(attackAI, true);

		TutorialManager.Instance.HideTip();

		//等待技能演出做完才能點
		TutorialManager.Instance.IsBlockUI = true;
		// Input stays blocked until the skill tween finishes.
		yield return new WaitForTweener(this.battlePanel.skillTween.gameObject, WAIT_TIMEOUT);

		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(313), tipPos);

		//打開戰場
		TutorialUtility.EnableBattleSceneClick(true);
		TutorialManager.Instance.IsBlockUI = false;

		//點下場景, 角色移動一段距離
		yield return new DNMActorMoveTo(attackAI, actorMoveTo, moveRadius);

		//遮掉戰場
		TutorialUtility.EnableBattleSceneClick(false);
		TutorialManager.Instance.IsBlockUI = true;
		TutorialManager.Instance.HideTip();

		//把角色定罩幕(用敵我識別來實作)
		TutorialUtility.EnableCreature(attackAI.MyCreature.ID, false);

		//等敵我識別燈閃爍可以點
		ActorUIObj actorUI = Singleton<BattleUIController>.Instance.GetActorUIObj(attackAI.MyCreature.ID);
		// The actor's UI object supplies the icon and skill buttons that the following tips and
		// finger point at.
		if (actorUI == null)
		{
			Debug.LogWarning("找不到角色UI, id=" + attackAI.MyCreature.ID);
			this.Stop();
			yield break;
		}

		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(309), actorUI.m_ActorSpriteBtn.m_DnmIcon.transform);

		yield return new WaitForClickAny();

		//文字提示點任何地方繼續
		yield return new DNMClickAny(310, tipPos2, false);

		//滿力槽
		Singleton<BattleUIController>.Instance.FillMaxSpValue();

		//提示點技能鈕
		TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(311), tipPos2);

		//手指
		GameObject fingerPrefab = Resources.Load<GameObject>("Tutorial/TutorialFinger");
		GameObject finger = null;
		// Without the finger prefab the step goes on with only the tip.
		if (fingerPrefab != null)
		{
			finger = TutorialManager.Instance.AddTutorialChild(fingerPrefab);
			Transform fingerTrans = finger.transform;
			// Both ends are in tutorial-layer coordinates and moved 30 units down; the finger is
			// turned 180 degrees and slides from the actor icon toward the skill icon.
			Vector3 targetPos = TutorialManager.GetPositionAtTutorial(actorUI.m_ActorSpriteBtn.m_DnmIcon.gameObject);
			targetPos.y -= 30f;
			fingerTrans.localEulerAngles = new Vector3(0f, 0f, 180f);
			fingerTrans.localPosition = targetPos;
			FingerController fingerCtrl = finger.AddComponent<FingerController>();
			Vector3 toPos = TutorialManager.GetPositionAtTutorial(actorUI.m_SkillSpriteBtn.m_DnmIcon.gameObject);
			toPos.y -= 30f;
			fingerCtrl.moveTo = toPos;
		}
		TutorialManager.Instance.MoveToTutorial(actorUI.m_RootNodeObj, 0);

		// Actor UI is unlocked only while waiting for this actor's skill, then locked again.
		Singleton<BattleUIController>.Instance.LockAllActorUI(false);
		yield return new DNMWaitForSkill(attackAI.MyCreature.ID);
		Singleton<BattleUIController>.Instance.LockAllActorUI(true);

		//把角色恢復
		TutorialUtility.EnableCreature(attackAI.MyCreature.ID, true);

		//關掉手指
		if (finger != null)
		{
			NGUITools.Destroy(finger);
		}

		TutorialManager.Instance.HideTip();
		TutorialManager.Instance.MoveToUI(actorUI.m_RootNodeObj);

		yield return new WaitForSeconds(1f);

		//遮罩角色, 點任何地方
		TutorialUtility.EnableCreature(attackAI.MyCreature.ID, false);
		yield return new DNMClickAny(312, tipPos2, false);

		//解罩幕
		TutorialUtility.EnableAllCreature(true);

		//開啟戰場上的點擊
		TutorialManager.Instance.IsBlockUI = false;

		TutorialUtility.EnableBattleSceneClick(true);
		Singleton<BattleUIController>.Instance.LockAllActorUI(false);

		//等待戰鬥結束
		yield return new WaitForResponse(typeof(BattleEndReq), Response_Result.success_RemoveReward);

		//教學結束
		if (item != null)
		{
			item.Status = (int)Status.BattleEnd;
		}

		//打開功能列
		this.battlePanel.m_TwRotationFullAuto.gameObject.SetActive(true);
		// The function view shown again is the same object hidden at the start of the battle,
		// including the pause-button fallback.
		funcView.SetActive(true);
		funcView = null;
		this.battlePanel = null;

		//跳回主畫面
		yield return new WaitForTutorialUI("4Main");
	}

	/// <summary>
	/// Undoes any changes still in place when the tutorial stops early; battle changes are undone
	/// only while the battle scene is loaded.
	/// </summary>
	protected override void OnTerminate()
	{
		if (Application.loadedLevelName == "6Battle3DScene")
		{
			TutorialUtility.EnableAllCreature(true);
			TutorialUtility.EnableGodMode(false);
			Singleton<BattleUIController>.Instance.LockAllActorUI(false);
		}

		if (this.comradePanel != null)
		{
			this.comradePanel.scrollPanel.enabled = true;
			this.comradePanel = null;
		}

		if (this.mainPanel != null)
		{
			this.mainPanel.Menu.enabled = true;
			this.mainPanel = null;
		}

		if (this.scenePanel != null)
		{
			this.scenePanel.skipComrade = false;
			this.scenePanel = null;
		}

		if (this.battlePanel != null)
		{
			GameObject funcView = this.battlePanel.uiGroup.FindInChild("Anchor - TopRight");
			if (funcView == null)
			{
				funcView = this.battlePanel.pauseButton.gameObject;
			}
			this.battlePanel.m_TwRotationFullAuto.gameObject.SetActive(true);
			funcView.SetActive(true);
			this.battlePanel = null;
		}
	}
}
