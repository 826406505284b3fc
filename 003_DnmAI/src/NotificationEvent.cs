/*
 * Carries one notification request through GameEventManager under a fixed event name. The type
 * field selects the action, and the other fields supply its time, text, badge number and category.
 * For registration, a callback receives the device token.
 */
using UnityEngine;
using System;

/// <summary>
/// 封包指令事件
/// </summary>
public class NotificationEvent : GameEvent
{	
	public const string EVENT_NAME = "NotificationEvent";

	public enum NotificationEventType
	{
		ClearArrivedNotifications,
		CancelScheduledNotifications,
		LocalSchedule,
		LocalPresent,
		ReceiveLocalNotification,
		ReceiveRemoteNotification,
		RegisterRemoteNotification,
	}
	
	public enum NotificationType
	{
		APFull, //AP回滿
		CPFull, //CP回滿
		Activity, //活動開啟
		APFullRepeat, //AP回滿1
		CPFullRepeat, //CP回滿1
		Leave1, //睏啦(第一天)
		Leave2, //睏啦(第七天)
		/// <summary>
		/// PresentLocalNotification passes this member as the category for notifications shown at
		/// once.
		/// </summary>
		Count,
		PVP,     //PVP開始
		TPFull, //TP回滿
		TPFullRepeat, //TP回滿重複推送
	}
	
	public NotificationEventType type;
	public DateTime time;
	public string alertBody;
	public int  badgeNumber;
	public NotificationType notificationType;
	public Action<string> onRegisterResult;

	public NotificationEvent()
	{
		name = EVENT_NAME;
	}	
}
