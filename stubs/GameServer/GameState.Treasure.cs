// Stand-in for the game server: the treasure hunt requests (status, paid investigate, get item),
// answered from the in-memory state with a fixed box of three rewards.
using System.Collections.Generic;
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

		/// <summary>Every box holds 500 gold, 5 diamonds and 20 friend points.</summary>
		private static TreasureRewardData TreasureBox()
		{
			var box = new TreasureRewardData { updateTime = Now };
			box.SetItem1(0, 500, (short)ExchangeType.Gold);
			box.SetItem2(0, 5, (short)ExchangeType.Diamond);
			box.SetItem3(0, 20, (short)ExchangeType.Friend_Point);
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
				var res = new TreasureInvestigateRes { iResultValue = Response_Result.success_Investigate, m_rewardItem = treasureBoxes[player] = TreasureBox() };
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.Gold, player.Info.Gold);
				return res;
			});
			// One point per hunt; a previewed box gives the slot matching id and count, else the
			// door's slot (id 1..3) of a fresh box.
			OnPlayer<TreasureGetItemReq>((player, req) =>
			{
				if (player.Info.TreasurePoint <= 0)
					return new TreasureGetItemRes { iResultValue = Response_Result.err_SreachTreasurePointNotEnough };
				TreasureRewardData box;
				int num;
				short type;
				if (treasureBoxes.TryGetValue(player, out box))
				{
					int id;
					box.CheckRewardData(req.m_rewardItemID, req.m_rewardItemNum, out id, out num, out type);
				}
				else
				{
					box = TreasureBox();
					num = req.m_rewardItemID == 1 ? box.rewardItemNum1 : req.m_rewardItemID == 2 ? box.rewardItemNum2 : box.rewardItemNum3;
					type = req.m_rewardItemID == 1 ? box.rewardItemType1 : req.m_rewardItemID == 2 ? box.rewardItemType2 : box.rewardItemType3;
				}
				if (num <= 0)
					return new TreasureGetItemRes { iResultValue = Response_Result.err_GetItem_DataError };
				treasureBoxes.Remove(player);
				var res = new TreasureGetItemRes { iResultValue = Response_Result.success_GetItem, m_rewardItem = box };
				if (type == (short)ExchangeType.Gold)
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.Gold, player.Info.Gold += num);
				else if (type == (short)ExchangeType.Diamond)
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.FreeDiamond, player.Info.FreeDiamond += num);
				else
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.FriendPoint, player.Info.FriendPoint += (short)num);
				player.Info.TreasurePoint--;
				player.Info.TreasureUpdateTime = Now;
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePoint, player.Info.TreasurePoint);
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.TreasurePointUpdateTime, player.Info.TreasureUpdateTime);
				return res;
			});
		}
	}
}
