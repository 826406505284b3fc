/*
 * Runs battle flows against the server object held by Game: stage start and end, action and
 * challenge point costs, daily play limits, drop tips, area bonuses, sudden events, PVP and assist
 * battles. It also covers the pure calculations for hate lists and magic-area attack. BattleTown
 * brings a new player to the state the town starts from. Its Prepare sets
 * BattleModule.CurrentBattleInfo, which every SendBattleStartReqToServer reads. Where the client
 * gives no callback, tests step frames until a visible effect appears, such as a new
 * StageSceneList instance, a replaced m_AssistInfo or a changed point counter. Screens are built
 * with AccountKit from the account tests.
 */
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Assist;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using UnityEngine;
using Xunit;

/// <summary>A new player with the shipped constant data and the first data load done, as the town sees it.</summary>
static class BattleTown
{
	public static void Enter(Game game)
	{
		// Constant data is read before the player exists and the modules start, so stage and mob
		// lookups in later steps have their tables.
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer();
		// The modules of this job are started as ModuleManager.Startup does, then the first data
		// load's replies they need are fetched.
		ModuleBase<PlayerDataModule>.Instance.Startup();
		ModuleBase<CardModule>.Instance.Startup();
		ModuleBase<ItemModule>.Instance.Startup();
		ModuleBase<PartyModule>.Instance.Startup();
		ModuleBase<WorldModule>.Instance.Startup();
		ModuleBase<PVPModule>.Instance.Startup();
		// Each Send blocks until its reply has been handled, so the player, inventory and party
		// data are all in place when Enter returns.
		game.Send<DivinaMProtocol.Player.SystemSeriesRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.Player.SystemSeriesReq(), cb));
		game.Send<DivinaMProtocol.Player.InventorySeriesRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.Player.InventorySeriesReq(), cb));
		game.Send<DivinaMProtocol.House.PartyListRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.House.PartyListReq(), cb));
	}

	public static BattlePrepareInfo Prepare(BattleType type, int stageID)
	{
		// The party is the selected one and the stage is looked up by its short id. Callers set
		// PVPUniqueID or AssistOwnerID on the returned info before sending a start.
		var info = new BattlePrepareInfo
		{
			type = type,
			party = ModuleBase<PartyModule>.Instance.SelectedParty,
			stage = ModuleBase<WorldModule>.Instance.FindStageByID(stageID),
		};
		ModuleBase<BattleModule>.Instance.CurrentBattleInfo = info;
		return info;
	}

	/// <summary>Starts stage 1 as the stage list does and ends it won.</summary>
	public static void ClearStageOne(Game game)
	{
		Prepare(BattleType.Normal, 1);
		// The start reply replaces SaveDataMgr's StageSceneList with a new list, and List !=
		// compares references, so a new instance shows the start was handled.
		List<int> scenes = ModuleBase<SaveDataMgr>.Instance.StageSceneList;
		ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
		game.Until(() => ModuleBase<SaveDataMgr>.Instance.StageSceneList != scenes);
		bool? received = null;
		// The callback gets whether the server took the end; received stays null until then, which
		// is what the wait checks.
		ModuleBase<BattleModule>.Instance.SendBattleEndToServer(true, true, ok => received = ok);
		game.Until(() => received != null);
		Assert.True(received);
	}
}

public class BattleWorldTests
{
	[Fact]
	public void ClearingAStageMovesTheWorldProgressAndFindsAnAssistBattle()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			WorldModule world = ModuleBase<WorldModule>.Instance;
			// Before any play, stage 1 is open, stage 2 is locked and the last world location is
			// 1.
			Assert.Equal(StageState.Avaiable, world.FindStageByID(1).State);
			Assert.Equal(StageState.Lock, world.FindStageByID(2).State);
			Assert.Equal(1, world.LastWorld.LocationID);

			BattleTown.ClearStageOne(game);

