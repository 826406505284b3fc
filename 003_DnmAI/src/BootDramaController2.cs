/*
 * Plays a boot story sequence while assets download in two batches, and reports completion through
 * IsDone. OnShow queues a first batch (story BGM, character textures, a map atlas) behind a
 * Loading view. When that batch completes, the story BGM starts, a second batch of animation,
 * effect, map and starting-actor assets is queued, and the page effects begin. Each page plays its
 * tween, then waits for a screen touch before the next page. The sequence is done once both
 * isDownloaded and isPlayend are true, or at once when the skip button is pressed; that button
 * appears only after the download side ends.
 */
using System;
using System.Collections.Generic;
using Galnevia.Tutorial;
using UnityEngine;

public class BootDramaController2 : UIView,ITutorialOperation
{
    public UIPanel group;
    public GameObject touchScreenView;
    public GameObject skipBtn;
    public TweenEffect[] pageEffectList;
    public TweenEffect touchScreenEffect;
    /// <summary>
    /// Passed to MultiLoader.Start for both batches and for every retry.
    /// </summary>
    public int downloadConnection = 3;

    private MultiLoader downloader;
    /// <summary>
    /// Read through IsDone; only Done sets it, and nothing here resets it.
    /// </summary>
    private bool isDone;
    private bool isPlayend;
    private bool isDownloaded;
    /// <summary>
    /// Index into pageEffectList; it starts at -1 so the first NextPage call shows page 0.
    /// </summary>
    private int pageIdx;
    /// <summary>
    /// The page effect now on screen; it is stopped before the next page starts and faded out on
    /// touch.
    /// </summary>
    private UIEffect playingEffect;

    #region 互動動作實作
    public bool IsDone
    {
        get
        {
            return isDone;
        }
    }

    /// <summary>
    /// Always false: this sequence can finish but never reports a cancel.
    /// </summary>
    public bool IsCancel
    {
        get {
            return false;
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(skipBtn).onClick += SkipHandler;
        UIEventListener.Get(touchScreenView).onClick += TouchScreenHandler;
    }

    private void TouchScreenHandler(GameObject go)
    {
        // The touch view stays hidden until PageShowEndHandler shows it again, so each page must
        // finish showing before a touch can advance.
        touchScreenView.SetActive(false);

        if (playingEffect != null)
        {
            // Fades the current page to alpha 0 over one second while the next page starts.
            TweenAlpha.Begin(playingEffect.gameObject, 1f, 0);
        }

        NextPage();
    }

    private void SkipHandler(GameObject go)
    {
        Done();
    }

    protected override void OnShow(object info)
    {
        // All interactive parts start hidden; skipBtn stays hidden until DownloadEndHandler runs.
        touchScreenView.SetActive(false);
        
        skipBtn.SetActive(false);
        group.cachedGameObject.SetActive(false);
        downloader = new MultiLoader();
        downloader.AddRelativePath(AssetHelper.GetBGMPath("STORY"), AssetType.BYTES);

        //人物圖Texture:
        downloader.AddRelativePath(AssetHelper.GetTexture("IMAGE_TEACH_007"), AssetType.BYTES);
        downloader.AddRelativePath(AssetHelper.GetTexture("IMAGE_TEACH_008"), AssetType.BYTES);
        downloader.AddRelativePath(AssetHelper.GetTexture("IMAGE_TEACH_009"), AssetType.BYTES);
        downloader.AddRelativePath(AssetHelper.GetTexture("IMAGE_TEACH_010"), AssetType.BYTES);
        downloader.AddRelativePath(AssetHelper.GetAtlasPath("MapAtlas"), AssetType.BYTES);

        Singleton<UIManager>.Instance.Open(UIName.Loading, true);

        downloader.UseLoaderCache = false;
        downloader.OnComplete += DownloadFirstPatchEndHandler;
        downloader.OnError += DownloadErrorHandler;
        // Completion hands off to DownloadFirstPatchEndHandler; any error pauses the loader and
        // offers a retry.
        downloader.Start(downloadConnection);
    }

    private void DownloadFirstPatchEndHandler()
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading,false);
        // The Loading view is closed and opened again, and it stays up until DownloadEndHandler
        // closes it.
        Singleton<UIManager>.Instance.Open(UIName.Loading, true);

        DNMTools.PlayBGM( "STORY" );

        // Reset so the NextPage call at the end of this method shows page 0.
        pageIdx = -1;

        #region 處理第二階段下載
        //Clean for second downloader
        if(downloader != null)
        {
            // The first loader is stopped and dropped before the field is reused for the second
            // batch.
            downloader.UnloadAndStop(false);
            downloader = null;
        }
        AssetFileInfo[] list = Singleton<AssetManager>.Instance.ListAllNeedUpdateAssets();

