using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.ActivityQuest
{
	/// <summary>
	/// One activity quest: a group of achievements (AchievementGroup) open between m_iBeginTime
	/// and m_iEndTime, and for some kinds only between the hours DailyStartTime and DailyEndTime.
	/// </summary>
	[Serializable]
	public class ActivityQuestData : ActivityBase
	{
		/// <summary>Kinds of activity quest; the number also picks the kind's banner texture.</summary>
		public enum ActivityQuestType : byte
		{
			PROCESS = 1,
			ONCE = 2,
			ACHIEVEMENT = 3,
			DAILY = 4,
			SALE_ACHIEVEMENT = 5,
			PURCHASE = 6,
		}

		[JsonName("a"), DefaultValue(0)]
		public int ActivityID;

		[JsonName("b"), DefaultValue((byte)0)]
		public ActivityQuestType ActivityType;

		/// <summary>The achievements' group (count group) of this quest.</summary>
		[JsonName("c"), DefaultValue(0)]
		public int AchievementGroup;

		[JsonName("d"), DefaultValue(0)]
		public int DailyStartTime;

		[JsonName("e"), DefaultValue(0)]
		public int DailyEndTime;
	}

	public class ActivityQuestListReq : GameServerReq
	{
	}

	public class ActivityQuestListRes : GameServerRes
	{
		[JsonName("a"), DefaultValue(null)]
		public List<ActivityQuestData> ActivityQuestList;
	}

	/// <summary>Claims the rewards of the given achievements of one activity quest.</summary>
	public class ActivityQuestRewardReq : GameServerReq
	{
		[JsonName("a"), DefaultValue(0)]
		public int ActivityQuestID;

		[JsonName("b"), DefaultValue(null)]
		public List<int> AchievementList;
	}

	public class ActivityQuestRewardRes : GameServerRes
	{
	}
}