			// BattleModule reports the stage by its full id 900001, while the world's lookups take
			// the short id 1.
			Assert.Equal(900001, ModuleBase<BattleModule>.Instance.StageID);
			// One clear raises progress to 1, marks stage 1 cleared, opens stage 2 and finds an
			// assist battle for this player.
			Assert.Equal(1, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress);
			Assert.Equal(StageState.Clear, world.FindStageByID(1).State);
			Assert.Equal(StageState.Avaiable, world.FindStageByID(2).State);
			Assert.NotNull(ModuleBase<AssistModule>.Instance.FindMyAssistBattle());
		}
	}

	[Fact]
	public void ARefusedBattleStartLeavesTheStageUnplayed()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			StageItem locked = ModuleBase<WorldModule>.Instance.FindStageByID(2);
			BattleTown.Prepare(BattleType.Normal, 2);
			List<int> scenes = ModuleBase<SaveDataMgr>.Instance.StageSceneList;
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			// Requests go one at a time: once the next reply is in, the refusal has been handled.
			game.Send<DivinaMProtocol.House.PartyListRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.House.PartyListReq(), cb));

			// The refused start counts no play and leaves StageSceneList as the same instance.
			Assert.Equal(0, locked.PlayedCount);
			Assert.Same(scenes, ModuleBase<SaveDataMgr>.Instance.StageSceneList);
		}
	}

	[Fact]
	public void AStageStartSpendsItsCostAndWithTooFewPointsItIsRefused()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			// The seed's 30 AP: each start of stage 1 spends its n_COST, 5, told back.
			for (int left = 25; left >= 5; left -= 5)
			{
				// left is the action point total expected after each start, 25, 20, 15, 10 and 5,
				// so five starts spend 25 of the 30.
				BattleTown.Prepare(BattleType.Normal, 1);
				ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
				// ActionPoint only changes once the start reply is handled, so reaching left marks
				// each start as done before the next one.
				game.Until(() => player.ActionPoint == left);
			}
			// The activity stage 4 costs 10: refused, the 5 left kept.
			var refused = game.Send<BattleStartRes>(cb => GameServerService.Instance.SendCommand(new BattleStartReq { m_iStage = 900004 }, cb));
			// The refusal leaves the 5 remaining points untouched.
			Assert.Equal(Response_Result.err_AP_Inadequate, refused.iResultValue);
			Assert.Equal(5, player.ActionPoint);
		}
	}

	[Fact]
	public void DailyPlaysAreCountedResetByTheDayAndRestoredFromTheServer()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			WorldModule world = ModuleBase<WorldModule>.Instance;
			// STAGE is the stage's data row, which the daily limit check takes.
			STAGE stage = world.FindStageByID(1).Data;
			BattleTown.ClearStageOne(game);
			// One clear already reaches stage 1's daily limit.
			Assert.True(world.IsOverBattleTimes(stage));

			// PassDay clears the local count, so the limit is no longer reached.
			world.PassDay();
			Assert.False(world.IsOverBattleTimes(stage));

			// The DailyStageRecord reply restores the server's count of 1, reaching the limit
			// again.
			game.Send<DailyStageRecordRes>(cb => world.SendCommand(new DailyStageRecordReq(), cb));
			Assert.Equal(1, world.FindStageByID(1).PlayedCount);
			Assert.True(world.IsOverBattleTimes(stage));
		}
	}

	[Fact]
	public void TheDropTipOfAClearedStageNamesWhatItGives()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			StageDropTipControl tip = AccountKit.Screen<StageDropTipControl>((view, go) => TreasureKit.Fill(view));
			tip.Show(ModuleBase<WorldModule>.Instance.FindAreaByID(1));
			// Stage 1's DROP_RECOMMEND row: the gold the stage gives (STAGE n_MONEY).
			TreasureHuntTipItem gold = Assert.Single(tip.ItemListView.DataProvider.Cast<TreasureHuntTipItem>());
			// Single fails if the tip lists more or fewer than one entry.
			Assert.Equal(ExchangeType.Gold, gold.type);
			Assert.Equal(100, gold.iValueX);
		}
	}

	[Fact]
	public void AnAreaShowsTheBonusOfTheTenMinuteList()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			Game.ReadShipped("DN_TEXTDATA_JP");
			// As DNMTimerManager asks every ten minutes.
			game.Send<BonusAreaListRes>(cb => ModuleBase<BonusModule>.Instance.SendCommand(new BonusAreaListReq(), cb));
			AreaUnit area = AccountKit.Screen<AreaUnit>((view, go) => TreasureKit.Fill(view));
			// Setting Data and stepping one frame lets the unit read the bonus list already
			// fetched.
			area.Data = ModuleBase<WorldModule>.Instance.FindAreaByID(1);
			EngineLoop.Step(1f / 30f);
			// The seed's gold bonus on area 1, 150 hundredths.
			Assert.True(area.BonusGroup.activeSelf);
			// The bonus of 150 hundredths is shown as a factor of 1.5.
			Assert.Equal("Gold x1.5", area.BonusField.text);
		}
	}
}

public class BattleSuddenEventTests
{
	/// <summary>Prepares and starts the stage as the stage list does.</summary>
	static void StartStage(Game game, int stageID)
	{
		BattleTown.Prepare(BattleType.Normal, stageID);
		List<int> scenes = ModuleBase<SaveDataMgr>.Instance.StageSceneList;
		ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
		game.Until(() => ModuleBase<SaveDataMgr>.Instance.StageSceneList != scenes);
	}

	static bool Accept(Game game)
	{
		// Blocks until the accept reply and returns whether the server allowed the event.
		bool? accepted = null;
		ModuleBase<BattleModule>.Instance.SendAcceptSuddenEventToServer(ok => accepted = ok);
		game.Until(() => accepted != null);
		return accepted.Value;
	}

	[Fact]
	public void AStagesBossEventIsSavedAndAcceptedWithTheBossFightsPackButNotOnAnotherStage()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			SaveDataMgr saved = ModuleBase<SaveDataMgr>.Instance;

