// Stand-in for the game server: the world tree, territory (gold mine, fountain, facilities) and
// tutorial requests, answered from the in-memory state.
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Territory;
using DivinaMProtocol.Tutorial;
using DivinaMProtocol.WorldTree;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>A player's world tree, territory and facility levels (all facilities start at 1).</summary>
		private class Land
		{
			public WorldTreeInfo Tree = new WorldTreeInfo();
			public TerritoryInfo Territory;
			public NotifyFacilityInfo Facilities = new NotifyFacilityInfo();
		}

		private readonly Dictionary<Player, Land> lands = new Dictionary<Player, Land>();

		/// <summary>
		/// The player's land, made on first use with the mine and fountain last harvested an hour ago.
		/// </summary>
		private Land LandOf(Player player)
		{
			Land land;
			if (!lands.TryGetValue(player, out land))
			{
				land = new Land { Territory = new TerritoryInfo { GoldMineTime = Now - 3600, FountainTime = Now - 3600 } };
				lands.Add(player, land);
			}
			return land;
		}

		partial void RegisterTerritoryHandlers()
		{
			OnPlayer<GetWorldTreeInfoReq>((player, req) => new GetWorldTreeInfoRes { iResultValue = Response_Result.succes_WorldTree, Info = LandOf(player).Tree });
			OnPlayer<GrowUpReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				tree.FreeCount++;
				tree.Energy += 100;
				return new GrowUpRes { iResultValue = Response_Result.succes_WorldTree, Info = tree };
			});
			// Only a ripe skill can be harvested.
			OnPlayer<HarvestSkillReq>((player, req) =>
			{
				WorldTreeInfo tree = LandOf(player).Tree;
				if (tree.LastLeaderSkill <= 0)
					return new HarvestSkillRes { iResultValue = Response_Result.err_WorldTree_SkillNotFound };
				tree.LastLeaderSkill = 0;
				tree.level = 0;
				tree.Energy = 0;
				return new HarvestSkillRes { iResultValue = Response_Result.succes_WorldTree, Info = tree };
			});

			OnPlayer<TerritoryInfoReq>((player, req) => new TerritoryInfoRes { iResultValue = Response_Result.success_Territory, Info = LandOf(player).Territory });
			// The mine yields its level's GOLD_MINE n_GOLD_EACH per whole GOLD_GAP since the last harvest, up to
			// the mine limit level's MINE_LIMIT n_GOLD_LIMIT; nothing yielded yet is refused.
			OnPlayer<HarvestGoldMineReq>((player, req) =>
			{
				Land land = LandOf(player);
				TerritoryInfo territory = land.Territory;
				int gold = (Now - territory.GoldMineTime) / Variable("GOLD_GAP") * Cell(FacilityRow(69, "n_DEVTYPE_NEED", FacilityType.GoldMine, land), "n_GOLD_EACH");
				gold = System.Math.Min(gold, Cell(FacilityRow(73, "n_DEVTYPE_NEED", FacilityType.GoldMineLimit, land), "n_GOLD_LIMIT"));
				if (gold <= 0)
					return new HarvestGoldMineRes { iResultValue = Response_Result.err_Territory_CannotHarvest };
				territory.GoldMineTime = Now;
				var res = new HarvestGoldMineRes { iResultValue = Response_Result.success_Territory, ProducedGold = gold, GoldMineTime = Now };
				AddGold(player, gold, res);
				return res;
			});
			OnPlayer<HarvestFountainReq>((player, req) =>
			{
				TerritoryInfo territory = LandOf(player).Territory;
				if (Now - territory.FountainTime < 60)
					return new HarvestFountainRes { iResultValue = Response_Result.err_Territory_CannotHarvest };
				territory.FountainTime = Now;
				return new HarvestFountainRes { iResultValue = Response_Result.success_Territory, ProducedItems = new List<FountainItem>(), FountainTime = Now };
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

			// One tutorial runs at a time: another start while one runs is refused.
			OnPlayer<StartTutorialReq>((player, req) =>
			{
				if (player.Tutorial.executingID > 0 && player.Tutorial.executingID != req.id)
					return new StartTutorialRes { iResultValue = Response_Result.err_Tutorial_Executing, executingID = player.Tutorial.executingID };
				player.Tutorial.executingID = req.id;
				return new StartTutorialRes { iResultValue = Response_Result.success_Tutorial, executingID = req.id };
			});
			OnPlayer<EndTutorialReq>((player, req) =>
			{
				var res = new EndTutorialRes { iResultValue = Response_Result.success_Tutorial, id = player.Tutorial.executingID };
				player.Tutorial.executingID = 0;
				return res;
			});
			OnPlayer<SkipTutorialReq>((player, req) =>
			{
				player.Tutorial.executingID = 0;
				return new SkipTutorialRes { iResultValue = Response_Result.success_Tutorial };
			});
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
