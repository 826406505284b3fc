/*
 * Spawns feedback icons as children of this object. In LateUpdate, it tracks a single-touch press;
 * when the touch ends within DragThreshold pixels of where it began, it adds an IconPrefab child
 * at that point. While enabled, it also adds a pressEffectPrefab child at the last touch position
 * for each buttonClickUIEvent. IsPlaying reports whether any spawned child remains, and RemoveAll
 * destroys them.
 */
using UnityEngine;

public class TouchIconManager : Singleton<TouchIconManager> {
  public GameObject IconPrefab;
  public GameObject pressEffectPrefab;
  public float DragThreshold = 20f;

  private bool oldTouch = false;
  private Vector2 pressPos;
  private Transform cachedTransform;
  private Vector2 screenPos;

  public bool IsPlaying
  {
    get {
      return cachedTransform.childCount > 0;
    }
  }

  void Awake()
  {
    cachedTransform = transform;
  }
  void OnEnable()
  {
    GameEventManager.AddEventListener("buttonClickUIEvent", ButtonClickHandler);
  }

  void OnDisable()
  {
    GameEventManager.RemoveEventListener("buttonClickUIEvent", ButtonClickHandler);
  }

  void LateUpdate()
  {
    var press = UIHelper.IsPressed;
    if (!oldTouch && press) { 
      pressPos = UIHelper.TouchPosition;
    } else if (oldTouch && !press) { //touch end
      // screenPos still holds the previous frame's touch position because it is refreshed below. A
      // press at (100,100) last seen at (110,100) gives 10, within the default 20, so an icon
      // appears.
      var delta = Vector2.Distance(screenPos, pressPos);
      if (delta <= DragThreshold) {
        var touchPos = UIHelper.ScreenToWorld(screenPos, cachedTransform);
        // Depth is zeroed so the icon sits on this object's local plane.
        touchPos.z = 0f;
        Popup(new Vector3(touchPos.x, touchPos.y, 0f));
      }
    } 
    screenPos = UIHelper.TouchPosition;
    oldTouch = press;
  }

  public void RemoveAll()
  {
    UIHelper.DestroyChild(gameObject);
  }

  private void Popup(Vector3 pos)
  {
    var go = NGUITools.AddChild(gameObject, IconPrefab);
    go.transform.localPosition = pos;
  }
 
  private void ButtonClickHandler(GameEvent evt)
  {
    // Events arriving while this object is inactive in the hierarchy spawn nothing.
    if (!gameObject.activeInHierarchy) {
      return;
    }
    var go = NGUITools.AddChild(gameObject, pressEffectPrefab);
    NGUITools.SetActive(go, true);
    var touchPos = UIHelper.ScreenToWorld(screenPos, cachedTransform);
    touchPos.z = 0f;
    go.transform.localPosition = touchPos;
  }

}