			// Stage 2's events (STAGE s_SUDDEN_ID): the boss challenge (mob 2), the speed-up and the drop box.
			StartStage(game, 2);
			// The events keep the order 1, 2, 3, and the type 1 event's n_VALUE_1 holds 100002,
			// the id GetBossID reports once the scene is entered.
			Assert.Equal(new[] { 1, 2, 3 }, saved.m_ListSudden.Select(e => e.n_TYPE));
			Assert.Equal(100002, saved.GetSuddenData(1).n_VALUE_1);

			// Accepted, the boss fight's pack is the stage's, the event's boss its scene's boss.
			Assert.True(Accept(game));
			Assert.True(ModuleBase<BattleModule>.Instance.IsSuddenEventBattle);
			saved.EnterBattleScene();
			Assert.Equal(100002, saved.GetBossID());

			// Stage 1 brings no events and the client keeps stage 2's: its boss event is refused there.
			StartStage(game, 1);
			// The refusal also clears the sudden event flag left from the accepted event on stage
			// 2.
			Assert.False(Accept(game));
			Assert.False(ModuleBase<BattleModule>.Instance.IsSuddenEventBattle);
		}
	}
}

public class BattlePVPTests
{
	[Fact]
	public void TheRankRewardScreenListsTheServersRangesWithTheirRewards()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			Game.ReadShipped("DN_TEXTDATA_JP");
			// As the first data load asks for them.
			game.Send<DivinaMProtocol.PVP.PVPRankRewardRes>(cb => ModuleBase<PVPModule>.Instance.SendCommand(new DivinaMProtocol.PVP.PVPRankRewardReq(), cb));
			PVPRankRewardUIController screen = AccountKit.Screen<PVPRankRewardUIController>((view, go) =>
			{
				TreasureKit.Fill(view);
				// The grid needs a UIGrid to lay out rows; the row prefab is itself built with
				// AccountKit.Screen and cloned once per range.
				view.rankRewardListGrid.AddComponent<UIGrid>();
				view.listViewItemPrefab = AccountKit.Screen<PVPRankRewardListItem>((item, o) =>
				{
					TreasureKit.Fill(item);
					item.spriteNormalReward = AccountKit.Part<UISprite>(o);
					item.itemReward = AccountKit.Part<DNMIcon>(o);
					item.spriteFragment = AccountKit.Part<UISprite>(o);
					item.spriteRetrieveMark = AccountKit.Part<UISprite>(o);
				}).gameObject;
			});
			screen.Show();
			// Rows are read in child order, which the asserts below take as rank order.
			PVPRankRewardListItem[] ranges = screen.rankRewardListGrid.GetComponentsInChildren<PVPRankRewardListItem>();
			// PVP_RANK_REWARD's ranges, each with its first MAIL reward's gold; the top one also gives diamonds.
			Assert.Equal(new[] { "Rank 1", "Rank 2 - 10", "Rank 11 - 100" }, ranges.Select(r => r.labelRankingRange.text));
			Assert.Equal(new[] { "3000", "1000", "300" }, ranges.Select(r => r.labelRewardNum.text));
			Assert.Equal(new[] { true, false, false }, ranges.Select(r => r.objRewardIcon2.activeSelf));
		}
	}

	[Fact]
	public void TheGradeListShowsAGradeRowPerGradeAndTheReachedOneIsClaimedOnce()
	{
		using (var game = new Game())
		{
			int me = SocialPlay.Begin(game);
			// The player's PVP score is raised on the server before login, so the login brings the
			// new score to the client.
			game.Server.State.FindPlayer(me).Pvp.score = 1200;   // the second grade's points
			// Logging in again brings the raised score to the client before the screen is built.
			game.Login();
			PVPGradeListUIController screen = AccountKit.Screen<PVPGradeListUIController>((view, go) =>
			{
				TreasureKit.Fill(view);
				view.gradeListGrid.AddComponent<UIGrid>();
				view.listViewItemPrefab = AccountKit.Screen<PVPGradeListItem>((item, o) =>
				{
					TreasureKit.Fill(item);
					item.spriteNormalReward = AccountKit.Part<UISprite>(o);
					item.itemReward = AccountKit.Part<DNMIcon>(o);
					item.spriteFragment = AccountKit.Part<UISprite>(o);
					item.spriteRetrieveMark = AccountKit.Part<UISprite>(o);
					// The retrieve mark gets a collider, as a clickable NGUI widget has.
					item.spriteRetrieveMark.gameObject.AddComponent<BoxCollider>();
				}).gameObject;
			});
			screen.Show();
			PVPGradeListItem[] rows = screen.gradeListGrid.GetComponentsInChildren<PVPGradeListItem>();
			Assert.Equal("Silver", screen.labelGradeName.text);
			Assert.Equal(new[] { "Bronze", "Silver", "Gold" }, rows.Select(r => r.labelGrade.text));
			// Marks show on the two grades reached, since 1200 reaches the second grade, and not
			// on the third.
			Assert.Equal(new[] { true, true, false }, rows.Select(r => r.spriteRetrieveMark.gameObject.activeSelf));

			PlayerInfo info = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			int gold = info.Gold;
			// Each row keeps the ACHIEVEMENT behind its grade in parentData, used below for the
			// direct claims.
			ACHIEVEMENT silver = (ACHIEVEMENT)rows[1].parentData, top = (ACHIEVEMENT)rows[2].parentData;
			AccountKit.Click(rows[1].spriteRetrieveMark);
			// Claiming the second grade adds 2000 gold once its reply is handled.
			game.Until(() => info.Gold == gold + 2000);
			SocialPlay.Idle(game);
			rows = screen.gradeListGrid.GetComponentsInChildren<PVPGradeListItem>();
			// The rows are read again because the claim rebuilt them, and the claimed row now
			// shows a different mark sprite.
			Assert.Equal("U_SHARE_102", rows[1].spriteRetrieveMark.spriteName);
			// A second claim is refused as already finished, the unreached third grade as not
			// finished, and gold stays at the single reward.
			Assert.Equal(Response_Result.err_AchievementAlreadyFinished, SocialPlay.Wait<Response_Result>(game,
				cb => ModuleBase<AchievementModule>.Instance.RetrieveAchievementReward(silver, (a, r) => cb(r))));
			Assert.Equal(Response_Result.err_DoNotFinishrequireAchievement, SocialPlay.Wait<Response_Result>(game,
				cb => ModuleBase<AchievementModule>.Instance.RetrieveAchievementReward(top, (a, r) => cb(r))));
			Assert.Equal(gold + 2000, info.Gold);
		}
	}

	[Fact]
	public void PVPStartBuildsTheRivalPartyLedByTheRivalLeader()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			PVPModule pvp = ModuleBase<PVPModule>.Instance;
			// A rival with Identify 7 is listed and picked through PVPUniqueID; the start reply
			// builds rivalParty and takes the rival off RivalList.
			pvp.RivalList.Add(new RivalInfo { Identify = 7 });
			BattleTown.Prepare(BattleType.PVP, 1).PVPUniqueID = 7;

			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			game.Until(() => pvp.rivalParty != null);

			// The stand-in's rival is the player's own bag, led by its last (newest) card.
			List<CardItem> bag = ModuleBase<CardModule>.Instance.CardList;
			Assert.Equal(bag.Max(card => card.UniqueID), pvp.rivalParty.Leader.UniqueID);
			// Every card in the bag fills a slot of the rival party.
			Assert.Equal(bag.Count, pvp.rivalParty.MemberList.Count(slot => slot.CurrentItem != null));
			Assert.Empty(pvp.RivalList);
			// The start also sets the PVP time limit of 180.
			Assert.Equal(180, ModuleBase<BattleModule>.Instance.BattleLimitTime);
		}
	}

	[Fact]
	public void AnotherPlayerIsMatchedFoughtAndTheWonMatchRaisesTheScoreRankAndRankList()
	{
		using (var game = new Game())
		{
			// The second account is made and logged in first, so the player Enter makes next finds
			// it as an opponent.
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			BattleTown.Enter(game);
			PVPModule pvp = ModuleBase<PVPModule>.Instance;
			// The rival list is refreshed from the server; the single entry is that second
			// account.
			pvp.UpdatePVPRivalList();
			game.Until(() => pvp.RivalList.Count == 1);
			RivalInfo rival = pvp.RivalList[0];
			Assert.Equal(bob, rival.Identify);
			Assert.Equal("Bob", rival.name);

			pvp.SendPVPBattleStartToServer(rival.Identify);
			game.Until(() => pvp.rivalParty != null);
			// The party built by the start is led by the card the rival list showed.
			Assert.Equal(rival.leaderCard.m_iUniqueID, pvp.rivalParty.Leader.UniqueID);

			PlayerPVPInfo mine = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData;
			pvp.SendPVPBattleEndToServer(true);
			game.Until(() => mine.TotalWin == 1);
			// A won match adds 20 to the score the player had before the match.
			Assert.Equal(pvp.MyOldPVPScore + 20, mine.score);
			pvp.GetMyPVPRankFromServer(null);
			game.Until(() => pvp.IsReceivedFirstMyPVPRank);
			// The ranking then puts this player first at the new score and the other account
			// second at its 1000 points.
			Assert.Equal(1, pvp.MyPVPRank);
			pvp.GetPVPRankFromServer(null);
			game.Until(() => pvp.IsReceivedFirstPVPRankList);
			Assert.Equal(new[] { "Tester", "Bob" }, pvp.PVPRankInfoList.Select(r => r.name));
			Assert.Equal(new[] { 1, 2 }, pvp.PVPRankInfoList.Select(r => r.rank));
			Assert.Equal(new[] { mine.score, 1000 }, pvp.PVPRankInfoList.Select(r => r.score));
		}
	}

	[Fact]
	public void EachPVPStartSpendsAChallengePointAndWithNoneLeftItIsRefused()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			PVPModule pvp = ModuleBase<PVPModule>.Instance;
			PlayerPVPInfo mine = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData;
			// left is the expected challenge point total after each start, 4 down to 0, so five
			// starts spend all five points.
			for (int left = 4; left >= 0; left--)
			{
				pvp.SendPVPBattleStartToServer(7);
				game.Until(() => mine.challengePoint == left);
			}
			// The point's update time is stamped within the last minute by the starts.
			Assert.InRange(ServerTime.UnixTimeStamp - mine.challengeUpdateTime, 0, 60);

			// A sixth start is refused and the points stay at 0.
			var refused = game.Send<DivinaMProtocol.PVP.PVPStartRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.PVP.PVPStartReq { m_rivalIdentify = 7 }, cb));
			Assert.Equal(Response_Result.err_ChallengePointNotEnough, refused.iResultValue);
			Assert.Equal(0, mine.challengePoint);
		}
	}

	[Fact]
	public void ARefusedPVPStartBuildsNoPartyButStillDropsTheRival()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			PVPModule pvp = ModuleBase<PVPModule>.Instance;
			// The server refuses a start against Identify 0, yet the rival is still dropped when
			// the reply comes, which is what the wait watches.
			pvp.RivalList.Add(new RivalInfo { Identify = 0 });
			pvp.SendPVPBattleStartToServer(0);
			game.Until(() => pvp.RivalList.Count == 0);

			// On refusal no rival party is built and the time limit stays 0.
			Assert.Null(pvp.rivalParty);
			Assert.Equal(0, ModuleBase<BattleModule>.Instance.BattleLimitTime);
		}
	}

	[Fact]
	public void GradeAndRankScoresFollowThePointThresholds()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			PVPModule pvp = ModuleBase<PVPModule>.Instance;
			// 1199 is grade 1 and 1200 grade 2, so each grade's threshold counts as reached; any
			// higher score stays at the top grade 3.
			Assert.Equal(1, pvp.GetPVPGradeByPoint(1199));
			Assert.Equal(2, pvp.GetPVPGradeByPoint(1200));
			Assert.Equal(3, pvp.GetPVPGradeByPoint(99999));
			// 1300 lies in grade 2, whose icon name GetGradeIconName returns.
			Assert.Equal("PVP_RANK_2", pvp.GetGradeIconName(1300));
			// The seed player's 1000 points lie between the grades at 0 and 1200.
			Assert.Equal(1200, pvp.GetPVPNextRankScore());
			Assert.Equal(0, pvp.GetPVPPreRankScore());
			// IsPvpRuning returns a non-zero value with the shipped data.
			Assert.NotEqual(0, pvp.IsPvpRuning());
		}
	}
}

