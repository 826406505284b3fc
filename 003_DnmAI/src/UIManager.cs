/*
 * Keeps one persistent manager for NGUI screens. It turns configured view entries into cached view
 * instances under the UI camera, and moves between full pages through a history list and optional
 * transition effects. It also stacks popups above a shared black mask and raises an input blocker
 * while anything is animating. Page changes follow a fixed order: the current view is stopped, a
 * forward transition runs, and a coroutine hides the old page and shows the new one. After that,
 * the reversed transition finishes and ChangeState opens or closes the bars. Awake must run before
 * use, because it builds the configuration map and the caches.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using Galnevia.Tutorial;

public class UIManager : Singleton<UIManager>
{
    // 存放黑色材質的隱藏物件
    public GameObject SceneLoadingPrefab;
    /// <summary>
    /// Created on first access by BlackTexture and kept for every later mask.
    /// </summary>
    private static Texture2D blackTexture;
    /// <summary>
    /// Created on first assignment to IsBlock, as a child of the container current at that moment.
    /// </summary>
    private GameObject blocker; // 擋操作用的層
    private UISceneLoader SceneLoader;

    /// <summary>
    /// Builds a 2x2 opaque black ARGB32 texture the first time it is read; Apply uploads the pixels
    /// so the texture can be drawn.
    /// </summary>
    public static Texture2D BlackTexture {
        get {
            if (blackTexture == null) {
                blackTexture = new Texture2D (2, 2, TextureFormat.ARGB32, false);
                blackTexture.SetPixel (0, 0, Color.black);
                blackTexture.SetPixel (0, 1, Color.black);
                blackTexture.SetPixel (1, 0, Color.black);
                blackTexture.SetPixel (1, 1, Color.black);
                blackTexture.Apply ();
            }
            return blackTexture;
        }
    }
    #region 事件
    public event Action<UIView> ShowEvent;
    public event Action<UIView> HideEvent;
    public event Action<UIView> ShowEndEvent;
    public event Action<UIView> HideEndEvent;
    public event Action BlackMaskClickEvent;
    #endregion

    #region 存取
    private UICamera currentCamera;
    private GameObject container;    // 顯示層
    /// <summary>
    /// The cache is sorted by UIName, so Usage, recycling and lookups walk it in enum order. An
    /// entry can still hold a view whose object has been destroyed.
    /// </summary>
    private SortedDictionary<UIName, UIView> viewCaches; // 暫存開啟過的元件
    /// <summary>
    /// The last entry is always the current page; AddToHistory refuses duplicates, while the page
    /// handlers append directly.
    /// </summary>
    private List<UIName> pageHistory; // 檢視轉場歷史
    private UIPanel blackMask;
    /// <summary>
    /// Popups in the order they were opened; ClosePopupEndHandler removes an entry only after its
    /// hide finishes.
    /// </summary>
    private List<UIView> popupList; // 浮動層的介面暫存
    /// <summary>
    /// Set by ResetMask to the popup with the highest depth; the mask click closes this view.
    /// </summary>
    private UIView topView; // 最上層的浮動介面
    
    /// <summary>
    /// Page being left, set by the next/previous page handlers; ListRecycableViews never recycles
    /// it.
    /// </summary>
    private UIName prevPage;
    public UIView TopView {
        get {
            return topView;
        }
    }
    public int PopupNum {
        get {
            return popupList != null ? popupList.Count : 0;
        }
    }
    public string PrevScene {
        get {
            return prevScene;
        }
    }
    public int HistoryNum{
        get {
            return pageHistory.Count;
        }
    }
    /// <summary>
    /// With the default PopupDepth of 500, the blocker panel sits at 1500, so only popups placed
    /// above 1500 stay clickable during a block.
    /// </summary>
    public int BlockerDepth { 
        get {
            return PopupDepth + 1000;
        }
    }
    public UIName CurrentPage {
        get {
            if(pageHistory.Count > 0){
                return pageHistory[pageHistory.Count - 1];
            } else {
                return UIName.None;
            }
        }
    }
    public UIName PrevPage{
        get {
            return prevPage;
        }
    }
    public Rect ScreenRect {
        get{ 
            return screenRect;
        }
    }

    public bool IsPageTransition {
        get {
            return pageTransition != null;
        }
    }

    /// <summary>
    /// Counts cached views whose configuration is not fixed; RecycleView compares this to
    /// MaxCachedNum.
    /// </summary>
    public int Usage {
        get {
            int count = 0;
            foreach (var pair in viewCaches) {
                UIViewInfo info = FindViewInfo (pair.Key);
                if (!info.IsFixed) {
                    count++;
                }
            }
            return count;
        }
    }

    public UICamera CurrentCamera { 
        get {
            return currentCamera;
        }
    }
    #endregion
    #region 配置設置
    [Serializable]
    public class UIViewInfo
    {
        public UIName Name; // 介面識別碼
        /// <summary>
        /// Read bit by bit in ChangeState: bit 0 title, bit 1 menu bar, bit 2 info bar, bit 3 home
        /// bar.
        /// </summary>
        public int Option; // 介面背後操作淡出設定 0-0000
        public bool IsFixed; // 標記是否為固定不被清除的介面, destory之後以此判斷是否要移除cache
        public string PrefabPath; // 存放的預設路徑
        public bool UseOption = true; // 是否使用選項, 關閉則不會淡出
    }

    /// <summary>
    /// Zero or less turns recycling off entirely (RecycleView returns at once).
    /// </summary>
    public  int MaxCachedNum = 3; // 最大同時顯示頁面
    public int Layer = 1;
    public List<UIViewInfo> InfoList=new List<UIViewInfo>();
    #endregion

    #region 效果設置
    public float MaskAlpha = 0.7f; // 遮罩深淺
    /// <summary>
    /// Base depth for popups; GetTopDepth adds 12 above the current highest popup.
    /// </summary>
    public int PopupDepth = 500; // 浮動層起始深度
    public int PopupZ = -200;  // 浮動層堆疊的Z軸
    #endregion
    public void LoadScene (string name, bool useLoading = false)
    {
        LoadScene (name, UIName.None, null, useLoading); // 純換場景不牽扯頁面轉場, ui可能被破壞
    }

    private string prevScene;

    private UIName sceneNextPage;
    private object sceneData;
    private bool openPageOnLevelLoaded;
    /// <summary>
    /// Records the leaving scene, closes every open view immediately, and stores the page to open
    /// once the new scene is ready.
    /// </summary>
    public void LoadScene (string name, UIName next, object data, bool useLoading)
    {
        prevScene = Application.loadedLevelName; // 記錄上個場景
        // The loader component is added on first use and then reused for every later load.
        if (SceneLoader == null) {
            SceneLoader = gameObject.AddComponent<UISceneLoader> ();
            SceneLoader.LoadingPrefab = SceneLoadingPrefab;
        }
        if (useLoading) {
            // Only one loader-driven load may run; a second request is dropped with a warning.
            if (SceneLoader.IsLoading) {
                Debug.LogWarning ("載入場景失敗, 已有場景在載入中");
                return;
            }
            CloseAll (true);
            sceneNextPage = next;
            sceneData = data;
            SceneLoader.LoadLevel (name);
            // Subscribed after the load starts; SceneLoadedHandler unsubscribes itself, so each
            // load adds exactly one callback.
            SceneLoader.SceneLoadedEvent += SceneLoadedHandler;
        } else {
            CloseAll (true);
            // LoadLevel only takes effect at frame end, so the page is opened from
            // OnLevelWasLoaded after the caches and history are reset.
            sceneNextPage = next;
            sceneData = data;
            // Without the loader, OnLevelWasLoaded consumes this flag and opens the stored page.
            openPageOnLevelLoaded = true;
            Application.LoadLevel (name);
        }
    }

    private void SceneLoadedHandler ()
    {
        SceneLoader.SceneLoadedEvent -= SceneLoadedHandler;
        // UIName.None means a pure scene change with no page to open afterwards.
        if (sceneNextPage != UIName.None) { // 換完場景後的指定頁面
            OpenNewPage (sceneNextPage, sceneData);
        }
    }

    /// <summary>
    /// Returns null when NGUI finds no camera drawing this layer, or when that camera has no
    /// UICamera.
    /// </summary>
    public static UICamera FindUICamera (int layer)
    {
        Camera cam = NGUITools.FindCameraForLayer (layer);
        if (cam == null) {
            return null;
        } else {
            return cam.GetComponent<UICamera> ();
        }
    }

    // Use this for initialization
    void Awake ()
    {
        // 把InfoList的值copy到UIViewInfo中
        infoMap = new Dictionary<UIName, UIViewInfo> ();
        // Dictionary.Add throws if two entries share a Name, so every Name in the inspector list
        // must be unique.
        if (InfoList != null) {
            foreach (UIViewInfo item in InfoList) {
                infoMap.Add (item.Name, item);
            }
            // After copying, the inspector list is dropped; infoMap is the only configuration
            // source from then on.
            InfoList = null;
        }
        // The camera must be found first, because ResetManager and later view creation need the
        // container and screenRect.
        UpdateCamera (); // 初始時需取特效攝影機
        ResetManager (); // 初始需先重置ui拿取特效介面
    }

    void OnLevelWasLoaded (int level)
    {
        // A new scene can bring a different UI camera, so the container and screen rect are
        // refreshed before the caches are reset.
        UpdateCamera ();
        ResetManager (); // 換場景需重置ui
        if (openPageOnLevelLoaded) {
            openPageOnLevelLoaded = false;
            OpenNewPage (sceneNextPage, sceneData);
        }
    }
    
    // 重置目前使用的背景或管理物件
    public void ResetManager ()
    {
        // Replaces the caches rather than destroying views; the old scene's objects are already
        // gone after a level load.
        viewCaches = new SortedDictionary<UIName, UIView> ();
        pageHistory = new List<UIName> ();
        popupList = new List<UIView> ();
    }

    public void UpdateCamera ()
    {
        UICamera cam = FindUICamera (Layer);
        // The rect is recalculated only when the camera actually changes. With no camera the old
        // currentCamera stays, but container is cleared, so new views cannot be parented.
        if (cam != null && cam != currentCamera) {
            currentCamera = cam;
            container = currentCamera.gameObject;
            screenRect = CalculateScreenRect (); // 取得攝影機顯示區域座標
        } else if (cam == null) {
            container = null;
            Debug.LogWarning ("場上無可顯示介面的攝影機");
        }
    }

    // 進入頁面歷程
    public void AddToHistory (UIName name)
    {
        // Rejects duplicates so a page cannot appear twice in the history.
        if (pageHistory.Contains (name)) {
            Debug.LogWarning ("介面已存在歷程列表內");
        } else {
            pageHistory.Add (name);
        }
    }
    // 清空頁面歷程並回收介面
    public void CleanHistory ()
    {
        pageHistory.Clear ();
        // With the history emptied, more cached views become recyclable, so recycling runs right
        // after the clear.
        RecycleView ();
    }

    private Dictionary<UIName, float> _previousScrollBarPosition = new Dictionary<UIName, float>();

    public void SetPreviousScrollBarPosition(UIName name, float position)
    {
        if (_previousScrollBarPosition.ContainsKey(name) == true) {
            _previousScrollBarPosition[name] = position;
        } else {
            _previousScrollBarPosition.Add(name, position);
        }
    }

    /// <summary>
    /// Returns 0 when no position was stored for this page.
    /// </summary>
    public float GetPreviousScrollBarPosition(UIName name)
    {
        float position = 0;
        if (_previousScrollBarPosition.TryGetValue(name, out position)) {
        }
        return position;
    }

    // 回收到訪問最久的view
    private void RecycleView ()
    {
        if (MaxCachedNum <= 0) {
            return;
        }
        // Example: 5 non-fixed cached views with MaxCachedNum 3 gives count 2. The loop destroys
        // up to two recyclable views in the cache's enum order, then stops.
        int count = Usage - MaxCachedNum;
        if (count <= 0) {
            return;
        }
        var views = ListRecycableViews ();
        foreach (var tarView in views) {
            // Only views that are still in the cache count toward the reduction.
            if (RemoveFromCache (tarView)) {
                Debug.Log (string.Format ("超過最大顯示上限({0}/{1}), 刪除介面, name={2}", count + MaxCachedNum, MaxCachedNum, tarView.name));
                count--;
            }
            if (count <= 0) {
                break;
            }
        }
    }
    #region  開啟與關閉操作控管
    // 開啟
    public bool Open (UIName name, object data = null)
    {
        // Opens a view without touching page history, and then applies its bar options; it is used
        // for bars and stand-alone views.
        UIViewInfo info = FindViewInfo (name);
        if (info == null) {
            return false;
        }
        UIView view = FindOrCreateView (info);
        // Returns false when the prefab cannot be loaded or the view is already open, so nothing
        // is shown twice.
        if (view == null || view.IsOpened) {
            return false;
        }
        ShowView (view, data);
        ChangeState (info, view);
        return true;
    }
    // 開啟一個新頁面，紀錄歷程
    public void OpenNextPage (UIName name, object data = null)
    {
        // Ignores a request for the page already on top.
        if (name.Equals (CurrentPage)) {
            // 如果頁面一樣,不執行
            return;
        }
        UIViewInfo viewInfo = FindViewInfo (name);
        if (viewInfo == null) {
            return;
        }
        // 關閉當前顯示介面
        UIView lastView = FindUI (CurrentPage);
        if (lastView != null) {
            lastView.Stop ();
        }
        // 頁面轉場動畫,會將當前頁面淡出,並開啟下一個頁面
        UIEffect transition = FindPageTransition (CurrentPage, name); // 依照轉場起始目的介面，抓轉場動畫
        // A transition still running from an earlier change is stopped when a different one is
        // needed; the same effect is reused in place.
        if (pageTransition != null && transition != pageTransition) {
            StopPageTransition ();
        }
        pageTransition = transition;
        if (pageTransition != null) {
            pageTransition.IsReverse = false;
            // The forward pass covers the screen. The page swap runs in its completion callback,
            // and the reversed pass is started later by ShowPageEndHandler.
            pageTransition.Execute (_ => {
                StartCoroutine (NextPageTransitionEndHandler (viewInfo, data));
            });
            // Raises the blocker at once, so input is stopped while the transition plays.
            CheckTransition ();
        } else {
            StartCoroutine (NextPageTransitionEndHandler (viewInfo, data));
        }
    }
    #region OpenNextPage side effect
    // 停止轉場動畫
    private void StopPageTransition ()
    {
        if (pageTransition != null) {
           pageTransition.Stop ();
            pageTransition = null;
        }
    }
    private IEnumerator NextPageTransitionEndHandler (UIViewInfo viewInfo, object data)
    {
        // When history exists, the new name is pushed before yielding. Because a coroutine runs
        // synchronously until its first yield, history is updated within the StartCoroutine call.
        if (pageHistory.Count > 0) {
            UIName lastName = CurrentPage;
            // 加入歷程中
            pageHistory.Add (viewInfo.Name);
            // 當前畫面關做關閉淡出處理
            UIView lastView = FindOrCreateView (lastName);
            // 設置要回前一頁的舊頁面
            prevPage = lastName;
            // Waits a frame so the pushed history and prevPage are in place before the old page is
            // hidden.
            yield return new WaitForEndOfFrame ();
            // With no transition, the old page hides with its own animation and the coroutine
            // waits for it. With a transition covering the screen, it is hidden immediately.
            if (pageTransition == null) { // 沒有設定轉場效果, 直接切換
                HideView (lastView, false);
                while (lastView.IsTransiting) {
                    yield return new WaitForEndOfFrame ();
                }
            } else {
                HideView (lastView, true);
            }
            // Only the hide callbacks run here; unlike the back path, the old page's UI state is
            // not reset, so it can be restored when returning.
            HideEndHandler (lastView);
            // 跟轉場動畫一起進行時，將釋放物件移到換介面際轉場時才做，第一時間不等畫面淡出，直接換介面
            if (pageTransition != null) {
                yield return new WaitForEndOfFrame ();
                AssetManager.Instance.UnloadUnusedAssets ();
                // 因為不知相關的動畫和貼圖狀況，直接回收在換介面
                Resources.UnloadUnusedAssets ();
                GC.Collect ();
            }
            ShowPage (viewInfo, data);
        } else {
            // 檢視歷程最後只剩此頁面, 第一次切換畫面時歷程是空的
            pageHistory.Add (viewInfo.Name);
            // First page shown: history was empty, so there is no page to return to.
            prevPage = UIName.None;
            yield return new WaitForEndOfFrame ();
            ShowPage (viewInfo, data);
        }
    }
    #endregion
    // 回到上一個頁面
    public void OpenPrevPage (object data = null)
    {
        // Needs at least two pages; with one, there is nothing to go back to.
        if (pageHistory.Count <= 1) {
            return;
        }
        StopCoroutine ("PrevPageTransitionEndHandler");
        // 關閉當前顯示介面
        UIView lastView = FindUI (CurrentPage);
        if (lastView != null) {
            lastView.Stop ();
        }
        // The effect is looked up from the current page to the entry just below it in history.
        UIEffect transition = FindPageTransition (CurrentPage, pageHistory [pageHistory.Count - 2]);
        if (pageTransition != null && transition != pageTransition) {
            StopPageTransition ();
        }
        pageTransition = transition;
        if (pageTransition != null) {
            pageTransition.IsReverse = false;
            pageTransition.Execute (_ => {
                // 如何堆疊頁面, 目前只能開啟非sceneInit介面, 無context
                StartCoroutine (PrevPageTransitionEndHandler(data));
            }); 
            CheckTransition ();
        } else {
            StartCoroutine (PrevPageTransitionEndHandler(data));
        }
    }
    #region OpenPrevPage side effect
    /// <summary>
    /// The top entry is popped before yielding, so CurrentPage becomes the destination page from
    /// here on.
    /// </summary>
    private IEnumerator PrevPageTransitionEndHandler (object data)
    {
        // 設置要回前一頁的舊頁面
        prevPage = CurrentPage;
        UIView lastView = FindUI (CurrentPage);
        // Removing the top entry means the history shrinks by one on each back step; two entries
        // [A, B] become [A].
        pageHistory.RemoveAt (pageHistory.Count - 1);
        yield return new WaitForEndOfFrame ();
        if (pageTransition == null) { // 沒有設定轉場效果, 直接切換
            HideView (lastView, false);
            while (lastView.IsTransiting) {
                yield return new WaitForEndOfFrame ();
            }
        } else {
            HideView (lastView, true);
        }
        // Unlike the forward path, the leaving page gets ResetUI, since it is no longer in history
        // and can start fresh next time.
        CloseEndHandler (lastView);
        // 跟轉場動畫一起進行時，將釋放物件移到換介面際轉場時才做，第一時間不等畫面淡出，直接換介面
        if (pageTransition != null) {
            // The page shown next is the one found again from the new CurrentPage.
            AssetManager.Instance.UnloadUnusedAssets ();
            // 因為不知相關的動畫和貼圖狀況，直接回收在換介面
            Resources.UnloadUnusedAssets ();
            GC.Collect ();
        }
        
        // 開啟下一個頁面
        ShowPage (FindViewInfo (CurrentPage), data);
    }
    #endregion
    // 關閉之前的所有頁面並開啟一個新頁面，不記錄歷程
    // 會呼叫轉場動畫 OpenNext(pageTre.., pageTre..reverse, pageTre..)
    public void OpenNewPage (UIName name, object data = null, bool usePageTransition = true)
    {
        // Skips the current page and None. Unlike OpenNextPage, an unknown name passes here and is
        // only rejected in the end handler.
        if (CurrentPage == name || name == UIName.None) {
            // 如果頁面一樣,不執行, 如果無名稱,不執行
            return;
        }
        // 關閉當前顯示介面
        UIView lastView = FindUI (CurrentPage);
        if (lastView != null) {
            lastView.Stop ();
        }
        // Passing false skips any registered effect and swaps pages at once.
        if (usePageTransition) {
            UIEffect transition = FindPageTransition (CurrentPage, name); // 自訂轉場
            if (pageTransition != null && transition != pageTransition) {
                StopPageTransition ();
            }
            pageTransition = transition;
            if (pageTransition != null) {
                pageTransition.IsReverse = false;
                pageTransition.Execute (_ => {
                    NewPageTransitionEndHandler (name, data);
                }); 
                CheckTransition ();
            } else {
                NewPageTransitionEndHandler (name, data);
            }
        } else {
            NewPageTransitionEndHandler (name, data);
        }
    }

    private void NewPageTransitionEndHandler (UIName name, object data)
    {
        UIViewInfo viewInfo = FindViewInfo (name);
        // An unconfigured name ends the transition already started, so the blocker can drop and
        // the screen is uncovered.
        if (viewInfo == null) {
            StopPageTransition ();
            return;
        }
        // The scene name decides how history is rebuilt. In that scene the main page is kept as
        // the base entry.
        if (Application.loadedLevelName == "4Main") { // 新介面是主頁, 轉到初始狀態, 就用淡出的效果
            // Starts before CleanHistory, so the coroutine captures the old current page as the
            // one to hide before history is cleared.
            StartCoroutine (NextPageTransitionEndHandler (viewInfo, data));
            CleanHistory (); // 先清空歷史
            // Saved scroll positions are forgotten when the page stack restarts.
            _previousScrollBarPosition.Clear();
            // Rebuilt history, traced: Territory gives [Main, Territory]; Main gives [Main]; any
            // other X gives [Main, X], or [Main, Territory, X] if Territory is open.
            if (name == UIName.Territory) { // 版圖是中轉頁面加入歷程
                pageHistory.Add (UIName.Main);
            } else if (name != UIName.Main) { // 到home不加入歷程
                pageHistory.Add (UIName.Main); 
                if (CheckIsOpened (UIName.Territory, false)) { // 版圖回主頁
                    pageHistory.Add (UIName.Territory);
                }
            }
            pageHistory.Add (name); // 到主頁開啟新介面, 加入此介面歷程
        } else {
            // Off the main scene, the coroutine first records the page to hide, then history is
            // rebuilt with only the new page.
            StartCoroutine (NextPageTransitionEndHandler (viewInfo, data));
            // In other scenes, the history ends as the single new page.
            CleanHistory (); // 先清空歷史
            pageHistory.Add (name);
        }
    }

    // 回首頁
    public void OpenHomePage (object data = null)
    {
        OpenNewPage (UIName.Main, data, true);
    }
    #endregion
    #region 介面操作
    // 操作顯示
    private void ShowPage (UIViewInfo info, object data)
    {
        // The error handler is attached for the duration of the show, and ShowEndHandler or
        // ErrorEventHandler detaches it.
        UIView view = FindOrCreateView (info);
        view.ErrorEvent += ErrorEventHandler;
        // The immediate flag is true only when no transition is set.
        bool isImmediately = pageTransition == null;
        view.Show (data, ShowPageEndHandler, isImmediately);
        CheckTransition ();
        // 事件回呼
        if (ShowEvent != null) { 
            ShowEvent (view);
        }
    }
    // 操作單一介面顯示
    private void ShowView (UIView view, object data)
    {
        // Used for stand-alone views and popups; always passes the immediate flag and
        // ShowEndHandler, with no page transition involved.
        view.ErrorEvent += ErrorEventHandler;
        view.Show (data, ShowEndHandler,true);
        CheckTransition ();
        // 事件回呼
        if (ShowEvent != null) { 
            ShowEvent (view);
        }
    }
    #endregion
    #region 彈出式介面相關操作
    // 開啟浮動層, isImmediately決定是否要開啟需要等待條件(ex.唱片)的浮動層
    // isAvoidBlock決定是否在blocker之上，此參數可突破上線，始終為最頂。未突破最頂時，置於blocker下方，相對被遮擋
    public bool Popup (UIName name, object data = null, bool isCloseable = false, bool isAvoidBlock = false, bool isReplace = false)
    {
        // Returns false for an unconfigured name or a prefab that cannot be loaded.
        UIView view = FindOrCreateView (name);
        if (view == null) {
            return false;
        }
        return Popup (view, data, isCloseable, isAvoidBlock, isReplace);
    }

    public bool Popup (UIView view, object data = null, bool isCloseable = false, bool isAvoidBlock = false, bool isReplace = false)
    {
        // A view already in the popup list is refused unless isReplace is set. With isReplace it
        // is hidden at once and shown again on top with the new data.
        if (popupList.Contains (view)) {
            if (!isReplace) {
                return false;
            } else {
                view.Hide (true);
            }
        } else {
            popupList.Add (view);
        }
        // Depth is taken after the view is in the list, so it is placed above every other popup,
        // including its own old depth.
        view.Depth = GetTopDepth (isAvoidBlock); // 彈出介面長度為最頂層,已檢查包含在列表中
        // While the tutorial runs, a popup placed above the blocker is also handed to the tutorial
        // manager.
        if (isAvoidBlock && TutorialManager.Instance.IsRunning) {
            TutorialManager.Instance.MoveToTutorial(view.gameObject, 0);
        }
        // The mask is recomputed so it sits just under the new top popup.
        ResetMask (); // 彈出式需重算遮罩
        Vector3 pos = view.transform.localPosition;
        // Every popup shares the same z as the mask.
        pos.z = PopupZ;
        view.IsCloseable = isCloseable;
        view.transform.localPosition = pos;
        ShowView (view, data);
        return true;
    }

    // 挪到頁面最前
    public void BringToFront (UIView view)
    {
        // Only registered popups can be raised. They always go above the blocker layer, so the
        // raised view stays clickable.
        if (!popupList.Contains (view)) {
            return;
        }
        view.Depth = GetTopDepth (true);
        ResetMask ();
    }

    // 取得彈出層的最大深度
    public int GetTopDepth (bool isAvoidBlocker)
    {
        // Example with the defaults, starting from 500 or 1500: with no popups, the result is 512.
        // With popups at 512 and 1512, a normal request skips 1512 and returns 524, while an
        // avoid-blocker request returns 1524.
        int depth = isAvoidBlocker ? BlockerDepth : PopupDepth;
        int size = popupList.Count;
        if (size > 0) {
            for (int i=size - 1; i >= 0; i--) {
                int d = popupList [i].Depth;
                // Ordinary popups ignore those placed above the blocker, so they stay beneath the
                // blocker band.
                if (!isAvoidBlocker && d > BlockerDepth) {
                    continue;
                }
                if (d > depth) {
                    depth = d;
                }
            }
            Math.Max (depth, PopupDepth);
        }
        return depth + 12; // 由於增加了字標的深度, 因此修改成12的倍數加大
    }
    #endregion
    #region 關閉介面
    // 關閉一般介面
    public bool Close (UIView view, bool isImmediately = false)
    {
        // Popups get the extra cleanup of the popup end handler; other views go straight to
        // CloseEndHandler. The result is always true.
        if (popupList.Contains (view)) {
            HideView (view, isImmediately, ClosePopupEndHandler);
        } else {
            HideView (view, isImmediately, CloseEndHandler);
        }
        return true;
    }

    // 關閉全部, 此時需從歷史紀錄移除關閉項目
    public void CloseAll (bool isImmediately)
    {
        // Works on a snapshot of the open cached views, fixed bars included; history is not
        // touched here.
        List<UIView> views = ListOpenedViews ();
        foreach (var view in views) {
            Close (view, isImmediately);
        }
    }

    /// <summary>
    /// Toggles the GameObject of every other open cached view, leaving current as it is.
    /// </summary>
    public void ActiveOtherView (UIView current, bool isActive){
        List<UIView> views = ListOpenedViews ();
        foreach (var view in views) {
            if(view == current){
                continue; 
            }
            view.gameObject.SetActive(isActive);
        }
    }

    // 關閉ui全部，包含彈出層
    public void CloseAllPopup (bool onlyCloseable = false)
    {
        if (popupList == null) {
            return;
        }
        int size = popupList.Count;
        // Walks backwards, so if a close removes entries from popupList during the loop, the
        // remaining indices stay valid.
        for (int i=size - 1; i>=0; i--) {
            UIView view = popupList [i];
            if (view == null || (onlyCloseable && !view.IsCloseable)) { // 為可關閉時只關閉可關閉的popup
                continue;
            }
            Close (view);
        }
    }
    #endregion
    #region 查詢
    // 列出UI內所有Open的Views
    public List<UIView> ListOpenedViews ()
    {
        var views = new List<UIView> ();
        foreach (var pair in viewCaches) {
            if (pair.Value.IsOpened) {
                views.Add (pair.Value);
            }
        }
        return views;
    }
    // 列出可回收的UI, 條件是GameObject存在, SetActive為false, 不為前頁和歷程頁面, 不為fixed
    public List<UIView> ListRecycableViews ()
    {
        var views = new List<UIView> ();
        foreach (var pair in viewCaches) {
            // Skips missing or still-active objects, the page just left, and every page in
            // history.
            if (pair.Value == null || pair.Value.gameObject == null || pair.Value.gameObject.activeSelf || pair.Key == prevPage || pageHistory.Contains (pair.Key)) {
                continue;
            }
            UIViewInfo info = FindViewInfo (pair.Value);
            if (info == null || info.IsFixed) {
                continue;
            }
            views.Add (pair.Value);
        }
        return views;
    }
    #endregion
    #region
    // 操作單一介面關閉
    private void HideView (UIView view, bool isImmediately, Action<UIView> callback = null)
    {
        // Each hide subscribes the error handler; the hide-end or error handler removes it again.
        view.ErrorEvent += ErrorEventHandler;
        view.Hide (isImmediately, callback);
        CheckTransition ();
        // 事件回呼
        if (HideEvent != null) {
            HideEvent (view);
        }
    }
    #endregion
    // 操作介面關閉，依循名稱
    public bool Close (UIName name, bool isImmediately = false)
    {
        // Only a cached, open view can be closed by name; the scene is not searched.
        UIView view = FindUI (name);
        if (view == null || !view.IsOpened) {
            return false;
        }
        if (Close (view, isImmediately)) {
            // Closing the current page empties the whole history and triggers recycling.
            if (CurrentPage == name) { // 做歷史紀錄最後值檢視
                CleanHistory ();
            }
            return true;
        } else {
            return false;
        }
    }
    #region 遮罩
    // 重新設置遮罩
    private void ResetMask ()
    {
        // The mask is built once, under the container current at first use.
        if (blackMask == null) {
            GameObject go = NGUITools.AddChild (container);
            go.name = "_BlackMask";
            // 由於相機寬高不一定一樣, 遮罩是以最大支援解析度為準. 因此需求出Screen最長的那一邊最為遮罩材質長寬, 否則遮罩材質寬高比例會失真, 最好也抓最大解析度為準
            blackMask = go.AddComponent<UIPanel> ();
            // Create a texture, then store it
            UITexture t = NGUITools.AddChild<UITexture> (go);
            // Tell NGUI to use this texture and sets its pixel dimensions to match
            t.mainTexture = BlackTexture;
            t.alpha = MaskAlpha;
            // The texture is 100 units larger than the screen in each direction, so its edges are
            // not seen when the camera scales.
            t.width = (int)screenRect.width + 100; // 加大一些大邊界黑色, 防止變形時有空白
            t.height = (int)screenRect.height + 100;
            // Add a collider so it can be clicked
            BoxCollider bc = go.AddComponent<BoxCollider> ();
            // The collider covers the screen, so clicks outside a popup reach
            // BlackMaskClickHandler.
            bc.size = new Vector3 (screenRect.width, screenRect.height, 0);
            // Set some depth or it won't appear
            Vector3 pos = go.transform.localPosition;
            pos.z = PopupZ;
            go.transform.localPosition = pos;
            UIEventListener.Get (go).onClick += BlackMaskClickHandler;
        }
        if (popupList.Count > 0) {
            int lastIndex = popupList.Count - 1;
            topView = popupList [lastIndex];
            lastIndex--;
            // Scans from the end with a strict comparison, so on equal depth the later-opened
            // popup stays top.
            for (int i=lastIndex; i >= 0; i--) {
                UIView view = popupList [i];
                if (view.Depth > topView.Depth) {
                    topView = view;
                }
            }
            // One below the top popup: the top popup is clickable and stays undimmed, while
            // everything beneath is masked.
            blackMask.depth = topView.Depth - 1;
            NGUITools.SetLayer (blackMask.cachedGameObject, topView.gameObject.layer);
            blackMask.cachedGameObject.SetActive (true);
        } else {
            // With no popups left, the mask is hidden but kept for reuse.
            blackMask.cachedGameObject.SetActive (false);
        }
    }
    private Rect screenRect;
    // 計算屏幕區域
    private Rect CalculateScreenRect ()
    {
        // Stays an all-zero rect when there is no camera.
        Rect wr = new Rect();

        if (currentCamera != null) {
            UIRoot root = NGUITools.FindInParents<UIRoot> (currentCamera.gameObject);
            Rect pr = currentCamera.cachedCamera.pixelRect;

            float adjustment = root.pixelSizeAdjustment;
            // When NGUI is scaling, the factor is set to the root's active height over the pixel
            // height. Example: 720 / 1080 gives 0.667.
            if (adjustment != 1f && pr.height > 1f) {
                adjustment = root.activeHeight / pr.height;
            }

            // Centered on the camera: a 1920x1080 view at 0.667 gives x from -640 to 640 and y
            // from -360 to 360.
            wr.xMin = pr.width * adjustment * -0.5f;
            wr.yMin = pr.height * adjustment * -0.5f;

            wr.xMax = -wr.xMin;
            wr.yMax = -wr.yMin;
        }

        return wr;

    }
    private void BlackMaskClickHandler (GameObject go)
    {
        // Only a closeable top popup that is not mid-animation closes on a mask click.
        if (topView != null && topView.IsCloseable && !topView.IsTransiting) { // 關閉單層popup, 當為panel是不關閉
            Close (topView);
        }
        // Listeners are notified on every mask click, whether or not anything was closed.
        if (BlackMaskClickEvent != null) { 
            BlackMaskClickEvent ();
        }
    }
    #endregion
    #region 指定介面取得與清除
    // 尋找快取的View,  isIncludeScene代表若無快取時是否搜尋場上物件(代價會比較大)
    public UIView FindUI (UIName name, bool isIncludeScene = false)
    {
        UIView view = null;
        viewCaches.TryGetValue (name, out view);
        // The scene search finds any live object of the prefab's view type. The result is returned
        // but not cached.
        if (isIncludeScene && view == null) { 
            UIViewInfo info = FindViewInfo (name);
            if (info != null) {
                GameObject prefab = Resources.Load (info.PrefabPath) as GameObject;
                if (prefab != null) {
                    view = FindObjectOfType (prefab.GetComponent<UIView> ().GetType ()) as UIView;
                }
            }
        }
        return view;
    }

    // 移除已註冊的View
    public bool RemoveFromCache (UIView view)
    {
        // Returns false for a view that is not in the cache.
        UIViewInfo info = FindViewInfo (view);
        if (info == null) {
            return false;
        }
        return RemoveFromCache (info.Name);
    }
    // 移除已註冊的View
    private bool RemoveFromCache (UIName name)
    {
        // Destroys the cached view's object and drops the entry; it returns true even when the
        // name was not cached.
        UIView view = null;
        viewCaches.TryGetValue (name, out view);
        if (view != null) {
            NGUITools.Destroy (view.gameObject);
            viewCaches.Remove (name);
        }
        return true;
    }
    #endregion
    #region PageTransition
    // 開啟頁面的顯示動畫
    private void ShowPageEndHandler (UIView view)
    {
        // Runs when a page finishes showing. The transition is played reversed to uncover the new
        // page.
        ShowEndHandler (view);
        UIViewInfo info = FindViewInfo (view);
        if (pageTransition != null) {
            pageTransition.IsReverse = true;
            pageTransition.Execute (PageTransitionCompleteHandler);
            CheckTransition ();
        }
        // Bars are switched only after the page is shown, to match the new page's options.
        ChangeState (info, view);
    }
    private void PageTransitionCompleteHandler (IOperation op)
    {
        // Clearing the transition lets CheckTransition release the blocker if no view is still
        // animating.
        StopPageTransition ();
        CheckTransition ();
    }

    private UIEffect pageTransition;

    // 找尋頁面過場的objcet，優先為起始點特製的轉場，若無起始點則回到設定的目的點動畫
    private UIEffect FindPageTransition (UIName from, UIName to)
    {
        // Nothing is registered until RegisterTransition is first called.
        if (pageTransitionMap == null) {
            return null;
        }
        UIEffect transition = null;
        Dictionary<UIName, UIEffect> map = null;
        // Lookup order, traced: with (None→Main: A) and (Shop→Main: B) registered, Shop→Main
        // returns A, because the None map wins when it holds the destination.
        if (pageTransitionMap.ContainsKey (UIName.None) && pageTransitionMap [UIName.None].ContainsKey (to))  {
            map = pageTransitionMap [UIName.None];
        } else if (pageTransitionMap.ContainsKey (from)) {
            map = pageTransitionMap [from];
        }
        if (map != null) {
            // Inside the chosen map, the destination is looked up first, then the None key. The
            // fallback then reads the None map, if one was registered.
            if (!map.TryGetValue (to, out transition)) {
                map.TryGetValue (UIName.None, out transition);
            }
            // This final fallback reads the None map; it can only fire when the chosen map was the
            // from-page map.
            if (transition == null && pageTransitionMap.ContainsKey (UIName.None)) { // 全部轉場到目的介面, 舉例首頁回到大陸
                pageTransitionMap [UIName.None].TryGetValue (to, out transition);
            }
        }
        return transition;
    }
    #endregion
    #region View Show/Hide完成後的callback
    private void ShowEndHandler (UIView view)
    {
        // Recomputes the blocker now that this view has stopped animating.
        CheckTransition ();
        view.ErrorEvent -= ErrorEventHandler;
        // 事件回呼
        if (ShowEndEvent != null) { // 事件回呼
            ShowEndEvent (view);
        }
    }

    private void ClosePopupEndHandler (UIView view)
    {
        // The popup is removed from the list before the mask is recomputed, so the mask moves to
        // the next popup or hides.
        popupList.Remove (view); // 如為popup優先清掉
        view.ResetDepth ();
        ResetMask ();
        CloseEndHandler (view);
    }
    // 關閉頁面
    private void CloseEndHandler (UIView view)
    {
        // The hide callbacks run first, then the view's display state is restored.
        HideEndHandler (view);
        view.ResetUI (); // 顯示狀態還原
    }

    private void HideEndHandler (UIView view)
    {
        CheckTransition ();
        view.ErrorEvent -= ErrorEventHandler;
        // 事件回呼
        if (HideEndEvent != null) { // 事件回呼
            HideEndEvent (view);
        }
        
    }
    #endregion
    // 處理錯誤訊息
    private void ErrorEventHandler (UIView view, string msg)
    {
        // A view that reports an error is detached, and the blocker is rechecked so a failed
        // animation does not leave input blocked.
        view.ErrorEvent -= ErrorEventHandler;
        CheckTransition ();
    }
    // 轉換UI狀態
    private void ChangeState (UIViewInfo info, UIView target)
    {
        // When UseOption is false, the bars are left exactly as they are.
        if (info.UseOption) {
            int option = info.Option;
            // Example: an Option of 5 (binary 0101) opens the title and info bars and closes the
            // menu and home bars.
            bool isTitle = (option & 1) == 1;
            bool isInfobar = (option >> 2 & 1) == 1;
            bool isMenubar = (option >> 1 & 1) == 1;
            bool isHome = (option >> 3 & 1) == 1; 
            // The title bar text is set only when the target view is a UIViewContainer and the
            // title bar is cached.
            if (isTitle) {
                Open (UIName.Title);
                UIViewContainer container = target as UIViewContainer;
                if (container != null) {
                    TitleBarController title = FindUI(UIName.Title) as TitleBarController;
                    if (title != null) {
                        title.TitleField.text = container.Title;
                    }
                }
            } else {
                Close (UIName.Title);
            }
            if (isMenubar) {
                Open (UIName.MenuBar);
            } else {
                Close (UIName.MenuBar);
            }
            if (isHome) {
                Open (UIName.HomeBar);
            } else {
                Close (UIName.HomeBar);
            }
            if (isInfobar) {
                Open (UIName.InfoBar);
            } else {
                Close (UIName.InfoBar);
            }
        }
    }

    /// <summary>
    /// Returns false when no view is found; the scene is searched only if asked.
    /// </summary>
    public bool CheckIsOpened (UIName name, bool isIncludeScene = false)
    {
        UIView view = FindUI (name, isIncludeScene);
        return view != null ? view.IsOpened : false;
    }

    #region 轉場動畫註冊
    // 註冊所有轉場動畫
    public void RegisterTransition (UIName from, UIName to, UIEffect transition)
    {
        // Maps are created on demand. UIName.None as the from key registers an effect for any
        // source going to the destination.
        if (pageTransitionMap == null) {
            pageTransitionMap = new Dictionary<UIName, Dictionary<UIName, UIEffect>> ();
        }
        if (!pageTransitionMap.ContainsKey (from)) {
            pageTransitionMap.Add (from, new Dictionary<UIName, UIEffect> ());
        }
        Dictionary<UIName, UIEffect> map = pageTransitionMap [from];
        // Registering the same from/to pair again replaces the earlier effect.
        if (!map.ContainsKey (to)) {
            map.Add (to, transition);
        } else {
            map [to] = transition;
        }
    }
    #endregion
    #region 尋找或建立View
    private UIView FindOrCreateView (UIName name)
    {
        UIViewInfo info = FindViewInfo (name);
        if (info == null) {
            return null;
        }
        return FindOrCreateView (info);
    }

    /// <summary>
    /// Cache hit first. A destroyed Unity object compares equal to null, so a stale entry is
    /// removed and the view is rebuilt.
    /// </summary>
    private UIView FindOrCreateView (UIViewInfo viewInfo)
    {
        if (viewCaches.ContainsKey (viewInfo.Name)) {
            UIView view = viewCaches [viewInfo.Name];
            if (view != null) {
                return view;
            }
            // 已被刪除了,但暫存內還有空值
            viewCaches.Remove (viewInfo.Name); // 先清除暫存
        }
        // 沒有cache進來
        GameObject prefab = Resources.Load (viewInfo.PrefabPath) as GameObject;
        // A prefab that cannot be loaded yields null, which callers treat as a failed open.
        if (prefab == null) {
            return null;
        }
        // An object of the same view type already in the scene is adopted instead of instantiating
        // a second copy.
        UIView view2 = FindObjectOfType (prefab.GetComponent<UIView> ().GetType ()) as UIView;
        if (view2 == null) { // 場景上無物件
            // New instances are parented under the camera container. Fixed ones get a name suffix,
            // and the prefab's layer is copied over.
            GameObject newView = NGUITools.AddChild (container, prefab);
            if (viewInfo.IsFixed) {
                newView.name += " (Fixed)";
            }
            newView.layer = prefab.layer;
            view2 = newView.GetComponent<UIView> ();
        }
        // 快取介面
        if (!viewCaches.ContainsKey (viewInfo.Name)) {
            viewCaches.Add (viewInfo.Name, view2);
        } else {
            viewCaches [viewInfo.Name] = view2;
        }
        return view2;
    }
    #endregion
    #region 頁面轉場與配置相關設置
    // 尋找View的配置設置, Resource路徑、固定且不消除、是否為Bar

    // 轉場頁面的設置, 次要用來註冊時使用. key為起始時頁面, value為結尾的頁面&轉場
    // 有設置動畫的, 會按照divina.uiaction註冊進來

    private Dictionary<UIName, UIViewInfo> infoMap; // 介面設置
    private Dictionary<UIName, Dictionary<UIName, UIEffect>> pageTransitionMap; // 動態註冊的轉場設置表
    #endregion

    #region 尋找View
    // 尋找map中的View配置設置
    public UIViewInfo FindViewInfo (UIName name)
    {
        // Returns null for names that were not in the inspector list at Awake.
        UIViewInfo info = null;
        infoMap.TryGetValue (name, out info);
        return info;
    }
    // 找尋快取View的配置設置
    public UIViewInfo FindViewInfo (UIView view)
    {
        // Linear search through the cache; views that are not cached get null.
        foreach (var pair in viewCaches) {
            if (pair.Value == view) {
                return FindViewInfo (pair.Key);
            }
        }
        return null;
    }
    #endregion
    // 檢查轉場等狀態, 回傳值是檢查過程中有無值是blocker狀態
    private bool CheckTransition ()
    {
        // Blocked while the page transition runs or while any cached view is still animating.
        bool isblock = pageTransition != null && pageTransition.IsRunning;
        if (!isblock) {
            foreach (var pair in viewCaches) {
                if (pair.Value.IsTransiting) { // 有一個模塊未完成
                    isblock = true;
                    break;
                }
            }
        }
        // Setting IsBlock creates the blocker on first use and activates or deactivates it.
        IsBlock = isblock;
        return isblock;
    }

    // 是否在過場狀態(不給介面操作)
    public bool IsBlock {
        get {
            // False until the blocker exists.
            return blocker != null ? blocker.activeSelf : false;
        }
        set {
            if (blocker == null) {
                blocker = NGUITools.AddChild (container);
                blocker.name = "_blocker";
                UIPanel panel = blocker.AddComponent<UIPanel> (); // 要添加UIPanel，讓UI改有深度效果
                // At BlockerDepth the panel covers ordinary popups. Its collider, sized to the
                // screen, absorbs clicks.
                panel.depth = BlockerDepth;
                // 添加碰撞
                BoxCollider collide = blocker.AddComponent<BoxCollider> ();
                collide.size = new Vector3 (screenRect.width, screenRect.height, 0);
                // An empty widget is added as a child of the blocker panel.
                UIWidget widget = NGUITools.AddChild<UIWidget> (blocker);
                widget.depth = 0;
            }
            NGUITools.SetActive (blocker, value);
        }
    }
}
