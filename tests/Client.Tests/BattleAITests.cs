/*
 * Runs the battle AI against fighters placed by hand. BattleArena reads the constant data,
 * initialises DnmAIModule with a camera above the field, and joins each creature to the module's
 * pool with its own object, adapter and the state machine RegisterAI returns. The tests then
 * notify the module or call its buff methods, and step frames until a machine's state name, target
 * or position shows the outcome. Machines read the shared static creature pool, which Join points
 * at the module's pool on every join.
 */
using DnmAI;
using UnityEngine;
using Xunit;

/// <summary>
/// A battle field as DnmAIModule.AddActorObjInScene builds it, without the models: each fighter is
/// an object with an Actor3DBehaviour, its adapter, and the machine RegisterAI gives it.
/// </summary>
static class BattleArena
{
	public static DnmAIModule Open()
	{
		Game.ReadShipped("DN_CONSTDATA_JP");
		DnmAIModule ai = Singleton<DnmAIModule>.Instance;
		// Its Start loads the stage in play (here none) before the field is set up by hand.
		EngineLoop.Step(1f / 30f);
		// Init runs after that first frame, and m_bLoadStart is set by hand because no stage is
		// loaded.
		ai.Init();
		ai.m_bLoadStart = true;
		// The battle camera looks down on the field, so the field's middle is on screen.
		ai.m_3DCamera = new GameObject("Camera3D").AddComponent<Camera>();
		ai.m_3DCamera.transform.position = new Vector3(0, 80, -80);
		ai.m_3DCamera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -80, 80));
		return ai;
	}

	/// <summary>
	/// A hero with empty card data; its ID is set after construction.
	/// </summary>
	public static CActor Hero(long id) { var hero = new CActor { m_ConstData = new CARD_DATA() }; hero.ID = id; return hero; }

	/// <summary>A mob of the enemy side whose AI is AI_COMBAT 1 (melee on the hate list's first).</summary>
	public static CMob Mob(long id) { var mob = new CMob { m_ConstData = new MOB_DATA { n_FACTION = 2, n_ACTION = 6000001 } }; mob.ID = id; return mob; }

	/// <summary>
	/// Every fighter gets 500 HP and max HP and a normal attack with range 10, the reach the chase
	/// test measures. The adapter is set on the machine after RegisterAI, and the static
	/// m_CreaturePool is pointed at this module's pool on each call, so every machine sees the last
	/// module opened.
	/// </summary>
	public static DnmAIStateMachine Join(DnmAIModule ai, Creature.CCreature cre, Vector3 pos)
	{
		cre.JoinGame = true;
		cre.HP = cre.m_BaseData.n_MaxHP = 500;
		cre.m_Attribute.m_NormalAtk = new SKILL_DATA { n_ID = 300001, n_MODIFY_RANGE = 10 };
		var obj = new GameObject("Actor" + cre.ID);
		var act = obj.AddComponent<Actor3DBehaviour>();
		act.CachedTransform.localPosition = pos;
		var adapter = new ActorBehaviourAdapter();
		adapter.SetBehaviour(act);
		ai.m_CreaturePool.Add(cre.ID, cre);
		DnmAIStateMachine machine = ai.RegisterAI(cre, obj);
		machine.m_Behaviour = adapter;
		DnmAIStateMachine.m_CreaturePool = ai.m_CreaturePool;
		return machine;
	}

	/// <summary>
	/// Tests wait on states by name, such as "AIStateFight" or "AIStateFindTarget".
	/// </summary>
	public static string State(DnmAIStateMachine machine) { return machine.CurState.StateName; }
}

public class BattleAIMachineTests
{
	[Fact]
	public void TheMobChasesTheMostHatedHeroFightsItAndTurnsToTheNextWhenItDies()
	{
		using (var game = new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			CActor near = BattleArena.Hero(1), hated = BattleArena.Hero(2);
			BattleArena.Join(ai, near, new Vector3(0, 0, 8));
			BattleArena.Join(ai, hated, new Vector3(-12, 0, 0));
			DnmAIStateMachine mob = BattleArena.Join(ai, BattleArena.Mob(-1), new Vector3(5, 0, 0));
			Assert.IsType<DnmAIStateMachine>(mob);
			// Hate 50 on hero 1 and 100 on hero 2 make hero 2 the most hated.
			mob.MyCreature.UpdateHateList(1, 50, 0, 0f);
			mob.MyCreature.UpdateHateList(2, 100, 0, 0f);
			ai.NotifyMachine((int)AI_NOTIFY.e_INIT_CREATURE, 0, 0, 0f);

			// The near hero is already in reach, but the mob walks to the most hated one first.
			game.Until(() => BattleArena.State(mob) == "AIStateFight");
			// The mob starts at x 5 and the hated hero stands at x -12; walking until it is 10
			// away leaves it near x -2, inside the asserted range.
			Assert.Equal(2, mob.TrgCreatureID);
			Assert.InRange(mob.CurPos.x, -2.5f, -1.5f);   // 10 (its reach) from the hated hero

			// With hero 2 dead the mob turns to hero 1, the one left on its hate list.
			hated.m_Attribute.m_bDead = true;
			game.Until(() => mob.TrgCreatureID == 1 && BattleArena.State(mob) == "AIStateFight");
		}
	}

