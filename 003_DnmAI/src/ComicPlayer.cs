/*
 * Loads a comic page prefab for a scene item, either from the asset cache or through an
 * asynchronous asset token. It places the page under this view together with a template page
 * chosen by the item's comic type, then reveals blocks according to the player's progress. The
 * load result reaches the stored callback as true or false, from UpdateContent or ErrorHandler.
 * Unload cancels a pending load, detaches its handlers and destroys both pages; it runs before
 * each Load and on destroy. Story review mode adds replay marks to blocks whose stage has story
 * data.
 */
using UnityEngine;
using System;

/// <summary>
/// 漫畫播放器
/// </summary>
public class ComicPlayer : UIView
{
    /// <summary>
    /// 載入完成或失敗時會觸發的回呼函式
    /// </summary>
    private Action<bool> callback;

    /// <summary>
    /// 記錄載入中的token
    /// </summary>
    private IAssetToken assetToken;

    /// <summary>
    /// 漫畫主畫面
    /// </summary>
    private ComicPage comicPage;

    /// <summary>
    /// 漫畫範本
    /// </summary>
    private ComicPage templatePage;

    /// <summary>
    /// 用來抓取漫畫相關資源
    /// </summary>
    private SceneItem item;

    /// <summary>
    /// 判斷是否正在載入漫畫物件
    /// </summary>
    public bool IsLoading { get { return assetToken != null ? !assetToken.IsDone : false; } }

    /// <summary>
    /// 判斷是否正在放映漫畫或是換頁動畫
    /// </summary>
    public bool IsPlaying { get { return IsLoading ? true : (templatePage != null && templatePage.IsPlaying) || (comicPage != null && comicPage.IsPlaying); } }

    /// <summary>
    /// 紀錄此漫畫Item
    /// </summary>
    public SceneItem Item { get { return item; } }

