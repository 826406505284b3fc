// Stand-in for the Google Analytics plug-in (GoogleAnalyticsForApps): nothing is sent; each hit is
// written to the log.
using UnityEngine;

public class GoogleAnalyticsForApps
{
	private readonly string profileId;
	private readonly string appName;
	private readonly string appVersion;

	public GoogleAnalyticsForApps(string profileId, string appName, string appVersion, MonoBehaviour owner)
	{
		this.profileId = profileId;
		this.appName = appName;
		this.appVersion = appVersion;
	}

	public void TrackSession(bool start)
	{
		Debug.Log(string.Format("GA[{0}] session {1}: {2} {3}", profileId, start ? "start" : "end", appName, appVersion));
	}

	public void TrackEvent(string category, string action, string label)
	{
		Debug.Log(string.Format("GA[{0}] event {1}/{2}/{3}", profileId, category, action, label));
	}

	public void TrackException(string description, bool fatal)
	{
		Debug.Log(string.Format("GA[{0}] exception (fatal={1}): {2}", profileId, fatal, description));
	}
}
