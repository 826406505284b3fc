using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Fills text from the data tables: "{0}", "{1}"... take the values in order, as do "$V1", "$V2"...
/// (the data's own markers; a placeholder with no value stays as it is; "{4:00}" formats a number
/// as string.Format does), and the two
/// characters "\n" become a line break, as a table cell cannot hold one.
/// </summary>
public static class StringParseUtil
{
	private static readonly Regex Placeholder = new Regex(@"\{(\d+)(?::([^}]*))?\}|\$V(\d+)");

	public static string Parse(string text, params object[] values)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		text = text.Replace("\\n", "\n");
		if (values == null || values.Length == 0)
		{
			return text;
		}
		return Placeholder.Replace(text, m =>
		{
			int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)
				: int.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) - 1;
			if (index < 0 || index >= values.Length)
				return m.Value;
			System.IFormattable number = values[index] as System.IFormattable;
			return number != null && m.Groups[2].Success ? number.ToString(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)
				: System.Convert.ToString(values[index], System.Globalization.CultureInfo.InvariantCulture);
		});
	}
}

/// <summary>
/// Keys of the values kept in PlayerPrefs.
/// </summary>
public static class PlayerPrefsKeys
{
	public const string NotificationToken = "NotificationToken";
}

/// <summary>
/// Lets several handlers hear the engine's log, where the engine keeps only one callback.
/// </summary>
public static class DebugUtil
{
	private static Application.LogCallback handlers;

	public static void RegisterLogCallback(Application.LogCallback handler)
	{
		if (handlers == null)
		{
			Application.logMessageReceived += Dispatch;
		}
		handlers -= handler;
		handlers += handler;
	}

	private static void Dispatch(string condition, string stackTrace, LogType type)
	{
		if (handlers != null)
		{
			handlers(condition, stackTrace, type);
		}
	}
}