    /// <summary>
    /// 釋放漫畫
    /// </summary>
    public void Unload()
    {
        // 漫畫Loader
        if (assetToken != null)
        {
            // The pending load is stopped and its handlers detached, so a late completion does not
            // reach CompleteHandler for an item being replaced.
            Singleton<AssetManager>.Instance.Stop(assetToken, false);
            assetToken.OnComplete -= CompleteHandler;
            assetToken.OnError -= ErrorHandler;
            assetToken = null;
        }

        // 漫畫本身
        if (comicPage != null)
        {
            comicPage.Stop();
            // The path comes from the item stored by the last Load, so this must run before item
            // is replaced.
            Singleton<AssetManager>.Instance.UnloadAsset(item.ComicPath, true);
            NGUITools.Destroy(comicPage.gameObject);
            comicPage = null;
        }

        // 漫畫範本
        if (templatePage != null)
        {
            templatePage.Stop();
            // The template path is derived from the same item's comic type, matching the path
            // LoadTemplate used.
            Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetComicTemplatePath(item.SceneComicType), true);
            NGUITools.Destroy(templatePage.gameObject);
            templatePage = null;
        }
    }

    /// <summary>
    /// 載入漫畫
    /// </summary>
    /// <param name="item"></param>
    /// <param name="onComplete"></param>
    public void Load(SceneItem item, Action<bool> callback)
    {
        // Unload runs while item still refers to the previous scene, so that scene's assets are
        // released by their own paths.
        Unload();

        // 取得資料
        this.item = item;
        this.callback = callback;

        // 檢查是否已經在記憶體中
        GameObject go = Singleton<AssetManager>.Instance.GetAssetFromCache(item.ComicPath) as GameObject;
        // A cached prefab is built synchronously, so the callback can fire before Load returns.
        if (go != null)
        {
            UpdateContent(go);
        }
        else
        {
            // Otherwise the result arrives later through CompleteHandler or ErrorHandler, and
            // IsLoading stays true until the token is done.
            assetToken = Singleton<AssetManager>.Instance.LoadAsset(item.ComicPath, AssetType.UNITY_ASSET);
            assetToken.OnComplete += CompleteHandler;
            assetToken.OnError += ErrorHandler;
        }
    }

    private void OnDestroy()
    {
        Unload();
    }

    /// <summary>
    /// 依據index指定需要播放到第幾頁
    /// </summary>
    /// <param name="index"></param>
    /// <param name="useTransition"></param>
    /// <param name="callback"></param>
    public void ReadAt(int index, bool useTransition, Action callback = null)
    {
        if (comicPage == null || templatePage == null)
        {
            return;
        }

        // The template page gets no callback; only the comic page's completion is reported.
        templatePage.ReadAt(index, useTransition);
        comicPage.ReadAt(index, useTransition, callback);
    }

    /// <summary>
    /// Overload, Use for Story.
    /// </summary>
    public void ReadAt(int index, bool useTemplateTrans, bool useComicTrans, Action callback = null)
    {
        if (comicPage == null || templatePage == null)
        {
            return;
        }

        // 若將template換頁順序移到comicPage換頁後，會讓template顯示下個頁面，所以需在templatePage先切換至下一頁
        if (!useTemplateTrans && !useComicTrans)
        {
            // With both transitions off, the template moves one block ahead of the comic. Example:
            // index 2 unlocks template block 3 while comic block 2 becomes the newest unlocked
            // art.
            templatePage.ReadAt(index + 1, useTemplateTrans);
        }
        else
        {
            templatePage.ReadAt(index, useTemplateTrans);
        }

        comicPage.ReadAt(index, useComicTrans, callback);
    }

    /// <summary>
    /// 搜尋漫畫格
    /// </summary>
    /// <param name="idx"></param>
    public ComicBlock FindComicBlock(int idx)
    {
        // An out-of-range index, or a page not loaded yet, gives null instead of throwing.
        if (comicPage == null || idx < 0 || idx >= comicPage.BlockList.Count)
        {
            return null;
        }

        return comicPage.BlockList[idx];
    }

    /// <summary>
    /// 搜尋Template
    /// </summary>
    /// <param name="idx"></param>
    public ComicBlock FindTemplateBlock(int idx)
    {
        if (templatePage == null || idx < 0 || idx >= templatePage.BlockList.Count)
        {
            return null;
        }

        return templatePage.BlockList[idx];
    }

    /// <summary>
    /// 漫畫範本
    /// </summary>
    /// <param name="page"></param>
    private ComicPage LoadTemplate(ComicPage page)
    {
        // The template is fetched synchronously from local assets. If it is missing, templatePage
        // stays null and both ReadAt overloads do nothing.
        GameObject go = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetComicTemplatePath(item.SceneComicType), true, false);
        if (go != null)
        {
            GameObject clone = NGUITools.AddChild(this.gameObject, go);
            return clone.GetComponent<ComicPage>();
        }

        return null;
    }

    #region AssetToken相關回呼
    /// <summary>
    /// AssetToken載入失敗
    /// </summary>
    /// <param name="token"></param>
    /// <param name="msg"></param>
    private void ErrorHandler(IAssetToken token, string msg)
    {
        // The token is detached first, so IsLoading already reports false when the callback runs.
        RemoveToken();
        Debug.LogWarning("載入內容失敗, msg=" + msg);
        if (callback != null)
        {
            callback(false);
        }
    }

    /// <summary>
    /// 更新內容
    /// </summary>
    /// <param name="prefab"></param>
    void UpdateContent(GameObject prefab)
    {
        // 準備資料
        if (prefab == null)
        {
            // A null prefab here comes from token content that is missing or not a GameObject.
            Debug.LogWarning("載入內容失敗");
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        // 複製物件
        GameObject clone = NGUITools.AddChild(gameObject, prefab);
        comicPage = clone.GetComponent<ComicPage>();

        if (comicPage == null)
        {
            Debug.LogWarning("找不到漫畫頁");
            NGUITools.Destroy(clone);
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        // 將範本加入
        templatePage = LoadTemplate(comicPage);

        // 更新Story Review
        DNMComicBlock block;
        int n = comicPage.BlockNum;
        // AP and play counts are written only when the block count equals the stage count, pairing
        // block i with stage i. A mismatch only logs a warning, and the page still loads.
        if (n == item.LocationList.Count)
        {
            for (int i = 0; i < n; ++i)
            {
                // The cast requires every block on the comic page to be a DNMComicBlock; any other
                // ComicBlock would throw InvalidCastException.
                block = (DNMComicBlock)comicPage.BlockList[i];
                StageItem stageItem = item.LocationList[i];
                // 更新漫畫格控制器
                if (block.GetComponent<DNMButtonEffect>() == null)
                {
                    // The button effect is added only if the prefab does not already carry one.
                    block.gameObject.AddComponent<DNMButtonEffect>();
                }
                block.UpdateAP(stageItem.CalculateCost(), stageItem.Type == StageType.Elite);
                // The same VIP elite-count value is passed for every stage, and APMark adds it to
                // each stage's daily limit.
                block.UpdateTimes(stageItem.PlayedCount, stageItem.Data.n_DAY_TIME, ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.EliteStageCount));
            }
        }
        else
        {
            Debug.LogWarning(string.Format("無法更新AP，漫畫格與關卡數量不符，comic={0}, stage={1}", n, item.LocationList.Count));
        }

        // A cleared scene reads at the stage count, one past the last block, so every comic block
        // is marked read.
        if (item.IsClear)
        {
            // 若該關是全破狀態，則顯示全彩
            ReadAt(item.LocationList.Count, false, false);
        }
        else
        {
            // 找到已破最後一關，將漫畫格換成最後一關漫畫格，將range到此漫畫格
            StageItem lastClear = item.FindLastClear();
            // With no stage cleared, neither page is read, and every block stays locked from the
            // reset done in its Awake.
            if (lastClear != null)
            {
                // Example: if index 2 is the last cleared stage, the template unlocks block 3 for
                // the next stage and the comic page unlocks block 2.
                int lastBlockIdx = item.LocationList.IndexOf(lastClear);

                if (templatePage != null)
                {
                    templatePage.ReadAt(lastBlockIdx + 1, false);
                }
                comicPage.ReadAt(lastBlockIdx, false);
            }
        }

        // 呼叫回呼
        if (callback != null)
        {
            // Success is reported even when the template failed to load or the counts did not
            // match.
            callback(true);
        }
    }

    /// <summary>
    /// AssetToken載入完成
    /// </summary>
    /// <param name="token"></param>
    private void CompleteHandler(IAssetToken token)
    {
        RemoveToken();
        GameObject prefab = token.Content as GameObject;

        UpdateContent(prefab);
    }
    
    /// <summary>
    /// 移除token
    /// </summary>
    private void RemoveToken()
    {
        if (assetToken != null)
        {
            assetToken.OnComplete -= CompleteHandler;
            assetToken.OnError -= ErrorHandler;
            assetToken = null;
        }
    }
    #endregion

    #region StoryReview相關內容

    public void ShowStoryReviewMode()
    {
        // Assumes the page has loaded; only blocks that have a matching stage are handled.
        for (int i = 0, iMax = Math.Min(comicPage.BlockNum, item.LocationList.Count); i < iMax; ++i)
        {
            DNMComicBlock block = (DNMComicBlock)comicPage.BlockList[i];
            StageItem entity = item.LocationList[i];
            // A replay mark is shown only for stages with a story unlock, story or story end ID.
            if (entity.Data.n_STORY_UNLOCK_ID != 0 || entity.Data.n_STORY_ID != 0 || entity.Data.n_STORY_END_ID != 0)
            {
                block.ShowStoryReview(entity.Data.n_ID);
            }
        }
    }

    public void CloseStoryReviewMode()
    {
        // This walks every block, so it must be called only after a page has loaded.
        for (int i = 0, iMax = comicPage.BlockNum; i < iMax; ++i)
        {
            DNMComicBlock block = (DNMComicBlock)comicPage.BlockList[i];
            block.CloseStoryReview();
        }
    }

    #endregion
}
