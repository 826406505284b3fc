/*
 * Holds before and after snapshots of a card's stats. The constructor creates both snapshots, and
 * LevelUpData.SetData copies level, max level, HP, attack, defence and experience from a card,
 * doing nothing when the card is null.
 */
using UnityEngine;

public class ActorLevelUpData
{
	public long m_nUniqueID;
	public LevelUpData m_BeforeData;
	public LevelUpData m_AfterData;

	public ActorLevelUpData()
	{
		m_BeforeData = new LevelUpData();
		m_AfterData = new LevelUpData();
	}
}

public class LevelUpData
{
	public int m_nLV;
	public int m_nMaxLV;
	public int m_nAtk;
	public int m_nDef;
	public int m_nHP;
	public int m_nExp;

	public LevelUpData()
	{
	}

	public void SetData(CardItem RefCard)
	{
		if (RefCard == null)
		{
			return; 
		}

		m_nLV = RefCard.Level;
		m_nMaxLV = RefCard.MaxLevel;
		m_nHP = RefCard.HealthPoint;
		m_nAtk = RefCard.Attack;
		m_nDef = RefCard.Defence;
		m_nExp = RefCard.Exp;
	}
}
