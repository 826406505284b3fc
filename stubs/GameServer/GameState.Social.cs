// Stand-in for the game server: the friend (with invite code, agent card, login time), achievement,
// activity and activity quest requests, answered from the in-memory state (players are known by
// their invite code). Achievements are checked with the protocol's own AchievementUtility against
// the player's state and counters, and a claim's reward goes back as player notify info.
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Achievement;
using DivinaMProtocol.ActivityQuest;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using DivinaMProtocol.Friend;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>A player's friends, applications, pending friend notices, achievements and achievement counters (by count group), and the day they hold.</summary>
		public class Social
		{
			public List<int> Friends = new List<int>();
			public List<int> Applies = new List<int>();
			public List<int> Confirmed = new List<int>();
			public List<int> Deleted = new List<int>();
			public Dictionary<string, AchievementInfo> Achievements = new Dictionary<string, AchievementInfo>();
			public Dictionary<string, int> Counters = new Dictionary<string, int>();
			public DateTime Day;
		}

		private readonly Dictionary<int, Social> socials = new Dictionary<int, Social>();

		/// <summary>Activities on now and recently, as ActivityListReq answers them.</summary>
		public readonly List<ActivityData> Activities = new List<ActivityData>();
		public readonly List<ActivityData> RecentActivities = new List<ActivityData>();
		public readonly List<ActivityQuestData> ActivityQuests = new List<ActivityQuestData>();
		/// <summary>Assist activities on now, seeded from Data/seed.json.</summary>
		public readonly List<AssistActivityData> AssistActivities = new List<AssistActivityData>();

		public Social SocialOf(int inviteCode)
		{
			lock (sync)
			{
				Social s;
				if (!socials.TryGetValue(inviteCode, out s))
					socials.Add(inviteCode, s = new Social());
				return s;
			}
		}

		public Player FindPlayer(long inviteCode)
		{
			return byId.Values.Select(a => a.Player).FirstOrDefault(p => p != null && p.Info.InviteCode == inviteCode);
		}

		private List<AdventurerInfo> Adventurers(IEnumerable<int> codes)
		{
			return codes.Select(c => FindPlayer(c)).Where(p => p != null).Select(p => Adventurer(p)).ToList();
		}

		/// <summary>The player as others see it, with its agent card (else the leader of party 0) and the level its experience reaches.</summary>
		private static AdventurerInfo Adventurer(Player p)
		{
			PartyInfo party = p.Parties.FirstOrDefault(g => g.PartyGroup == 0);
			long leader = p.Info.AgentUID != 0 ? p.Info.AgentUID : party != null && party.Members.Count > 0 ? party.Members[0] : 0;
			return new AdventurerInfo
			{
				m_nPlayerID = p.Info.InviteCode,
				m_nInviteCode = p.Info.InviteCode,
				m_sPlayerName = p.Info.Name,
				m_nLastLoginTime = p.Info.LastLoginTime,
				m_nPlayerLevel = PlayerLevel(p.Info.Exp),
				m_leaderCardInfo = p.Cards.FirstOrDefault(c => c.m_iUniqueID == leader) ?? new CardInfo(),
			};
		}

		/// <summary>The highest LEVEL_DATA row whose total experience the given experience reaches.</summary>
		private static int PlayerLevel(int exp)
		{
			return Table(4).Where(r => Cell(r.Value, "n_TOTALEXP") <= exp).Select(r => r.Key).DefaultIfEmpty(1).Max();
		}

		/// <summary>
		/// The player's status of an ACHIEVEMENT row: what the server holds, else its conditions
		/// checked by AchievementUtility against the player's state (the prerequisite must be claimed).
		/// </summary>
		private AchievementUtility.AchievementStatus AchievementStatus(Player player, int id, Dictionary<string, string> row)
		{
			Dictionary<string, AchievementInfo> held = AchievementsToday(player);
			var data = new AchievementCacheData
			{
				ID = id,
				m_AchievementType = (short)Cell(row, "n_CONDITION_TYPE"),
				m_Preposition = Cell(row, "n_PREPOSITION"),
				m_Count = Cell(row, "n_COUNT"),
				m_CountID = Cell(row, "n_COUNT_GROUP"),
			};
			for (short i = 1; i <= AchievementUtility.MAX_CONDITION; i++)
				if (Cell(row, "n_MUSTBE_" + i) != 0)
					data.listCondition.Add(new AchievementCondition { m_Index = i, m_Condition = (short)Cell(row, "n_MUSTBE_" + i), m_Value = Cell(row, "n_VALUE_" + i) });
			AchievementInfo pre;
			if (data.m_Preposition != 0 && !(held.TryGetValue(data.m_Preposition.ToString(), out pre) && pre.m_iStatus == (short)AchievementUtility.AchievementStatus.Got))
				return AchievementUtility.AchievementStatus.Unfit;
			var checker = new AchievementChecker
			{
				playerInfo = player.Info,
				playerPVPInfo = player.Pvp,
				dicAchievedAchievement = held,
				dicAchievementCounter = SocialOf(player.Info.InviteCode).Counters,
				stageType = data.listCondition.Count > 0 ? Cell(Row(9, data.listCondition[0].m_Value), "n_TYPE") : 0,
				playerLevel = PlayerLevel(player.Info.Exp),
				currentTime = DateTime.Now,
				vipLevel = VipLevel(player),
				pvpGrade = Table(20).Where(r => Cell(r.Value, "n_RANKPOINT") <= player.Pvp.score).Select(r => r.Key).DefaultIfEmpty(1).Max(),
			};
			return AchievementUtility.IsAchieved(data, checker);
		}

		/// <summary>
		/// The player's achievements; on a new day the daily ones (n_RESET DailyReset) are dropped and
		/// the day's PVP wins start again, as the client's PassDay drops and zeroes them.
		/// </summary>
		private Dictionary<string, AchievementInfo> AchievementsToday(Player player)
		{
			Social social = SocialOf(player.Info.InviteCode);
			if (social.Day != DateTime.Now.Date)
			{
				social.Day = DateTime.Now.Date;
				foreach (string id in social.Achievements.Keys.Where(id => Cell(Row(19, int.Parse(id)), "n_RESET") == (int)AchievementResetType.DailyReset).ToList())
					social.Achievements.Remove(id);
				player.Pvp.DailyWin = 0;
			}
			return social.Achievements;
		}

		/// <summary>
		/// Claims an achievement the player has reached: it is marked Got and its reward given (Grant),
		/// both told in res; a reward of a kind Grant doesn't keep is refused.
		/// </summary>
		private Response_Result ClaimAchievement(Player player, int id, GameServerRes res)
		{
			Dictionary<string, string> row = Row(19, id);
			if (row == null)
				return Response_Result.err_AchievementNotExist;
			AchievementUtility.AchievementStatus status = AchievementStatus(player, id, row);
			if (status == AchievementUtility.AchievementStatus.Got)
				return Response_Result.err_AchievementAlreadyFinished;
			if (status != AchievementUtility.AchievementStatus.Ready)
				return Response_Result.err_DoNotFinishrequireAchievement;
			var type = (ExchangeType)Cell(row, "n_ITEMTYPE");
			if (type != ExchangeType.None && !Grant(player, type, Cell(row, "n_QUANTITY"), Cell(row, "n_QUANTITY2"), res))
				return Response_Result.err_ExchangeRewardFail;
			Dictionary<string, AchievementInfo> held = SocialOf(player.Info.InviteCode).Achievements;
			if (res.AchievementNotifyInfo == null)
				res.AchievementNotifyInfo = new MutipleNotifyInfo<NotifyAchievementInfo, int>();
			if (!held.ContainsKey(id.ToString()))
			{
				held[id.ToString()] = new AchievementInfo { m_iAchievementID = id };
				res.AchievementNotifyInfo.Add(id, NotifyAchievementInfo.NotifyType.INSERT, id);
			}
			held[id.ToString()].m_iStatus = (short)AchievementUtility.AchievementStatus.Got;
			res.AchievementNotifyInfo.Add(id, NotifyAchievementInfo.NotifyType.UPDATE, (int)AchievementUtility.AchievementStatus.Got);
			return Response_Result.success_AchievementClaim;
		}

		/// <summary>
		/// A login raises the count groups of the ACHIEVEMENT rows counting logins (n_CONDITION_TYPE
		/// Login_Accumulation), each told as AchievementModule reads a counter.
		/// </summary>
		private void CountLogin(Player player, GameServerRes res)
		{
			Dictionary<string, int> counters = SocialOf(player.Info.InviteCode).Counters;
			res.AchievementCounterNotifyInfo = new MutipleNotifyInfo<NotifyAchievementCounter, int>();
			foreach (int group in Table(19).Values.Where(r => Cell(r, "n_CONDITION_TYPE") == (int)AchievementType.Login_Accumulation).Select(r => Cell(r, "n_COUNT_GROUP")).Distinct())
			{
				int count;
				counters.TryGetValue(group.ToString(), out count);
				counters[group.ToString()] = ++count;
				res.AchievementCounterNotifyInfo.Add(group, NotifyAchievementCounter.NotifyType.INSERT, group);
				res.AchievementCounterNotifyInfo.Add(group, NotifyAchievementCounter.NotifyType.UPDATE, count);
			}
		}

		/// <summary>
		/// The player's first login (or login time update) of a server day counts a day of
		/// attendance, of continuous login (back to 1 after a missed day) and of accumulated login,
		/// and, while the player's VIP level is in a VIP_Attendance row's range (slots 3 and 4), of VIP
		/// attendance, each told; the first login of a month sets both attendance counts back to 1.
		/// The login time is kept either way.
		/// </summary>
		private static void CountLoginDay(Player player, GameServerRes res)
		{
			PlayerInfo info = player.Info;
			DateTime last = DateTimeOffset.FromUnixTimeSeconds(info.LastLoginTime).LocalDateTime.Date;
			info.LastLoginTime = Now;
			if (last >= DateTime.Today)
				return;
			bool newMonth = last < DateTime.Today.AddDays(1 - DateTime.Today.Day);
			int vip = VipLevel(player);
			info.ContinuousLogin = (short)(last == DateTime.Today.AddDays(-1) ? info.ContinuousLogin + 1 : 1);
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.ContinuousLogin, info.ContinuousLogin);
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.AccumulateLogin, ++info.AccumulateLogin);
			NotifyPlayer(res, NotifyPlayInfo.NotifyType.AttendanceCount, info.AttendanceCount = (byte)(newMonth ? 1 : info.AttendanceCount + 1));
			if (newMonth || Table(19).Values.Any(r => Cell(r, "n_CONDITION_TYPE") == (int)AchievementType.VIP_Attendance && Cell(r, "n_VALUE_3") <= vip && vip <= Cell(r, "n_VALUE_4")))
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.VIPAttendanceCount, info.VIPAttendanceCount = (byte)(newMonth ? 1 : info.VIPAttendanceCount + 1));
		}

		partial void RegisterSocialHandlers()
		{
			OnPlayer<FriendListReq>((player, req) => new FriendListRes
			{
				iResultValue = Response_Result.success_SocialFriendList,
				m_FriendList = Adventurers(SocialOf(player.Info.InviteCode).Friends),
			});
			OnPlayer<FriendApplyListReq>((player, req) => new FriendApplyListRes
			{
				iResultValue = Response_Result.success_SocialFriendStatus,
				m_FriendApplyList = Adventurers(SocialOf(player.Info.InviteCode).Applies),
			});
			OnPlayer<AdventurerListReq>((player, req) => new AdventurerListRes
			{
				iResultValue = Response_Result.success_ComradeSelectList,
				m_AdventurerList = byId.Values.Select(a => a.Player).Where(p => p != null && p != player).Select(p => Adventurer(p)).ToList(),
			});
			OnPlayer<SearchPlayerReq>((player, req) =>
			{
				Player found = FindPlayer(req.m_nSearchInviteCode);
				return new SearchPlayerRes
				{
					iResultValue = found != null ? Response_Result.success_SocialPlayerExist : Response_Result.err_SocialPlayerNonExistent,
					m_AdventurerInfo = found != null ? Adventurer(found) : null,
				};
			});
			OnPlayer<BeFriendReq>((player, req) =>
			{
				int me = player.Info.InviteCode;
				Player target = FindPlayer(req.m_nTargetInviteCode);
				Response_Result result = Response_Result.success_SocialBeFriend;
				if (target == null)
					result = Response_Result.err_SocialPlayerNonExistent;
				else if (target == player)
					result = Response_Result.err_SocialSelf;
				else if (SocialOf(me).Friends.Contains(target.Info.InviteCode))
					result = Response_Result.err_SocialPlayerIsFriend;
				else if (SocialOf(target.Info.InviteCode).Applies.Contains(me))
					result = Response_Result.err_SocialAlreadyApply;
				else
					SocialOf(target.Info.InviteCode).Applies.Add(me);
				return new BeFriendRes { iResultValue = result };
			});
			OnPlayer<ConfirmFriendApplyReq>((player, req) =>
			{
				Social mine = SocialOf(player.Info.InviteCode);
				int other = (int)req.m_nPlayerID;
				if (!mine.Applies.Remove(other))
					return new ConfirmFriendApplyRes { iResultValue = Response_Result.err_SocialNoApply };
				mine.Friends.Add(other);
				SocialOf(other).Friends.Add(player.Info.InviteCode);
				SocialOf(other).Confirmed.Add(player.Info.InviteCode);
				return new ConfirmFriendApplyRes { iResultValue = Response_Result.success_SocialConfirmFriendApply };
			});
			OnPlayer<RejectFriendApplyReq>((player, req) => new RejectFriendApplyRes
			{
				iResultValue = SocialOf(player.Info.InviteCode).Applies.Remove((int)req.m_nPlayerID)
					? Response_Result.success_SocialRejectFriendApply : Response_Result.err_SocialRejectFriend,
				m_nPlayerID = req.m_nPlayerID,
			});
			OnPlayer<DeleteFriendReq>((player, req) =>
			{
				int other = (int)req.m_nPlayerID;
				if (!SocialOf(player.Info.InviteCode).Friends.Remove(other))
					return new DeleteFriendRes { iResultValue = Response_Result.err_SocialDelereFriend };
				SocialOf(other).Friends.Remove(player.Info.InviteCode);
				SocialOf(other).Deleted.Add(player.Info.InviteCode);
				return new DeleteFriendRes { iResultValue = Response_Result.success_SocialDeleteFriend };
			});
			// An invite code sets the player's inviter once (another player's code) and counts one more invited for the inviter.
			OnPlayer<SetInviterReq>((player, req) =>
			{
				Player inviter = FindPlayer(req.m_nInviteCode);
				var res = new SetInviterRes { iResultValue = Response_Result.success_SocialSetInviter };
				if (player.Info.InviterID != 0)
					res.iResultValue = Response_Result.err_InviterAlreadySetted;
				else if (inviter == null || inviter == player)
					res.iResultValue = Response_Result.err_SocialSetInviter;
				else
				{
					inviter.Info.InvitedNumber++;
					NotifyPlayer(res, NotifyPlayInfo.NotifyType.InviterID, player.Info.InviterID = inviter.Info.InviteCode);
				}
				return res;
			});
			// One of the player's cards becomes the agent that others' friend and comrade lists show for the player.
			OnPlayer<SetPlayerAgentReq>((player, req) =>
			{
				if (FindCard(player, req.m_iAgentIdentify) == null)
					return new SetPlayerAgentRes { iResultValue = Response_Result.err_NotExistAgent };
				var res = new SetPlayerAgentRes { iResultValue = Response_Result.success_SetAgent };
				NotifyPlayer(res, NotifyPlayInfo.NotifyType.AgentIdentify, player.Info.AgentUID = req.m_iAgentIdentify);
				return res;
			});
			// The player's last login time, which friends see; the client sends it on a new day.
			OnPlayer<UpdateMyLastLoginTimeReq>((player, req) =>
			{
				var res = new UpdateMyLastLoginTimeRes();
				CountLoginDay(player, res);
				return res;
			});
			OnPlayer<GetMyFriendNotifyReq>((player, req) =>
			{
				Social mine = SocialOf(player.Info.InviteCode);
				var res = new GetMyFriendNotifyRes
				{
					iResultValue = Response_Result.success_SocialFriendStatus,
					m_BeConfirmedFriendlist = Adventurers(mine.Confirmed),
					m_BeDeletedFriendIDlist = mine.Deleted.Select(c => (long)c).ToList(),
				};
				mine.Confirmed.Clear();
				mine.Deleted.Clear();
				return res;
			});

			OnPlayer<AchievementListReq>((player, req) => new AchievementListRes
			{
				dicAchievement = new Dictionary<string, AchievementInfo>(AchievementsToday(player)),
			});
			OnPlayer<AchievementClaimReq>((player, req) =>
			{
				var res = new AchievementClaimRes();
				res.iResultValue = ClaimAchievement(player, req.m_iAchievementID, res);
				return res;
			});
			// A commission (n_CONDITION_TYPE COMMISSION, COMMISSION2) is claimed as any achievement is.
			OnPlayer<AchievementClaimActivityReq>((player, req) =>
			{
				var res = new AchievementClaimActivityRes();
				res.iResultValue = ClaimAchievement(player, req.m_iAchievementID, res);
				return res;
			});

			On<ActivityListReq>((account, req) => new ActivityListRes
			{
				listActiveActivity = new List<ActivityData>(Activities),
				listRecentActivity = new List<ActivityData>(RecentActivities),
			});
			// The seed's bonus areas, as the activity series sends them (the ten-minute refresh).
			On<BonusAreaListReq>((account, req) => new BonusAreaListRes { listActiveBonusArea = new List<BonusAreaData>(seed.bonusAreas) });
			OnPlayer<ActivityQuestListReq>((player, req) => new ActivityQuestListRes
			{
				ActivityQuestList = new List<ActivityQuestData>(ActivityQuests),
			});
			// The quest must be on (a once quest within its daily hours) and each achievement of its
			// group reached and not yet claimed.
			OnPlayer<ActivityQuestRewardReq>((player, req) =>
			{
				var res = new ActivityQuestRewardRes { iResultValue = Response_Result.success_ActivityQuestReward };
				ActivityQuestData quest = ActivityQuests.FirstOrDefault(q => q.ActivityID == req.ActivityQuestID);
				int hour = DateTime.Now.Hour;
				List<int> ids = req.AchievementList ?? new List<int>();
				if (quest == null || (quest.ActivityType == ActivityQuestData.ActivityQuestType.ONCE && (hour < quest.DailyStartTime || hour >= quest.DailyEndTime))
					|| ids.Any(id => Cell(Row(19, id), "n_COUNT_GROUP") != quest.AchievementGroup))
					res.iResultValue = Response_Result.err_ActivityQuestNotExist;
				else if (ids.Any(id => AchievementStatus(player, id, Row(19, id)) != AchievementUtility.AchievementStatus.Ready))
					res.iResultValue = Response_Result.err_DoNotFinishrequireAchievement;
				else
				{
					foreach (int id in ids)
						if (ClaimAchievement(player, id, res) != Response_Result.success_AchievementClaim)
							res.iResultValue = Response_Result.err_ExchangeRewardFail;
				}
				return res;
			});
		}
	}
}