	[Fact]
	public void AKnockBackSlidesTheMobAlongTheHitAndReturnsToTheSearch()
	{
		using (var game = new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			DnmAIStateMachine mob = BattleArena.Join(ai, BattleArena.Mob(-1), new Vector3(0, 0, 0));
			ai.NotifyMachine((int)AI_NOTIFY.e_INIT_CREATURE, 0, 0, 0f);
			game.Until(() => BattleArena.State(mob) == "AIStateFindTarget");

			// Forces the beat-back state on the machine with ID -1; after notifying knock-back
			// with 3, 4 and 5 the mob stands at x 3, z 4.
			ai.SwitchState(-1, DnmAISTATE.e_STATE_BEATBACK);
			EngineLoop.Step(1f / 30f);
			ai.NotifyMachine((int)AI_NOTIFY.e_BEAT_BACK, 3, 4, 5f);
			game.Until(() => BattleArena.State(mob) == "AIStateFindTarget");
			Assert.Equal(3f, mob.CurPos.x, 3);
			Assert.Equal(4f, mob.CurPos.z, 3);

			// With no knock-back notify, the state gives up after its time and leaves the mob in place.
			ai.SwitchState(-1, DnmAISTATE.e_STATE_BEATBACK);
			EngineLoop.Step(1f / 30f);
			Assert.Equal("AIStateBeatBack", BattleArena.State(mob));
			game.Until(() => BattleArena.State(mob) == "AIStateFindTarget");
			Assert.Equal(3f, mob.CurPos.x, 3);
		}
	}

	[Fact]
	public void AMobWithoutHateScansForAnEnemyPutsItOnItsHateListAndWalksToIt()
	{
		using (var game = new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			BattleArena.Join(ai, BattleArena.Hero(1), new Vector3(-20, 0, 0));
			BattleArena.Join(ai, BattleArena.Mob(-2), new Vector3(0, 0, 15));   // its own side: never taken
			DnmAIStateMachine mob = BattleArena.Join(ai, BattleArena.Mob(-1), new Vector3(10, 0, 0));
			ai.NotifyMachine((int)AI_NOTIFY.e_INIT_CREATURE, 0, 0, 0f);
			// Once moving, the mob has put hero 1 on its hate list and set m_vAtkPos to that
			// hero's place.
			game.Until(() => mob.IsMoving);
			Assert.Equal(1, mob.TrgCreatureID);
			Assert.Equal(1, mob.MyCreature.GetHateTarget().m_nIdentify);
			Assert.Equal(new Vector3(-20, 0, 0), mob.m_vAtkPos);
		}
	}

	[Fact]
	public void TheLevelSearchTakesTheHighestLevelEnemyAndAmongThoseTheLowestHP()
	{
		using (new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			DnmAIStateMachine mob = BattleArena.Join(ai, BattleArena.Mob(-1), new Vector3(0, 0, 0));
			// Heroes 1 to 3 are level 5 with HP 300, 200 and 400, hero 4 level 3 with HP 100: the
			// default search takes level 5 and then the lowest HP, hero 2; with m_nCond 2 the test
			// expects hero 4.
			int[][] heroes = { new[] { 5, 300 }, new[] { 5, 200 }, new[] { 5, 400 }, new[] { 3, 100 } };
			for (int i = 0; i < heroes.Length; i++)
			{
				CActor hero = BattleArena.Hero(i + 1);
				BattleArena.Join(ai, hero, new Vector3(10 * i, 0, 0));
				hero.m_Attribute.m_nLevel = heroes[i][0];
				hero.HP = heroes[i][1];
			}
			Assert.Equal(1, new AI_Act_FindLV { m_nResFaciton = (int)ResFaction.eEnemy }.Action(System.IntPtr.Zero, -1));
			Assert.Equal(2, mob.TargetCreature.ID);
			new AI_Act_FindLV { m_nCond = 2, m_nResFaciton = (int)ResFaction.eEnemy }.Action(System.IntPtr.Zero, -1);
			Assert.Equal(4, mob.TargetCreature.ID);
		}
	}
}