public class BattleAssistTests
{
	static AssistActivityData Activity()
	{
		// Assist activity 1 for stage 900001 with boss 100002. Each stat grows linearly (curve 1)
		// from the boss row's base to its maximum as the level climbs to m_iMaxLevel 10.
		return new AssistActivityData { m_iAssistID = 1, m_iStageID = 900001, m_iBossID = 100002, m_iMaxLevel = 10, m_iMaxAtk = 300, m_fAtkCurve = 1, m_iMaxDef = 90, m_fDefCurve = 1, m_iMaxHP = 3000, m_fHPCurve = 1 };
	}

	[Fact]
	public void StartingTheFoundAssistBattleSavesTheBossForTheBattle()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			AssistBattle mine = assist.FindMyAssistBattle();
			// The activity is registered along with the current battle list, so the start can work
			// out the boss's stats for its level.
			assist.FirstUpdateAssistBattleData(new List<AssistActivityData> { Activity() }, assist.AssistBattleList);

			BattleTown.Prepare(BattleType.ASSIST, 1).AssistOwnerID = mine.m_Owner;
			AssistInfo before = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo;
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			// The start reply replaces m_AssistInfo, so a new instance shows it has been handled.
			game.Until(() => ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != before);

			AssistInfo info = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo;
			Assert.Equal(mine.m_Owner, info.m_AssistOwner);
			Assert.Equal(100002, info.m_nBossID);
			Assert.Equal(mine.m_RemainHP, info.m_nRemainHP);
			Assert.Equal(144, info.m_nAtk);   // level 3, the boss row's n_LEVEL: 100 + (300 - 100) * 2 / 9
			Assert.Equal(mine.m_RemainHP, info.m_nMaxHP);   // found at its full HP for that level
		}
	}

	[Fact]
	public void TheFirstLoadBringsTheAssistActivityAndAnEndTakesTheDealtHPOffTheBoss()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			game.Send<DivinaMProtocol.Player.ActivitySeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new DivinaMProtocol.Player.ActivitySeriesReq(), cb));
			// ActivitySeries brings the assist activity, linked to the found battle through m_ID.
			Assert.True(assist.IsAnyActiveActivity());
			AssistBattle mine = assist.FindMyAssistBattle();
			Assert.Equal(900001, assist.FindAssistActivity(mine.m_ID).m_iStageID);

			// 500 damage is reported; the reply replaces the battle entry with one 500 HP lower,
			// so the wait checks for a new instance.
			assist.SendAssistBattleEndToServer(mine.m_Owner, 500, false);
			game.Until(() => assist.FindMyAssistBattle() != mine);
			Assert.Equal(mine.m_RemainHP - 500, assist.FindMyAssistBattle().m_RemainHP);
		}
	}

	[Fact]
	public void TheChallengeButtonOffOnAnEmptyPageIsOnAgainWhenAFriendsBattleComesIn()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			Game.ReadShipped("DN_TEXTDATA_JP");
			BattleTown.ClearStageOne(game);
			// The owner's InviteCode is the id the server state uses for its social record.
			int owner = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
			// The second account is logged in now; the page below is seen as that account.
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			// As the first data load brings the assist activity.
			game.Send<DivinaMProtocol.Player.ActivitySeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new DivinaMProtocol.Player.ActivitySeriesReq(), cb));
			AssistBattleUIController page = AccountKit.Screen<AssistBattleUIController>((view, go) =>
			{
				TreasureKit.Fill(view);
				view.uiGrid.AddComponent<UIGrid>();
			});
			// Bob has no battle and no friend yet: the page asks for the list, shows it empty and turns the challenge off.
			page.Show();
			// The page fetches its list after Show; once it is open, one more frame lets it show
			// the empty state.
			game.Until(() => page.IsOpened);
			EngineLoop.Step(1f / 30f);
			Assert.True(page.GroupEmptyMessage.activeSelf);
			Assert.False(page.btnChallenge.isEnabled);

			// Made friends, the next list brings the owner's battle onto the open page, which can challenge it.
			game.Server.State.SocialOf(owner).Friends.Add(bob);
			game.Server.State.SocialOf(bob).Friends.Add(owner);
			// Friends on both sides, the next list includes the owner's battle, and the open page
			// shows a row and turns the challenge button on.
			game.Send<AssistBattleListRes>(cb => GameServerService.Instance.SendCommand(new AssistBattleListReq(), cb));
			EngineLoop.Step(1f / 30f);
			Assert.True(page.GroupMiddle.activeSelf);
			Assert.Equal(1, page.uiGrid.transform.childCount);
			Assert.True(page.btnChallenge.gameObject.activeSelf);
			Assert.True(page.btnChallenge.isEnabled);
		}
	}

	[Fact]
	public void TheBeatenBossStaysForItsFinderWhoseClaimGivesThePointsOfItsLevel()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			AssistBattle mine = assist.FindMyAssistBattle();
			// A claim before the boss is beaten is refused as not finished.
			var early = game.Send<AssistBattleFinderRetrieveRes>(cb => GameServerService.Instance.SendCommand(new AssistBattleFinderRetrieveReq(), cb));
			Assert.Equal(Response_Result.err_AssistRetrieve_NotFinishedYet, early.iResultValue);

			// 5000 damage with true beats the boss: the entry stays with 0 HP for its finder until
			// the claim, which removes it.
			assist.SendAssistBattleEndToServer(mine.m_Owner, 5000, true);
			game.Until(() => assist.FindMyAssistBattle() != mine);
			Assert.Equal(0, assist.FindMyAssistBattle().m_RemainHP);
			assist.RetrieveFinderPoint();
			game.Until(() => assist.FindMyAssistBattle() == null);
			// The boss's level 3 of 10: 10 + (100 - 10) * 2 / 9.
			Assert.Equal(30, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationPoint);
		}
	}

	[Fact]
	public void HelpIsAskedForTheOwnBattleWhichTheFriendThenSeesMarked()
	{
		using (var game = new Game())
		{
			// The second account exists before this device's player, so the two can be made
			// friends on the server.
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			BattleTown.Enter(game);
			int owner = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
			game.Server.State.SocialOf(owner).Friends.Add(bob);
			game.Server.State.SocialOf(bob).Friends.Add(owner);
			SocialModule social = ModuleBase<SocialModule>.Instance;
			// The friend list is fetched so the module knows the friend before help is asked.
			social.GetFriendList();
			game.Until(() => social.FriendNumber == 1);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			// Asking help with no own battle is refused as the battle not existing.
			Assert.Equal((int)Response_Result.err_AssistHelp_BattleNotExist, SocialPlay.Wait<int>(game, assist.AssistBattleHelp));

			BattleTown.ClearStageOne(game);
			Assert.Equal((int)Response_Result.success_HelpSent, SocialPlay.Wait<int>(game, assist.AssistBattleHelp));
			Assert.True(assist.FindMyAssistBattle().m_RequiredHelp);
			// As the friend, the listed owner's battle carries the help mark.
			SocialPlay.LoginAs(game, "bob-device", "Bob");
			game.Send<AssistBattleListRes>(cb => GameServerService.Instance.SendCommand(new AssistBattleListReq(), cb));
			Assert.True(assist.FindAssistBattle(owner).m_RequiredHelp);
		}
	}

	[Fact]
	public void AFriendStartsAndEndsTheOwnersAssistBattleAndTheOwnerSeesTheDamage()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			BattleTown.ClearStageOne(game);
			int owner = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			game.Server.State.SocialOf(owner).Friends.Add(bob);
			game.Server.State.SocialOf(bob).Friends.Add(owner);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			game.Send<DivinaMProtocol.Player.ActivitySeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new DivinaMProtocol.Player.ActivitySeriesReq(), cb));
			// The friend sees the owner's battle, marked as not its own, and has none of its own.
			AssistBattle theirs = assist.FindAssistBattle(owner);
			Assert.False(theirs.m_IamOwner);
			Assert.Null(assist.FindMyAssistBattle());

			// The start names the owner's battle through AssistOwnerID, and the saved assist info
			// then names the owner.
			BattleTown.Prepare(BattleType.ASSIST, 1).AssistOwnerID = owner;
			AssistInfo before = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo;
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			game.Until(() => ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != before);
			Assert.Equal(owner, ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_AssistOwner);
			// The friend's 500 damage lowers the battle's HP, and the wait watches for the
			// replaced entry.
			assist.SendAssistBattleEndToServer(owner, 500, false);
			game.Until(() => assist.FindAssistBattle(owner) != theirs);
			Assert.Equal(theirs.m_RemainHP - 500, assist.FindAssistBattle(owner).m_RemainHP);

			// Logging in again, the listed own battle shows the friend's damage.
			game.Login();
			game.Send<AssistBattleListRes>(cb => GameServerService.Instance.SendCommand(new AssistBattleListReq(), cb));
			Assert.Equal(theirs.m_RemainHP - 500, assist.FindMyAssistBattle().m_RemainHP);
		}
	}

	[Fact]
	public void AnAssistBattleGoneFromTheServerIsDroppedFromTheList()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			// A battle the server does not hold, made only on the client.
			var foreign = new AssistBattle { m_Owner = 555, m_ID = 1, m_Level = 1, m_RemainHP = 100, m_ExpireTime = ServerTime.UnixTimeStamp + 600 };
			assist.FirstUpdateAssistBattleData(new List<AssistActivityData> { Activity() }, new List<AssistBattle> { foreign });

			BattleTown.Prepare(BattleType.ASSIST, 1).AssistOwnerID = 555;
			AssistInfo before = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo;
			ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
			// The start reply drops the unknown battle from the list and leaves m_AssistInfo as
			// the same instance.
			game.Until(() => assist.FindAssistBattle(555) == null);

			Assert.Same(before, ModuleBase<SaveDataMgr>.Instance.m_AssistInfo);
		}
	}

	[Fact]
	public void TheListPutsTheOwnBattleFirstThenEarliestExpiryAndDropsExpiredOnes()
	{
		using (var game = new Game())
		{
			BattleTown.Enter(game);
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			int now = ServerTime.UnixTimeStamp;
			var mine = new AssistBattle { m_Owner = 1, m_IamOwner = true, m_ExpireTime = now + 3600 };
			var late = new AssistBattle { m_Owner = 2, m_ExpireTime = now + 1200 };
			var soon = new AssistBattle { m_Owner = 3, m_ExpireTime = now + 600 };
			var expired = new AssistBattle { m_Owner = 4, m_ExpireTime = now - 10 };
			assist.UpdateAssistBattlehandler(new AssistBattleListRes { listAssistBattle = new List<AssistBattle> { late, mine, soon, expired } });
			// The own battle comes first, then the rest by earliest expiry, so the already expired
			// one sorts before the unexpired.
			Assert.Equal(new[] { mine, expired, soon, late }, assist.AssistBattleList);
			// NotifyCount counts all four entries, the expired one included.
			Assert.Equal(4, assist.NotifyCount);

			// The minute timer drops the expired entry and keeps the order of the rest.
			assist.OnOneMinuteTimer();
			Assert.Equal(new[] { mine, soon, late }, assist.AssistBattleList);
		}
	}

	[Fact]
	public void BossStatsGrowAlongTheLevelCurve()
	{
		using (new Game())
		{
			AssistModule assist = ModuleBase<AssistModule>.Instance;
			// The numbers fit (6 - 1) / (11 - 1) = 0.5 raised to curve 2 = 0.25, giving 100 + 400
			// * 0.25 = 200.
			Assert.Equal(200, assist.CalculateMobData(100, 500, 2f, 6, 11));
			// At the top level the stat reaches its maximum of 500.
			Assert.Equal(500, assist.CalculateMobData(100, 500, 2f, 11, 11));
			// A maximum level of 1 gives 0 rather than a division by zero.
			Assert.Equal(0, assist.CalculateMobData(100, 500, 2f, 1, 1));
		}
	}
}

