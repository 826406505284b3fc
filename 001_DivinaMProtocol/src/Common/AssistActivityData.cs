/*
 * Defines an ActivityBase subtype that holds a stage, a boss, maximum stat values with curves, a
 * level cap, a drop group and points. It also defines an AssistBattle record with owner, level,
 * remaining HP, expiry and flag fields. All fields use one-letter JSON keys.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	[Serializable]
	public class AssistActivityData : ActivityBase
	{
		/// <summary>
		/// Keys in this class start at "g". A new field needs a key not already used by this class
		/// or by any serialized base member.
		/// </summary>
		[JsonName("g")]
		[DefaultValue(0)]
		public int     m_iAssistID;
		[JsonName("h")]
		[DefaultValue(0)]
		public int     m_iStageID;
		[JsonName("i")]
		[DefaultValue(0)]
		public int     m_iBossID;
		[JsonName("j")]
		[DefaultValue(0)]
		public int     m_iMaxHP;
		[JsonName("k")]
		[DefaultValue(0.0f)]
		public float m_fHPCurve;
		[JsonName("l")]
		[DefaultValue(0)]
		public int     m_iMaxAtk;
		[JsonName("m")]
		[DefaultValue(0.0f)]
		public float 	   m_fAtkCurve;
		[JsonName("n")]
		[DefaultValue(0)]
		public int     m_iMaxDef;
		[JsonName("o")]
		[DefaultValue(0.0f)]
		public float 	   m_fDefCurve;
		[JsonName("p")]
		[DefaultValue(0)]
		public int     m_iMaxPoint;
		[JsonName("q")]
		[DefaultValue(0.0f)]
		public float 	   m_fPointCurve;
		[JsonName("r")]
		[DefaultValue(0)]
		public int     m_iMaxLevel;	
		[JsonName("s")]
		[DefaultValue(0)]
		public int     m_iDropGroup;
		[JsonName("t")]
		[DefaultValue(0)]
		public int m_iPoint;

		public AssistActivityData() : base()
		{
			// Runs after the base constructor, so this assignment replaces any m_iStartType value
			// the base set.
			m_iStartType = 2;
		}
	}

	[Serializable]
	public class AssistBattle
	{
		[JsonName("a")]
		[DefaultValue(0L)]
		public long m_Owner;				   //協力者的ID
		[JsonName("b")]
		[DefaultValue(0)]
		public int  m_ID;					   //活動ID
		[JsonName("c")]
		[DefaultValue(0)]
		public int  m_Level;				   //活動關卡的等級
		/// <summary>
		/// DefaultValue does not set the field: a new AssistBattle() still has m_RemainHP equal to
		/// 0 until it is assigned or deserialized.
		/// </summary>
		[JsonName("d")]
		[DefaultValue(99999999)]
		public int  m_RemainHP;			   //活動關卡的HP
		[JsonName("e")]
		[DefaultValue(0)]
		public int  m_ExpireTime;			   //活動時間
		[JsonName("f")]
		[DefaultValue(false)]
		public bool m_RequiredHelp;		   //是否需要隊伍成員幫忙	
		[JsonName("g")]
		[DefaultValue(false)]
		public bool m_IamOwner;
		public AssistBattle()
		{
			
		}
	}
}
