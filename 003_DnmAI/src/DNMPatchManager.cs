/*
 * Queues asset paths and downloads them through one MultiLoader with up to five connections,
 * showing the Loading UI while it runs. Load appends to pathList, and LoadNext moves the whole
 * queue into the loader only when it is neither running nor paused; paths added meanwhile wait
 * until LoadCompleteHandler sees them and starts another batch. A failed item pauses the loader
 * and shows a message box whose retry resumes, while cancel raises ErrorEvent and replaces the
 * loader. The Get methods read assets from the AssetManager cache by paths that AssetHelper
 * builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DNMPatchManager
{
    /// <summary>
    /// Created lazily by Instance; the constructor is protected, so other code goes through
    /// Instance.
    /// </summary>
    private static DNMPatchManager instance = null;
    private List<string> pathList = null;
    private MultiLoader loader;
    private const int CONNECTION_NUM = 5; // 最大下载数

    private string errorMessage;

    public event System.Action LoadCompleteEvent;
    public event System.Action<string> ErrorEvent;
    public event System.Action<string, object> ItemCompleteEvent; // Path, result
    public event System.Action<string, string> ItemErrorEvent; // Path, message

    protected DNMPatchManager()
    {
        NewLoader();
    }

    // A new loader, without its cache, that reports to this manager's handlers.
    private void NewLoader()
    {
        loader = new MultiLoader();
        loader.UseLoaderCache = false;
        loader.OnComplete += new System.Action(LoadCompleteHandler);
        loader.OnError += new System.Action<string, string>(ErrorHandler);
        loader.OnItemComplete += new System.Action<string, object>(ItemCompleteHandler);
    }

    public static DNMPatchManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DNMPatchManager();
            }
            return instance;
        }
    }

    public bool IsDone
    {
        // pathList is null before any Load and again after LoadNext hands the queue to the loader,
        // so this is true only when no batch runs and nothing new is waiting.
        get { return loader.IsRunning == false && pathList == null; }
    }

    // 恢复
    public void Resume()
    {
        if (loader.IsRunning == true || loader.TotalNum == 0)
        {
            return;
        }
        loader.Start(CONNECTION_NUM);
    }

    // 暂停
    public void Pause()
    {
        if (loader.IsRunning == false)
        {
            return;
        }
        loader.Pause();
    }

    // 停止
    public void Stop()
    {
        if (loader.IsRunning == false && loader.IsPaused == false)
        {
            return;
        }

        Singleton<UIManager>.Instance.Close(UIName.Loading);

        loader.Stop();
        // Stop leaves an empty queue rather than null, so IsDone stays false until the next
        // LoadNext runs.
        pathList = new List<string>();
        // The stopped loader is replaced by a fresh one wired to the same handlers.
        NewLoader();
    }

    public void Load(string path)
    {
        if (pathList == null)
        {
            pathList = new List<string>();
        }
        pathList.Add(path);
        LoadNext();
    }

    public void Load(List<string> list)
    {
        if (list == null)
        {
            return;
        }

        if (pathList == null)
        {
            // With no queue pending, the caller's list itself becomes the queue, so later Load
            // calls append to that same list instance.
            pathList = list;
        }
        else
        {
            pathList.AddRange(list);
        }

        LoadNext();
    }

    public void Unload(List<string> list)
    {
        if (list == null)
        {
            return;
        }

        foreach (string path in list)
        {
            if (!string.IsNullOrEmpty(path))
            {
                loader.Unload(path);
            }
        }
    }

    private void LoadNext()
    {
        // While a batch is running or paused, new paths stay in pathList and are picked up later
        // by LoadCompleteHandler.
        if (loader.IsRunning || loader.IsPaused)
        {
            return;
        }
        Singleton<UIManager>.Instance.Open(UIName.Loading);

        foreach (string path in pathList)
        {
            loader.AddRelativePath(path);
        }
        // Clearing the queue here is what lets IsDone become true once this batch ends.
        pathList = null;

        loader.Start(CONNECTION_NUM);
    }

    private void LoadCompleteHandler()
    {
        if (!IsDone)
        {
            LoadNext();
        }
        else
        {
            Singleton<UIManager>.Instance.Close(UIName.Loading);

            if (LoadCompleteEvent != null)
            {
                LoadCompleteEvent();
            }
        }
    }

    private void ErrorHandler(string path, string message)
    {
        errorMessage = message;

        this.Pause();

        if (ItemErrorEvent != null)
        {
            ItemErrorEvent(path, message);
        }

        // RetryHandler and CancelHandler are passed as the message box callbacks; the texts come
        // from UI text entries 701, 183 and 8.
        DNMTools.ShowMessage(ConstDataUtil.GetUIText(701), ConstDataUtil.GetUIText(183), RetryHandler, ConstDataUtil.GetUIText(8), CancelHandler, true);
    }    

    private void RetryHandler(GameObject go)
    {
        this.Resume();
    }

    private void CancelHandler(GameObject go)
    {
        if (ErrorEvent != null)
        {
            ErrorEvent(errorMessage);
        }

        this.Stop();
        LoadNext();
    }

    private void ItemCompleteHandler(string path, object obj)
    {
        if (ItemCompleteEvent != null)
        {
            ItemCompleteEvent(path, obj);
        }
    }    

    private void ItemFailHandler(string path, string msg)
    {
        if (ItemErrorEvent != null)
        {
            ItemErrorEvent(path, msg);
        }
    }

    // 根据资源名取资源
    public AudioClip GetBGM(string name)
    {
        return Singleton<AssetManager>.Instance.GetAssetFromCache<AudioClip>(AssetHelper.GetBGMPath(name));
    }

    // 根据角色名取资源
    public GameObject GetActorPrefab(string name)
    {
        return Singleton<AssetManager>.Instance.GetAssetFromCache<GameObject>(AssetHelper.GetModelPath(name));
    }

    // 根据武器ID获取武器
    public GameObject GetWeaponPrefab(int weaponID)
    {
        weaponID = ConstDataUtil.FullToHalf(weaponID);
        var data = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);

        // Returns null when the weapon ID has no ITEM_DATA row; otherwise looks up the model named
        // in its s_WEP_MODEL column.
        return data != null ? Singleton<AssetManager>.Instance.GetAssetFromCache<GameObject>(AssetHelper.GetWeaponPath(data.s_WEP_MODEL)) : null;
    }
}
