/*
 * Keeps a client-side estimate of server time. Startup fixes the epoch shifted by the time zone
 * and records a server timestamp, and later reads advance that timestamp by the local time
 * elapsed.
 */
using System;
using UnityEngine;

public class ServerTime
{
	private static ServerTimeImpl instance = new ServerTimeImpl();

	private static readonly DateTime basicStandardTime = new DateTime(1970, 1, 1, 0, 0, 0,DateTimeKind.Utc);
	public static DateTime StandardTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	private static bool StartUpReady = false;

	public static DateTime Date
	{
		get
		{
			if (Ready == false)
			{
				Debug.LogWarning("ServerTime尚未初始化，請先呼叫ServerTime.Startup()");
				// Before Startup, this returns StandardTime, which is still the plain epoch, after
				// logging a warning.
				return StandardTime;
			}

			return instance.Date;
		}
	}

	//--------------------------UnixTimeStamp
	public static int UnixTimeStamp
	{
		get
		{
			if (Ready == false)
				return 0;

			double d;
			TimeSpan tSpan;
			tSpan = instance.Date - StandardTime;
			d = tSpan.TotalSeconds;

			try
			{
				// Convert.ToInt32 rounds the seconds and throws outside the int range; that case
				// is logged and returns 0.
				return Convert.ToInt32(d);
			}
			catch (Exception exp)
			{
				Debug.LogException(exp);
				return 0;
			}
		}
	}

	public static bool Ready
	{
		get { return StartUpReady; }
	}

	public static void Startup(int unixTimeStamp, int timeZone)
	{
		// Example: timeZone 8 and timestamp 3600 place StandardTime eight hours after the epoch
		// and the server time one hour after that.
		StandardTime = basicStandardTime.AddHours(timeZone);
		StandardTime = DateTime.SpecifyKind(StandardTime, DateTimeKind.Local);
		SyncServerTime(unixTimeStamp);
		StartUpReady = true;
	}

	public static void SyncServerTime(int unixTimeStamp)
	{
		DateTime serverTime = UnixTimeStampToDateTime(unixTimeStamp);
		instance.SyncServerTime(serverTime);
	}

	public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
	{
		return StandardTime.AddSeconds(unixTimeStamp);
	}
}

internal class ServerTimeImpl
{
	private DateTime serverTime;
	private DateTime prevTime;

	public void Startup(DateTime serverTime)
	{
		SyncServerTime(serverTime);
	}

	public void SyncServerTime(DateTime serverTime)
	{
		this.serverTime = serverTime;
		prevTime = DateTime.Now;
	}

	public DateTime Date
	{
		get
		{
			DateTime now = DateTime.Now;
			// Each read adds the local time elapsed since the previous read or sync, then moves
			// prevTime forward, so the estimate follows the local clock between syncs.
			serverTime = serverTime.AddSeconds((now - prevTime).TotalSeconds);
			prevTime = now;
			return serverTime;
		}
	}
}
