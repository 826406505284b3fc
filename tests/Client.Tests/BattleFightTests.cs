using System;
using System.Linq;
using System.Reflection;
using DivinaMProtocol;
using DnmAI;
using UnityEngine;
using Xunit;

public class BattleFightTests
{
	/// <summary>The battle scene's own objects, made as the scene holds them: inspector fields wired before they wake.</summary>
	static void BuildScene()
	{
		foreach (string name in new[] { "PlayCtrller", "DropItemManager", "BlackGoddessUIController", "BattleUIController", "BlackGoddessController" })
		{
			var go = new GameObject(name);
			go.SetActive(false);
			Component owner = go.AddComponent(typeof(DnmAIModule).Assembly.GetType(name));
			if (owner is BattleUIController ui)
			{
				// The fighter's UI slot prefab: AddActorUIObj finds its parts by name.
				ui.m_Prefab_ActorUIObj = new GameObject("ActorUIObj");
				foreach (string part in new[] { "ActorDnmIcon", "SkillIcon1", "ActorFront" })
					NGUITools.AddChild(ui.m_Prefab_ActorUIObj).name = part;
				// The skill charge bar, filled by its tween, and the SP point labels.
				NGUITools.AddChild(ui.m_Prefab_ActorUIObj).name = "ActorBar";
				ui.m_Prefab_ActorUIObj.FindInChild("ActorBar").AddComponent<TweenFill>();
				foreach (string part in new[] { "ActorTextNormal", "ActorTextUse" })
					NGUITools.AddChild(ui.m_Prefab_ActorUIObj).AddComponent<UILabel>().name = part;
			}
			foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (field.GetValue(owner) != null || field.IsDefined(typeof(HideInInspector), false))
					continue;
				Type type = field.FieldType;
				if (type.IsArray)
					field.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
				else if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
					field.SetValue(owner, Activator.CreateInstance(type));
				else
				{
					GameObject part = NGUITools.AddChild(go);
					part.name = field.Name;
					if (type.IsAbstract)
						type = type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract);
					field.SetValue(owner, type == typeof(GameObject) ? part : (object)part.AddComponent(type));
				}
			}
			if (name == "PlayCtrller")
				((LineRenderer)owner.GetType().GetField("m_MoveLineRender").GetValue(owner)).SetVertexCount(2);
			go.SetActive(true);
		}
	}

	/// <summary>The actor parts the build's Resources folders hold (ResourcesManager.LoadActorComponent): the
	/// shadow and the HP bars, each a slider whose foreground sprite shows the value.</summary>
	static void BuildActorComponents()
	{
		Resources.Add("ActorComponent/SH", new GameObject("SH"));
		foreach (string name in new[] { "HP_BAR_ACTOR", "HP_BAR_MOB", "HP_BAR_DAMAGE" })
		{
			var bar = new GameObject(name);
			bar.AddComponent<Billboard>();
			UISlider slider = bar.AddComponent<UISlider>();
			slider.foregroundWidget = NGUITools.AddChild(bar).AddComponent<UISprite>();
			Resources.Add("ActorComponent/" + name, bar);
		}
	}

	/// <summary>Sends the prepared battle's start and, in the battle scene, makes its module as the scene holds it (its 3D
	/// camera and log label wired): it wakes, builds the fighters and preloads their files.</summary>
	static DnmAIModule Start(Game game)
	{
		ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
		game.Until(() => Application.loadedLevelName == "6Battle3DScene");
		BuildScene();
		BuildActorComponents();
		var aiObj = new GameObject("DnmAIModule");
		aiObj.SetActive(false);
		DnmAIModule ai = aiObj.AddComponent<DnmAIModule>();
		ai.m_3DCamera = NGUITools.AddChild(aiObj).AddComponent<Camera>();
		ai.m_LabelLog = NGUITools.AddChild(aiObj).AddComponent<UILabel>();
		aiObj.SetActive(true);
		game.Until(() => ai.m_CreaturePool != null && ai.m_ListPrefabPath.Count == 0);
		return ai;
	}

	/// <summary>
	/// A stage started as the stage list does, fought in the battle scene over frames by the AI alone: the
	/// fighters are built from the data, the party finds, reaches and hits the scene's mobs (damage from
	/// the skill's effect row) until they fall while they come at it and hit back, and the win reaches the end
	/// of battle and its reply.
	/// </summary>
	[Fact]
	public void AStartedStageIsFoughtOverFramesToItsResult()
	{
		using (var game = new Game())
		{
			Assert.True(AccountKit.CheckVersion(game));
			BattleTown.Enter(game);
			// The party screen puts the player's card 5 (model ACTOR_05) beside the starter, card 1.
			ModuleBase<PartyModule>.Instance.SelectedParty.ChangeMember(1, ModuleBase<CardModule>.Instance.FindCardByCardID(200005));
			BattleTown.Prepare(BattleType.Normal, 1);
			DnmAIModule ai = Start(game);

			// The scene's two born points each hold the stage's mob, on the enemy side with its AI.
			CMob[] mobs = ai.m_CreaturePool.Values.OfType<CMob>().ToArray();
			Assert.Equal(2, mobs.Length);
			Assert.All(mobs, mob =>
			{
				Assert.Equal(100001, mob.FullID);
				Assert.Equal(2, mob.Faction);
				Assert.Equal((int)EN_ACTION_CMD.e_FindNear, AIStateBaseFindTarget.Get_AICOMBAT(mob.AIAction).n_ACTION);
			});
			CActor[] party = ai.m_CreaturePool.Values.OfType<CActor>().ToArray();
			CActor hero = party.Single(a => a.FullID == 200001);
			Assert.Equal(1, hero.Faction);
			Assert.Equal(60f, hero.RadiusScan);
			Assert.Equal(8, hero.m_Attribute.m_nAtkDistance);
			// Each fighter's model is in the scene: a blank prefab holding its (clip-less) Animation and the
			// capsule whose radius is its width (a fighter closer than that to another steps aside first).
			Assert.All(ai.m_dicAIMap.Values, machine => Assert.NotNull(machine.m_ActorObj.GetComponent<Animation>()));
			Assert.All(ai.m_dicAIMap.Values, machine => Assert.Equal(0.5f, machine.m_Behaviour.ModelW));

			// The fight runs over frames until the end of battle's reply has moved the world on.
			var before = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			int expBefore = before.Exp, goldBefore = before.Gold;
			var seen = ai.m_CreaturePool.Values.ToDictionary(c => c.ID, c => new System.Collections.Generic.List<long> { c.HP });
			var slows = new System.Collections.Generic.List<int> { 0 };
			// Once the hero fights, its special skill (SKILL_DATA 2, cast over 1.5 s) is ordered as the battle UI orders
			// it when its gauge is dropped on the skill icon; the hits card 1 lands after that are counted.
			bool ordered = false;
			int heroHitsAfter = 0;
			game.Until(() =>
			{
				if (!ordered && ai.GetAIMachine(hero.ID).CurState.StateName == "AIStateFight" && !hero.Casting)
					ordered = ai.UseSlotSkill(hero.ID, hero.GetSpSkill());
				else if (ordered)
					heroHitsAfter += mobs.Count(mob => seen[mob.ID].Last() - mob.HP == 104);
				foreach (Creature.CCreature fighter in ai.m_CreaturePool.Values)
					if (seen[fighter.ID].Last() != fighter.HP) seen[fighter.ID].Add(fighter.HP);
				int slow = hero.m_BuffSet.m_dicBuff.Values.Count(buff => buff.m_SkillData.n_EFFECT_BUFF > 0);
				if (mobs.Any(mob => !mob.IsDead()) && slows.Last() != slow) slows.Add(slow);
				return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress == 1;
			}, 40);

			// Each mob fell to the party's hits: card 1's takes 104, card 5's 113 (as DnmFightModule computes the
			// skill's attack effect; on the data hits are certain and never critical), until the last felled it; the
			// party stands and won.
			Assert.All(mobs, mob =>
			{
				Assert.True(mob.IsDead());
				Assert.Equal(400, seen[mob.ID].First());
				Assert.Equal(0, seen[mob.ID].Last());
				Assert.All(seen[mob.ID].Zip(seen[mob.ID].Skip(1)).SkipLast(1), hit => Assert.Contains(hit.First - hit.Second, new long[] { 104, 113 }));
			});
			Assert.All(party, actor => Assert.False(actor.IsDead()));
			// The ordered special went off after its cast (its cut-in, then its hit) and the hero fought on.
			Assert.Equal(2, hero.GetSpSkill().n_ID);
			Assert.NotEqual(0, heroHitsAfter);
			// The mobs walked up to the nearest enemy (their AI row: find near) and hit back, 42 a hit.
			long[] heroHP = seen[hero.ID].ToArray();
			Assert.True(heroHP.Length > 1);
			Assert.All(heroHP.Skip(1), (hp, i) => Assert.Equal(heroHP[i] - 42, hp));
			// Each of their hits also slowed the hero for a second (the strike's state row: speed -0.3): slows were
			// put on and ran out while the mobs still stood, and none is left on the hero, back at its own speed.
			Assert.Equal(1, slows[1]);
			Assert.Contains(slows.Zip(slows.Skip(1)), step => step.Second < step.First);
			Assert.Empty(hero.m_BuffSet.m_dicBuff);
			Assert.Equal(6f, hero.GetEffFloatValue((int)EffectKeep.eMoveSpeed), 3);
			Assert.All(party, actor => Assert.Equal("AIStateWin", ai.GetAIMachine(actor.ID).CurState.StateName));
			// The win was sent (SendBattleEndToServer) and its reply handled: stage 1 is cleared and the next opens.
			Assert.True(ai.m_bDoFinal);
			WorldModule world = ModuleBase<WorldModule>.Instance;
			Assert.Equal(StageState.Clear, world.FindStageByID(1).State);
			Assert.Equal(StageState.Avaiable, world.FindStageByID(2).State);
			// The result screen's data: the experience and gold before the win (kept as it was sent) against the
			// player's after the reply, the stage's 50 experience and 100 gold.
			SaveDataMgr saved = ModuleBase<SaveDataMgr>.Instance;
			Assert.Equal(expBefore, saved.OldEXP);
			Assert.Equal(goldBefore, saved.OldGold);
			Assert.Equal(expBefore + 50, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp);
			Assert.Equal(goldBefore + 100, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
		}
	}

	/// <summary>
	/// The survival page shows its stage's (SURVIVE_STAGE_ID) cost, the day's tries and the next reward of its gift
	/// group; a fight started on that stage brings in the scene's waves, a killed wave mob gives its MOB_JOYIN points,
	/// and the end leaves the progress as it was.
	/// </summary>
	[Fact]
	public void TheSurvivalPageShowsItsStageAndItsFightScoresWaveKillsWithoutMovingProgress()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			Game.ReadShipped("DN_TEXTDATA_JP");
			SurvivalUIController page = AccountKit.Screen<SurvivalUIController>((view, go) => TreasureKit.Fill(view));
			page.Show();
			game.Until(page.CheckCreated);
			Assert.Equal(new[] { "Stamina cost: 5", "Tries left: 3", "100 points", ConstDataUtil.GetUIText(276) + " X 300" },
				new[] { page.labelAPCost.text, page.labelNum.Text, page.labelNextPoints.text, page.labelReward.text });

			BattleTown.Prepare(BattleType.Living, ConstDataUtil.FullToHalf(ConstDataUtil.GetIVariable("SURVIVE_STAGE_ID")));
			DnmAIModule ai = Start(game);
			game.Until(() => ModuleBase<SaveDataMgr>.Instance.SurvivalPoints > 0, 60);
			// The scene's own two mobs fell, then the first wave's (team 1: MOB_JOYIN 1, 10 points a kill).
			Assert.Equal(10, ModuleBase<SaveDataMgr>.Instance.SurvivalPoints);
			Assert.Contains(ai.m_CreaturePool.Values, mob => mob.Team == 1 && mob.IsDead());
			bool? received = null;
			ModuleBase<BattleModule>.Instance.SendBattleEndToServer(false, false, ok => received = ok);
			game.Until(() => received != null);
			Assert.Equal(0, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress);
		}
	}
}
