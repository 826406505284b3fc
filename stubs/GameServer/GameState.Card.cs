// Stand-in for the game server: the card requests (upgrade, evolve, strengthen, sell), the PVP party
// choice and the gallery (fragments, materializing a card), answered from the in-memory state.
// Changes to cards go back as the notify info the client applies in UpdateSyncData.
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Card;
using DivinaMProtocol.Common;
using DivinaMProtocol.House;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>The gallery rows of the served data: gallery id -> (card made, fragments it takes).</summary>
		private static readonly Dictionary<int, KeyValuePair<int, short>> galleryCards = new Dictionary<int, KeyValuePair<int, short>>
		{
			{ 1, new KeyValuePair<int, short>(200001, 10) },
			{ 2, new KeyValuePair<int, short>(200005, 10) },
			{ 3, new KeyValuePair<int, short>(200003, 10) },
		};

		/// <summary>A new player's fragments by gallery id.</summary>
		private static readonly Dictionary<int, short> seedFragments = new Dictionary<int, short> { { 1, 25 }, { 2, 5 } };

		private readonly Dictionary<Player, Dictionary<int, short>> fragments = new Dictionary<Player, Dictionary<int, short>>();

		partial void RegisterCardHandlers()
		{
			OnPlayer<UpgradeCardReq>((player, req) =>
			{
				CardInfo target = FindCard(player, req.Target);
				List<CardInfo> materials = Materials(player, req.Target, req.MaterialList);
				if (target == null || materials == null)
					return new UpgradeCardRes { iResultValue = target == null ? Response_Result.err_Card_GradeTargetNotFound : Response_Result.err_Card_CardNotFound };
				// Each material costs the LEVEL_DATA n_MONEY of the target's level (CardItem.FusionCost).
				int cost = Cell(Row(4, Level(target)), "n_MONEY") * materials.Count;
				if (player.Info.Gold < cost)
					return new UpgradeCardRes { iResultValue = Response_Result.err_Card_MoneyNotEnough };
				var res = new UpgradeCardRes { iResultValue = Response_Result.success_Upgrade, multiply = 1f };
				AddGold(player, -cost, res);
				// Each material gives its CardItem.FusionExp: n_COMPOSE_EXP + its experience * f_COMPOSE_BONUS.
				target.m_iEXP += materials.Sum(m => (int)(Cell(Row(2, m.m_iCardID), "n_COMPOSE_EXP")
					+ m.m_iEXP * float.Parse(Row(2, m.m_iCardID)["f_COMPOSE_BONUS"], System.Globalization.CultureInfo.InvariantCulture)));
				res.CardNotifyInfo = RemoveCards(player, materials);
				res.CardNotifyInfo.Add(target.m_iUniqueID, NotifyCardInfo.NotifyType.EXP, (long)target.m_iEXP);
				return res;
			});
			OnPlayer<EvolveCardReq>((player, req) =>
			{
				CardInfo target = FindCard(player, req.Target);
				List<CardInfo> materials = Materials(player, req.Target, req.MaterialList);
				if (target == null || materials == null)
					return new EvolveCardRes { iResultValue = Response_Result.err_Card_GradeMaterialNotEnough };
				if (System.Math.Max(target.m_iRare, (byte)1) >= Cell(Row(2, target.m_iCardID), "n_COMPOSE_LIMIT"))
					return new EvolveCardRes { iResultValue = Response_Result.err_Card_CardGradeIsMax };
				// The evolve screen's gold: EVOLUTION_MONEY_ of the next rank.
				int cost = Variable("EVOLUTION_MONEY_" + (System.Math.Max(target.m_iRare, (byte)1) + 1));
				if (player.Info.Gold < cost)
					return new EvolveCardRes { iResultValue = Response_Result.err_Card_MoneyNotEnough };
				target.m_iRare = (byte)(System.Math.Max(target.m_iRare, (byte)1) + 1);
				var res = new EvolveCardRes { iResultValue = Response_Result.success_Card, CardNotifyInfo = RemoveCards(player, materials) };
				AddGold(player, -cost, res);
				res.CardNotifyInfo.Add(target.m_iUniqueID, NotifyCardInfo.NotifyType.Rare, (long)target.m_iRare);
				return res;
			});
			OnPlayer<EnhanceCardReq>((player, req) =>
			{
				CardInfo target = FindCard(player, req.Target);
				if (target == null || req.MaterialList == null)
					return new EnhanceCardRes { iResultValue = Response_Result.err_EnhanceCardNotExist };
				var res = new EnhanceCardRes { iResultValue = Response_Result.success_Enhance, ItemNotifyInfo = new MutipleNotifyInfo<NotifyItemInfo, long>() };
				int gained = 0;
				foreach (TradeItemInfo trade in req.MaterialList)
				{
					ItemInfo item = player.Items.FirstOrDefault(i => i.m_iUniqueID == trade.m_iItemUniqueID);
					if (item == null || item.m_iStack < trade.m_iAmount)
						return new EnhanceCardRes { iResultValue = Response_Result.err_Card_GradeMaterialNotEnough };
				}
				// Each unit of material costs the n_STRENGTHENMONEY of the STRENGTHEN_INFO row the
				// attribute's experience is in (the first whose n_EXPERIENCE_MAX reaches it, else the last),
				// capped at the last row the card's level reaches (CardItem.UpdateEnhanceInfo).
				int exp = req.EnhanceType == (byte)CardEnhanceType.ATK ? target.m_iAtkEnhanceExp : req.EnhanceType == (byte)CardEnhanceType.DEF ? target.m_iDefEnhanceExp : target.m_iHPEnhanceExp;
				List<Dictionary<string, string>> rows = Table(67).Values.ToList();
				Dictionary<string, string> row = rows.FirstOrDefault(r => Cell(r, "n_EXPERIENCE_MAX") >= exp) ?? rows.LastOrDefault();
				Dictionary<string, string> cap = rows.TakeWhile(r => Cell(r, "n_STRENGTHENLV") <= Level(target)).LastOrDefault();
				if (Cell(row, "n_EXPERIENCE_MAX") > Cell(cap, "n_EXPERIENCE_MAX"))
					row = cap;
				int cost = Cell(row, "n_STRENGTHENMONEY") * req.MaterialList.Sum(t => t.m_iAmount);
				if (player.Info.Gold < cost)
					return new EnhanceCardRes { iResultValue = Response_Result.err_EnhanceGoldNotEnough };
				AddGold(player, -cost, res);
				foreach (TradeItemInfo trade in req.MaterialList)
				{
					ItemInfo item = player.Items.First(i => i.m_iUniqueID == trade.m_iItemUniqueID);
					item.m_iStack -= trade.m_iAmount;
					gained += Cell(Row(51, item.m_iItemID), "n_STRENGTHEN_ITEM") * trade.m_iAmount;
					if (item.m_iStack > 0)
						res.ItemNotifyInfo.Add(item.m_iUniqueID, NotifyItemInfo.NotifyType.Stack, (long)item.m_iStack);
					else
					{
						player.Items.Remove(item);
						res.ItemNotifyInfo.Add(item.m_iUniqueID, NotifyItemInfo.NotifyType.Delete, 0L);
					}
				}
				res.CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>();
				switch ((CardEnhanceType)req.EnhanceType)
				{
					case CardEnhanceType.ATK:
						target.m_iAtkEnhanceExp += gained;
						res.CardNotifyInfo.Add(target.m_iUniqueID, NotifyCardInfo.NotifyType.AtkEnhanceExp, (long)target.m_iAtkEnhanceExp);
						break;
					case CardEnhanceType.DEF:
						target.m_iDefEnhanceExp += gained;
						res.CardNotifyInfo.Add(target.m_iUniqueID, NotifyCardInfo.NotifyType.DefEnhanceExp, (long)target.m_iDefEnhanceExp);
						break;
					default:
						target.m_iHPEnhanceExp += gained;
						res.CardNotifyInfo.Add(target.m_iUniqueID, NotifyCardInfo.NotifyType.HPEnhanceExp, (long)target.m_iHPEnhanceExp);
						break;
				}
				return res;
			});
			// The client reads success_Upgrade as a sale's success (CardModule.SellResultHandler).
			OnPlayer<SellCardReq>((player, req) => Sell(player, new List<long> { req.Target }, new SellCardRes()));
			OnPlayer<SellCardListReq>((player, req) => Sell(player, req.listCardSellList, new SellCardListRes()));
			OnPlayer<ChangePVPPartyReq>((player, req) =>
			{
				if (req.GroupIndex >= 5)
					return new ChangePVPPartyRes { iResultValue = Response_Result.err_House, GroupIndex = player.PvpParty };
				player.PvpParty = req.GroupIndex;
				return new ChangePVPPartyRes { iResultValue = Response_Result.success_House, GroupIndex = req.GroupIndex };
			});
			OnPlayer<GalleryDataReq>((player, req) => new GalleryDataRes
			{
				iResultValue = Response_Result.success_GalleryUpdate,
				m_GalleryList = FragmentsOf(player).Select(kv => new GalleryData { m_iGalleryID = kv.Key, m_iFragment = kv.Value }).ToList(),
				m_nUpdateTime = Now,
			});
			OnPlayer<GalleryMaterializeReq>((player, req) =>
			{
				Dictionary<int, short> owned = FragmentsOf(player);
				KeyValuePair<int, short> row;
				if (!galleryCards.TryGetValue(req.m_iGalleryID, out row))
					return new GalleryMaterializeRes { iResultValue = Response_Result.err_InvalidGalleryID };
				short have;
				owned.TryGetValue(req.m_iGalleryID, out have);
				if (have < row.Value)
					return new GalleryMaterializeRes { iResultValue = Response_Result.err_FragmentNotEnough, m_iGalleryID = req.m_iGalleryID, m_iRemainScrap = have };
				int cost = Cell(Row(76, req.m_iGalleryID), "n_MONEY");
				if (player.Info.Gold < cost)
					return new GalleryMaterializeRes { iResultValue = Response_Result.err_NotEnoughMoney, m_iGalleryID = req.m_iGalleryID, m_iRemainScrap = have };
				owned[req.m_iGalleryID] = (short)(have - row.Value);
				var card = new CardInfo { m_iUniqueID = nextUid++, m_iCardID = row.Key };
				player.Cards.Add(card);
				var res = new GalleryMaterializeRes
				{
					iResultValue = Response_Result.success_Materialize,
					m_iNewCardUniqueID = card.m_iUniqueID,
					m_iGalleryID = req.m_iGalleryID,
					m_iRemainScrap = owned[req.m_iGalleryID],
					CardNotifyInfo = new MutipleNotifyInfo<NotifyCardInfo, long>(),
				};
				res.CardNotifyInfo.Add(card.m_iUniqueID, NotifyCardInfo.NotifyType.Add, (long)card.m_iCardID);
				AddGold(player, -cost, res);
				return res;
			});
		}

		private static CardInfo FindCard(Player player, long uid)
		{
			return player.Cards.FirstOrDefault(c => c.m_iUniqueID == uid);
		}

		/// <summary>The player's cards of the list, other than the target; null if one is missing or none is given.</summary>
		private static List<CardInfo> Materials(Player player, long target, List<long> uids)
		{
			if (uids == null || uids.Count == 0 || uids.Contains(target))
				return null;
			List<CardInfo> cards = uids.Select(uid => FindCard(player, uid)).ToList();
			return cards.Contains(null) ? null : cards;
		}

		private static MutipleNotifyInfo<NotifyCardInfo, long> RemoveCards(Player player, List<CardInfo> cards)
		{
			var notify = new MutipleNotifyInfo<NotifyCardInfo, long>();
			foreach (CardInfo card in cards)
			{
				player.Cards.Remove(card);
				foreach (PartyInfo party in player.Parties)
					party.Members.Remove(card.m_iUniqueID);
				notify.Add(card.m_iUniqueID, NotifyCardInfo.NotifyType.Delete, 0L);
			}
			return notify;
		}

		/// <summary>
		/// The card's level as CardItem.Level counts it: the last LEVEL_DATA row, up to ROLE_MAX_LEVEL of
		/// its rank, whose n_ROLE_TOTALEXP its experience reaches.
		/// </summary>
		private static int Level(CardInfo card)
		{
			int level = 1;
			for (int i = 1; i <= Variable("ROLE_MAX_LEVEL" + System.Math.Max(card.m_iRare, (byte)1)) && Row(4, i) != null; i++)
			{
				if (card.m_iEXP < Cell(Row(4, i), "n_ROLE_TOTALEXP"))
					break;
				level = i;
			}
			return level;
		}

		/// <summary>Cards in a party are not sold; each pays its CARD_DATA n_SELL times its level (CardItem.Price).</summary>
		private static Response Sell(Player player, List<long> uids, GameServerRes res)
		{
			List<CardInfo> cards = uids == null ? null : uids.Select(uid => FindCard(player, uid)).ToList();
			if (cards == null || cards.Count == 0 || cards.Contains(null))
				res.iResultValue = Response_Result.err_Card_CardNotFound;
			else if (player.Parties.Any(p => p.Members.Any(uids.Contains)))
				res.iResultValue = Response_Result.err_Card_CardInParty;
			else
			{
				res.iResultValue = Response_Result.success_Upgrade;
				res.CardNotifyInfo = RemoveCards(player, cards);
				AddGold(player, cards.Sum(c => Cell(Row(2, c.m_iCardID), "n_SELL") * Level(c)), res);
			}
			return res;
		}

		private Dictionary<int, short> FragmentsOf(Player player)
		{
			Dictionary<int, short> owned;
			if (!fragments.TryGetValue(player, out owned))
				fragments[player] = owned = new Dictionary<int, short>(seedFragments);
			return owned;
		}
	}
}
