using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Player;
using DivinaMProtocol.Territory;
using DivinaMProtocol.Tutorial;
using DivinaMProtocol.WorldTree;
using Galnevia.Common;
using Galnevia.Tutorial;
using UnityEngine;
using Xunit;

/// <summary>Shared set-up: a new player, the shipped data read, server time started.</summary>
internal static class TerritorySetup
{
	public static void Start(Game game)
	{
		Game.ReadShipped("DN_TEXTDATA_JP");
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer();
		game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
	}
}

public class TerritoryWorldTreeTests
{
	/// <summary>A new player's tree, taken and grown once.</summary>
	static WorldTreeModule GrownTree(Game game)
	{
		TerritorySetup.Start(game);
		WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
		tree.Startup();
		game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
		game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));
		return tree;
	}

	[Fact]
	public void WorldTreeModuleTakesTheTreeAndCountsTheFreeGrowsLeft()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			tree.Startup();
			int changes = 0;
			tree.NotifyCountChangedEvent += () => changes++;

			game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
			Assert.NotNull(tree.Info);
			Assert.Equal(3, tree.NotifyCount);

			game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));
			Assert.Equal(100, tree.Info.Energy);
			Assert.Equal(2, tree.NotifyCount);
			Assert.Equal(2, changes);

			tree.ResetDaily();
			Assert.Equal(3, tree.NotifyCount);
		}
	}

	[Fact]
	public void AGrowReachingAPhaseRaisesTheLevelAndTheHarvestTakesTheSkill()
	{
		using (var game = new Game())
		{
			WorldTreeModule tree = GrownTree(game);
			Assert.Equal(tree.CalculateLevel(tree.Info.Energy), tree.NowLevel);
			Assert.Equal(1, tree.NowLevel);

			var res = game.Send<HarvestSkillRes>(cb => tree.SendCommand(new HarvestSkillReq(), cb));
			Assert.Equal(Response_Result.succes_WorldTree, res.iResultValue);
			// One of the leader skills the tip screen lists for level 1 (LEADERSKILL_GROUP group 1).
			Assert.Contains(tree.Info.LastLeaderSkill, ConstDataUtil.GetLeaderSkill(MAGIC_AREA.eNormal, 1).ConvertAll(g => g.n_SKILL_ID));
			Assert.Equal(tree.Info.LastLeaderSkill, tree.NowSkill.SkillID);
			Assert.Equal(0, tree.NowLevel);
			Assert.Equal(0, tree.Info.Energy);
		}
	}

	[Fact]
	public void TheTipScreenListsTheLeaderSkillsOfTheLevelItShows()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeTipView view = AccountKit.Screen<WorldTreeTipView>((screen, go) =>
			{
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen.energyBar);
				screen.energyBar.energySlider.foregroundWidget = AccountKit.Part<UISprite>(screen.energyBar.gameObject);
			});
			// Level 1's two LEADERSKILL_GROUP rows, then level 2's one.
			Assert.Equal(new[] { 1, 2 }, view.WorldTreeSkillList.DataProvider.Cast<LEADERSKILL_GROUP>().Select(g => g.n_SKILL_ID));
			UICamera.Notify(view.WorldTreeLvUpBtn.gameObject, "OnClick", null);
			Assert.Equal(new[] { 2 }, view.WorldTreeSkillList.DataProvider.Cast<LEADERSKILL_GROUP>().Select(g => g.n_SKILL_ID));
		}
	}

	[Fact]
	public void AHarvestOnTheTreeScreenOpensTheSkillViewAndLeavesTheClicksOn()
	{
		using (var game = new Game())
		{
			WorldTreeModule tree = GrownTree(game);
			new GameObject("UICamera", typeof(Camera), typeof(UICamera));   // the scene's UI camera, which takes the clicks
			AccountKit.MessageBox();   // where the harvest asks first
			WorldTreeController screen = AccountKit.Screen<WorldTreeController>((view, go) =>
			{
				TreasureKit.Fill(view);
				TreasureKit.Fill(view.worldTreeView);
				TreasureKit.Fill(view.leaderSkillView);
				TreasureKit.Fill(view.worldTreeTipView);
				foreach (WorldTreeEnergyBar bar in new[] { view.worldTreeView.energyBar, view.worldTreeTipView.energyBar })
				{
					TreasureKit.Fill(bar);
					bar.energySlider.foregroundWidget = AccountKit.Part<UISprite>(bar.gameObject);
				}
			});
			screen.Show();
			game.Until(() => screen.worldTreeView.IsOpened);

			EventDelegate.Execute(screen.worldTreeView.harvestBtn.onClick);
			AccountKit.ClickMessage(game, ConstDataUtil.GetUIText(1123));
			// No harvest effect is held here: the skill view opens at once, and the screen still takes clicks.
			game.Until(() => screen.leaderSkillView.IsOpened);
			Assert.True(tree.Info.LastLeaderSkill > 0);
			Assert.True(UIHelper.UseClick);
		}
	}

	[Fact]
	public void GrowsPastTheFreeOnesCostTheLevelsDiamonds()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			tree.Startup();
			game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
			for (int i = 0; i < tree.MaxFreeNum; i++)
				game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));
			PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			int diamonds = player.FreeDiamond;
			int price = WorldTreeModule.GetGrowPrice(tree.NowLevel);

			game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));

			Assert.Equal(0, tree.NotifyCount);
			Assert.Equal(diamonds - price, player.FreeDiamond);
			Assert.Equal(400, tree.Info.Energy);
			Assert.Equal(2, tree.NowLevel);
		}
	}

	[Fact]
	public void RefusedHarvestKeepsTheTree()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			tree.Startup();
			game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
			WorldTreeInfo before = tree.Info;

			var res = game.Send<HarvestSkillRes>(cb => tree.SendCommand(new HarvestSkillReq(), cb));
			Assert.Equal(Response_Result.err_WorldTree_SkillNotFound, res.iResultValue);
			Assert.Same(before, tree.Info);
			Assert.Null(tree.NowSkill);
		}
	}

	[Fact]
	public void EnergyGivesLevelsAndPhasesFromTheThresholds()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			// Thresholds 100, 300, 500, 700, 900, 1000 of a 1200 maximum.
			Assert.Equal(0, tree.CalculateLevel(99));
			Assert.Equal(1, tree.CalculateLevel(100));
			Assert.Equal(1, tree.CalculateLevel(300));
			Assert.Equal(2, tree.CalculateLevel(301));
			Assert.Equal(6, tree.CalculateLevel(1101));

			List<float> phases = tree.ListEnergyPhase(0, 9);
			Assert.Equal(6, phases.Count);
			Assert.Equal(100f / 1200f, phases[0], 4);
			Assert.Equal(1000f / 1200f, phases[5], 4);
			Assert.Equal(new List<float> { 300f / 1200f, 500f / 1200f }, tree.ListEnergyPhase(2, 3));
		}
	}

	[Fact]
	public void ADoubledRateMakesTheNextTransferSureAndIsUsedUpByIt()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			tree.Startup();
			CardModule cards = ModuleBase<CardModule>.Instance;
			cards.Startup();
			game.Send<DivinaMProtocol.Card.CardListRes>(cb => cards.SendCommand(new DivinaMProtocol.Card.CardListReq(), cb));
			long source = cards.FindCardByCardID(200001).UniqueID, target = cards.FindCardByCardID(200005).UniqueID;
			game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
			game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));
			game.Send<HarvestSkillRes>(cb => tree.SendCommand(new HarvestSkillReq(), cb));
			game.Send<ReplaceLeaderSkillRes>(cb => tree.SendCommand(new ReplaceLeaderSkillReq { TargetCard = source }, cb));
			PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;

			game.Send<RefreshTransferRateRes>(cb => tree.SendCommand(new RefreshTransferRateReq(), cb));
			Assert.Equal(100, tree.Info.TransRate);
			Assert.Equal(50 - tree.DoublePrice, player.FreeDiamond);
			// A rank 1 source's skill moves at 50% (5000 of 10000), doubled to a sure 100%.
			var moved = game.Send<TransferLeaderSkillRes>(cb => tree.SendCommand(new TransferLeaderSkillReq { SourceCard = source, TargetCard = target }, cb));
			Assert.True(moved.IsSuccess);
			Assert.Equal(0, tree.Info.TransRate);

			game.Server.State.FindPlayer(player.InviteCode).Info.FreeDiamond = 0;
			var refused = game.Send<RefreshTransferRateRes>(cb => tree.SendCommand(new RefreshTransferRateReq(), cb));
			Assert.Equal(Response_Result.err_WorldTree_DiamondNotEnough, refused.iResultValue);
		}
	}

	[Fact]
	public void TheTopLevelComesBelowFullEnergyAndFertilisingAddsToIt()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			WorldTreeModule tree = ModuleBase<WorldTreeModule>.Instance;
			tree.Startup();
			PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			game.Server.State.FindPlayer(player.InviteCode).Info.FreeDiamond = 1000;
			game.Send<GetWorldTreeInfoRes>(cb => tree.SendCommand(new GetWorldTreeInfoReq(), cb));
			// Eleven grows of 100 give 1100 of the 1200 energy: the top level, where the screen's fertilise button is on.
			for (int i = 0; i < 11; i++)
				game.Send<GrowUpRes>(cb => tree.SendCommand(new GrowUpReq(), cb));
			Assert.Equal(tree.MaxLevel, tree.NowLevel);
			int diamonds = player.FreeDiamond;

			var res = game.Send<ManureRes>(cb => tree.SendCommand(new ManureReq(), cb));
			Assert.Equal(1200, res.Energy);
			Assert.Equal(1200, tree.Info.Energy);
			Assert.Equal(diamonds - ConstDataUtil.GetIVariable("MANURE_PRICE"), player.FreeDiamond);
		}
	}
}

