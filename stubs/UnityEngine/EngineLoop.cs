// Stands in for the engine's (UnityEngine) player loop. The engine drives scripts itself; here a
// host drives it: EngineLoop.Step(dt) runs one frame, Run(frames, dt) several, Quit() ends the
// application. The scripts' callbacks are found by name, whatever their access modifier.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop. One Step: time advances; FixedUpdate (per fixedDeltaTime); Start for
	/// behaviours not started yet; Update; due Invokes; coroutines; LateUpdate; OnGUI; coroutines
	/// waiting for the end of the frame; due Destroys; then a level load asked for this frame.
	/// </summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static bool s_InEndOfFrame;
		private static float s_FixedAccumulator;
		internal static int s_PendingLevel = -1;
		internal static AsyncOperation s_PendingLevelOperation;

		/// <summary>Called after a level load has destroyed the old scene, before OnLevelWasLoaded: (index, name). A host may fill the new scene here.</summary>
		public static event Action<int, string> LevelLoaded;

		/// <summary>Set by Application.Quit; the host ends its loop (and calls Quit) when it sees it.</summary>
		public static bool QuitRequested { get; internal set; }

		private const int WaitNextFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitChild = 3, WaitUntilDone = 4;

		private sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
			public bool cancelled;
		}

		#region frame

		/// <summary>Runs one frame of deltaSeconds (unscaled).</summary>
		public static void Step(float deltaSeconds)
		{
			Time.Advance(deltaSeconds);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);

			if (Time.fixedDeltaTime > 0f)
			{
				s_FixedAccumulator += Time.deltaTime;
				while (s_FixedAccumulator >= Time.fixedDeltaTime)
				{
					s_FixedAccumulator -= Time.fixedDeltaTime;
					Time.s_InFixedStep = true;
					try { CallAll("FixedUpdate"); }
					finally { Time.s_InFixedStep = false; }
				}
			}

			RunStarts();
			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			CallAll("LateUpdate");
			// OnGUI is called once per frame here; Unity calls it once for each GUI event, so
			// several times in a frame.
			CallAll("OnGUI");
			s_InEndOfFrame = true;
			try { RunCoroutines(true); }
			finally { s_InEndOfFrame = false; }
			RunDestroys();
			if (s_PendingLevel >= 0) LoadPendingLevel();
		}

		/// <summary>Runs frames frames of dt seconds each.</summary>
		public static void Run(int frames, float dt)
		{
			for (int i = 0; i < frames; i++) Step(dt);
		}

		/// <summary>Ends the application: OnApplicationQuit on every active behaviour, then every object is destroyed.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationQuit", null, 0);
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
			PlayerPrefs.Save();
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the engine does when the app goes to (or comes back from) the background.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused, 1);
		}

		/// <summary>Destroys every object at once and resets time, the loaded level, the level names, the Resources table and all timers (for tests).</summary>
		public static void Reset()
		{
			// Objects an OnDestroy makes meanwhile (a singleton looked up again) go too, else they
			// would outlive the reset with no frame ever reaching them.
			List<GameObject> live;
			for (int pass = 0; pass < 5 && (live = s_GameObjects.FindAll(go => !go.m_Destroyed && go.transform.m_Parent == null)).Count > 0; pass++)
				foreach (GameObject go in live) DestroyNow(go);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_PendingLevel = -1;
			s_PendingLevelOperation = null;
			s_FixedAccumulator = 0f;
			QuitRequested = false;
			Application.s_LoadedLevel = 0;
			Application.levelNames.Clear();
			Resources.s_Assets.Clear();
			Time.Reset();
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || mb.m_Destroyed || !mb.m_Live) continue;
					mb.m_Started = true;
					any = true;
					IEnumerator routine = Call(mb, "Start", null, 0) as IEnumerator;
					if (routine != null) StartCoroutine(mb, routine, null);
				}
			}
		}

		private static void CallAll(string method)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_Live && !mb.m_Destroyed) Call(mb, method, null, 0);
		}

		#endregion

		#region lifecycle

		internal static void Register(MonoBehaviour mb)
		{
			if (mb.m_Registered) return;
			mb.m_Registered = true;
			s_Behaviours.Add(mb);
		}

		internal static void OnComponentAdded(MonoBehaviour mb)
		{
			Register(mb);
			GameObject go = mb.gameObject;
			if (!go.activeInHierarchy) return;
			mb.m_Awoken = true;
			Call(mb, "Awake", null, 0);
			if (mb.m_Enabled && !mb.m_Destroyed && !mb.m_Live && go.activeInHierarchy)
			{
				mb.m_Live = true;
				Call(mb, "OnEnable", null, 0);
			}
		}

		/// <summary>The tree under go has become active: Awake (first time) and OnEnable, object by object.</summary>
		internal static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Register(mb);
				if (!go.activeInHierarchy) return;
				if (mb.m_Destroyed) continue;
				if (!mb.m_Awoken)
				{
					mb.m_Awoken = true;
					Call(mb, "Awake", null, 0);
				}
				if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && go.activeInHierarchy)
				{
					mb.m_Live = true;
					Call(mb, "OnEnable", null, 0);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf && !child.m_Destroyed) ActivateTree(child.gameObject);
		}

		/// <summary>The tree under go has become inactive: OnDisable, and its coroutines stop.</summary>
		internal static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb, co => true);
				if (mb.m_Live)
				{
					mb.m_Live = false;
					Call(mb, "OnDisable", null, 0);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf) DeactivateTree(child.gameObject);
		}

		internal static void OnEnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.gameObject == null) return;
			if (mb.m_Enabled && !mb.m_Live && mb.m_Awoken && mb.gameObject.activeInHierarchy)
			{
				mb.m_Live = true;
				Call(mb, "OnEnable", null, 0);
			}
			else if (!mb.m_Enabled && mb.m_Live)
			{
				mb.m_Live = false;
				Call(mb, "OnDisable", null, 0);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		private static void RunDestroys()
		{
			if (s_PendingDestroy.Count == 0) return;
			KeyValuePair<Object, float>[] due = s_PendingDestroy.FindAll(p => p.Value <= Time.time).ToArray();
			s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				Transform parent = go.transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.transform);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, c => true);
					if (mb.m_Live) { mb.m_Live = false; Call(mb, "OnDisable", null, 0); }
					if (mb.m_Awoken) Call(mb, "OnDestroy", null, 0);
					CancelInvokes(mb, null);
				}
				if (comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
			}
			obj.m_Destroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
				if (mb.m_Awoken) Call(mb, "OnDestroy", null, 0);
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			go.m_Destroyed = true;
		}

		#endregion

		#region levels

		internal static void RequestLevel(int index)
		{
			s_PendingLevel = index;
		}

		private static void LoadPendingLevel()
		{
			int index = s_PendingLevel;
			s_PendingLevel = -1;
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			s_PendingDestroy.RemoveAll(p => Object.IsNull(p.Key));
			Application.s_LoadedLevel = index;
			Time.s_LevelLoadTime = Time.time;
			Action<int, string> handler = LevelLoaded;
			if (handler != null) handler(index, Application.GetLevelName(index));
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Live) Call(mb, "OnLevelWasLoaded", index, 1);
			if (s_PendingLevelOperation != null) { s_PendingLevelOperation.isDone = true; s_PendingLevelOperation = null; }
		}

		#endregion

		#region reflection

		private static MethodInfo[] GetMethods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					// An override is represented by its most derived declaration.
					MethodInfo baseDef = m.GetBaseDefinition();
					if (list.Exists(x => x.GetBaseDefinition() == baseDef && x.GetParameters().Length == m.GetParameters().Length)) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		/// <summary>Calls an engine callback taking argCount (0 or 1) arguments, if the behaviour has one. Exceptions are logged, as in the engine.</summary>
		private static object Call(MonoBehaviour mb, string name, object arg, int argCount)
		{
			foreach (MethodInfo m in GetMethods(mb.GetType(), name))
			{
				if (m.GetParameters().Length != argCount) continue;
				return Invoke(mb, m, argCount == 0 ? null : new[] { arg });
			}
			return null;
		}

		private static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Picks the method of that name for a message with value: one taking the value, else one taking nothing.</summary>
		private static MethodInfo PickMethod(Type type, string name, object value, out object[] args)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in GetMethods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			if (one != null && (value != null || zero == null)) { args = new[] { value }; return one; }
			args = null;
			return zero;
		}

		/// <summary>Calls the method of that name (any access) with 0 or 1 argument and returns its result.</summary>
		internal static object CallMethod(MonoBehaviour mb, string name, object value, bool unused)
		{
			object[] args;
			MethodInfo m = PickMethod(mb.GetType(), name, value, out args);
			return m != null ? Invoke(mb, m, args) : null;
		}

		/// <summary>Delivers a message to every script of an active GameObject; true if one had the method.</summary>
		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				object[] args;
				MethodInfo m = PickMethod(mb.GetType(), name, value, out args);
				if (m == null) continue;
				received = true;
				IEnumerator routine = Invoke(mb, m, args) as IEnumerator;
				if (routine != null && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, routine, name);
			}
			return received;
		}

		#endregion

		#region coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
			if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", Object.IsNull(owner) ? "null" : owner.name));
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(c);
			Resume(c);
			return c;
		}

		private static void Resume(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done) return;
			if (!more) { Finish(c); return; }
			SetWait(c, c.m_Routine.Current);
		}

		private static void Finish(Coroutine c)
		{
			c.m_Done = true;
			foreach (Coroutine p in s_Coroutines.ToArray())
				if (!p.m_Done && p.m_WaitKind == WaitChild && p.m_WaitObject == c) Resume(p);
		}

		private static void SetWait(Coroutine c, object value)
		{
			c.m_WaitFrame = Time.frameCount;
			c.m_WaitObject = null;
			c.m_WaitKind = WaitNextFrame;
			if (value is WaitForSeconds)
			{
				c.m_WaitKind = WaitSeconds;
				c.m_WaitUntil = Time.time + ((WaitForSeconds)value).m_Seconds;
			}
			else if (value is WaitForEndOfFrame)
			{
				c.m_WaitKind = WaitEndOfFrame;
				c.m_WaitFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			}
			else if (value is Coroutine || value is IEnumerator)
			{
				Coroutine child = value as Coroutine ?? StartCoroutine(c.m_Owner, (IEnumerator)value, null);
				if (child != null && !child.m_Done) { c.m_WaitKind = WaitChild; c.m_WaitObject = child; }
			}
			else if (value is WWW)
			{
				WWW www = (WWW)value;
				c.m_WaitKind = WaitUntilDone;
				c.m_WaitObject = new Func<bool>(() => www.isDone);
			}
			else if (value is AsyncOperation)
			{
				AsyncOperation op = (AsyncOperation)value;
				c.m_WaitKind = WaitUntilDone;
				c.m_WaitObject = new Func<bool>(() => op.isDone);
			}
		}

		private static bool IsReady(Coroutine c, bool endOfFrame)
		{
			switch (c.m_WaitKind)
			{
				case WaitEndOfFrame: return endOfFrame && Time.frameCount >= c.m_WaitFrame;
				case WaitSeconds: return !endOfFrame && Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitUntil;
				case WaitChild: return !endOfFrame && ((Coroutine)c.m_WaitObject).m_Done;
				case WaitUntilDone: return !endOfFrame && ((Func<bool>)c.m_WaitObject)();
				default: return !endOfFrame && Time.frameCount > c.m_WaitFrame;
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (Object.IsNull(c.m_Owner)) { c.m_Done = true; continue; }
				if (IsReady(c, endOfFrame)) Resume(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
		}

		#endregion

		#region invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			if (rate == 0f || rate < 0f && rate != -1f)
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
				return;
			}
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method)) return true;
			return false;
		}

		private static void RunInvokes()
		{
			s_Invokes.RemoveAll(e => e.cancelled || Object.IsNull(e.owner));
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled || e.time > Time.time) continue;
				if (Object.IsNull(e.owner)) { e.cancelled = true; continue; }
				if (e.rate > 0f) e.time += e.rate;
				else e.cancelled = true;
				MethodInfo m = null;
				foreach (MethodInfo mi in GetMethods(e.owner.GetType(), e.method))
					if (mi.GetParameters().Length == 0) { m = mi; break; }
				if (m == null) Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", e.owner.GetType().Name, e.method));
				else Invoke(e.owner, m, null);
			}
		}

		#endregion
	}
}
