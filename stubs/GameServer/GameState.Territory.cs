// Stand-in for the game server: the world tree, territory (gold mine, fountain, facilities, exchange,
// the tutorial harvests) and tutorial requests, answered from the in-memory state.
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Territory;
using DivinaMProtocol.Tutorial;
using DivinaMProtocol.WorldTree;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>A player's world tree, territory, facility levels (all facilities start at 1) and exchanges made by TRANSACTION row.</summary>
		private class Land
		{
			public WorldTreeInfo Tree = new WorldTreeInfo();
			public TerritoryInfo Territory;
			public NotifyFacilityInfo Facilities = new NotifyFacilityInfo();
			public Dictionary<int, int> Exchanged = new Dictionary<int, int>();
			public System.DateTime Day;
		}

		private readonly Dictionary<Player, Land> lands = new Dictionary<Player, Land>();
		private readonly System.Random roll = new System.Random();

		/// <summary>
		/// The player's land, made on first use with the mine and fountain last harvested an hour ago; the
		/// tree's free grows come back each day, as WorldTreeModule.ResetDaily counts them.
		/// </summary>
		private Land LandOf(Player player)
		{
			Land land;
			if (!lands.TryGetValue(player, out land))
			{
				land = new Land { Territory = new TerritoryInfo { GoldMineTime = Now - 3600, FountainTime = Now - 3600 } };
				lands.Add(player, land);
			}
			if (land.Day != System.DateTime.Now.Date)
			{
				land.Day = System.DateTime.Now.Date;
				land.Tree.FreeCount = 0;
			}
			return land;
		}

		private static void SetLeaderSkill(CardInfo card, byte index, int skill, GameServerRes res)
		{
			if (index == 0)
				card.m_iLeaderAbility1 = skill;
			else
				card.m_iLeaderAbility2 = skill;
			res.CardNotifyInfo.Add(card.m_iUniqueID, index == 0 ? NotifyCardInfo.NotifyType.LeaderAbility1 : NotifyCardInfo.NotifyType.LeaderAbility2, (long)skill);
		}

		partial void RegisterTerritoryHandlers()
		{
			OnPlayer<GetWorldTreeInfoReq>((player, req) => new GetWorldTreeInfoRes { iResultValue = Response_Result.succes_WorldTree, Info = LandOf(player).Tree });
			// A grow adds energy up to RE_LEADERSKILL_MAXENERGY and raises the level to the last
			// RE_LEADERSKILL_PHASE threshold reached (the first reached at, the others passed), as
			// WorldTreeModule.CalculateLevel reads them. Past the day's free grows one costs the
			// diamonds of variable 58 + level (free diamonds first).
			OnPlayer<GrowUpReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				var res = new GrowUpRes { iResultValue = Response_Result.succes_WorldTree, Info = tree };
				if (tree.level >= Variable("RE_LEADERSKILL_MAXRANGE"))
					return new GrowUpRes { iResultValue = Response_Result.err_WorldTree_GroupIsMax };
				if (tree.FreeCount < Variable("RE_LEADERSKILL_FREE"))
					tree.FreeCount++;
				else
				{
					if (!SpendDiamonds(player, Cell(Row(12, 58 + tree.level), "n_VALUE_VARIABLE"), res))
						return new GrowUpRes { iResultValue = Response_Result.err_WorldTree_DiamondNotEnough };
				}
				AddGrowEnergy(tree);
				tree.level = (byte)(tree.Energy >= Variable("RE_LEADERSKILL_PHASE1") ? 1 : 0);
				for (int phase = 2; phase <= 6; phase++)
					if (tree.Energy > Variable("RE_LEADERSKILL_PHASE" + phase))
						tree.level = (byte)phase;
				return res;
			});
			// A tree of level 1 or more holding no skill yields one and starts over: the n_SKILL_ID of a
			// LEADERSKILL_GROUP row of its level (n_GROUP), drawn by n_PROBABILITY.
			OnPlayer<HarvestSkillReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				if (tree.level <= 0)
					return new HarvestSkillRes { iResultValue = Response_Result.err_WorldTree_SkillNotFound };
				if (tree.LastLeaderSkill > 0)
					return new HarvestSkillRes { iResultValue = Response_Result.err_WorldTree_Harvested };
				tree.LastLeaderSkill = Cell(DrawByChance(Table(68).Values.Where(r => Cell(r, "n_GROUP") == tree.level), r => Cell(r, "n_PROBABILITY")), "n_SKILL_ID");
				tree.level = 0;
				tree.Energy = 0;
				return new HarvestSkillRes { iResultValue = Response_Result.succes_WorldTree, Info = tree };
			});
			OnPlayer<AbortHarvestSkillReq>((player, req) =>
			{
				LandOf(player).Tree.LastLeaderSkill = 0;
				return new AbortHarvestSkillRes { iResultValue = Response_Result.succes_WorldTree, Info = LandOf(player).Tree };
			});
			// The held skill goes into the card's leader skill slot (0 or 1).
			OnPlayer<ReplaceLeaderSkillReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				CardInfo card = FindCard(player, req.TargetCard);
				if (tree.LastLeaderSkill <= 0 || card == null || req.SkillIndex > 1)
					return new ReplaceLeaderSkillRes { iResultValue = card == null ? Response_Result.err_WorldTree_CardNotFound : Response_Result.err_WorldTree_SkillNotFound };
				var res = new ReplaceLeaderSkillRes { iResultValue = Response_Result.succes_WorldTree, CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>() };
				SetLeaderSkill(card, req.SkillIndex, tree.LastLeaderSkill, res);
				tree.LastLeaderSkill = 0;
				tree.level = 0;
				return res;
			});
			// The source card's leader skill in the chosen slot moves to the target card's chosen
			// slot when the roll at the transfer rate succeeds.
			OnPlayer<TransferLeaderSkillReq>((player, req) =>
			{
				CardInfo source = FindCard(player, req.SourceCard);
				CardInfo target = FindCard(player, req.TargetCard);
				if (source == null || target == null || source == target)
					return new TransferLeaderSkillRes { iResultValue = Response_Result.err_WorldTree_CardNotFound };
				int skill = req.SourceSkillIndex == 0 ? source.m_iLeaderAbility1 : req.SourceSkillIndex == 1 ? source.m_iLeaderAbility2 : 0;
				if (skill <= 0 || req.TargetSkillIndex > 1)
					return new TransferLeaderSkillRes { iResultValue = Response_Result.err_WorldTree_SkillNotFound };
				// Succeeds at the rate the screen shows (WorldTreeModule.GetTransferRate, in 1/10000), grown by
				// the tree's TransRate in percent, which the transfer uses up.
				Dictionary<string, string> rates = Row(66, 2);
				double rate = Cell(rates, "n_IMMOLATION_" + System.Math.Max(source.m_iRare, (byte)1))
					* System.Math.Pow(double.Parse(rates["f_VALUE_2"], System.Globalization.CultureInfo.InvariantCulture), System.Math.Max(target.m_iRare, (byte)1) - 1);
				var res = new TransferLeaderSkillRes { iResultValue = Response_Result.succes_WorldTree, CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>() };
				res.IsSuccess = roll.Next(10000) < rate * (100 + LandOf(player).Tree.TransRate) / 100;
				LandOf(player).Tree.TransRate = 0;
				if (res.IsSuccess)
				{
					SetLeaderSkill(source, req.SourceSkillIndex, 0, res);
					SetLeaderSkill(target, req.TargetSkillIndex, skill, res);
				}
				return res;
			});
			// The doubled transfer rate costs RE_LEADERSKILL_DOUBLECOST diamonds (free ones first) and sets the
			// tree's TransRate to RE_LEADERSKILL_DOUBLE_RATE.
			OnPlayer<RefreshTransferRateReq>((player, req) =>
			{
				var res = new RefreshTransferRateRes { iResultValue = Response_Result.succes_WorldTree };
				if (!SpendDiamonds(player, Variable("RE_LEADERSKILL_DOUBLECOST"), res))
					return new RefreshTransferRateRes { iResultValue = Response_Result.err_WorldTree_DiamondNotEnough };
				res.iTransRate = LandOf(player).Tree.TransRate = Variable("RE_LEADERSKILL_DOUBLE_RATE");
				return res;
			});
			// Fertilising, which the tree's screen offers at its top level, costs MANURE_PRICE diamonds (free
			// ones first) and adds a grow's energy up to RE_LEADERSKILL_MAXENERGY.
			OnPlayer<ManureReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				var res = new ManureRes { iResultValue = Response_Result.succes_WorldTree, SuccessType = WorldTreeSuccessType.Normal };
				if (!SpendDiamonds(player, Variable("MANURE_PRICE"), res))
					return new ManureRes { iResultValue = Response_Result.err_WorldTree_DiamondNotEnough };
				res.Energy = AddGrowEnergy(tree);
				return res;
			});

			OnPlayer<TerritoryInfoReq>((player, req) => new TerritoryInfoRes { iResultValue = Response_Result.success_Territory, Info = LandOf(player).Territory });
			// The mine's gold (HarvestGold) and the fountain's items (HarvestFountain), with the new harvest time.
			OnPlayer<HarvestGoldMineReq>((player, req) =>
			{
				var res = new HarvestGoldMineRes { GoldMineTime = Now };
				res.ProducedGold = HarvestGold(player, res, false);
				return res;
			});
			OnPlayer<HarvestFountainReq>((player, req) =>
			{
				var res = new HarvestFountainRes { FountainTime = Now };
				res.ProducedItems = HarvestFountain(player, res, false);
				return res;
			});
			// The gold mine and fountain tutorials' harvests, answered as the harvests are, whatever the time since the last;
			// their replies tell no time, so the mine's and fountain's times stay as the client holds them.
			OnPlayer<TutorialHarvestGoldMineReq>((player, req) =>
			{
				var res = new TutorialHarvestGoldMineRes();
				HarvestGold(player, res, true);
				return res;
			});
			OnPlayer<TutorialHarvestFountainReq>((player, req) =>
			{
				var res = new TutorialHarvestFountainRes();
				HarvestFountain(player, res, true);
				return res;
			});
			OnPlayer<FacilityInformationReq>((player, req) => new FacilityInformationRes { iResultValue = Response_Result.success_Territory, m_Facility = LandOf(player).Facilities });
			// A level up costs the DEVELOPLAB n_DEVCOST of the facility's level and needs a row for the next
			// level; the reply tells the upgraded facility's new level and the gold left.
			OnPlayer<FacilityUpgradeReq>((player, req) =>
			{
				Land land = LandOf(player);
				var type = (FacilityType)req.m_iUpgradeFacilityType;
				short level = (short)(land.Facilities.GetFacilityLevel(req.m_iUpgradeFacilityType) + 1);
				int cost = Cell(FacilityRow(41, "n_DEVTYPE", type, land), "n_DEVCOST");
				if (FacilityRow(41, "n_DEVTYPE", type, land, 1) == null)
					return new FacilityUpgradeRes { iResultValue = Response_Result.err_MaximumLevel };
				if (player.Info.Gold < cost)
					return new FacilityUpgradeRes { iResultValue = Response_Result.err_NotEnoughtGold };
				land.Facilities.Add((int)req.m_iUpgradeFacilityType, level);
				var res = new FacilityUpgradeRes { iResultValue = Response_Result.success_Upgrade };
				res.AddFacilityInfo((int)req.m_iUpgradeFacilityType, level);
				AddGold(player, -cost, res);
				return res;
			});
			// Every TRANSACTION row is offered, with the player's exchanges of it and its end (n_EXCHANGEEND, yyyyMMdd).
			OnPlayer<GetTransactableListReq>((player, req) => new GetTransactableListRes
			{
				listTransactable = Table(86).Keys.Select(id => Offer(LandOf(player), id)).ToList(),
			});
			// An exchange past the row's n_EXCHANGEMAX (-1: none) or short of a need (n_NEEDTYPEk: items in
			// the bag, gold n_NEEDNUMBERk, the cards sent) is refused; else the needs are taken, the product
			// given (n_EXCHANGETYPE, n_EXCHANGE, n_EXCHANGENUMBER) and the exchange counted.
			OnPlayer<TransactionReq>((player, req) =>
			{
				Dictionary<string, string> row = Row(86, req.m_iTransactionID);
				if (row == null)
					return new TransactionRes { iResultValue = Response_Result.err_GetTransactionData };
				Land land = LandOf(player);
				TransactionInfo offer = Offer(land, req.m_iTransactionID);
				List<CardInfo> cards = req.m_listCards.Select(uid => FindCard(player, uid)).Where(c => c != null).ToList();
				var needs = Enumerable.Range(1, 3).Select(k => new { type = (ExchangeType)Cell(row, "n_NEEDTYPE" + k), id = Cell(row, "n_NEED" + k), num = Cell(row, "n_NEEDNUMBER" + k) })
					.Where(n => n.type != ExchangeType.None).ToList();
				System.Func<ExchangeType, int, int> owned = (type, id) => type == ExchangeType.Item ? ItemCount(player, id)
					: type == ExchangeType.Gold ? player.Info.Gold : type == ExchangeType.Card ? cards.Count(c => c.m_iCardID % 100000 == id % 100000) : 0;
				if (Cell(row, "n_EXCHANGEMAX") != -1 && offer.m_iExchangedTimes >= Cell(row, "n_EXCHANGEMAX"))
					return new TransactionRes { iResultValue = Response_Result.err_ExchangedMaxTimes };
				if (needs.Any(n => owned(n.type, n.id) < n.num))
					return new TransactionRes { iResultValue = Response_Result.err_RequirementItemNotEnough };
				var res = new TransactionRes { iResultValue = Response_Result.success_Transaction, m_iTransactionID = req.m_iTransactionID };
				foreach (var n in needs)
				{
					if (n.type == ExchangeType.Item)
						TakeItems(player, n.id, n.num, res);
					else if (n.type == ExchangeType.Gold)
						AddGold(player, -n.num, res);
					else
						res.CardNotifyInfo = RemoveCards(player, cards.Where(c => c.m_iCardID % 100000 == n.id % 100000).Take(n.num).ToList());
				}
				Grant(player, (ExchangeType)Cell(row, "n_EXCHANGETYPE"), Cell(row, "n_EXCHANGE"), Cell(row, "n_EXCHANGENUMBER"), res);
				land.Exchanged[req.m_iTransactionID] = ++offer.m_iExchangedTimes;
				res.m_transactionInfo = offer;
				return res;
			});

			// One tutorial runs at a time: another start while one runs is refused.
			OnPlayer<StartTutorialReq>((player, req) =>
			{
				if (player.Tutorial.executingID > 0 && player.Tutorial.executingID != req.id)
					return new StartTutorialRes { iResultValue = Response_Result.err_Tutorial_Executing, executingID = player.Tutorial.executingID };
				player.Tutorial.executingID = req.id;
				return new StartTutorialRes { iResultValue = Response_Result.success_Tutorial, executingID = req.id };
			});
			// An ended or skipped tutorial sets its TEACH row's n_FLAG, so the chain goes on from it at the next login.
			OnPlayer<EndTutorialReq>((player, req) =>
			{
				var res = new EndTutorialRes { iResultValue = Response_Result.success_Tutorial, id = player.Tutorial.executingID };
				EndTutorial(player, player.Tutorial.executingID);
				return res;
			});
			OnPlayer<SkipTutorialReq>((player, req) =>
			{
				EndTutorial(player, req.tutorialID);
				return new SkipTutorialRes { iResultValue = Response_Result.success_Tutorial };
			});
		}

		/// <summary>A grow's 100 energy, up to RE_LEADERSKILL_MAXENERGY; the tree's energy after it.</summary>
		private static int AddGrowEnergy(WorldTreeInfo tree)
		{
			return tree.Energy = System.Math.Min(tree.Energy + 100, Variable("RE_LEADERSKILL_MAXENERGY"));
		}

		private static void EndTutorial(Player player, int id)
		{
			Dictionary<string, string> teach = Row(82, id);
			if (teach != null)
				new FlagArray(player.Tutorial.flags).UpdateFlag(Cell(teach, "n_FLAG") - 1, true);
			player.Tutorial.executingID = 0;
		}

		/// <summary>A TRANSACTION row's offer to the player: its exchanges made and its end as a Unix time.</summary>
		private static TransactionInfo Offer(Land land, int id)
		{
			int done;
			land.Exchanged.TryGetValue(id, out done);
			System.DateTime end = System.DateTime.ParseExact(Row(86, id)["n_EXCHANGEEND"], "yyyyMMdd", null);
			return new TransactionInfo { m_iTransactionGroupID = id, m_iExchangedTimes = done, m_iEndTime = (int)new System.DateTimeOffset(end, System.TimeSpan.Zero).ToUnixTimeSeconds() };
		}

		/// <summary>
		/// The mine yields its level's GOLD_MINE n_GOLD_EACH per whole GOLD_GAP since the last harvest, up to
		/// the mine limit level's MINE_LIMIT n_GOLD_LIMIT, told in res; nothing yielded yet is refused unless
		/// anyTime, which leaves the harvest time. The gold yielded.
		/// </summary>
		private int HarvestGold(Player player, GameServerRes res, bool anyTime)
		{
			Land land = LandOf(player);
			TerritoryInfo territory = land.Territory;
			int gold = (Now - territory.GoldMineTime) / Variable("GOLD_GAP") * Cell(FacilityRow(69, "n_DEVTYPE_NEED", FacilityType.GoldMine, land), "n_GOLD_EACH");
			gold = System.Math.Min(gold, Cell(FacilityRow(73, "n_DEVTYPE_NEED", FacilityType.GoldMineLimit, land), "n_GOLD_LIMIT"));
			res.iResultValue = gold > 0 || anyTime ? Response_Result.success_Territory : Response_Result.err_Territory_CannotHarvest;
			if (res.iResultValue != Response_Result.success_Territory)
				return 0;
			if (!anyTime)
				territory.GoldMineTime = Now;
			AddGold(player, gold, res);
			return gold;
		}

		/// <summary>
		/// The fountain fills one unit per whole MYSTERY_GAP since the last harvest, up to the limit level's
		/// FOUNTAIN_LIMIT n_ITEM_LIMIT; a unit yields at the rate level's FOUNTAIN_SUCCESS n_SUCCESS (in
		/// 1/10000) an item of the fountain level's MYSTERY_FOUNTAIN row, drawn by n_CHANCE_k, given through
		/// res; a harvest within a minute of the last is refused unless anyTime, which leaves the harvest time. The items yielded.
		/// </summary>
		private List<FountainItem> HarvestFountain(Player player, GameServerRes res, bool anyTime)
		{
			Land land = LandOf(player);
			TerritoryInfo territory = land.Territory;
			res.iResultValue = Now - territory.FountainTime >= 60 || anyTime ? Response_Result.success_Territory : Response_Result.err_Territory_CannotHarvest;
			if (res.iResultValue != Response_Result.success_Territory)
				return null;
			int units = System.Math.Min((Now - territory.FountainTime) / Variable("MYSTERY_GAP"), Cell(FacilityRow(74, "n_DEVTYPE_NEED", FacilityType.FountainLimit, land), "n_ITEM_LIMIT"));
			int success = Cell(FacilityRow(75, "n_DEVTYPE_NEED", FacilityType.FountainRate, land), "n_SUCCESS");
			Dictionary<string, string> row = FacilityRow(70, "n_DEVTYPE_NEED", FacilityType.Fountain, land);
			if (!anyTime)
				territory.FountainTime = Now;
			var produced = new List<FountainItem>();
			IEnumerable<int> yielded = Enumerable.Range(0, units).Where(u => roll.Next(10000) < success)
				.Select(u => Cell(row, "n_ITEM_" + DrawByChance(Enumerable.Range(1, 20), k => Cell(row, "n_CHANCE_" + k))));
			foreach (IGrouping<int, int> item in yielded.Where(id => id > 0).GroupBy(id => id))
			{
				GiveItem(player, item.Key, res, item.Count());
				produced.Add(new FountainItem { ItemID = item.Key, Heap = item.Count() });
			}
			return produced;
		}

		/// <summary>One of the choices drawn by its weight (any sum); the default when the weights sum to nothing.</summary>
		private T DrawByChance<T>(IEnumerable<T> choices, System.Func<T, int> weight)
		{
			List<T> list = choices.ToList();
			int pick = roll.Next(list.Sum(weight));
			return list.FirstOrDefault(c => (pick -= weight(c)) < 0);
		}

		/// <summary>
		/// The row of a facility table for the facility's level (plus ahead): the type in typeColumn, the
		/// level in the column after it by name (n_DEVTYPE_NEED/n_DEVLV_NEED, n_DEVTYPE/n_DEVLV).
		/// </summary>
		private static Dictionary<string, string> FacilityRow(int tableId, string typeColumn, FacilityType type, Land land, int ahead = 0)
		{
			int level = land.Facilities.GetFacilityLevel((int)type) + ahead;
			string levelColumn = typeColumn.Replace("TYPE", "LV");
			foreach (Dictionary<string, string> row in Table(tableId).Values)
				if (Cell(row, typeColumn) == (int)type && Cell(row, levelColumn) == level)
					return row;
			return null;
		}
	}
}
