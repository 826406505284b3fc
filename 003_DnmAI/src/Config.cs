/*
 * Holds app-wide settings: server hosts, data file names, input validation patterns, store links
 * and notification switches. Some values are constants, some are static fields assigned at
 * runtime, and some are read from PlayerPrefs, so local choices persist between sessions.
 */
using UnityEngine;
using System.Xml;
using DivinaMProtocol.Login;

public static class Config
{
    public const string SERVER_IP = "login.studio.example";
    public const string COMMON_CONST_DATA_NAME = "DN_CONSTDATA_JP";
    public const string COMMON_TEXT_DATA_NAME = "DN_TEXTDATA_JP";
    public const string DEFAULT_TEXT_DATA_NAME = "DEFAULT_TEXT";
    public const string UPDATE_FILE_LIST_PATH = "UpdateFileList.txt";
    public const string DISTRIBUTION_SETTING_XML = "DistributionSetting.bin";
    public const string ANNOUNCE_CONTENT_FILE = "AnnounceContent.txt";

    /// <summary>
    /// Allows only ASCII letters and digits; the pattern also matches an empty string, so length is
    /// enforced separately by the min and max constants (6 to 12).
    /// </summary>
    public const string PASSWORL_REGEX = "^[a-zA-Z0-9]*$";
    public const int PASSWORL_LENGHT_MIN = 6;
    public const int PASSWORL_LENGHT_MAX = 12;
    public const int NICKNAME_LENGHT_MAX = 6;
    /// <summary>
    /// The local part must start and end with an alphanumeric character, each domain label must
    /// too, and the final label is 2 to 9 letters.
    /// </summary>
    public const string MAIL_REGEX = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
    /// <summary>
    /// Allows digits, ASCII letters, kana, bopomofo and CJK ideograph ranges; an empty string also
    /// matches, so length must be checked elsewhere.
    /// </summary>
    public const string NAME_REGEX = @"^[〃-々ゝ-ゞ0-9A-Za-zぁ-ゖァ-ヶㄅ-ㄩー-ヾ㐀-䶵一-鿋\uF900-\uFA6D]*$";

    #region Store Page

    public static string TermsOfUseUrl;

    public static string ContanctUsUrl;

    public static string TermsOfStoreUrl;

    /// <summary>
    /// Null until assigned; StorePage falls back to a fixed URL while it is empty.
    /// </summary>
    public static string APP_STORE_URL = null;

    public static string ANDROID_STORE_URL = null;

    #endregion

    #region Lower API

    public static string PATCH_IP = "cdn.studio.example";

    /// <summary>
    /// Starts as an empty XmlDocument that holds region settings once loaded.
    /// </summary>
    public static XmlDocument regionSettingDoc = new XmlDocument();

    public static string InMaintenanceAnnounce = string.Empty;

    public static bool IsSemiDebugMode
    {
        get
        {
            // Checked on every read, so the mode follows whether that package is installed at the
            // moment.
            return CommonBinding.IsInstalled("com.galnevia.galneviaqa");
        }
    }

    #endregion

    #region Logic

    public static string LoginServerURL
    {
        get
        {
			string serverIp = PlayerPrefs.GetString("IP", SERVER_IP);
            return string.Format("http://{0}/DNMLoginServer/", serverIp);
        }
    }

    public static string UserAgent
    {
        get
        {
            // Product name and version are fixed strings; only the operating system part varies by
            // device.
            return string.Format("{0} {1} ({2})", "DNM", "1.0", SystemInfo.operatingSystem);
        }
    }

    public static string DeviceToken;

    public static ConnectToLoginServerReq.Login_Type LoginType = ConnectToLoginServerReq.Login_Type.LT_OTHER;

    public static string PatchURL
    {
        get
        {
            string curPatchIp = PATCH_IP;
            return string.Format("http://{0}/", curPatchIp);
        }
    }

    public static bool EnableActionPointNotification
    {
        get
        {
            // The notification switches are stored as 1 or 0; the default of 1 means each is on
            // until the player turns it off.
            return PlayerPrefs.GetInt("apNotificationPlayerPrefsKeys", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("apNotificationPlayerPrefsKeys", value ? 1 : 0);
        }
    }

    public static bool EnableChallengePointNotification
    {
        get
        {
            return PlayerPrefs.GetInt("cpNotificationPlayerPrefsKeys", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("cpNotificationPlayerPrefsKeys", value ? 1 : 0);
        }
    }

    public static bool EnableBattleMessageNotification
    {
        get
        {
            return PlayerPrefs.GetInt("battleNumberNotificationPlayerPrefsKeys", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("battleNumberNotificationPlayerPrefsKeys", value ? 1 : 0);
        }
    }

    public static bool EnableTreasurePointNotification
    {
        get
        {
            return PlayerPrefs.GetInt("tpNotificationPlayerPrefsKeys", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("tpNotificationPlayerPrefsKeys", value ? 1 : 0);
        }
    }

    public static string StorePage
    {
        get
        {
            string url = null;
            // A non-empty ANDROID_STORE_URL takes priority over the built-in Play Store address.
            url = ANDROID_STORE_URL;
            if (!string.IsNullOrEmpty(url))
            {
                return url;
            }
            url = string.Format("https://play.google.com/store/apps/details?id={0}", "com.studio.game.google");
            return url;
        }
    }

    public static string BulletinURL;

    #endregion
}
