/*
 * xUnit tests that drive the client's card, party and gallery modules against the replies of a
 * Game, checking both module state and the screens built on top of it. Every test opens its own
 * Game in a using block and calls CardWorld.Ready first. Ready reads the shipped data, creates the
 * player, starts the modules and loads the card and party lists. A test then issues module
 * commands and waits for the reply with game.Until or CardWorld.Flush before it asserts. Screens
 * are built with AccountKit.Screen and filled with TreasureKit.Fill, then driven through Show,
 * clicks and module events. Module state is reached through the ModuleBase<T>.Instance singletons,
 * so the accessors only make sense after Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Card;
using DivinaMProtocol.Common;
using DivinaMProtocol.House;
using DivinaMProtocol.Item;
using Xunit;

/// <summary>
/// A new player (cards 1 as leader of party 0, then 5 and 2) with the constant data read, the
/// card, party and gallery modules started and the card and party lists loaded, as the first data load leaves them.
/// </summary>
static class CardWorld
{
	/// <summary>
	/// Shortcuts to the module singletons; every CardWorld helper and most assertions go through
	/// these rather than holding their own references.
	/// </summary>
	public static CardModule Cards { get { return ModuleBase<CardModule>.Instance; } }
	public static PartyModule Parties { get { return ModuleBase<PartyModule>.Instance; } }
	public static GalleryModule Gallery { get { return ModuleBase<GalleryModule>.Instance; } }

	/// <summary>
	/// Builds the starting world for one test. The text and constant tables are read before
	/// NewPlayer and the module startups, because card names, levels and prices come from them. The
	/// card list is loaded before the party list. The party tests rely on party members being the
	/// same CardItem objects the card module holds (Assert.Same on the leader).
	/// </summary>
	public static void Ready(Game game)
	{
		Game.ReadShipped("DN_TEXTDATA_JP");
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer();
		Cards.Startup();
		Parties.Startup();
		Gallery.Startup();
		// game.Send takes a lambda that issues the command with the callback it is given, so each
		// list reply has been applied when Send returns.
		game.Send<CardListRes>(cb => Cards.SendCommand(new CardListReq(), cb));
		game.Send<PartyListRes>(cb => Parties.SendCommand(new PartyListReq(), cb));
	}

	/// <summary>
	/// Looks a card up by its table-side card number (1, 5 or 2 for the starting bag). It returns
	/// null once that card has been sold, eaten or deleted, which several tests assert.
	/// </summary>
	public static CardItem Card(int cardId)
	{
		return Cards.FindCardByCardID(cardId);
	}

	/// <summary>Sends a request the stand-in answers at once, so every earlier request has been handled.</summary>
	public static void Flush(Game game)
	{
		// The reply rebuilds the card list, so a test that calls Flush also sees card data
		// reloaded from the player record, as LocksSurviveTheNextListReply and the exp edit in the
		// preview test depend on.
		game.Send<CardListRes>(cb => Cards.SendCommand(new CardListReq(), cb));
	}

	/// <summary>
	/// Wraps one card change (uid, kind, value) in an UpgradeCardRes, so a test can push it through
	/// CardModule.UpdateSyncData as if it had come with a reply. Only the CardNotifyInfo part of
	/// the response is set.
	/// </summary>
	public static UpgradeCardRes Notify(long uid, NotifyCardInfo.NotifyType type, long value)
	{
		var res = new UpgradeCardRes { CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>() };
		res.CardNotifyInfo.Add(uid, type, value);
		return res;
	}
}

public class CardListTests
{
	[Fact]
	public void CardListReqBuildsTheCardsOfTheBagWithTheirTableData()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// The bag keeps the order the player record lists the cards in: 1, 5, 2, not sorted by
			// id.
			Assert.Equal(new[] { 1, 5, 2 }, CardWorld.Cards.CardList.Select(c => c.CardID));
			CardItem knight = CardWorld.Card(1);
			Assert.Equal("Knight", knight.GetCardName());
			Assert.Equal(1, knight.Level);
			Assert.Equal(1, knight.Rare);
			Assert.Equal(100, knight.Price);
			// The own-count is asked with the table id 200005, and the one card 5 in the bag is
			// what it counts.
			Assert.Equal(1, CardWorld.Cards.GetCardOwnNum(200005));
		}
	}

	[Fact]
	public void LocksSurviveTheNextListReply()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// Lock, save and reload must come in this order. The assertions check that the lock of
			// card 5 is still set after the list is rebuilt by Flush, and that card 2 was left
			// unlocked.
			CardWorld.Cards.CommandLockCard(CardWorld.Card(5).UniqueID, true);
			CardWorld.Cards.CommandSaveCardStatus();
			CardWorld.Flush(game);
			Assert.True(CardWorld.Card(5).CardProtected);
			Assert.False(CardWorld.Card(2).CardProtected);
		}
	}

	[Fact]
	public void NotifiedAddsAndDeletesChangeTheListAndTheGallery()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			int updates = 0;
			// Counts OnCardListUpdated calls over the three notifications below; the test expects
			// two.
			CardWorld.Cards.OnCardListUpdated += list => ++updates;

			// The same Add for uid 777 is sent twice. The own-count for card 3 stays 1, so a
			// repeated uid does not add a second card. The gallery fragment count for card 3 stays
			// 0.
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(777, NotifyCardInfo.NotifyType.Add, 200003));
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(777, NotifyCardInfo.NotifyType.Add, 200003));
			Assert.Equal(1, CardWorld.Cards.GetCardOwnNum(3));
			Assert.True(CardWorld.Cards.IsNewGet(777));
			Assert.Equal(0, CardWorld.Gallery.GetFragmentByCardID(3));

			// Deleting card 5 takes the count from 4 back to 3 (the three starting cards plus uid
			// 777, minus card 5).
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(CardWorld.Card(5).UniqueID, NotifyCardInfo.NotifyType.Delete, 0));
			Assert.Null(CardWorld.Card(5));
			Assert.Equal(2, updates);
			Assert.Equal(3, CardWorld.Cards.CardNum);
		}
	}
}

public class CardUpgradeTests
{
	[Fact]
	public void UpgradeEatsTheMaterialForTheExperienceTheScreenPreviewsAndTheLevelStopsAtTheCapOfTheRank()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1), material = CardWorld.Card(5);
			// ok is nullable so game.Until can wait for the first OnCardFusionComplete, whatever
			// its result; it is reset to null before the next command so the second wait does not
			// return at once.
			bool? ok = null;
			float multiply = 0;
			CardWorld.Cards.OnCardFusionComplete += (s, m) => { ok = s; multiply = m; };
			// First upgrade: card 5 eats card 2, so card 5 carries experience of its own before it
			// becomes material for the knight.
			CardWorld.Cards.CommandUpgrade(material, new List<CardItem> { CardWorld.Card(2) });
			game.Until(() => ok != null);
			ok = null;
			// The upgrade screen previews the sum of its materials' FusionExp (n_COMPOSE_EXP + Exp * f_COMPOSE_BONUS).
			int preview = material.FusionExp;

			// Card 5 is eaten by the knight; the knight's Exp should equal the preview exactly,
			// with no random multiplier (multiply is 1f).
			CardWorld.Cards.CommandUpgrade(knight, new List<CardItem> { material });
			game.Until(() => ok != null);

			Assert.True(ok);
			Assert.Equal(1f, multiply);
			Assert.Null(CardWorld.Card(5));
			// 300 + 300 / 2 = 450: the fixed compose experience plus half of card 5's own 300. At
			// 450 the rank-1 knight stops at level 3, its rank's cap, so CanUpgrade becomes false.
			Assert.Equal(300 + 300 / 2, preview);
			Assert.Equal(preview, knight.Exp);
			Assert.Equal(3, knight.Level);
			Assert.False(knight.CanUpgrade);
		}
	}

	/// <summary>
	/// The upgrade screen's preview counts the experience the card already has in its level: a rank-2
	/// card at 110 (level 2 from 40) with a 300 material reaches 410, level 5, as the upgrade then does.
	/// </summary>
	[Fact]
	public void TheUpgradeScreenPreviewsTheLevelTheCardsOwnExperienceAndTheMaterialReach()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			bool? evolved = null;
			// Evolving with card 5 first lifts the knight to rank 2, where the level table of the
			// summary applies.
			CardWorld.Cards.CommandEvolve(CardWorld.Card(1), new List<CardItem> { CardWorld.Card(5) }, s => evolved = s);
			game.Until(() => evolved != null);
			// Writes 110 experience straight into the knight's record in the player's server-side
			// state, found by invite code and unique id. The Flush that follows reloads the list
			// so the client sees it: level 2.
			game.Server.State.FindPlayer(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode).Cards.Single(c => c.m_iUniqueID == CardWorld.Card(1).UniqueID).m_iEXP = 110;
			CardWorld.Flush(game);
			CardItem knight = CardWorld.Card(1);
			Assert.Equal(2, knight.Level);
			// The callback builds the eight material slots and icons the upgrade screen indexes,
			// then lets TreasureKit.Fill fill the rest of its fields.
			CardUpgradePanelController view = AccountKit.Screen<CardUpgradePanelController>((screen, go) =>
			{
				screen.fertilizerSlots = Enumerable.Range(0, 8).Select(i => AccountKit.Part<UISprite>(go)).ToArray();
				screen.iconFertilizers = Enumerable.Range(0, 8).Select(i => AccountKit.Part<DNMIcon>(go)).ToArray();
				TreasureKit.Fill(screen);
			});

			// The screen is shown with the target card first and then with the chosen materials,
			// in the order the screen itself receives them.
			view.Show(knight, null, false);
			view.Show(new[] { CardWorld.Card(2) }, null, false);   // as the material list returns its choice
			// The after-level label reads 110 + 300 = 410 as level 5, and the real upgrade below
			// lands on the same level.
			Assert.Equal("5", view.lvLabelvalueAfterExp.text);

			bool? ok = null;
			CardWorld.Cards.OnCardFusionComplete += (s, m) => ok = s;
			CardWorld.Cards.CommandUpgrade(knight, new List<CardItem> { CardWorld.Card(2) });
			game.Until(() => ok != null);
			Assert.Equal(5, knight.Level);
		}
	}

	[Fact]
	public void ARefusedUpgradeReportsFailureAndKeepsTheMaterial()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			bool? ok = null;
			CardWorld.Cards.OnCardFusionComplete += (s, m) => ok = s;
			// A card built only on the client, uid 999999, that the player does not own; the
			// upgrade request for it is refused.
			CardItem stranger = CardItem.CreateCardItem(new CardInfo { m_iUniqueID = 999999, m_iCardID = 200001 });

			CardWorld.Cards.CommandUpgrade(stranger, new List<CardItem> { CardWorld.Card(5) });
			game.Until(() => ok != null);

			Assert.False(ok);
			// Card 5 is still in the bag, so a refusal never removes the material.
			Assert.NotNull(CardWorld.Card(5));
		}
	}

	[Fact]
	public void TheAgentCardIsNeverSentAsMaterial()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			bool fired = false;
			CardWorld.Cards.OnCardFusionComplete += (s, m) => fired = true;
			// Card 5 becomes the player's agent before the upgrade. No fusion event fires, no card
			// is removed and the knight gains no experience, so nothing was sent at all, including
			// card 2.
			ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AgentUID = CardWorld.Card(5).UniqueID;

			CardWorld.Cards.CommandUpgrade(CardWorld.Card(1), new List<CardItem> { CardWorld.Card(2), CardWorld.Card(5) });
			// Flush waits past any reply, so the absent event cannot simply be late.
			CardWorld.Flush(game);

			Assert.False(fired);
			Assert.Equal(3, CardWorld.Cards.CardNum);
			Assert.Equal(0, CardWorld.Card(1).Exp);
		}
	}
}

public class CardEvolveTests
{
	[Fact]
	public void EvolveRaisesTheRankAndWithItTheLevelCapAndCost()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			bool? fused = null, evolved = null;
			CardWorld.Cards.OnCardFusionComplete += (s, m) => fused = s;
			// Eating card 2 brings the knight to level 3, the rank-1 cap, which is what makes
			// CanEvolution true.
			CardWorld.Cards.CommandUpgrade(knight, new List<CardItem> { CardWorld.Card(2) });
			game.Until(() => fused != null);
			Assert.Equal(3, knight.Level);
			Assert.True(knight.CanEvolution);
			int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
			// The price is read for the next rank (Rare + 1 = 2) and comes to 1000. It is taken
			// before the evolve so the gold difference can be checked.
			int price = ConstDataUtil.GetIVariable("EVOLUTION_MONEY_" + (knight.Rare + 1));   // the evolve screen's gold, of the next rank

			CardWorld.Cards.CommandEvolve(knight, new List<CardItem> { CardWorld.Card(5) }, s => evolved = s);
			game.Until(() => evolved != null);

			Assert.True(evolved);
			Assert.Equal(1000, price);
			Assert.Equal(gold - price, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			Assert.Null(CardWorld.Card(5));
			Assert.Equal(2, knight.Rare);
			// After evolving: rank 2, level cap 5, level 4 and cost 5 + 2 = 7. CanEvolution turns
			// false again because the card is below its new cap.
			Assert.Equal(5, knight.MaxLevel);
			Assert.Equal(4, knight.Level);
			Assert.Equal(5 + 2, knight.Cost);
			Assert.False(knight.CanEvolution);
		}
	}

	[Fact]
	public void TheEvolveScreenReadsTheCardsComposeGroupForItsMaterials()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// ComposeData takes the knight's compose group: same-role material, one card needed.
			var need = new CardEvolvePanelController.ComposeData(CardWorld.Card(1));
			Assert.Equal((int)CardEvolvePanelController.EvolutionNeed.SameRole, need.evolutionNeed);
			Assert.Equal(1, need.needQuantity);
			// Card 5 shares the knight's n_IDENTITY, card 2 does not: card 5 is the material the screen offers.
			Assert.Equal(new[] { CardWorld.Card(5) }, CardWorld.Cards.GetCardListByRole(CardWorld.Card(1).Data.n_IDENTITY, CardWorld.Card(1)));
		}
	}

	[Fact]
	public void EvolveWithoutMaterialsOrWithARefusalReportsFalseAndKeepsTheRank()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			var results = new List<bool>();
			// An empty material list is answered false at once, without a request, since the
			// result is asserted without waiting.
			CardWorld.Cards.CommandEvolve(knight, new List<CardItem>(), results.Add);
			Assert.Equal(new[] { false }, results);

			// A card the player does not own is sent as material, and the evolve is refused.
			CardItem stranger = CardItem.CreateCardItem(new CardInfo { m_iUniqueID = 999999, m_iCardID = 200005 });
			CardWorld.Cards.CommandEvolve(knight, new List<CardItem> { stranger }, results.Add);
			game.Until(() => results.Count == 2);

			Assert.False(results[1]);
			Assert.Equal(1, knight.Rare);

			// At its highest rank (n_COMPOSE_LIMIT 2) the card evolves no further and keeps the material.
			CardWorld.Cards.CommandEvolve(knight, new List<CardItem> { CardWorld.Card(5) }, results.Add);
			game.Until(() => results.Count == 3);
			CardWorld.Cards.CommandEvolve(knight, new List<CardItem> { CardWorld.Card(2) }, results.Add);
			game.Until(() => results.Count == 4);
			Assert.Equal(new[] { false, false, true, false }, results);
			Assert.Equal(2, knight.Rare);
			Assert.NotNull(CardWorld.Card(2));
		}
	}
}

public class CardStrengthenTests
{
	/// <summary>The bag loaded, the one item the strengthen screen's material picker offers (its item type mask), amount of it.</summary>
	static TradeItemInfo Material(Game game, short amount)
	{
		game.Send<ItemListRes>(cb => ModuleBase<ItemModule>.Instance.SendCommand(new ItemListReq(), cb));
		var go = new UnityEngine.GameObject("CardStrengthen");
		go.SetActive(false);
		var offered = (List<BackpackItem>)typeof(CardStrengthenController).GetMethod("GetMaterialItemList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.Invoke(go.AddComponent<CardStrengthenController>(), new object[] { (int)ItemType.STRENGTHEN_MATERIAL });
		BackpackItem item = Assert.Single(offered);
		// The trade line names the item by unique id and item id; the amount may exceed what the
		// bag holds, as the refusal test uses.
		return new TradeItemInfo { m_iItemUniqueID = item.UniqueID, m_iItemID = item.ItemID, m_iAmount = amount };
	}

	[Fact]
	public void StrengthenPaysAndGainsWhatTheScreenComputesAndTheBonusIsCappedByTheCardLevel()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			int plainHp = knight.HealthPoint, plainAtk = knight.Attack;
			byte? grade = null;
			CardWorld.Cards.OnCardEnhanceComplete += g => grade = g;
			TradeItemInfo stones = Material(game, 3);
			// The screen charges its attribute row's n_STRENGTHENMONEY and gains each item's n_STRENGTHEN_ITEM, per unit.
			int price = knight.EnhanceHPInfo.n_STRENGTHENMONEY, gain = ModuleBase<ItemModule>.Instance.FindItemByUID(stones.m_iItemUniqueID).StrengthenItem;

			CardWorld.Cards.CommandEnhance(knight, new List<TradeItemInfo> { stones }, CardEnhanceType.HP);
			game.Until(() => grade != null);

			Assert.Equal((byte)EnhanceSuccessType.GOOD, grade);
			Assert.Equal(60, gain);
			// 3 stones × 60 = 180 HP experience. Gold drops by 3 × 10 from 5000. HP rises by 10
			// and attack is left alone, since only the HP attribute was strengthened.
			Assert.Equal(3 * gain, knight.GetEnhanceHPExp());
			Assert.Equal(5000 - 3 * price, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			Assert.Equal(plainHp + 10, knight.HealthPoint);
			Assert.Equal(plainAtk, knight.Attack);

			// At 180 the level-1 card's row is its level's cap row, whose price the next stone pays (20, not 30).
			grade = null;
			// Read after the first strengthen. At 180 experience the row is the level-1 cap row,
			// so this stone costs 20.
			price = knight.EnhanceHPInfo.n_STRENGTHENMONEY;
			CardWorld.Cards.CommandEnhance(knight, new List<TradeItemInfo> { Material(game, 1) }, CardEnhanceType.HP);
			game.Until(() => grade != null);
			Assert.Equal(20, price);
			Assert.Equal(5000 - 3 * 10 - price, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);

			// At level 3 the cap row allows the row the 240 exp reach.
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(knight.UniqueID, NotifyCardInfo.NotifyType.EXP, 120));
			Assert.Equal(3, knight.Level);
			Assert.Equal(30, knight.EnhanceHPInfo.n_STRENGTHE_HP);
		}
	}

	[Fact]
	public void ARefusedStrengthenReportsFail()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			byte? grade = null;
			CardWorld.Cards.OnCardEnhanceComplete += g => grade = g;

			// 50 stones is more than the bag offers. The reply grades the result FAIL and no
			// attack experience is added.
			CardWorld.Cards.CommandEnhance(knight, new List<TradeItemInfo> { Material(game, 50) }, CardEnhanceType.ATK);
			game.Until(() => grade != null);

			Assert.Equal((byte)EnhanceSuccessType.FAIL, grade);
			Assert.Equal(0, knight.GetEnhanceAtkExp());
		}
	}
}

public class CardSellTests
{
	[Fact]
	public void SellingSeveralCardsRemovesThemAll()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// 150 + 100 = 250 gold for the two cards, added to the starting 5000.
			int price = CardWorld.Card(5).Price + CardWorld.Card(2).Price;
			CardWorld.Cards.CommandSell(new List<CardItem> { CardWorld.Card(5), CardWorld.Card(2) });
			game.Until(() => CardWorld.Cards.CardNum == 1);
			Assert.Equal(1, CardWorld.Cards.CardList[0].CardID);
			Assert.Equal(150 + 100, price);
			Assert.Equal(5000 + price, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
		}
	}

	[Fact]
	public void TheCardListOpensInSellModeAndSellsTheTwoChosenCards()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// A UICamera object is created before the list screen opens.
			new UnityEngine.GameObject("UICamera", typeof(UnityEngine.Camera), typeof(UICamera));
			CardListPanelController view = AccountKit.Screen<CardListPanelController>((screen, go) =>
			{
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen.SortSelector);
				TreasureKit.Fill(screen.FilterSelector);
			});
			// Sell mode shows the sell button once the list is ready; the test waits on that. The
			// selector then allows up to 20 choices.
			view.Show(new CardPanelOption { Type = CardListType.Sell }, null, false);
			game.Until(() => view.SellBtn.gameObject.activeSelf);

			Assert.Equal(20, view.CardSelectorView.MaxSelectedNum);
			view.CardSelectorView.Select(CardWorld.Card(5));
			view.CardSelectorView.Select(CardWorld.Card(2));
			Assert.Equal(2, view.CardSelectorView.SelectedList.Count);
			// The selector's selected list is passed as it is to CommandSell.
			CardWorld.Cards.CommandSell(view.CardSelectorView.SelectedList);   // as the sell confirmation sends them
			game.Until(() => CardWorld.Cards.CardNum == 1);
			Assert.Equal(1, CardWorld.Cards.CardList[0].CardID);
		}
	}

	[Fact]
	public void ARefusedSaleKeepsTheCard()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			// Card 1 leads party 0. The sale of it is refused and the bag keeps all three cards.
			CardWorld.Cards.CommandSell(new List<CardItem> { CardWorld.Card(1) });
			CardWorld.Flush(game);
			Assert.NotNull(CardWorld.Card(1));
			Assert.Equal(3, CardWorld.Cards.CardNum);
		}
	}
}

public class CardSkillTests
{
	[Fact]
	public void SkillsComeFromTheTableAndLeaderSkillsFromTheCardsOwnData()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			// Active skill 2 and normal attack 300001 come from the card table. No first leader
			// skill is set until a notify gives one.
			Assert.Equal(2, knight.ActiveSkill.SkillID);
			Assert.Equal(300001, knight.NormalAttackSkillID);
			Assert.Null(knight.LeaderSkill1);

			// After a LeaderAbility2 notify, LeaderSkillNow(true) reports 1 and
			// LeaderSkillNow(false) reports 0.
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(knight.UniqueID, NotifyCardInfo.NotifyType.LeaderAbility2, 300001));
			Assert.Equal(1, knight.LeaderSkillNow(true));
			Assert.Equal(0, knight.LeaderSkillNow(false));

			PartyItem first = CardWorld.Parties.FindPartyByGroup(0);
			// The flag set on party 0 must not leak into party 1, and ClonePartyList copies keep
			// it.
			first.UseSecondLeaderSkill = true;
			Assert.False(CardWorld.Parties.FindPartyByGroup(1).UseSecondLeaderSkill);
			Assert.True(CardWorld.Parties.ClonePartyList()[0].UseSecondLeaderSkill);
		}
	}
}

public class CardPartyTests
{
	[Fact]
	public void PartyEditsAreSentAndTheCardsStatesFollow()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			PartyModule parties = CardWorld.Parties;
			// The party list always holds MAX_PARTY_NUM parties, and the selected one starts with
			// card 1 as leader.
			Assert.Equal(PartyModule.MAX_PARTY_NUM, parties.PartyList.Count);
			Assert.Same(CardWorld.Card(1), parties.SelectedParty.Leader);

			// Every party edit in these tests runs BackupParty, then ChangeMember, then
			// SendUpdateAllPartyCommand. The list is then fetched again and UpdateAllCardState
			// recomputes each card's state from the parties.
			parties.BackupParty();
			parties.FindPartyByGroup(1).ChangeMember(PartyModule.LEADER_INDEX, CardWorld.Card(5));
			parties.SendUpdateAllPartyCommand();
			game.Send<PartyListRes>(cb => parties.SendCommand(new PartyListReq(), cb));
			CardWorld.Cards.UpdateAllCardState();

			Assert.Same(CardWorld.Card(5), parties.FindPartyByGroup(1).Leader);
			Assert.Same(CardWorld.Card(1), parties.FindPartyByGroup(0).Leader);
			// Card 1 leads the main party (MAIN_PARTY), card 5 leads party 1 (SUB_PARTY), and card
			// 2 is in none (IDLE).
			Assert.Equal(CardState.MAIN_PARTY, CardWorld.Card(1).State);
			Assert.Equal(CardState.SUB_PARTY, CardWorld.Card(5).State);
			Assert.Equal(CardState.IDLE, CardWorld.Card(2).State);
		}
	}

	/// <summary>On the party screen: leader mode, a click on the second member, save; closing the screen sends the swap.</summary>
	[Fact]
	public void ALeaderChosenOnThePartyScreenIsSentWhenTheScreenCloses()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			PartyModule parties = CardWorld.Parties;
			parties.BackupParty();
			// Card 5 is put into slot 1 of party 0 and saved, so the screen below opens with a
			// leader and a second member to swap.
			parties.FindPartyByGroup(0).ChangeMember(1, CardWorld.Card(5));
			parties.SendUpdateAllPartyCommand();
			game.Send<PartyListRes>(cb => parties.SendCommand(new PartyListReq(), cb));
			PartyPanelController view = AccountKit.Screen<PartyPanelController>((screen, go) =>
			{
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen.LeaderSkillDisplay);
				TreasureKit.Fill(screen.PartyListView);
				// The tile prefab is built with one member renderer per MAX_MEMBER_NUM slot, which
				// the member list of each party tile needs.
				screen.PartyListView.PartySelector.itemRendererPrefab = AccountKit.Screen<PartyItemRenderer>((tile, o) =>
				{
					tile.MemberListView = AccountKit.Part<UISimpleList>(o);
					for (int i = 0; i < PartyModule.MAX_MEMBER_NUM; i++)
						TreasureKit.Fill(AccountKit.Part<CardMemberItemRenderer>(tile.MemberListView.gameObject));
				}).gameObject;
			});
			// One 1/30 s frame is stepped before Show, and again once all party tiles exist,
			// before a tile is looked up.
			UnityEngine.EngineLoop.Step(1f / 30f);
			view.Show(null, null, false);
			game.Until(() => view.PartyListView.PartySelector.ItemRendererNum == PartyModule.MAX_PARTY_NUM);
			UnityEngine.EngineLoop.Step(1f / 30f);
			var tile0 = (PartyItemRenderer)view.PartyListView.PartySelector.FindItemRendererByData(parties.FindPartyByGroup(0));

			AccountKit.Click(view.LeaderBtn);
			// The member click is sent through UICamera.Notify to the renderer of slot 1, with
			// leader mode already on.
			UICamera.Notify(tile0.MemberListView.FindItemRenderer(1).gameObject, "OnClick", null);
			AccountKit.Click(view.SaveBtn);
			// Save changes the local party at once. Hide(true) then sends the swap, and a fresh
			// list shows card 5 leading with card 1 moved into slot 1.
			Assert.Same(CardWorld.Card(5), parties.FindPartyByGroup(0).Leader);
			view.Hide(true);

			game.Send<PartyListRes>(cb => parties.SendCommand(new PartyListReq(), cb));
			Assert.Same(CardWorld.Card(5), parties.FindPartyByGroup(0).Leader);
			Assert.Same(CardWorld.Card(1), parties.FindPartyByGroup(0).MemberList[1].CurrentItem);
		}
	}

	[Fact]
	public void ACardTakesOneSlotOfAPartyAndChemistriesNeedEveryComrade()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			PartyItem party = CardWorld.Parties.FindPartyByGroup(0);
			// Moving card 1 into slot 2 empties the leader slot it held, since a card takes only
			// one slot.
			party.ChangeMember(2, CardWorld.Card(1));
			Assert.Null(party.Leader);
			Assert.Equal(CardWorld.Card(1).UniqueID, party.ListMemberUID()[2]);
			// With only card 1 in party 0 no chemistry is active. Adding card 5 activates
			// chemistry 900001 for both cards, and the party cost becomes 5 + 6 = 11.
			Assert.Empty(CardWorld.Parties.GetActiveChemistries(0));

			party.ChangeMember(PartyModule.LEADER_INDEX, CardWorld.Card(5));
			Dictionary<int, List<int>> active = CardWorld.Parties.GetActiveChemistries(0);
			Assert.Equal(new[] { 900001 }, active[1]);
			Assert.Equal(new[] { 900001 }, active[5]);
			Assert.Equal(5 + 6, party.Cost);
		}
	}

	[Fact]
	public void ThePvpPartyChangesOnlyWhenTheServerAgrees()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			PartyItem told = null;
			CardWorld.Parties.PVPPartyChangedEvent += p => told = p;

			// The PVP party changes only in the reply handler. Index 2 is accepted and the event
			// reports party 2.
			game.Send<ChangePVPPartyRes>(cb => CardWorld.Parties.SendCommand(new ChangePVPPartyReq { GroupIndex = 2 }, cb));
			Assert.Equal(2, CardWorld.Parties.SelectedPVPIndex);
			Assert.Same(CardWorld.Parties.FindPartyByGroup(2), told);

			told = null;
			// Index 7 is refused: the selection stays 2 and the event does not fire.
			game.Send<ChangePVPPartyRes>(cb => CardWorld.Parties.SendCommand(new ChangePVPPartyReq { GroupIndex = 7 }, cb));
			Assert.Equal(2, CardWorld.Parties.SelectedPVPIndex);
			Assert.Null(told);
		}
	}
}

public class CardGalleryTests
{
	[Fact]
	public void GalleryDataGivesFragmentsAndTheCardsTheyMake()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			bool done = false;
			// The gallery data arrives through the callback. Gallery 1 holds 25 fragments, the
			// card with id 200005 shows 5, and two notices are counted.
			CardWorld.Gallery.GetGalleryDataFromServer(() => done = true);
			game.Until(() => done);

			Assert.Equal(25, CardWorld.Gallery.GetFragmentByGalleryID(1));
			Assert.Equal(5, CardWorld.Gallery.GetFragmentByCardID(200005));
			Assert.Equal(2, CardWorld.Gallery.NotifyCount);
			// The fragments are also saved locally, keyed by the gallery id as a string.
			Assert.Equal((short)25, ModuleBase<PlayerDataModule>.Instance.LocalData.GalleryFragment["1"]);

			// Each first-data step starts the modules again, over the saved fragments.
			ModuleManager.Instance.Startup();
			Assert.Equal(25, CardWorld.Gallery.GetFragmentByGalleryID(1));
		}
	}

	[Fact]
	public void MaterializingSpendsFragmentsForANewCardOrIsRefused()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			bool done = false;
			CardWorld.Gallery.GetGalleryDataFromServer(() => done = true);
			game.Until(() => done);
			var results = new List<Tuple<bool, long>>();
			CardWorld.Gallery.MaterializeResopnseEvent += (s, uid) => results.Add(Tuple.Create(s, uid));

			// Gallery 1: 25 − 10 = 15 fragments, 100 gold spent and a new card 1 whose uid comes
			// with the event. One notice is left.
			CardWorld.Gallery.MaterializeCard(1);
			game.Until(() => results.Count == 1);
			Assert.True(results[0].Item1);
			Assert.Equal(1, CardWorld.Cards.FindCardByUID(results[0].Item2).CardID);
			Assert.Equal(15, CardWorld.Gallery.GetFragmentByGalleryID(1));
			Assert.Equal(1, CardWorld.Gallery.NotifyCount);
			Assert.Equal(5000 - 100, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);

			// Gallery 2 has only 5 fragments and is refused. Its count and the card count (four
			// after the first success) are unchanged.
			CardWorld.Gallery.MaterializeCard(2);
			game.Until(() => results.Count == 2);
			Assert.False(results[1].Item1);
			Assert.Equal(5, CardWorld.Gallery.GetFragmentByGalleryID(2));
			Assert.Equal(4, CardWorld.Cards.CardNum);
		}
	}

	[Fact]
	public void TheGalleryScreenListsEveryIllustrationOnceTheDataCame()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			GalleryPanelController view = AccountKit.Screen<GalleryPanelController>((screen, go) =>
			{
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen.FilterSelector);
			});
			view.Show(true);
			// CheckCreated turns true once the gallery data has arrived and the grid is built. The
			// grid then lists illustrations 1, 2 and 3.
			game.Until(() => view.CheckCreated());

			Assert.Equal(new[] { 1, 2, 3 }, view.galleryGridList.DataProvider.Cast<IIIUSTRATIONS>().Select(g => g.n_ID));
			Assert.Equal("Gallery", view.Title);
		}
	}
}

public class CardDetailTests
{
	[Fact]
	public void TheDetailScreenShowsTheCheerSkillItsLocksAndStatsThatGrowByLevel()
	{
		using (var game = new Game())
		{
			CardWorld.Ready(game);
			CardItem knight = CardWorld.Card(1);
			CardDetailPanelController view = AccountKit.Screen<CardDetailPanelController>((screen, go) =>
			{
				// The detail screen indexes three lock labels, eight equipment slots and six
				// rarity sprites. The second Fill also covers the fields declared on its
				// CardDetail<CardItem> base.
				screen.LabelLockCheerSkill = Enumerable.Range(0, 3).Select(i => AccountKit.Part<UILabel>(go)).ToList();
				screen.equipment = Enumerable.Range(0, 8).Select(i => AccountKit.Part<MountEquipmentRenderer>(go)).ToArray();
				screen.spriteRare = Enumerable.Range(0, 6).Select(i => AccountKit.Part<UISprite>(go)).ToArray();
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen, typeof(CardDetail<CardItem>));
			});
			view.Show(knight, null, false);

			Assert.Equal("A strong attack on a line of foes.", view.LabelCheerSkillTip.text);
			// At level 1 the level lock and the stage lock are shown, and the third label is
			// empty. The stats read 120, 900 and 80, and the cheer HP reads 918.
			Assert.Equal(new[] { "Reach card level 3", "Clear The Slime King", "" }, view.LabelLockCheerSkill.Select(l => l.text));
			Assert.True(view.GroupLockCheerSkill.activeSelf);
			Assert.Equal(new[] { "120", "900", "80", "918" }, new[] { view.labelAttack, view.labelHealthPoint, view.labelDefence, view.LabelCheerHP }.Select(l => l.text));

			// At level 3 each stat has grown by its n_CONSTANT per level, and the level lock is open.
			CardWorld.Cards.UpdateSyncData(CardWorld.Notify(knight.UniqueID, NotifyCardInfo.NotifyType.EXP, 120));
			// OnAgentChanged is called to redraw the screen after the experience notify. Attack,
			// HP and defence become 127, 950 and 85, and the level-3 lock text clears.
			view.OnAgentChanged();
			Assert.Equal(3, knight.Level);
			Assert.Equal(new[] { "127", "950", "85" }, new[] { view.labelAttack, view.labelHealthPoint, view.labelDefence }.Select(l => l.text));
			Assert.Equal("", view.LabelLockCheerSkill[0].text);
		}
	}
}
