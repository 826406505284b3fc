/*
 * Runs one tutorial at a time on top of NGUI. StartTutorial builds or reuses an overlay around the
 * main UI camera: a tutorial camera, a dimming mask, a tip and a click blocker. It then resolves a
 * TutorialScript type by alias or name, adds that script to this object and executes it. While the
 * script runs, it moves UI objects onto the tutorial layer and drives the overlay through this
 * manager. When the script reports back, TutorialEndHandler destroys it, Restore undoes the moves
 * and hides the overlay, and the end or fail event fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Galnevia.Tutorial;

using Object = UnityEngine.Object;

namespace Galnevia.Tutorial
{
    /// <summary>
    /// Tutorial管理器
    /// </summary>
    public sealed class TutorialManager : MonoBehaviour
    {
        private const string TUTORIAL_CAMERA_NAME = "_TutorialCamera";
        private const string TUTORIAL_MASK_NAME = "_TutorialMask";
        private const string TUTORIAL_BLOCKER_NAME = "_TutorialBlocker";

        private static TutorialManager instance;

        public GameObject tutorialTipPrefab;

        /// <summary>
        /// Layer index (0–31), not a mask. The tutorial camera renders and takes input only from
        /// this layer, and moved objects are put on it.
        /// </summary>
        public int tutorialLayer;

        /// <summary>
        /// Layer index of the main UI. The camera that renders it anchors the overlay, and moved
        /// objects return to this layer.
        /// </summary>
        public int mainUILayer;

        /// <summary>
        /// Panel depth shared by the mask and the blocker. The tip panel sits one depth above it.
        /// </summary>
        public int maskDepth = 450;

        public int maskZ = -300;

        public float blackMaskAlpha = 0.5f;

        /// <summary>
        /// Set by StartTutorial and cleared by TutorialEndHandler. IsRunning tests it.
        /// </summary>
        private TutorialScript currentScript;

        private TutorialTipBase tutorialTip;

        private UIPanel blackMask;

        private UICamera tutorialCamera;

        private Rect screenRect;

        /// <summary>
        /// Holds each object moved by MoveToTutorial once, so Restore can move it back.
        /// </summary>
        private List<GameObject> tutorialObjects;

        /// <summary>
        /// Maps an alias to a script type and is created on first registration. GetScriptType looks
        /// up aliases before calling Type.GetType.
        /// </summary>
        private Dictionary<string, Type> scriptAlias;

        private GameObject blocker;

        /// <summary>
        /// 教學開始事件,傳遞Tutorial Script
        /// </summary>
        public event Action<string> TutorialStartEvent;

        /// <summary>
        /// 教學正常結束事件,傳遞Tutorial Script
        /// </summary>
        public event Action<string> TutorialEndEvent;
        /// <summary>
        /// 教學被中斷事件,傳遞Tutorial Script
        /// </summary>
        public event Action<string> TutorialFailEvent;

        /// <summary>
        /// On first use it finds an existing manager in the scene, or creates a new GameObject
        /// carrying one. OnDestroy resets the field, so a later call searches again.
        /// </summary>
        public static TutorialManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Object.FindObjectOfType<TutorialManager>();
                    if (instance == null)
                    {
                        GameObject obj = new GameObject();
                        instance = obj.AddComponent<TutorialManager>();
                        obj.name = instance.ToString();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 是否鎖定UI,不允許點擊
        /// </summary>
        public bool IsBlockUI
        {
            get
            {
                return blocker!=null && blocker.activeSelf;
            }
            set
            {
                if(value == blocker.activeSelf)
                {
                    return;
                }

                // Toggles the blocker built in CreateTutorialUI, a full-screen collider panel at
                // maskDepth.
                NGUITools.SetActive(blocker, value);
            }
        }

        public UICamera TutorialCamera
        {
            get { return tutorialCamera; }
        }

        public UIPanel BlackMask
        {
            get { return blackMask; }
        }

        public bool IsRunning
        {
            get { return currentScript != null; }
        }

        public TutorialScript CurrentScript
        {
            get { return currentScript; }
        }

        public Rect ScreenRect
        {
            get { return screenRect; }
        }

        /// <summary>
        /// 計算目標物實際顯示在教學位置的座標
        /// </summary>
        public static Vector3 GetPositionAtTutorial(GameObject target)
        {
            // Uses the target's layer to pick the camera that draws it and projects the target's
            // world position through it.
            return GetPositionAtTutorial(target.layer, target.transform.position);
        }

        /// <summary>
        /// toolTip
        /// </summary>
        public TutorialTipBase TutorialTip
        {
            get
            {
                return tutorialTip;
            }
        }

        /// <summary>
        /// 計算目標物實際顯示在教學位置的座標
        /// </summary>
        /// <param name="targetLayer">目標物layer</param>
        /// <param name="targetPos">目標物座標</param>
        public static Vector3 GetPositionAtTutorial(int targetLayer, Vector3 targetPos)
        {
            // Stays Vector3.zero when the tutorial camera, or a camera for targetLayer, cannot be
            // found.
            Vector3 result = Vector3.zero;
            if (Instance.tutorialCamera != null)
            {
                Camera targetCamera = NGUITools.FindCameraForLayer(targetLayer);
                Camera tutorialCamera = Instance.tutorialCamera.camera;
                if (targetCamera != null && tutorialCamera != null)
                {
                    // Projects the point to screen pixels through the camera that renders the
                    // target, then back into world space through the tutorial camera, so it lands
                    // on the same screen spot.
                    result = tutorialCamera.ScreenToWorldPoint(targetCamera.WorldToScreenPoint(targetPos));
                    // Converts to the tutorial camera's local space, which children added under it
                    // use as localPosition. z is zeroed because the screen depth came from the
                    // other camera.
                    result = tutorialCamera.transform.InverseTransformPoint(result);
                    result.z = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// A scene load can destroy the overlay objects. While a tutorial runs, CreateTutorialUI
        /// rebuilds each one whose field now tests null under Unity's destroyed-object comparison.
        /// </summary>
        void OnLevelWasLoaded() {
            if( IsRunning == true ) {
                CreateTutorialUI();
            }
        }

        void OnDestroy()
        {

            instance = null;
        }

        /// <summary>
        /// 註冊Tutorial別名
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="alias"></param>
        public bool RegisterScriptAlias<T>(string alias) where T : TutorialScript
        {
            // Returns false when the alias is already registered and keeps the first type.
            if (scriptAlias == null)
            {
                scriptAlias = new Dictionary<string, Type>();
            }
            if (scriptAlias.ContainsKey(alias))
            {
                return false;
            }
            scriptAlias.Add(alias, typeof(T));
            return true;
        }

        /// <summary>
        /// 開始教學
        /// </summary>
        /// <param name="scriptName"></param>
        public bool StartTutorial(string scriptName)
        {
            return StartTutorial(scriptName, null);
        }

        /// <summary>
        /// 開始教學
        /// </summary>
        /// <param name="scriptName">教學腳本名稱or alias</param>
        /// <param name="data">教學相關資料，在教學腳本OnTutorial中可存取</param>
        public bool StartTutorial(string scriptName, object data)
        {
            // StopTutorial only sets a cancel flag, so the old script stays alive until its
            // coroutine next resumes. By then the new script has already replaced it in
            // currentScript.
            if (IsRunning)
            {
                StopTutorial();
            }

            // When no main UI camera or UIRoot is found, this returns false without raising
            // TutorialFailEvent. The overlay is built before the type check, so it stays in place
            // even when the name fails to resolve.
            if (CreateTutorialUI() == false)
            {
                return false;
            }

            Type type = GetScriptType(scriptName);
            // IsSubclassOf rejects types not derived from TutorialScript, and TutorialScript
            // itself.
            if (type == null || type.IsSubclassOf(typeof(TutorialScript)) == false)
            {
                Debug.Log("無法建立教學, 檔案不存在或未實作Tutorial, name=" + scriptName);
                if (TutorialFailEvent != null)
                {
                    TutorialFailEvent.Invoke(scriptName);
                }
                return false;
            }

            // The script is added to the manager's own GameObject.
            currentScript = gameObject.AddComponent(type) as TutorialScript;

            if (TutorialStartEvent != null)
            {
                // The start event, and the early fail event above, receive scriptName as passed,
                // which may be an alias. TutorialEndHandler sends the script's full type name
                // instead.
                TutorialStartEvent.Invoke(scriptName);
            }

            Debug.Log("開始教學, script=" + scriptName);

            // The callback captures this local rather than the field. That way the handler gets
            // the script that actually finished, even after currentScript has moved on.
            TutorialScript startedScript = currentScript;
            currentScript.Execute(data, isDone => TutorialEndHandler(startedScript, isDone));
            return true;
        }

        /// <summary>
        /// 以alias或型別名稱取得教學腳本
        /// </summary>
        public Type GetScriptType(string scriptName)
        {
            // Alias lookup comes first. Type.GetType resolves a namespace-qualified name only in
            // the calling assembly or mscorlib, unless the name is assembly-qualified, and returns
            // null when nothing matches.
            Type type = null;
            if (scriptAlias != null)
            {
                scriptAlias.TryGetValue(scriptName, out type);
            }
            if (type == null)
            {
                try
                {
                    type = Type.GetType(scriptName);
                }
                catch (Exception e)
                {
                    // Exceptions from Type.GetType, such as for a malformed name, are logged and
                    // leave type null.
                    Debug.LogWarning(e.Message);
                }
            }
            return type;
        }

        /// <summary>
        /// 建立教學UI
        /// </summary>
        private bool CreateTutorialUI()
        {
            // Each overlay part below is created only if its field is null, so repeated calls
            // reuse what already exists.
            Camera main2DCamera = NGUITools.FindCameraForLayer(mainUILayer);
            if (main2DCamera == null)
            {
                Debug.LogWarning("無法建立教學介面，找不到2D攝影機");
                return false;
            }
            UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(main2DCamera.gameObject);

            if (uiRoot == null)
            {
                Debug.LogWarning("無法建立教學介面，找不到2D Root");
                return false;
            }
            Rect rect = main2DCamera.pixelRect;
            float scaleAdjust = uiRoot.pixelSizeAdjustment;
            // When UIRoot rescales pixels, the factor becomes activeHeight over the camera's pixel
            // height. The height check keeps the divisor above 1.
            if (scaleAdjust != 1 && rect.height > 1)
            {
                scaleAdjust = uiRoot.activeHeight / rect.height;
            }
            // Centred on the origin in UI units. Example: a 1280x720 camera with a factor of 1
            // spans x -640..640 and y -360..360. With activeHeight 640 the factor is 0.889, giving
            // about -569..569 by -320..320.
            screenRect = new Rect();
            screenRect.xMin = rect.width * scaleAdjust * -0.5f;
            screenRect.yMin = rect.height * scaleAdjust * -0.5f;
            screenRect.xMax = -screenRect.xMin;
            screenRect.yMax = -screenRect.yMin;
            //建立Tutorial攝影機
            if (tutorialCamera == null)
            {
                // Built under the UIRoot on tutorialLayer. It clears only depth and sits one depth
                // above the main camera, so it draws over the main UI, and its culling and event
                // masks cover just that layer.
                GameObject cameraObj = NGUITools.AddChild(uiRoot.gameObject);
                cameraObj.layer = tutorialLayer;
                cameraObj.name = TUTORIAL_CAMERA_NAME;

                Camera camera = cameraObj.AddComponent<Camera>();
                camera.clearFlags = CameraClearFlags.Depth;
                camera.backgroundColor = Color.grey;
                camera.cullingMask = 1 << tutorialLayer;
                camera.depth = main2DCamera.depth + 1;
                camera.orthographic = true;
                camera.orthographicSize = 1.0f;
                camera.nearClipPlane = -10.0f;
                camera.farClipPlane = 10.0f;
   
                UIPanel panel = cameraObj.AddComponent<UIPanel>();
                panel.depth = 1000;

                tutorialCamera = cameraObj.AddComponent<UICamera>();
                tutorialCamera.eventReceiverMask = camera.cullingMask;
            }

            if (blackMask == null)
            {
                // The mask sits under the main UI camera at maskZ, with panel depth maskDepth.
                // Tutorial-layer objects drawn by the tutorial camera afterwards appear above it.
                GameObject blackMaskObject = NGUITools.AddChild(main2DCamera.gameObject);
                blackMaskObject.name = TUTORIAL_MASK_NAME;
                blackMaskObject.transform.localPosition = new Vector3(0, 0, maskZ);

                blackMask = blackMaskObject.AddComponent<UIPanel>();
                blackMask.depth = maskDepth;
                // A 2x2 solid black texture gives the mask its colour. TweenAlpha on the panel
                // drives its opacity.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                texture.SetPixel(0, 0, Color.black);
                texture.SetPixel(0, 1, Color.black);
                texture.SetPixel(1, 0, Color.black);
                texture.SetPixel(1, 1, Color.black);
                texture.Apply();

                UITexture bg = NGUITools.AddChild<UITexture>(blackMaskObject);
                bg.mainTexture = texture;
                // The collider follows the widget, which is stretched to 1.2 times the screen, so
                // the mask catches clicks across the whole view. The mask starts inactive until
                // ShowMask.
                bg.autoResizeBoxCollider = true;
                bg.gameObject.AddComponent<BoxCollider>();
                UIStretch stretch = bg.gameObject.AddComponent<UIStretch>();
                stretch.style = UIStretch.Style.Both;
                stretch.relativeSize = Vector2.one * 1.2f;
                NGUITools.SetActive(blackMaskObject, false);
            }

            if (tutorialTip == null && tutorialTipPrefab != null)
            {
                // The prefab must carry a TutorialTipBase. The tip is parented to the tutorial
                // camera, drawn one depth above the mask, and starts hidden.
                if (tutorialTipPrefab.GetComponent<TutorialTipBase>() != null)
                {
                    GameObject tip = NGUITools.AddChild(tutorialCamera.gameObject, tutorialTipPrefab);
                    tutorialTip = tip.GetComponent<TutorialTipBase>();
                    UIPanel panel = tip.GetComponent<UIPanel>();
                    panel.depth = maskDepth + 1;
                    NGUITools.SetActive(tip, false);
                }
                else
                {
                    Debug.LogWarning("無法建立教學tip，找不到TutorialTip Component");
                }
            }

            if (blocker == null)
            {
                // A second panel at maskDepth holding an invisible widget whose collider is
                // stretched to 1.2 times the screen. It starts inactive, and IsBlockUI toggles it.
                blocker = NGUITools.AddChild(main2DCamera.gameObject);
                blocker.name = TUTORIAL_BLOCKER_NAME;
                UIPanel panel = blocker.AddComponent<UIPanel>();
                panel.depth = maskDepth;

                GameObject box = NGUITools.AddChild(blocker);
                BoxCollider collider = box.AddComponent<BoxCollider>();
                UIWidget widget = box.AddComponent<UIWidget>();
                widget.autoResizeBoxCollider = true;
                UIStretch stretch = box.AddComponent<UIStretch>();
                stretch.style = UIStretch.Style.Both;
                stretch.relativeSize = Vector2.one * 1.2f;
                NGUITools.SetActive(blocker, false);
            }
            return true;
        }

        /// <summary>
        /// 清除教學UI,包含camera、blackmask
        /// </summary>
        private void RemoveTutorialUI()
        {
            // Only the UICamera component is destroyed here. The GameObject of the camera found
            // for tutorialLayer is destroyed further down.
            if (tutorialCamera != null)
            {
                NGUITools.Destroy(tutorialCamera);
                tutorialCamera = null;
            }
            if (blackMask != null)
            {
                NGUITools.Destroy(blackMask.gameObject);
                blackMask = null;
            }
            Camera camera = NGUITools.FindCameraForLayer(tutorialLayer);
            if (camera != null)
            {
                NGUITools.Destroy(camera.gameObject);
            }
        }

        /// <summary>
        /// 顯示Tip
        /// </summary>
        /// <param name="data"></param>
        /// <param name="target"></param>
        public void ShowTip(object data, Transform target)
        {
            if (tutorialTip == null)
            {
                return;
            }
            NGUITools.SetActive(tutorialTip.gameObject, true);
            tutorialTip.Show(data, target);
        }

        /// <summary>
        /// 顯示Tip
        /// </summary>
        /// <param name="data"></param>
        /// <param name="localPosition"></param>
        public void ShowTip(object data, Vector3 localPosition)
        {
            if (tutorialTip == null)
            {
                return;
            }
            NGUITools.SetActive(tutorialTip.gameObject, true);
            // The position is in the tutorial camera's local space, as GetPositionAtTutorial
            // returns it. Show gets no target.
            tutorialTip.transform.localPosition = localPosition;
            tutorialTip.Show(data, null);
        }

        /// <summary>
        /// 關閉Tip
        /// </summary>
        public void HideTip()
        {
            HideTip(false, null);
        }

        /// <summary>
        /// 關閉Tip
        /// </summary>
        /// <param name="isImmediately"></param>
        /// <param name="callback">隱藏後回應</param>
        public void HideTip(bool isImmediately, Action callback)
        {
            if (tutorialTip == null)
            {
                return;
            }

            tutorialTip.Hide(isImmediately, callback);
        }

        /// <summary>
        /// 跳過教學
        /// </summary>
        public void SkipTutorial()
        {
            if (currentScript == null)
            {
                return;
            }
            // Only flags the script. It ends on its next coroutine step and is reported through
            // TutorialEndEvent, because a skipped run counts as done.
            currentScript.Skip();
        }

        /// <summary>
        /// 強制結束教學
        /// </summary>
        public void StopTutorial()
        {
            if (currentScript == null)
            {
                return;
            }
            // Only flags the script. It ends on its next coroutine step, calls OnTerminate and is
            // reported through TutorialFailEvent.
            currentScript.Stop();
        }

        /// <summary>
        /// 增加教學相關child,可指定prefab
        /// </summary>
        /// <param name="prefab"></param>
        public GameObject AddTutorialChild(UnityEngine.GameObject prefab)
        {
            // The instance is placed under the tutorial camera with its whole hierarchy on
            // tutorialLayer, so that camera renders it. Restore destroys every such child.
            GameObject child = NGUITools.AddChild(tutorialCamera.gameObject, prefab);
            NGUITools.SetLayer(child, tutorialLayer);
            return child;
        }

        /// <summary>
        /// 增加教學相關child
        /// </summary>
        public GameObject AddTutorialChild()
        {
            return NGUITools.AddChild(tutorialCamera.gameObject);
        }

        /// <summary>
        /// 顯示遮罩
        /// </summary>
        public void ShowMask()
        {
            NGUITools.SetActive(blackMask.cachedGameObject, true);
            // Begin reuses the object's TweenAlpha. Setting from to 0 and sampling at time 0 makes
            // the mask transparent first, then it fades to blackMaskAlpha over 0.25 s.
            TweenAlpha alphaTween = TweenAlpha.Begin(blackMask.cachedGameObject, 0.25f, blackMaskAlpha);
            alphaTween.from = 0f;
            // A one-shot hide handler left by HideMask would otherwise fire when this fade-in
            // finishes and deactivate the mask.
            EventDelegate.Remove(alphaTween.onFinished, HideMaskEndHandler);
            alphaTween.Sample(0, false);
        }

        /// <summary>
        /// 關閉遮罩
        /// </summary>
        public void HideMask()
        {
            if (blackMask == null)
            {
                return;
            }

            // Fades to 0 over 0.1 s, then a one-shot handler deactivates the mask when the fade
            // finishes.
            TweenAlpha alphaTween = TweenAlpha.Begin(blackMask.cachedGameObject, 0.1f, 0f);
            EventDelegate.Add(alphaTween.onFinished, HideMaskEndHandler, true);
        }

        private void HideMaskEndHandler()
        {
            NGUITools.SetActive(blackMask.cachedGameObject, false);
        }

        /// <summary>
        /// 將物件移動到教學Camera處理
        /// </summary>
        /// <param name="target"></param>
        public void MoveToTutorial(GameObject target, int depth = 0)
        {
            if (target == null || target.layer == tutorialLayer)
            {
                return;
            }
            if(tutorialObjects == null)
            {
                tutorialObjects = new List<GameObject>();
                tutorialObjects.Add(target);
            }
            else if (tutorialObjects.Contains(target) == false)
            {
                tutorialObjects.Add(target);
            }
            target.layer = tutorialLayer;
            UIPanel panel = target.GetComponent<UIPanel>();
            if (panel == null)
            {
                //place target into a panel away from main UI
                UIPanel uipanel = UIPanel.Find(target.transform, false);
                // An object without its own panel gets a TutorialPanel at its enclosing panel's
                // depth plus depth. MoveToUI later removes only panels of this type.
                panel = target.AddComponent<TutorialPanel>();
                panel.depth = uipanel.depth + depth;
            }
            SetLayer(target, tutorialLayer, panel);
        }

        /// <summary>
        /// 還原從主UI移到教學Camera的物件
        /// </summary>
        /// <param name="target"></param>
        public void MoveToUI(GameObject target)
        {
            if (target == null || target.layer == mainUILayer)
            {
                return;
            }

            if(tutorialObjects != null)
            {
                tutorialObjects.Remove(target);
            }
            //還原layer
            TutorialPanel panel = target.GetComponent<TutorialPanel>();
            if (panel != null)
            {
                NGUITools.Destroy(panel);
            }
            // Widgets are handed back to the nearest panel found from the target upward.
            SetLayer(target, mainUILayer, UIPanel.Find(target.transform, false));

        }

        /// <summary>
        /// 設定GameObject與其child layer至指定layer
        /// </summary>
        private void SetLayer(GameObject target, int layer, UIPanel panel)
        {
            // Walks the hierarchy depth first. The panel passed down switches to a child's own
            // UIPanel where one exists, and a widget whose cached panel differs is told its parent
            // changed. Example: in target > A(UIPanel) > B(UIWidget), B is compared against A's
            // panel.
            target.layer = layer;
        
            UIPanel childPanel = target.GetComponent<UIPanel>();
            if(childPanel != null)
            {
                panel = childPanel;
            }

            UIWidget widget = target.GetComponent<UIWidget>();
            if(widget != null && widget.panel != panel)
            {
                widget.ParentHasChanged();
            }

            Transform transform = target.transform;
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = transform.GetChild(i);
                SetLayer(child.gameObject, layer, panel);
            }
        }

        /// <summary>
        /// 教學結束Callback
        /// </summary>
        /// <param name="isDone">是否教學順利結束</param>
        private void TutorialEndHandler(TutorialScript script, bool isDone)
        {
            // currentScript is cleared before any event fires, so listeners already see IsRunning
            // false and can start another tutorial. A script replaced by a newer one only cleans
            // itself up and ends as failed.
            string scriptName = script.GetType().ToString();
            // scriptName is the full type name including namespace, which can differ from the name
            // given to StartTutorial. Coroutines are stopped first because the component is not
            // removed until Unity processes the destroy.
            script.StopAllCoroutines();
            NGUITools.Destroy(script);
            if (script == currentScript)
            {
                currentScript = null;
                Restore();
            }
            else
            {
                isDone = false;
            }

            if (isDone)
            {
                Debug.Log("教學完成, name=" + scriptName);
                if (TutorialEndEvent != null)
                {
                    TutorialEndEvent.Invoke(scriptName);
                }
            }
            else
            {

                Debug.Log("教學失敗, name=" + scriptName);
                if (TutorialFailEvent != null)
                {
                    TutorialFailEvent.Invoke(scriptName);
                }
            }

        }

        /// <summary>
        /// 還原相關物件及UI,預備下次教學
        /// </summary>
        private void Restore()
        {
            // Hides the mask and tip and unblocks input. It destroys every child of the tutorial
            // camera, including the tip instance, which CreateTutorialUI rebuilds next time, and
            // returns moved objects to mainUILayer.
            HideMask();
            HideTip(true, null);
            IsBlockUI = false;
            if (tutorialCamera != null)
            {
                Transform transform = tutorialCamera.transform;
                // The loop relies on NGUITools.Destroy detaching each child immediately. Otherwise
                // childCount would not drop before the frame ends.
                while (transform.childCount > 0)
                {
                    NGUITools.Destroy(transform.GetChild(0).gameObject);
                }
            }
            if (tutorialObjects != null)
            {
                int count = tutorialObjects.Count;
                // Runs backwards because MoveToUI removes each object from this list.
                for (int i = count - 1; i >= 0; i--)
                {
                    MoveToUI(tutorialObjects[i]);
                }
                tutorialObjects = null;
            }
        }
    }
}

/// <summary>
/// Marker type that lets MoveToUI destroy only panels MoveToTutorial added, leaving panels the
/// object already had.
/// </summary>
public class TutorialPanel : UIPanel
{
}
