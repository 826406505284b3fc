using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Achievement
{
	/// <summary>The player's achievements.</summary>
	public class AchievementListReq : GameServerReq
	{
	}

	public class AchievementListRes : GameServerRes
	{
		/// <summary>Keyed by achievement ID as a decimal string.</summary>
		[JsonName("a"), DefaultValue(null)]
		public Dictionary<string, AchievementInfo> dicAchievement;
	}

	/// <summary>Claims the reward of a finished achievement.</summary>
	public class AchievementClaimReq : GameServerReq
	{
		[JsonName("a"), DefaultValue(0)]
		public int m_iAchievementID;
	}

	public class AchievementClaimRes : GameServerRes
	{
	}

	/// <summary>Claims a commission-type achievement.</summary>
	public class AchievementClaimActivityReq : GameServerReq
	{
		[JsonName("a"), DefaultValue(0)]
		public int m_iAchievementID;
	}

	public class AchievementClaimActivityRes : GameServerRes
	{
	}

	/// <summary>The player's achievement counters.</summary>
	public class AchievementCounterReq : GameServerReq
	{
	}

	public class AchievementCounterRes : GameServerRes
	{
		/// <summary>Count by counter ID as a decimal string.</summary>
		[JsonName("a"), DefaultValue(null)]
		public Dictionary<string, int> m_dicAchievementCounter;
	}

	/// <summary>Rewards of achievement definitions as the server's database overrides them.</summary>
	public class AchievementDataDBReq : GameServerReq
	{
	}

	public class AchievementDataDBRes : GameServerRes
	{
		[JsonName("a")]
		public List<AchievementDataDBCache> listAchievementDataCache = new List<AchievementDataDBCache>();
	}

	/// <summary>Change of one achievement; the value is the achievement ID, or its status for UPDATE.</summary>
	[Serializable]
	public class NotifyAchievementInfo : NotifyInfo<Int32>
	{
		public enum NotifyType : Int16
		{
			INSERT = 0,
			DELETE = 1,
			UPDATE = 2,
		}
	}

	/// <summary>Change of one counter; the value is the counter ID for INSERT, the count for UPDATE.</summary>
	[Serializable]
	public class NotifyAchievementCounter : NotifyInfo<Int32>
	{
		public enum NotifyType : Int16
		{
			INSERT = 0,
			UPDATE = 1,
		}
	}
}

namespace DivinaMProtocol.Common
{
	/// <summary>One condition slot of an achievement definition (slot number from 1).</summary>
	[Serializable]
	public class AchievementCondition
	{
		[JsonName("a"), DefaultValue((short)0)]
		public short m_Index;

		[JsonName("b"), DefaultValue((short)0)]
		public short m_Condition;

		[JsonName("c"), DefaultValue(0)]
		public int m_Value;
	}

	/// <summary>An achievement definition as cached from the constant table.</summary>
	[Serializable]
	public class AchievementCacheData
	{
		[JsonName("a"), DefaultValue(0)]
		public int ID;

		/// <summary>AchievementType as a short.</summary>
		[JsonName("b"), DefaultValue((short)0)]
		public short m_AchievementType;

		/// <summary>AchievementResetType as a short.</summary>
		[JsonName("c"), DefaultValue((short)0)]
		public short m_Reset;

		/// <summary>ExchangeType as a short.</summary>
		[JsonName("d"), DefaultValue((short)0)]
		public short m_RewardType;

		[JsonName("e"), DefaultValue(0)]
		public int m_RewardParam1;

		[JsonName("f"), DefaultValue((short)0)]
		public short m_RewardParam2;

		/// <summary>The achievement that must be claimed first (0 = none).</summary>
		[JsonName("g"), DefaultValue(0)]
		public int m_Preposition;

		[JsonName("h"), DefaultValue(0)]
		public int m_Count;

		[JsonName("i"), DefaultValue(0)]
		public int m_CountID;

		[JsonName("j"), DefaultValue((short)0)]
		public short m_Display;

		[JsonName("k")]
		public List<AchievementCondition> listCondition = new List<AchievementCondition>();
	}

	/// <summary>Reward of one achievement definition as stored in the server's database.</summary>
	[Serializable]
	public class AchievementDataDBCache
	{
		[JsonName("a"), DefaultValue(0)]
		public int ConstDataID;

		[JsonName("b"), DefaultValue((short)0)]
		public short m_RewardType;

		[JsonName("c"), DefaultValue(0)]
		public int m_RewardParam1;

		[JsonName("d"), DefaultValue((short)0)]
		public short m_RewardParam2;
	}
}
