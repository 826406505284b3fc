// Replaces the NGUI toolkit's scripts (no drawing): UICamera, the event system. There is no input
// here, so it reads no touches itself; events are raised through Notify, which sends the
// message (OnClick, OnPress, ...) to the object and to the generic event handler.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>State of one touch (or the mouse).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime = 0f;
		public float clickTime = 0f;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	/// <summary>The enabled UI cameras.</summary>
	public static List<UICamera> list = new List<UICamera>();

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static GameObject genericEventHandler;
	public static GameObject fallThrough;
	public static UICamera current;
	public static bool isDragging = false;

	public LayerMask eventReceiverMask = -1;
	public bool allowMultiTouch = true;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;

	Camera mCam;
	static bool mNotifying = false;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	public new Camera camera { get { return cachedCamera; } }

	/// <summary>The first enabled UI camera.</summary>
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam != null && cam.enabled && NGUITools.GetActive(cam.gameObject)) return cam;
			return null;
		}
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera mouse = eventHandler;
			return mouse != null ? mouse.cachedCamera : null;
		}
	}

	protected virtual void Awake()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void OnDestroy() { list.Remove(this); }

	/// <summary>The UI camera whose camera draws the layer.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera cam in list)
		{
			Camera uc = cam.cachedCamera;
			if (uc != null && (uc.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}

	/// <summary>True when a touch holds the object pressed.</summary>
	public static bool IsPressed(GameObject go)
	{
		return go != null && currentTouch != null && currentTouch.pressed == go;
	}

	/// <summary>Sends the event message to an active object and to the generic event handler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (mNotifying) return;
		mNotifying = true;
		try
		{
			if (NGUITools.GetActive(go))
			{
				go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
				if (genericEventHandler != null && genericEventHandler != go)
					genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			}
		}
		finally { mNotifying = false; }
	}
}
