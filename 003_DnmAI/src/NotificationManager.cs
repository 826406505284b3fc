/*
 * Turns NotificationEvent requests into calls on the native NotificationBinding. It listens for
 * those events from Start until OnDestroy and dispatches on the event type. Scheduled times are
 * converted to milliseconds since the Unix epoch in UTC, and the category is passed as the enum
 * name. Existing alarms are cancelled on start and again whenever the app resumes. A remote device
 * token is cached in PlayerPrefs, so only the first registration asks the binding and later ones
 * answer at once.
 */
using System;

public class NotificationManager : UnityEngine.MonoBehaviour {

	private const string SENDER_ID = "YOUR_GCM_SENDER_ID";

	Action<string> onRegisterCallback = null;

	void Start()
	{
		// The listener is added before Initialize, so events dispatched later in the same frame
		// are handled; OnDestroy removes it so a destroyed manager is not called.
		GameEventManager.AddEventListener(NotificationEvent.EVENT_NAME, OnNotificationEvent);
		Initialize();
	}
	void OnDestroy()
	{
		GameEventManager.RemoveEventListener(NotificationEvent.EVENT_NAME, OnNotificationEvent);
	}
	void OnApplicationPause (bool isPause)
	{
		// Runs only on resume; the pause side is left to NotificationScheduler, which schedules
		// new alarms at that point.
		if (!isPause)
		{
			//回到遊戲時取消全部推送跟顯示的推播並清除Badge
			ClearLocalNotifications();
			CancelLocalNotifications();
			ClearRemoteNotifications();
			ClearBadgeNumber();
		}
	}
	private void OnNotificationEvent(GameEvent evt)
	{
		NotificationEvent notificationEvent = evt as NotificationEvent;
		if (notificationEvent != null)
		{
			// The two Receive types have no case here and are ignored.
			switch (notificationEvent.type)
			{
			case NotificationEvent.NotificationEventType.ClearArrivedNotifications:
				ClearLocalNotifications();
				ClearBadgeNumber();
				break;
				
			case NotificationEvent.NotificationEventType.CancelScheduledNotifications:
				CancelLocalNotifications();
				ClearBadgeNumber();
				break;
				
			case NotificationEvent.NotificationEventType.LocalSchedule:
				ScheduleLocalNotification(notificationEvent.time, notificationEvent.alertBody, notificationEvent.badgeNumber, notificationEvent.notificationType);
				break;
			case NotificationEvent.NotificationEventType.LocalPresent:
				PresentLocalNotification(notificationEvent.alertBody, notificationEvent.badgeNumber);
				break;
			case NotificationEvent.NotificationEventType.RegisterRemoteNotification:
				RegisterRemoteNotification(notificationEvent.onRegisterResult);
				break;
			}		
		}
	}	
	/// <summary>
	/// 初始化推播功能
	/// </summary>
	public void Initialize()
	{
		CancelLocalNotifications();//清除所有的Alert Button地方的推播
		ClearLocalNotifications();
	}
	/// <summary>
	/// 清空icon上的數字
	/// </summary>
	void ClearBadgeNumber()
	{
	}

	/// <summary>
	/// 更改Icon上的badge數字
	/// </summary>
	/// <param name="number">要改的數字</param>
	public void ChangeBadgeNumber(int number)
	{
	}

	/// <summary>
	/// 顯示推播
	/// </summary>
	/// <param name="alertBody">推播內容</param>
	/// <param name="badgeNumber">Icon上的數字</param>
	public void PresentLocalNotification(string alertBody, int badgeNumber)
	{
		// Uses the current time as the alarm time, with Count as the category.
		ScheduleLocalNotification(DateTime.Now, alertBody, badgeNumber, NotificationEvent.NotificationType.Count);
	}

	/// <summary>
	/// 排程推播
	/// </summary>
	/// <param name="time">推播顯示時間</param>
	/// <param name="alertBody">推播內容</param>
	/// <param name="badgeNumber">Icon上的數字</param>
	public void ScheduleLocalNotification(DateTime time, string alertBody, int badgeNumber, NotificationEvent.NotificationType notifyType)
	{
		UnityEngine.Debug.Log("NotificationManager->ScheduleLocalNotification->" + time.ToString());
		// The base date is UTC and the local clock time is converted to UTC before counting.
		long localTime = transTo1970milSeconds(time);//當地時間要轉成1970 UTC時間
		NotificationBinding.SetAlarmNotification(localTime, alertBody, notifyType.ToString());
	}
	/// <summary>
	/// 清除所有推送
	/// </summary>
	public void ClearLocalNotifications()
	{
		NotificationBinding.CancelAll();
	}
	/// <summary>
	/// 清除所有收到的推送
	/// </summary>
	public void CancelLocalNotifications()
	{
	}

	/// <summary>
	/// 清除所有收到的的remote推送
	/// </summary>
	public void ClearRemoteNotifications()
	{
	}
	
	/// <summary>
	/// Transtos the1970mil seconds.
	/// </summary>
	/// <returns>The transto1970mil seconds.</returns>
	/// <param name="date">Date.</param>
	private long transTo1970milSeconds(DateTime date)
	{
		DateTime script = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Ticks are 100 ns units, so dividing by 10000 gives milliseconds: a time ten seconds
		// after the epoch is 100,000,000 ticks later and returns 10000. The local time is
		// converted to UTC first, so the result does not depend on the device time zone.
		long milTicks = (date.ToUniversalTime().Ticks - script.Ticks) / 10000;
		UnityEngine.Debug.Log("Smilsec =" + milTicks + "; sec = " + milTicks / 1000 + "; day = " + milTicks / 1000 / 60 / 60 / 24);
		return milTicks;
	}
	
	/// <summary>
	/// Registers the remote notification.
	/// </summary>
	/// <param name="onRegisterResult">On register result.</param>
	private void RegisterRemoteNotification(Action<string> onRegisterResult)
	{
		// A stored token short-circuits the request: the callback is invoked synchronously with
		// the cached value and the binding is not called.
		if(string.IsNullOrEmpty (UnityEngine.PlayerPrefs.GetString (PlayerPrefsKeys.NotificationToken, string.Empty)))
		{
			this.onRegisterCallback = onRegisterResult;
			// The callback is kept in a field because the token arrives later through
			// OnRegisterResult rather than as a return value.
			NotificationBinding.RequestDeviceToken(SENDER_ID, gameObject.name);
		}
		else{
			onRegisterResult(UnityEngine.PlayerPrefs.GetString (PlayerPrefsKeys.NotificationToken, string.Empty));
		}
	}
	public void OnRegisterResult(string deviceToken)
	{
		// Saves the token first so that any later RegisterRemoteNotification call takes the cached
		// branch.
		UnityEngine.PlayerPrefs.SetString (PlayerPrefsKeys.NotificationToken, deviceToken);
		
		if(this.onRegisterCallback != null)
			this.onRegisterCallback(deviceToken);
	}
}
