/*
 * Runs the startup sequence that comes before the next scene. It sets up the built-in font, loads
 * default text data, downloads and applies the region list, then shows a splash image. Start fills
 * a queue of steps, and Next runs them one at a time. Each step, or the asynchronous callback it
 * registers, must call Next once to advance, so the order holds even across downloads. The running
 * step is kept so a retry can run it again, and an empty queue loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using DivinaMProtocol.Common;
using System.Text;
using System.IO;

public class PreloadController : UIView
{
    [SerializeField]
    private ImagePlayer imagePlayer;
    private IVersion appVersion;
    /// <summary>
    /// Steps still to run, in order. The queue is filled once in Start and drained by Next.
    /// </summary>
    private Queue<System.Action> queue;
    /// <summary>
    /// The step last taken from the queue. RetryHandler calls it again, which after a failed region
    /// download means UpdateRegionInformation.
    /// </summary>
    private System.Action currentMethod;
    private MultiLoader loader;

    public UIAtlas mainAtlas;

    protected override void Start()
    {
        base.Start();
        // This subscribes before the queue starts, because the end of image playback raises
        // FinishEvent, and that drives the final Next.
        this.imagePlayer.FinishEvent += ImagePlayEndHandler;
        this.queue = new Queue<System.Action>();
        this.queue.Enqueue(AppSetup);
        this.queue.Enqueue(UpdateDefaultText);
        this.queue.Enqueue(UpdateRegionInformation);
        this.queue.Enqueue(ShowImage);
        // 播放結束直接載入下個場景
		this.Next();
    }

    private void UpdateRegionInformation()
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading);

        var filePath = string.Format("http://{0}/Region/{1}", Config.PATCH_IP, "DistributionSetting.bin");
        var token = Singleton<AssetManager>.Instance.LoadURL(filePath, AssetType.BYTES);

        // The step ends here without calling Next. The sequence resumes only from
        // LoadRegionComplete, or waits at the retry dialog raised by LoadRegionError.
        token.OnComplete += LoadRegionComplete;
        token.OnError += LoadRegionError;
    }

    private void LoadRegionComplete(IAssetToken token)
    {
        byte[] docBytes = null;
        docBytes = token.Content as byte[];

        // If the download yields no bytes, the document is not reloaded and the regions already
        // registered stay, but a default region is still chosen below.
        if (docBytes != null)
        {
            // The payload is GZip-compressed text. It is turned back into UTF-8 bytes because
            // XmlDocument.Load reads it here from a stream.
            var decoded = Galnevia.Common.StringCompressor.GZipDecompress(docBytes);
            var bytes = Encoding.UTF8.GetBytes(decoded);
            var newStream = new MemoryStream(bytes);
            Config.regionSettingDoc.Load(newStream);
            ReloadRegionXMLSetting(Config.regionSettingDoc);
        }

        // If no region can be chosen, a relogin dialog is shown and Next is not called, so the
        // sequence stops here.
        if (!UpdateDefaultRegion())
        {
            DNMTools.ShowReloginDialog(ConstDataUtil.GetMessage(7));
            return;
        }
        Next();
    }

    private void LoadRegionError(IAssetToken token, string error)
    {
        Debug.LogWarning(error);
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        // Retry reruns currentMethod, which is UpdateRegionInformation at this point, so the
        // loading view opens and the download starts over.
        DNMTools.ShowRetryDialog(new UIEventListener.VoidDelegate(RetryHandler));
        return;
    }

    private void ReloadRegionXMLSetting(XmlDocument xmlDoc)
    {
        // Registrations start from an empty set each time the document is applied.
        Singleton<LoginServerService>.Instance.ClearRegionSetting();
        List<RegionSetting> settings = ParseRegionSettingFromXML(xmlDoc);
        var deviceVersion = DNMTools.GetDeviceVersion();

        foreach (var setting in settings)
        {
            if (Config.IsSemiDebugMode)
            {
                // 只有半Debug模式才會自動連正確Region，否則玩家先會判斷是否可連Region，之後才根據條件連正確Region
                Singleton<LoginServerService>.Instance.RegistNewRegion(setting);
            }
            else
            {
                // Outside semi-debug mode, a world is registered only if its AccessVersion equals
                // CommonData.AppVersion and its build list holds this client's build. For example,
                // builds 3,5 with client build 4 skip the world.
                if (setting != null
                    && setting.Ver == CommonData.AppVersion
                    && setting.AccessBuild.Contains(DNMTools.GetClientBuild()))
                {
                    Singleton<LoginServerService>.Instance.RegistNewRegion(setting);
                }
            }
        }
    }

    public List<RegionSetting> ParseRegionSettingFromXML(XmlDocument xmlDoc)
    {
        List<RegionSetting> settings = new List<RegionSetting>();

        // Only RegionWorld children of RegionRoot whose trimmed RegionName equals
        // CommonData.Region_Name are read. Each of their WorldSetting children becomes one
        // setting.
        foreach (XmlNode node in xmlDoc["RegionRoot"].ChildNodes)
        {
            if (node.Name != "RegionWorld")
                continue;

            // 目前已無區域分野，但如果實際遊戲還是有要分在不同區域的話留著吧
            var regionNode = node["RegionName"];
            if (regionNode == null || regionNode.InnerText.Trim() != CommonData.Region_Name)
                continue;
            foreach (XmlNode worldSet in node.ChildNodes)
            {
                if (worldSet.Name != "WorldSetting")
                    continue;
                var setting = ParseRegionSetting(worldSet);
                // ParseRegionSetting always returns a new object, so every WorldSetting is added.
                if (setting != null)
                    settings.Add(setting);
            }
        }
        return settings;
    }

    /// <summary>
    /// Unknown child elements are ignored, and missing ones leave their field at its default.
    /// Values are trimmed, and Status is converted to a byte. AccessClientBuild is a comma list, so
    /// "3, 5" adds 3 and 5, since int.Parse accepts surrounding spaces.
    /// </summary>
    public RegionSetting ParseRegionSetting(XmlNode node)
    {
        RegionSetting setting = new RegionSetting();
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name == "WorldName")
            {
                setting.Name = child.InnerText.Trim();
            }
            else if (child.Name == "WorldID")
            {
                setting.ServerID = child.InnerText.Trim();
            }
            else if (child.Name == "LoginServerUrl")
            {
                setting.Url = child.InnerText.Trim();
            }
            else if (child.Name == "Status")
            {
                setting.Status = System.Convert.ToByte(child.InnerText.Trim());
            }
            else if (child.Name == "AccessVersion")
            {
                setting.Ver = child.InnerText.Trim();
            }
            else if (child.Name == "AccessClientBuild")
            {
                var builds = child.InnerText.Trim().Split(new char[] { ',' });
                foreach (string build in builds)
                {
                    setting.AccessBuild.Add(int.Parse(build));
                }
            }
        }
        return setting;
    }

    /// <summary>
    /// Picks the login region. It first takes the region matching the stored IP. Failing that,
    /// outside semi-debug mode, it takes a valid region from the service and saves that region's
    /// Url as the new stored IP. In semi-debug mode it succeeds without setting a region.
    /// </summary>
    private bool UpdateDefaultRegion()
    {
        var storedIP = PlayerPrefs.GetString("IP", "login.example");
        var correctRegion = Singleton<LoginServerService>.Instance.isCurrentIPCorrect(storedIP);
        if (correctRegion != null)
        {
            Singleton<LoginServerService>.Instance.CurrentRegion = correctRegion;

            return true;
        }

        if (!Config.IsSemiDebugMode)
        {
            var validRegion = Singleton<LoginServerService>.Instance.GetValidRegion();
            if (validRegion != null)
            {
                PlayerPrefs.SetString("IP", validRegion.Url);
                Singleton<LoginServerService>.Instance.ServerUrl = Config.LoginServerURL;
                Singleton<LoginServerService>.Instance.CurrentRegion = validRegion;

                return true;
            }
        }
        else
        {
            // 如果是SemiDebug 則不論有無PlayerPrefs皆吃Config設定
            return true;
        }

        return false;
    }

    private void AppSetup()
    {
        // Only a dynamic font has its font names replaced; otherwise nothing changes and the step
        // just advances.
        var font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        // 如果是動態字型就改變使用的字元陣列
        if (font != null && font.dynamic)
        {
            Debug.LogWarning("========================================================");
            Debug.LogWarning(string.Format("Get fontName = {0}", font.fontNames));
            // 設置字型名稱
            font.fontNames = new string[] { "Droid Sans Fallback", "Droid Sans" };
            Debug.LogWarning(string.Format("New fontName = {0}", font.fontNames));
            Debug.LogWarning("========================================================");
        }

        this.Next();
    }

    private void RetryHandler(GameObject go)
    {
        if (this.currentMethod != null)
        {
            this.currentMethod();
        }
    }

    private void ImagePlayEndHandler()
    {
        // Unsubscribing first means a later FinishEvent cannot advance the queue a second time.
        this.imagePlayer.FinishEvent -= ImagePlayEndHandler;
        this.Next();
    }

    private void UpdateDefaultText()
    {
        var filePath = string.Format("pcz/{0}.pcz", "DEFAULT_TEXT");
        var token = Singleton<AssetManager>.Instance.LoadStreamingAsset(filePath, AssetType.BYTES);
        token.OnComplete += DefaultTextCompleteHandler;
        token.OnError += TextDataErrorHandler;
    }

    private void DefaultTextCompleteHandler(IAssetToken token)
    {
        try
        {
            // The reader is cleared and set to lazy mode before reading. Any exception is logged
            // and the sequence still advances, so bad text data does not block startup.
            Galnevia.Common.ConstDataReader.Instance.Clear();
            Galnevia.Common.ConstDataReader.Instance.isLazyMode = true;
            Galnevia.Common.ConstDataReader.Instance.ReadData(token.Content as byte[]);
            this.Next();
        }
        catch (System.Exception exception)
        {
            Debug.LogException(exception);
            this.Next();
        }
    }

    private void TextDataErrorHandler(IAssetToken token, string error)
    {
        // A failed text load is logged and the next step runs anyway.
        Debug.LogWarning(error);
        this.Next();
    }

    private void ShowImage()
    {
        var texture = Resources.Load<Texture2D>("Localization/U_LOGIN_002_2");
        if (texture != null)
        {
            this.imagePlayer.AddImage(texture, 512, 256);
            this.imagePlayer.Play();
        }
        else
        {
            // Without the texture, the end handler is called directly, so the queue continues as
            // if the image had played.
            this.ImagePlayEndHandler();
        }
    }

    private void Next()
    {
        // Steps run synchronously inside Next, so a step that calls Next directly, such as
        // AppSetup, nests the following step inside this call.
        if (this.queue.Count > 0)
        {
            this.currentMethod = this.queue.Dequeue();
            this.currentMethod();
        }
        else
        {
            this.CompleteHandler();
        }
    }

    private void CompleteHandler()
    {
        // Loads the scene after the current one by build index, so scene 2 leads to scene 3.
        Application.LoadLevel(Application.loadedLevel + 1);
    }
}
