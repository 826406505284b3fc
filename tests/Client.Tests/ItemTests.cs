/*
 * Tests for the client's item features, run against a simulated game: the backpack, selling, sync
 * notifications, locks, gear choice, equipping, pockets, workshop crafting, gacha, the pay store,
 * paid refills and VIP levels. Each test opens its own game through ItemGame.Start inside a using
 * block. Module state sits in ModuleBase singletons, so every test rebuilds it rather than sharing
 * it. Replies arrive through callbacks. Tests either block on game.Send for a typed response or
 * poll with game.Until until a callback or a model change shows the reply has been applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;
using DivinaMProtocol.Gacha;
using DivinaMProtocol.Item;
using DivinaMProtocol.Player;
using DivinaMProtocol.Territory;
using Galnevia.Common;
using Xunit;

/// <summary>
/// A new player with the constant data read, the modules started (as LoadFirstDataStep does) and
/// the backpack loaded, as the items jobs start.
/// Seed bag: sword 5100001 (price 100), five potions 5100003 (price 50) and five enhance stones 5100005; 5000 gold, 50 free diamonds.
/// </summary>
static class ItemGame
{
	/// <summary>
	/// Item IDs of the seed sword and potion stacks, matching the prices in the summary above.
	/// </summary>
	public const int Sword = 5100001, Potion = 5100003;

	/// <summary>
	/// With loadBag false the backpack is never requested, so the item module stays uninitialized.
	/// Tests pass false when they check behaviour before the first list or don't need the bag.
	/// </summary>
	public static Game Start(bool loadBag = true)
	{
		var game = new Game();
		// The steps run in the summary's order: read the tables, create the player, then start the
		// modules. Later lookups such as ConstDataUtil.GetRowData read the tables loaded here.
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer();
		ModuleManager.Instance.Startup();
		if (loadBag)
			Assert.Equal(Response_Result.success_ItemList, game.Send<ItemListRes>(cb => Items.SendCommand(new ItemListReq(), cb)).iResultValue);
		return game;
	}

	/// <summary>
	/// These are shorthands for singletons, so they always reflect the most recently started game.
	/// </summary>
	public static ItemModule Items { get { return ModuleBase<ItemModule>.Instance; } }
	public static PlayerInfo Player { get { return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData; } }

	/// <summary>
	/// Arguments come in flat triples of UID, notify type and value. ItemNotify(900, Add, 5100002)
	/// builds one entry. The longs are converted with Convert.ToInt64, so int literals and long
	/// UIDs can be mixed. A count that is not a multiple of three makes the loop read past the
	/// array and throw.
	/// </summary>
	public static MutipleNotifyInfo<NotifyItemInfo, long> ItemNotify(params object[] uidTypeValue)
	{
		var notify = new MutipleNotifyInfo<NotifyItemInfo, long>();
		for (int i = 0; i < uidTypeValue.Length; i += 3)
			notify.Add(Convert.ToInt64(uidTypeValue[i]), uidTypeValue[i + 1], Convert.ToInt64(uidTypeValue[i + 2]));
		return notify;
	}

	/// <summary>
	/// Builds a stand-alone single item that is not in the bag, with its UID reused as the item ID.
	/// Callers override attack, intensity, required level and role to make equip candidates or gear
	/// that should be refused.
	/// </summary>
	public static BackpackItem Gear(long uid, int type, int atk, int intensity = 1, int level = 1, int role = 15)
	{
		return new BackpackItem(new ItemInfo { m_iUniqueID = uid, m_iItemID = (int)uid, m_iStack = 1 },
			new ITEM_DATA { n_ID = (int)uid, n_TYPE = type, n_MODIFY_ATK = atk, n_INTENSITY = intensity, n_CONDITION_LV = level, n_CONDITION_ROLE = role });
	}
}

public class ItemBackpackTests
{
	[Fact]
	public void ItemListFillsTheBackpackAndSellingPaysAndShrinksTheStacks()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			// The three seed stacks are sword, potions and stones.
			Assert.Equal(3, items.ItemNum);
			BackpackItem potion = items.FindItemByID(ItemGame.Potion);
			BackpackItem sword = items.FindItemByID(ItemGame.Sword);
			Assert.Equal(5, potion.StackNum);
			int gold = ItemGame.Player.Gold;

			// Two potions at 50 each should pay 100 gold and shrink the stack from 5 to 3. The
			// same BackpackItem object is updated in place, which is why polling its StackNum
			// works.
			items.SellItem(potion.UniqueID, potion.ItemID, 2);
			game.Until(() => potion.StackNum == 3);
			Assert.Equal(gold + 2 * 50, ItemGame.Player.Gold);

			items.SellItem(sword.UniqueID, sword.ItemID, 1);
			// Selling the sword's only piece removes the entry, so the wait is on the UID lookup
			// returning null rather than on a count. The total gain is 2 × 50 + 100 = 200.
			game.Until(() => items.FindItemByUID(sword.UniqueID) == null);
			Assert.Equal(gold + 2 * 50 + 100, ItemGame.Player.Gold);
		}
	}

	[Fact]
	public void SellingAListSellsEachChosenStackAndClearsTheChoices()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			BackpackItem potion = items.FindItemByID(ItemGame.Potion);
			BackpackItem sword = items.FindItemByID(ItemGame.Sword);
			int gold = ItemGame.Player.Gold;
			// SellStack marks how many pieces of each stack to sell. SellListItem sends all marked
			// stacks at once, and after the reply it resets the marks to 0. The wait below relies
			// on that reset.
			potion.SellStack = 2;
			sword.SellStack = 1;

			items.SellListItem(new List<BackpackItem> { potion, sword });
			game.Until(() => potion.SellStack == 0);
			Assert.Equal(3, potion.StackNum);
			Assert.Null(items.FindItemByUID(sword.UniqueID));
			Assert.Equal(gold + 2 * 50 + 100, ItemGame.Player.Gold);
		}
	}

	[Fact]
	public void SyncWaitsForTheBagThenAppliesAddStackAndDeleteAndMarksNewItems()
	{
		using (var game = ItemGame.Start(loadBag: false))
		{
			ItemModule items = ItemGame.Items;
			var early = new ItemListRes { ItemNotifyInfo = ItemGame.ItemNotify(900, NotifyItemInfo.NotifyType.Add, 5100002) };
			// Sent before any bag load, this notify is not applied and the module stays
			// uninitialized. The count of 3 asserted later also shows that UID 900 did not survive
			// from here.
			items.UpdateSyncData(early);
			Assert.False(items.IsInitialized);

			game.Send<ItemListRes>(cb => items.SendCommand(new ItemListReq(), cb));
			BackpackItem potion = items.FindItemByID(ItemGame.Potion);
			BackpackItem sword = items.FindItemByID(ItemGame.Sword);
			int updates = 0;
			// Subscribed after the bag load, so only the batch below is counted.
			items.OnItemListUpdated += list => updates++;
			// The batch adds UID 900, sets its stack, sets the potion stack and deletes the sword.
			// Stack sets an absolute value, so the potion goes from 5 to 7, not 12.
			items.UpdateSyncData(new ItemListRes { ItemNotifyInfo = ItemGame.ItemNotify(
				900, NotifyItemInfo.NotifyType.Add, 5100002,
				900, NotifyItemInfo.NotifyType.Stack, 1,
				potion.UniqueID, NotifyItemInfo.NotifyType.Stack, 7,
				sword.UniqueID, NotifyItemInfo.NotifyType.Delete, 0) });

			// The four changes raise a single list-updated event.
			Assert.Equal(1, updates);
			// The count works out as three seed stacks, plus UID 900, minus the deleted sword,
			// which is 3.
			Assert.Equal(3, items.ItemNum);
			Assert.Equal(2, items.FindItemByUID(900).ItemID);
			Assert.Equal(1, items.FindItemByUID(900).StackNum);
			Assert.Equal(7, potion.StackNum);
			Assert.Null(items.FindItemByUID(sword.UniqueID));
			// Both added and restacked items are flagged as new.
			Assert.True(items.IsNewGet(900));
			Assert.True(items.IsNewGet(potion.UniqueID));
			Assert.True(items.IsFirstGetItem(5100002));
			// UpdataItemGetStatus clears the first-get flag that the Add set.
			items.UpdataItemGetStatus();
			Assert.False(items.IsFirstGetItem(5100002));
		}
	}

	[Fact]
	public void LocksSurviveABagReloadAndCountApartFromTheTotal()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			long potionUid = items.FindItemByID(ItemGame.Potion).UniqueID;
			// The lock is saved on the client, and the ItemListReq that follows replaces the whole
			// list. The asserts show the lock is reapplied to the reloaded potion by UID.
			items.UpdateItemLock(potionUid, true);
			items.SaveItemLockData();

			game.Send<ItemListRes>(cb => items.SendCommand(new ItemListReq(), cb));
			Assert.True(items.FindItemByUID(potionUid).IsLock);
			Assert.False(items.FindItemByID(ItemGame.Sword).IsLock);
			int count, locked;
			// count is the owned total and locked is the locked part. The whole potion stack is
			// locked, so both are 5.
			items.GetItemOwnNum(ItemGame.Potion, out count, out locked);
			Assert.Equal(5, count);
			Assert.Equal(5, locked);
			// The two-argument overload returns the asked number capped at the owned count, with
			// locks not subtracted. Asking for 3 gives 3, and asking for 9 gives the 5 owned.
			Assert.Equal(3, items.GetItemOwnNum(ItemGame.Potion, 3));
			Assert.Equal(5, items.GetItemOwnNum(ItemGame.Potion, 9));
		}
	}

	[Fact]
	public void BestGearIsStrictlyBetterWithinTypeLevelAndRoleAndTiesGoByIntensity()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			// Emptying the bag leaves only the hand-built candidates below in competition.
			items.UpdateItemBagFromIntegrateReq(new ItemBag());
			BackpackItem worn = ItemGame.Gear(1, 32, 20);
			BackpackItem same = ItemGame.Gear(2, 32, 20);
			BackpackItem finer = ItemGame.Gear(3, 32, 20, intensity: 3);
			BackpackItem highLevel = ItemGame.Gear(4, 32, 50, level: 10);
			BackpackItem otherRole = ItemGame.Gear(5, 32, 60, role: 2);
			BackpackItem armor = ItemGame.Gear(6, 2, 70);
			items.ItemList.AddRange(new[] { same, finer, highLevel, otherRole, armor });

			// With 5 passed, highLevel (which needs level 10) is out, along with otherRole and the
			// armor. same only ties the worn item's attack of 20 and is not strictly better. finer
			// also ties on attack but wins on intensity 3 against 1.
			Assert.Same(finer, items.GetBackpackItemByPrior(ItemType.WEAPON_SLOT, ItemModule.ItemPrior.ATTACKPOINT, 0, 5, RoleType.TANK, worn));
			// With 0 in that position, highLevel's attack of 50 wins. otherRole's 60 and armor's
			// 70 stay excluded by role and type.
			Assert.Same(highLevel, items.GetBackpackItemByPrior(ItemType.WEAPON_SLOT, ItemModule.ItemPrior.ATTACKPOINT, 0, 0, RoleType.TANK, worn));
			BackpackItem wornFine = ItemGame.Gear(7, 32, 20, intensity: 3);
			// When the worn item already has intensity 3, no candidate is strictly better, so the
			// worn item itself is returned.
			Assert.Same(wornFine, items.GetBackpackItemByPrior(ItemType.WEAPON_SLOT, ItemModule.ItemPrior.ATTACKPOINT, 0, 5, RoleType.TANK, wornFine));
		}
	}
}

public class ItemEquipTests
{
	/// <summary>
	/// Loads the card list and returns the card these tests equip.
	/// </summary>
	private static CardItem LoadLeader(Game game)
	{
		game.Send<DivinaMProtocol.Card.CardListRes>(cb => ModuleBase<CardModule>.Instance.SendCommand(new DivinaMProtocol.Card.CardListReq(), cb));
		return ModuleBase<CardModule>.Instance.FindCardByCardID(200001);
	}

	[Fact]
	public void EquippingMovesTheSwordFromTheBagIntoTheCardsWeaponSlot()
	{
		using (var game = ItemGame.Start())
		{
			CardItem card = LoadLeader(game);
			BackpackItem sword = ItemGame.Items.FindItemByID(ItemGame.Sword);
			Response_Result? result = null;

			// On success the sword leaves the bag, and card.Weapon holds its item ID rather than
			// its UID.
			ModuleBase<CardModule>.Instance.CommandEquip(card, sword, r => result = r);
			game.Until(() => result != null);
			Assert.Equal(Response_Result.success_Equip, result);
			Assert.Equal(ItemGame.Sword, card.Weapon);
			Assert.Null(ItemGame.Items.FindItemByUID(sword.UniqueID));

			// A crafted sword takes the slot; the one worn before comes back to the bag as one piece.
			var crafted = game.Send<CraftRes>(cb => GameServerService.Instance.SendCommand(new CraftReq { m_iCraftID = 1 }, cb));
			result = null;
			// Equipping over a filled slot returns the previous weapon to the bag as one piece.
			ModuleBase<CardModule>.Instance.CommandEquip(card, ItemGame.Items.FindItemByID(crafted.m_iProduceItemID), r => result = r);
			game.Until(() => result != null);
			Assert.Equal(crafted.m_iProduceItemID, card.Weapon);
			Assert.Equal(1, ItemGame.Items.FindItemByID(ItemGame.Sword).StackNum);
		}
	}

	[Fact]
	public void GearTheCardCannotWearIsRefusedWithoutAskingTheServer()
	{
		using (var game = ItemGame.Start())
		{
			CardItem card = LoadLeader(game);
			var results = new List<Response_Result>();
			CardModule cards = ModuleBase<CardModule>.Instance;

			// These three calls are not followed by any wait, yet all three results are present
			// right after. The checks run on the client and call back before anything is sent. The
			// results come in call order: wrong type, level 99 too high, role 0 not allowed.
			cards.CommandEquip(card, ItemGame.Items.FindItemByID(ItemGame.Potion), results.Add);
			// The fake gear reuses the sword's UID, so only its data row differs from the real
			// sword.
			cards.CommandEquip(card, ItemGame.Gear(ItemGame.Items.FindItemByID(ItemGame.Sword).UniqueID, 32, 20, level: 99), results.Add);
			cards.CommandEquip(card, ItemGame.Gear(ItemGame.Items.FindItemByID(ItemGame.Sword).UniqueID, 32, 20, role: 0), results.Add);

			Assert.Equal(new[] { Response_Result.err_InvalidEquipmentType, Response_Result.err_LevelNotEnought, Response_Result.err_InvalidRoleType }, results);
			// The slot stays empty and the real sword stays in the bag.
			Assert.Equal(0, card.Weapon);
			Assert.NotNull(ItemGame.Items.FindItemByID(ItemGame.Sword));
		}
	}

	[Fact]
	public void AutoEquipPutsTheSeedSwordOnTheEmptyWeaponSlotAndGearTheServerLacksIsRefused()
	{
		using (var game = ItemGame.Start())
		{
			CardItem card = LoadLeader(game);
			CardModule cards = ModuleBase<CardModule>.Instance;
			// SocialPlay.Wait blocks until the callback delivers its result. The empty weapon slot
			// takes the seed sword.
			Assert.Equal(Response_Result.success_AutoEquipItems, SocialPlay.Wait<Response_Result>(game, cb => cards.AutoMountEquipment(card, cb)));
			Assert.Equal(ItemGame.Sword, card.Weapon);
			Assert.Null(ItemGame.Items.FindItemByID(ItemGame.Sword));

			// A better sword in the client's bag only.
			ItemGame.Items.ItemList.Add(ItemGame.Gear(999, 32, 90));
			// Gear 999 exists only in the client's list. The server refuses with
			// ItemOrCardNotExist and the equipped sword is kept.
			Assert.Equal(Response_Result.err_Auto_ItemOrCardNotExist, SocialPlay.Wait<Response_Result>(game, cb => cards.AutoMountEquipment(card, cb)));
			Assert.Equal(ItemGame.Sword, card.Weapon);
		}
	}
}

public class ItemPocketTests
{
	[Fact]
	public void SavedPocketComesBackFromTheServerAfterTheBagResetsIt()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			// The pocket has MAX_EQUIP_NUM slots. PutAt(3, 0) stores 3 in slot 0, as the wait on
			// SkillList[0] shows.
			var pocket = new PocketItem(ItemModule.MAX_EQUIP_NUM);
			pocket.PutAt(3, 0);

			items.CommandSavePocket(pocket);
			game.Until(() => items.CurrentPocket.SkillList[0] == 3);

			// The next login's first load resets the pocket with the bag, then restores it.
			game.Login();
			bool loaded = false;
			new LoadFirstDataStep(null, () => loaded = true).Start();
			game.Until(() => loaded);
			Assert.Equal(3, items.CurrentPocket.SkillList[0]);
		}
	}
}

public class ItemWorkshopTests
{
	[Fact]
	public void CraftingPaysGoldAndMaterialsForTheProductUntilMaterialsRunShort()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			WorkshopItem recipe = WorkshopItem.Create(ConstDataUtil.GetRowData<WORKSHOP>(ConstDataTables.WORKSHOP, 1));
			// Recipe 1 costs 500 gold and two potions per craft. Gold goes 5000, 4500, 4000 and
			// potions go 5, 3, 1.
			Assert.True(items.CheckWorkShopIsAvaiable(recipe));

			var res = game.Send<CraftRes>(cb => GameServerService.Instance.SendCommand(new CraftReq { m_iCraftID = 1 }, cb));
			Assert.Equal(Response_Result.success_CraftItem, res.iResultValue);
			Assert.Equal(4, items.FindItemByID(res.m_iProduceItemID).ItemID);
			Assert.Equal(1, items.FindItemByID(res.m_iProduceItemID).StackNum);
			Assert.Equal(3, items.GetItemOwnNum(ItemGame.Potion));
			Assert.Equal(4500, ItemGame.Player.Gold);
			Assert.True(items.CheckWorkShopIsAvaiable(recipe));

			game.Send<CraftRes>(cb => GameServerService.Instance.SendCommand(new CraftReq { m_iCraftID = 1 }, cb));
			Assert.Equal(1, items.GetItemOwnNum(ItemGame.Potion));
			// With one potion left the recipe is unavailable, and the server also refuses the
			// third craft. Gold stays at 4000 because the refused craft charged nothing.
			Assert.False(items.CheckWorkShopIsAvaiable(recipe));
			Assert.Equal(Response_Result.err_NotEnoughCraftItem,
				game.Send<CraftRes>(cb => GameServerService.Instance.SendCommand(new CraftReq { m_iCraftID = 1 }, cb)).iResultValue);
			Assert.Equal(4000, ItemGame.Player.Gold);
		}
	}

	/// <summary>The craft screen's confirm button, locked while the craft is sent, takes the next craft once the reply came.</summary>
	[Fact]
	public void TheCraftScreenCraftsOnConfirmAndThenOffersTheNextCraft()
	{
		using (var game = ItemGame.Start())
		{
			// Only this screen test reads the text tables as well as the constant ones.
			Game.ReadShipped("DN_TEXTDATA_JP");
			// Builds the controller with its parts filled in: a material list with five renderers,
			// the target icon and an equipment detail panel.
			WorkShopController view = AccountKit.Screen<WorkShopController>((screen, go) =>
			{
				screen.materialList = AccountKit.Part<UISimpleList>(go);
				for (int i = 0; i < 5; i++)
					TreasureKit.Fill(AccountKit.Part<MaterialDataItemRenderer>(screen.materialList.gameObject));
				TreasureKit.Fill(screen);
				TreasureKit.Fill(screen.targetIcon);
				TreasureKit.Fill(screen.detailPanel, typeof(EquipmentDetail<BaseItem>));
			});
			// Advances the engine one 30 fps frame before Show is called.
			UnityEngine.EngineLoop.Step(1f / 30f);
			view.Show(WorkshopItem.Create(ConstDataUtil.GetRowData<WORKSHOP>(ConstDataTables.WORKSHOP, 1)), null, false);
			Assert.True(view.confirmBtn.isEnabled);

			// Clicking disables the button until the craft reply arrives. Once gold shows the 500
			// charge, the button is enabled again for the next craft.
			UICamera.Notify(view.confirmBtn.gameObject, "OnClick", null);
			Assert.False(view.confirmBtn.isEnabled);
			game.Until(() => ItemGame.Player.Gold == 4500);
			Assert.Equal(3, ItemGame.Items.GetItemOwnNum(ItemGame.Potion));
			Assert.True(view.confirmBtn.isEnabled);

			UICamera.Notify(view.confirmBtn.gameObject, "OnClick", null);
			game.Until(() => ItemGame.Player.Gold == 4000);
			Assert.Equal(1, ItemGame.Items.GetItemOwnNum(ItemGame.Potion));
		}
	}

	[Fact]
	public void WorkshopIsUnavailableWithoutTheRecipesGold()
	{
		using (var game = ItemGame.Start())
		{
			WorkshopItem recipe = WorkshopItem.Create(ConstDataUtil.GetRowData<WORKSHOP>(ConstDataTables.WORKSHOP, 1));
			// This is one gold below the recipe's 500.
			ItemGame.Player.Gold = 499;
			Assert.False(ItemGame.Items.CheckWorkShopIsAvaiable(recipe));
		}
	}
}

public class ItemGachaTests
{
	/// <summary>
	/// Loads series data, cards and gacha info. The draw and the notify count depend on all three.
	/// </summary>
	private static void LoadGacha(Game game)
	{
		game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
		game.Send<DivinaMProtocol.Card.CardListRes>(cb => ModuleBase<CardModule>.Instance.SendCommand(new DivinaMProtocol.Card.CardListReq(), cb));
		game.Send<GetGachaInfoRes>(cb => ModuleBase<GachaModule>.Instance.SendCommand(new GetGachaInfoReq(), cb));
	}

	[Fact]
	public void GachaListsLiveEventsApartFromTheTutorialAndADrawPaysForACardOfItsRowsAndIsRecorded()
	{
		using (var game = ItemGame.Start())
		{
			LoadGacha(game);
			GachaModule gacha = ModuleBase<GachaModule>.Instance;
			// Activities 1 and 2 are listed, and the second is the diamond draw used below.
			Assert.Equal(new[] { 1, 2 }, gacha.AvaiableGachaList.ConvertAll(g => g.ActivityID));
			Assert.Equal(1, gacha.NowVersion);
			GACHA_LIST diamond = gacha.AvaiableGachaList[1].DataRef;
			int diamonds = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;   // what the screen checks the price against

			List<CardItem> drawn = null;
			ModuleBase<CardModule>.Instance.CommandGacha(new GachaReq { activityID = 2 }, cards => drawn = cards);
			game.Until(() => drawn != null);
			Assert.Single(drawn);
			// The drawn card must come from the rows of the diamond gacha's group. Those IDs are
			// compared after FullToHalf conversion.
			var rows = ConstDataReader.Instance.GetTable(80).Cast<GACHA>().Where(g => g.n_GROUP == diamond.n_GROUPID);
			Assert.Contains(drawn[0].CardID, rows.Select(g => ConstDataUtil.FullToHalf(g.n_GACHAID)));
			// The drawn card is already in the card module by UID.
			Assert.Same(drawn[0], ModuleBase<CardModule>.Instance.FindCardByUID(drawn[0].UniqueID));
			Assert.Equal(diamonds - diamond.n_COIN, ModuleBase<PlayerDataModule>.Instance.TotalDiamond);

			GachaActivityRecord record = null;
			gacha.CommandGetGachaRecords(diamond.n_GROUPID, r => record = r);
			game.Until(() => record != null);
			Assert.Equal(drawn[0].CardID, ConstDataUtil.FullToHalf(Assert.Single(record.records).cardID));

			var refused = game.Send<GachaRes>(cb => GameServerService.Instance.SendCommand(new GachaReq { activityID = 2 }, cb));
			// From the 50 free seed diamonds, 20 are left after one draw, and that is too few for
			// the next.
			Assert.Equal(Response_Result.err_Gacha_CoinNotEnough, refused.iResultValue);
			Assert.Equal(20, ItemGame.Player.FreeDiamond);
		}
	}

	[Fact]
	public void NotifyCountIsTheDrawsTheFriendPointsBuyAndFollowsFriendPointChanges()
	{
		using (var game = ItemGame.Start())
		{
			LoadGacha(game);
			GachaModule gacha = ModuleBase<GachaModule>.Instance;
			int raised = 0;
			gacha.NotifyCountChangedEvent += () => raised++;

			var gold = new ItemListRes { PlayerNotifyInfo = new NotifyPlayInfo() };
			gold.PlayerNotifyInfo.Add((short)NotifyPlayInfo.NotifyType.Gold, "10");
			// A gold change leaves the notify count alone and raises no event.
			gacha.UpdateSyncData(gold);
			Assert.Equal(0, raised);

			var points = new ItemListRes { PlayerNotifyInfo = new NotifyPlayInfo() };
			points.PlayerNotifyInfo.Add((short)NotifyPlayInfo.NotifyType.FriendPoint, "25");
			// The player module applies the new friend points first, so the gacha module's update
			// reads the changed value. The count becomes 2 and the event fires once.
			ModuleBase<PlayerDataModule>.Instance.UpdateSyncData(points);
			gacha.UpdateSyncData(points);
			Assert.Equal(1, raised);
			Assert.Equal(2, gacha.NotifyCount);
		}
	}
}

public class ItemPayStoreTests
{
	private static PayStoreProduct LoadGoods(Game game, out bool? listed)
	{
		bool? ok = null;
		// The callback reports whether the store listed products. Here it is false, yet the
		// product table is still filled from the server goods.
		ModuleBase<PayStoreModule>.Instance.GetDiamondGoods(r => ok = r);
		game.Until(() => ok != null);
		listed = ok;
		return ModuleBase<PayStoreModule>.Instance.FindProduct("divinacute.jp.android.diamond60");
	}

	[Fact]
	public void DiamondGoodsKeepTheAndroidPacksAndTheUnpaidStoreListsNone()
	{
		using (var game = ItemGame.Start())
		{
			bool? listed;
			PayStoreProduct pack = LoadGoods(game, out listed);
			Assert.False(listed);
			// The Android pack is found with 66 as its current number. No iOS pack exists and the
			// store's own product list is empty.
			Assert.Equal(66, pack.CurrentNum);
			Assert.Null(ModuleBase<PayStoreModule>.Instance.FindProduct("divinacute.jp.ios.diamond60"));
			Assert.Empty(ModuleBase<PayStoreModule>.Instance.ProductList);
		}
	}

	[Fact]
	public void APurchaseStaysUnpaidUnlessTheStoreHookPaysAndTheUnverifiedReceiptIsDropped()
	{
		using (var game = ItemGame.Start())
		{
			bool? listed;
			PayStoreProduct pack = LoadGoods(game, out listed);
			PlayerLocalData local = ModuleBase<PlayerDataModule>.Instance.LocalData;
			int diamonds = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;

			// With no transaction queued on StoreBinding, nothing is recorded as pending.
			PayStoreController.StartPurchase(pack, null, null, null);
			Assert.Null(local.LastStoreTransaction);
			Assert.Null(local.LastStoreItem);

			var paid = new StoreKitTransaction { originalJson = "{}", transactionReceipt = "signature" };
			StoreBinding.NextTransaction = paid;
			// The queued transaction is stored as the last one, then cleared once its receipt
			// fails verification. No diamonds are granted.
			PayStoreController.StartPurchase(pack, null, null, null);
			Assert.Same(paid, local.LastStoreTransaction);
			game.Until(() => local.LastStoreTransaction == null);
			Assert.Equal(diamonds, ModuleBase<PlayerDataModule>.Instance.TotalDiamond);
		}
	}

	[Fact]
	public void DiamondsBuyBagSpaceUntilTheyRunShort()
	{
		using (var game = ItemGame.Start())
		{
			ItemModule items = ItemGame.Items;
			Assert.Equal(100, items.MaxItemNum);
			for (int i = 1; i <= 5; i++)
			{
				// Each purchase adds 5 slots: 105, 110, up to 125. The five purchases use up all
				// 50 seed diamonds.
				var res = game.Send<ConsumeRes>(cb => ModuleBase<PayStoreModule>.Instance.SendCommand(new ConsumeReq { type = (byte)ConsumeReq.ConsumptionType.EXPAND_ITEM_SPACE }, cb));
				Assert.Equal(Response_Result.success_deduct, res.iResultValue);
				Assert.Equal(100 + 5 * i, items.MaxItemNum);
			}
			Assert.Equal(0, ModuleBase<PlayerDataModule>.Instance.TotalDiamond);
			var refused = game.Send<ConsumeRes>(cb => ModuleBase<PayStoreModule>.Instance.SendCommand(new ConsumeReq { type = (byte)ConsumeReq.ConsumptionType.EXPAND_ITEM_SPACE }, cb));
			// A sixth purchase is refused and the maximum stays at 125.
			Assert.Equal(Response_Result.err_NotEnoughDiamond, refused.iResultValue);
			Assert.Equal(125, items.MaxItemNum);
		}
	}

	/// <summary>As the store menu and the stage prompt send it: RECUPERATE_COST (10) buys the level's n_MAX_ACT (30) more.</summary>
	[Fact]
	public void DiamondsRefillStaminaByTheLevelsMaximum()
	{
		using (var game = ItemGame.Start(false))
		{
			var res = game.Send<ConsumeRes>(cb => GameServerService.Instance.SendCommand(new ConsumeReq { type = (byte)ConsumeReq.ConsumptionType.REFILL_ACTION_POINT }, cb));
			Assert.Equal(Response_Result.success_deduct, res.iResultValue);
			// Action points rise by the level's maximum, and 10 diamonds are taken, leaving 40.
			Assert.Equal(30 + ModuleBase<PlayerDataModule>.Instance.LevelData.n_MAX_ACT, ItemGame.Player.ActionPoint);
			Assert.Equal(40, ModuleBase<PlayerDataModule>.Instance.TotalDiamond);
		}
	}

	/// <summary>As the treasure hunt screen sends it: the points cost TREASURE_POINT_PRICE gold, not diamonds, and fill n_TREASURE_MAX.</summary>
	[Fact]
	public void GoldRefillsTreasurePoints()
	{
		using (var game = ItemGame.Start(false))
		{
			var res = game.Send<ConsumeRes>(cb => GameServerService.Instance.SendCommand(new ConsumeReq { type = (byte)ConsumeReq.ConsumptionType.REFILL_TREASURE_POINT }, cb));
			Assert.Equal(Response_Result.success_deduct, res.iResultValue);
			// The refill takes 1000 gold and leaves the diamonds untouched. Points become the
			// configured constant.
			Assert.Equal(4000, ItemGame.Player.Gold);
			Assert.Equal(50, ModuleBase<PlayerDataModule>.Instance.TotalDiamond);
			Assert.Equal(ConstDataUtil.GetIVariable(241), ItemGame.Player.TreasurePoint);
		}
	}
}

public class ItemVIPTests
{
	[Fact]
	public void ConsumptionRaisesTheVIPLevelByTheTablesThresholdsAndItsBonuses()
	{
		using (var game = ItemGame.Start())
		{
			PlayerDataModule player = ModuleBase<PlayerDataModule>.Instance;
			var levels = new List<int>();
			player.VIPLevelChangedEvent += (from, to) => levels.Add(to);

			var res = new ItemListRes { PlayerNotifyInfo = new NotifyPlayInfo() };
			// A consumption total of 350 crosses two thresholds at once.
			res.PlayerNotifyInfo.Add((short)NotifyPlayInfo.NotifyType.Consumption, "350");
			player.UpdateSyncData(res);

			// A single change event jumps straight to level 2, not one event per level.
			Assert.Equal(new[] { 2 }, levels);
			Assert.Equal(2, player.VIPLevel);
			Assert.Equal(120f, VIPUtility.GetVIPBonus(BonusMapType.Drop));
			Assert.Equal(1.2f, VIPUtility.GetFunctionFixedValue(VIPFunction.DropIncrease, 2));
			Assert.Equal(1.1f, VIPUtility.GetFunctionFixedValue(VIPFunction.AssistRate, 2));
			Assert.Equal(110f, VIPUtility.GetFunctionFixedValue(VIPFunction.AssistRate, 2, true));
			// Totals above the last threshold cap at level 10, and totals below the first give
			// level 0.
			Assert.Equal(10, VIPUtility.GetLevel(99999));
			Assert.Equal(0, VIPUtility.GetLevel(99));
		}
	}
}