        // When nothing needs an update, DownloadEndHandler runs at once, so the pages below play
        // with the download side already complete.
        if(list != null && list.Length > 0)
        {
            //處理第二批下載
            downloader = new MultiLoader();

            foreach (AssetFileInfo info in list)
            {
                // From the pending list, only paths under the ActorAnimation prefix are queued.
                if (info.Path.StartsWith("ActorAnimation"))
                {
                    downloader.AddRelativePath(info.Path, AssetType.BYTES);
                }
            }

            //添加新手教學中要下載的非人物動畫:        
            downloader.AddRelativePath(AssetHelper.GetFX("U_MAIN_028_FX_01"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetFX("U_MAIN_047_FX_01"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetFX("DS_MAP_FX_02"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetSoundPath("U_MAIN_028_FX_01"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetMapPath("DS_MAP_001"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetEffect("FX_SD01"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetTexture("U_LOGIN_002_05"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetAtlasPath("BattleUI"), AssetType.BYTES);
            downloader.AddRelativePath(AssetHelper.GetTexture("U_LOGIN_002_01"));

            #region Add All Actor's Animation Target
            // Every asset listed in the ActorAnimation folder is queued as well, whether or not it
            // appeared in the update list above.
            AssetFileInfo[] actorAniList = Singleton<AssetManager>.Instance.ListAssetWithFolder("ActorAnimation");

            if ( actorAniList != null ) {
                foreach ( AssetFileInfo info in actorAniList ) {
                    downloader.AddRelativePath( info.Path,AssetType.BYTES );
                }
            }
            #endregion

            #region 加入起始卡牌的模型動畫
            List<int> initActorIDs = ModuleBase<PlayerDataModule>.Instance.ListInitActorIDs();
            if (initActorIDs != null)
            {
                foreach (int cardID in initActorIDs)
                {
                    // Each starting actor's CARD_DATA row supplies its model and default weapon
                    // asset paths; IDs with no row are skipped.
                    CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA,ConstDataUtil.FullToHalf( cardID));

                    if (cardData == null) { continue; }

                    List<string> actorPaths = AssetHelper.GetActorPaths(cardData.s_MODEL);

                    if (actorPaths != null)
                    {
                        foreach (string path in actorPaths)
                        {
                            downloader.AddRelativePath(path, AssetType.BYTES);
                        }
                    }

                    List<string> weaponpaths = AssetHelper.GetWeaponPaths( cardData.n_DF_WEAPON );

                    if(weaponpaths != null) {
                        foreach(string path in weaponpaths) {
                            downloader.AddRelativePath( path, AssetType.BYTES );
                        }
                    }
                    
                }
            }
            #endregion

            // This batch reports to DownloadEndHandler, and Clean later removes exactly these two
            // handlers.
            downloader.OnComplete += DownloadEndHandler;
            downloader.OnError += DownloadErrorHandler;
            downloader.UseLoaderCache = false;
            downloader.Start(downloadConnection);
        }
        else
        {
            DownloadEndHandler();
        }
        #endregion

        //播放段落Effect
        group.cachedGameObject.SetActive(true);

        // Every page effect is rewound to its start before the first page plays.
        if (pageEffectList != null)
        {
            foreach (TweenEffect tween in pageEffectList)
            {
                tween.MoveToFirst();
            }
        }

        // Reset so that completion waits for the pages to run out.
        isPlayend = false;
        NextPage();
    }

    private void NextPage()
    {
        pageIdx++;

        // Example: with three pages, touches move pageIdx through 0, 1 and 2, and the touch after
        // page 2 makes it 3, which marks playback finished. A null list finishes on the first
        // call.
        if (pageEffectList == null || pageIdx >= pageEffectList.Length)
        {
            isPlayend = true;
            CheckComplete();
        }
        else
        {
            if (playingEffect != null)
            {
                playingEffect.Stop();
            }

            playingEffect = pageEffectList[pageIdx];
            playingEffect.Execute(PageShowEndHandler);
        }
    }

    private void PageShowEndHandler(IOperation op)
    {
        // Runs when a page's effect ends; only from this point can the player touch to advance.
        touchScreenView.SetActive(true);
        touchScreenEffect.Execute();
    }

    /// <summary>
    /// Removes only the second-batch handlers; the first loader was already dropped in
    /// DownloadFirstPatchEndHandler.
    /// </summary>
    private void Clean()
    {
        if (downloader != null)
        {
            downloader.OnComplete -= DownloadEndHandler;
            downloader.OnError -= DownloadErrorHandler;
            downloader.UnloadAndStop(false);
            downloader = null;
        }
    }

    private void DownloadErrorHandler(string path, string msg)
    {
        // The loader is paused, and the retry dialog's handler restarts it with the same
        // connection count.
        downloader.Pause();
        DNMTools.ShowRetryDialog(RetryHandler);
    }

    private void RetryHandler(GameObject go)
    {
        downloader.Start(downloadConnection);
    }

    private void DownloadEndHandler()
    {
        // The skip button appears only once the last batch has completed.
        NGUITools.SetActive(skipBtn, true);
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        isDownloaded = true;
        CheckComplete();
    }

    private void CheckComplete()
    {
        // Both the download and the page playback must be finished, so whichever ends second calls
        // Done.
        if (!(isDownloaded && isPlayend)) { return; }
        Done();
    }

    private void Done()
    {
        // The loader is released before IsDone turns true.
        Clean();
        isDone = true;
    }

    /// <summary>
    /// Empty, because the sequence is driven by events rather than by per-update calls.
    /// </summary>
    public void UpdateState()
    {
        
    }
}
