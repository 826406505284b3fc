using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the project's UI parts. Initialize runs once in Start; Invalidate marks the part dirty
/// and Redraw runs on the next LateUpdate (or at once when asked). Destroy runs from OnDestroy.
/// Named events bubble up the parents through DispatchEventUpwards.
/// </summary>
public abstract class UIComponent : MonoBehaviour
{
	protected GameObject cachedGameObject;
	protected Transform cachedTransform;

	/// <summary>Set once Initialize has run; Redraw never runs before it.</summary>
	protected bool isInitizlized;

	protected bool isInvalid;
	private bool isEnabled = true;
	private Dictionary<string, Action<object>> eventListeners;

	public GameObject CachedGameObject
	{
		get
		{
			if (cachedGameObject == null)
				cachedGameObject = gameObject;
			return cachedGameObject;
		}
	}

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
				cachedTransform = transform;
			return cachedTransform;
		}
	}

	/// <summary>Whether the part takes input; renderers set it while redrawing.</summary>
	public bool IsEnabled
	{
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	protected virtual void Awake()
	{
		cachedGameObject = gameObject;
		cachedTransform = transform;
	}

	protected virtual void Start()
	{
		if (isInitizlized)
			return;
		isInitizlized = true;
		Initialize();
		if (isInvalid)
			Validate();
	}

	protected virtual void LateUpdate()
	{
		if (isInvalid && isInitizlized)
			Validate();
	}

	protected virtual void OnDestroy()
	{
		eventListeners = null;
		Destroy();
	}

	/// <summary>Marks the part dirty; Redraw runs on the next LateUpdate.</summary>
	public void Invalidate()
	{
		Invalidate(false);
	}

	/// <summary>Marks the part dirty; with immediately, Redraw runs now if the part is initialized.</summary>
	public void Invalidate(bool immediately)
	{
		isInvalid = true;
		if (immediately && isInitizlized)
			Validate();
	}

	private void Validate()
	{
		// Cleared first, so a Redraw that invalidates again is drawn on the next frame.
		isInvalid = false;
		Redraw();
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void Redraw()
	{
	}

	protected virtual void Destroy()
	{
	}

	public void AddEventListener(string eventName, Action<object> handler)
	{
		if (eventListeners == null)
			eventListeners = new Dictionary<string, Action<object>>();
		Action<object> current;
		eventListeners.TryGetValue(eventName, out current);
		eventListeners[eventName] = current + handler;
	}

	public void RemoveEventListener(string eventName, Action<object> handler)
	{
		Action<object> current;
		if (eventListeners != null && eventListeners.TryGetValue(eventName, out current))
			eventListeners[eventName] = current - handler;
	}

	/// <summary>
	/// Sends the event to the listeners of this part's parents, nearest first. With
	/// stopWhenHandled, the first parent that listens takes it and it goes no higher.
	/// </summary>
	public void DispatchEventUpwards(string eventName, object data, bool stopWhenHandled = false)
	{
		Transform parent = CachedTransform.parent;
		while (parent != null)
		{
			bool handled = false;
			foreach (UIComponent component in parent.GetComponents<UIComponent>())
			{
				Action<object> handler;
				if (component.eventListeners != null && component.eventListeners.TryGetValue(eventName, out handler) && handler != null)
				{
					handler(data);
					handled = true;
				}
			}
			if (handled && stopWhenHandled)
				return;
			parent = parent.parent;
		}
	}
}
