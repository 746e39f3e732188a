// Stand-in for UnityEngine.GameObject, Transform and PrimitiveType (Unity engine, not served here): a hierarchy of
// named objects holding components; world position = parent position + local position (no rotation/scale chain).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only Cube and Quad exist in this stub, and their numeric values differ from Unity's, whose
	/// enum runs Sphere, Capsule, Cylinder, Cube, Plane, Quad from 0.
	/// </summary>
	public enum PrimitiveType { Cube, Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true, m_IsAsset;
		internal int m_Scene;
		public Transform transform { get; }
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { m_GameObject = this };
			m_Components.Add(transform);
			EngineHost.Register(this);
			foreach (var t in components) AddComponent(t);
		}

		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && !m_IsAsset && (transform.m_Parent == null || transform.m_Parent.m_GameObject.activeInHierarchy);
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineHost.RefreshHierarchy(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.Refresh(mb);
			return c;
		}

		public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => m_Components.FirstOrDefault(c => c.GetType().Name == type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			void Walk(GameObject go)
			{
				if (!includeInactive && !go.activeInHierarchy) return;
				list.AddRange(go.m_Components.OfType<T>());
				foreach (var child in go.transform.m_Children.ToArray()) Walk(child.m_GameObject);
			}
			Walk(this);
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			foreach (var go in EngineHost.LiveGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[^1]) continue;
				var t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && t.m_Parent != null && t.m_Parent.name == parts[i]; i--) t = t.m_Parent;
				if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent(type == PrimitiveType.Cube ? typeof(BoxCollider) : typeof(MeshCollider));
			return go;
		}

	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_Position, m_Scale = Vector3.one;
		Quaternion m_Rotation = Quaternion.identity;
		public bool hasChanged { get; set; } = true;
		public Vector3 localPosition { get => m_Position; set { m_Position = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_Rotation; set { m_Rotation = value; hasChanged = true; } }
		public Vector3 localScale { get => m_Scale; set { m_Scale = value; hasChanged = true; } }

		public Vector3 position
		{
			get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
			set => localPosition = m_Parent == null ? value : value - m_Parent.position;
		}
		public Quaternion rotation { get => localRotation; set => localRotation = value; }
		public Matrix4x4 worldToLocalMatrix => Matrix4x4.TRS(position, rotation, localScale).inverse;
		public Vector3 forward
		{
			get
			{
				var q = rotation;
				return new Vector3(2f * (q.x * q.z + q.w * q.y), 2f * (q.y * q.z - q.w * q.x), 1f - 2f * (q.x * q.x + q.y * q.y));
			}
		}

		public Transform parent { get => m_Parent; set => SetParent(value); }
		public Transform root => m_Parent == null ? this : m_Parent.root;
		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var world = position;
			bool wasActive = m_GameObject.activeInHierarchy;
			m_GameObject.m_Scene = root.m_GameObject.m_Scene;
			m_Parent?.m_Children.Remove(this);
			m_Parent = parent;
			parent?.m_Children.Add(this);
			hasChanged = true;
			if (worldPositionStays) position = world;
			if (wasActive != m_GameObject.activeInHierarchy) EngineHost.RefreshHierarchy(m_GameObject);
		}

		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
				if ((t = t.m_Children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();
	}
}
