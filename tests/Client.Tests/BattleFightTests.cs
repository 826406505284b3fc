using System.Linq;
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
}
