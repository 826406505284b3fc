// Stands in for the engine's (UnityEngine) script component: MonoBehaviour with its coroutines
// and Invoke timers, and the yield instructions (WaitForSeconds, WaitForEndOfFrame, ...).
// The engine's callbacks (Awake, Start, Update, ...) are called by EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>An operation that finishes later; the stand-in's are done at once.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// progress here is only 0 or 1, whereas the engine reports values in between while loading
		/// and stops at 0.9 while allowSceneActivation is false.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		/// <summary>
		/// This stub stores allowSceneActivation without acting on it, unlike the engine, where
		/// false holds a scene load back from finishing.
		/// </summary>
		public bool allowSceneActivation { get; set; }
	}

	/// <summary>A running coroutine, as returned by StartCoroutine.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal int m_WaitKind;
		internal int m_WaitFrame;
		internal float m_WaitUntil;
		internal object m_WaitObject;

		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;
		internal bool m_Registered;

		public bool useGUILayout { get; set; }

		public static void print(object message) { Debug.Log(message); }

		#region coroutines

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>Starts the coroutine method of that name (any access), with 0 or 1 argument.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineLoop.CallMethod(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName));
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		#endregion

		#region invoke

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

		#endregion
	}
}
