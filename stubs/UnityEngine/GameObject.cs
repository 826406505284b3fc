// Stands in for the engine's (UnityEngine) scene objects: GameObject with its components,
// Component, Behaviour and Transform (the parent-child tree with local and world placement),
// and the SendMessage family, called by reflection as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum Space { World = 0, Self = 1 }

	public struct LayerMask
	{
		private int m_Mask;
		private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
		/// <summary>
		/// Only these six built-in names are known here, so every layer a project names itself
		/// comes back as an empty string, unlike Unity, which also reads the layer names defined in
		/// the project's settings.
		/// </summary>
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
		/// <summary>
		/// A layer name that a project defines gives -1 in this stub, unlike Unity, which finds it
		/// in the project's layer settings; GetMask below then leaves that layer's bit out.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			int i = string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
			return i;
		}
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		private Transform m_Transform;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool unused)
		{
			this.name = name;
			m_Transform = new Transform();
			AttachComponent(m_Transform);
			EngineLoop.s_GameObjects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and logs an error
		/// for any other value.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Any string is stored as the tag in this stub, and null becomes "Untagged", unlike Unity,
		/// which throws when the tag is not defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// A plain string comparison in this stub, unlike Unity, which logs an error when the tag
		/// passed in is not a defined tag.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return !m_Destroyed;
			}
		}
		/// <summary>The engine's older name: reads activeInHierarchy, writes SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
			{
				if (value) EngineLoop.ActivateTree(this);
				else EngineLoop.DeactivateTree(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.m_Children.ToArray()) t.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		#region components

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType.IsAbstract) { Debug.LogError("Cannot add an abstract component: " + componentType); return null; }
			// DisallowMultipleComponent is not checked here, so a second copy of such a component
			// is added, unlike Unity, which refuses to add it.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			EmptySerializedCollections(c);
			AttachComponent(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) EngineLoop.OnComponentAdded(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) results.Add((T)(object)c);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (!includeInactive && !child.gameObject.m_ActiveSelf) continue;
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			results.Clear();
			foreach (Component c in list) results.Add((T)(object)c);
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_Components)
					if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		// The engine's shortcut properties (GetComponent of the kind).
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		#endregion

		#region messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = EngineLoop.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				received |= EngineLoop.SendMessageTo(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("BroadcastMessage {0} has no receiver!", methodName));
		}

		private bool Broadcast(string methodName, object parameter)
		{
			bool received = EngineLoop.SendMessageTo(this, methodName, parameter);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		#endregion

		#region find

		/// <summary>Finds an active GameObject by name, or by path ("a/b"; a leading '/' starts at the roots).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name[0] == '/';
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in EngineLoop.s_GameObjects.ToArray())
				{
					if (go.m_Destroyed || go.name != first || (rooted && go.transform.m_Parent != null)) continue;
					Transform t = rest == null ? go.transform : go.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that no object carries, or that the project never defined, gives an empty array in
		/// this stub, unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		#endregion
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

		// The engine's shortcut properties (GetComponent of the kind).
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) EngineLoop.OnEnabledChanged(mb);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
		public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		#region hierarchy

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent)
			{
				if (t == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
			}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			bool now = go.activeInHierarchy;
			if (was != now)
			{
				if (now) EngineLoop.ActivateTree(go);
				else EngineLoop.DeactivateTree(go);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>Finds a child (active or not) by name, or by path "a/b".</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.m_Children)
					if (c.name == part && !c.m_Destroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == p) return true;
			return false;
		}

		/// <summary>
		/// A root transform always reports 0 in this stub, unlike Unity, which gives its index
		/// among the root objects of its scene.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }

		public void SetSiblingIndex(int index)
		{
			// Root transforms are left in place in this stub, unlike Unity, which reorders them
			// among the scene's root objects.
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		#endregion
	}
}
