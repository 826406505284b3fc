using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	/// <summary>
	/// One achievement the player holds, and its status (AchievementUtility.AchievementStatus on the client).
	/// </summary>
	[Serializable]
	public class AchievementInfo
	{
		[JsonName("a"), DefaultValue(0)]
		public int m_iAchievementID;

		[JsonName("b"), DefaultValue((short)0)]
		public short m_iStatus;
	}
}
