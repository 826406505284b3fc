// Stand-in for the game server: the stage battle, daily stage record, PVP and assist battle
// requests, answered from the in-memory state. The other players are the PVP rivals, ranked by
// score; a PVP start spends a challenge point. Friends join each other's assist battles. A stage's
// sudden events come with its pack, and its boss challenge resets the battle.
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Assist;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using DivinaMProtocol.PVP;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>A player's battle record: the stage and PVP rival in play, the day's plays and the assist battles.</summary>
		private class BattleRecord
		{
			public int Stage;
			public long Rival;
			public Dictionary<string, short> Played = new Dictionary<string, short>();
			public List<AssistBattle> Assists = new List<AssistBattle>();
		}

		/// <summary>PVP score a won match brings.</summary>
		private const int PVP_WIN_SCORE = 20;

		private readonly Dictionary<Player, BattleRecord> battles = new Dictionary<Player, BattleRecord>();

		private BattleRecord BattleOf(Player player)
		{
			BattleRecord record;
			if (!battles.TryGetValue(player, out record))
				battles[player] = record = new BattleRecord();
			return record;
		}

		/// <summary>1 + the players of a higher PVP score.</summary>
		private int PvpRank(Player player)
		{
			return 1 + byId.Values.Count(a => a.Player != null && a.Player.Pvp.score > player.Pvp.score);
		}

		/// <summary>The assist battles of the owner's record, if the owner is the player or a friend; else none.</summary>
		private List<AssistBattle> AssistsOf(Player player, long owner)
		{
			Player host = owner == player.Info.InviteCode || SocialOf(player.Info.InviteCode).Friends.Contains((int)owner) ? FindPlayer(owner) : null;
			return host != null ? BattleOf(host).Assists : new List<AssistBattle>();
		}

		/// <summary>The player's own assist battles and the friends' live ones (boss not beaten), each as a copy seen by the player (m_IamOwner).</summary>
		private List<AssistBattle> AssistList(Player player)
		{
			return new[] { player.Info.InviteCode }.Concat(SocialOf(player.Info.InviteCode).Friends)
				.SelectMany(owner => AssistsOf(player, owner)).Where(a => a.m_Owner == player.Info.InviteCode || a.m_ExpireTime > Now && a.m_RemainHP > 0)
				.Select(a => AssistSeenBy(player, a)).ToList();
		}

		/// <summary>A copy of the battle, m_IamOwner telling whether it is the player's.</summary>
		private static AssistBattle AssistSeenBy(Player player, AssistBattle a)
		{
			return new AssistBattle { m_Owner = a.m_Owner, m_ID = a.m_ID, m_Level = a.m_Level, m_RemainHP = a.m_RemainHP, m_ExpireTime = a.m_ExpireTime, m_RequiredHelp = a.m_RequiredHelp, m_IamOwner = a.m_Owner == player.Info.InviteCode };
		}

		/// <summary>A value grown from its level 1 value toward max by the level, as AssistModule.CalculateMobData grows the boss's stats.</summary>
		private static int Grown(int from, int max, float curve, int level, int maxLevel)
		{
			return from + (int)((max - from) * System.Math.Pow((float)(level - 1) / (float)(maxLevel - 1), curve));
		}

		/// <summary>The cards of the player's PVP party, leader first.</summary>
		private static List<CardInfo> PvpParty(Player player)
		{
			PartyInfo party = player.Parties.FirstOrDefault(p => p.PartyGroup == player.PvpParty) ?? player.Parties[0];
			return party.Members.Select(uid => player.Cards.FirstOrDefault(c => c.m_iUniqueID == uid)).Where(c => c != null).ToList();
		}

		/// <summary>
		/// The stage's scenes (STAGE n_SCENE_ID_1..6), each with its mobs: one per born point of the
		/// SCENE row (n_MOB_BORN1..6), taking the scene's mobs (n_MOB_ID_1..3) in turn.
		/// </summary>
		private static Dictionary<string, SceneDisplayPack> StageScenes(int stage)
		{
			var scenes = new Dictionary<string, SceneDisplayPack>();
			Dictionary<string, string> stageRow = Row(9, stage);
			for (int i = 1; i <= 6; i++)
			{
				int scene = Cell(stageRow, "n_SCENE_ID_" + i);
				Dictionary<string, string> sceneRow = scene > 0 ? Row(7, scene) : null;
				if (sceneRow == null)
					continue;
				List<int> mobs = new[] { 1, 2, 3 }.Select(m => Cell(sceneRow, "n_MOB_ID_" + m)).Where(id => id > 0).ToList();
				var pack = new SceneDisplayPack { m_iSceneID = scene };
				for (int born = 1; born <= 6 && mobs.Count > 0; born++)
					if (Cell(sceneRow, "n_MOB_BORN" + born) > 0)
						pack.listMobID.Add(mobs[pack.listMobID.Count % mobs.Count]);
				scenes[scene.ToString()] = pack;
			}
			return scenes;
		}

		/// <summary>The stage's sudden events (STAGE s_SUDDEN_ID: SUDDEN full ids split by ';'); null for none.</summary>
		private static List<int> StageEvents(int stage)
		{
			string ids;
			return Row(9, stage) != null && Row(9, stage).TryGetValue("s_SUDDEN_ID", out ids) && ids.Length > 0 ? ids.Split(';').Select(int.Parse).ToList() : null;
		}

		/// <summary>The stage's pack: its scenes with their mobs and its sudden events.</summary>
		private static StageDisplayPack StagePack(int stage, byte group = 0)
		{
			return new StageDisplayPack { m_iStageID = stage, m_SelectGroupIndex = group, dicSceneTreasure = StageScenes(stage), m_listSuddenEvent = StageEvents(stage) };
		}

		/// <summary>
		/// The AP the stage's start spends, as StageItem.CalculateCost shows it: STAGE n_COST less the percent of
		/// the AP bonus (type 3) on the area (AREA s_SCENARIO_ID) of the stage's scene (SCENEARIO s_STAGE_ID) and,
		/// with such a bonus, the VIP APDecrease of the level the player's Consumption reaches; at least 1.
		/// </summary>
		private int StageCost(Player player, int stage)
		{
			int cost = Cell(Row(9, stage), "n_COST");
			int scene = Table(22).Where(s => s.Value["s_STAGE_ID"].Split(';').Any(id => int.Parse(id) % 100000 == stage)).Select(s => s.Key).FirstOrDefault();
			int area = Table(10).Where(a => scene > 0 && a.Value["s_SCENARIO_ID"].Split(';').Any(id => int.Parse(id) % 100000 == scene)).Select(a => a.Key).FirstOrDefault();
			int discount = seed.bonusAreas.Where(b => b.m_iBonusAreaID == area && b.m_iBonusType == 3).Select(b => b.m_iBonusValue).LastOrDefault();
			if (discount == 0)
				return cost;
			discount += Cell(Vip(VIPFunction.APDecrease), "n_VIP" + VipLevel(player));
			return System.Math.Max((int)System.Math.Floor(cost * (100f - discount) / 100f), 1);
		}

		/// <summary>The VIP table's (54) row of a perk, one column per level.</summary>
		private static Dictionary<string, string> Vip(VIPFunction function)
		{
			return Table(54).Values.FirstOrDefault(r => Cell(r, "n_TYPE") == (int)function);
		}

		/// <summary>The VIP level the player's Consumption reaches, as VIPUtility.GetLevel climbs the DiamondNum row.</summary>
		private static int VipLevel(Player player)
		{
			Dictionary<string, string> diamonds = Vip(VIPFunction.DiamondNum);
			return Enumerable.Range(0, 11).TakeWhile(i => player.Info.Consumption >= Cell(diamonds, "n_VIP" + i)).LastOrDefault();
		}

		partial void RegisterBattleHandlers()
		{
			// A stage not shipped, or whose condition (STAGE n_CONDITION_ID, the progress it opens at)
			// is not reached, is refused, but for an activity stage (STAGE n_TYPE); else the stage is
			// entered and counted, and its pack sent. The start spends the stage's cost (StageCost) of
			// the AP, which come back one per AP_RESTORATION seconds up to the level's n_MAX_ACT, as
			// PlayerInfoPanel.UpdateAP counts them; spent from full, the update time starts now. Too
			// few AP are refused.
			OnPlayer<BattleStartReq>((player, req) =>
			{
				int stage = req.m_iStage % 100000;
				if (Row(9, stage) == null || Cell(Row(9, stage), "n_TYPE") != (int)StageType.ACTIVITY && Cell(Row(9, stage), "n_CONDITION_ID") > player.Info.Progress)
					return new BattleStartRes { iResultValue = Response_Result.err_Progress_Invalid };
				PlayerInfo info = player.Info;
				int max = Cell(Row(4, PlayerLevel(info.Exp)), "n_MAX_ACT"), restore = Variable("AP_RESTORATION");
				int back = info.ActionPoint < max ? (Now - info.ActionUpdateTime) / restore : 0;
				int ap = back > 0 ? System.Math.Min(info.ActionPoint + back, max) : info.ActionPoint, cost = StageCost(player, stage);
				if (ap < cost)
					return new BattleStartRes { iResultValue = Response_Result.err_AP_Inadequate };
				BattleRecord record = BattleOf(player);
				record.Stage = stage;
				short played;
				record.Played.TryGetValue(stage.ToString(), out played);
				record.Played[stage.ToString()] = (short)(played + 1);
				var res = new BattleStartRes
				{
					iResultValue = Response_Result.success_EnterBattleScene,
					m_Pack = StagePack(stage, req.m_SelectGroupIndex),
					m_iComradeIdentify = req.m_iComradeIdentify,
				};
				int time = ap >= max ? Now : info.ActionUpdateTime + back * restore;
				if (time != info.ActionUpdateTime)
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.ActionUpdateTime, info.ActionUpdateTime = time);
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.ActionPoint, info.ActionPoint = (short)(ap - cost));
				return res;
			});
			// Sent encrypted: the stage in play counts as won and gives its experience and gold (STAGE
			// n_EXP, n_MONEY); a first clear (not of an activity or survival stage) moves the progress and
			// finds the player's assist battle: the assist activity's boss at its level (MOB_DATA n_LEVEL),
			// its HP grown toward m_iMaxHP as AssistModule.CalculateMobData grows it. A survival end's
			// m_survivalPoint is in the encrypted body, so no SurvivalPoint is told.
			OnPlayer<BattleEndReq>((player, req) =>
			{
				BattleRecord record = BattleOf(player);
				if (record.Stage == 0)
					return new BattleEndRes { iResultValue = Response_Result.err_Progress_Invalid };
				var res = new BattleEndRes { iResultValue = Response_Result.success_RemoveReward, m_iStageID = record.Stage };
				Dictionary<string, string> stageRow = Row(9, record.Stage);
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.EXP, player.Info.Exp += Cell(stageRow, "n_EXP"));
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.Gold, player.Info.Gold += Cell(stageRow, "n_MONEY"));
				int type = Cell(stageRow, "n_TYPE");
				if (type != (int)StageType.ACTIVITY && type != (int)StageType.SURVIVAL && record.Stage > player.Info.Progress)
				{
					player.Info.Progress = record.Stage;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.Progress, record.Stage);
					AssistActivityData assist = AssistActivities.FirstOrDefault();
					if (assist != null && !record.Assists.Any(a => a.m_IamOwner))
					{
						Dictionary<string, string> boss = Row(1, assist.m_iBossID);
						int level = Cell(boss, "n_LEVEL"), hp = Grown(Cell(boss, "n_HP"), assist.m_iMaxHP, assist.m_fHPCurve, level, assist.m_iMaxLevel);
						res.m_AssistBattle = new AssistBattle { m_Owner = player.Info.InviteCode, m_ID = assist.m_iAssistID, m_Level = level, m_RemainHP = hp, m_ExpireTime = Now + 3600, m_IamOwner = true };
						record.Assists.Add(res.m_AssistBattle);
					}
				}
				record.Stage = 0;
				return res;
			});
			// A sudden event of the stage in play (a boss challenge) resets the battle: the stage's pack
			// with the event's boss (SUDDEN n_VALUE_1) as its scenes' boss; another event is refused.
			OnPlayer<SuddenEventResetBattleReq>((player, req) =>
			{
				StageDisplayPack pack = StagePack(BattleOf(player).Stage);
				if (pack.m_listSuddenEvent == null || !pack.m_listSuddenEvent.Contains(req.m_suddenEventID))
					return new SuddenEventResetBattleRes { iResultValue = Response_Result.err_EventNotExist, m_suddenEventID = req.m_suddenEventID };
				int boss = Cell(Row(23, req.m_suddenEventID), "n_VALUE_1");
				foreach (SceneDisplayPack scene in pack.dicSceneTreasure.Values)
					scene.m_iBossID = boss;
				return new SuddenEventResetBattleRes { iResultValue = Response_Result.success_SuddenEvent, m_Pack = pack, m_suddenEventID = req.m_suddenEventID };
			});
			OnPlayer<DailyStageRecordReq>((player, req) => new DailyStageRecordRes
			{
				dicStageRecord = new Dictionary<string, short>(BattleOf(player).Played),
			});
			// The other players, each with its PVP party's leader, known by invite code.
			OnPlayer<PVPMatchReq>((player, req) => new PVPMatchRes
			{
				iResultValue = Response_Result.success_MatchList,
				m_listRival = byId.Values.Select(a => a.Player).Where(p => p != null && p != player).Select(p => new RivalInfo
				{
					name = p.Info.Name,
					exp = p.Info.Exp,
					score = p.Pvp.score,
					totalWin = p.Pvp.TotalWin,
					leaderCard = PvpParty(p).FirstOrDefault(),
					Identify = p.Info.InviteCode,
				}).ToList(),
			});
			// A player's rival answers with its PVP party; any other positive rival with the player's
			// own cards, led by the last. A start spends a challenge point; points come back one per
			// PVP_POINTRESTORE seconds up to PVP_NUMBER, as PlayerDataModule counts them, and spent
			// from full, the update time starts now.
			OnPlayer<PVPStartReq>((player, req) =>
			{
				if (req.m_rivalIdentify <= 0)
					return new PVPStartRes { iResultValue = Response_Result.err_InvalidRival, m_rivalIdentify = req.m_rivalIdentify };
				PlayerPVPInfo pvp = player.Pvp;
				int max = Variable("PVP_NUMBER"), restore = Variable("PVP_POINTRESTORE");
				int back = pvp.challengePoint < max ? (Now - pvp.challengeUpdateTime) / restore : 0;
				if (back > 0)
				{
					pvp.challengePoint = (short)System.Math.Min(pvp.challengePoint + back, max);
					pvp.challengeUpdateTime += back * restore;
				}
				if (pvp.challengePoint <= 0)
					return new PVPStartRes { iResultValue = Response_Result.err_ChallengePointNotEnough, m_rivalIdentify = req.m_rivalIdentify };
				if (pvp.challengePoint >= max)
					pvp.challengeUpdateTime = Now;
				pvp.challengePoint--;
				BattleOf(player).Rival = req.m_rivalIdentify;
				Player rival = FindPlayer(req.m_rivalIdentify);
				List<CardInfo> cards = rival != null ? PvpParty(rival) : player.Cards;
				var res = new PVPStartRes
				{
					iResultValue = Response_Result.success_PermitPVPStart,
					m_rivalIdentify = req.m_rivalIdentify,
					m_rivalBag = new CardBag { Cards = cards },
					m_leaderIdentify = rival != null ? cards[0].m_iUniqueID : cards[cards.Count - 1].m_iUniqueID,
				};
				NotifyChallenge(res, pvp);
				return res;
			});
			// Sent encrypted: the match against the rival of the last PVPStart counts as won.
			OnPlayer<PVPEndReq>((player, req) =>
			{
				BattleRecord record = BattleOf(player);
				if (record.Rival == 0)
					return new PVPEndRes { iResultValue = Response_Result.err_InvalidRival };
				record.Rival = 0;
				AchievementsToday(player);
				PlayerPVPInfo pvp = player.Pvp;
				var res = new PVPEndRes { PlayerPVPNotifyInfo = new NotifyPlayPVPInfo() };
				res.PlayerPVPNotifyInfo.Add(NotifyPlayPVPInfo.NotifyType.Score, pvp.score += PVP_WIN_SCORE);
				res.PlayerPVPNotifyInfo.Add(NotifyPlayPVPInfo.NotifyType.TotalWin, ++pvp.TotalWin);
				res.PlayerPVPNotifyInfo.Add(NotifyPlayPVPInfo.NotifyType.DailyWin, ++pvp.DailyWin);
				return res;
			});
			OnPlayer<MyPVPRankReq>((player, req) => new MyPVPRankRes
			{
				iResultValue = Response_Result.success_MatchList,
				mMyRank = PvpRank(player),
			});
			// Every player, highest score first, each ranked as MyPVPRankReq ranks the player.
			OnPlayer<PVPRankListReq>((player, req) => new PVPRankListRes
			{
				iResultValue = Response_Result.success_MatchList,
				m_listPVPRank = byId.Values.Select(a => a.Player).Where(p => p != null).OrderByDescending(p => p.Pvp.score)
					.Select(p => new PVPRankInfo { name = p.Info.Name, score = p.Pvp.score, rank = PvpRank(p), totalWin = p.Pvp.TotalWin }).ToList(),
			});
			// The reward ranges of the PVP_RANK_REWARD rows (ranks n_RANK_LIMIT to n_RANK_MAX), each reward one of
			// the MAIL rows the range links (n_TYPE, n_VALUE1, n_VALUE2), as the rank reward screen lists them.
			OnPlayer<PVPRankRewardReq>((player, req) => new PVPRankRewardRes
			{
				listPVPRankRewardDBData = Table(34).Values.Select(r => new PVPRankRewardData
				{
					m_MailContextID = Cell(r, "n_LINKMAIL_1"),
					m_RankMin = (short)Cell(r, "n_RANK_LIMIT"),
					m_RankMax = (short)Cell(r, "n_RANK_MAX"),
					listReward = Enumerable.Range(1, 3).Select(k => Row(56, Cell(r, "n_LINKMAIL_" + k))).Where(m => m != null)
						.Select(m => new PVPRankRewardDetail { m_RewardType = (short)Cell(m, "n_TYPE"), m_RewardID = Cell(m, "n_VALUE1"), m_RewardNum = (short)Cell(m, "n_VALUE2") }).ToList(),
				}).ToList(),
			});
			OnPlayer<AssistBattleListReq>((player, req) => new AssistBattleListRes { listAssistBattle = AssistList(player) });
			OnPlayer<AssistBattleGiveupReq>((player, req) => new AssistBattleGiveupRes
			{
				iResultValue = BattleOf(player).Assists.RemoveAll(a => a.m_IamOwner) > 0 ? Response_Result.success_Giveup : Response_Result.err_AssistBattle_BattleNotExist,
			});
			// The dealt HP comes off the boss, in its owner's record; a boss brought to 0 is beaten: the battle ends
			// for the friends and stays, at 0, in its owner's list until the owner retrieves the finder points.
			OnPlayer<AssistBattleEndReq>((player, req) =>
			{
				List<AssistBattle> assists = AssistsOf(player, req.m_AssistOwner);
				AssistBattle battle = assists.FirstOrDefault(a => a.m_Owner == req.m_AssistOwner);
				if (battle == null)
					return new AssistBattleEndRes { iResultValue = Response_Result.err_AssistBattle_BattleNotExist, m_AssistOwner = req.m_AssistOwner };
				int dealt = System.Math.Min(System.Math.Max(req.m_DealHP, 0), battle.m_RemainHP);
				battle.m_RemainHP -= dealt;
				return new AssistBattleEndRes
				{
					iResultValue = Response_Result.success_AssistBattleEnd,
					m_AssistOwner = req.m_AssistOwner,
					m_AssistBattle = battle.m_RemainHP > 0 || battle.m_Owner == player.Info.InviteCode ? AssistSeenBy(player, battle) : null,
					m_bWin = battle.m_RemainHP == 0,
					m_iDamagePoint = dealt,
				};
			});
			// Help asked of friends marks the player's own battle m_RequiredHelp, as it shows in the friends' lists.
			OnPlayer<AssistBattleHelpReq>((player, req) =>
			{
				AssistBattle mine = BattleOf(player).Assists.FirstOrDefault(a => a.m_IamOwner);
				var res = new AssistBattleHelpRes { iResultValue = Response_Result.success_HelpSent };
				if (mine == null)
					res.iResultValue = Response_Result.err_AssistHelp_BattleNotExist;
				else if (req.listRequireAssister.Any(f => !SocialOf(player.Info.InviteCode).Friends.Contains((int)f)))
					res.iResultValue = Response_Result.err_AssistHelp_InvalidAssister;
				else
					mine.m_RequiredHelp = true;
				return res;
			});
			// The owner's beaten battle gives the finder's CoordinationPoint: the activity's m_iPoint grown toward
			// m_iMaxPoint by the battle's level (m_fPointCurve), as the boss's HP is grown; the battle then goes.
			OnPlayer<AssistBattleFinderRetrieveReq>((player, req) =>
			{
				AssistBattle mine = BattleOf(player).Assists.FirstOrDefault(a => a.m_IamOwner);
				AssistActivityData assist = mine == null ? null : AssistActivities.FirstOrDefault(a => a.m_iAssistID == mine.m_ID);
				var res = new AssistBattleFinderRetrieveRes { iResultValue = Response_Result.success_FinderRetrieve };
				if (assist == null)
					res.iResultValue = Response_Result.err_AssistRetrieve_BattleNotExist;
				else if (mine.m_RemainHP > 0)
					res.iResultValue = Response_Result.err_AssistRetrieve_NotFinishedYet;
				else
				{
					BattleOf(player).Assists.Remove(mine);
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.CoordinationPoint,
						player.Info.CoordinationPoint += Grown(assist.m_iPoint, assist.m_iMaxPoint, assist.m_fPointCurve, mine.m_Level, assist.m_iMaxLevel));
				}
				return res;
			});
			OnPlayer<AssistBattleStartReq>((player, req) =>
			{
				AssistBattle battle = AssistsOf(player, req.m_AssistOwner).FirstOrDefault(a => a.m_Owner == req.m_AssistOwner);
				var res = new AssistBattleStartRes { m_AssistOwner = req.m_AssistOwner, m_iComradeIdentify = req.m_iComradeIdentify };
				res.iResultValue = battle == null ? Response_Result.err_AssistBattle_BattleNotExist
					: battle.m_RemainHP <= 0 ? Response_Result.err_AssistRetrieve_BossDead
					: Response_Result.success_AssistBattleStart;
				return res;
			});
		}
	}
}
