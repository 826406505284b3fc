// Stand-in for the game server: the treasure hunt requests (status, paid investigate, get item),
// answered from the in-memory state with a box of three rewards drawn from the TREASURE table.
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Player;
using DivinaMProtocol.SearchTreasure;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>The box an investigation showed, kept until a reward of it is taken.</summary>
		private readonly Dictionary<Player, TreasureRewardData> treasureBoxes = new Dictionary<Player, TreasureRewardData>();

		/// <summary>
		/// Three TREASURE rows of group 1 and the player's ten-level band (n_LEVEL_GROUP), each drawn by
		/// n_CHANCE from those not drawn yet: an item or card gives n_ITEMS_VALUE_Y of id X; points,
		/// gold and diamonds a count from X to Y, held as both id and count (Grant counts the id).
		/// </summary>
		private TreasureRewardData TreasureBox(Player player)
		{
			int level = PlayerLevel(player.Info.Exp);
			List<Dictionary<string, string>> rows = Table(85).Values.Where(r => Cell(r, "n_GROUP") == 1 && Cell(r, "n_LEVEL_GROUP") == level - level % 10).ToList();
			var box = new TreasureRewardData { updateTime = Now };
			foreach (System.Action<int, int, short> set in new System.Action<int, int, short>[] { box.SetItem1, box.SetItem2, box.SetItem3 })
			{
				Dictionary<string, string> row = DrawByChance(rows, r => Cell(r, "n_CHANCE"));
				rows.Remove(row);
				int type = Cell(row, "n_ITEMS_EVENT"), x = Cell(row, "n_ITEMS_VALUE_X"), y = Cell(row, "n_ITEMS_VALUE_Y");
				int count = roll.Next(x, System.Math.Max(x, y) + 1);
				bool counted = type == (int)ExchangeType.Item || type == (int)ExchangeType.Card;
				set(counted ? x : count, counted ? y : count, (short)type);
			}
			return box;
		}

		partial void RegisterTreasureHandlers()
		{
			OnPlayer<TreasureStatusCheckReq>((player, req) =>
			{
				TreasureRewardData box;
				return treasureBoxes.TryGetValue(player, out box)
					? new TreasureStatusCheckRes { iResultValue = Response_Result.success_ItemCanGet, m_rewardItem = box }
					: new TreasureStatusCheckRes { iResultValue = Response_Result.err_RewardItem_NoReceive };
			});
			// The preview costs variable 243's gold.
			OnPlayer<TreasureInvestigateReq>((player, req) =>
			{
				int cost = Cell(Row(12, 243), "n_VALUE_VARIABLE");
				if (player.Info.Gold < cost)
					return new TreasureInvestigateRes { iResultValue = Response_Result.err_Investigate_NoGold };
				player.Info.Gold -= cost;
				var res = new TreasureInvestigateRes { iResultValue = Response_Result.success_Investigate, m_rewardItem = treasureBoxes[player] = TreasureBox(player) };
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.Gold, player.Info.Gold);
				return res;
			});
			// One point per hunt; a previewed box gives the slot matching id and count, else the
			// door's slot (id 1..3) of a fresh box; the slot is granted as it was shown.
			OnPlayer<TreasureGetItemReq>((player, req) =>
			{
				if (player.Info.TreasurePoint <= 0)
					return new TreasureGetItemRes { iResultValue = Response_Result.err_SreachTreasurePointNotEnough };
				TreasureRewardData box;
				int id;
				int num;
				short type;
				if (treasureBoxes.TryGetValue(player, out box))
				{
					box.CheckRewardData(req.m_rewardItemID, req.m_rewardItemNum, out id, out num, out type);
				}
				else
				{
					box = TreasureBox(player);
					id = req.m_rewardItemID == 1 ? box.rewardItem1 : req.m_rewardItemID == 2 ? box.rewardItem2 : box.rewardItem3;
					num = req.m_rewardItemID == 1 ? box.rewardItemNum1 : req.m_rewardItemID == 2 ? box.rewardItemNum2 : box.rewardItemNum3;
					type = req.m_rewardItemID == 1 ? box.rewardItemType1 : req.m_rewardItemID == 2 ? box.rewardItemType2 : box.rewardItemType3;
				}
				if (num <= 0)
					return new TreasureGetItemRes { iResultValue = Response_Result.err_GetItem_DataError };
				treasureBoxes.Remove(player);
				var res = new TreasureGetItemRes { iResultValue = Response_Result.success_GetItem, m_rewardItem = box };
				Grant(player, (ExchangeType)type, id, num, res);
				player.Info.TreasurePoint--;
				player.Info.TreasureUpdateTime = Now;
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePoint, player.Info.TreasurePoint);
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePointUpdateTime, player.Info.TreasureUpdateTime);
				return res;
			});
		}
	}
}
