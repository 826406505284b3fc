/*
 * Static helpers over NGUI's UICamera and Unity input. They cover camera lookup, screen-to-world
 * conversion, toggles for drag, click and multi-touch on the current UI camera, touch state, and
 * reparenting or clearing children. Each camera helper resolves UICamera.mainCamera at the moment
 * it is called.
 */
using UnityEngine;

public class UIHelper {
  private const float DEFAULT_DRAG_THESHOLD = 40f;


  public static UICamera CurrentUICamera
  {
    get {
      return CurrentCamera != null ? CurrentCamera.GetComponent<UICamera>() : null;
    }
  }

  public static Camera CurrentCamera
  {
    get {
      return UICamera.mainCamera;
    }
  }

  public static UIEventListener GlobalListener
  {
    get {
      // The first access makes the current UI camera's object the generic event handler, then
      // returns its listener.
      if (UICamera.genericEventHandler == null) {
        UICamera.genericEventHandler = CurrentUICamera.gameObject;
      }
      return UIEventListener.Get(UICamera.genericEventHandler);
    }
  }

  public static GameObject LastPressed
  {
    get {
      return UICamera.currentTouch != null ? UICamera.currentTouch.pressed : null;
    }
  }

  public static Vector3 ScreenToWorld(Vector3 pos, Transform parent = null)
  {
    var result = CurrentCamera.ScreenToWorldPoint(pos);
    if (parent != null) {
      result = parent.InverseTransformPoint(result);
    }
    return result;
  }

  public static Vector3 ScreenToWorld(Vector2 pos, Transform parent = null)
  {
    // The near clip plane is used as depth, so the point lands on the camera's near plane.
    return ScreenToWorld(new Vector3(pos.x, pos.y, CurrentCamera.nearClipPlane), parent);
  }

  public static Vector3 ScreenToCamera(Vector2 pos)
  {
    // The result is in the camera's local space.
    return ScreenToWorld(pos, CurrentCamera.transform);
  }

  public static Vector3 WorldToScreen(Vector3 pos)
  {
    return CurrentCamera.WorldToScreenPoint(pos);
  }

  public static void CameraZoom(float zoom, Vector3 lookAt)
  {
    CurrentCamera.orthographicSize = zoom;
    CurrentCamera.transform.LookAt(lookAt);
  }

  public static float GetPixelSizeAdjustment()
  {
    return UIRoot.GetPixelSizeAdjustment(CurrentCamera.gameObject);
  }

  //*********************
  //*  UICamera CONFIG  *
  //*********************
  public static bool UseDrag
  {
    get {
      var camera = CurrentUICamera;
      // Drag reads as enabled only when the threshold is exactly 40. With no UI camera, these
      // getters report true and the setters do nothing.
      return camera != null ? camera.touchDragThreshold == DEFAULT_DRAG_THESHOLD : true;
    }
    set {
      var camera = CurrentUICamera;
      if (camera == null) {
        return;
      }
      if (value) {
        camera.touchDragThreshold = DEFAULT_DRAG_THESHOLD;
      } else {
        // An infinite threshold means no touch ever moves far enough to count as a drag.
        camera.touchDragThreshold = float.PositiveInfinity;
      }
    }
  }

  public static bool UseClick
  {
    get {
      var camera = CurrentUICamera;
      // The getter reads useMouse only, while the setter writes both mouse and touch.
      return camera != null ? camera.useMouse : true;
    }
    set {
      var camera = CurrentUICamera;
      if (camera == null) {
        return;
      }
      camera.useMouse = value;
      camera.useTouch = value;
    }
  }

  public static bool AllowMultiTouch
  {
    get {
      var camera = CurrentUICamera;
      return camera != null ? camera.allowMultiTouch : true;
    }
    set {
      var camera = CurrentUICamera;
      if (camera == null) {
        return;
      }
      camera.allowMultiTouch = value;
    }
  }

  public static bool IsPressed
  {
    get {
      // Pressed means exactly one touch; zero or several fingers read as not pressed.
      return Input.touchCount == 1;
    }
  }

  public static Vector2 TouchPosition
  {
    get {
      return Input.touchCount > 0 ? Input.GetTouch(0).position : Vector2.zero;
    }
  }

  public static void ChangeContainer(Transform target, Transform container)
  {
	var trans = target.transform;
    var scale = trans.localScale;
    var thisPos = trans.localPosition;
    // Local scale and position are saved before reparenting and restored after, so the object
    // keeps its local values under the new container.
    trans.parent = container;
    trans.localPosition = thisPos;
    trans.localScale = scale;
  }

  public static void DestroyChild(GameObject parent)
  {
    // An inactive parent is only logged; deletion still proceeds.
    if (!parent.activeInHierarchy) {
      Debug.Log("不正確的刪除, name=" + parent.name);
    }
    var trans = parent.transform;
    if (trans != null && trans.childCount != 0)
    {
      // The loop always takes child 0 and ends when childCount reaches zero, which needs each
      // NGUITools.Destroy call to detach the child at once.
      while (trans.childCount > 0)
      {
        var child = trans.GetChild(0);
        if (child != null) 
        {					
          NGUITools.Destroy(child.gameObject);			
        }
      }
    }
  }
}
