// Stand-in for the Unity player loop (Unity engine, not served here): object registry, life-cycle messages found by
// reflection (private ones too), coroutines, Invoke timers, deferred Destroy, mouse messages on colliders.
//
// Host-facing API (not Unity's) - static class UnityEngine.EngineHost:
//   float FrameStep {get;set;}              seconds per frame, default 1/60
//   void Frame()                            one frame: Time advances; pending async scene loads complete; FixedUpdate
//                                           (+WaitForFixedUpdate) per fixed step due; OnMouseEnter/Exit/Down/Up/
//                                           UpAsButton; Start; Update; Invoke timers; coroutines; event Updating;
//                                           LateUpdate; GUI.BeginFrame() then OnGUI; WaitForEndOfFrame; due Destroys;
//                                           input edges cleared
//   event Action Updating                   raised once per frame right after Update (Zenject ticks, UniTask)
//   event Action<bool> ApplicationPausing   raised by SendApplicationPause (UniRx EveryApplicationPause)
//   void SendApplicationPause(bool paused)  OnApplicationPause(bool) to every live MonoBehaviour, then the event
//   void SendApplicationQuit()              OnApplicationQuit() to every live MonoBehaviour
//   void Reset()                            destroys everything; clears scenes, PlayerPrefs cache, Resources cache,
//                                           Time, Input, records
//   void SetMouse(float x, float y, bool leftDown)   bottom-left screen pixels, like Input.mousePosition
//   void SetMouseButton(int button, bool down); void SetScroll(float delta)   (scroll held for one frame)
//   void SetKey(KeyCode key, bool down); void PressKey(KeyCode key)   (PressKey: down for one frame, then released)
//   void SetTouches(params Touch[] touches)  Input.touches for the next frame only
//   void SetScreen(int width, int height)   default 1024x768
//   string PersistentDataPath, DataPath, ResourcesRoot, Identifier, Version {get;set;};
//   SystemLanguage SystemLanguage {get;set;}   (Application.systemLanguage; default English)
//   Dictionary<string, Func<Object>> Assets  Resources.Load(path) asks here first (e.g. prefab builders; objects a
//                                           builder creates are assets: not in any scene, no messages until cloned)
//   List<string> OpenedUrls; bool QuitRequested; void RaiseDeepLink(string url)
//   List<Exception> Exceptions              exceptions caught (and logged) in messages, coroutines and Updating
// Scene builders: SceneManagement.SceneManager.Builders (Dictionary<string, Action>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep { get; set; } = 1f / 60f;
		public static event Action Updating;
		public static event Action<bool> ApplicationPausing;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIns", "persistent");
		public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
		public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
		public static string Identifier { get; set; } = "com.example.standin";
		public static string Version { get; set; } = "1.0.0";
		public static readonly Dictionary<string, Func<Object>> Assets = new Dictionary<string, Func<Object>>();

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<Object> s_Others = new List<Object>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour b, string method, double at)> s_Invokes = new List<(MonoBehaviour, string, double)>();
		static readonly List<(Object o, double at)> s_Destroys = new List<(Object, double)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int s_Suspend;
		internal static bool s_MakingAsset;
		static double s_Time, s_FixedTime, s_Unscaled;
		static GameObject s_MouseOver, s_MousePressed;

		public static void Frame()
		{
			double dt = FrameStep;
			s_Unscaled += dt;
			s_Time += dt * Time.timeScale;
			Time.unscaledDeltaTime = (float)dt;
			Time.unscaledTime = Time.realtimeSinceStartup = (float)s_Unscaled;
			Time.time = (float)s_Time;
			Time.frameCount++;
			SceneManager.ProcessPending();
			// No cap like Unity's Time.maximumDeltaTime applies: one long FrameStep runs every
			// fixed step it covers, so 1 second at a 0.02 fixedDeltaTime gives 50 FixedUpdate
			// calls in one frame.
			while (Time.fixedDeltaTime > 0 && s_FixedTime + Time.fixedDeltaTime <= s_Time + 1e-6)
			{
				s_FixedTime += Time.fixedDeltaTime;
				Time.fixedTime = (float)s_FixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				RunCoroutines(Phase.Fixed);
			}
			Time.deltaTime = (float)(dt * Time.timeScale);
			MouseMessages();
			// Start runs only after the fixed-step loop, and FixedUpdate goes only to started
			// scripts, so a new script gets no FixedUpdate in its first frame, whereas Unity calls
			// Start before the first FixedUpdate.
			foreach (var b in LiveBehaviours())
				if (b.m_Live && !b.m_Started)
				{
					b.m_Started = true;
					if (SendMessage(b, "Start") is IEnumerator e) StartCoroutine(b, e);
				}
			Broadcast("Update");
			foreach (var i in s_Invokes.Where(i => i.at <= s_Time).ToList())
			{
				s_Invokes.Remove(i);
				// A method name that no script on the target declares is dropped silently here,
				// because FindMethod gives null and Invoke returns null, while Unity logs an error
				// for it.
				if (i.b) SendMessage(i.b, i.method);
			}
			RunCoroutines(Phase.Update);
			if (Updating != null)
				foreach (Action a in Updating.GetInvocationList()) Guard(a);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			Broadcast("OnGUI");
			RunCoroutines(Phase.EndOfFrame);
			foreach (var d in s_Destroys.Where(d => d.at <= s_Time).ToList())
			{
				s_Destroys.Remove(d);
				DestroyNow(d.o);
			}
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (var go in s_GameObjects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
			s_GameObjects.Clear();
			foreach (var o in s_Others) o.m_Destroyed = true;
			s_Others.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Time = s_FixedTime = s_Unscaled = 0;
			s_MouseOver = s_MousePressed = null;
			s_Suspend = 0;
			s_MakingAsset = false;
			Application.s_AbsoluteURL = "";
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			OpenedUrls.Clear();
			QuitRequested = false;
			Exceptions.Clear();
		}

		public static void SetMouse(float x, float y, bool leftDown) { Input.s_Mouse = new Vector3(x, y, 0f); SetMouseButton(0, leftDown); }
		public static void SetMouseButton(int button, bool down) => Input.Set(Input.s_Buttons, button, down);
		public static void SetScroll(float delta) => Input.s_Scroll = delta;
		public static void SetKey(KeyCode key, bool down) => Input.Set(Input.s_Keys, (int)key, down);
		public static void PressKey(KeyCode key) { SetKey(key, true); Input.s_Pressed.Add((int)key); }
		public static void SetTouches(params Touch[] touches) => Input.s_Touches = touches ?? new Touch[0];
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void RaiseDeepLink(string url) { Application.s_AbsoluteURL = url; Application.RaiseDeepLink(url); }
		public static void SendApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			ApplicationPausing?.Invoke(paused);
		}
		public static void SendApplicationQuit() { foreach (var b in LiveBehaviours()) SendMessage(b, "OnApplicationQuit"); }

		// ---- registry ----
		internal static void Register(Object o)
		{
			if (o is GameObject go)
			{
				go.m_IsAsset = s_MakingAsset;
				go.m_Scene = SceneManager.HandleForNewObjects();
				s_GameObjects.Add(go);
			}
			else s_Others.Add(o);
		}

		internal static GameObject[] LiveGameObjects() => s_GameObjects.ToArray();
		internal static int SceneOf(GameObject go) => go.transform.root.m_GameObject.m_Scene;

		internal static List<Object> FindObjects(Type type)
		{
			var active = s_GameObjects.Where(g => g.activeInHierarchy);
			if (type == typeof(GameObject)) return active.Cast<Object>().ToList();
			if (typeof(Component).IsAssignableFrom(type)) return active.SelectMany(g => g.m_Components).Where(type.IsInstanceOfType).Cast<Object>().ToList();
			return s_Others.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o)).ToList();
		}

		static List<MonoBehaviour> LiveBehaviours() =>
			s_GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(b => b.m_Live).ToList();

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			if (!s_Methods.TryGetValue((type, name, argc), out var m))
			{
				for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
				s_Methods[(type, name, argc)] = m;
			}
			return m;
		}

		internal static object SendMessage(Object target, string name) => Invoke(target, FindMethod(target.GetType(), name, 0), null);
		internal static object SendMessage(Object target, string name, object arg) => Invoke(target, FindMethod(target.GetType(), name, 1), new[] { arg });

		static object Invoke(Object target, MethodInfo m, object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); return null; }
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); }
		}

		static void Broadcast(string name)
		{
			foreach (var b in LiveBehaviours()) if (b.m_Live && b.m_Started) SendMessage(b, name);
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (var b in LiveBehaviours()) if (b.m_Live) SendMessage(b, name, arg);
		}

		internal static void Suspend(bool on) => s_Suspend += on ? 1 : -1;

		internal static void Refresh(MonoBehaviour b)
		{
			if (s_Suspend > 0 || b.m_Destroyed || b.m_GameObject == null) return;
			if (!b.m_GameObject.activeInHierarchy)
			{
				if (b.m_Live) { b.m_Live = false; StopCoroutines(b, c => true); SendMessage(b, "OnDisable"); }
				return;
			}
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				SendMessage(b, "Awake");
				if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			}
			if (b.enabled && !b.m_Live) { b.m_Live = true; SendMessage(b, "OnEnable"); }
			else if (!b.enabled && b.m_Live) { b.m_Live = false; SendMessage(b, "OnDisable"); }
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToList()) Refresh(b);
			foreach (var child in go.transform.m_Children.ToList()) RefreshHierarchy(child.m_GameObject);
		}

		/// <summary>
		/// Only Enter, Exit, Down, Up and UpAsButton are sent: unlike Unity, this stub never sends
		/// OnMouseOver or OnMouseDrag, and it raycasts from Camera.main alone.
		/// </summary>
		static void MouseMessages()
		{
			GameObject over = null;
			var cam = Camera.main;
			if (cam != null)
			{
				var ray = cam.ScreenPointToRay(Input.mousePosition);
				float best = float.MaxValue;
				foreach (Collider col in FindObjects(typeof(Collider)))
					if (col.enabled && col.Raycast(ray, out var hit, float.MaxValue) && hit.distance < best) { best = hit.distance; over = col.gameObject; }
			}
			if (over != s_MouseOver)
			{
				if (s_MouseOver) SendToObject(s_MouseOver, "OnMouseExit");
				s_MouseOver = over;
				if (over) SendToObject(over, "OnMouseEnter");
			}
			if (Input.GetMouseButtonDown(0) && over) { s_MousePressed = over; SendToObject(over, "OnMouseDown"); }
			if (Input.GetMouseButtonUp(0) && s_MousePressed)
			{
				var pressed = s_MousePressed;
				s_MousePressed = null;
				SendToObject(pressed, "OnMouseUp");
				if (pressed == over) SendToObject(pressed, "OnMouseUpAsButton");
			}
		}

		static void SendToObject(GameObject go, string name)
		{
			foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToList()) if (b.m_Live) SendMessage(b, name);
		}

		// ---- destroy / clone ----
		internal static void ScheduleDestroy(Object o, float t) { if (!Object.IsNull(o)) s_Destroys.Add((o, s_Time + t)); }

		/// <summary>
		/// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
		/// destroy a Transform component and logs an error.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject go)
			{
				foreach (var child in go.transform.m_Children.ToList()) DestroyNow(child.m_GameObject);
				var behaviours = go.m_Components.OfType<MonoBehaviour>().ToList();
				foreach (var b in behaviours) if (b.m_Live) { b.m_Live = false; SendMessage(b, "OnDisable"); }
				foreach (var b in behaviours) Retire(b);
				foreach (var c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
				if (go.transform.m_Parent != null)
				{
					go.m_Scene = SceneOf(go);
					go.transform.m_Parent.m_Children.Remove(go.transform);
				}
				s_GameObjects.Remove(go);
				if (s_MouseOver == go) s_MouseOver = null;
				if (s_MousePressed == go) s_MousePressed = null;
			}
			else if (o is Transform t) DestroyNow(t.m_GameObject);
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.m_Live) { b.m_Live = false; SendMessage(b, "OnDisable"); }
					Retire(b);
				}
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
			{
				if (o is ScriptableObject) { SendMessage(o, "OnDisable"); SendMessage(o, "OnDestroy"); }
				o.m_Destroyed = true;
				s_Others.Remove(o);
			}
		}

		static void Retire(MonoBehaviour b)
		{
			StopCoroutines(b, c => true);
			CancelInvoke(b);
			if (b.m_Awoken) SendMessage(b, "OnDestroy");
		}

		internal static void MarkDontDestroy(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go != null) go.transform.root.m_GameObject.m_Scene = SceneManager.DontDestroyOnLoadHandle;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is Component comp)
			{
				var cloneGo = (GameObject)Clone(comp.m_GameObject, parent);
				return cloneGo.m_Components[comp.m_GameObject.m_Components.IndexOf(comp)];
			}
			if (original is GameObject go)
			{
				var map = new Dictionary<Object, Object>();
				GameObject clone;
				s_Suspend++;
				try
				{
					clone = CloneTree(go, parent, map);
					clone.name = go.name + "(Clone)";
					foreach (var pair in map)
						if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				finally { s_Suspend--; }
				RefreshHierarchy(clone);
				return clone;
			}
			// This stub makes a shallow MemberwiseClone, so the copy shares every list, array and
			// other reference with the original and keeps non-serialized fields too, whereas
			// Unity's Instantiate copies through serialization and gives the clone its own
			// serialized lists and arrays.
			var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.name = original.name + "(Clone)";
			Register(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject(go.name) { layer = go.layer };
			n.m_ActiveSelf = go.m_ActiveSelf;
			map[go] = n;
			map[go.transform] = n.transform;
			n.transform.SetParent(parent, false);
			n.transform.localPosition = go.transform.localPosition;
			n.transform.localRotation = go.transform.localRotation;
			n.transform.localScale = go.transform.localScale;
			foreach (var c in go.m_Components)
			{
				if (c is Transform) continue;
				var nc = n.AddComponent(c.GetType());
				if (c is Behaviour cb) ((Behaviour)nc).enabled = cb.enabled;
				map[c] = nc;
			}
			foreach (var child in go.transform.m_Children) CloneTree(child.m_GameObject, n.transform, map);
			return n;
		}

		// Scripts get their serialized fields copied, engine components all their state.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			// Fields that point to lists, arrays or plain objects are assigned by reference, so
			// clone and original share one instance, whereas Unity's serialized copy gives the
			// clone its own lists and arrays; Unity also skips field types it cannot serialize,
			// which this stub copies anyway.
			bool script = from is MonoBehaviour;
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || script && (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
					var v = f.GetValue(from);
					if (v is Object ov && map.TryGetValue(ov, out var mapped)) v = mapped;
					f.SetValue(to, v);
				}
		}

		// ---- coroutines and Invoke ----
		enum Phase { Update, Fixed, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in s_Coroutines) if (c.m_Owner == owner && which(c)) c.m_Done = true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (var c in s_Coroutines.ToArray()) if (!c.m_Done && Ready(c, phase)) Step(c);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static bool Ready(Coroutine c, Phase phase) => c.m_Wait switch
		{
			WaitForEndOfFrame => phase == Phase.EndOfFrame,
			WaitForFixedUpdate => phase == Phase.Fixed,
			_ when phase != Phase.Update => false,
			WaitForSeconds => s_Time >= c.m_Until - 1e-6,
			Coroutine other => other.m_Done,
			AsyncOperation op => op.isDone,
			_ => Time.frameCount > c.m_Frame,
		};

		static void Step(Coroutine c)
		{
			while (true)
			{
				if (c.m_Stack.Count == 0 || !c.m_Owner) { c.m_Done = true; return; }
				var top = c.m_Stack.Peek();
				try
				{
					if (!top.MoveNext()) { c.m_Stack.Pop(); continue; }
				}
				catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); c.m_Done = true; return; }
				var y = top.Current;
				if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = y;
				c.m_Frame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_Until = s_Time + w.m_Seconds;
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour b, string method, float time) => s_Invokes.Add((b, method, s_Time + time));
		internal static void CancelInvoke(MonoBehaviour b) => s_Invokes.RemoveAll(i => i.b == b);
	}
}
