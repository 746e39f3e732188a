// Stand-in for UnityEngine.Object, Component, Behaviour, MonoBehaviour and ScriptableObject (Unity engine, not served
// here): Unity's "destroyed object == null" truthiness, Destroy/Instantiate/Find*, coroutines and Invoke timers.
// Life cycle and frame loop live in EngineHost (Engine.cs).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public string name
		{
			get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
			set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj, float t = 0f) => EngineHost.ScheduleDestroy(obj, t);
		public static void DontDestroyOnLoad(Object target) => EngineHost.MarkDontDestroy(target);

		public static Object Instantiate(Object original) => EngineHost.Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var clone = EngineHost.Clone(original, null);
			var t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => EngineHost.FindObjects(type).ToArray();
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) EngineHost.Refresh(mb); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_Live;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

		public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);

		public static void print(object message) => Debug.Log(message);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineHost.Register(so);
			EngineHost.SendMessage(so, "Awake");
			EngineHost.SendMessage(so, "OnEnable");
			return so;
		}
	}
}
