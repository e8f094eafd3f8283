// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform (2D: z rotation only), with messages, Instantiate and Destroy.
// The host loop that calls the scripts is in Host.cs. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class Coroutine : YieldInstruction { }

	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		public string name { get; set; }
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !(bool)a, bNull = !(bool)b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Host.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Host.Clone(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o as Component).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static void Destroy(Object o) { Host.Destroy(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component).gameObject;
			go.transform.root.gameObject.m_keepOnLoad = true;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_keepOnLoad;
		[NonSerialized] internal bool m_isPrefab;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_components.Add(new Transform { m_gameObject = this });
			Host.Register(this);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			if (register) Host.Register(this);
		}
		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { Transform p = transform.parent; return m_activeSelf && (p == null || p.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (!wasActive && activeInHierarchy) Host.Activate(this);
		}
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.Objects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Host.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			List<T> list = new List<T>();
			Collect(transform, list, includeInactive);
			return list.ToArray();
		}
		private static void Collect<T>(Transform t, List<T> list, bool includeInactive) where T : class
		{
			if (!t.gameObject.activeSelf && !includeInactive) return;
			foreach (Component c in t.gameObject.m_components) if (c is T) list.Add(c as T);
			foreach (Transform child in t.m_children) Collect(child, list, includeInactive);
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Host.Send(this, method, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name + "!");
		}
		public void BroadcastMessage(string method, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>())
				received |= Host.Send(t.gameObject, method, null, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + method + " has no receiver on " + name + "!");
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public new string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : class { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string method) { m_gameObject.SendMessage(method); }
		public void SendMessage(string method, object value) { m_gameObject.SendMessage(method, value); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (value && gameObject.activeInHierarchy && Host.IsAwake(this)) Host.Call(this, "OnEnable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); return new Coroutine(); }
		public void StopAllCoroutines() { Host.StopCoroutines(this); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public float localAngleZ;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position; float ang = eulerAngles.z;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = pos; eulerAngles = new Vector3(0, 0, ang);
			}
		}
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int i) { return m_children[i]; }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_children) if (c.name == part && !c.m_gameObject.m_destroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		private float worldAngle { get { return localAngleZ + (m_parent == null ? 0 : m_parent.worldAngle); } }
		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = m_parent == null ? Vector3.one : m_parent.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector2 r = Rotate(new Vector2(p.x * s.x, p.y * s.y), worldAngle);
			Vector3 o = position;
			return new Vector3(o.x + r.x, o.y + r.y, o.z + p.z * s.z);
		}
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 o = position, s = lossyScale;
			Vector2 r = Rotate(new Vector2(w.x - o.x, w.y - o.y), -worldAngle);
			return new Vector3(r.x / s.x, r.y / s.y, (w.z - o.z) / s.z);
		}
		internal static Vector2 Rotate(Vector2 v, float degrees)
		{
			double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			return new Vector2((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c));
		}
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles
		{
			get { return new Vector3(0, 0, Mathf.Repeat(worldAngle, 360)); }
			set { localAngleZ = value.z - (m_parent == null ? 0 : m_parent.worldAngle); }
		}
		public Quaternion rotation
		{
			get { return Quaternion.Euler(0, 0, worldAngle); }
			set { eulerAngles = new Vector3(0, 0, value.zAngle); }
		}
		public Vector3 right { get { return Rotate(Vector2.right, worldAngle); } }
		public Vector3 up { get { return Rotate(Vector2.up, worldAngle); } }
		/// <summary>Always +z in 2D; setting a vector that leans only along z keeps the rotation.</summary>
		public Vector3 forward
		{
			get { return new Vector3(0, 0, 1); }
			set { if (value.x != 0 || value.y != 0) eulerAngles = new Vector3(0, 0, (float)(Math.Atan2(value.y, value.x) * 180 / Math.PI)); }
		}
	}
}
