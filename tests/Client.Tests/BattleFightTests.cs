using System;
using System.Linq;
using System.Reflection;
using DivinaMProtocol;
using DnmAI;
using UnityEngine;
using Xunit;

public class BattleFightTests
{
	[Fact]
	public void AStartedStageBuildsThePartyAndTheSceneMobsFromTheDataAndItsPreloadIsServed()
	{
		using (var game = new Game())
		{
			Assert.True(AccountKit.CheckVersion(game));
			BattleTown.Enter(game);
			BattleTown.Prepare(BattleType.Normal, 1);
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			game.Until(() => Application.loadedLevelName == "6Battle3DScene");

			// The battle scene's module, as the scene holds it: it wakes, builds the fighters and preloads.
			DnmAIModule ai = new GameObject("DnmAIModule").AddComponent<DnmAIModule>();
			// Every file the battle preloads is served: the loader completes and OnCompletePrefab clears the list.
			game.Until(() => ai.m_CreaturePool != null && ai.m_ListPrefabPath.Count == 0);

			// The scene's two born points each hold the stage's mob, on the enemy side with its AI.
			CMob[] mobs = ai.m_CreaturePool.Values.OfType<CMob>().ToArray();
			Assert.Equal(2, mobs.Length);
			Assert.All(mobs, mob =>
			{
				Assert.Equal(100001, mob.FullID);
				Assert.Equal(2, mob.Faction);
				Assert.NotNull(AIStateBaseFindTarget.Get_AICOMBAT(mob.AIAction));
				Assert.Equal(4f, mob.m_BaseData.f_SPEED);
				Assert.Equal(8, mob.m_Attribute.m_nAtkDistance);
			});
			CActor hero = Assert.Single(ai.m_CreaturePool.Values.OfType<CActor>());
			Assert.Equal(1, hero.Faction);
			Assert.Equal(60f, hero.RadiusScan);
			Assert.Equal(6f, hero.m_BaseData.f_SPEED);
			Assert.Equal(8, hero.m_Attribute.m_nAtkDistance);
			Assert.True(Singleton<ObjectPoolManager>.Instance.IsPrefabExist(hero.m_Avatar.m_sAtlasName));
			Assert.True(Singleton<ObjectPoolManager>.Instance.IsPrefabExist("MOB_01"));
		}
	}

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
			go.SetActive(true);
		}
	}

	[Fact]
	public void TheBattleSceneMakesTheFightersModelsAndStartsTheirMachines()
	{
		using (var game = new Game())
		{
			Assert.True(AccountKit.CheckVersion(game));
			BattleTown.Enter(game);
			BattleTown.Prepare(BattleType.Normal, 1);
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			game.Until(() => Application.loadedLevelName == "6Battle3DScene");
			BuildScene();
			DnmAIModule ai = new GameObject("DnmAIModule").AddComponent<DnmAIModule>();
			game.Until(() => ai.m_CreaturePool != null && ai.m_ListPrefabPath.Count == 0);
			for (int i = 0; i < 300; i++)
				EngineLoop.Step(1f / 30f);

			// Each fighter's model is in the scene, a blank prefab holding its (clip-less) Animation,
			// and its machine was told the fight started: the start state has ended.
			Assert.Equal(new long[] { -2, -1, 1004 }, ai.m_dicAIMap.Keys.OrderBy(k => k));
			Assert.All(ai.m_dicAIMap.Values, machine =>
			{
				Assert.NotNull(machine.m_ActorObj.GetComponent<Animation>());
				Assert.Equal("AIStateStart", machine.CurState.StateName);
				Assert.Equal(StateCreator.CState.StateStatus.e_END, machine.CurState.Status);
			});
			// The battle's actor build needs the HP bars the build's resources hold (none here), so
			// OnDarkFadeOK stops and the module never lets its machines run: no HP has fallen.
			Assert.All(ai.m_CreaturePool.Values, c => Assert.Equal(c.MaxHP, c.HP));
		}
	}
}
