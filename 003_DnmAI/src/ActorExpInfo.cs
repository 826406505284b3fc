/*
 * Animates a card's experience bar from a saved earlier state to its current level and experience,
 * one level at a time. SetData reads the current values from the card and the earlier ones from
 * SaveDataMgr, then calls ExpBarDoStart. When levels were gained, the bar fills to full. After 0.5
 * s, Invoke calls OnLevelUp, which plays the level-up tween and then OnLevelUpEnd, which moves
 * m_nLvFrom up by one and starts the bar again. The m_n fields carry this state between the
 * delayed callbacks.
 */
using System;
using UnityEngine;

public class ActorExpInfo : MonoBehaviour
{
	public TweenY m_TwLevelUp;
	public DNMIcon m_Icon;
    public UILabel m_LabLv;
	public UILabel m_LabLvMax;
	public UISlider m_Slider;
	public TweenSlider m_TwSlider;

	public CardItem m_RefData;
	protected int m_nLvFrom;
	protected int m_nLvTo;
	protected int m_nLvMax;
	protected int m_nExpFrom;
	protected int m_nExpTo;
	
	public void Awake()
	{
	    
	}
	public void Start()
	{
        if (m_TwLevelUp != null)
	    {
            NGUITools.SetActive(m_TwLevelUp.gameObject, false);
	    }

	}

	/// <summary>
	/// Returns true only when an earlier level was recorded (above 0) and the current level is
	/// higher. With no saved data, both start values are 0.
	/// </summary>
	public bool SetData(CardItem RefCard)
	{
		m_RefData = RefCard;
		if (m_RefData == null)
        {
		    return false;
		}

		m_nLvFrom = 0;
		m_nLvTo = m_RefData.Level;
        m_nLvMax = m_RefData.MaxLevel;
		m_nExpFrom = 0;
		m_nExpTo = m_RefData.Exp;

		ActorLevelUpData data = ModuleBase<SaveDataMgr>.Instance.GetActorLevelUpData(RefCard.UniqueID);
		if (data != null)
		{
			if (data.m_BeforeData != null)
			{
				m_nLvFrom = data.m_BeforeData.m_nLV;
				m_nExpFrom = data.m_BeforeData.m_nExp;
			}

			if (data.m_AfterData != null)
			{

				// The current level and experience are written back into the saved after-state.
				data.m_AfterData.m_nLV = m_nLvTo;
				data.m_AfterData.m_nExp = m_nExpTo;
			}
		}

		if (m_Icon != null)
		{
			m_Icon.UpdateValue(m_RefData);
		}

		if (m_LabLv != null)
		{
			string strTemp = ConstDataUtil.GetUIText(95);
			if (!string.IsNullOrEmpty(strTemp))
			{
                // The label shows the starting level, not the current one, by replacing $V1.
                m_LabLv.text = strTemp.Replace("$V1", m_nLvFrom.ToString());
			}
		}
		bool ReturnVal = false;
		if (m_nLvFrom > 0 && m_nLvTo > m_nLvFrom)
        {
            ReturnVal = true; 
        }

		ExpBarDoStart(m_nLvFrom, m_nLvTo, m_nLvMax, m_nExpFrom, m_nExpTo);
        return ReturnVal;
	}

	public void ExpBarDoStart(int nLvFrom, int nLvTo, int nLvMax, int nExpFrom, int nExpTo)
	{ 
		if (m_TwSlider == null)
		{
			return;
		}

		// A card with no experience gets no animation at all.
		if (nExpTo <= 0)
		{
			return;
		}

		// At max level the bar is set full at once and the max label is shown.
		if (nLvFrom >= nLvMax)
		{
			if (m_LabLvMax != null)
			{
                NGUITools.SetActive(m_LabLvMax.gameObject, true);
			}

			m_TwSlider.from = 1.0f;
			m_TwSlider.to = 1.0f;
			m_TwSlider.duration = 0f;

			m_TwSlider.ResetToBeginning();
			m_TwSlider.PlayForward();

			return;
		}


		// Both ends are turned into fractions of the span of level nLvFrom and clamped to 0..1.
		// For example, if level 3 starts at 100 and level 4 at 200, 150 to 180 animates from 0.5
		// to 0.8.
		int nExpMinFrom = ConstDataUtil.GetExpForLevel(nLvFrom, false) ;
		int nExpMaxFrom = ConstDataUtil.GetExpForLevel(nLvFrom + 1, false) ;
		float fExpMax = (float)(nExpMaxFrom - nExpMinFrom);
		if (fExpMax <= 0)
		{
			return;
		}

		float fExpFromGainNow = (float)(nExpFrom - nExpMinFrom);
		if (fExpFromGainNow <= 0)
		{
			fExpFromGainNow = 0;
		}
		float fExpFromRatioNow = fExpFromGainNow / fExpMax;
		if (fExpFromRatioNow >= 1f)
		{
			fExpFromRatioNow = 1f;
		}

		float fExpToGainNow = (float)(nExpTo - nExpMinFrom);
		if (fExpToGainNow <= 0)
		{
			fExpToGainNow = 0;
		}

		float fExpToRatioNow = fExpToGainNow / fExpMax;
		if (fExpToRatioNow >= 1f)
		{
			fExpToRatioNow = 1f;
		}

		// When a level was gained, the target fraction is ignored. The bar fills to 1, then
		// OnLevelUp runs.
		if (nLvTo > nLvFrom)
		{
			m_TwSlider.from = fExpFromRatioNow;
			m_TwSlider.to = 1.0f;
			m_TwSlider.duration = 0.5f;
		   
			Invoke("OnLevelUp", m_TwSlider.duration); 
		}
		else
		{
			m_TwSlider.from = fExpFromRatioNow;
			m_TwSlider.to = fExpToRatioNow;
			m_TwSlider.duration = 0.5f;
		   
		    Invoke ("OnBarEnd",m_TwSlider.duration);
		}
		
		m_TwSlider.ResetToBeginning();
		m_TwSlider.PlayForward();
	}

	public void OnBarEnd()
    {

	} 

	public void OnLevelUp()
	{
	    if (m_TwLevelUp == null)
	    {
	        return;
	    }

        NGUITools.SetActive(m_TwLevelUp.gameObject, true);
        m_TwLevelUp.from = 0.0f;
        m_TwLevelUp.to = 45f;
        m_TwLevelUp.duration = 0.5f;
        m_TwLevelUp.ignoreTimeScale = true;
        m_TwLevelUp.ResetToBeginning();
        m_TwLevelUp.PlayForward();
	    Invoke("OnLevelUpEnd", m_TwLevelUp.duration);
	}
	/// <summary>
	/// Moves up one level and starts the bar again. For example, from 3 to 5 with max 10 becomes 4,
	/// then 5, where the last pass fills only partly. From 9 with max 10, both values become 10 and
	/// the next pass takes the max-level path.
	/// </summary>
	public void OnLevelUpEnd()
	{
		if (m_nLvFrom + 1 >= m_nLvMax)
		{
			m_nLvFrom = m_nLvMax;
			m_nLvTo = m_nLvMax;
		}
		else
		{
			m_nLvFrom = m_nLvFrom + 1;

			if (m_nLvTo > m_nLvMax)
            {
				m_nLvTo = m_nLvMax;
			}
		}

		// The next pass starts from the first experience value of the new level, so the bar begins
		// at 0.
		m_nExpFrom = ConstDataUtil.GetExpForLevel(m_nLvFrom, false);
		ExpBarDoStart(m_nLvFrom, m_nLvTo, m_nLvMax, m_nExpFrom, m_nExpTo);
	} 
}
