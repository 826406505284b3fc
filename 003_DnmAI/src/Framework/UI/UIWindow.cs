using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tweeners that animate a window in and out, played together: forward to show, reversed to
/// hide. Without tweeners set in the inspector, those on this object and its children are used.
/// </summary>
public class TweenerPool : MonoBehaviour
{
	public UITweener[] tweeners;

	/// <summary>Plays every tweener; onComplete runs once the last of them has finished.</summary>
	public void Play(bool forward, Action onComplete)
	{
		if (tweeners == null || tweeners.Length == 0)
			tweeners = GetComponentsInChildren<UITweener>(true);
		int running = tweeners.Length;
		if (running == 0)
		{
			if (onComplete != null)
				onComplete();
			return;
		}
		foreach (UITweener tweener in tweeners)
		{
			EventDelegate.Add(tweener.onFinished, () =>
			{
				if (--running == 0 && onComplete != null)
					onComplete();
			}, true);
			tweener.Play(forward);
		}
	}
}

/// <summary>
/// The stack of open windows: Open puts a window on top and hides the one under it, Return takes
/// it off and shows the one under it again.
/// </summary>
public static class UIWindowManager
{
	private static readonly List<IWindow> windowStack = new List<IWindow>();

	internal static IWindow Top
	{
		get { return windowStack.Count > 0 ? windowStack[windowStack.Count - 1] : null; }
	}

	internal static void Push(IWindow window)
	{
		windowStack.Remove(window);
		windowStack.Add(window);
	}

	internal static void Remove(IWindow window)
	{
		windowStack.Remove(window);
	}

	/// <summary>Forgets every window, as when a scene is left.</summary>
	public static void ClearWindowStack()
	{
		windowStack.Clear();
	}
}

/// <summary>
/// A window of which one stands in the scene. Show and Hide are what subclasses change; Open,
/// Return and Close move it on the window stack, animated by WindowAnimation when there is one.
/// </summary>
public abstract class UIWindow<T> : Singleton<T>, IWindow where T : MonoBehaviour
{
	public TweenerPool windowAnimation;

	public TweenerPool WindowAnimation
	{
		get { return windowAnimation; }
		set { windowAnimation = value; }
	}

	public bool HasAnimation()
	{
		return windowAnimation != null;
	}

	/// <summary>Hides the window on top and shows this one over it.</summary>
	public void Open(object obj = null)
	{
		IWindow below = UIWindowManager.Top;
		UIWindowManager.Push(this);
		if (below != null && below != (IWindow)this)
		{
			if (below.HasAnimation())
				below.AnimatedHide(null);
			else
				below.Hide();
		}
		if (HasAnimation())
			AnimatedShow(obj);
		else
			Show(obj);
	}

	/// <summary>Leaves this window and shows the one under it with obj.</summary>
	public void Return(object obj = null)
	{
		UIWindowManager.Remove(this);
		IWindow below = UIWindowManager.Top;
		Action showBelow = () =>
		{
			if (below == null)
				return;
			if (below.HasAnimation())
				below.AnimatedShow(obj);
			else
				below.Show(obj);
		};
		if (HasAnimation())
		{
			AnimatedHide(showBelow, obj);
		}
		else
		{
			Hide();
			showBelow();
		}
	}

	public virtual void Show(object obj = null)
	{
		NGUITools.SetActive(gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	/// <summary>Hides the window and takes it off the stack without showing another.</summary>
	public void Close()
	{
		UIWindowManager.Remove(this);
		Hide();
	}

	public void AnimatedShow(object obj = null)
	{
		Show(obj);
		if (windowAnimation != null)
			windowAnimation.Play(true, null);
	}

	public void AnimatedHide(Action onComplete, object obj = null)
	{
		Action hide = () =>
		{
			Hide();
			if (onComplete != null)
				onComplete();
		};
		if (windowAnimation != null)
			windowAnimation.Play(false, hide);
		else
			hide();
	}

	protected override void OnDestroy()
	{
		UIWindowManager.Remove(this);
		base.OnDestroy();
	}
}
