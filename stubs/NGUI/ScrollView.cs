// Replaces the NGUI toolkit's scripts (no drawing): the scroll view (moves its panel's content by
// shifting the transform against the clip offset), the springs that move a panel or an object
// toward a target with the frame loop, and the drag helpers.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	Transform mTrans;
	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>The bounds of the content, in the scroll view's local space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, cachedTransform); } }

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	/// <summary>True when the content is taller than the clip area.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.y * 2f;
			return Mathf.RoundToInt(size - panel.height) > 0;
		}
	}

	public bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.x * 2f;
			return Mathf.RoundToInt(size - panel.width) > 0;
		}
	}

	/// <summary>Brings the content back inside the clip area, at once or with a spring.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector4 cr = panel.finalClipRegion;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea += panel.clipSoftness;
			maxArea -= panel.clipSoftness;
		}
		Vector3 constraint = NGUIMath.ConstrainRect(new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.max.y), minArea, maxArea);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;

		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			Vector3 pos = cachedTransform.localPosition + constraint;
			pos.x = Mathf.Round(pos.x);
			pos.y = Mathf.Round(pos.y);
			SpringPanel.Begin(panel.gameObject, pos, 13f).strength = 8f;
		}
		else
		{
			MoveRelative(constraint);
			DisableSpring();
		}
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Moves the content by the offset, shifting the clip the other way.</summary>
	public void MoveRelative(Vector3 relative)
	{
		cachedTransform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(cachedTransform.InverseTransformPoint(absolute) - cachedTransform.InverseTransformPoint(Vector3.zero));
	}

	/// <summary>Scrolls to a fraction of the content: (0,0) shows its top-left.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		if (!updateScrollbars)
		{
			Vector3 pos = cachedTransform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			cachedTransform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Puts the content back at its pivot (top-left by default).</summary>
	public void ResetPosition()
	{
		if (!NGUITools.GetActive(this)) return;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	/// <summary>Sets the scroll bars' values and sizes from where the clip area sits on the content.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		// The recalculateBounds argument is ignored here, and the bounds are always measured again
		// from the widgets. NGUI's scroll view reuses its cached bounds unless the argument is
		// true.
		if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		if (horizontalScrollBar != null && b.size.x > 0f)
			UpdateScrollbar(horizontalScrollBar, b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, false);
		if (verticalScrollBar != null && b.size.y > 0f)
			UpdateScrollbar(verticalScrollBar, b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, true);
	}

	static void UpdateScrollbar(UIProgressBar bar, float contentMin, float contentMax, float viewMin, float viewMax, bool inverted)
	{
		float contentSize = contentMax - contentMin;
		float viewSize = viewMax - viewMin;
		float scroll = contentSize - viewSize;
		float value = scroll > 0f ? Mathf.Clamp01((viewMin - contentMin) / scroll) : 0f;
		UIScrollBar sb = bar as UIScrollBar;
		if (sb != null) sb.barSize = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
		bar.value = inverted ? 1f - value : value;
	}

	/// <summary>Drags the content by a delta in UI units along the allowed axes.</summary>
	public void Drag(Vector2 delta)
	{
		Vector3 offset = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (movement == Movement.Custom) offset = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically) return;
		MoveRelative(offset);
	}

	/// <summary>
	/// Releasing the drag gives the content no momentum here. Momentum and MomentumAndSpring only
	/// choose between an instant and a sprung return inside the panel. NGUI's scroll view, by
	/// contrast, keeps the content sliding after release when momentum is on.
	/// </summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			DisableSpring();
			if (onDragStarted != null) onDragStarted();
		}
		else
		{
			if (restrictWithinPanel) RestrictWithinBounds(dragEffect == DragEffect.None);
			if (onDragFinished != null) onDragFinished();
		}
	}
}

/// <summary>Forwards drags on an item to the scroll view it sits in.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected virtual void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	protected virtual void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this))
			scrollView.Drag(delta * UIRoot.GetPixelSizeAdjustment(gameObject));
	}
}

/// <summary>Drags a target transform with the touch.</summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;

	/// <summary>
	/// The target moves straight by the screen delta, scaled per axis. There is no momentum and
	/// nothing keeps it inside a panel, both of which NGUI's UIDragObject can apply.
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		Transform t = target != null ? target : transform;
		Vector3 d = (Vector3)delta * UIRoot.GetPixelSizeAdjustment(gameObject);
		t.localPosition += Vector3.Scale(d, scale);
	}
}

/// <summary>
/// An item dragged with the touch: it follows the drag and, on release, goes back under the parent
/// it had, staying where it was dropped.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected bool mDragging = false;

	protected virtual void Start() { mTrans = transform; }

	protected virtual void OnDragStart()
	{
		if (!enabled) return;
		if (mTrans == null) mTrans = transform;
		OnDragDropStart();
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!mDragging || !enabled) return;
		OnDragDropMove((Vector3)delta * UIRoot.GetPixelSizeAdjustment(gameObject));
	}

	protected virtual void OnDragEnd()
	{
		if (!mDragging || !enabled) return;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDragDropStart()
	{
		mDragging = true;
		mParent = mTrans.parent;
	}

	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	/// <summary>
	/// The surface is ignored here, so the item always goes back under the parent it had when the
	/// drag began. NGUI's UIDragDropItem instead moves the item into a drag-drop container found on
	/// the surface when there is one.
	/// </summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mDragging = false;
		if (mParent != null && mTrans.parent != mParent) mTrans.parent = mParent;
		UIGrid grid = NGUITools.FindInParents<UIGrid>(mParent != null ? mParent.gameObject : null);
		if (grid != null) grid.repositionNow = true;
		UITable table = NGUITools.FindInParents<UITable>(mParent != null ? mParent.gameObject : null);
		if (table != null) table.repositionNow = true;
	}
}

/// <summary>Moves a panel toward a target with a spring, shifting its clip to match, then runs onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;
	Transform mTrans;
	UIScrollView mDrag;

	protected virtual void Start()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = GetComponent<UIScrollView>();
		mTrans = transform;
	}

	protected virtual void Update()
	{
		if (mTrans == null) Start();
		float delta = RealTime.deltaTime;
		bool trigger = false;
		Vector3 before = mTrans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		mTrans.localPosition = after;
		if (mPanel != null)
		{
			Vector3 offset = after - before;
			Vector2 cr = mPanel.clipOffset;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipOffset = cr;
		}
		if (mDrag != null) mDrag.UpdateScrollbars(false);
		if (trigger && onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Moves an object toward a target position with a spring, then runs onFinished.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPosition current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	Transform mTrans;
	float mThreshold = 0f;

	protected virtual void Start() { mTrans = transform; }

	protected virtual void Update()
	{
		if (mTrans == null) mTrans = transform;
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		Vector3 pos = worldSpace ? mTrans.position : mTrans.localPosition;
		if (mThreshold == 0f) mThreshold = (target - pos).sqrMagnitude * 0.00001f;
		pos = NGUIMath.SpringLerp(pos, target, strength, delta);
		bool done = mThreshold >= (target - pos).sqrMagnitude;
		if (done) pos = target;
		if (worldSpace) mTrans.position = pos;
		else mTrans.localPosition = pos;
		if (!done) return;
		enabled = false;
		if (onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
