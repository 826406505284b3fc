/*
 * Runs four repeating timers of one second, one minute, ten minutes and one hour, all created with
 * the server's seconds since midnight, and holds calendar helpers. Startup must run before the
 * timer properties are used. It wires the minute handler to daily resets and day changes, the
 * ten-minute handler to silent sync and list requests in the 4Main scene, and the hourly handler
 * to a login-time update. Resuming from pause resets the timers with the current server time of
 * day and requests a server time sync.
 */
using System;
using DivinaMProtocol;
using UnityEngine;

public sealed class DNMTimerManager : TimerManager
{
    public ITimer OneSecondTimer { get { return oneSecondTimer; } }
    public ITimer OneMinuteTimer { get { return this.oneMinuteTimer; } }
    public ITimer TenMinsTimer { get { return this.tenMinsTimer; } }
    public ITimer OneHourTimer { get { return this.oneHourTimer; } }
    public static DNMTimerManager Instance
    {
        get
        {
            // Finds an existing manager in the scene, or creates a GameObject named after the
            // class to hold one.
            if (instance == null)
            {
                instance = (DNMTimerManager)FindObjectOfType(typeof(DNMTimerManager));
                if (instance == null)
                {
                    GameObject timer = new GameObject(typeof(DNMTimerManager).Name);
                    instance = (DNMTimerManager)timer.AddComponent(typeof(DNMTimerManager));
                }
            }

            return instance;
        }
    }

    private const int RESET_DAILY_HOUR = 4;

    private static DNMTimerManager instance;
    private ITimer oneSecondTimer;
    private ITimer oneMinuteTimer;
    private ITimer tenMinsTimer;
    private ITimer oneHourTimer;
    /// <summary>
    /// Replaced by the current server time in Startup; the minute handler compares against it to
    /// detect hour and day changes.
    /// </summary>
    private DateTime previousServerTime = ServerTime.StandardTime;

    public void Startup()
    {
        previousServerTime = ServerTime.Date;
        // Seconds since midnight of server time, the same offset for all four timers; 04:30:15.500
        // gives 16215.5.
        float sencondSeconds = (float)new TimeSpan(0, previousServerTime.Hour, previousServerTime.Minute, previousServerTime.Second, previousServerTime.Millisecond).TotalSeconds;
        oneSecondTimer = CreateTimer(1, 0, sencondSeconds);
        oneMinuteTimer = CreateTimer(60, 0, sencondSeconds);
        tenMinsTimer = CreateTimer(600, 0, sencondSeconds);
        oneHourTimer = CreateTimer(3600, 0, sencondSeconds);

        oneMinuteTimer.OnTimer += OneMinuteTimerHandler;
        tenMinsTimer.OnTimer += TenMinsTimerHandler;
        oneHourTimer.OnTimer += OneHourTimerHandler;
    }

