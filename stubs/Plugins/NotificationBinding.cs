// Stand-in for the native push/local notification plug-in (NotificationBinding): alarms are only
// kept in a list, and there is no push service, so the device token comes back empty.
using System.Collections.Generic;
using UnityEngine;

public static class NotificationBinding
{
	public class Alarm
	{
		public long time;
		public string body;
		public string type;
	}

	public static readonly List<Alarm> Alarms = new List<Alarm>();

	/// <param name="time">Milliseconds since 1970.</param>
	public static void SetAlarmNotification(long time, string body, string type)
	{
		Alarms.Add(new Alarm { time = time, body = body, type = type });
	}

	public static void CancelAll()
	{
		Alarms.Clear();
	}

	/// <summary>
	/// Answers as the native side does, by calling OnRegisterResult on the named object; without
	/// a push service the token is empty.
	/// </summary>
	public static void RequestDeviceToken(string senderId, string objectName)
	{
		GameObject receiver = GameObject.Find(objectName);
		if (receiver != null)
		{
			receiver.SendMessage("OnRegisterResult", string.Empty, SendMessageOptions.DontRequireReceiver);
		}
	}
}
