/*
 * Scripts the first battle as a coroutine. After the login scene it plays the boot drama, builds a
 * three-member party and a fixed stage into the battle module's current info, and loads the battle
 * scene. The player then selects an actor, moves it near the boss, fights until the boss falls to
 * 99% HP, and watches the boss's slot 0 skill make that actor dizzy. Dramas are shown between
 * these phases. Creatures are switched on one by one so that only the guided one responds. It ends
 * by opening the tutorial drama page and yielding its controller.
 */
using System.Linq;
using Galnevia.Tutorial;
using UnityEngine;

public class FirstBattleTutorialScript : TutorialScript
{
	/// <summary>
	/// Seconds allowed, in unscaled time, for the boss skill to make the actor dizzy; the script
	/// also waits this long after the actor becomes dizzy.
	/// </summary>
	private const float SKILL_TIMEOUT = 3f;

	public FirstBattleTutorialScript()
	{
	}

	protected override System.Collections.IEnumerator OnTutorial(object data)
	{
		yield return new WaitForTutorialUI("3Login");
		yield return new WaitForPopup();
		ServerTime.Startup(0, 8);
		int stageID = 900999;
		int drama1 = ConstDataUtil.GetIVariable(0xbc);
		int drama2 = ConstDataUtil.GetIVariable(0xbd);
		int drama3 = ConstDataUtil.GetIVariable(0xbe);
		// Screen position shared by every tip shown in the battle steps.
		var tipPos = new UnityEngine.Vector3(0f, 190f, 0f);
		float bossHPPercetange = 0.99f;
		float tutorialDelay = ConstDataUtil.GetFVariable(0x18);
		// Starting value only: before use it is replaced by a point 7 units left of the boss.
		var moveTo = new UnityEngine.Vector3(7.06f, 0f, -10f);
		float moveRadius = 7f;
		// Default card IDs for the three slots. When the tutorial data has at least three needed
		// entries, each value1 goes through FullToHalf and replaces its default.
		var memberList = new System.Collections.Generic.List<int>
		{
			1, 
			2, 
			3
		};
		int memberNum = Enumerable.Count(memberList);
		TutorialItem tutorialItem = data as TutorialItem;
		if (null != tutorialItem && Enumerable.Count(tutorialItem.needList) >= memberNum)
		{
			for (int i = 0; i < memberNum; i++)
			{
				memberList[i] = ConstDataUtil.FullToHalf(Enumerable.ElementAt(tutorialItem.needList, i).value1);
			}
		}
		Singleton<UIManager>.Instance.Open(UIName.BootDrama);
		yield return new WaitForUI(UIName.BootDrama);
		BootDramaController2 bootPanel = Object.FindObjectOfType<BootDramaController2>();
		if (null == bootPanel)
		{
			Stop();
			yield break;
		}
		LoginController loginPanel = Object.FindObjectOfType<LoginController>();
		// Any login page found is hidden while the boot drama plays.
		if (null != loginPanel)
		{
			NGUITools.SetActive(loginPanel.gameObject, false);
		}
		yield return bootPanel;
		// The party and stage are built here and stored as the battle module's current battle info
		// before the battle scene is loaded.
		var info = new BattlePrepareInfo();
		PartyItem party = new PartyItem(0, new System.Collections.Generic.List<bool> { false });
		// Unique IDs run 1 to 3 by slot, so party.MemberList[1] later resolves to the AI machine
		// of the second card.
		for (int j = 0; j < memberNum; j++)
		{
			CardItem card = CardItem.CreateCardItem(new DivinaMProtocol.Common.CardInfo
			{
				m_iUniqueID = j + 1,
				m_iCardID = memberList[j]
			}, BaseCard.eCardType.PLAYERCARD);
			party.ChangeMember(j, card, false);
		}
		info.party = party;
		info.stage = StageItem.Create(stageID, 1);
		ModuleBase<BattleModule>.Instance.CurrentBattleInfo = info;
		ModuleBase<SaveDataMgr>.Instance.EnterBattleStage(info.stage.Data.n_SCENE_ID_1);
		DNMTools.LoadLevel("6Battle3DScene", true);
		yield return new WaitForTutorialUI("6Battle3DScene");
		BattleUIController battlePanel = Object.FindObjectOfType<BattleUIController>();
		if (null == battlePanel)
		{
			Stop();
			yield break;
		}
		// The battle UI group is hidden, then the loop waits one frame at a time until the AI
		// module's game timer exists and is enabled.
		NGUITools.SetActive(battlePanel.uiGroup, false);
		while (null == Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer || !Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer.IsEnable())
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		TutorialManager.Instance.IsBlockUI = true;
		// Input is blocked for the configured delay; a delay of zero or less skips the wait.
		if (tutorialDelay > 0f)
		{
			yield return new UnityEngine.WaitForSeconds(tutorialDelay);
		}
		TutorialManager.Instance.IsBlockUI = false;
		// All creatures are disabled so that only those enabled in each step below can respond.
		TutorialUtility.EnableAllCreature(false);
		Singleton<UIManager>.Instance.Popup(UIName.Drama, DramaItem.Create(drama1));
		yield return new WaitForDrama();
		TutorialManager.Instance.IsBlockUI = true;
		yield return new DNMClickAny(0x3e9, tipPos, false);
		TutorialManager.Instance.HideTip();
		TutorialManager.Instance.IsBlockUI = false;
		// The second party member is the guided actor. If its AI machine or the boss's is null,
		// the guided steps are skipped but the dramas still play.
		DnmAI.DnmAIStateMachine player = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(party.MemberList[1].UniqueID);
		DnmAI.DnmAIStateMachine boss = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(Singleton<DnmAI.DnmAIModule>.Instance.GetBoss().ID);
		if (null != player && null != boss)
		{
			TutorialUtility.EnableCreature(player.MyCreature.ID, true);
			TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(0x3ea), tipPos);
			// Scene clicks are off while the player must click the actor.
			TutorialUtility.EnableBattleSceneClick(false);
			yield return new DNMActorClick(player);
			TutorialUtility.EnableBattleSceneClick(true);
			TutorialUtility.EnableCreature(player.MyCreature.ID, false);
			TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(0x3eb), tipPos);
			TutorialUtility.EnableCreature(player.MyCreature.ID, true);
			TutorialUtility.EnableCreature(boss.MyCreature.ID, true);
			// Example: a boss at x = 12 gives a target at x = 5 with the same y and z, passed with
			// moveRadius 7.
			moveTo = boss.CurPos;
			moveTo.x -= 7f;
			yield return new DNMActorMoveTo(player, moveTo, moveRadius);
			TutorialUtility.EnableBattleSceneClick(false);
			TutorialUtility.EnableCreature(player.MyCreature.ID, false);
			yield return new DNMClickAny(0x3ec, tipPos, false);
			// The actor's collider is switched off, then HP is checked once per frame. With MaxHP
			// 1000 the loop ends at HP 990, because 990/1000 = 0.99 is not greater than 0.99.
			UnityEngine.Collider collider = player.collider;
			if (null != collider)
			{
				collider.enabled = false;
			}
			TutorialUtility.EnableCreature(player.MyCreature.ID, true);
			double percetange;
			do
			{
				yield return new UnityEngine.WaitForEndOfFrame();
				percetange = (double)boss.MyCreature.HP / boss.MyCreature.MaxHP;
			}
			while (percetange > bossHPPercetange);
			TutorialManager.Instance.HideTip();
			TutorialUtility.EnableCreature(player.MyCreature.ID, false);
			TutorialUtility.EnableCreature(boss.MyCreature.ID, false);
		}
		Singleton<UIManager>.Instance.Popup(UIName.Drama, DramaItem.Create(drama2));
		yield return new WaitForDrama();
		if (null != boss && null != player)
		{
			SKILL_DATA bossSkill = boss.MyCreature.GetSlotSkill(0);
			if (null != bossSkill)
			{
				// The boss casts its slot 0 skill with all creatures enabled. If the actor is not
				// dizzy within 3 unscaled seconds the tutorial stops. Otherwise it waits 3 more
				// seconds, then disables creatures again.
				TutorialManager.Instance.IsBlockUI = true;
				TutorialUtility.EnableAllCreature(true);
				Singleton<DnmAI.DnmAIModule>.Instance.UseSlotSkill(boss.MyCreature.ID, bossSkill);
				float timeLeft = 0f;
				while (!player.MyCreature.IsDizzy())
				{
					yield return new UnityEngine.WaitForEndOfFrame();
					timeLeft += UnityEngine.Time.unscaledDeltaTime;
					if (timeLeft >= SKILL_TIMEOUT)
					{
						Stop();
						yield break;
					}
				}
				yield return new UnityEngine.WaitForSeconds(SKILL_TIMEOUT);
				TutorialManager.Instance.IsBlockUI = false;
				TutorialUtility.EnableAllCreature(false);
			}
		}
		Singleton<UIManager>.Instance.Popup(UIName.Drama, DramaItem.Create(drama3));
		yield return new WaitForDrama();
		Singleton<UIManager>.Instance.Open(UIName.TutorialDrama);
		yield return new WaitForUI(UIName.TutorialDrama, true, -1f);
		TutorialDramaController tutorialPanel = Object.FindObjectOfType<TutorialDramaController>();
		if (null == tutorialPanel)
		{
			Stop();
			yield break;
		}
		yield return tutorialPanel;
		yield break;
	}

	/// <summary>
	/// Restores scene clicks, which the guided steps switch off.
	/// </summary>
	protected override void OnTerminate()
	{
		TutorialUtility.EnableBattleSceneClick(true);
	}
}
