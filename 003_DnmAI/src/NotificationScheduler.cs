/*
 * Schedules local reminder notifications whenever the app is paused. Each registration method
 * works out a fire time from player or config data and dispatches a LocalSchedule
 * NotificationEvent, which NotificationManager turns into an alarm. Point recovery reminders
 * depend on feature flags and loaded player data. Activity, PVP and long-absence reminders are
 * scheduled whenever the current scene is not one of the startup, login, creation or patch scenes.
 * Fire times are based on local DateTime.Now, with server-time offsets corrected where an absolute
 * server time is used. Several categories also get a second reminder a configured number of hours
 * after the first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DivinaMProtocol.Common;

public class NotificationScheduler : MonoBehaviour 
{
	void OnApplicationPause (bool isPause)
	{
		//推送設定
		if (isPause)
		{
			UnityEngine.Debug.Log ("OnApplicationPause");
			// The scene check keeps reminders from being scheduled before a player session exists.
			// The LocalData check below guards only the three point reminders; activity, absence
			// and PVP reminders are dispatched even without it.
			if (Application.loadedLevelName != "1AppStartup" && Application.loadedLevelName != "2Preload"
			    && Application.loadedLevelName != "3Login" && Application.loadedLevelName != "4Create"
			    && Application.loadedLevelName != "4LoadFirstData" && Application.loadedLevelName != "3Patch")
			{
				PlayerDataModule playerDataModule = ModuleBase<PlayerDataModule>.Instance;
				if(playerDataModule.LocalData != null)
				{
	                if (Config.EnableActionPointNotification)
	                {
	                    this.RegisterAPFullNotification();
	                }
	                if (Config.EnableChallengePointNotification)
	                {
	                    this.RegisterCPFullNotification();
	                }
	                if (Config.EnableTreasurePointNotification)
	                {
	                    this.RegisterTPFullNotification();
	                }
				}
                this.RegisterActivityNotification();
                this.RegisterLeaveNotification();
                this.RegisterPVPNotification();
			}
		}
	}
	/// <summary>
	/// 寶物點數回滿推送
	/// </summary>
	private void RegisterTPFullNotification()
	{
		if(!ModuleBase<PlayerDataModule>.Instance.Started)
			return;
		//先取得現在有的實數值
		int currentTP = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.TreasurePoint;
		// The config value is used as the TP cap, and a player who is already at or above the cap
		// gets no reminder.
		int maxTP = ConstDataUtil.GetIVariable(241);
		if(currentTP >= maxTP)
			return;
		//現在TP的虛數值
		int idPointTime = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.TreasureUpdateTime;
		int updateSecond = ConstDataUtil.GetIVariable(242);
		int totalRecovery = ServerTime.UnixTimeStamp - idPointTime;
		// Estimates current TP from the time since the server's last update, counting one point
		// per updateSecond. Example: current 40, cap 50, 300 s per point, 900 s elapsed gives 40 +
		// 3 = 43, so 7 points remain and the reminder fires 2100 s from now.
		float idPoint = currentTP + (float)totalRecovery / (float)updateSecond;
		if(idPoint >= maxTP)
			return;
		//計算要幾秒後回滿
		float diffPoint = (maxTP - idPoint) * updateSecond;
		//加入秒數取得時間
		var pushTime = DateTime.Now.AddSeconds(diffPoint);
		Debug.Log("TP push notification time="+pushTime);
		
		//發送行為事件
		NotificationEvent notify = new NotificationEvent()
		{ 
			type = NotificationEvent.NotificationEventType.LocalSchedule,
			alertBody = ConstDataUtil.GetUIText(1193),
			badgeNumber = 1,
			time = pushTime,
			notificationType = NotificationEvent.NotificationType.TPFull,
		};
		GameEventManager.DispatchEvent(notify);
		
		//邀請回歸通知
		int invitePushHour = ConstDataUtil.GetIVariable("PUSH_TIME");
		// A PUSH_TIME of zero or less turns the repeat reminder off; otherwise a second
		// notification is scheduled that many hours after the first, with the same text.
		if(invitePushHour > 0)
		{
			notify = new NotificationEvent()
			{ 
				type = NotificationEvent.NotificationEventType.LocalSchedule,
				alertBody = ConstDataUtil.GetUIText(1193),
				badgeNumber = 1,
				time = pushTime.AddHours(invitePushHour),
				notificationType = NotificationEvent.NotificationType.TPFullRepeat,
			};
			GameEventManager.DispatchEvent(notify);
		}
	}
    /// <summary>
    /// ActionPoint回滿推送
    /// </summary>
    private void RegisterAPFullNotification()
    {
		if(!ModuleBase<PlayerDataModule>.Instance.Started)
			return;
		//先取得現在有的實數值
        int currentAP = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint;
        int maxAP = ModuleBase<PlayerDataModule>.Instance.LevelData.n_MAX_ACT;
        if(currentAP >= maxAP)
			return;
		//現在AP的虛數值
        int idActTime = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionUpdateTime;
        // Same recovery estimate as the TP reminder, but the cap comes from the player's level
        // data and the seconds per point come from AP_RESTORATION.
        int apUpdateSecond = ConstDataUtil.GetIVariable("AP_RESTORATION");
        int totalRecovery = ServerTime.UnixTimeStamp - idActTime;
        float idApoint = currentAP + (float)totalRecovery / (float)apUpdateSecond;
		if(idApoint >= maxAP)
			return;
		//計算要幾秒後回滿
        float diffPoint = (maxAP - idApoint) * apUpdateSecond;
		//加入秒數取得時間
		var pushTime = DateTime.Now.AddSeconds(diffPoint);
		Debug.Log("AP push notification time="+pushTime);
		
		//發送排程事件
		NotificationEvent notify = new NotificationEvent()
		{ 
			type = NotificationEvent.NotificationEventType.LocalSchedule,
			alertBody = ConstDataUtil.GetUIText(614),
			badgeNumber = 1,
			time = pushTime,
		};
		GameEventManager.DispatchEvent(notify);
		
		//邀請回歸通知
		int invitePushHour = ConstDataUtil.GetIVariable("PUSH_TIME");
		if(invitePushHour > 0)
		{
			notify = new NotificationEvent()
			{ 
				type = NotificationEvent.NotificationEventType.LocalSchedule,
				alertBody = ConstDataUtil.GetUIText(614),
				badgeNumber = 1,
				time = pushTime.AddHours(invitePushHour),
				notificationType = NotificationEvent.NotificationType.APFullRepeat,
			};
			GameEventManager.DispatchEvent(notify);
		}
	}
    /// <summary>
    /// ChallengePiont回滿推送
    /// </summary>
    private void RegisterCPFullNotification()
    {
        // Unlike AP and TP, this does not check Started and does not correct for time already
        // elapsed, so the full interval per missing point is counted from now. Example: 3 of 5
        // points at 600 s each schedules the reminder 1200 s ahead.
        int currentCP = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint;
        int maxCP = ConstDataUtil.GetIVariable(111);
        if (currentCP >= maxCP)
        {
            return;
        }

        int cpUpdateSecond = ConstDataUtil.GetIVariable("PVP_POINTRESTORE");
        float diffPoint = ((float)maxCP - (float)currentCP) * cpUpdateSecond;
        DateTime pushTime = DateTime.Now.AddSeconds(diffPoint);
		Debug.Log("CP push notification time="+pushTime);

        //發送行為事件
        NotificationEvent notify = new NotificationEvent()
        { 
            type = NotificationEvent.NotificationEventType.LocalSchedule,
			alertBody = ConstDataUtil.GetUIText(615),
            badgeNumber = 1,
            time = pushTime,
			notificationType = NotificationEvent.NotificationType.CPFull,
        };
        GameEventManager.DispatchEvent(notify);

		//邀請回歸通知
		int invitePushHour = ConstDataUtil.GetIVariable("PUSH_TIME");
		if(invitePushHour > 0)
		{
			notify = new NotificationEvent()
			{ 
				type = NotificationEvent.NotificationEventType.LocalSchedule,
				alertBody = ConstDataUtil.GetUIText(615),
				badgeNumber = 1,
				time = pushTime.AddHours(invitePushHour),
				notificationType = NotificationEvent.NotificationType.CPFullRepeat,
			};
			GameEventManager.DispatchEvent(notify);
		}
	}
    /// <summary>
    /// 活動開始推送
    /// </summary>
    private void RegisterActivityNotification()
    {
        List<ActivityData> list = ModuleBase<ActivityModule>.Instance.ListAllActivities();
        DateTime nowTime = ServerTime.Date;
        for (var i = 0; i < list.Count; i++)
        {
            // Only activities marked for push, with a positive begin time that is still in the
            // future on the server clock, get a reminder.
            if (list[i].m_bPush && list[i].m_iBeginTime > 0)
            {
                DateTime checkTime = WorldModule.ConvertActivityDate(list[i].m_iBeginTime);
                if (nowTime < checkTime)
                {
                    // The alert text is built from a UI text template filled with the activity's
                    // name.
                    GameEventManager.DispatchEvent(new NotificationEvent()
                    { 
                        type = NotificationEvent.NotificationEventType.LocalSchedule,
                        alertBody = StringParseUtil.Parse(ConstDataUtil.GetUIText(617), ConstDataUtil.GetActivityName(list[i].m_iActivityID)),
                        badgeNumber = 1,
                        time = checkTime,
                        notificationType = NotificationEvent.NotificationType.Activity,
                    });
                }
            }
        }
    }
	/// <summary>
	/// pvp開始推送
	/// </summary>
	private void RegisterPVPNotification()
	{
		PVP_SCHEDULE info = ModuleBase<PVPModule>.Instance.FindNextPvpSchedule();
        if(info == null)
            return;
        // The start time is parsed from the schedule's string field and converted with the same
        // helper used for activities.
        DateTime checkTime = WorldModule.ConvertActivityDate(System.Convert.ToInt32( info.s_START_TIME));
		DateTime nowTime = ServerTime.Date;

		Debug.Log(string.Format(
			"beginDate={0} , serverDate={1} , nowDate={2}",
			checkTime,
			nowTime,
			DateTime.Now));
        if (nowTime < checkTime)
        {
			//修正Local Time與ServerTime時間差的問題
			double totalSeconds = (DateTime.Now - nowTime).TotalSeconds;
			checkTime = checkTime.AddSeconds(totalSeconds);
			Debug.Log(string.Format(
				"FinalNotifyDate={0}",
				checkTime));

            NotificationEvent notify = new NotificationEvent()
            { 
                type = NotificationEvent.NotificationEventType.LocalSchedule,
                alertBody = StringParseUtil.Parse(ConstDataUtil.GetUIText(984)),
                badgeNumber = 1,
                time = checkTime,
				notificationType = NotificationEvent.NotificationType.PVP,
            };
            GameEventManager.DispatchEvent(notify);
        }	
	}
    /// <summary>
    /// 離線推送
    /// </summary>
    private void RegisterLeaveNotification()
    {
        // Each configured day count schedules an absence reminder that many days from now, and a
        // value of zero or less skips it. The variable is reused for the second setting.
        int leave1DayPushTime = ConstDataUtil.GetIVariable("PUSH_LEAVEDAY_1");
        if (leave1DayPushTime > 0)
        {
            NotificationEvent notify = new NotificationEvent()
            { 
                type = NotificationEvent.NotificationEventType.LocalSchedule,
                alertBody = ConstDataUtil.GetUIText(619),
                badgeNumber = 1,
                time = DateTime.Now.AddDays(leave1DayPushTime),
				notificationType = NotificationEvent.NotificationType.Leave1,
            };
            GameEventManager.DispatchEvent(notify);
        }
        leave1DayPushTime = ConstDataUtil.GetIVariable("PUSH_LEAVEDAY_2");
        if (leave1DayPushTime > 0)
        {
            NotificationEvent notify = new NotificationEvent()
            { 
                type = NotificationEvent.NotificationEventType.LocalSchedule,
                alertBody = ConstDataUtil.GetUIText(620),
                badgeNumber = 1,
                time = DateTime.Now.AddDays(leave1DayPushTime),
				notificationType = NotificationEvent.NotificationType.Leave2,
            };
            GameEventManager.DispatchEvent(notify);
        }
    }
}
