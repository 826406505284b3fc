/*
 * Raises m_Value by m_Add each time a countdown of m_AddOnceSec seconds expires, while switched on
 * by TurnON, until it reaches m_MaxValue, then switches itself off. OnNotifyUpdate receives the
 * new value after each step, and OnNotifyOFF is called at switch-off.
 */
using UnityEngine;
using DivinaMProtocol;

/// <summary>
/// 固定时间增加一个比例
/// </summary>
public class TimerValue : MonoBehaviour {

    
    /// <summary>
    /// 能量百分比
    /// </summary>
    public float m_Value;


    public float m_Add; //每秒 增加多少 得到的 百分比

    public float m_MaxValue; //到达最大的数值

    public float m_AddOnceSec; //每几秒恢复一定

    public GameObject m_GameObj;

    public bool m_bIgnoreTimeScale = false; //是否使用相对时间

    /// <summary>
    /// 每次更新照成了什麼影响
    /// </summary>
    /// <param name="GameObj"></param>
    public delegate void OnNotify(GameObject GameObj,float fValue);

    /// <summary>
    /// 时间到了ON停止了計算，將該ON關閉並且
    /// </summary>
    /// <param name="GameObj"></param>
    public delegate void OnNotifyOff(GameObject GameObj);

    public OnNotify OnNotifyUpdate;

    public OnNotifyOff OnNotifyOFF;

    protected bool m_bON = false;
    protected float m_RunSec = 0;
    private CCountDownTimer m_Timer;

    void Awake() {
        // Overrides any inspector value, so scaled game time is used unless the flag is set again
        // after Awake.
        m_bIgnoreTimeScale = false;
    }

    void Start() {
    }


    //有时间才要开始计时
    public void TurnON()
    {
        m_bON = true;

        if (m_Timer == null)
        {
            m_Timer = new CCountDownTimer(m_AddOnceSec);
        }
        else
        {
            m_Timer.m_fSecTotal = m_AddOnceSec; 

            m_Timer.Reset();
        }

        m_Timer.OnTimeOut = OnTimeOut;
    }

    public void TurnOFF()
    {
        m_bON = false;

        if (OnNotifyOFF != null)
        {
            OnNotifyOFF(m_GameObj);
        }
    }

	// Update is called once per frame
	void Update () {
        // m_bON is set only by TurnON, which also creates m_Timer, so the timer is never null past
        // this check.
        if (!m_bON)
        {
            return;
        }

        float dt = m_bIgnoreTimeScale? RealTime.deltaTime : Time.deltaTime;

        m_Timer.Update(dt);

    }

    //时间到了，在增加固定的量 
    void OnTimeOut()
    {
        m_Timer.Reset();

        m_Value += m_Add;

        // Starting at 40 with m_Add 25 and max 100, the value goes 65, 90, then 115, which is
        // clamped to 100; TurnOFF runs before the final OnNotifyUpdate reports 100.
        if (m_Value >= m_MaxValue)
        {
            m_Value = m_MaxValue;
            TurnOFF();
        }

        if (OnNotifyUpdate != null)
        {
            OnNotifyUpdate(m_GameObj,m_Value);
        }

    }
}