public class BattleAIBuffTests
{
	/// <summary>A skill on its caster alone whose state row (SKILL_EFFECT_BUFF 1) adds 30 attack.</summary>
	static SKILL_DATA AttackUp(int eigen, int seconds)
	{
		// eigen is the stack kind that DelStackBuff and AddResist take; seconds is the duration.
		return new SKILL_DATA { n_ID = 300010, n_VALIDTARGET_FLAG = 1, n_EFFECT_BUFF = 6400001, n_EIGEN_BUFF = eigen, n_DURATION = seconds };
	}

	[Fact]
	public void ASelfBuffRaisesAttackUntilItsTimeRunsOut()
	{
		using (var game = new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			CActor hero = BattleArena.Hero(1);
			hero.m_BaseData.n_ATK = 100;
			BattleArena.Join(ai, hero, new Vector3(0, 0, 0));

			// ATK 100 plus 30 gives 130 as effective value 2 while the one-second buff lasts; when
			// it runs out the dictionary empties and the value is back to 100.
			Assert.Equal(1, ai.AddBuff(hero, AttackUp(0, 1), ActorCommandType.Buff));
			Assert.Single(hero.m_BuffSet.m_dicBuff);
			Assert.Equal(130, hero.GetEffIntValue(2));

			game.Until(() => hero.m_BuffSet.m_dicBuff.Count == 0);
			Assert.Equal(100, hero.GetEffIntValue(2));
		}
	}

	[Fact]
	public void BuffsOfOneStackKindAddUpAreRemovedTogetherAndAResistedKindIsRefused()
	{
		using (new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			CActor hero = BattleArena.Hero(1);
			BattleArena.Join(ai, hero, new Vector3(0, 0, 0));
			// Two buffs of kind 7 and one of kind 8 add 3 × 30 = 90 to an attack of 0.
			// DelStackBuff(7) removes both kind-7 buffs, leaving 30, and after AddResist(7) a new
			// kind-7 buff is refused, so the value stays 30.
			ai.AddBuff(hero, AttackUp(7, 60), ActorCommandType.Buff);
			ai.AddBuff(hero, AttackUp(7, 60), ActorCommandType.Buff);
			ai.AddBuff(hero, AttackUp(8, 60), ActorCommandType.Buff);
			Assert.Equal(90, hero.GetEffIntValue(2));

			hero.m_BuffSet.DelStackBuff(7);
			Assert.Single(hero.m_BuffSet.m_dicBuff);
			Assert.Equal(30, hero.GetEffIntValue(2));

			hero.m_BuffSet.AddResist(7);
			ai.AddBuff(hero, AttackUp(7, 60), ActorCommandType.Buff);
			Assert.Equal(30, hero.GetEffIntValue(2));
		}
	}

	[Fact]
	public void TheBossTutorialsUndeadBuffHoldsTheBossAtOneHPUntilWeakAndOnceRemovedTheBlowKills()
	{
		using (new Game())
		{
			DnmAIModule ai = BattleArena.Open();
			CActor hero = BattleArena.Hero(1);
			hero.m_BaseData.n_ATK = 1000;
			BattleArena.Join(ai, hero, new Vector3(0, 0, 0));
			CMob bossCre = BattleArena.Mob(-1);
			bossCre.m_BaseData.n_WEAK = 10000;
			DnmAIStateMachine boss = BattleArena.Join(ai, bossCre, new Vector3(5, 0, 0));
			// A battle skill (always hits) on every enemy: weapon damage by SKILL_EFFECT_DIRECT 1.
			var blow = new SKILL_DATA { n_ID = 300011, n_SKILL_TYPE = 2, n_VALIDTARGET_FLAG = 2, n_EFFECT_AREA_RADIUS = 100, n_EFFECT_DIRECT = 6200001 };

			// Buff 399001 comes from the data with a very long duration; the blow then leaves the
			// boss at 1 HP, and weak with n_WEAK 10000.
			boss.DoAddBuffCmd(399001, 9999999f);
			ai.AddBuff(hero, blow, ActorCommandType.Buff);
			Assert.Equal(1, bossCre.HP);
			Assert.True(bossCre.IsWeak());

			// Removing the stack kind of buff 399001 lets the next blow kill the boss.
			bossCre.m_BuffSet.DelStackBuff(ConstDataUtil.GetRowData<SKILL_DATA>(399001).n_EIGEN_BUFF);
			ai.AddBuff(hero, blow, ActorCommandType.Buff);
			Assert.True(bossCre.IsDead());
		}
	}
}
