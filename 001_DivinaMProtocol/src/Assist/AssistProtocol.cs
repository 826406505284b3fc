using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Assist
{
	/// <summary>The assist (raid) battles the player can join.</summary>
	public class AssistBattleListReq : GameServerReq
	{
	}

	public class AssistBattleListRes : GameServerRes
	{
		[JsonName("a"), DefaultValue(null)]
		public List<AssistBattle> listAssistBattle;
	}

	/// <summary>Enters the assist battle of an owner with a comrade.</summary>
	public class AssistBattleStartReq : GameServerReq
	{
		[JsonName("a"), DefaultValue(0L)]
		public long m_AssistOwner;

		[JsonName("b"), DefaultValue(0L)]
		public long m_iComradeIdentify;

		[JsonName("c"), DefaultValue((byte)0)]
		public byte m_iSpiritAmount;

		[JsonName("d"), DefaultValue(0)]
		public int m_iBattleExpireTime;

		[JsonName("e"), DefaultValue((byte)0)]
		public byte m_SelectGroupIndex;
	}

	public class AssistBattleStartRes : GameServerRes
	{
		[JsonName("a"), DefaultValue(0L)]
		public long m_AssistOwner;

		[JsonName("b"), DefaultValue(0L)]
		public long m_iComradeIdentify;
	}

	/// <summary>Ends an assist battle with the damage dealt.</summary>
	public class AssistBattleEndReq : GameServerReq
	{
		[JsonName("a"), DefaultValue(0L)]
		public long m_AssistOwner;

		[JsonName("b"), DefaultValue(0)]
		public int m_DealHP;

		[JsonName("c"), DefaultValue(false)]
		public bool m_bWinTheMatch;
	}

	public class AssistBattleEndRes : GameServerRes
	{
		[JsonName("a"), DefaultValue(0L)]
		public long m_AssistOwner;

		/// <summary>The battle as it stands after this fight, or null when it is over.</summary>
		[JsonName("b"), DefaultValue(null)]
		public AssistBattle m_AssistBattle;

		[JsonName("c"), DefaultValue(false)]
		public bool m_bWin;

		[JsonName("d"), DefaultValue(0)]
		public int m_iKillPoint;

		[JsonName("e"), DefaultValue(0)]
		public int m_iDamagePoint;

		[JsonName("f"), DefaultValue(0)]
		public int m_iFoundPoint;
	}

	/// <summary>Asks friends for help with the player's own assist battle.</summary>
	public class AssistBattleHelpReq : GameServerReq
	{
		[JsonName("a")]
		public List<long> listRequireAssister = new List<long>();
	}

	public class AssistBattleHelpRes : GameServerRes
	{
	}

	/// <summary>Gives up the player's own assist battle.</summary>
	public class AssistBattleGiveupReq : GameServerReq
	{
	}

	public class AssistBattleGiveupRes : GameServerRes
	{
	}

	/// <summary>Collects the finder's points of the player's own finished assist battle.</summary>
	public class AssistBattleFinderRetrieveReq : GameServerReq
	{
	}

	public class AssistBattleFinderRetrieveRes : GameServerRes
	{
	}
}

namespace DivinaMProtocol.Common
{
	public static class AssistCommonData
	{
		/// <summary>Seconds before the friend help list may be shuffled again.</summary>
		public static readonly int ShuffleHelpListTimeInterval = 300;
	}
}
