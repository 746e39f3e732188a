// Stand-in for UnityEngine.Time, Input (+Touch, TouchPhase, KeyCode), Screen, Application (+RuntimePlatform,
// SystemLanguage), SystemInfo, Debug, ScreenCapture and LayerMask (Unity engine, not served here): values kept and
// fed by EngineHost (Engine.cs); URL opening, quitting and screenshots are only logged and recorded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			time = fixedTime = unscaledTime = realtimeSinceStartup = 0f;
			deltaTime = unscaledDeltaTime = EngineHost.FrameStep;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, D = 100, L = 108, R = 114 }

	public static class Input
	{
		internal sealed class State { public readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>(); }
		internal static readonly State s_Buttons = new State(), s_Keys = new State();
		internal static readonly HashSet<int> s_Pressed = new HashSet<int>();
		internal static Vector3 s_Mouse;
		internal static Touch[] s_Touches = new Touch[0];
		internal static float s_Scroll;

		internal static void Set(State s, int code, bool on)
		{
			if (on == s.held.Contains(code)) return;
			if (on) { s.held.Add(code); s.down.Add(code); }
			else { s.held.Remove(code); s.up.Add(code); }
		}

		internal static void EndFrame()
		{
			foreach (var s in new[] { s_Buttons, s_Keys }) { s.down.Clear(); s.up.Clear(); }
			foreach (var k in s_Pressed) Set(s_Keys, k, false);
			s_Pressed.Clear();
			s_Touches = new Touch[0];
			s_Scroll = 0f;
		}

		internal static void Reset()
		{
			EndFrame();
			s_Buttons.held.Clear();
			s_Keys.held.Clear();
			s_Keys.up.Clear();
			s_Mouse = default;
		}

		public static Vector3 mousePosition => s_Mouse;
		public static bool GetMouseButtonDown(int button) => s_Buttons.down.Contains(button);
		public static bool GetMouseButtonUp(int button) => s_Buttons.up.Contains(button);
		/// <summary>
		/// Only "Fire1" is recognised, read as mouse button 0; any other name gives false, where
		/// Unity reads the buttons from the project's input settings.
		/// </summary>
		public static bool GetButton(string buttonName) => buttonName == "Fire1" && s_Buttons.held.Contains(0);
		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && GetMouseButtonDown(0);
		public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && GetMouseButtonUp(0);
		/// <summary>
		/// Only "Mouse ScrollWheel" has a value (the scroll fed for this frame); every other axis
		/// reads 0 rather than Unity's configured axes.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
		public static bool GetKeyDown(KeyCode key) => s_Keys.down.Contains((int)key);
		public static bool anyKey => s_Keys.held.Count > 0 || s_Buttons.held.Count > 0;
		public static Touch[] touches => (Touch[])s_Touches.Clone();
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, tvOS = 31 }

	public enum SystemLanguage
	{
		Basque = 2, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Finnish = 13, French = 14,
		German = 15, Hungarian = 18, Italian = 21, Japanese = 22, Korean = 23, Lithuanian = 25, Norwegian = 26, Polish = 27,
		Portuguese = 28, Russian = 30, SerboCroatian = 31, Spanish = 34, Swedish = 35, Turkish = 37, Ukrainian = 38
	}

	public static class Application
	{
		internal static string s_AbsoluteURL = "";
		/// <summary>
		/// Always Android, whatever the machine, where Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static string dataPath => EngineHost.DataPath;
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		public static string identifier => EngineHost.Identifier;
		public static string version => EngineHost.Version;
		public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;
		public static string absoluteURL => s_AbsoluteURL;
		[Obsolete] public static string loadedLevelName => SceneManager.GetActiveScene().name;
		public static event Action<string> deepLinkActivated;
		internal static void RaiseDeepLink(string url) => deepLinkActivated?.Invoke(url);

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL (not performed): " + url);
			EngineHost.OpenedUrls.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit (not performed)");
			EngineHost.QuitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in device";
	}

	public static class ScreenCapture
	{
		/// <summary>
		/// Only logs the name; no image file is written, unlike Unity.
		/// </summary>
		public static void CaptureScreenshot(string filename) => Debug.Log("ScreenCapture.CaptureScreenshot (not performed): " + filename);
	}

	public struct LayerMask
	{
		// The project's own layers (from its settings, not here) take the free user slots 8..31 as first asked for.
		static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		/// <summary>
		/// A name not yet listed takes the next slot while fewer than 32 exist, where Unity gives
		/// -1 for an undefined layer; an empty name, or a full list, gives -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			int i = s_Layers.IndexOf(layerName);
			if (i < 0 && s_Layers.Count < 32 && !string.IsNullOrEmpty(layerName)) { s_Layers.Add(layerName); i = s_Layers.Count - 1; }
			return i;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
	}
}