public class BattleAITests
{
	[Fact]
	public void TheHateListKeepsTheEnemyWithMostHateFirst()
	{
		using (new Game())
		{
			// Owner 10; in the checks below the owner's own id and other positive ids are refused,
			// while negative ids are taken as enemies.
			var hate = new HateList { m_OwnerID = 10 };
			Assert.False(hate.AddData(10, 50, 0, 0f));           // never itself
			Assert.True(hate.AddData(-1, 50, 0, 0f));
			Assert.False(hate.AddData(11, 500, 0, 0f));          // nor its own side
			Assert.True(hate.AddData(-2, 80, 0, 0f));
			Assert.Equal(-2, hate.GetTarget().m_nIdentify);

			Assert.True(hate.AddData(-1, 40, 0, 0f));            // 50 + 40 passes 80
			Assert.Equal(-1, hate.GetTarget().m_nIdentify);

			// LockTargetTo1st moves -2 to the top whatever its hate and sets its lock flag.
			Assert.True(hate.LockTargetTo1st(-2));
			Assert.Equal(-2, hate.GetTarget().m_nIdentify);
			Assert.True(hate.GetTarget().m_b1stLock);
		}
	}

	[Fact]
	public void TemporaryHateFadesWhenItsTimerEnds()
	{
		using (new Game())
		{
			var hate = new HateList { m_OwnerID = 10 };
			hate.AddData(-1, 100, 0, 0f);
			// -2 has 10 lasting hate plus 200 for one second, summing to 210 and leading over -1's
			// 100.
			hate.AddData(-2, 10, 200, 1f);
			Assert.Equal(-2, hate.GetTarget().m_nIdentify);
			Assert.Equal(210, hate.GetTarget().SumValue);

			// After 1.5 seconds the temporary part is gone: -2 drops back to 10 and -1 leads
			// again.
			EngineLoop.Step(1.5f);
			hate.Update();
			hate.Update();
			Assert.Equal(-1, hate.GetTarget().m_nIdentify);
			Assert.Equal(10, hate.GetTargetWithID(-2).SumValue);
		}
	}

