/*
 * Drives a bar made of a main slider and a damage slider that eases toward it, shown or hidden
 * through SetActive. SetActive(true) restarts a countdown whose timeout hides both sliders. In
 * infinity mode the countdown is never advanced, and disable mode stops all updates and refuses to
 * show the bar. The slider references have to be set before Start, SetActive(true) or Update are
 * used.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
public class TimerBar
{
    protected CCountDownTimer m_Timer;
    protected UISlider m_Slider;
    protected UISlider m_DamageSlider;
    protected Billboard m_Billboard;

    public VisibleMode m_VisibleMode;
    public UILabel m_Label;
    [UnityEngine.HideInInspector]
    public float m_fDenominator;
    [UnityEngine.HideInInspector]
    public GameObject m_BarObj;

    public TimerBar()
    {
        m_VisibleMode = VisibleMode.e_TimeToHide;
        // The countdown starts at 2.5 and calls TimeToHideBar when it runs out.
        m_Timer = new CCountDownTimer( 2.5f );
        m_Timer.OnTimeOut = TimeToHideBar;
    }

	public UISlider Slider	{ set{m_Slider = value;}	}
    public UISlider DamageSlder	{ set{m_DamageSlider = value;}	}
    public float DamagePerValue
    {
        set
        {
            if (m_DamageSlider != null)
                m_DamageSlider.value = value;
        }
    }

    /// <summary>
    /// Needs m_Slider to be set; the Billboard is looked up once and cached.
    /// </summary>
    public void Start()
    {
        m_Timer.Reset();

        if (m_Billboard == null)
        {
            m_Billboard = m_Slider.gameObject.GetComponent<Billboard>();
        }
    }

    public void Update(float fDelta)
    {
        if (m_VisibleMode == VisibleMode.e_Disable)
        {
            return;
        }

        // The damage slider moves a tenth of the remaining gap on each update and snaps to the
        // main slider within 0.01. Example: going from 1.0 toward 0.5 gives 0.95, then 0.905.
        // Easing stops once the timer has ended.
        if (!m_Timer.IsEnd && m_DamageSlider != null && m_Slider.value != m_DamageSlider.value)
        {
            m_DamageSlider.value = m_DamageSlider.value + (m_Slider.value - m_DamageSlider.value) / 10;

            if( Mathf.Abs(m_DamageSlider.value-m_Slider.value) <= 0.01f ) m_DamageSlider.value = m_Slider.value;
        }
        if (m_VisibleMode == VisibleMode.e_Infinity)
        {
            return;
        }
        // The timer is stepped by a fixed -1 on each call, whatever fDelta is.
        if( !m_Timer.IsEnd )
            m_Timer.Update(-1f);
    }

    public void TimeToHideBar()
    {
		if( m_Slider != null)
        	NGUITools.SetActive(m_Slider.gameObject, false);
		if( m_DamageSlider != null)
        	NGUITools.SetActive(m_DamageSlider.gameObject, false);
    }

	/// <summary>
	/// Showing calls the Billboard's Update immediately and restarts the countdown. Hiding marks
	/// the timer as ended, which also stops the damage easing. In disable mode, requests to show
	/// the bar are ignored but requests to hide it still apply.
	/// </summary>
	public void SetActive( bool bState )
	{
        if (m_VisibleMode == VisibleMode.e_Disable && bState)
        {
            return;
        }
		if( m_Slider != null)
        	NGUITools.SetActive(m_Slider.gameObject, bState);
		if( m_DamageSlider != null)
        	NGUITools.SetActive(m_DamageSlider.gameObject, bState);
        if(m_BarObj != null)
        	NGUITools.SetActive(m_BarObj, bState);
        if (bState && m_Billboard != null)
        {
            m_Billboard.enabled = true;
            m_Billboard.SendMessage("Update", SendMessageOptions.DontRequireReceiver);
        }
        //.. reset timer
        if (bState) Start();
        else if( m_Timer != null )
            m_Timer.IsEnd = true;
	}
	
	/// <summary>
	/// Reports only the main slider's active state.
	/// </summary>
	public bool GetActive()
	{
		return NGUITools.GetActive(m_Slider.gameObject);
	}
	
	public void SetValue( float fNum )
	{
		m_Slider.value=fNum;
	}
	public float GetValue()
	{
		return m_Slider.value;
	}
}
