/*
 * Base behaviour for menu screens. It holds the injected services, builds the shared back and
 * options buttons through the ButtonManager singleton, and sends every scene change through
 * LoadScene or LoadSceneAsync. Awake does nothing until injection has filled the fields; after
 * that, InternalAwake loads the options texture and places its rect. Subclasses call
 * InternalUpdate each frame, which updates buttons and debug tools and turns Escape into a back
 * click. Once a load starts, isLeavingScene blocks further clicks and GUI, and a faded load waits
 * for the fade to finish before loading the scene as a sibling context.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Transitions;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.AccountServices.Storage;
using TalreLin.LegacyGUIElements;
using TalreLin.Views.Spinners;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Zenject;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus
{
	public class Menu : MonoBehaviour
	{
		[Inject] 
		protected DataStorageManager dataStorageManager;
		
		[Inject] 
		protected AppStatusManager appStatusManager;
		
		[Inject] 
		protected ProgressionManager progressionManager;
		
		[Inject] 
		protected ChapterManager chapterManager;
		
		[Inject] 
		protected LevelBank levelBank;
		
		[Inject] 
		protected GamingStatsManager gamingStatsManager;

		[Inject]
		protected ISceneContextLoader sceneContextLoader;
	
		[Inject] 
		private IAppContextServiceLayer appContextServiceLayer;

		protected ProfileContext profileContext;

		protected readonly Logger logger;

		protected Menu()
		{
			// The logger is keyed by the runtime type, so each subclass logs under its own type
			// and not under Menu.
			logger = LogManager.getLogger(GetType(), Level.Error);
		}

		//---------- DB Buttons
		protected bool isLeavingScene; // stop interaction if currently loading new scene
		
		protected DBButton replayLevelButton;
		protected DBButton undoMoveButton;
		protected DBButton backButton;
		protected DBButton optionsButton;

		protected Texture2D m_TexBackButtonUp;
		protected Texture2D m_TexBackButtonDown;

		public Texture2D m_TexReplayButtonUp;
		public Texture2D m_TexReplayButtonDown;
		public Texture2D m_TexUndoButtonUp;
		public Texture2D m_TexUndoButtonDown;
		public Texture2D m_TexHintButton;
		public Texture2D m_TexReportBugButton;
		public Texture2D m_TexOptionButtonUp;
		public Texture2D m_TexOptionButtonDown;

		public Rect m_RButtonReplay = new Rect(0, 0, 0, 0);
		public Rect m_RButtonUndo = new Rect(0, 0, 0, 0);
		public Rect m_RButtonOption = new Rect(0, 0, 0, 0);
		public Rect m_RButtonHint = new Rect(0, 0, 0, 0);
		
		private string sceneToLoadBack;

		/// <summary>
		/// Static, so it persists across menu instances. An empty string means unset, and it is
		/// used only when BackButtonReturnsWhereItBelongs returns true.
		/// </summary>
		protected static string sceneToLoadBackOnReturn = "";

		/// <summary>
		/// Shared by all menus. LoadScene creates it lazily on the first faded load and marks it
		/// DontDestroyOnLoad, so later loads reuse it.
		/// </summary>
		private static GameObject fader = null;
		private static FadeInOutTransitioner fadeInOutTransitioner = null;
		[FormerlySerializedAs("m_CamPopup")]
		public Camera popupCamera;

		public virtual void Awake()
		{
			// ensuring the method still functions if called directly in the game
			if (appStatusManager == null)
			{
				// A null appStatusManager is taken to mean injection has not run yet. Whoever
				// instantiates the component must call Awake again after injecting.
				Debug.LogWarning("Awake called before injection, call awake manually after instantiate component");
				return;
			}

			profileContext = ProfileContext.Instance;

			InternalAwake();
		}

		protected virtual void InternalOnDisable()
		{
		}

		private void OnDisable()
		{
			InternalOnDisable();
		}
		
		protected virtual void InternalAwake()
		{
			isLeavingScene = false;

			m_TexOptionButtonUp = (Texture2D) Resources.Load(@"Images/IntroDB2/btnOptions");
			// Both states use the same texture, so the options button shows no pressed look.
			m_TexOptionButtonDown = (Texture2D) Resources.Load(@"Images/IntroDB2/btnOptions");
			
			// Places the button 15 units from the left and bottom edges in iPad coordinates before
			// scaling. For example, with IpadScreen.y of 768 and a texture 64 high, y is 768 - 64
			// - 15 = 689.
			m_RButtonOption = GUIUtility.AdaptToScreenRect(new Rect(15, (GUIUtility.IpadScreen.y - m_TexOptionButtonUp.height) - 15, m_TexOptionButtonUp.width,
				m_TexOptionButtonUp.height));
		}

		protected static GameObject FindAndAdaptToScreenRect(string name, bool keepRatio = false)
		{
			// Returns null when no object has that name; otherwise it rescales any GUITexture
			// inset in place.
			GameObject go = GameObject.Find(name);
			if (go == null)
				return go;

			GUITexture tex = go.GetComponent<GUITexture>();
			if (tex != null)
			{
				tex.pixelInset = keepRatio ? GUIUtility.AdaptToScreenRectKeepRatio(tex.pixelInset) : GUIUtility.AdaptToScreenRect(tex.pixelInset);
			}

			return go;
		}

		protected virtual void OnButtonBackButtonClicked()
		{
			if (isLeavingScene)
				return;


			// The static return scene wins only when it is set and the subclass opts in; otherwise
			// the target given to CreateBackButton is used.
			if (sceneToLoadBackOnReturn != "" && BackButtonReturnsWhereItBelongs())
			{
				LoadScene(sceneToLoadBackOnReturn);
			}
			else
			{
				LoadScene(sceneToLoadBack);
			}

			// The sound plays after LoadScene, which has already set isLeavingScene, so a second
			// click returns early.
			PlayClickButtonSound();
		}

		protected void CreateBackButton(string sceneToLoad)
		{
			m_TexBackButtonUp = (Texture2D) Resources.Load(@"Images/HUD/MenuBtnU");
			m_TexBackButtonDown = (Texture2D) Resources.Load(@"Images/HUD/MenuBtnD");
			var width = m_TexBackButtonUp.width;
			var height = m_TexBackButtonUp.height;
			if (appStatusManager.screen == AppStatusManager.Screen.Small)
			{
				// Small screens get 1.5x buttons, and the int cast truncates: a width of 65
				// becomes 97 rather than 97.5.
				width = (int) (width * 1.5);
				height = (int) (height * 1.5);
			}

			// Stored even when the button already exists, so a reused button still goes back to
			// this menu's target.
			sceneToLoadBack = sceneToLoad;

			// Create button if it is not already existent
			if (ButtonManager.Instance.GetButton("Back") == null)
			{
				var btPos = new Vector2(0, 0);
				var btSize = new Vector2(width, height);
				backButton = new DBButton("Back", btPos, btSize, m_TexBackButtonUp, null, m_TexBackButtonDown)
				{
					m_BtPixelInset = new Vector2(btSize.x / 2.0f, btSize.y / 2.0f)
				};
				backButton.InputUp += OnButtonBackButtonClicked;
				ButtonManager.Instance.AddButton(backButton);
			}
			else
			{
				backButton = ButtonManager.Instance.GetButton("Back");
				// Removing before adding keeps this instance subscribed only once, even if
				// CreateBackButton runs more than once.
				backButton.InputUp -= OnButtonBackButtonClicked;
				backButton.InputUp += OnButtonBackButtonClicked;
			}
		}

		protected void CreateOptionsButton()
		{
			// If the options button already exists, no handler is attached here, unlike the back
			// button.
			if (appContextServiceLayer.CanShowOptionsMenu())
			{
				// Create button if it is not already existent
				if (ButtonManager.Instance.GetButton("Options") == null)
				{
					var btPos = new Vector2(0, 1);
					// Relies on InternalAwake having loaded m_TexOptionButtonUp; calling this
					// before that throws a null reference.
					var btSize = new Vector2(m_TexOptionButtonUp.width, m_TexOptionButtonUp.height);

					optionsButton = new DBButton("Options", btPos, btSize, m_TexOptionButtonUp, null, m_TexOptionButtonDown)
					{
						m_BtPixelInset = new Vector2(btSize.x / 2.0f + 15, -btSize.y / 2.0f - 15)
					};
					optionsButton.InputUp += OnOptionButtonBtnClicked;
					ButtonManager.Instance.AddButton(optionsButton);
				}
			}
		}

		protected void DrawHintButton()
		{
			if (m_TexHintButton != null)
			{
				GUI.DrawTexture(m_RButtonHint, m_TexHintButton);
			}
		}

		protected virtual void OnOptionButtonBtnClicked()
		{
			PlayClickButtonSound();

			LoadScene("ScOption", true);
		}

		protected bool IsUserTriggersBack()
		{
			var retValue = Input.GetKeyDown(KeyCode.Escape);
			return retValue;
		}

		protected virtual bool BackButtonReturnsWhereItBelongs()
		{
			return false;
		}
		
		/// <summary>
		/// Returns true when the caller should skip the rest of its input handling for this frame.
		/// </summary>
		protected virtual bool HandleOnScBackButton()
		{
			if (isLeavingScene)
				return true;

			if (IsUserTriggersBack())
			{
				OnButtonBackButtonClicked();
				return true;
			}

			return false;
		}

		public static void PlayClickButtonSound()
		{
			AudioManager.PlayClip2D("Sons/SndEff_click_sound");
		}

		protected static void SetDefaultFadeTexture()
		{
			if (fader != null)
				fader.GetComponent<FadeInOutTransitioner>().SetDefaultTexture();
		}

		protected void LoadScene(string scene, bool doFading = true, bool fastFading = false, Texture2D fadeTexture = null)
		{
			// Only warns, so a second load still goes ahead and restarts the fade.
			if (isLeavingScene)
				Debug.LogWarning("Trying to load scene " + scene + " while leaving scene");

			isLeavingScene = true;

			if (doFading)
			{
				if (fader == null)
				{
					fader = new GameObject("FaderGO");
					fadeInOutTransitioner = fader.AddComponent<FadeInOutTransitioner>();
					fadeInOutTransitioner.SetDefaultTexture();
					// Keeping the fader across scene loads lets the fade overlay outlive the scene
					// that started it.
					GameObject.DontDestroyOnLoad(fader);
				}

				fadeInOutTransitioner.SetFastFading(fastFading);
				if (fadeTexture != null)
					fadeInOutTransitioner.SetTexture(fadeTexture);

				// FadeOut clears all buttons and their cache first, so old buttons cannot be
				// pressed during the transition.
				FadeOut();

				try
				{
					// Only exceptions raised while the coroutine is being started are caught here;
					// failures after its first yield surface inside the coroutine.
					StartCoroutine(LoadSceneAfterFading(scene));
				}
				catch (System.Exception e)
				{
					Debug.Log("exception : " + e);
					logger.Error("Failure to load level: {0}", scene, e);
				}
			}
			else
			{
				// Without fading, buttons are not cleared and the load starts right away.
				StartCoroutine(InternalLoadScene(scene));
			}
		}

		private bool IsFadeComplete()
		{
			try
			{
				if (fader == null)
					logger.Error("Null fader");
				if (fadeInOutTransitioner == null)
					logger.Error("Null fadeInOutTexture");
				// Any exception yields false, so LoadSceneAfterFading keeps polling instead of
				// loading.
				return fadeInOutTransitioner.IsFadeCompleted();
			}
			catch (Exception e)
			{
				logger.Error("Failure to load level: {0}", e);
				return false;
			}
		}
		
		private IEnumerator LoadSceneAfterFading(string scene)
		{
			// Polls every 50 ms; the scene loads only after the transitioner reports the fade as
			// complete.
			while (!IsFadeComplete())
				yield return new WaitForSeconds(0.05f);

			yield return InternalLoadScene(scene);
		}
		
		private IEnumerator InternalLoadScene(string scene)
		{
			logger.Debug("Loading scene: {0}", scene);

			// ToCoroutine turns the UniTask into an IEnumerator so it can be yielded from
			// LoadSceneAfterFading or passed to StartCoroutine.
			return sceneContextLoader
				.LoadSceneAsync(scene, sceneRelationship: LoadSceneRelationship.Sibling)
				.ToCoroutine();
		}

		private static void FadeOut()
		{
			ButtonManager.Instance.ClearAllButtons();
			ButtonManager.Instance.ClearCache();
			fadeInOutTransitioner.FadeOut();
		}

		/// <summary>
		/// Blocks input like LoadScene does but skips fading and button clearing; the caller awaits
		/// the returned task.
		/// </summary>
		protected UniTask LoadSceneAsync(string scene)
		{
			isLeavingScene = true;

			return sceneContextLoader.LoadSceneAsync(scene, sceneRelationship: LoadSceneRelationship.Sibling);
		}
		
		/// <summary>
		/// Button and debug updates run before the leaving check, so they keep ticking during a
		/// transition. A true result tells the caller to stop processing for this frame.
		/// </summary>
		protected bool InternalUpdate()
		{
			ButtonManager.Instance.Update();
			DebugManager.Update();

			if (isLeavingScene)
				return true;

			if (HandleOnScBackButton())
				return true;

			return false;
		}

		protected virtual void OnGUI()
		{
			// Debug GUI is hidden once a scene change has begun.
			if (isLeavingScene)
				return;

			DebugManager.OnGUI();
		}
	}
}
