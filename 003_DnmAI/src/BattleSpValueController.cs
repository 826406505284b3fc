/*
 * Tracks special-skill points during a fight. SpSkillValue reads limits from the fight module in
 * Init and, polled through Update, adds one point per finished gauge cycle up to the cap, while
 * OnUsed spends points. SpSkillViewValue keeps the same counts but times each cycle with a fill
 * tween and shows the total on labels. It toggles the usable state and notifies m_Listenr when the
 * points reach the current actor's cost. Until Init runs, the zero skill cost makes Update do
 * nothing.
 */
using UnityEngine;
using System;
using DnmAI;

public class SpSkillValue
{
	public Int32 m_nCostMax = 0;
	protected Int32 m_nAddTime = 0;
	protected Int32 m_nAddNumber = 0;
	protected Int32 m_nSpSkillCost	= 0;
	public Int32 m_nCurSPPoints	= 0;
	public float m_fCurUpdateTime = 0;
	
	public Int32 m_nCurActorSPCost = 0;
    public Int32 m_nSPSliderIdx = 0;
    public float m_fAddAmount = 0f;
    public float m_fDuration = 0f;
	
	public virtual void Init()
	{
		m_nCostMax = Singleton<DnmFightModule>.Instance.m_nSpCostMax;
		// One is added to the configured interval, so a setting of 2 needs 3 whole seconds between
		// ticks.
		m_nAddTime = Singleton<DnmFightModule>.Instance.m_nSpAddTime + 1;
		m_nAddNumber = Singleton<DnmFightModule>.Instance.m_nSpAddNumber;
		m_nSpSkillCost	= Singleton<DnmFightModule>.Instance.m_nSpCost;
	}

	public virtual Boolean Update()
	{		
		// At the cap the tick clock keeps moving to now, so after points are spent the next tick
		// waits a full interval.
		if (m_nCurSPPoints >= m_nCostMax)
		{			
			m_fCurUpdateTime = Singleton<DnmAIModule>.Instance.m_fRunGameSec;
			return false;
		}
	
		if (m_nSpSkillCost <= 0f)
		{
            return false;
		}
		
		float fSec = Singleton<DnmAIModule>.Instance.m_fRunGameSec - m_fCurUpdateTime;

		// Elapsed time is truncated to whole seconds before the comparison.
		if ((Int32)fSec < m_nAddTime)
		{			
			return false;
		}

		m_fCurUpdateTime = Singleton<DnmAIModule>.Instance.m_fRunGameSec;

		// Points added per tick relative to the skill cost, e.g. 1 over 4 gives 0.25.
		m_fAddAmount = (float)m_nAddNumber / m_nSpSkillCost;
		
		// The index climbs from 0 to 3, and the tick that finds 3 fills a point and restarts at 1.
		// So from 0 the first point comes on the fourth tick and later ones every third tick.
		if(m_nSPSliderIdx >= 3)
		{
			OnFill();
		}
		
		if(m_nSPSliderIdx+1 <= 3)
		{
			m_nSPSliderIdx++;
		}
		
		return true;
	}
	
	public void OnFill()
	{
		if(m_nCurSPPoints < m_nCostMax)
		{
			m_nCurSPPoints++;
		}
		
		m_nSPSliderIdx = 0;
	}
	
	public void OnUsed( int nCost )
	{
		// Non-positive costs are ignored, and the total is clamped at 0.
		if( nCost <= 0 )
		{
			return;
		}

		m_nCurSPPoints -= nCost;
		if( m_nCurSPPoints < 0 )
		{
			m_nCurSPPoints = 0;
		}
	}	
}

public class SpSkillViewValue : SpSkillValue
{
    public TweenFill m_SpTweenFill = null;
    public UILabel m_LabNormal = null;
    public UILabel m_LabUse = null;
    public GameObject m_TextNormal = null;
    public GameObject m_TextUse = null;
    public float m_fCheckTime = 0;
	public event System.Action<bool> m_Listenr;

    public override bool Update()
    {
		if(Singleton<DnmAIModule>.Instance.m_fRunGameSec <= 0)
		{
			return false;
		}

        if (m_nCurSPPoints >= m_nCostMax)
        {
            m_fCurUpdateTime = Singleton<DnmAIModule>.Instance.m_fRunGameSec;

            return false;
        }

		if (m_nSpSkillCost <= 0f)
		{
            return false;
		}

		// m_fCheckTime holds the end of the running cycle; no new cycle starts before it.
		if (m_fCheckTime > Singleton<DnmAIModule>.Instance.m_fRunGameSec)
		{			
			return false;
		}

        m_fCheckTime = Singleton<DnmAIModule>.Instance.m_fRunGameSec + m_fDuration;

        // A cycle whose tween has not yet called OnTweenFillFinish is settled here before the next
        // starts, so each cycle adds its point through one of the two paths.
        if(m_nSPSliderIdx >= 1)
        {
			OnTweenFillFinish();
        }

        if (m_nSPSliderIdx + 1 <= 1)
        {
            m_nSPSliderIdx++;
        }

        m_SpTweenFill.from = 0f;
        // The bar tweens from empty to 0.88 over m_fDuration, and the finish callback is
        // registered as one-shot.
        m_SpTweenFill.to = 0.88f;
        m_SpTweenFill.duration = m_fDuration;
        EventDelegate.Add(m_SpTweenFill.onFinished, OnTweenFillFinish, true);

        m_SpTweenFill.ResetToBeginning();
        m_SpTweenFill.PlayForward();

        return true;
    }

    public void OnTweenFillFinish()
    {
    	// Without a tween, nothing is counted.
    	if (m_SpTweenFill == null)
		{
			return;
		}

        m_nSPSliderIdx = 0;

        m_SpTweenFill.fillAmount = 0f;

        if (m_nCurSPPoints < m_nCostMax)
        {
            m_nCurSPPoints++;
        }

        UpdateUIState();
    }

    public void UpdateUIState()
    {
        string sShow = m_nCurSPPoints.ToString();

		m_LabNormal.text = sShow;
        m_LabUse.text = sShow;

		// Points at or above the current actor's cost show the usable text and send true to
		// m_Listenr, while points below it send false. The listener is only called when m_TextUse
		// is set.
		if (m_nCurSPPoints >= m_nCurActorSPCost)
		{
            if (m_TextUse != null)
            {
                NGUITools.SetActive(m_TextUse, true);
				if(m_Listenr != null)
				{
					m_Listenr(true);
				}
				if (m_TextNormal != null)
				{
					NGUITools.SetActive(m_TextNormal, false);
				}				
			}
        }
		else
		{
			if (m_TextUse != null)
            {
                NGUITools.SetActive(m_TextUse, false);
				if(m_Listenr != null)
				{
					m_Listenr(false);
				}
            }

            if (m_TextNormal != null)
            {
                NGUITools.SetActive(m_TextNormal, true);
			}
		}
    }
}
