// Stand-in for UnityEngine.SceneManagement (Unity engine, not served here): a scene is whatever the host's builder
// for its name creates (SceneManager.Builders, filled by the host); objects created while it runs belong to it and
// get Awake/OnEnable once the whole scene exists. Single mode destroys the other loaded scenes' objects except
// DontDestroyOnLoad ones; async loads complete at the start of the next EngineHost.Frame().
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
	}

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public string name => SceneManager.Info(m_Handle)?.name;
		public bool isLoaded => SceneManager.Info(m_Handle)?.loaded == true;
		/// <summary>
		/// Returns the matching objects even for a scene that is not loaded, where Unity throws an
		/// ArgumentException for an unloaded scene.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			int handle = m_Handle;
			return EngineHost.LiveGameObjects().Where(g => g.transform.m_Parent == null && !g.m_IsAsset && g.m_Scene == handle).ToArray();
		}
		public bool Equals(Scene other) => m_Handle == other.m_Handle;
		public override bool Equals(object obj) => obj is Scene s && Equals(s);
		public override int GetHashCode() => m_Handle;
		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo { public string name; public bool loaded; public int buildIndex = -1; }

		public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		internal const int DontDestroyOnLoadHandle = -1;
		static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
		static readonly List<(AsyncOperation op, string name, LoadSceneMode mode)> s_Pending = new List<(AsyncOperation, string, LoadSceneMode)>();
		static int s_Active, s_Building, s_Next = 1;

		static SceneManager() => Reset();

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
			s_Scenes[DontDestroyOnLoadHandle] = new SceneInfo { name = "DontDestroyOnLoad", loaded = true };
			s_Active = s_Next++;
			s_Scenes[s_Active] = new SceneInfo { name = "Untitled", loaded = true };
			s_Building = 0;
		}

		internal static SceneInfo Info(int handle) => s_Scenes.TryGetValue(handle, out var info) ? info : null;
		internal static int HandleForNewObjects() => s_Building != 0 ? s_Building : s_Active;

		public static Scene GetActiveScene() => new Scene(s_Active);
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || scene.m_Handle == DontDestroyOnLoadHandle) return false;
			var old = GetActiveScene();
			s_Active = scene.m_Handle;
			if (old != scene) activeSceneChanged?.Invoke(old, scene);
			return true;
		}
		public static Scene GetSceneByName(string name) =>
			new Scene(s_Scenes.FirstOrDefault(p => p.Key != DontDestroyOnLoadHandle && p.Value.name == name).Key);

		/// <summary>
		/// Builds the scene and runs the load callbacks before returning, whereas Unity's LoadScene
		/// finishes only in the next frame; in Single mode the other scenes' objects are also
		/// destroyed at once.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!Builders.ContainsKey(sceneName)) { NotFound(sceneName); return null; }
			var op = new AsyncOperation();
			s_Pending.Add((op, sceneName, mode));
			return op;
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded) return null;
			var op = new AsyncOperation();
			// The scene's root objects are destroyed and sceneUnloaded fires before this returns,
			// and only the operation's completion waits for ProcessPending, whereas Unity unloads
			// over later frames.
			Unload(scene.m_Handle);
			s_Pending.Add((op, null, default));
			return op;
		}

		internal static void ProcessPending()
		{
			var pending = s_Pending.ToList();
			s_Pending.Clear();
			foreach (var p in pending)
			{
				if (p.name != null) Load(p.name, p.mode);
				p.op.Complete();
			}
		}

		static void NotFound(string sceneName) =>
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: scene not found (no builder registered in SceneManager.Builders).");

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (!Builders.TryGetValue(sceneName, out var build)) { NotFound(sceneName); return; }
			if (mode == LoadSceneMode.Single)
				foreach (var h in s_Scenes.Where(p => p.Key != DontDestroyOnLoadHandle).Select(p => p.Key).ToList()) Unload(h);
			int handle = s_Next++;
			var info = new SceneInfo { name = sceneName, buildIndex = Builders.Keys.ToList().IndexOf(sceneName) };
			s_Scenes[handle] = info;
			int outer = s_Building;
			s_Building = handle;
			EngineHost.Suspend(true);
			try { build(); }
			catch (Exception e) { EngineHost.Exceptions.Add(e); Debug.LogException(e); }
			finally { s_Building = outer; EngineHost.Suspend(false); }
			info.loaded = true;
			var scene = new Scene(handle);
			foreach (var root in scene.GetRootGameObjects()) EngineHost.RefreshHierarchy(root);
			if (mode == LoadSceneMode.Single || !GetActiveScene().isLoaded) SetActiveScene(scene);
			sceneLoaded?.Invoke(scene, mode);
			EngineHost.Broadcast("OnLevelWasLoaded", info.buildIndex);
		}

		static void Unload(int handle)
		{
			foreach (var root in new Scene(handle).GetRootGameObjects()) EngineHost.DestroyNow(root);
			if (s_Active == handle) s_Active = 0;
			sceneUnloaded?.Invoke(new Scene(handle));
			s_Scenes.Remove(handle);
		}
	}
}
