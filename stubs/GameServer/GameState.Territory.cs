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

		private const int GOLD_PER_MINUTE = 10;
		private const int FACILITY_COST = 100;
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
			// The mine yields per whole minute since the last harvest; nothing yielded yet is refused.
			OnPlayer<HarvestGoldMineReq>((player, req) =>
			{
				TerritoryInfo territory = LandOf(player).Territory;
				int gold = (Now - territory.GoldMineTime) / 60 * GOLD_PER_MINUTE;
				if (gold <= 0)
					return new HarvestGoldMineRes { iResultValue = Response_Result.err_Territory_CannotHarvest };
				territory.GoldMineTime = Now;
				player.Info.Gold += gold;
				return new HarvestGoldMineRes { iResultValue = Response_Result.success_Territory, ProducedGold = gold, GoldMineTime = Now };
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
			// Each level up costs the same gold; the reply tells the upgraded facility's new level.
			OnPlayer<FacilityUpgradeReq>((player, req) =>
			{
				if (player.Info.Gold < FACILITY_COST)
					return new FacilityUpgradeRes { iResultValue = Response_Result.err_NotEnoughtGold };
				NotifyFacilityInfo facilities = LandOf(player).Facilities;
				short level = (short)(facilities.GetFacilityLevel(req.m_iUpgradeFacilityType) + 1);
				facilities.Add((int)req.m_iUpgradeFacilityType, level);
				player.Info.Gold -= FACILITY_COST;
				var res = new FacilityUpgradeRes { iResultValue = Response_Result.success_Upgrade };
				res.AddFacilityInfo((int)req.m_iUpgradeFacilityType, level);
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
	}
}