public class TerritoryFacilityTests
{
	internal static TerritoryModule StartTerritory(Game game)
	{
		TerritorySetup.Start(game);
		TerritoryModule territory = ModuleBase<TerritoryModule>.Instance;
		territory.Startup();
		game.Send<TerritoryInfoRes>(cb => territory.SendCommand(new TerritoryInfoReq(), cb));
		return territory;
	}

	[Fact]
	public void TheWorkshopListsItsRecipeAndTheInfirmaryItsBattleItems()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			WorkshopItem recipe = Assert.Single(territory.ListWorkShopItems());
			Assert.Equal(1, recipe.dataRef.n_ID);
			Assert.Equal(4, recipe.itemDataRef.n_ID);
			Assert.Equal("Workshop", ConstDataUtil.DataReader.GetRow<DEVELOPLAB_NAME>(524, territory.FindFacility(FacilityType.Craft1).NowLevelData.n_ID).s_NAME);
			Assert.Equal(2, Assert.Single(ModuleBase<ItemModule>.Instance.ListAvaiableMedicinals()).n_ID);
		}
	}

	[Fact]
	public void HarvestingTheGoldMineRestartsItsFillTime()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			// Both were last harvested an hour ago: the mine (1200 s) and the fountain (1800 s) are full.
			Assert.Equal(2, territory.NotifyCount);

			DivinaMProtocol.Common.PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			int gold = player.Gold;
			var res = game.Send<HarvestGoldMineRes>(cb => territory.SendCommand(new HarvestGoldMineReq(), cb));
			Assert.Equal(Response_Result.success_Territory, res.iResultValue);
			Assert.Equal(res.GoldMineTime, territory.Info.GoldMineTime);
			// A full mine holds its limit.
			Assert.Equal(gold + 100, player.Gold);
			// Limit 100 at 5 gold a unit, one unit each 60 s.
			Assert.Equal(territory.GetGoldMineLastTime().AddSeconds(1200), territory.GetGoldMineEndTime());
			Assert.Equal(1, territory.NotifyCount);
		}
	}

	[Fact]
	public void HarvestingTheFountainGivesItsRowsItemsIntoTheBag()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			ItemModule items = ModuleBase<ItemModule>.Instance;
			game.Send<DivinaMProtocol.Item.ItemListRes>(cb => items.SendCommand(new DivinaMProtocol.Item.ItemListReq(), cb));
			int potions = items.FindItemByID(5100003).StackNum;
			var fountain = AccountKit.Part<FountainController>(new GameObject("Facility - Fountain"));
			Assert.True(fountain.IsAvaiable);

			fountain.SendMessage("OnClick");
			game.Until(() => !fountain.IsAvaiable);
			// Full after an hour: FOUNTAIN_LIMIT's 3 units, each a sure yield (FOUNTAIN_SUCCESS 10000) of
			// MYSTERY_FOUNTAIN row 1's potion 5100003 or armour 5100002.
			int armour = items.ItemList.Where(i => i.ItemID == 2).Sum(i => i.StackNum);
			Assert.Equal(3, items.ItemList.Where(i => i.ItemID == 3).Sum(i => i.StackNum) - potions + armour);
		}
	}

	[Fact]
	public void RefusedHarvestKeepsTheLastHarvestTime()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			game.Send<HarvestGoldMineRes>(cb => territory.SendCommand(new HarvestGoldMineReq(), cb));
			int last = territory.Info.GoldMineTime;

			var again = game.Send<HarvestGoldMineRes>(cb => territory.SendCommand(new HarvestGoldMineReq(), cb));
			Assert.Equal(Response_Result.err_Territory_CannotHarvest, again.iResultValue);
			Assert.Equal(last, territory.Info.GoldMineTime);
		}
	}

	[Fact]
	public void UpgradeNeedsTheRequiredFacilityAndRaisesTheYield()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			FacilityItem mine = territory.FindFacility(FacilityType.GoldMine);
			var levels = new List<int>();
			mine.LevelChangeEvent += levels.Add;

			// Mine level 2 needs mine limit level 2.
			Assert.False(TerritoryModule.CheckFacilityAvaiable(mine));
			game.Send<FacilityUpgradeRes>(cb => territory.SendCommand(new FacilityUpgradeReq { m_iUpgradeFacilityType = (short)FacilityType.GoldMineLimit }, cb));
			Assert.Equal(2, territory.FindFacility(FacilityType.GoldMineLimit).Level);
			Assert.True(TerritoryModule.CheckFacilityAvaiable(mine));

			game.Send<FacilityUpgradeRes>(cb => territory.SendCommand(new FacilityUpgradeReq { m_iUpgradeFacilityType = (short)FacilityType.GoldMine }, cb));
			Assert.Equal(new List<int> { 2 }, levels);
			Assert.True(mine.IsMaxLevel);
			Assert.False(TerritoryModule.CheckFacilityAvaiable(mine));
			// Each level up paid its level's n_DEVCOST (100 each); past the last row it is refused.
			Assert.Equal(5000 - 200, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			var refused = game.Send<FacilityUpgradeRes>(cb => territory.SendCommand(new FacilityUpgradeReq { m_iUpgradeFacilityType = (short)FacilityType.GoldMine }, cb));
			Assert.Equal(Response_Result.err_MaximumLevel, refused.iResultValue);
			Assert.Equal(5000 - 200, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			// Limit 300 at 10 gold a unit.
			Assert.Equal(territory.GetGoldMineLastTime().AddSeconds(1800), territory.GetGoldMineEndTime());
		}
	}

	[Fact]
	public void AnExchangeTakesItsNeedsForItsProductThenIsRefusedShortOfThem()
	{
		using (var game = new Game())
		{
			TerritoryModule territory = StartTerritory(game);
			ItemModule items = ModuleBase<ItemModule>.Instance;
			game.Send<DivinaMProtocol.Item.ItemListRes>(cb => items.SendCommand(new DivinaMProtocol.Item.ItemListReq(), cb));
			// The offers, asked for as TerritoryController's exchange button asks before the screen opens.
			game.Send<GetTransactableListRes>(cb => GameServerService.Instance.SendCommand(new GetTransactableListReq(), cb));
			TransactionController screen = AccountKit.Screen<TransactionController>((view, go) => TreasureKit.Fill(view));
			screen.OnUpdateListView();
			TransactionItemRenderer offer = AccountKit.Screen<TransactionItemRenderer>((row, go) => TreasureKit.Fill(row));
			offer.Data = screen.listView.DataProvider.Cast<TransactionCacheData>().Single(t => t.m_ID == 1);
			EngineLoop.Step(1f / 30f);
			Assert.Equal("Steel Sword for potions", offer.TradeNameLabel.text);
			Assert.True(offer.ExchangeButton.isEnabled);

			UICamera.Notify(offer.ExchangeButton.gameObject, "OnClick", null);
			game.Until(() => territory.GetTransactableList().Single(t => t.m_iTransactionGroupID == 1).m_iExchangedTimes == 1);
			// Three of the five potions and 100 gold for a steel sword; two potions are too few for another.
			Assert.Equal(2, items.FindItemByID(5100003).StackNum);
			Assert.Equal(5000 - 100, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			Assert.Equal(1, items.ItemList.Count(i => i.ItemID == 4));
			offer.Data = screen.listView.DataProvider.Cast<TransactionCacheData>().Single(t => t.m_ID == 1);
			EngineLoop.Step(1f / 30f);
			Assert.False(offer.ExchangeButton.isEnabled);
			var refused = game.Send<TransactionRes>(cb => GameServerService.Instance.SendCommand(new TransactionReq { m_iTransactionID = 1 }, cb));
			Assert.Equal(Response_Result.err_RequirementItemNotEnough, refused.iResultValue);

			// Offer 2 (card 200005 for three 5100005, once at most): made once, its redrawn row is off and a click sends nothing.
			game.Send<DivinaMProtocol.Card.CardListRes>(cb => ModuleBase<CardModule>.Instance.SendCommand(new DivinaMProtocol.Card.CardListReq(), cb));
			offer.Data = screen.listView.DataProvider.Cast<TransactionCacheData>().Single(t => t.m_ID == 2);
			EngineLoop.Step(1f / 30f);
			Assert.True(offer.ExchangeButton.isEnabled);
			UICamera.Notify(offer.ExchangeButton.gameObject, "OnClick", null);
			game.Until(() => territory.GetTransactableList().Single(t => t.m_iTransactionGroupID == 2).m_iExchangedTimes == 1);
			offer.Data = screen.listView.DataProvider.Cast<TransactionCacheData>().Single(t => t.m_ID == 2);
			EngineLoop.Step(1f / 30f);
			Assert.False(offer.ExchangeButton.isEnabled);
			int sent = 0;
			System.Action<object> onSent = data => sent++;
			GameServerService.Instance.AddResponseHandler<TransactionReq>(onSent);
			UICamera.Notify(offer.ExchangeButton.gameObject, "OnClick", null);
			for (int i = 0; i < 20; i++)
				EngineLoop.Step(1f / 30f);
			GameServerService.Instance.RemoveResponseHandler<TransactionReq>(onSent);
			Assert.Equal(0, sent);
		}
	}
}

