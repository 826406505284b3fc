// Stands in for the engine's (UnityEngine) base object: naming, the "destroyed equals null" test,
// Instantiate (deep copy of a GameObject tree, the engine's way: serialized fields are copied,
// references into the copied tree re-pointed), Destroy (at the end of the frame), DestroyImmediate,
// DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		private static int s_NextId;
		private int m_InstanceID = ++s_NextId;
		private string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DontDestroyOnLoad;

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public int GetInstanceID() { return m_InstanceID; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		#region Instantiate

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null) go = comp.gameObject;
			if (go == null)
			{
				// A copy of an object that is neither a GameObject nor a component is shallow
				// here, so its arrays, lists and other reference fields stay shared with the
				// original, unlike the engine, which copies serialized fields deeply.
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetAsNewObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component src = pair.Key as Component;
				if (src != null && !(src is Transform)) CopySerializedFields(src, pair.Value, src.GetType(), map, 0);
			}
			if (clone.activeSelf) EngineLoop.ActivateTree(clone);
			return comp != null ? map[comp] : clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o is Component ? ((Component)o).transform : null);
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o is Component ? ((Component)o).transform : null);
			if (t != null && parent != null) t.SetParent(parent, instantiateInWorldSpace);
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>Gives a MemberwiseClone the state of a new object.</summary>
		internal virtual void ResetAsNewObject()
		{
			m_InstanceID = ++s_NextId;
			m_Destroyed = false;
			m_DontDestroyOnLoad = false;
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition;
			dt.m_LocalRotation = st.m_LocalRotation;
			dt.m_LocalScale = st.m_LocalScale;
			if (parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				dst.AttachComponent(nc);
				if (nc is MonoBehaviour) EngineLoop.Register((MonoBehaviour)nc);
				map[c] = nc;
			}
			foreach (Transform child in st.m_Children.ToArray()) CloneTree(child.gameObject, dt, map);
			return dst;
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static void CopySerializedFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerializedField(f)) continue;
					object value;
					if (TryCloneValue(f.GetValue(src), f.FieldType, map, depth, out value)) f.SetValue(dst, value);
				}
			}
		}

		/// <summary>Gives a new component's serialized array and list fields an empty value, as the engine does.</summary>
		internal static void EmptySerializedCollections(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerializedField(f) && (f.FieldType.IsArray || f.FieldType.IsGenericType) && IsSerializableType(f.FieldType, true) && f.GetValue(c) == null)
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		/// <summary>Whether the engine serializes a field of this type (and so copies it into a clone).</summary>
		private static bool IsSerializableType(Type t, bool allowCollection)
		{
			// Any struct counts as serializable in this stub, while the engine serializes only its
			// built-in structs and ones marked [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
		}

		/// <summary>Copies a serialized value: engine objects re-pointed into the copy, arrays, lists and [Serializable] classes copied deeply.</summary>
		private static bool TryCloneValue(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (!IsSerializableType(declared, true)) return false;
			if (v == null) return true;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsValueType || v is string) return true;
			// Values nested deeper than this are not copied into the clone; the engine's
			// serialization depth limit is 10 levels.
			if (depth > 7) return false;
			if (vt.IsArray)
			{
				Array a = (Array)v;
				Type et = vt.GetElementType();
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCloneValue(a.GetValue(i), et, map, depth + 1, out e)) na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (v is IList)
			{
				IList nl = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in (IList)v)
				{
					object e;
					nl.Add(TryCloneValue(item, et, map, depth + 1, out e) ? e : null);
				}
				result = nl;
				return true;
			}
			object copy;
			try { copy = Activator.CreateInstance(vt, true); }
			catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt); }
			CopySerializedFields(v, copy, vt, map, depth + 1);
			result = copy;
			return true;
		}

		#endregion

		#region Destroy

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed, while the engine
		/// refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			// For a child GameObject the stub marks its root, unlike the engine, which warns and
			// does nothing when given a GameObject that is not a root.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			target.m_DontDestroyOnLoad = true;
		}

		#endregion

		#region Find

		/// <summary>The first component (or GameObject) of the type on an active GameObject.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EnumerateLoaded(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EnumerateLoaded(type)).ToArray(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EnumerateLoaded(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		/// <summary>
		/// Unlike the engine's, which also returns inactive objects and assets, this gives only
		/// what FindObjectsOfType finds on active GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return FindObjectsOfType(type); }

		private static IEnumerable<Object> EnumerateLoaded(Type type)
		{
			foreach (GameObject go in EngineLoop.s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.m_Components.ToArray())
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
			}
		}

		#endregion
	}

	/// <summary>A data asset object (the engine's ScriptableObject). Created with CreateInstance.</summary>
	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unlike the engine, this does not call the new object's Awake or OnEnable.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
