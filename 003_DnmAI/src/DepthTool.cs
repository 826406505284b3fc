#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class DepthTool : MonoBehaviour {
    

    #region class

    [System.Serializable]
    class _TransformData {
        public Vector3 localPosition;
        public bool active = true;

        public bool panelEnable = true;
        public float panelAlpha;
        public bool widgetEnable = true;
        public float widgetAlpha;
    }

    #endregion

    #region Inspector

    [SerializeField]
    bool _showAllChildren = true;
    [SerializeField]
    int _targetDepth;

    [SerializeField]
    bool _plusUpperTargetDepthWidget;
    [SerializeField]
    bool _subUpperTargetDepthWidget;
    [SerializeField]
    bool _originalSetting;

    [SerializeField]
    float _depthSpaceZ = 50;
    [SerializeField]
    bool _unfoldAllChildren = true;

    [SerializeField]
    bool _drawFrame = true;

    #endregion

    #region Private Variable

    [SerializeField]
    List<Transform> _childrenList = new List<Transform>();
    [SerializeField]
    List<_TransformData> _childrenData = new List<_TransformData>();

    #endregion


    #region Unity

    void Awake() {
        if (Application.isPlaying) {
            Debug.LogError("出現 DepthTool 工具！遊戲中自動移除，請在編輯階段手動移除！\n" + base.name, gameObject);
            Destroy(this);
        }
        else {
            Func<Transform, bool> func = (obj) => {
                var data = new _TransformData();
                data.localPosition = obj.localPosition;
                data.active = obj.gameObject.activeSelf;
                var panel = obj.GetComponent<UIPanel>();
                if (panel != null) {
                    data.panelEnable = panel.enabled;
                    data.panelAlpha = panel.alpha;
                }

                var widget = obj.GetComponent<UIWidget>();
                if (widget != null) {
                    data.widgetEnable = widget.enabled;
                    data.widgetAlpha = widget.alpha;
                }

                _childrenList.Add(obj);
                _childrenData.Add(data);

                return true;
            };
            DoLoopAllChildren(transform, func);
        }
    }
    void Update() {
        if (_showAllChildren) {
            Func<Transform, bool> func = (obj) => {
                if (!obj.gameObject.activeSelf) NGUITools.SetActive(obj.gameObject, true);

                var panel = obj.GetComponent<UIPanel>();
                if (panel != null) {
                    if (!panel.enabled) panel.enabled = true;
                    panel.alpha = 1;
                }

                var widget = obj.GetComponent<UIWidget>();
                if (widget != null) {
                    if (!widget.enabled) widget.enabled = true;
                    widget.alpha = 1;
                }

                return true;
            };
            _showAllChildren = false;
            DoLoopAllChildren(transform, func);
        }
        if (_unfoldAllChildren) {
            _unfoldAllChildren = false;
            UnfoldAllObjByDepth(new GameObject[] { gameObject }, _depthSpaceZ);
        }
        if (_plusUpperTargetDepthWidget) {
            _plusUpperTargetDepthWidget = false;
            Func<Transform, bool> func = (obj) => {
                var widget = obj.GetComponent<UIWidget>();

                if (widget == null) return true;
                if (!widget.cachedGameObject.activeInHierarchy) return true;

                if (widget.depth >= _targetDepth) widget.depth++;

                return true;
            };
            DoLoopAllChildren(transform, func);
        }
        if (_subUpperTargetDepthWidget) {
            _subUpperTargetDepthWidget = false;
            Func<Transform, bool> func = (obj) => {
                var widget = obj.GetComponent<UIWidget>();

                if (widget == null) return true;
                if (!widget.cachedGameObject.activeInHierarchy) return true;

                if (widget.depth >= _targetDepth) widget.depth--;

                return true;
            };
            DoLoopAllChildren(transform, func);
        }
        if (_originalSetting) {
            Func<Transform, bool> func = (obj) => {
                int index = _childrenList.IndexOf(obj);

                if (index != -1 && index < _childrenData.Count) {
                    var data = _childrenData[index];

                    obj.transform.localPosition = data.localPosition;
                    obj.gameObject.SetActive(data.active);

                    var panel = obj.GetComponent<UIPanel>();
                    if (panel != null) {
                        panel.enabled = data.panelEnable;
                        panel.alpha = data.panelAlpha;
                    }

                    var widget = obj.GetComponent<UIWidget>();
                    if (widget != null) {
                        widget.enabled = data.widgetEnable;
                        widget.alpha = data.widgetAlpha;
                    }
                }
                else {
                    Debug.LogWarning("沒有此物件的原始設定資料: " + obj.name, obj.gameObject);
                }

                return true;
            };
            _originalSetting = false;
            DoLoopAllChildren(transform, func);
        }
    }

    void OnDrawGizmos() {
        if (!_drawFrame) return;

        Func<Transform, bool> func = (obj) => {
            if (!obj.gameObject.activeInHierarchy) return true;

            var widget = obj.GetComponent<UIWidget>();
            if (widget == null) return true;
            if (!widget.enabled) return true;

            float depthZ = obj.position.z;
            var sides = widget.GetSides(null);

            float left = sides[0].x - 0.01f;
            float top = sides[1].y + 0.01f;
            float right = sides[2].x + 0.01f;
            float bottom = sides[3].y - 0.01f;
            Vector3[] corners = new Vector3[] {
                new Vector3(left, bottom, depthZ), 
                new Vector3(left, top, depthZ), 
                new Vector3(right, top, depthZ), 
                new Vector3(right, bottom, depthZ)
            };

            Color color = Color.black;
            if (widget is UISprite) {
                var atlas = (widget as UISprite).atlas;
                if (atlas != null) {
                    if (atlas.name == "MainUI") color = Color.yellow;
                    else if (atlas.name == "BattleUI") color = Color.cyan;
                    else if (atlas.name == "MapAtlas") color = Color.blue;
                }
            }
            else if (widget is UILabel) color = Color.magenta;
            else if (widget is UITexture) color = Color.red;
            else color = Color.grey;

            Gizmos.color = color;
            Gizmos.DrawLine(corners[0], corners[1]);
            Gizmos.DrawLine(corners[1], corners[2]);
            Gizmos.DrawLine(corners[2], corners[3]);
            Gizmos.DrawLine(corners[3], corners[0]);

            return true;
        };

        DoLoopAllChildren(transform, func);
    }

    #endregion

    #region Method

    static void UnfoldAllObjByDepth(GameObject[] targetObjs, float zSpace = 50) {
    }

    /// <summary>
    /// 從 target 看見的自己開始 loop 完所有家族成員
    /// </summary>
    /// <param name="loopFunc"> return true 為繼續遍歷 </param>
    static void DoLoopAllChildren(Transform target, Func<Transform, bool> loopFunc) {
        if (target == null) return;

        Transform currentTrans = target;
        Dictionary<Transform, int> layerDic = new Dictionary<Transform, int>();

        while (true) {
            if (!layerDic.ContainsKey(currentTrans)
                && currentTrans.childCount > 0) {
                if (!layerDic.ContainsKey(currentTrans)) layerDic.Add(currentTrans, -1);
                layerDic[currentTrans]++;
                currentTrans = currentTrans.GetChild(layerDic[currentTrans]);
            }
            else {
                if (!loopFunc(currentTrans)) break;

                if (currentTrans.parent != null
                    && layerDic.ContainsKey(currentTrans.parent)) {
                    if (layerDic[currentTrans.parent] < currentTrans.parent.childCount - 1) {
                        layerDic[currentTrans.parent]++;
                        currentTrans = currentTrans.parent.GetChild(layerDic[currentTrans.parent]);
                    }
                    else {
                        currentTrans = currentTrans.parent;
                    }
                }
                else {
                    break;
                }
            }
        }
    }

    #endregion
}
