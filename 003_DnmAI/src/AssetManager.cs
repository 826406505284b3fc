/*
 * Downloads, caches and hands out game assets. Each request becomes an AssetToken in tokenList,
 * backed either by a WWW request or by a memory-cache hit, and Update polls the tokens every frame
 * until each one finishes, fails or is cancelled. Initialize must run first: it reads the local
 * file list and any saved diff list from the file cache. CheckVersion downloads the server file
 * list, diffs it against the local copy and stores the result, and CheckNeedUpdate uses that diff
 * to choose between the server URL and the local file. Finished data can be written to local
 * storage, which removes it from the diff, and converted objects go into the memory cache with
 * reference counts; the diff is saved on pause, quit and destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///  資源下載管理
/// </summary>
public class AssetManager :  Singleton<AssetManager>
{
    /// <summary>
    /// Inserted before the file list's extension to name the stored diff list; Initialize builds
    /// diffFileListPath from it.
    /// </summary>
    private const string SUFFIX_DIFF = "_diff";

    /// <summary>
    /// 是否可以使用資源管理器載入
    /// </summary>
    private static bool isAvaiable;

    /// <summary>
    /// 檔案下載重試次數(預設-1=無限次)
    /// </summary>
    public int retryTimes = -1;

    /// <summary>
    /// 檔案下載超時時間
    /// </summary>
    public int timeoutSeconds = 30;

    /// <summary>
    /// URL位置(根目錄The URL of root directory)
    /// </summary>
    private Uri assetUri;

    /// <summary>
    /// 檔案快取
    /// </summary>
    private FileCache localCache;

    /// <summary>
    /// 記憶體資源快取 
    /// </summary>
    private MemoryCache memoryCache;

    /// <summary>
    /// 差異資源資訊
    /// </summary>
    private AssetVersionInfo diffAssetsInfo;

    /// <summary>
    /// 目前資源資訊
    /// </summary>
    private AssetVersionInfo currentAssetsInfo;

    /// <summary>
    /// 差異資源清單檔案位置
    /// </summary>
    private string diffFileListPath;

    /// <summary>
    /// 資源清單 AssetsList
    /// </summary>
    private string fileListPath;

    /// <summary>
    /// Token 列表
    /// </summary>
    private List<AssetToken> tokenList = new List<AssetToken>();

    /// <summary>
    /// 是否運作中
    /// </summary>
    private bool isRunning;

    /// <summary>
    /// 資源版本號解析器
    /// </summary>
    private IAssetVersionParser versionParser;

    /// <summary>
    /// 檔案與資源型態對應表
    /// </summary>
    private Dictionary<string, AssetType> typeMap;

    /// <summary>
    /// 版本號更新回呼
    /// </summary>
    private Action<bool> updateVersionCallback;

    /// <summary>
    /// 是否已經完成初始化
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// 下載檔案大小
    /// </summary>
    private int loadedBytes;

    /// <summary>
    /// 是否檢查資源大小
    /// </summary>
    private bool isCheckSize = true;

    /// <summary>
    /// PC編輯器的檔案對應表記錄
    /// </summary>
    private Dictionary<string, string> editorFileMap;

    /// <summary>
    /// 是否可以使用資源管理器進行載入
    /// </summary>
    public static bool IsAvaiable
    {
        get
        {
            return isAvaiable;
        }
    }

    /// <summary>
    /// 取得記憶體快取
    /// </summary>
    public MemoryCache Cache
    {
        get
        {
            return memoryCache;
        }
    }

    /// <summary>
    /// 電體庫內物件數量
    /// </summary>
    public int CachedNum
    {
        get
        {
            // Requires Initialize to have set memoryCache first.
            return memoryCache.Count;
        }
    }

    /// <summary>
    /// 是否正在工作中
    /// </summary>
    public bool IsRunning
    {
        get
        {
            // Reports the component's enabled flag. CheckDownload sets it when a token is queued,
            // and Update clears it once tokenList is empty.
            return enabled;
        }
    }

    /// <summary>
    /// 正在下載的檔案數量
    /// </summary>
    public int LoadingNum
    {
        get
        {
            // Counts every queued token, including memory-cache hits that are waiting for the next
            // Update to deliver them.
            return tokenList.Count;
        }
    }

    /// <summary>
    /// 是否要檢查載入資料的檔案大小
    /// </summary>
    public bool IsCheckSize
    {
        get
        {
            return isCheckSize;
        }
        set
        {
            isCheckSize = value;
        }
    }

    /// <summary>
    /// 取得串流資料存放的位置, ex: E:/[Project Name]/Assets/StreamingAssets/
    /// </summary>
    public static string StreamingFolderURL
    {
        get
        {
            string path = Application.streamingAssetsPath;
            // A path without a scheme is a plain file-system path, so it is turned into a file
            // URL; a path that already carries a scheme is kept as it is.
            if (!path.Contains("://"))
            {
                path = new Uri(path).AbsoluteUri;
            }

            // The trailing slash lets ConvertToStreamingURL append a relative path by plain
            // concatenation.
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            return path;
        }
    }

    /// <summary>
    /// Gets the data folder URL.
    /// </summary>
    /// <value>The data folder URL.</value>
    public static string DataFolderURL
    {
        get
        {
            string path = Application.persistentDataPath;
            // The slash is added before building the Uri, so AbsoluteUri keeps it and callers can
            // append relative paths directly.
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            return new Uri(path).AbsoluteUri; // uri.AbsoluteUri 
        }
    }

    /// <summary>
    /// 取得版本號解析器
    /// </summary>
    public IAssetVersionParser VersionParser
    {
        get
        {
            return versionParser;
        }
    }

    /// <summary>
    /// 目前版本號
    /// </summary>
    public int NowVersion
    {
        get
        {
            // Gives 0 before Initialize has run.
            return this.currentAssetsInfo != null ? this.currentAssetsInfo.Version : 0;
        }
    }

    /// <summary>
    ///  處理程式結束
    /// </summary>
    void OnApplicationQuit()
    {
        // Persists the pending diff so files still waiting to be re-downloaded stay marked after a
        // restart.
        this.SaveDiff();
        AssetManager.isAvaiable = false;
    }

    /// <summary>
    ///  遊戲暫停(離開或再進入遊戲)
    /// </summary>
    /// <param name="isPause">True or False</param>
    void OnApplicationPause(bool isPause)
    {
        // Only the move into the paused state saves; resuming does nothing.
        if (!isPause) return;
        this.SaveDiff();
    }

    protected override void OnDestroy()
    {
        this.SaveDiff();
        base.OnDestroy();
    }

    /// <summary>
    /// 儲存資源差異資訊
    /// </summary>
    public void SaveDiff()
    {
        // diffAssetsInfo stays null until a diff file is found at Initialize or CheckVersion
        // completes, so calling this before Initialize never reaches the null versionParser.
        if (diffAssetsInfo != null)
        {
            SaveToLocal(diffFileListPath, versionParser.ToBytes(diffAssetsInfo));
        }
    }

    /// <summary>
    /// 初始化(Initialize)
    /// </summary>
    /// <param name="serverURL">檔案下載伺服器的Url (ex:http://localhost/unity3d/)</param>
    /// <param name="fileListPath">版本對應檔案表 assetsList 的名稱</param>
    /// <param name="parser">assetsList 的解析器</param>
    /// <param name="localCache">檔案快取委託</param>
    /// <param name="memoryCache">記憶體快取委託</param>
    public void Initialize(string serverURL, string fileListPath, IAssetVersionParser parser, FileCache localCache = null, MemoryCache memoryCache = null)
    {
        // Every later call returns at once, so a different server URL after this needs ChangeUrl.
        if (isInitialized) return;     // 避免重複初始化

        isInitialized = true;

        // 1. 初始化緩存管理器
        if (localCache == null)
        {
            // The default file cache is created under the name "download".
            localCache = new FileCache("download");
        }

        if (memoryCache == null)
        {
            memoryCache = new MemoryCache();
        }

        // 初始化
        this.memoryCache = memoryCache;
        this.localCache = localCache;


        // 2. 取得版本資訊
        this.assetUri = new Uri(serverURL);
        this.versionParser = parser;
        this.fileListPath = fileListPath; // assetsList (檔案對應表) 

        // 3. 讀取現存的檔案清單
        if (LocalContains(fileListPath))
        {
            // The local file list sets currentAssetsInfo, which LoadAsset uses to look up expected
            // sizes and the List methods use to enumerate files.
            this.currentAssetsInfo = versionParser.Parse(GetBytesFromLocal(fileListPath));
        }
        else
        {
            // With an empty version-0 list, LoadAsset gets size 0 for every path, which turns off
            // the size check in Update.
            currentAssetsInfo = new AssetVersionInfo(0);
        }

        // 4. 取得差異檔位置
        string fileName = Path.GetFileName(fileListPath);


        // ex: list_en1.data(for version 1.0.1) -> list_en1_diff.data
        diffFileListPath = Path.GetFileNameWithoutExtension(fileName) + SUFFIX_DIFF + Path.GetExtension(fileName);

        // 5. 讀取現存的差異檔案
        if (LocalContains(diffFileListPath))
        {
            // diffFileListPath holds only the file name, so the diff lives at the cache root even
            // when the list is in a subfolder; for example "lists/assetList.data" gives
            // "assetList_diff.data".
            this.diffAssetsInfo = versionParser.Parse(GetBytesFromLocal(diffFileListPath));
        }
        else
        {
            // With no diff, CheckNeedUpdate depends only on whether the file exists in the local
            // cache.
            this.diffAssetsInfo = null;
        }

        // 6. 完成檢查
        AssetManager.isAvaiable = true;
    }

    /// <summary>
    /// 開始檢查更新(更新Download mirror list之檔案的本機位置與url的相對關係表)
    /// </summary>
    /// <param name="callback">檢查完成，是否成功</param>
    public void CheckVersion(Action<bool> callback)
    {
        // A single field holds the callback, so calling again before completion replaces the
        // earlier callback.
        this.updateVersionCallback = callback; // 更新的資源是否與目前在本機的可以相容

        // fileListPath: Project/Local/PersistentData/download/assetList(檔案對應表)
        AssetToken token = new AssetToken(fileListPath, AssetType.BYTES, 0);

        // The list is not saved on arrival (isSaveToLocal false) because the complete handler must
        // first read the old local copy to diff against it. The URL gets the no-cache form.
        this.LoadAssetWithWWW(ConvertToURL(token.Path, true), token, false, false);

        // Completion is only reported from a later Update, so attaching the handlers after the
        // request has started still catches the result.
        token.OnError += AssetVersionErrorHandler;
        token.OnComplete += AssetVersionCompleteHandler;
    }

    /// <summary>
    /// 更新版本資訊成功(分析 server 端Download mirror list與檔案位置的關係清單)
    /// </summary>
    /// <param name="token">載入的Token</param>
    private void AssetVersionCompleteHandler(IAssetToken token)
    {
        byte[] newData = token.Content as byte[];
        AssetVersionInfo newInfo = versionParser.Parse(newData); // 解析getBytes()

        // 分析 Initial.data 檔案內容
        if (newInfo == null)  // 解析失敗
        {
            // When parsing fails, the local list and the diff stay untouched, and the caller
            // receives false.
            AssetVersionErrorHandler(token, "解析失敗");
            return;
        }

        AssetVersionInfo difference;  // (用來記錄變化中的server端'Download mirror list'與專案位置的關係清單)
        // This read must happen before the new list overwrites the same path below.
        byte[] localBytes = this.GetBytesFromLocal(token.Path); // token.path: download/assetList

        if (localBytes != null)  // 如果本機已有檔案清單
        {
            AssetVersionInfo localInfo = this.versionParser.Parse(localBytes);

            // 檢查版本差異，並取得差異性(檢查並取差集)
            difference = AssetVersionInfo.Diff(localInfo, newInfo);

            // Merging keeps files that changed in earlier checks but have not been downloaded yet.
            // Merge clones the older-versioned info and overlays the newer one's entries; for
            // example, a saved diff {A} at version 3 plus a new diff {B} at version 4 gives {A, B}
            // at version 4.
            if (this.diffAssetsInfo != null)
            {
                // 合併兩者差異性，將對改變項目做標記
                difference = AssetVersionInfo.Merge(this.diffAssetsInfo, difference);
            }
        }
        else
        {
            // Without a local list, every file on the server list counts as changed.
            difference = newInfo;   // 把版本差異訂為伺服器上更新檔案的資訊
        }

        // 儲存版本差異檔
        SaveToLocal(diffFileListPath, versionParser.ToBytes(difference));

        // 儲存檔案表
        SaveToLocal(token.Path, newData);

        // 重設目前版本
        currentAssetsInfo = newInfo;
        // The in-memory diff now matches what was just written, and Update prunes it as downloads
        // finish.
        diffAssetsInfo = difference;

        // 回呼
        if (this.updateVersionCallback != null)
        {
            // Reports success only after both files are saved and the fields are updated.
            updateVersionCallback(true);    // check finished
        }

        // Cleared so a later completion cannot call the same callback again.
        updateVersionCallback = null;
    }

    /// <summary>
    /// 更新版本資訊失敗
    /// </summary>
    /// <param name="token">下載Token</param>
    /// <param name="message">訊息</param>
    private void AssetVersionErrorHandler(IAssetToken token, string message)
    {
        // The error message comes from either the download or the failed parse above.
        Debug.LogWarning("Update version fail, message=" + message);

        // 回呼
        if (this.updateVersionCallback != null)
        {
            updateVersionCallback(false);
        }

        // Cleared on failure as well, so a retry needs a new CheckVersion call.
        updateVersionCallback = null;
    }

    /// <summary>
    /// 透過URL載入，目前只提供無管制載入模式, 如果要純讀取檔案 -> 用這個 API
    /// </summary>
    /// <param name="url"> 網址ex:"http://localhost/unity3d/assets/script/ui/window/window_game_main.unity3d"</param>
    /// <param name="avoidBrowserCache">如果是使用者輸入的URL是否要避掉Cache</param>
    /// <returns>下載Token</returns>
    public IAssetToken LoadURL(string url, bool avoidBrowserCache = true)
    {
        // The type comes from the URL's extension through registered mappings or GuessType.
        // Caching is chosen for textures, audio clips, Unity assets and asset bundles.
        AssetType type = this.GetPathType(url);
        bool useCache = this.CheckNeedCache(type);
        return this.LoadURL(url, type, useCache, avoidBrowserCache);
    }

    /// <summary>
    /// 透過URL載入，目前只提供無管制載入模式
    /// </summary>
    /// <param name="url">檔案URL</param>
    /// <param name="type">檔案格式</param>
    /// <param name="useAssetCache">是否使用快取</param>
    /// <param name="avoidBrowserCache">如果是使用者輸入的URL是否要避掉Cache</param>
    /// <param name="unityAssetType"></param>
    /// <returns>下載Token</returns>
    public IAssetToken LoadURL(string url, AssetType type, bool useAssetCache = false, bool avoidBrowserCache = true, Type unityAssetType = null)
    {
        // Tokens are matched by the exact URL string, so the same URL with a different query
        // string starts a separate request.
        AssetToken token = this.FindTokenByPath(url); // 看是否已經有讀取過,以path索引token

        // 是否需要重新載入
        if (token != null && token.Type == type && !token.IsCancel)
        {
            // A live token of the same type is shared; unlike LoadAsset, this path does not raise
            // its reference count.
            return token;
        }

        // 是否需要使用快取
        if (this.memoryCache.Contains(url))
        {
            // A memory-cache hit is keyed by the full URL, and the content is delivered on the
            // next Update rather than synchronously.
            token = new AssetToken(url, type, 0);
            this.LoadAssetFromCache(token);
        }
        else
        {
            Uri uri = null;
            // A relative or malformed URL logs a warning and returns null without queuing
            // anything.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                //從網頁載入，產生下載Token
                token = new AssetToken(url, type, 0, unityAssetType);

                //反快取機制
                string urlLink = uri.AbsoluteUri;
                // File URIs skip the no-cache rewrite; other URLs are rewritten so an intermediate
                // HTTP cache is bypassed.
                if (avoidBrowserCache && !uri.IsFile)  // 如果是Local USE default Cache
                {
                    urlLink = WebUtil.GetNoCacheURL(urlLink);
                }

                // URL loads are neither saved to the local file cache nor put into the memory
                // cache.
                this.LoadAssetWithWWW(urlLink, token, false, false);
            }
            else
            {
                Debug.LogWarning("下載失敗, 不正確的網址, URL=" + url);
                return null;
            }
        }

        return token;
    }

    /// <summary>
    /// 取得可以被更新的檔案有哪些
    /// </summary>
    /// <returns></returns>
    public AssetFileInfo[] ListPatchFiles()
    {
        List<AssetFileInfo> list = new List<AssetFileInfo>(); // List<AssetFileInfo>
        // The check is per file: it applies only to files flagged IsPatchFile that CheckNeedUpdate
        // reports as missing locally or listed in the diff.
        foreach (KeyValuePair<string, AssetFileInfo> item in currentAssetsInfo.FileMap) // currentAssetsInfo: 目前檔案存取位置 of diff info
        {
            if (item.Value.IsPatchFile && this.CheckNeedUpdate(item.Key)) // item.Key->'searching target'
            {
                list.Add(item.Value);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// 取得比較的差異性檔案為何?
    /// </summary>
    /// <returns></returns>
    public AssetFileInfo[] ListAllNeedUpdateAssets()
    {
        List<AssetFileInfo> list = new List<AssetFileInfo>();
        foreach (KeyValuePair<string, AssetFileInfo> item in currentAssetsInfo.FileMap)
        {
            // Same filter as ListPatchFiles without the patch flag, which gives every file on the
            // current list that would be fetched from the server.
            if (this.CheckNeedUpdate(item.Key))
            {
                list.Add(item.Value);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// 透過資料夾取得那些資源檔案可以被更新
    /// </summary>
    /// <param name="folder"></param>
    /// <returns></returns>
    public AssetFileInfo[] ListAssetWithFolder(string folder)
    {
        List<AssetFileInfo> list = new List<AssetFileInfo>();
        foreach (KeyValuePair<string, AssetFileInfo> item in currentAssetsInfo.FileMap)
        {
            // A plain string prefix match on the relative path: "ui" also matches "ui2/x.png", so
            // pass "ui/" to limit the result to one folder.
            if (item.Key.StartsWith(folder) && this.CheckNeedUpdate(item.Key))
            {
                list.Add(item.Value);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// 使用預設方式管控載入, 透過路徑進行資源的讀取
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <returns></returns>
    public IAssetToken LoadAsset(string path)
    {
        AssetType type = this.GetPathType(path);
        bool useCache = this.CheckNeedCache(type);
        // The single-argument overloads derive the type and cache choice, then use normal thread
        // priority and no specific Unity type.
        return this.LoadAsset(path, type, useCache, null, ThreadPriority.Normal);
    }

    /// <summary>
    /// 使用預設方式管控載入
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public IAssetToken LoadAsset(string path, AssetType type)
    {
        bool useCache = this.CheckNeedCache(type);
        return this.LoadAsset(path, type, useCache, null, ThreadPriority.Normal);
    }

    /// <summary>
    /// 切換網路
    /// </summary>
    /// <param name="url"></param>
    public void ChangeUrl(string url)
    {
        // Only URLs built by later ConvertToURL calls use the new root; requests already queued
        // keep their old URLs.
        assetUri = new Uri(url);
    }

    /// <summary>
    /// 使用預設方式管控載入
    /// </summary>
    /// <param name="path">檔案在於伺服器端的相對路徑</param>
    /// <param name="type">讀取的檔案類型</param>
    /// <param name="useCache">是否使用快取</param>
    /// <param name="unityAssetType">如果讀取 UnityEngine.Object, 要載入的型態為何</param>
    /// <param name="priority">多執行緒讀檔的優先權</param>
    /// <returns></returns>
    public IAssetToken LoadAsset(string path, AssetType type, bool useCache, Type unityAssetType, ThreadPriority priority = ThreadPriority.Normal)
    {
        // Without Initialize, currentAssetsInfo and the caches are null, so the call is refused.
        if (!isInitialized)   // It need to be init
        {
            Debug.LogWarning("尚未初始化，請先呼叫Initialize");
            return null;
        }

        AssetToken token = FindTokenByPath(path);

        //是否需要重新載入
        if (token != null && token.Type == type && !token.IsCancel)
        {
            // A shared token counts each requester, so Stop without force only decrements until
            // the last reference goes.
            token.referenceCount++;	// 代表 token 被 referenced
            return token;
        }

        AssetFileInfo info = currentAssetsInfo.GetFileInfo(path);
        // The expected size comes from the current file list. It is 0 for unknown paths, and 0
        // disables the size check in Update.
        int size = (info != null ? info.Size : 0);

        //產生下載標記
        token = new AssetToken(path, type, size, unityAssetType);
        token.Priority = priority;
        // The token starts with one reference, and Update adds referenceCount to the memory-cache
        // entry when it stores the result.
        token.referenceCount = 1;

        // A memory hit skips both the file cache and the network.
        if (memoryCache.Contains(path))
        {
            // 快取裡有此檔案(Cache has the data)
            LoadAssetFromCache(token);
        }
        else
        {
            // True when the file is missing locally or still listed in the diff.
            bool isChangedAsset = CheckNeedUpdate(token.Path);

            if (!isChangedAsset)
            {
                // 未改變的原始檔案, 進行Cache

                if (type == AssetType.UNITY_ASSET)
                {
                    // Unity assets are read from the local file URL with isSaveToLocal false, so
                    // nothing is written back and the diff is left alone.
                    LoadAssetFromLocal(token.Path, token, useCache);
                }
                else
                {
                    // Other unchanged types also read the local file, but with isSaveToLocal true,
                    // so Update rewrites the same bytes under token.Path and removes the path from
                    // the diff.
                    LoadAssetWithWWW(localCache.ConvertToFilePath(token.Path, true), token, true, useCache);
                }
            }
            else
            {
                // Changed files come from the server with a cache-busting URL. On success Update
                // saves them locally and drops them from the diff, so the next load reads the
                // local copy.
                LoadAssetWithWWW(ConvertToURL(path, true), token, true, useCache);
            }
        }

        return token;
    }

    /// <summary>
    /// 使用預設方式管控載入(場景預先用)
    /// </summary>
    /// <param name="path">路徑</param>
    /// <param name="type">檔案類型</param>
    /// <returns></returns>
    public IAssetToken LoadStreamingAsset(string path, AssetType type)
    {
        // Streaming assets use no memory cache and no cache-busting, and always come through the
        // URL path.
        return this.LoadURL(ConvertToStreamingURL(path), type, false, false);
    }

    /// <summary>
    /// 使用預設方式管控載入, 載入 Unity的物件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public IAssetToken LoadUnityAsset(string path)
    {
        // Uses UnityEngine.Object as the requested type, so ParseResult falls back to mainAsset
        // only when the bundle lacks a matching name.
        return this.LoadUnityAsset<UnityEngine.Object>(path);
    }

    /// <summary>
    /// 使用預設方式管控載入, 載入指定型態的 Unity 物件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    public IAssetToken LoadUnityAsset<T>(string path)
    {
        System.Type assetType = typeof(T);
        // CheckNeedCache returns true for UNITY_ASSET, so Unity objects are always memory-cached.
        bool useCache = CheckNeedCache(AssetType.UNITY_ASSET, assetType);
        return LoadAsset(path, AssetType.UNITY_ASSET, useCache, assetType, ThreadPriority.Normal);
    }

    /// <summary>
    /// 取得檔案的載入方式
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public AssetType GetPathType(string path)
    {
        // The key includes the dot, for example ".png". typeMap compares ordinally, so ".PNG"
        // needs its own registration, while GuessType lowercases.
        string key = System.IO.Path.GetExtension(path);
        if (typeMap != null && typeMap.ContainsKey(key))
        {
            return typeMap[key];
        }
        else
        {
            // GetExtension of an extension such as ".png" returns ".png" again, so GuessType still
            // works on the value it receives.
            return this.GuessType(key);
        }
    }

    /// <summary>
    /// 註冊檔案與載入類型對應
    /// </summary>
    /// <param name="fileExtension"></param>
    /// <param name="type"></param>
    public void RegisterType(string fileExtension, AssetType type)
    {
        if (typeMap == null)
        {
            // The map is created lazily, so GetPathType must handle a null typeMap.
            typeMap = new Dictionary<string, AssetType>(StringComparer.Ordinal);
        }

        if (typeMap.ContainsKey(fileExtension))
        {
            // Registering an extension again replaces its earlier type.
            typeMap[fileExtension] = type;
        }
        else
        {
            typeMap.Add(fileExtension, type);
        }
    }

    /// <summary>
    /// 取消註冊檔案與載入型態
    /// </summary>
    /// <param name="fileExtension"></param>
    public void UnregisterType(string fileExtension)
    {
        // Removing an extension that was never registered does nothing.
        if (typeMap == null || !typeMap.ContainsKey(fileExtension))
        {
            return;
        }

        typeMap.Remove(fileExtension);
    }

    /// <summary>
    /// 停止下載資源
    /// </summary>
    /// <param name="path">資源路徑</param>
    /// <param name="isForce">是否強制停止(不考慮參考數量)</param>
    public void Stop(string path, bool isForce = false)
    {
        AssetToken token = FindTokenByPath(path);  // 搜尋已經在下載的token(based on path)
        // Tokens are looked up by exact path or URL; an unknown path is ignored.
        if (token == null) return;
        Stop(token, isForce);
    }

    /// <summary>
    /// 停止下載資源
    /// </summary>
    /// <param name="token">檔案下載Token</param>
    /// <param name="isForce">是否強制停止(不考慮參考數量)</param>
    public void Stop(IAssetToken token, bool isForce = false)
    {
        AssetToken t = token as AssetToken;

        // Without force, the token is cancelled only when this is its last reference; otherwise
        // the count drops by one. A null token throws here.
        if (isForce || t.referenceCount <= 1)
        {
            // Stop marks IsCancel, drops the callbacks and disposes the request; Update removes
            // the token on its next pass.
            t.Stop();
        }
        else
        {
            // Another requester still holds this token, so the download continues.
            t.referenceCount--;
        }
    }

    /// <summary>
    /// 停止所有資源
    /// </summary>
    public void Stop()
    {
        // Every queued token is cancelled regardless of its reference count, and each is removed
        // on the next Update.
        foreach (AssetToken token in tokenList)
        {
            token.Stop();
        }
    }

    /// <summary>
    /// 清除快取(預設會避開hall, version, init)
    /// </summary>
    /// <param name="excludeAssetPaths">排除的資源</param>
    /// <param name="isIncludeLocal">是否清掉本機快取</param>		 
    public void Clean(string[] excludeAssetPaths, bool isIncludeLocal = false)
    {
        // Clean(bool) passes null here, so no paths are excluded.
        memoryCache.CleanWithoutPath(excludeAssetPaths);  // 清除記憶體資源

        if (isIncludeLocal)
        {
            // Deleting the local files also deletes the stored file list and diff.
            localCache.Clean();
            // The lists reset to empty version-0 info. With the files gone, CheckNeedUpdate
            // returns true for every path until new downloads are saved.
            currentAssetsInfo = new AssetVersionInfo(0);
            diffAssetsInfo = new AssetVersionInfo(0);
        }

        Debug.Log("清除AssetManager快取");
    }

    /// <summary>
    /// 清除Assets快取
    /// </summary>
    public void Clean(bool isIncludeLocal = false)
    {
        // Keeps nothing back from the memory cache.
        Clean(null, isIncludeLocal);
    }

    public bool UnloadUnusedAssets()
    {
        // Returns whatever MemoryCache.CleanUnusedAssets reports.
        return memoryCache.CleanUnusedAssets();
    }

    /// <summary>
    /// 刪除記憶體快取中指定項目，如果被其他參考載入會沒有作用
    /// </summary>
    /// <param name="path">資源路徑</param>
    /// <param name="isForce">True，強制刪除資料</param>
    public void UnloadAsset(string path, bool isForce = false)
    {
        // An empty path, or a call before Initialize, does nothing.
        if (string.IsNullOrEmpty(path) || memoryCache == null) return;

        if (!isForce)
        {
            // Without force, one reference is released and the entry stays while others hold it.
            memoryCache.DecreaseReferenceCount(path);
        }
        else
        {
            memoryCache.Clean(path);
        }
    }

    /// <summary>
    /// Deletes the local file. (刪除檔案資源後，重新下載new. save new version in local device)
    /// </summary>
    /// <param name="path">Path.</param>
    public void DeleteLocalFile(string path)
    {
        // The check compares exact strings, so the file list and the diff list cannot be deleted
        // one by one; only Clean with local removal clears them.
        if (path == this.fileListPath || path == this.diffFileListPath)
        {
            Debug.LogWarning("單一刪除不能刪除檔案清單");
            return;
        }

        localCache.Clean(path);
    }

    /// <summary>
    /// 儲存資料(透過快取管理器進行) 
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <param name="data"></param>
    public bool SaveToLocal(string path, object data)
    {
        // Used for downloaded bytes, the file list and the serialized diff; the result reports
        // whether the cache saved the data.
        return localCache.Save(path, data);
    }

    /// <summary>
    /// 檢查是不是需要使用快取
    /// </summary>
    /// <param name="type"></param>
    /// <param name="unityType"></param>
    /// <returns></returns>
    public bool CheckNeedCache(AssetType type, Type unityType = null)
    {
        // 一定要使用快取的型態
        if (type == AssetType.AUDIO_CLIP || type == AssetType.TEXTURE)
        {
            // Textures and audio clips are always cached in memory.
            return true;
        }

        // Unity的檔案型態
        if (type == AssetType.UNITY_ASSET || type == AssetType.ASSET_BUNDLE)
        {
            // Bundles and loaded Unity objects are also cached; every other type returns false,
            // including TEXT, BYTES and streamed audio.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 透過路徑猜檔案做載入
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private AssetType GuessType(string path)
    {
        // Usually receives an extension already, whose extension is itself.
        string ext = Path.GetExtension(path);
        AssetType type = AssetType.BYTES;   // 型態會先設定為 byte[]

        // A path with no extension falls back to raw bytes.
        if (string.IsNullOrEmpty(ext)) return type;

        // The match ignores case, so ".PNG" resolves to TEXTURE. Any extension not listed, such as
        // ".jpeg", stays BYTES.
        switch (ext.ToLower())
        {
            case ".unity3d":
                type = AssetType.UNITY_ASSET;
                break;

            case ".png":
            case ".jpg":
                type = AssetType.TEXTURE;
                break;

            case ".xml":
            case ".txt":
                type = AssetType.TEXT;
                break;

            case ".wav":
                // ".wav" loads the whole clip, while ".mp3" and ".ogg" below load as streaming
                // clips.
                type = AssetType.AUDIO_CLIP;
                break;

            case ".mp3":
            case ".ogg":
                type = AssetType.AUDIO_CLIP_STREAM;
                break;
        }

        return type;
    }

    /// <summary>
    /// 檢查並開始下載
    /// </summary>
    private void CheckDownload()
    {
        // Turns on Unity's per-frame Update, which switches itself off once tokenList empties.
        enabled = true;
        // Every new request resets the clock, so the next Update measures elapsed time from the
        // latest enqueue.
        this.prevTime = DateTime.Now;
    }

    private DateTime prevTime;

    /// <summary>
    /// 更新下載狀態
    /// </summary>
    private void Update()
    {
        // 檢查網路是否可以連線
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // prevTime is not advanced while offline, so the first reachable frame adds the whole
            // offline span to the timeLeft of stalled tokens.
            return;
        }

        // 計算經過時間
        DateTime now = DateTime.Now;
        // Seconds since the previous processed frame; they are added to timeLeft for tokens whose
        // progress did not move.
        float duration = (float)(now - prevTime).TotalSeconds;

        // 檢查是否有正確更新的檔案
        int tokenCount = tokenList.Count;
        // An exception from any token or callback is logged and ends this frame's loop, and the
        // remaining tokens are handled on the next frame.
        try
        {
            // Walking backwards lets RemoveAt(i) skip no unvisited entry. Tokens that callbacks
            // add land above i and wait for the next frame.
            for (int i = tokenCount - 1; i >= 0; i--)
            {
                AssetToken token = tokenList[i];

                // 檢查是否被使用者取消
                if (token.IsCancel)
                {
                    tokenList.RemoveAt(i);
                    // Stop has already cleared the callbacks, so CompleteHandler only marks the
                    // token done and notifies no one.
                    token.Error = "使用者取消";

                    if (token.www != null)
                    {
                        token.www.Dispose();
                    }

                    this.loadedBytes += token.Size;
                    token.CompleteHandler();
                    continue;
                }

                // 檢查下載狀態
                WWW www = token.www;
                if (www != null)
                {
                    string error = www.error;

                    if (string.IsNullOrEmpty(error))
                    {
                        if (!www.isDone) // 尚未下載完成
                        {
                            // A change in progress counts as activity and resets the stall timer.
                            if (token.Progress != www.progress)  // 進度補齊
                            {
                                token.ProgressHandler(www.progress);
                                token.timeLeft = 0; // 下載中,不發生逾時狀況
                            }
                            else
                            {
                                // timeLeft counts seconds without progress, not total download
                                // time.
                                token.timeLeft += duration; // 經過時間累加 
                            }

                            // 下載逾時處理
                            if (token.timeLeft >= this.timeoutSeconds)
                            {
                                // Each stall longer than timeoutSeconds counts as one attempt.
                                token.retryCount++;

                                // 檢查是否超過重試次數
                                if (this.retryTimes >= 0 && token.retryCount > this.retryTimes)
                                {
                                    Debug.LogWarning(string.Format("Download fail, url={0}, error={1}", www.url, "time out"));
                                    tokenList.RemoveAt(i);
                                    token.Error = "time out";
                                    token.CompleteHandler();
                                }
                                else
                                {
                                    // 重新下載
                                    Debug.LogWarning(string.Format("下載逾時，重讀第{0}次, url={1}", token.retryCount, www.url));
                                    // The replacement request reuses the full URL, including any
                                    // no-cache query added on the first attempt.
                                    WWW retryWWW = new WWW(www.url);
                                    retryWWW.threadPriority = token.Priority;
                                    token.timeLeft = 0;
                                    token.www = retryWWW;
                                }
                            }
                        }
                        else // 全部都有下載下來啦
                        {
                            // Removed first, so callbacks below see the token out of the queue.
                            tokenList.RemoveAt(i);

                            // 檢查網路302問題
                            if (www.responseHeaders != null)
                            {
                                string status = null;
                                www.responseHeaders.TryGetValue("STATUS", out status);
                                if (status != null)
                                {
                                    // A redirect status is treated as failure, since the body
                                    // would not be the requested file.
                                    if (status.Contains("301") || status.Contains("302"))
                                    {
                                        error = "Load asset fail, redirected";
                                    }
                                }
                            }

                            byte[] data = www.bytes;
                            // The check runs only when the list gave a size and no error was
                            // found. For example, a listed 2048 bytes against 2000 received fails.
                            if (this.isCheckSize && string.IsNullOrEmpty(error) && token.Size > 0 && token.Size != data.Length)
                            {
                                error = "Load asset fail, size not match";
                            }

                            if (string.IsNullOrEmpty(error))  // 如果檔案正確,則可以進行快取
                            {
                                //check if save to local
                                if (token.isSaveToLocal)
                                {
                                    // The bytes are saved under the relative token path, not the
                                    // URL, so later CheckNeedUpdate calls find them.
                                    SaveToLocal(token.Path, data);

                                    if (diffAssetsInfo != null)
                                    {
                                        // The file is now current, so it leaves the diff. The
                                        // change stays in memory until SaveDiff writes it out.
                                        diffAssetsInfo.RemoveFileInfo(token.Path);
                                    }
                                }

                                // ParseResult converts the data and calls CompleteHandler itself.
                                ParseResult(token);
                            }
                            else
                            {
                                token.Error = error;
                                token.CompleteHandler();
                            }
                        }
                    }
                    else   // 連線出錯的處理(retry)
                    {
                        // 檢查目前的狀態是不是因為網路暫時不通，若不是再回報
                        bool isRetry = Application.internetReachability == NetworkReachability.NotReachable ||
                            error.Contains("Cannot connect to server") || error.Contains("Host not found");

                        //retry the download
                        if (isRetry)
                        {
                            // Connection-type errors retry without limit and do not count against
                            // retryTimes.
                            Debug.LogWarning("連線異常，重新下載, url=" + www.url);

                            // 重新下載
                            WWW retryWWW = new WWW(www.url);
                            retryWWW.threadPriority = token.Priority;
                            // The stall timer restarts for the new request.
                            token.timeLeft = 0;
                            token.www = retryWWW;
                        }
                        else
                        {
                            tokenList.RemoveAt(i);
                            // Any other error ends the token and is passed to OnError through
                            // CompleteHandler.
                            token.Error = error;
                            token.CompleteHandler();
                        }
                    }
                }
                else  // www is null
                {
                    // A null www here means a memory-cache hit queued by LoadAssetFromCache, whose
                    // content is already set.
                    tokenList.RemoveAt(i); // 移除token

                    // 紀錄下來
                    if (token.isSaveToCache)
                    {
                        Debug.Log("Save to cache, " + token.Path);
                        // The entry already exists, and the save is followed by adding this
                        // token's references to its count.
                        memoryCache.Save(token.Path, token.Content);
                        memoryCache.IncreaseReferenceCount(token.Path, token.referenceCount);
                    }

                    // 回呼成功狀態
                    token.CompleteHandler();
                }
            }
        }
        catch (Exception e)
        {
            // Callback exceptions land here as well and interrupt the remaining tokens for this
            // frame.
            Debug.LogException(e);
        }

        // Advanced only after a processed frame, so duration covers just the time since then.
        prevTime = now;

        if (tokenList.Count == 0)
        {
            // Disabling stops Update from running until CheckDownload enables it again.
            enabled = false;
        }
    }

    /// <summary>
    /// 將下載檔案轉換成回傳的類型
    /// </summary>
    /// <param name="token"></param>
    private void ParseResult(AssetToken token)
    {
        object asset = null;
        asset = ConvertAssetFromWWW(token.Type, token.www);

        // Null means the conversion threw or the type had no case, and the token then fails.
        if (asset != null)
        {
            // 直接載入Unity物件
            if (token.Type == AssetType.UNITY_ASSET && asset is AssetBundle)
            {
                AssetBundle bundle = asset as AssetBundle;

                UnityEngine.Object loadAsset;
                // For example, "ui/window_main.unity3d" gives "window_main".
                string assetName = Path.GetFileNameWithoutExtension(token.Path);
                // The named asset is loaded with the requested type only when both exist;
                // otherwise the bundle's main asset is used.
                if (bundle.Contains(assetName) && token.UnityAssetType != null)
                {
                    loadAsset = bundle.Load(assetName, token.UnityAssetType);
                }
                else
                {
                    loadAsset = bundle.mainAsset;
                }

                asset = loadAsset;
                // Unload(false) frees the bundle but keeps the loaded object, so the cache holds
                // the object rather than the bundle.
                bundle.Unload(false);
            }

            // 紀錄下來
            if (token.isSaveToCache)
            {
                memoryCache.Save(token.Path, asset);
                // The entry starts with the token's count, which covers every LoadAsset caller
                // that shared it.
                memoryCache.IncreaseReferenceCount(token.Path, token.referenceCount);
            }

            // Progress reaches 1 before Content is assigned, so progress listeners still see null
            // content.
            token.ProgressHandler(1);
            token.Content = asset;
        }
        else
        {
            token.Error = "無法解析資料";
        }

        // Dispatches OnComplete or OnError and clears all callbacks.
        token.CompleteHandler();
    }

    /// <summary>
    /// 取得檔案資訊
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public AssetFileInfo GetFileInfo(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // Returns null for unknown paths or before any list exists.
        return currentAssetsInfo != null ? currentAssetsInfo.GetFileInfo(path) : null;
    }

    /// <summary>
    /// 透過WWW載入
    /// </summary>
    /// <param name="url"></param>
    /// <param name="token"></param>
    /// <param name="isSaveToLocal"></param>
    /// <param name="isSaveToCache"></param>
    private void LoadAssetWithWWW(string url, AssetToken token, bool isSaveToLocal, bool isSaveToCache)
    {
        Debug.Log("Load asset with www, path=" + url);

        // Update reads these flags when the request finishes.
        token.isSaveToLocal = isSaveToLocal; // 是否要存到 local
        token.isSaveToCache = isSaveToCache;

        // 透過URL去讀取
        token.www = new WWW(url);
        token.www.threadPriority = token.Priority;

        tokenList.Add(token);

        // 開啟自己
        this.CheckDownload();
    }

    /// <summary>
    /// 透過本機檔案讀取
    /// </summary>
    /// <param name="path"></param>
    /// <param name="token"></param>
    /// <param name="isSaveToCache"></param>
    private void LoadAssetFromLocal(string path, AssetToken token, bool isSaveToCache)
    {
        Debug.Log("Load asset from local, path=" + path);

        // The file is already local, so nothing is written back and the diff stays unchanged.
        token.isSaveToLocal = false;
        token.isSaveToCache = isSaveToCache;

        // The relative path becomes a file URL so WWW can read it.
        string urlPath = localCache.ConvertToFilePath(path, true);
        // 透過URL去讀取
        token.www = new WWW(urlPath);

        tokenList.Add(token);

        // 開始自己
        this.CheckDownload();
    }

    /// <summary>
    /// Examples: a path missing locally gives true; a path present locally and absent from the diff
    /// gives false.
    /// </summary>
    public virtual bool CheckNeedUpdate(string path)
    {
        return !localCache.Contains(path) || (diffAssetsInfo != null && diffAssetsInfo.Contains(path));
    }

    private void LoadAssetFromCache(AssetToken token)
    {
        Debug.Log("Load asset from memory, path=" + token.Path);
        // 加入到列表中以加快速度
        tokenList.Add(token);
        // The content is read without raising its reference count; Update adds
        // token.referenceCount when it stores the token.
        token.Content = memoryCache.GetContent<object>(token.Path, false);
        // The flag makes Update's null-www branch re-store the entry and add the references.
        token.isSaveToCache = true;

        // 開始自己
        this.CheckDownload();
    }

    /// <summary>
    /// 透過WWW的值轉換成指定的型別，以回呼給呼叫端使用
    /// </summary>
    /// <param name="www"></param>
    /// <returns></returns>
    private object ConvertAssetFromWWW(AssetType type, WWW www)
    {
        object data = null;
        try
        {
            // The AssetType chooses which WWW accessor produces the result.
            switch (type)
            {
                case AssetType.TEXT:
                    data = www.text;
                    break;
                case AssetType.ASSET_BUNDLE:
                case AssetType.UNITY_ASSET:
                    data = www.assetBundle;
                    break;
                case AssetType.TEXTURE:
                    data = www.texture;
                    break;
                case AssetType.AUDIO_CLIP:
                    // Non-streaming clip; the audio type comes from the URL extension.
                    data = www.GetAudioClip(false, false, this.GuessAudioType(www.url));
                    break;
                case AssetType.AUDIO_CLIP_STREAM:
                    // Same as above, but the stream flag is set for compressed formats.
                    data = www.GetAudioClip(false, true, this.GuessAudioType(www.url));
                    break;
                case AssetType.BYTES:
                    data = www.bytes;
                    break;
                // Unhandled types leave data null, and the token then fails.
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            string message = string.Format("Convert result fail, message={0}", e.Message);
            // A conversion failure is only logged, and the null result then becomes the token
            // error.
            Debug.LogWarning(message);
        }
        return data;
    }

    /// <summary>
    /// 取得音樂的格式
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private AudioType GuessAudioType(string url)
    {
        // The query is removed so the extension is read correctly; for example, "a/b.ogg?t=123"
        // gives ".ogg".
        int index = url.LastIndexOf("?");  // 如果有多餘不存在的變數擷取掉
        if (index != -1)
        {
            url = url.Remove(index);
        }

        AudioType type = AudioType.UNKNOWN;

        string ext = System.IO.Path.GetExtension(url);
        // The match is case-sensitive, unlike GuessType, so ".OGG" gives UNKNOWN.
        switch (ext)
        {
            case ".wav":
                type = AudioType.WAV;
                break;
            case ".mp3":
                type = AudioType.MPEG;
                break;
            case ".ogg":
                type = AudioType.OGGVORBIS;
                break;
        }
        return type;
    }

    /// <summary>
    /// 透過路徑已經找到是否有token
    /// </summary>
    /// <param name="path">路徑</param>
    /// <returns></returns>
    private AssetToken FindTokenByPath(string path)
    {
        // Empty paths never match, so callers always create a new token for them.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        foreach (AssetToken token in tokenList)
        {
            // The first match wins; relative paths and URLs share this one list.
            if (token.Path == path)
            {
                return token;
            }
        }

        return null;
    }

    /// <summary>
    /// 轉換成URL位置
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <param name="isAvoidCache">是否要避免快取</param>
    /// <returns></returns>
    public string ConvertToURL(string path, bool isAvoidCache = false)
    {
        // The relative path is resolved against the current root set by Initialize or ChangeUrl.
        string url = WebUtil.CombineURL(assetUri, path); //"http://localhost:8080/assets/Hall/Prefab/Main/HallMainWindow_v1.unity3d/"
        // File roots skip the no-cache rewrite because query strings do not apply to local files.
        if (isAvoidCache && !assetUri.IsFile)
        {
            url = WebUtil.GetNoCacheURL(url);
        }

        return url;
    }

    /// <summary>
    /// 轉換成檔案位置
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <param name="isURL">是否要轉換成包含 protocal 的URL</param>
    /// <returns></returns>
    public string ConvertToFilePath(string path, bool isURL = false)
    {
        return localCache.ConvertToFilePath(path, isURL);
    }

    /// <summary>
    /// 取得串流資料存放的路徑
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public string ConvertToStreamingURL(string path)
    {
        // Plain concatenation that relies on StreamingFolderURL ending in a slash.
        return StreamingFolderURL + path;
    }

    /// <summary>
    /// 取得本機檔案內容
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <returns></returns>
    public string GetTextFromLocal(string path)
    {
        return localCache.GetContent<string>(path);
    }

    /// <summary>
    /// 取得本機檔案內容
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <returns></returns>
    public byte[] GetBytesFromLocal(string path)
    {
        return localCache.GetContent<byte[]>(path);
    }

    /// <summary>
    /// 從快取中取得物件
    /// </summary>
    /// <returns></returns>
    public object GetAssetFromCache(string path)
    {
        // Reading through this method raises the entry's reference count.
        return memoryCache.GetContent<object>(path, true);
    }

    /// <summary>
    /// 從本機檔案中取得物件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path">相對路徑</param>
    /// <param name="checkVersion">是否要檢查版本如果有更新則回傳null</param>
    /// <param name="increaseReference">如果是從記憶體快取中取得是否要增加參考計數</param>
    /// <returns></returns>
    public T GetAssetFromLocal<T>(string path, bool checkVersion = true, bool increaseReference = false)
    {
        // 檔案需要更新則不回傳
        if (checkVersion && this.CheckNeedUpdate(path))
        {
            // A stale or missing file returns the type's default, so the caller must load it
            // through LoadAsset instead.
            return default(T);
        }

        // 如果快取裡已經有檔案
        if (memoryCache.Contains(path))
        {
            // Whether the reference count rises here is left to the caller.
            return memoryCache.GetContent<T>(path, increaseReference);
        }

        // 快取無此檔案，進行載入並自動填入快取
        AssetType type = GetPathType(path);
        T result;
        result = default(T);
        result = localCache.GetContent<T>(path);
        // Only cacheable types go to memory, and each starts with one reference.
        if (result != null && this.CheckNeedCache(type))
        {
            memoryCache.Save(path, result);
            memoryCache.IncreaseReferenceCount(path, 1);
        }

        return result;
    }

    /// <summary>
    /// 從快取中取得物件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path">相對路徑</param>
    /// <returns></returns>
    public T GetAssetFromCache<T>(string path)
    {
        // Raises the reference count, as the non-generic overload does.
        T result = memoryCache.GetContent<T>(path, true);
        return result;
    }

    /// <summary>
    /// 是否包含在本機檔案中
    /// </summary>
    /// <param name="path">相對路徑</param>
    /// <returns></returns>
    public bool LocalContains(string path)
    {
        // Checks the local file cache, not the memory cache.
        return localCache.Contains(path);
    }

    /// <summary>
    /// 目的是指定路徑映象檔是否存在於記憶體之中
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool CacheContains(string path)
    {
        return memoryCache.Contains(path);
    }

    /// <summary>
    /// 移除指定路徑的token
    /// </summary>
    /// <param name="path"></param>
    /// <param name="target"></param>
    public void RemoveTokenCallback(string path, System.Object target)
    {
        AssetToken token = FindTokenByPath(path);

        if (token != null)
        {
            // Only callbacks whose target is this object are removed; the download continues for
            // other listeners.
            token.RemoveCallback(target);
        }
    }
}
