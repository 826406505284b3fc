/// <summary>
/// Counts down a fixed number of seconds as Update is called each frame, with the caller's delta or
/// Time.deltaTime when none is given. OnTimeOut fires whenever elapsed time reaches m_fSecOnce,
/// which starts equal to the total, and OnTimeEnd fires once remaining time reaches zero. For a
/// total of 2 and deltas of 1: the first call leaves 1 second, and the second sets it to 0 and
/// fires OnTimeOut, then OnTimeEnd. The next Update sees the end flag, sets the stop flag and
/// returns. Reset restores all counters and flags.
/// </summary>
public class CCountDownTimer
{
    public delegate void CallTimeOut();
    public delegate void CallTimeEnd();

    public float m_fSecTotal;       // 秒數倒數器總秒數
    public float m_fSecRemain;      // 秒數倒數器剩餘秒數
    public float m_fSecOnce;        // 秒數倒數器觸發一次OnTimeOut的時間
    public float m_fSecExe;         // 秒數倒數器已執行時間
    public bool m_bStop;            // 暫停計時
    public bool IsEnd { get { return m_bEnd; } set { m_bEnd = value; } }
    private bool m_bEnd;            // 計時結束
    public bool IsStop { get { return m_bStop; } set { m_bStop = value; } }

    public CallTimeOut OnTimeOut;   // 倒數OnTimeOut地方執行
    public CallTimeEnd OnTimeEnd;   // 倒數結束了地方執行

    public CCountDownTimer(float fSec)
    {
        m_fSecTotal = fSec;     // 秒數倒數器總秒數
        m_fSecRemain = fSec;    // 秒數倒數器剩餘秒數
        m_fSecOnce = fSec;      // 秒數倒數器觸發一次OnTimeOut的時間
        m_fSecExe = 0f;         // 秒數倒數器已執行時間
        m_bStop = false;
        m_bEnd = false;
    }

    public void Reset()
    {
        m_fSecRemain = m_fSecTotal;
        m_fSecOnce = m_fSecTotal;
        m_fSecExe = 0f;
        m_bStop = false;
        m_bEnd = false;
    }

    /// <summary>
    /// 倒數更新
    /// </summary>
    /// <param name="fDelta">每幀的時間</param>
    public void Update(float fDelta = -1f)
    {
        if (m_bStop)                                                              // 計時暫停就不往下了。
            return;
        if (m_bEnd)
        {
            m_bStop = true;
            return;
        }
        if (fDelta <= 0)
        {
            fDelta = UnityEngine.Time.deltaTime;
        }

        if (m_fSecRemain > fDelta)
        {
            m_fSecRemain -= fDelta;
        }
        else
        {
            m_fSecRemain = 0f;
        }

        // 觸發一次事件
        if (m_fSecOnce > 0)
        {
            m_fSecExe += fDelta;
    
            if (m_fSecExe >= m_fSecOnce)           // 觸發一次
            {
                m_fSecExe = 0f;
                if (OnTimeOut != null)
                {
                    OnTimeOut();
                }
            }
        }

        // 倒數結束，執行結束
        if (m_fSecRemain <= 0)
        {
            m_bEnd = true;
            if (OnTimeEnd != null)
            {
                OnTimeEnd();
            }
        }
    }
}
