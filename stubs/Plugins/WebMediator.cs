// Stand-in for the native web view plug-in (WebMediator): no web view is drawn; it holds the
// state the game sets (visibility, URL, margins, user agent) and has no page messages to give.
using UnityEngine;

/// <summary>
/// A message a page sends to the game through the native web view.
/// </summary>
public class WebMediatorMessage
{
	public string path;
}

public static class WebMediator
{
	private static bool installed;
	private static bool visible;
	private static bool transparent;
	private static string url;
	private static string userAgent;
	private static int left, top, right, bottom;

	public static void Install()
	{
		installed = true;
	}

	public static void UpdateUserAgent(string agent)
	{
		userAgent = agent;
	}

	public static void MakeTransparentWebViewBackground()
	{
		transparent = true;
	}

	public static void LoadUrl(string newUrl)
	{
		url = newUrl;
	}

	public static void SetMargin(int marginLeft, int marginTop, int marginRight, int marginBottom)
	{
		left = marginLeft;
		top = marginTop;
		right = marginRight;
		bottom = marginBottom;
	}

	public static void Show()
	{
		visible = installed;
	}

	public static void Hide()
	{
		visible = false;
	}

	public static bool IsVisible()
	{
		return visible;
	}

	/// <summary>
	/// No page is loaded, so no page ever sends a message.
	/// </summary>
	public static WebMediatorMessage PollMessage()
	{
		return null;
	}
}