public class TerritoryDramaTests
{
	/// <summary>The drama screen as its prefab holds it: it shows once its speakers are made (CheckCreated).</summary>
	internal static DramaController Screen()
	{
		return AccountKit.Screen<DramaController>((screen, go) =>
		{
			screen.UseCreationCheck = true;
			screen.ChatBox = AccountKit.Part<UIChatBox>(go);
			screen.ChatBox.MessageField = AccountKit.Part<UILabel>(screen.ChatBox.gameObject);
			screen.ChatBox.MessageField.width = 800;
			screen.SkipBtn = AccountKit.Part<UIButton>(go);
			screen.ActorContainer = NGUITools.AddChild(go);
			screen.NextPageMark = NGUITools.AddChild(go);
			screen.nameGroup = NGUITools.AddChild(go);
			screen.NameField = AccountKit.Part<UILabel>(screen.nameGroup);
		});
	}

	/// <summary>
	/// Opens a drama on the screen and clicks on each finished line to its end, each line read as
	/// "speaker's model, name: text"; at its end the screen closes and its speakers' models are destroyed.
	/// </summary>
	internal static List<string> Play(Game game, System.Func<DramaController> open)
	{
		bool ended = false;
		DramaController view = open();
		view.DramaCompleteEvent += () => ended = true;
		game.Until(() => view.IsOpened);
		var shown = new List<string>();
		var speakers = new List<Actor3DLoader>();
		while (!ended)
		{
			game.Until(() => view.ChatBox.IsEnd);
			Actor3DLoader speaker = view.ActorContainer.GetComponentInChildren<Actor3DLoader>();
			shown.Add((speaker != null ? speaker.Content.ModelName : "") + " " + view.NameField.text + ": " + view.ChatBox.MessageField.text);
			speakers.Add(speaker);
			UICamera.Notify(view.gameObject, "OnClick", null);
		}
		game.Until(() => !view.gameObject.activeSelf && speakers.TrueForAll(s => s == null));
		return shown;
	}

