using System;
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
	/// <summary>
	/// What an achievement's conditions are checked against; the client refills one before each check.
	/// </summary>
	public class AchievementChecker
	{
		public PlayerInfo playerInfo;
		public PlayerPVPInfo playerPVPInfo;
		/// <summary>The player's achievements with their server status, keyed by ID as a decimal string.</summary>
		public Dictionary<string, AchievementInfo> dicAchievedAchievement;
		/// <summary>Counts keyed by counter ID as a decimal string; a missing key counts as zero.</summary>
		public Dictionary<string, int> dicAchievementCounter;
		/// <summary>StageType of the stage named by the first condition (0 if none).</summary>
		public int stageType;
		public int playerLevel;
		public DateTime currentTime;
		public int vipLevel;
		public int activityPoint;
		/// <summary>The player's PVP grade: the ID of the last PVP row whose n_RANKPOINT the score reaches.</summary>
		public int pvpGrade;
	}

	/// <summary>
	/// Achievement status and condition checks. An achievement's
	/// conditions are slots (m_Index 1..MAX_CONDITION): the slot number says what is compared for the
	/// achievement's type, m_Condition how (the project's equation codes: 1 =, 2 &lt;, 3 &gt;, 4 !=, 5 &gt;=,
	/// 6 &lt;=), and m_Value with what. Counted achievements (m_Count &gt; 0) also need their counter to
	/// reach m_Count.
	/// </summary>
	public static class AchievementUtility
	{
		/// <summary>Status of an achievement; the numbers are those the server sends in AchievementInfo.m_iStatus.</summary>
		public enum AchievementStatus
		{
			/// <summary>Not known, or nothing to show.</summary>
			Unknown = 0,
			/// <summary>Conditions not met yet.</summary>
			Unfit = 1,
			/// <summary>Done, reward can be claimed.</summary>
			Ready = 2,
			/// <summary>Reward claimed.</summary>
			Got = 3,
		}

		/// <summary>Condition slots of a definition (n_MUSTBE_1..6 / n_VALUE_1..6).</summary>
		public const int MAX_CONDITION = 6;

		private static Dictionary<int, AchievementCacheData> dicCacheData = new Dictionary<int, AchievementCacheData>();

		/// <summary>Definitions by ID; the dictionary is kept, not copied.</summary>
		public static void SetCacheData(Dictionary<int, AchievementCacheData> cacheData)
		{
			dicCacheData = cacheData ?? new Dictionary<int, AchievementCacheData>();
		}

		/// <summary>
		/// Status of one achievement: the server's Ready or Got stands; otherwise Ready when the
		/// prerequisite (if defined) is claimed and every condition and the counter are met, else Unfit.
		/// </summary>
		public static AchievementStatus IsAchieved(AchievementCacheData cacheData, AchievementChecker checker)
		{
			if (cacheData == null || checker == null)
			{
				return AchievementStatus.Unknown;
			}
			AchievementStatus serverStatus = GetServerStatus(checker, cacheData.ID);
			if (serverStatus == AchievementStatus.Ready || serverStatus == AchievementStatus.Got)
			{
				return serverStatus;
			}
			if (cacheData.m_Preposition != 0 && dicCacheData.ContainsKey(cacheData.m_Preposition)
				&& GetServerStatus(checker, cacheData.m_Preposition) != AchievementStatus.Got)
			{
				return AchievementStatus.Unfit;
			}
			// Types whose slots compare the player's own values; for the others the slots only say what
			// the server counts, so just the counter (or the server) can finish them.
			AchievementType type = (AchievementType)cacheData.m_AchievementType;
			int value;
			bool checkable = TryGetCheckValue(type, 1, checker, out value);
			if (cacheData.m_Count > 0)
			{
				int count = 0;
				if (checker.dicAchievementCounter == null || !checker.dicAchievementCounter.TryGetValue(cacheData.m_CountID.ToString(), out count) || count < cacheData.m_Count)
				{
					return AchievementStatus.Unfit;
				}
			}
			else if (!checkable)
			{
				return AchievementStatus.Unfit;
			}
			if (checkable)
			{
				foreach (AchievementCondition condition in cacheData.listCondition)
				{
					if (!TryGetCheckValue(type, condition.m_Index, checker, out value) || !Compare(condition.m_Condition, value, condition.m_Value))
					{
						return AchievementStatus.Unfit;
					}
				}
			}
			return AchievementStatus.Ready;
		}

		private static AchievementStatus GetServerStatus(AchievementChecker checker, int achievementID)
		{
			AchievementInfo info;
			if (checker.dicAchievedAchievement != null && checker.dicAchievedAchievement.TryGetValue(achievementID.ToString(), out info) && info != null)
			{
				return (AchievementStatus)info.m_iStatus;
			}
			return AchievementStatus.Unknown;
		}

		/// <summary>The player's value that condition slot <paramref name="index"/> of an achievement of <paramref name="type"/> is compared with.</summary>
		private static bool TryGetCheckValue(AchievementType type, short index, AchievementChecker c, out int value)
		{
			value = 0;
			PlayerInfo p = c.playerInfo;
			switch (type)
			{
				case AchievementType.Login_Day:
					if (index != 1 || p == null) return false;
					value = p.AccumulateLogin;
					return true;
				case AchievementType.TopUp:
					if (index != 1) return false;
					value = c.vipLevel;
					return true;
				case AchievementType.Level:
					if (index != 1) return false;
					value = c.playerLevel;
					return true;
				case AchievementType.Invite_Number:
					if (index != 1 || p == null) return false;
					value = p.InvitedNumber;
					return true;
				case AchievementType.Invite_Highest:
					if (index != 1 || p == null) return false;
					value = p.HighestInviter;
					return true;
				case AchievementType.Stage:
					// Slot 1 names a stage; cleared once progress of its kind reaches it.
					if (index != 1 || p == null) return false;
					value = c.stageType == (int)StageType.ELITE ? p.ProgressElite : p.Progress;
					return true;
				case AchievementType.Activity:
					if (index != 1) return false;
					value = c.activityPoint;
					return true;
				case AchievementType.PVP_DailyWins:
					// Slot 1 names a PVP grade: the player's grade once the player has won today, else none.
					if (index != 1 || c.playerPVPInfo == null) return false;
					value = c.playerPVPInfo.DailyWin > 0 ? c.pvpGrade : 0;
					return true;
				case AchievementType.PVP_Rank:
					// Slot 1 names a PVP grade, reached by the player's grade.
					if (index != 1) return false;
					value = c.pvpGrade;
					return true;
				case AchievementType.Survival_TotalWins:
					if (index != 1 || p == null) return false;
					value = p.SurvivalWins;
					return true;
				case AchievementType.CoordinationLevel:
					if (index != 1 || p == null) return false;
					value = p.CoordinationLevel;
					return true;
				case AchievementType.CoordinationKilled:
					if (index != 1 || p == null) return false;
					value = p.CoordinationKilled;
					return true;
				case AchievementType.AttendanceBook:
				case AchievementType.VIP_Attendance:
					// Slot 1 month, slot 2 day of the book; the VIP book adds the VIP range in slots 3 and 4.
					if (p == null) return false;
					bool vip = type == AchievementType.VIP_Attendance;
					switch (index)
					{
						case 1: value = c.currentTime.Month; return true;
						case 2: value = vip ? p.VIPAttendanceCount : p.AttendanceCount; return true;
						case 3:
						case 4: value = c.vipLevel; return vip;
					}
					return false;
			}
			return false;
		}

		private static bool Compare(short equation, int value, int target)
		{
			switch (equation)
			{
				case 1: return value == target;
				case 2: return value < target;
				case 3: return value > target;
				case 4: return value != target;
				case 5: return value >= target;
				case 6: return value <= target;
			}
			return false;
		}
	}
}
