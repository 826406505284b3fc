// Stand-in for the game server: the friend, achievement, activity and activity quest requests,
// answered from the in-memory state (players are known by their invite code).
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
		/// <summary>A player's friends, applications, pending friend notices and achievements.</summary>
		public class Social
		{
			public List<int> Friends = new List<int>();
			public List<int> Applies = new List<int>();
			public List<int> Confirmed = new List<int>();
			public List<int> Deleted = new List<int>();
			public Dictionary<string, AchievementInfo> Achievements = new Dictionary<string, AchievementInfo>();
		}

		private readonly Dictionary<int, Social> socials = new Dictionary<int, Social>();

		/// <summary>Activities on now and recently, as ActivityListReq answers them.</summary>
		public readonly List<ActivityData> Activities = new List<ActivityData>();
		public readonly List<ActivityData> RecentActivities = new List<ActivityData>();
		public readonly List<ActivityQuestData> ActivityQuests = new List<ActivityQuestData>();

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

		private Player FindPlayer(long inviteCode)
		{
			return byId.Values.Select(a => a.Player).FirstOrDefault(p => p != null && p.Info.InviteCode == inviteCode);
		}

		private List<AdventurerInfo> Adventurers(IEnumerable<int> codes)
		{
			return codes.Select(c => FindPlayer(c)).Where(p => p != null).Select(p => Adventurer(p)).ToList();
		}

		private static AdventurerInfo Adventurer(Player p)
		{
			return new AdventurerInfo
			{
				m_nPlayerID = p.Info.InviteCode,
				m_nInviteCode = p.Info.InviteCode,
				m_sPlayerName = p.Info.Name,
				m_nLastLoginTime = p.Info.LastLoginTime,
			};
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
				dicAchievement = new Dictionary<string, AchievementInfo>(SocialOf(player.Info.InviteCode).Achievements),
			});
			// A claim is granted for an achievement the server holds as ready; the new status comes back as a notify update.
			OnPlayer<AchievementClaimReq>((player, req) =>
			{
				AchievementInfo info;
				var res = new AchievementClaimRes();
				if (!SocialOf(player.Info.InviteCode).Achievements.TryGetValue(req.m_iAchievementID.ToString(), out info))
					res.iResultValue = Response_Result.err_AchievementNotExist;
				else if (info.m_iStatus == (short)AchievementUtility.AchievementStatus.Got)
					res.iResultValue = Response_Result.err_AchievementAlreadyFinished;
				else if (info.m_iStatus != (short)AchievementUtility.AchievementStatus.Ready)
					res.iResultValue = Response_Result.err_DoNotFinishrequireAchievement;
				else
				{
					info.m_iStatus = (short)AchievementUtility.AchievementStatus.Got;
					res.iResultValue = Response_Result.success_AchievementClaim;
					res.AchievementNotifyInfo = new MutipleNotifyInfo<NotifyAchievementInfo, int>();
					res.AchievementNotifyInfo.Add(req.m_iAchievementID, NotifyAchievementInfo.NotifyType.UPDATE, info.m_iStatus);
				}
				return res;
			});

			On<ActivityListReq>((account, req) => new ActivityListRes
			{
				listActiveActivity = new List<ActivityData>(Activities),
				listRecentActivity = new List<ActivityData>(RecentActivities),
			});
			OnPlayer<ActivityQuestListReq>((player, req) => new ActivityQuestListRes
			{
				ActivityQuestList = new List<ActivityQuestData>(ActivityQuests),
			});
			OnPlayer<ActivityQuestRewardReq>((player, req) => new ActivityQuestRewardRes
			{
				iResultValue = ActivityQuests.Any(q => q.ActivityID == req.ActivityQuestID)
					? Response_Result.success_ActivityQuestReward : Response_Result.err_ActivityQuestNotExist,
			});
		}
	}
}