	[Fact]
	public void DramaTextTakesThePlayerAreaAndMobNames()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			Assert.Equal("Tester met Slime in Green Fields.", DramaModule.FormatDramaText("$n met $m100001 in $a1000001."));
			// Commands right after one another (or after an unknown one) are each read.
			Assert.Equal("TesterSlime", DramaModule.FormatDramaText("$n$m100001"));
			Assert.Equal("$xTester!", DramaModule.FormatDramaText("$x$n!"));
			// A command mark with nothing after it gives the text back as it came.
			Assert.Equal("$n says $", DramaModule.FormatDramaText("$n says $"));
		}
	}

	[Fact]
	public void DramaScriptsAndStatusAreKeptByHalfId()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			DramaModule drama = ModuleBase<DramaModule>.Instance;
			ModuleBase<WorldModule>.Instance.Startup();
			drama.Startup();

			drama.ChangeDramaStatus(1800005, true);
			drama.ChangeDramaStatus(0, true);
			Assert.True(drama.CheckDramaIsPlayed(5));
			Assert.True(drama.CheckDramaIsPlayed(1800005));
			Assert.False(drama.CheckDramaIsPlayed(0));
			Assert.True(ModuleBase<PlayerDataModule>.Instance.LocalData.DramaPlayedStatus["5"]);

			// Messages are grouped into scripts by group id, in table order.
			Assert.Equal(new[] { 1, 3 }, drama.FindDrama(1800005).Messages.ConvertAll(m => m.DramaID).ToArray());
			Assert.Null(drama.FindDrama(7));
		}
	}

	/// <summary>
	/// Stage 1's story (STAGE n_STORY_ID 5) popped up on the drama screen as its scene holds it: each line
	/// types out over frames with its speaker's name, the speaker's model is loaded and posed, and a click
	/// on each finished line moves on until the drama ends, with nothing logged as an error.
	/// </summary>
	[Fact]
	public void AStageDramaPlaysItsLinesAndSpeakersOverFramesToItsEnd()
	{
		using (var game = new Game())
		{
			Assert.True(AccountKit.CheckVersion(game));
			TerritorySetup.Start(game);
			ModuleBase<WorldModule>.Instance.Startup();
			ModuleBase<DramaModule>.Instance.Startup();
			Resources.Add("ActorComponent/SH", new GameObject("SH"));   // the actors' shadow, from the build's Resources
			var errors = new List<string>();
			Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
			Application.logMessageReceived += log;
			try
			{
				DramaController view = Screen();
				System.Func<int, List<string>> play = drama => Play(game, () => { Singleton<UIManager>.Instance.Popup(view, drama); return view; });
				List<string> shown = play(5);
				Assert.Equal(2, shown.Count);
				// The first line has no seat (DRAMA n_SEAT 0): no speaker; the second shows the boss's model and name.
				Assert.StartsWith(" : [000000]Something stirs in the tall grass ahead.", shown[0]);
				Assert.StartsWith("MOB_BOSS_01 Slime King: [000000]Who goes there, Tester? These fields are mine!", shown[1]);
				// Stage 2's closing story (n_STORY_END_ID 6): the slime speaks its one line.
				Assert.StartsWith("MOB_01 Slime: [000000]The fields are calm again. Thank you.", Assert.Single(play(6)));
				Assert.Empty(errors);
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}
	}
}

