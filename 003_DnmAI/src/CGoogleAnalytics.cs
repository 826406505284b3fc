/*
 * Creates a GoogleAnalyticsForApps tracker in Awake, labelled with the app name plus platform and
 * the version plus client build. Start opens a session, and every logged exception is reported as
 * both an event and an exception.
 */
using UnityEngine;

public class CGoogleAnalytics : MonoBehaviour
{

    public GoogleAnalyticsForApps GoogleAnalytics
    {
        get
        {
            return googleAnalytics;
        }
    }

    public const string PROFILE_ID = "UA-XXXXXXXX-X";

    GoogleAnalyticsForApps googleAnalytics;
    
    // Use this for initialization
    void Awake()
    {
        googleAnalytics = new GoogleAnalyticsForApps
            (PROFILE_ID, string.Format("{0}({1})", CommonBinding.GetName(), Application.platform),
            string.Format("{0} build.{1}", CommonBinding.GetVersion(), DNMTools.GetClientBuild()), this);
        // Hooks into the debug log so that LogHandler sees every logged message; only exceptions
        // are reported.
        DebugUtil.RegisterLogCallback(LogHandler);
    }

    void Start()
    {
        GoogleAnalytics.TrackSession(true);
    }

    void LogHandler(string condition, string stack, LogType type)
    {
        if (type == LogType.Exception)
        {
            GoogleAnalytics.TrackEvent("Exception", string.Empty, string.Empty);
            // The stack is appended only when it is non-empty, for example "msg, stack=...".
            GoogleAnalytics.TrackException(condition + (string.IsNullOrEmpty(stack) ? string.Empty : ", stack=" + stack), false);
        }
    }
}
