// Replaces the NGUI toolkit's scripts (no drawing): EventDelegate, the callback lists that buttons,
// tweens, toggles, inputs and sliders run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback kept in a list: either a delegate, or a target behaviour and the name of one of its
/// methods. One-shot delegates leave their list after they run once.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCachedCallback;
	public bool oneShot = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	/// <summary>True when there is something to call.</summary>
	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	/// <summary>True when valid and, for a behaviour target, the behaviour is enabled.</summary>
	public bool isEnabled
	{
		get
		{
			if (mCachedCallback != null) return true;
			return mTarget != null && mTarget.enabled;
		}
	}

	void Set(Callback call)
	{
		mCachedCallback = call;
		if (call != null && call.Target is MonoBehaviour mb)
		{
			mTarget = mb;
			mMethodName = call.Method.Name;
		}
		else
		{
			mTarget = null;
			mMethodName = call != null ? call.Method.Name : null;
		}
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	/// <summary>Runs the callback; false when there was nothing to run.</summary>
	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo mi = mTarget.GetType().GetMethod(mMethodName,
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (mi == null) return false;
		mi.Invoke(mTarget, null);
		return true;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
	}

	bool Matches(Callback call)
	{
		if (call == null) return false;
		if (mCachedCallback != null) return mCachedCallback.Equals(call);
		return call.Target == (object)mTarget && call.Method.Name == mMethodName;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback cb) return Matches(cb);
		if (obj is EventDelegate del)
		{
			if (del.mCachedCallback != null) return Matches(del.mCachedCallback);
			return mTarget == del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType() + "/" + mMethodName;
		return mMethodName;
	}

	/// <summary>
	/// Runs every delegate of the list in order; one-shot ones are removed after they run. The list
	/// may be changed by the delegates themselves.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list)
			if (del != null && del.isValid) return true;
		return false;
	}

	/// <summary>Replaces the list's contents with the one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