public class TerritoryComicTests
{
	public class PlainBlock : ComicBlock
	{
		protected override IOperation CreateTransition(ComicBlockState toState, ComicBlockState fromState)
		{
			return null;
		}
	}

	[Fact]
	public void ReadingABlockShowsItAndTheOnesBeforeIt()
	{
		using (new Game())
		{
			var pageObject = new GameObject("Page");
			pageObject.SetActive(false);
			foreach (string name in new[] { "Block2", "Block0", "Block1" })
			{
				var blockObject = new GameObject(name);
				blockObject.transform.parent = pageObject.transform;
				PlainBlock block = blockObject.AddComponent<PlainBlock>();
				block.Content = new GameObject(name + "Content");
			}
			ComicPage page = pageObject.AddComponent<ComicPage>();
			pageObject.SetActive(true);

			bool done = false;
			page.ReadAt(1, false, () => done = true);
			Assert.True(done);
			Assert.Equal(new[] { "Block0", "Block1", "Block2" }, page.BlockList.ConvertAll(b => b.name).ToArray());
			Assert.Equal(ComicBlockState.Readed, page.BlockList[0].NowState);
			Assert.Equal(ComicBlockState.Unlock, page.BlockList[1].NowState);
			Assert.Equal(ComicBlockState.Locked, page.BlockList[2].NowState);
			Assert.True(page.BlockList[1].Content.activeSelf);
			Assert.False(page.BlockList[2].Content.activeSelf);
			Assert.False(page.IsEnd);

			page.ReadNext(false);
			Assert.True(page.IsEnd);
			Assert.True(page.BlockList[2].Content.activeSelf);
		}
	}
}

