// Replaces the NGUI toolkit's scripts (no drawing): UIEventListener, which turns the event
// messages UICamera sends to an object (OnClick, OnPress, ...) into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public object parameter;

	public VoidDelegate onSubmit;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragOver;
	public VoidDelegate onDragOut;
	public VoidDelegate onDragEnd;
	public ObjectDelegate onDrop;

	protected virtual void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	protected virtual void OnClick() { if (onClick != null) onClick(gameObject); }
	protected virtual void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	protected virtual void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	protected virtual void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected virtual void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	protected virtual void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	protected virtual void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	protected virtual void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	protected virtual void OnDragOver() { if (onDragOver != null) onDragOver(gameObject); }
	protected virtual void OnDragOut() { if (onDragOut != null) onDragOut(gameObject); }
	protected virtual void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
	protected virtual void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

	/// <summary>The listener of the object, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
