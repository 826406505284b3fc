// Stand-in for the game server: the item (sell, equip, pocket), workshop, gacha and store
// requests, answered from the in-memory state. Prices, recipes and draw events are read from the
// constant data the patch host serves, so both sides agree on them. Store receipts cannot be
// checked here, so no purchase is ever credited.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;
using DivinaMProtocol.Gacha;
using DivinaMProtocol.Item;
using DivinaMProtocol.Territory;
using ConsumptionType = DivinaMProtocol.Consume.ConsumeReq.ConsumptionType;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		private readonly Dictionary<Player, Dictionary<string, int>> pockets = new Dictionary<Player, Dictionary<string, int>>();
		private readonly Dictionary<Player, List<GachaRecordInfo>> gachaRecords = new Dictionary<Player, List<GachaRecordInfo>>();

		partial void RegisterItemHandlers()
		{
			OnPlayer<ItemSellReq>((player, req) => Sell(player, new[] { new TradeItemInfo { m_iItemUniqueID = req.m_iItemUniqueID, m_iItemID = req.m_iItemID, m_iAmount = req.m_iAmount } }, new ItemSellRes()));
			OnPlayer<SellListItemReq>((player, req) => Sell(player, req.listItemSellList, new SellListItemRes()));
			OnPlayer<ItemEquipReq>((player, req) => Equip(player, req.m_iItemUniqueID, req.m_iCardUniqueID, new ItemEquipRes()));
			// Each item goes on the card as ItemEquipReq puts it, once all are checked: owned, of a gear slot's
			// type, within the card's level (ITEM_DATA n_CONDITION_LV) and role (n_CONDITION_ROLE holding the
			// card's CARD_DATA n_ROLE_TYPE), as AutoMountEquipment picks them.
			OnPlayer<AutoItemEquipReq>((player, req) =>
			{
				CardInfo card = FindCard(player, req.m_iCardUniqueID);
				List<ItemInfo> items = (req.m_listItemUniqueID ?? new List<long>()).Select(uid => player.Items.FirstOrDefault(i => i.m_iUniqueID == uid)).ToList();
				Func<ItemInfo, string, int> cell = (item, column) => Cell(Row(51, item.m_iItemID), column);
				var res = new AutoItemEquipRes();
				if (card == null || items.Count == 0 || items.Contains(null))
					res.iResultValue = Response_Result.err_Auto_ItemOrCardNotExist;
				else if (items.Any(i => !gearSlots.ContainsKey(cell(i, "n_TYPE"))))
					res.iResultValue = Response_Result.err_Auto_InvalidEquipmentType;
				else if (items.Any(i => cell(i, "n_CONDITION_LV") > Level(card)))
					res.iResultValue = Response_Result.err_Auto_LevelNotEnought;
				else if (items.Any(i => (cell(i, "n_CONDITION_ROLE") & Cell(Row(2, card.m_iCardID), "n_ROLE_TYPE")) == 0))
					res.iResultValue = Response_Result.err_Auto_InvalidRoleType;
				else
				{
					items.ForEach(i => Equip(player, i.m_iUniqueID, card.m_iUniqueID, res));
					res.iResultValue = Response_Result.success_AutoEquipItems;
				}
				return res;
			});
			OnPlayer<PocketItemSettingReq>((player, req) =>
			{
				Pocket(player)[req.m_iLocation.ToString()] = req.m_iItemID;
				return new PocketItemSettingRes { iResultValue = Response_Result.success_PocketSettingChanged, m_iLocation = req.m_iLocation, m_iItemID = req.m_iItemID };
			});
			OnPlayer<PocketItemListReq>((player, req) => new PocketItemListRes
			{
				iResultValue = Pocket(player).Count > 0 ? Response_Result.success_PocketItemList : Response_Result.success_NoPocketList,
				m_dicPocketItem = new Dictionary<string, int>(Pocket(player)),
			});
			OnPlayer<CraftReq>(Craft);
			// Every GACHA_LIST row is an event running from yesterday for 30 days, showing its GACHA rows' cards.
			OnPlayer<GetGachaInfoReq>((player, req) => new GetGachaInfoRes
			{
				iResultValue = Response_Result.success_Gacha,
				version = 1,
				activities = Table(79).Keys.Select(id => new GachaActivityInfo { id = id, startTime = Now - 86400, endTime = Now + 30 * 86400, displayCards = GachaRows(id).Select(g => Cell(g, "n_GACHAID")).ToList() }).ToList(),
			});
			OnPlayer<GachaReq>(Draw);
			OnPlayer<GetDiamondGoodsReq>((player, req) => new GetDiamondGoodsRes
			{
				goodsList = new List<DiamondGoodsData>
				{
					new DiamondGoodsData { productSeq = 1, productID = "divinacute.jp.android.diamond60", cunsumeNum = 60, freeNum = 6, price = 120 },
					new DiamondGoodsData { productSeq = 2, productID = "divinacute.jp.ios.diamond60", cunsumeNum = 60, freeNum = 6, price = 120 },
				},
			});
			OnPlayer<ConsumeReq>(Consume);
			On<ConsumeFromReceiptReq>((account, req) => new ConsumeFromReceiptRes { iResultValue = Response_Result.err_InvalidReceipt });
		}

		private Dictionary<string, int> Pocket(Player player)
		{
			Dictionary<string, int> pocket;
			if (!pockets.TryGetValue(player, out pocket))
				pockets.Add(player, pocket = new Dictionary<string, int>());
			return pocket;
		}

		private List<GachaRecordInfo> GachaRecords(Player player)
		{
			List<GachaRecordInfo> records;
			if (!gachaRecords.TryGetValue(player, out records))
				gachaRecords.Add(player, records = new List<GachaRecordInfo>());
			return records;
		}

		/// <summary>The GACHA rows of a GACHA_LIST event's group (n_GROUP its n_GROUPID).</summary>
		private static List<Dictionary<string, string>> GachaRows(int activityId)
		{
			int group = Cell(Row(79, activityId), "n_GROUPID");
			return Table(80).Values.Where(g => Cell(g, "n_GROUP") == group).ToList();
		}

		/// <summary>
		/// Rows (by row id) of a table of the served constant data, cells by column name.
		/// </summary>
		private static Dictionary<int, Dictionary<string, string>> Table(int tableId)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "StandIn", "Patch", "pcz", "DN_CONSTDATA_JP.unity3d");
			var rows = new Dictionary<int, Dictionary<string, string>>();
			string[] columns = null;
			bool inside = false;
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.StartsWith("#", StringComparison.Ordinal))
					continue;
				if (line.StartsWith("@", StringComparison.Ordinal))
				{
					inside = line.Trim() == "@" + tableId;
					columns = null;
				}
				else if (inside && line.Trim().Length == 0)
					inside = false;
				else if (inside && columns == null)
					columns = line.TrimEnd('\r').Split('\t');
				else if (inside)
				{
					string[] cells = line.TrimEnd('\r').Split('\t');
					var row = new Dictionary<string, string>();
					for (int i = 0; i < columns.Length && i < cells.Length; i++)
						row[columns[i]] = cells[i];
					rows[int.Parse(cells[0])] = row;
				}
			}
			return rows;
		}

		private static int Cell(Dictionary<string, string> row, string column)
		{
			string value;
			return row != null && row.TryGetValue(column, out value) && value.Length > 0 ? int.Parse(value) : 0;
		}

		private static Dictionary<string, string> Row(int tableId, int fullOrHalfId)
		{
			Dictionary<string, string> row;
			Table(tableId).TryGetValue(fullOrHalfId % 100000, out row);
			return row;
		}

		private static int Variable(string name)
		{
			return Cell(Table(12).Values.FirstOrDefault(r => r.ContainsKey("s_NAME_VARIABLE") && r["s_NAME_VARIABLE"] == name), "n_VALUE_VARIABLE");
		}

		/// <summary>
		/// Player changes go by the kind's number, the form GachaModule looks for.
		/// </summary>
		private static void NotifyPlayer(GameServerRes res, NotifyPlayInfo.NotifyType type, long value)
		{
			if (res.PlayerNotifyInfo == null)
				res.PlayerNotifyInfo = new NotifyPlayInfo();
			res.PlayerNotifyInfo.Add((short)type, value.ToString());
		}

		/// <summary>Tells the PVP challenge point and its update time, as PlayerDataModule.SyncPlayerPVPInfo reads them.</summary>
		private static void NotifyChallenge(GameServerRes res, PlayerPVPInfo pvp)
		{
			res.PlayerPVPNotifyInfo = new NotifyPlayPVPInfo();
			res.PlayerPVPNotifyInfo.Add(NotifyPlayPVPInfo.NotifyType.ChallengePoint, pvp.challengePoint);
			res.PlayerPVPNotifyInfo.Add(NotifyPlayPVPInfo.NotifyType.ChallengeUpdateTime, pvp.challengeUpdateTime);
		}

		private static void NotifyItem(GameServerRes res, long uid, NotifyItemInfo.NotifyType type, long value)
		{
			if (res.ItemNotifyInfo == null)
				res.ItemNotifyInfo = new MutipleNotifyInfo<NotifyItemInfo, long>();
			res.ItemNotifyInfo.Add(uid, type, value);
		}

		/// <summary>
		/// Takes amount off a stack; an emptied stack leaves the bag.
		/// </summary>
		private static void TakeItem(Player player, ItemInfo item, int amount, GameServerRes res)
		{
			item.m_iStack -= (short)amount;
			if (item.m_iStack > 0)
				NotifyItem(res, item.m_iUniqueID, NotifyItemInfo.NotifyType.Stack, item.m_iStack);
			else
			{
				player.Items.Remove(item);
				NotifyItem(res, item.m_iUniqueID, NotifyItemInfo.NotifyType.Delete, 0);
			}
		}

		/// <summary>How many of an item (full or half id) the player's stacks hold.</summary>
		private static int ItemCount(Player player, int itemId)
		{
			return player.Items.Where(i => i.m_iItemID % 100000 == itemId % 100000).Sum(i => i.m_iStack);
		}

		/// <summary>Takes amount of an item (full or half id) off the player's stacks, first stack first.</summary>
		private static void TakeItems(Player player, int itemId, int amount, GameServerRes res)
		{
			foreach (ItemInfo item in player.Items.Where(i => i.m_iItemID % 100000 == itemId % 100000).ToList())
			{
				int take = Math.Min(amount, (int)item.m_iStack);
				TakeItem(player, item, take, res);
				if ((amount -= take) == 0)
					break;
			}
		}

		/// <summary>
		/// A new stack: the client makes it empty on Add and takes its amount from the Stack after it.
		/// </summary>
		private void GiveItem(Player player, int itemId, GameServerRes res, int amount = 1)
		{
			var item = new ItemInfo { m_iUniqueID = nextUid++, m_iItemID = itemId, m_iStack = (short)amount, m_iUpdateTime = Now };
			player.Items.Add(item);
			NotifyItem(res, item.m_iUniqueID, NotifyItemInfo.NotifyType.Add, itemId);
			NotifyItem(res, item.m_iUniqueID, NotifyItemInfo.NotifyType.Stack, item.m_iStack);
		}

		/// <summary>Spends diamonds, free ones first, and tells the client both counts; false, spending none, when short.</summary>
		private static bool SpendDiamonds(Player player, int cost, GameServerRes res)
		{
			if (player.Info.FreeDiamond + player.Info.DiamondAndroid < cost)
				return false;
			int free = Math.Min(cost, player.Info.FreeDiamond);
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.FreeDiamond, player.Info.FreeDiamond -= free);
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.DiamondAndroid, player.Info.DiamondAndroid -= cost - free);
			return true;
		}

		/// <summary>Adds gold (a negative amount pays it) and tells the client the new sum.</summary>
		private static void AddGold(Player player, int amount, GameServerRes res)
		{
			player.Info.Gold += amount;
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.Gold, player.Info.Gold);
		}

		/// <summary>
		/// Grants a reward of an exchange type with its notify. Gold, friend and action points and
		/// (free) diamonds count id, as the client's reward screens show them; items and cards give
		/// num of id. False for a kind not kept here.
		/// </summary>
		private bool Grant(Player player, ExchangeType type, int id, int num, GameServerRes res)
		{
			switch (type)
			{
				case ExchangeType.Item:
					GiveItem(player, id, res, num);
					return true;
				case ExchangeType.Gold:
					AddGold(player, id, res);
					return true;
				case ExchangeType.Friend_Point:
					player.Info.FriendPoint += (short)id;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.FriendPoint, player.Info.FriendPoint);
					return true;
				case ExchangeType.Action_Point:
					player.Info.ActionPoint += (short)id;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ActionPoint, player.Info.ActionPoint);
					return true;
				case ExchangeType.Diamond:
					player.Info.FreeDiamond += id;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.FreeDiamond, player.Info.FreeDiamond);
					return true;
				case ExchangeType.Card:
					if (res.CardNotifyInfo == null)
						res.CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>();
					for (int n = 0; n < num; n++)
					{
						var card = new CardInfo { m_iUniqueID = nextUid++, m_iCardID = id };
						player.Cards.Add(card);
						res.CardNotifyInfo.Add(card.m_iUniqueID, NotifyCardInfo.NotifyType.Add, card.m_iCardID);
					}
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// All or nothing: every line must name an owned stack holding the amount; each unit pays its buy price.
		/// </summary>
		private Response Sell(Player player, IList<TradeItemInfo> lines, GameServerRes res)
		{
			var items = lines.Select(line => player.Items.FirstOrDefault(i => i.m_iUniqueID == line.m_iItemUniqueID)).ToList();
			for (int i = 0; i < lines.Count; i++)
			{
				if (items[i] == null || lines[i].m_iAmount <= 0 || lines[i].m_iAmount > items[i].m_iStack)
				{
					res.iResultValue = Response_Result.err_SellItem;
					return res;
				}
			}
			for (int i = 0; i < lines.Count; i++)
			{
				AddGold(player, Cell(Row(51, items[i].m_iItemID), "n_PRICE_BUY") * lines[i].m_iAmount, res);
				TakeItem(player, items[i], lines[i].m_iAmount, res);
			}
			res.iResultValue = Response_Result.success_Sell;
			return res;
		}

		/// <summary>The card notify of each gear slot, by ITEM_DATA n_TYPE.</summary>
		private static readonly Dictionary<int, NotifyCardInfo.NotifyType> gearSlots = new Dictionary<int, NotifyCardInfo.NotifyType>
		{
			{ 1, NotifyCardInfo.NotifyType.SlotHead }, { 2, NotifyCardInfo.NotifyType.SlotBody }, { 4, NotifyCardInfo.NotifyType.SlotArm },
			{ 8, NotifyCardInfo.NotifyType.SlotFeet }, { 16, NotifyCardInfo.NotifyType.SlotRing }, { 32, NotifyCardInfo.NotifyType.SlotWeapon },
			{ 64, NotifyCardInfo.NotifyType.SlotAbility1 }, { 128, NotifyCardInfo.NotifyType.SlotAbility2 },
		};

		/// <summary>
		/// One piece of the bag item goes into the card's slot of its type; what the slot held returns to the bag.
		/// </summary>
		private Response Equip(Player player, long itemUid, long cardUid, GameServerRes res)
		{
			res.iResultValue = Response_Result.err_Equip;
			ItemInfo item = player.Items.FirstOrDefault(i => i.m_iUniqueID == itemUid);
			CardInfo card = player.Cards.FirstOrDefault(c => c.m_iUniqueID == cardUid);
			if (item == null || card == null)
				return res;
			int part = Cell(Row(51, item.m_iItemID), "n_TYPE");
			if (!gearSlots.ContainsKey(part))
			{
				res.iResultValue = Response_Result.err_InvalidEquipmentType;
				return res;
			}
			int worn = card.GetEquipmentByPart(part);
			TakeItem(player, item, 1, res);
			if (worn != 0)
				GiveItem(player, worn, res);
			card.SetEquipmentByPart(item.m_iItemID, part);
			if (res.CardNotifyInfo == null)
				res.CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>();
			res.CardNotifyInfo.Add(card.m_iUniqueID, gearSlots[part], item.m_iItemID);
			res.iResultValue = Response_Result.success_Equip;
			return res;
		}

		/// <summary>
		/// A WORKSHOP recipe: pays its gold and materials (n_FACTOR_k x n_AMOUNT_k) and gives its first product.
		/// </summary>
		private Response Craft(Player player, CraftReq req)
		{
			var res = new CraftRes();
			Dictionary<string, string> recipe = Row(45, req.m_iCraftID);
			var needs = Enumerable.Range(1, 5).Select(k => new { id = Cell(recipe, "n_FACTOR_" + k), amount = Cell(recipe, "n_AMOUNT_" + k) }).Where(m => m.id > 0).ToList();
			if (recipe == null)
				res.iResultValue = Response_Result.err_InvalidCraftLv;
			else if (player.Info.Gold < Cell(recipe, "n_COSTCOIN"))
				res.iResultValue = Response_Result.err_NotEnoughCraftGold;
			else if (needs.Any(m => ItemCount(player, m.id) < m.amount))
				res.iResultValue = Response_Result.err_NotEnoughCraftItem;
			else
			{
				foreach (var m in needs)
					TakeItems(player, m.id, m.amount, res);
				AddGold(player, -Cell(recipe, "n_COSTCOIN"), res);
				res.m_iProduceItemID = Cell(recipe, "n_ITEMID_1");
				GiveItem(player, res.m_iProduceItemID, res);
				res.iResultValue = Response_Result.success_CraftItem;
			}
			return res;
		}

		/// <summary>
		/// A draw of a GACHA_LIST event (ten for a continuous one): pays its coin and gives, for each, the
		/// card (n_GACHAID) of one of its GACHA rows picked by n_RATE, kept in the player's draw records.
		/// </summary>
		private Response Draw(Player player, GachaReq req)
		{
			var res = new GachaRes { iResultValue = Response_Result.err_Gacha };
			Dictionary<string, string> row = Row(79, req.activityID);
			List<Dictionary<string, string>> rows = GachaRows(req.activityID);
			if (row == null || rows.Count == 0)
				return res;
			int price = Cell(row, req.useMulit ? "n_CONTINUOUS_COIN" : "n_COIN");
			switch ((GachaCoinType)Cell(row, "n_COINTYPE"))
			{
				case GachaCoinType.FriendPoint:
					if (player.Info.FriendPoint < price)
						return new GachaRes { iResultValue = Response_Result.err_Gacha_CoinNotEnough };
					player.Info.FriendPoint -= (short)price;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.FriendPoint, player.Info.FriendPoint);
					break;
				case GachaCoinType.Diamond:
					if (!SpendDiamonds(player, price, res))
						return new GachaRes { iResultValue = Response_Result.err_Gacha_CoinNotEnough };
					break;
				default:
					return res;
			}
			res.gachaResultList = new List<GachaResult>();
			res.CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>();
			for (int n = req.useMulit ? 10 : 1; n > 0; n--)
			{
				var card = new CardInfo { m_iUniqueID = nextUid++, m_iCardID = Cell(DrawByChance(rows, g => Cell(g, "n_RATE")), "n_GACHAID") };
				player.Cards.Add(card);
				res.CardNotifyInfo.Add(card.m_iUniqueID, NotifyCardInfo.NotifyType.Add, card.m_iCardID);
				res.gachaResultList.Add(new GachaResult { type = GachaType.Card, id = card.m_iCardID });
				GachaRecords(player).Insert(0, new GachaRecordInfo { playerName = player.Info.Name, cardID = card.m_iCardID, recordTime = Now,
					inviteCode = player.Info.InviteCode, exp = player.Info.Exp, gachaGroup = Cell(row, "n_GROUPID") });
			}
			res.iResultValue = Response_Result.success_Gacha;
			return res;
		}

		/// <summary>
		/// Spending at the price the client's screens show, diamonds free ones first: card box, bag and
		/// friend space (COST_ROLEBOX, COST_ITEMBOX, COST_FRIENDSPACE for EXPANSION_ROLEBOX/ITEMBOX/
		/// FRIENDSPACE more), stamina (RECUPERATE_COST adds the level's n_MAX_ACT, as the refill prompt
		/// shows), challenge points (RECOVERY_COST fills PVP_NUMBER), assist spirit (RAID_RECUPERATE_COST
		/// fills RAIDPOINT_LIMIT) and a revive (BASIC_REVIVE_COST; the battle revives on success). Treasure
		/// points cost gold, as their prompt shows (TREASURE_POINT_PRICE fills n_TREASURE_MAX). BUY_GACHA,
		/// which no screen sends, is refused.
		/// </summary>
		private Response Consume(Player player, ConsumeReq req)
		{
			var res = new ConsumeRes { type = req.type, iResultValue = Response_Result.err_InvalidConsumptionType };
			var prices = new Dictionary<ConsumptionType, string>
			{
				{ ConsumptionType.EXPAND_CARD_SPACE, "COST_ROLEBOX" }, { ConsumptionType.EXPAND_ITEM_SPACE, "COST_ITEMBOX" },
				{ ConsumptionType.EXPAND_FRIEND_SPACE, "COST_FRIENDSPACE" }, { ConsumptionType.REFILL_ACTION_POINT, "RECUPERATE_COST" },
				{ ConsumptionType.REFILL_CHALLENGE_POINT, "RECOVERY_COST" }, { ConsumptionType.REFILL_TREASURE_POINT, "TREASURE_POINT_PRICE" },
				{ ConsumptionType.REFILL_COORDINATION_SPIRIT, "RAID_RECUPERATE_COST" }, { ConsumptionType.REBORN, "BASIC_REVIVE_COST" },
			};
			var type = (ConsumptionType)req.type;
			if (!prices.ContainsKey(type))
				return res;
			int cost = Variable(prices[type]);
			if (type == ConsumptionType.REFILL_TREASURE_POINT)
			{
				if (player.Info.Gold < cost)
				{
					res.iResultValue = Response_Result.err_NotEnoughMoney;
					return res;
				}
				AddGold(player, -cost, res);
			}
			else if (!SpendDiamonds(player, cost, res))
			{
				res.iResultValue = Response_Result.err_NotEnoughDiamond;
				return res;
			}
			switch (type)
			{
				case ConsumptionType.EXPAND_CARD_SPACE:
					player.Info.ExtraCardSpace += (short)Variable("EXPANSION_ROLEBOX");
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ExtraCardSpace, player.Info.ExtraCardSpace);
					break;
				case ConsumptionType.EXPAND_ITEM_SPACE:
					player.Info.ExtraItemSpace += (short)Variable("EXPANSION_ITEMBOX");
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ExtraItemSpace, player.Info.ExtraItemSpace);
					break;
				case ConsumptionType.EXPAND_FRIEND_SPACE:
					player.Info.ExtraFriendSpace += (short)Variable("EXPANSION_FRIENDSPACE");
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ExtraFriendSpace, player.Info.ExtraFriendSpace);
					break;
				case ConsumptionType.REFILL_ACTION_POINT:
					player.Info.ActionPoint += (short)Cell(Row(4, PlayerLevel(player.Info.Exp)), "n_MAX_ACT");
					player.Info.ActionUpdateTime = Now;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ActionPoint, player.Info.ActionPoint);
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ActionUpdateTime, player.Info.ActionUpdateTime);
					break;
				case ConsumptionType.REFILL_CHALLENGE_POINT:
					player.Pvp.challengePoint = (short)Variable("PVP_NUMBER");
					player.Pvp.challengeUpdateTime = Now;
					NotifyChallenge(res, player.Pvp);
					break;
				case ConsumptionType.REFILL_TREASURE_POINT:
					player.Info.TreasurePoint = Variable("n_TREASURE_MAX");
					player.Info.TreasureUpdateTime = Now;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePoint, player.Info.TreasurePoint);
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePointUpdateTime, player.Info.TreasureUpdateTime);
					break;
				case ConsumptionType.REFILL_COORDINATION_SPIRIT:
					player.Info.CoordinationSpirit = (sbyte)Variable("RAIDPOINT_LIMIT");
					player.Info.CoordinationUpdateTime = Now;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.CoordinationSpirit, player.Info.CoordinationSpirit);
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.CoordinationUpdateTime, player.Info.CoordinationUpdateTime);
					break;
			}
			// REBORN only pays: the battle revives its actors itself on success.
			res.iResultValue = Response_Result.success_deduct;
			return res;
		}
	}
}