public class TerritoryTutorialTests
{
	public class WaitingScript : TutorialScript
	{
		public static int Terminated;

		private class Forever : ITutorialOperation
		{
			public bool IsDone { get { return false; } }
			public bool IsCancel { get; private set; }
			public void Stop() { IsCancel = true; }
			public void UpdateState() { }
		}

		protected override IEnumerator OnTutorial(object data)
		{
			yield return new Forever();
		}

		protected override void OnTerminate()
		{
			Terminated++;
		}
	}

	/// <summary>The main UI camera (an NGUI UI camera) under a UI root, which UIManager shows its views on and the tutorial's own camera and mask join.</summary>
	private static void MakeUIRoot()
	{
		var root = new GameObject("UIRoot").AddComponent<UIRoot>();
		var camera = new GameObject("Camera");
		camera.transform.parent = root.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
	}

	[Fact]
	public void ANewPlayersLoginPlaysTheFirstBattleAtItsStage()
	{
		using (var game = new Game())
		{
			Game.ReadShipped("DN_CONSTDATA_JP");
			Application.LoadLevel("3Login");
			game.Until(() => !Application.isLoadingLevel);
			MakeUIRoot();
			Singleton<UIManager>.Instance.UpdateCamera();
			// The boot drama screen's prefab, listed among UIManager's views as the scene lists them.
			AccountKit.View(UIName.BootDrama, AccountKit.Screen<BootDramaController2>((view, go) =>
			{
				view.group = AccountKit.Part<UIPanel>(go);
				view.touchScreenView = NGUITools.AddChild(go);
				view.skipBtn = NGUITools.AddChild(go);
				view.touchScreenEffect = AccountKit.Part<TweenEffect>(go);
			})).UseOption = false;

			// LoginController's step for a new account starts the tutorial after no flag: the first battle.
			var login = new GameObject("Login");
			login.SetActive(false);
			typeof(LoginController).GetMethod("CreatePlayer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login.AddComponent<LoginController>(), null);
			Assert.IsType<FirstBattleTutorialScript>(TutorialManager.Instance.CurrentScript);
			// The boot drama shown is skipped; then its stage (900999) is fought by the party its needs name.
			game.Until(() => Singleton<UIManager>.Instance.FindUI(UIName.BootDrama) != null);
			GameObject skip = ((BootDramaController2)Singleton<UIManager>.Instance.FindUI(UIName.BootDrama)).skipBtn;
			UIEventListener.Get(skip).onClick(skip);
			game.Until(() => Application.loadedLevelName == "6Battle3DScene");
			BattlePrepareInfo battle = ModuleBase<BattleModule>.Instance.CurrentBattleInfo;
			Assert.Equal(999, battle.stage.Data.n_ID);
			Assert.Equal(new[] { 1, 2, 3 }, battle.party.MemberList.Take(3).Select(slot => slot.CurrentItem.CardID));
			Assert.Equal(new List<int> { 700001 }, ModuleBase<SaveDataMgr>.Instance.StageSceneList);
		}
	}

	[Fact]
	public void AfterTheCreationTheChainRunsFromThePartyTutorialSkippingOnesWhoseNeedsAreNotHeld()
	{
		using (var game = new Game())
		{
			Game.ReadShipped("DN_CONSTDATA_JP");
			game.Login();
			game.Send<CreatePlayerRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new CreatePlayerReq { Name = "Tester", ActorIndex = 1 }, cb));
			MakeUIRoot();
			TutorialModule tutorial = ModuleBase<TutorialModule>.Instance;

			// The first data load brings the server's flags, the login's tutorials done: the party tutorial
			// after them starts, its need (card 2) in the bag.
			new LoadFirstDataStep(null, null).Start();
			game.Until(() => TutorialManager.Instance.CurrentScript is PartyTutorialScript);
			Assert.True(tutorial.CheckTutorialIsComplete(2));
			// Ended (here skipped), it sets its flag; the second battle after it needs card 1, which this
			// player (starting with card 2) lacks, so it is skipped too, and the upgrade tutorial starts.
			TutorialManager.Instance.SkipTutorial();
			game.Until(() => TutorialManager.Instance.CurrentScript is UpgradeTutorialScript);
			Assert.True(tutorial.CheckTutorialIsComplete(3));
			Assert.True(tutorial.CheckTutorialIsComplete(4));
			// The server keeps both: the next login's tutorial info holds their flags.
			var flags = new FlagArray(game.Send<GetTutorialInfoRes>(cb => tutorial.SendCommand(new GetTutorialInfoReq(), cb)).info.flags);
			Assert.True(flags.CheckFlag(2) && flags.CheckFlag(3));
		}
	}

	[Fact]
	public void TheBossTutorialOpensWithItsShippedDramaAndSpeakers()
	{
		using (var game = new Game())
		{
			TerritorySetup.Start(game);
			ModuleBase<WorldModule>.Instance.Startup();
			ModuleBase<DramaModule>.Instance.Startup();
			Application.LoadLevel("4Main");
			game.Until(() => !Application.isLoadingLevel);
			MakeUIRoot();
			Singleton<UIManager>.Instance.UpdateCamera();
			Resources.Add("ActorComponent/SH", new GameObject("SH"));   // the actors' shadow, from the build's Resources
			// The drama screen's prefab, listed among UIManager's views as the scene lists them.
			AccountKit.View(UIName.Drama, TerritoryDramaTests.Screen());

			// The boss tutorial opens with its drama (VARIABLE 210's group): the boss, then the slime.
			List<string> shown = TerritoryDramaTests.Play(game, () =>
			{
				TutorialManager.Instance.StartTutorial("SCRIPT_TRIALS&BLACKGOD");
				game.Until(() => Singleton<UIManager>.Instance.FindUI(UIName.Drama) != null);
				return (DramaController)Singleton<UIManager>.Instance.FindUI(UIName.Drama);
			});
			Assert.Equal(2, shown.Count);
			Assert.StartsWith("MOB_BOSS_01 Slime King: [000000]So you came back. This time I will crush you!", shown[0]);
			Assert.StartsWith("MOB_01 Slime: [000000]It's the Slime King! Let's beat him this time.", shown[1]);
		}
	}

	[Fact]
	public void TheGoldMineTutorialsHarvestIsAnsweredWhateverTheTimeAndItsGoldTold()
	{
		using (var game = new Game())
		{
			TerritoryFacilityTests.StartTerritory(game);
			MakeUIRoot();
			TutorialManager.Instance.RegisterScriptAlias<WaitingScript>("SCRIPT_TEST_WAIT");
			TutorialManager.Instance.StartTutorial("SCRIPT_TEST_WAIT");
			var mine = AccountKit.Part<GoldMineController>(new GameObject("Facility - GoldMine"));
			PlayerInfo player = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			int gold = player.Gold;

			// While a tutorial runs, the mine sends the tutorial's harvest: the full mine's 100 gold, told back.
			var res = (GameServerRes)AccountKit.AwaitReply<TutorialHarvestGoldMineReq>(game, () => mine.SendMessage("OnClick"));
			Assert.Equal(Response_Result.success_Territory, res.iResultValue);
			Assert.Equal(gold + 100, player.Gold);
			// Its reply tells no time, so the mine keeps its time: still full after the tutorial, its plain harvest is answered.
			TutorialManager.Instance.StopTutorial();
			game.Until(() => !TutorialManager.Instance.IsRunning);
			Assert.True(mine.IsAvaiable);
			res = (GameServerRes)AccountKit.AwaitReply<HarvestGoldMineReq>(game, () => mine.SendMessage("OnClick"));
			Assert.Equal(Response_Result.success_Territory, res.iResultValue);
		}
	}

	[Fact]
	public void SkippedScriptEndsAsDoneStoppedOrUnknownOneFails()
	{
		using (var game = new Game())
		{
			MakeUIRoot();
			TutorialManager manager = TutorialManager.Instance;
			manager.RegisterScriptAlias<WaitingScript>("SCRIPT_TEST_WAIT");
			var ended = new List<string>();
			var failed = new List<string>();
			manager.TutorialEndEvent += ended.Add;
			manager.TutorialFailEvent += failed.Add;
			WaitingScript.Terminated = 0;

			Assert.True(manager.StartTutorial("SCRIPT_TEST_WAIT"));
			game.Until(() => manager.CurrentScript != null);
			EngineLoop.Step(1f / 30f);
			Assert.True(manager.IsRunning);
			manager.SkipTutorial();
			game.Until(() => !manager.IsRunning);
			Assert.Single(ended);
			Assert.Empty(failed);

			manager.StartTutorial("SCRIPT_TEST_WAIT");
			EngineLoop.Step(1f / 30f);
			manager.StopTutorial();
			game.Until(() => !manager.IsRunning);
			Assert.Single(ended);
			Assert.Single(failed);
			Assert.Equal(2, WaitingScript.Terminated);

			Assert.False(manager.StartTutorial("SCRIPT_NOT_THERE"));
			Assert.Equal("SCRIPT_NOT_THERE", failed[1]);

			// One started while another runs replaces it: the first ends as failed, the new one runs on.
			manager.StartTutorial("SCRIPT_TEST_WAIT");
			EngineLoop.Step(1f / 30f);
			TutorialScript first = manager.CurrentScript;
			Assert.True(manager.StartTutorial("SCRIPT_TEST_WAIT"));
			TutorialScript second = manager.CurrentScript;
			game.Until(() => failed.Count == 3);
			EngineLoop.Step(1f / 30f);
			Assert.True(first == null);
			Assert.Same(second, manager.CurrentScript);
			Assert.True(manager.IsRunning);
		}
	}

	[Fact]
	public void FlagArrayReadsAndSetsBitsAcrossWords()
	{
		var flags = new FlagArray(new int[3]);
		Assert.True(flags.UpdateFlag(70, true));
		Assert.True(flags.UpdateFlag(31, true));
		Assert.True(flags.CheckFlag(70));
		Assert.True(flags.CheckFlag(31));
		Assert.False(flags.CheckFlag(69));
		Assert.False(flags.UpdateFlag(96, true));
		Assert.False(flags.CheckFlag(96));
		Assert.True(flags.UpdateFlag(70, false));
		Assert.False(flags.CheckFlag(70));
		Assert.False(flags.isEmpty);
	}
}

