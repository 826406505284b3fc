using System;
using System.Globalization;

/// <summary>
/// URL helpers for asset downloads.
/// </summary>
public static class WebUtil
{
	/// <summary>The path resolved against the base URL (a base without a final '/' still counts as a folder).</summary>
	public static string CombineURL(Uri baseUri, string path)
	{
		string b = baseUri.AbsoluteUri;
		if (!b.EndsWith("/"))
		{
			b += "/";
		}
		return new Uri(new Uri(b), path.TrimStart('/')).AbsoluteUri;
	}

	/// <summary>The URL with a changing query value, so no browser or proxy cache answers it.</summary>
	public static string GetNoCacheURL(string url)
	{
		string stamp = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
		return url + (url.Contains("?") ? "&" : "?") + "nocache=" + stamp;
	}
}