	[Fact]
	public void TheFullListOnlyTakesANewEnemyWithMoreHateThanTheLast()
	{
		using (new Game())
		{
			var hate = new HateList { m_OwnerID = 10 };
			// Ten enemies fill the list with hate 10 to 100.
			for (int i = 1; i <= 10; i++)
				hate.AddData(-i, i * 10, 0, 0f);
			// AddData returns true even when a new enemy below the lowest entry is not kept.
			Assert.True(hate.AddData(-11, 5, 0, 0f));
			Assert.Null(hate.GetTargetWithID(-11));
			// 15 beats the lowest entry, so -12 replaces -1 and the count stays at 10.
			Assert.True(hate.AddData(-12, 15, 0, 0f));
			Assert.NotNull(hate.GetTargetWithID(-12));
			Assert.Null(hate.GetTargetWithID(-1));
			Assert.Equal(10, hate.GetCount());
		}
	}

	[Fact]
	public void AttackFollowsTheMagicAreaCycle()
	{
		using (new Game())
		{
			Game.ReadShipped("DN_CONSTDATA_JP");
			DnmFightModule fight = Singleton<DnmFightModule>.Instance;
			// Init has to succeed before the area factors are read.
			Assert.True(fight.Init());
			CMob fire = Mob(MagicAreaType.Fire, 99), ice = Mob(MagicAreaType.Ice, 99), ice2 = Mob(MagicAreaType.Ice2, 99), holy = Mob(MagicAreaType.Holy, 99);

			Assert.Equal(123, DnmFightModule.CalATK(fire, ice, 0));        // 99 * 1.25, cut down
			Assert.Equal(74, DnmFightModule.CalATK(fire, ice2, 0));        // 99 * 0.75
			// With the last argument false, the area factor is left out and the attack stays 99.
			Assert.Equal(99, DnmFightModule.CalATK(fire, ice, 0, false));
			Assert.Equal(148, DnmFightModule.CalATK(holy, ice2, 0));       // 99 * 1.5
			// CalPowerUpDown gives 1.25 for an advantage and 1 for a pair with no relation.
			Assert.Equal(1.25f, fight.CalPowerUpDown((int)MagicAreaType.Ice, (int)MagicAreaType.Wind));
			Assert.Equal(1.25f, fight.CalPowerUpDown((int)MagicAreaType.Ice2, (int)MagicAreaType.Fire));
			Assert.Equal(1f, fight.CalPowerUpDown((int)MagicAreaType.Fire, (int)MagicAreaType.Holy));
			// A null attacker gives 1.
			Assert.Equal(1, DnmFightModule.CalATK(null, ice, 0));
		}
	}

	/// <summary>
	/// Only the area and ATK fields are set; every other base field keeps its default.
	/// </summary>
	static CMob Mob(MagicAreaType area, int atk)
	{
		var mob = new CMob();
		mob.m_BaseData.n_MAGICAREA = (int)area;
		mob.m_BaseData.n_ATK = atk;
		return mob;
	}
}
