/*
 * Downloads, in the background and one file at a time, the assets the player's next stage will
 * need. Start queues two phases in mainQueue: first the scene data paths, then the effect paths
 * read from each scene's render settings. Each phase builds a path list and passes it to Load,
 * which fills downloadQueue. LoadNext then takes the paths one by one and skips those that
 * AssetManager reports as needing no update. The completion and error handlers both clear the
 * current token and call LoadNext again. When the queue runs dry, CompleteEvent fires and Next
 * starts the following phase.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DB = Galnevia.Common;

public class BackgroundDownloader
{
    /// <summary>
    /// Lazily created single instance; the protected constructor keeps other code from making more.
    /// </summary>
    private static BackgroundDownloader instance;

    protected BackgroundDownloader() { }

    public static BackgroundDownloader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BackgroundDownloader();
            }
            return instance;
        }
    }

    public event Action CompleteEvent;

    /// <summary>
    /// Token of the single download in progress, or null when none is active, which is exactly what
    /// IsRunning reports.
    /// </summary>
    private IAssetToken downloading;

    /// <summary>
    /// Paths still to fetch in the current phase; Clean sets it to null, which turns LoadNext into
    /// a no-op.
    /// </summary>
    private Queue<string> downloadQueue;

    /// <summary>
    /// Phases still to run, or null before Start and after the last phase has finished.
    /// </summary>
    private Queue<Action> mainQueue;

    public bool IsRunning
    {
        get
        {
            return downloading != null;
        }
    }

    public void Start()
    {
        if (IsRunning)
        {
            // Passing false drops the handlers and the path queue but leaves the AssetManager load
            // itself running.
            Stop(false);
        }
        
        // The phase order is fixed: scene data first, then render-setting effects.
        mainQueue = new Queue<Action>();
        mainQueue.Enqueue(LoadScene);
        mainQueue.Enqueue(LoadRenderSetting);
        
        Debug.Log("開始背景下載");
        Next();
    }

    private void Next()
    {
        if (mainQueue == null)
        {
            return;
        }

        if (mainQueue.Count > 0)
        {
            Action act = mainQueue.Dequeue();
            act();
        }
        else
        {
            // Cleared so that a stray Next call does nothing until Start runs again.
            mainQueue = null;
            Debug.Log("背景下載完成");
        }
    }

    private void Load(List<string> paths)
    {
        // Any active download is cancelled before its queue is replaced by the new phase's list.
        Stop();

        downloadQueue = new Queue<string>(paths);
        
        LoadNext();
    }

    public void Stop(bool includeDownloading = true)
    {
        if (downloading != null)
        {
            if (includeDownloading)
            {
                AssetManager.Instance.Stop(downloading);
            }
            Clean();
        }
    }

    private void Clean()
    {
        if (downloading != null)
        {
            // Unsubscribing stops a cancelled token's late callbacks from advancing the queue.
            downloading.OnComplete -= CompleteHandler;
            downloading.OnError -= ErrorHandler;
            downloading = null;
        }
        downloadQueue = null;
    }

    private void LoadNext()
    {
        // This guard keeps at most one download running, and returns at once after Clean has
        // dropped the queue.
        if (downloadQueue == null || downloading != null)
        {
            return;
        }

        if (downloadQueue.Count > 0)
        {
            string path = downloadQueue.Dequeue();
            // Up-to-date paths are skipped by recursing, once per skipped path, until one needs
            // fetching or the queue is empty.
            if (AssetManager.Instance.CheckNeedUpdate(path))
            {
                downloading = AssetManager.Instance.LoadAsset(path, AssetType.BYTES, false, null);
                downloading.OnError += ErrorHandler;
                downloading.OnComplete += CompleteHandler;
            }
            else
            {
                LoadNext();
            }
        }
        else
        {
            // The event is raised before Clean and Next, so listeners run while the finished
            // phase's state is still set; Next may start the next phase's Load.
            if (CompleteEvent != null)
            {
                CompleteEvent();
            }
            Clean();
            Next();
        }
    }

    private void CompleteHandler(IAssetToken token)
    {
        // The token is detached and cleared first, because LoadNext refuses to start while
        // downloading is non-null.
        downloading.OnError -= ErrorHandler;
        downloading.OnComplete -= CompleteHandler;
        downloading = null;
        LoadNext();
    }

    private void ErrorHandler(IAssetToken token, string msg)
    {
        // A failed path is only logged; the phase moves on to the remaining paths.
        Debug.LogWarning("背景下載失敗, msg=" + msg);
        downloading.OnError -= ErrorHandler;
        downloading.OnComplete -= CompleteHandler;
        downloading = null;
        LoadNext();
    }

    private void LoadRenderSetting()
    {
        // The lookup uses the stage after the player's Progress, e.g. Progress 4 reads STAGE row
        // 5.
        int progress = PlayerDataModule.Instance.PlayerInfoData.Progress + 1;
        STAGE staRow = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, progress);

        List<string> fxPaths = new List<string>();
        if (staRow != null)
        {
            // The stage row has up to six scene columns, n_SCENE_ID_1 to n_SCENE_ID_6; ids of 0 or
            // less are empty slots.
            int maxSceneCount = 6;
            for (int i = 1; i <= maxSceneCount; i++)
            {
                int sceneId = staRow.Field<int>("n_SCENE_ID_" + i);
                if (sceneId > 0)
                {
                    // The id goes through FullToHalf before the SCENE lookup, whereas LoadScene
                    // passes the raw id to GetSceneDataPaths.
                    sceneId = ConstDataUtil.FullToHalf(sceneId);
                    SCENE sceRow = ConstDataUtil.GetRowData<SCENE>(ConstDataTables.SCENE, sceneId);
                    if (sceRow == null)
                        continue;
                    RenderSettingsData renderData = AssetManager.Instance.GetAssetFromLocal<RenderSettingsData>(
                        AssetHelper.GetSceneSettingPath(sceRow.s_MODLE_ID), true, false);
                    // A scene whose render settings come back null adds no effect paths.
                    if (renderData == null)
                    {
                        continue;
                    }
                    List<string> results = AssetHelper.GetSceneFXPaths(renderData);
                    if (results != null)
                    {
                        fxPaths.AddRange(results);

                    }
                }
            }
        }

        // An empty list moves straight on to the next phase, without raising CompleteEvent.
        if (fxPaths.Count > 0)
        {
            Load(fxPaths);
        }
        else
        {
            Next();
        }
    }

    private void LoadScene()
    {
        int progress = PlayerDataModule.Instance.PlayerInfoData.Progress + 1;
        STAGE staRow = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, progress);
        
        List<string> modelPaths = new List<string>();
        if (staRow != null)
        {
            int maxSceneCount = 6;
            for (int i = 1; i <= maxSceneCount; i++)
            {
                int sceneId = staRow.Field<int>("n_SCENE_ID_" + i);
                if (sceneId > 0)
                {
                    List<string> results = AssetHelper.GetSceneDataPaths(sceneId);
                    if (results != null)
                    {
                        modelPaths.AddRange(results);
                        
                    }
                }
            }
        }
        
        if (modelPaths.Count > 0)
        {
            Load(modelPaths);
        }
        else
        {
            Next();
        }
    }
}
