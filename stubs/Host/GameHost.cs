// The start (stand-in for the Unity player, not served here): builds the ProjectContext from the game's
// installers, the scenes the game loads (a table of root components and named objects, since the Unity scenes
// are not in this repository), runs frames at 1024x768 with a fixed time step and feeds input from commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.Host
{
	public static partial class GameHost
	{
		public const string ProfileScene = "ProfileContext";
		const string GUITexture = "TalreLin.LegacyGUIElements.GUITexture";
		const string GUIText = "TalreLin.LegacyGUIElements.GUIText";
		static readonly Assembly Game = Assembly.Load("TalreLinAlgebra");
		// uGUI buttons have no layout here: the host gives each active one a rect, in a column, so a click can reach it.
		public static readonly Dictionary<Button, Rect> ButtonRects = new Dictionary<Button, Rect>();

		// Root components of each scene the game loads, by full type name; named objects the scene code looks up.
		static readonly Dictionary<string, (string[] components, string[] objects)> Scenes = new Dictionary<string, (string[], string[])>
		{
			["Intro"] = (new[] { "TalreLin.Algebra.Menus.Intro.IntroMenu" }, new[] { "Fond:" + GUITexture, "ButQuit:" + GUITexture + "@944,10,64,64", "ButEditor:" + GUITexture + "@784,10,64,64", "ButWeb:" + GUITexture + "@864,10,64,64", "PlaneCacheY", "Island1:" + GUITexture + "@32,300,160,120", "Island2:" + GUITexture + "@232,340,160,120", "Island3:" + GUITexture + "@432,300,160,120", "Island4:" + GUITexture + "@632,340,160,120", "Island5:" + GUITexture + "@832,300,160,120" }),
			["IntroLevel1"] = (new[] { "TalreLin.Algebra.Menus.Intro.IntroLevel1Menu" }, new[] { "images", "images/Background:" + GUITexture, "images/BoxEyes:" + GUITexture, "images/Halo:" + GUITexture, "images/FadeToBlack:" + GUITexture, "Forest:" + GUITexture }),
			["ScMenuChap"] = (new[] { "TalreLin.Algebra.Menus.Levels.ScMenuChap" }, new[] { "Fond" }),
			["ScMenuLevel"] = (new[] { "TalreLin.Algebra.Menus.Levels.ScMenuLevel2" }, new[] { "Fond:" + GUITexture + "@-512,-384,1024,768" }),
			["ScMenuChapPractice"] = (new[] { "TalreLin.Algebra.Menus.Levels.ScMenuChapPractice" }, new[] { "Fond" }),
			["ScMenuLevelPractice"] = (new[] { "TalreLin.Algebra.Menus.Levels.ScMenuLevelPractice" }, new[] { "Fondall:" + GUITexture + "@0,0,1024,768" }),
			["MathPlay"] = (new[] { "TalreLin.Algebra.Menus.Levels.ScPlayableSelection" }, new[] { "Fond:" + GUITexture, "FondFade:" + GUITexture, "ButOK:" + GUITexture, "ButReplay:" + GUITexture, "ParticleCaisseAll", "ParticleCaisseSeule:UnityEngine.ParticleSystem" }),
			["ScOption"] = (new[] { "TalreLin.Algebra.Menus.Options.OptionMenu" }, new[] { "LanguageTxt", "LanguageVal", "LevelDesignTxt", "LevelDesignVal", "LevelDesignVal2", "OptionTutoTxt", "OptionTutoVal", "MusicTxt", "SoundTxt", "MusicVal", "SoundVal", "EditorModeTxt", "EditorModeVal" }.Select(n => n + ":" + GUIText).Concat(new[] { "Background@0,0,1024,768", "MusicMinus@380,182,48,48", "MusicPlus@560,182,48,48", "SoundMinus@380,67,48,48", "SoundPlus@560,67,48,48" }.Select(n => n.Replace("@", ":" + GUITexture + "@"))).ToArray()),
			["ScAbout"] = (new[] { "TalreLin.Algebra.Menus.About.AboutMenu" }, new[] { "Background@0,0,1024,768", "Privacy@60,560,240,60", "Credits@60,460,240,60", "EULA@60,360,240,60", "DBA@60,260,240,60", "VALROVIA@60,160,240,60", "Version@780,20,220,40" }.Select(n => n.Replace("@", ":" + GUITexture + "@")).ToArray()),
			["ScVictory"] = (new[] { "TalreLin.Algebra.Menus.Victory.ScWin1" }, new[] { "Halo:" + GUITexture, "Dragon:" + GUITexture }),
			["ScVictoryAll"] = (new[] { "TalreLin.Algebra.Menus.Victory.ScWinAll" }, new[] { "Fond", "Halo:" + GUITexture }),
			["ScTest2"] = (new[] { "TalreLin.Algebra.Menus.Tests.ScTest2" }, new string[0]),
			["ScTest"] = (new[] { "TalreLin.Algebra.Menus.Tests.ScTest" }, new string[0]),   // a developer scene named by no code: after its class
		};

		// Prefabs the game loads from Resources: their named children, as for scenes.
		static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
		{
			["Anims/FxBox/FxBoxPrefab"] = new[] { "FxBoxPrefab:TalreLin.Algebra.Fx.FxBox" },
			["Anims/FxBoxTrail/FxBoxTrailPrefab"] = new[] { "FxBoxTrailPrefab:TalreLin.Algebra.Fx.FxBoxTrail:UnityEngine.MeshFilter" },
			["Prefab/MenuWin"] = new[] { "EtoileM1_1@480,420,64,64", "EtoileM2_1@440,420,64,64", "EtoileM2_2@520,420,64,64", "EtoileM3_1@400,420,64,64", "EtoileM3_2@480,440,64,64", "EtoileM3_3@560,420,64,64", "ButPlay@462,140,100,100", "BetterThanBest@700,520,128,64", "Medal1@432,280,160,160", "Medal2@432,280,160,160", "Medal3@432,280,160,160", "VictoryHaloOpen@312,184,400,400" }.Select(n => n.Replace("@", ":" + GUITexture + "@")).ToArray(),
		};

		public static string Layer { get; private set; }
		public static readonly List<string> LoadedScenes = new List<string>();
		/// <summary>Every scene loaded since the start, in order (the start line prints them).</summary>
		public static readonly List<string> SceneLoads = new List<string>();

		/// <summary>Starts the game: ProjectContext with the app installer, the profile context, then Intro as its child.
		/// The family back end keeps its profile copies in backendDir (by default DIR/backend).</summary>
		public static void Start(string dataDir, string layer = "Default", int width = 1024, int height = 768, string backendDir = null)
		{
			EngineHost.Reset();
			FamilyBackend.ProfileStorage.Folder = Path.GetFullPath(backendDir ?? Path.Combine(dataDir, "backend"));
			FreshStatics();
			ButtonRects.Clear();
			Layer = layer;
			Directory.CreateDirectory(dataDir);
			EngineHost.PersistentDataPath = Path.GetFullPath(dataDir);
			EngineHost.SetScreen(width, height);
			RegisterScenes();
			LoadedScenes.Clear();
			SceneLoads.Clear();
			SceneManager.sceneLoaded -= OnLoaded;
			SceneManager.sceneLoaded += OnLoaded;
			SceneManager.sceneUnloaded -= OnUnloaded;
			SceneManager.sceneUnloaded += OnUnloaded;
			ProjectContext.DefaultInstallers.Clear();
			var appInstaller = (ScriptableObjectInstaller)ScriptableObject.CreateInstance(T("TalreLin.Algebra.App.Installers.AppContextScriptableInstaller"));
			Fill(appInstaller);
			var layerField = appInstaller.GetType().GetField("serviceLayer", BindingFlags.Instance | BindingFlags.NonPublic);
			layerField.SetValue(appInstaller, Enum.Parse(layerField.FieldType, layer));
			ProjectContext.DefaultInstallers.Add(ScriptableObject.CreateInstance<SceneContextLoaderInstaller>());
			ProjectContext.DefaultInstallers.Add(appInstaller);
			if (layer != "Default")
			{
				FamilyHost.Start(layer, appInstaller);
				return;
			}
			// Offline too the profile is played in a session, which the account commands reload.
			var sessions = new ProfileSessionManager(async profile => await (await ProjectContext.Instance.Container.Resolve<ISceneContextLoader>()
				.LoadSceneAsync(ProfileScene, LoadSceneMode.Single, LoadSceneRelationship.None)).LoadSceneAsync("Intro", LoadSceneMode.Single, LoadSceneRelationship.Child));
			ProjectContext.DefaultInstallers.Insert(0, new FamilyHost.Bindings(container => container.BindInterfacesTo<ProfileSessionManager>().FromInstance(sessions)));
			Run(() => sessions.Play(FamilyHost.Profile));
		}

		/// <summary>Runs frames until the task ends (at most the given seconds of game time).</summary>
		public static void Run(Func<UniTask> work, float seconds = 10f)
		{
			bool done = false;
			Exception error = null;
			async UniTask Guard() { try { await work(); } catch (Exception e) { error = e; } finally { done = true; } }
			Guard().Forget();
			for (int i = 0; !done && i < seconds / EngineHost.FrameStep; i++)
				EngineHost.Frame();
			if (error != null)
				throw error;
		}

		static void OnLoaded(Scene scene, LoadSceneMode mode)
		{
			LoadedScenes.Add(scene.name);
			SceneLoads.Add(scene.name);
		}

		static void OnUnloaded(Scene scene) => LoadedScenes.Remove(scene.name);

		static Type T(string name) => Game.GetType(name) ?? typeof(Object).Assembly.GetType(name) ?? throw new InvalidOperationException("the build holds no class " + name);

		static void RegisterScenes()
		{
			SceneManager.Builders.Clear();
			SceneManager.Builders[ProfileScene] = () =>
			{
				var context = new GameObject("SceneContext").AddComponent<SceneContext>();
				context.ContractNames.Add("Profile");
				context.NormalInstallers.Add(new FamilyHost.PlayedProfileInstaller());
				context.Installers.Add((MonoInstaller)new GameObject("ProfileContext").AddComponent(T("TalreLin.Algebra.App.ProfileContext")));
			};
			foreach (var prefab in Prefabs)
				EngineHost.Assets[prefab.Key] = () =>
				{
					var name = prefab.Key.Substring(prefab.Key.LastIndexOf('/') + 1);
					var made = MakeObjects(prefab.Value);
					if (made.Count == 1 && made[0].name == name)
						return made[0];  // listed under its own name: the prefab's root with its components
					var root = new GameObject(name);
					foreach (var go in made)
						go.transform.SetParent(root.transform);
					return root;
				};
			// The win menu's pictures stay hidden while the level is played; WinMenuWin3 shows them.
			var menuWin = EngineHost.Assets["Prefab/MenuWin"];
			EngineHost.Assets["Prefab/MenuWin"] = () =>
			{
				var go = (GameObject)menuWin();
				foreach (var picture in go.GetComponentsInChildren<TalreLin.LegacyGUIElements.GUITexture>(true))
					picture.enabled = false;
				return go;
			};
			foreach (var scene in Scenes)
			{
				SceneManager.Builders[scene.Key] = () =>
				{
					var context = new GameObject("SceneContext").AddComponent<SceneContext>();
					context.ParentContractNames.Add("Profile");
					var camera = new GameObject("Main Camera").AddComponent<Camera>();
					camera.orthographic = true;
					camera.orthographicSize = 384;
					Add(new GameObject("FontManager"), T("TalreLin.Algebra.App.FontManager"));
					Add(new GameObject("AudioManager"), T("TalreLin.Algebra.Audio.AudioManager"));
					MakeObjects(scene.Value.objects);
					foreach (var component in scene.Value.components)
					{
						var type = Game.GetType(component);
						if (type == null)
						{
							Debug.LogError("scene " + scene.Key + ": the build holds no class " + component);
							continue;
						}
						Add(new GameObject(type.Name), type);
					}
					if (Layouts.TryGetValue(scene.Key, out var layout))
						layout();
				};
			}
		}

		// Named objects ("Name:Component:..."; "Parent/Child" for a child of an object listed before it; "...@x,y,w,h"
		// for the pixel inset of a GUITexture, bottom-left screen pixels, scale 0 as the editor makes a GUI Texture).
		static List<GameObject> MakeObjects(string[] objects)
		{
			var made = new Dictionary<string, GameObject>();
			foreach (var named in objects)
			{
				var inset = named.Split('@');
				var parts = inset[0].Split(':');
				int slash = parts[0].LastIndexOf('/');
				var go = made[parts[0]] = Object3D(parts[0].Substring(slash + 1));
				if (slash > 0)
					go.transform.SetParent(made[parts[0].Substring(0, slash)].transform);
				foreach (var component in parts.Skip(1))
					Add(go, T(component));
				if (inset.Length > 1)
				{
					var v = inset[1].Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					go.transform.localScale = new Vector3(0, 0, 1);
					T(GUITexture).GetField("pixelInset").SetValue(go.GetComponent(T(GUITexture)), new Rect(v[0], v[1], v[2], v[3]));
				}
			}
			return made.Values.Where(go => go.transform.parent == null).ToList();
		}

		// A scene object as the editor makes it: with a renderer (and, for the game's own behaviours, a collider).
		static GameObject Object3D(string name, Type type = null)
		{
			var go = new GameObject(name);
			if (type == null || !typeof(Renderer).IsAssignableFrom(type))
				go.AddComponent<MeshRenderer>();
			if (type != null && type.Assembly == Game)
				go.AddComponent<BoxCollider>();
			return go;
		}

		static Component Add(GameObject go, Type type)
		{
			var component = go.AddComponent(type);
			Fill(component);
			return component;
		}

		/// <summary>
		/// Fills what the missing scene would have serialized, as Unity's loader does: strings empty, lists and
		/// serializable classes created, art and assets as blank placeholders, referenced components on objects of
		/// their own.
		/// </summary>
		public static void Fill(object target, int depth = 0)
		{
			for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
						continue;
					var value = field.GetValue(target);
					var ft = field.FieldType;
					if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && value is Array array)
					{
						for (int i = 0; i < array.Length; i++)
							if (array.GetValue(i) == null || (array.GetValue(i) is Object o && !o))
								array.SetValue(Placeholder(ft.GetElementType(), field.Name + i, depth), i);
						continue;
					}
					if (value != null && !(value is Object uo && !uo))
						continue;
					if (ft == typeof(string)) field.SetValue(target, "");
					else if (ft.IsArray) field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(ft));
					else if (typeof(Object).IsAssignableFrom(ft)) field.SetValue(target, Placeholder(ft, field.Name, depth));
					else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth < 3)
					{
						var inner = Activator.CreateInstance(ft);
						Fill(inner, depth + 1);
						field.SetValue(target, inner);
					}
				}
			}
		}

		static Object Placeholder(Type type, string name, int depth)
		{
			if (type.IsAbstract && !typeof(Texture).IsAssignableFrom(type))
				return null;
			if (type == typeof(GameObject))
				return new GameObject(name);
			// A Transform field refers to the scene object of its name (e.g. a parent of named images), if there is one.
			if (type == typeof(Transform))
				return GameObject.Find(name)?.transform;
			if (typeof(Component).IsAssignableFrom(type))
				return depth < 2 && type != typeof(Component) && type != typeof(Transform) ? (Object)AddDeep(Object3D(name, type), type, depth + 1) : null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = ScriptableObject.CreateInstance(type);
				so.name = name;
				if (type.Assembly == Game) Fill(so, depth + 1);
				if (so is GUISkin skin) skin.font = new Font { name = name };
				return so;
			}
			var asset = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
			asset.name = name;
			return asset;
		}

		static Component AddDeep(GameObject go, Type type, int depth)
		{
			var component = go.AddComponent(type);
			if (type.Assembly == Game) Fill(component, depth);
			return component;
		}

		// ---- input commands (screen coordinates: pixels, top-left origin, as the screen listing prints them) ----

		static float Y(float y) => Screen.height - y;

		public static void Wait(float seconds)
		{
			for (float t = 0; t < seconds; t += EngineHost.FrameStep)
				EngineHost.Frame();
		}

		public static void Click(float x, float y)
		{
			EngineHost.SetMouse(x, Y(y), false);
			EngineHost.Frame();
			EngineHost.SetMouse(x, Y(y), true);
			EngineHost.Frame();
			EngineHost.SetMouse(x, Y(y), false);
			var button = VisibleButtons().FirstOrDefault(b => b.rect.Contains(new Vector2(x, y))).button;
			EngineHost.Frame();
			button?.onClick.Invoke();
			FamilyScreens.Click(x, y);
			EngineHost.Frame();
		}

		/// <summary>A finger drag: press, move over half a second, release.</summary>
		public static void Drag(float x1, float y1, float x2, float y2, int steps = 30)
		{
			EngineHost.SetMouse(x1, Y(y1), false);
			EngineHost.Frame();
			for (int i = 0; i <= steps; i++)
			{
				EngineHost.SetMouse(x1 + (x2 - x1) * i / steps, Y(y1 + (y2 - y1) * i / steps), true);
				EngineHost.Frame();
			}
			EngineHost.SetMouse(x2, Y(y2), false);
			EngineHost.Frame();
		}

		/// <summary>A press held in place for the given seconds, then released.</summary>
		public static void Hold(float x, float y, float seconds)
		{
			EngineHost.SetMouse(x, Y(y), true);
			Wait(seconds);
			EngineHost.SetMouse(x, Y(y), false);
			EngineHost.Frame();
		}

		public static void Key(KeyCode key)
		{
			EngineHost.PressKey(key);
			EngineHost.Frame();
		}

		public static IEnumerable<(Button button, Rect rect)> VisibleButtons()
		{
			int i = 0;
			foreach (var b in Object.FindObjectsOfType<Button>().Where(b => b.gameObject.activeInHierarchy))
			{
				if (!ButtonRects.TryGetValue(b, out var r))
					ButtonRects[b] = r = new Rect(412, 420 + 80 * i, 200, 60);
				i++;
				yield return (b, r);
			}
		}

		/// <summary>What the current frame holds: scenes, the IMGUI calls of the last frame, uGUI buttons and texts.</summary>
		public static string ScreenText()
		{
			var lines = new List<string> { "scenes: " + string.Join(", ", LoadedScenes) };
			lines.AddRange(GUI.Drawn.Select(d => "  " + d));
			lines.AddRange(FamilyScreens.Lines());
			foreach (var (button, rect) in VisibleButtons())
			{
				var label = button.GetComponentInChildren<Text>();
				lines.Add("  UIButton " + rect + " \"" + (label != null ? label.text : button.name) + "\"");
			}
			lines.AddRange(Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => "  UIText \"" + t.text + "\""));
			var guiTexture = T(GUITexture);
			foreach (Behaviour g in Object.FindObjectsOfType(guiTexture))
				if (g.enabled && g.gameObject.activeInHierarchy)
				{
					var r = (Rect)guiTexture.GetMethod("GetScreenRect").Invoke(g, null);  // bottom-left origin: listed top-left like the rest
					lines.Add("  GUITexture " + new Rect(r.x, Screen.height - r.yMax, r.width, r.height) + " " + g.name + " [" + (guiTexture.GetField("texture").GetValue(g) as Object)?.name + "]");
				}
			lines.AddRange(Object.FindObjectsOfType<TextMesh>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => "  TextMesh \"" + t.text + "\""));
			return string.Join(Environment.NewLine, lines);
		}
	}
}