public class TerritoryAudioTests
{
	private static AudioClip Clip(string name)
	{
		return new AudioClip { name = name, length = 10f };
	}

	[Fact]
	public void SoundsOverlapOnTheirChannelAndMusicKeepsOneTrack()
	{
		using (new Game())
		{
			AudioManager audio = Singleton<AudioManager>.Instance;
			DNMTools.PlaySound(Clip("Hit"));
			DNMTools.PlaySound(Clip("Slash"));
			AudioSource[] effects = audio.FindChannel((int)AudioChannelDefine.SEChannel).GetComponents<AudioSource>();
			Assert.Equal(2, effects.Length);
			Assert.All(effects, s => Assert.True(s.isPlaying));
			Assert.All(effects, s => Assert.Equal(0.25f, s.volume));

			var bgm = (BGMChannel)audio.FindChannel((int)AudioChannelDefine.BGMChannel);
			AudioClip town = Clip("Town");
			audio.Play(AudioManager.AudioType.BGM, town);
			audio.Play(AudioManager.AudioType.BGM, Clip("Battle"));
			AudioSource[] music = bgm.GetComponents<AudioSource>();
			Assert.Single(music);
			Assert.Equal("Battle", bgm.PlayingAudioName);
			Assert.True(music[0].loop);
			Assert.Equal(0.5f, music[0].volume);

			DNMTools.StopBGM();
			Assert.False(music[0].isPlaying);
			Assert.Null(bgm.PlayingAudioName);
		}
	}

	[Fact]
	public void ChannelVolumeIsClampedAndWinsOverTheDefaultNextTime()
	{
		using (new Game())
		{
			AudioManager audio = Singleton<AudioManager>.Instance;
			AudioChannelBase se = audio.FindChannel((int)AudioChannelDefine.SEChannel);
			DNMTools.PlaySound(Clip("Hit"));
			se.Volume = 2f;
			Assert.Equal(1f, se.GetComponent<AudioSource>().volume);
			se.Volume = 0.4f;
			Assert.Equal(0.4f, se.GetComponent<AudioSource>().volume);

			var again = new GameObject("AudioManager2").AddComponent<AudioManager>();
			Assert.Equal(0.4f, again.CreateChannel<SoundEffectChannel>((int)AudioChannelDefine.SEChannel, 0.25f).Volume);
			Assert.Equal(0.5f, again.CreateChannel<BGMChannel>((int)AudioChannelDefine.BGMChannel, 0.5f).Volume);
		}
	}
}