    private void OnApplicationPause(bool isPause)
    {
        // Acts only on resume, and only while connected to the game server.
        if (isPause ||
            !Singleton<GameServerService>.Instance.IsConnected)
            return;

        DateTime time = ServerTime.Date;

        float sencondSeconds = (float)new TimeSpan(0, time.Hour, time.Minute, time.Second, time.Millisecond).TotalSeconds;
        ResetAllTimer(sencondSeconds);
        Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Common.ServerTimeSyncReq(), null, isSilent: true);
    }

    void SyncServerTime()
    {
    }

    void OneMinuteTimerHandler(ITimer timer)
    {
        DateTime time = ServerTime.Date;

        // Resets daily only when the hour changes into RESET_DAILY_HOUR, for example from 03:59 to
        // 04:00. Later minutes within hour 4 match the previous hour and do not repeat the reset.
        if (this.previousServerTime.Hour != time.Hour && time.Hour == RESET_DAILY_HOUR)
        {
            ModuleManager.Instance.ResetDaily();
        }

        if (this.previousServerTime.Day != time.Day)
        {
            Singleton<GameServerService>.Instance.SendCommand(new DivinaMProtocol.Common.UpdateMyLastLoginTimeReq(), null);

            ModuleManager.Instance.PassDay();
        }

        // Stored after both comparisons, because they need the previous minute's value.
        this.previousServerTime = time;
        ModuleBase<AssistModule>.Instance.OnOneMinuteTimer();
    }

    void TenMinsTimerHandler(ITimer timer)
    {
        if (Application.loadedLevelName == "4Main")
        {
            Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Common.ServerTimeSyncReq(), null, isSilent: true);
            Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Battle.ActivityListReq(), ModuleBase<ActivityModule>.Instance.ActivityListResponse, isSilent: true);
            Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Battle.BonusAreaListReq(), ModuleBase<BonusModule>.Instance.BonusAreaListResponse, isSilent: true);
        }
    }

    void OneHourTimerHandler(ITimer timer)
    {
        Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Common.UpdateMyLastLoginTimeReq(), null, isSilent: true);
    }

	/// <summary>
    /// 把指定的日期时间转换成unix时间
    /// </summary>
	public static int DateTimeToUnixtime(int iYear, int iMonth, int iDay, int iHour, int iMin)
	{
		// Returns whole seconds from ServerTime.StandardTime to the given local time;
		// Convert.ToInt32 rounds and throws OverflowException beyond the int range.
		DateTime stampTime = new DateTime(iYear, iMonth, iDay, iHour, iMin, 0, DateTimeKind.Local);
        double ts = (stampTime - ServerTime.StandardTime).TotalSeconds;
        int retVal = Convert.ToInt32(ts);
        return retVal;
	}

    /// <summary>
    /// 取得本周第一天（星期一）的日期
    /// </summary>
    public static DateTime GetFirstDayTimeOfWeek(DateTime time)
    {
        int dayOfWeek = ModifyDayOfWeek(time.DayOfWeek);
        // Sunday maps to 7, so its Monday is six days back, while Wednesday gives 3 and moves back
        // two days. The result keeps only the date, at midnight.
        DateTime start = time.AddDays(1 - dayOfWeek);
        return new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
    }
    /// <summary>
    /// 取得time下一周第一天（星期一）的日期
    /// </summary>
    public static DateTime GetTimeofPassWeek(DateTime time)
    {
        return GetFirstDayTimeOfWeek(time).AddDays(7);
    }
    /// <summary>
    /// 0:星期天,1:星期一,2:星期二,3:星期三,4:星期四,5:星期五,6:星期六
    /// 修改成： 1:星期一,2:星期二,3:星期三,4:星期四,5:星期五,6:星期六 7:星期天
    /// </summary>
    public static int ModifyDayOfWeek(DayOfWeek x)
    {
        // Compares against enum value 0, which is Sunday.
        return x == 0 ? 7 : (int)x;
    }

    /// <summary>
    /// 时间倒计时
    /// </summary>
    /// <param name="remainTime">剩余秒数</param>
    public static string GetRemainTimeText(int remainTime,int headID = 431,int tailID=0)
    {
        string timeLimitType;
        int t = 0;
        string text = "";
        //1天
        t = remainTime / 60 / 60 / 24;
        if (t > 0)
        {

            timeLimitType = ConstDataUtil.GetUIText(284);

        }
        else
        {
            //1小时
            t = remainTime / 60 / 60;
            if (t > 0)
            {

                timeLimitType = ConstDataUtil.GetUIText(283);

            }
            else 
            {
                //1分钟
                t = remainTime / 60;
              
                if (t > 0)
                {
                    timeLimitType = ConstDataUtil.GetUIText(282);
                }
                else if (t < 0)
                {
                    timeLimitType = ConstDataUtil.GetUIText(282);
                    t = 0;
                }
                else{
                    timeLimitType = ConstDataUtil.GetUIText(840);
                }
            }
        }
        // The tail text is appended only when tailID is not 0.
        text = ConstDataUtil.GetUIText(headID) + timeLimitType.Replace("$V1", t.ToString()) + (tailID!=0?ConstDataUtil.GetUIText(tailID):string.Empty);
        return text;
    }
}
