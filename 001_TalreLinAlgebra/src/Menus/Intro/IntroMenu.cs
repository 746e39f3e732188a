/*
 * Runs the intro menu scene. It wires the play and practice buttons, draws the first-page controls
 * and a quit confirmation from OnGUI, and makes island sprites drift, each carrying a dragon image
 * picked from chapter progression. A static side flag decides whether play or practice is shown,
 * whether islands are active, and which level bundle stays selected after the dragons are built.
 * Update drives a two-state machine: Intro handles clicks and back presses, and Question runs an
 * ScQuestion until it is answered. While the age gate or extras popup is open, click handling is
 * suppressed.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.AgeGate;
using TalreLin.Algebra.Menus.Intro.ExtrasMenu;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Zenject.SceneContextHierarchy;
using Ralvania.Profiles;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Intro
{
	public class IntroMenu : Menu
	{
		public enum State
		{
			Intro,
			Question
		}

		/// <summary>
		/// Assigned in Awake to the most recently awakened menu, so other objects can reach it
		/// statically.
		/// </summary>
		public static IntroMenu instance;

		/// <summary>
		/// Set in Awake and never cleared here.
		/// </summary>
		public static bool m_WasAwaken;

		[Inject] private IAppContextServiceLayer appContextServiceLayer;

		[Inject] private IProfile profile;

		[Inject] private ILevelBundleManager levelBundleManager;

		[Inject] private ChapterBank chapterBank;

		[SerializeField] private Button playButton;

		[SerializeField] private Text playButtonLabel;

		[SerializeField] private Button practiceButton;

		[SerializeField] private Text practiceButtonLabel;

		public State m_State;

		/// <summary>
		/// Static, so the chosen side outlives scene reloads; only OnClickChangeSide toggles it
		/// here.
		/// </summary>
		public static bool m_IsSideA = true;

		public GUITexture m_AvatTex;

		private Rect m_AvatarTexRect;

		public bool m_DisableBubbleShader;

		private ActionFirstPage m_ActionFirstPage;

		public AgeGatePopUp m_AgeGatePopUp;

		private DBButton m_BtClaimDiploma;

		private Texture2D m_TexDiplomaButton;

		/// <summary>
		/// Static input switch read by HandleClicks, OnOpenExtrasPopupButtonClicked and
		/// BT_ClosePopupExtras.
		/// </summary>
		public static bool DisableGUI;

		private readonly ScQuestion m_Question = new ScQuestion();

		public ExtrasPopup m_ExtrasPopup;

		public BT_OpenPopupExtras m_BtOpenExtra;

		private readonly float m_DragonZoom = 1f;

		private readonly List<Texture2D> m_DragonTexList = new List<Texture2D>();

		private List<GameObject> m_IslandList = new List<GameObject>();

		private readonly List<Vector2> m_IslandPosTargetList = new List<Vector2>();

		private readonly List<Vector2> m_IslandInitialPosList = new List<Vector2>();

		/// <summary>
		/// Islands wander up to 0.02 per axis around their start position, moving 0.0001 per fixed
		/// step, so crossing the full 0.04 span takes about 400 steps.
		/// </summary>
		private readonly float m_MaxIslandMvtDist = 0.02f;

		private readonly float m_IslandMvtSpeed = 0.0001f;

		private int m_ForegroundLayer;

		public static bool IsSideA()
		{
			return m_IsSideA;
		}

		public static bool IsSideB()
		{
			return !m_IsSideA;
		}

		public override void Awake()
		{
			base.Awake();
			instance = this;
			m_WasAwaken = true;
			// OnGUI compares each rendering camera's layer against this one, so the intro GUI is
			// drawn only during foreground-camera passes.
			m_ForegroundLayer = LayerMask.NameToLayer("ForGround");
			CardFuncBracket.GetInstance().m_DisableShader = m_DisableBubbleShader;
		}

		public static void PlayMenuMusic()
		{
			AudioManager.PlayMusic((AudioClip)Resources.Load("Music/SndLoop_Game_WhilePlaying"), 1f);
		}

		private void SetupMainMenuButtons()
		{
			// In the Dream game both buttons are hidden, and neither listeners nor the side-update
			// subscription are added.
			if (PrefMgr.m_Game == PrefMgr.Game.Dream)
			{
				playButton.gameObject.SetActive(false);
				practiceButton.gameObject.SetActive(false);
				return;
			}
			m_ActionFirstPage.onUpdateSideButtons += UpdateSideButtons;
			playButton.onClick.AddListener(LoadChapterMenu);
			practiceButton.onClick.AddListener(OnClickLoadPracticeMenu);
			playButtonLabel.text = TextManager.Instance.Get("Play");
			practiceButtonLabel.text = TextManager.Instance.Get("Intro.Practice");
			UpdateSideButtons();
		}

		private void Start()
		{
			// Must exist before SetupMainMenuButtons subscribes to its side-change event.
			m_ActionFirstPage = new ActionFirstPage();
			SetupMainMenuButtons();
			ScPlayEditor2.m_CurrentChapter = string.Empty;
			PlayMenuMusic();
			// At 16:9 (about 1.778), the PlaneCacheY x and z scales grow by 1.778 / 1.33, about
			// 1.34; aspects at or below 1.33 leave it unchanged.
			float num = (float)Screen.width / (float)Screen.height;
			if (num > 1.33f)
			{
				GameObject gameObject = GameObject.Find("PlaneCacheY");
				if (gameObject != null)
				{
					Vector3 localScale = gameObject.transform.localScale;
					localScale.x *= num / 1.33f;
					localScale.z *= num / 1.33f;
					gameObject.transform.localScale = localScale;
				}
			}
			ButtonManager.Instance.ClearAllButtons();
			Menu.sceneToLoadBackOnReturn = "Intro";
			CreateOptionsButton();
			// Must run before CreateDragonList, which indexes m_IslandList by chapter number.
			CreateIslandList();
			m_ExtrasPopup.m_BtOpenPopup.SetActive(value: false);
			CreateDragonList();
			// Extras button clicks route through OnOpenExtrasPopupButtonClicked; OnDestroy removes
			// the handler.
			m_BtOpenExtra.m_OpenPopupClicked += OnOpenExtrasPopupButtonClicked;
		}

		private void UpdateSideButtons()
		{
			playButton.gameObject.SetActive(IsSideA());
			practiceButton.gameObject.SetActive(IsSideB());
		}

		private int GetIslandDragonId(int chapterId)
		{
			// A locked chapter shows dragon image 1; otherwise the last unlocked level index picks
			// the image.
			int result = 1;
			Progression progression = progressionManager.Progression;
			if (progression.GetOrCreateBundle().GetOrCreateChapter(chapterId).lockState != LockState.Locked)
			{
				result = ScMenuChap.FindLastUnlockedLevelIndexForChapter(profile, progression, chapterId);
			}
			return result;
		}

		private void CreateIslandList()
		{
			m_IslandList.Clear();
			m_IslandPosTargetList.Clear();
			// Islands that cannot be found are skipped, so the lists may hold fewer than
			// NB_ISLANDS entries.
			for (int i = 0; i < ScMenuChapBase.NB_ISLANDS; i++)
			{
				GameObject gameObject = GameObject.Find("Island" + (i + 1));
				if (!(gameObject == null))
				{
					gameObject.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(gameObject.GetComponent<GUITexture>().pixelInset);
					m_IslandList.Add(gameObject);
					// The initial and target lists stay index-aligned with m_IslandList, and the
					// first target is a random offset from the start.
					m_IslandInitialPosList.Add((Vector2)gameObject.transform.localPosition);
					m_IslandPosTargetList.Add((Vector2)gameObject.transform.localPosition + GetRandomIslandMvtDir());
				}
			}
		}

		private void CreateDragonList()
		{
			// Dragon progress is read from the default bundle; on side B the practice bundle is
			// selected again at the end.
			levelBundleManager.SwitchToDefault();
			if (m_DragonTexList.Count > 0)
			{
				for (int i = 0; i < m_DragonTexList.Count; i++)
				{
					Texture2D tex = m_DragonTexList[i];
					TextureUtility.DestroyTex(ref tex);
				}
			}
			m_DragonTexList.Clear();
			// Indexes m_IslandList directly for every chapter, so it expects every IslandN object
			// to have been found.
			for (int j = 0; j < ScMenuChapBase.NB_ISLANDS; j++)
			{
				GameObject gameObject = m_IslandList[j];
				// On side B the island is hidden, yet its dragon child and texture are still
				// rebuilt.
				if (IsSideB())
				{
					gameObject.SetActive(value: false);
					if (IsSideA())
					{
						continue;
					}
				}
				if (IsSideA())
				{
					gameObject.SetActive(value: true);
				}
				// Any dragon from an earlier build is destroyed before its replacement is created.
				GameObject gameObject2 = GameObject.Find("dragon" + (j + 1));
				if (gameObject2 != null)
				{
					UnityEngine.Object.Destroy(gameObject2);
				}
				Texture2D tex2 = null;
				int num = GetIslandDragonId(j);
				// For example, chapter index 2 with last unlocked level 4 gives
				// "DragonsQuarter/L3_04", while level 10 would give "L3_010".
				string resourceName = "DragonsQuarter/L" + (j + 1) + "_0" + num;
				TextureUtility.LoadFromBytes(ref tex2, resourceName, TextureUtility.DoUponMissing.JUST_WARN);
				// LoadFromBytes only warns when the resource is missing, so a missing dragon is
				// turned into an exception here.
				if (tex2 == null)
				{
					throw new Exception("Resource '" + resourceName + "' not found");
				}
				m_DragonTexList.Add(tex2);
				gameObject2 = new GameObject("dragon" + (j + 1));
				gameObject2.transform.parent = gameObject.transform;
				gameObject2.transform.localPosition = new Vector3(0f, 0f, gameObject.transform.localPosition.z + 1f);
				GUITexture component = gameObject.GetComponent<GUITexture>();
				GUITexture gUITexture = gameObject2.AddComponent<GUITexture>();
				gUITexture.texture = m_DragonTexList[j];
				Texture2D texture2D = gameObject.GetComponent<GUITexture>().texture as Texture2D;
				float num3 = (float)tex2.width * m_DragonZoom;
				float num4 = (float)tex2.height * m_DragonZoom;
				// Centres the dragon horizontally on the island texture and puts its vertical
				// centre on the island texture's top edge. For example, a 200x100 island with a
				// 60x40 dragon gives an offset of (70, 80).
				Vector2 vector = new Vector2((float)texture2D.width / 2f - num3 / 2f, (float)texture2D.height - num4 / 2f);
				Rect r = new Rect(component.GetComponent<GUITexture>().pixelInset.x + vector.x, component.GetComponent<GUITexture>().pixelInset.y + vector.y, num3, num4);
				r = GUIUtility.AdaptToScreenRectKeepRatio(r);
				gUITexture.pixelInset = r;
			}
			if (IsSideB())
			{
				levelBundleManager.SwitchToPractice();
			}
		}

		protected override void OnGUI()
		{
			base.OnGUI();
			if (!isLeavingScene)
			{
				// Draws the intro GUI only while a foreground-layer camera is rendering.
				if (Camera.current != null && Camera.current.gameObject.layer == m_ForegroundLayer)
				{
					OnGUIIntro();
				}
				if (m_State == State.Question)
				{
					OnGUIQuestion();
				}
			}
			// While the extras popup is open, the popup camera is disabled and rendered manually
			// from OnGUI instead.
			if (popupCamera != null)
			{
				popupCamera.enabled = !m_ExtrasPopup.IsOpened;
				if (m_ExtrasPopup.IsOpened)
				{
					popupCamera.Render();
				}
			}
		}

		public void Update()
		{
			// The state machine runs when a popup is open or InternalUpdate returns false; with no
			// popup open and InternalUpdate returning true, this frame's handling is skipped.
			if ((m_AgeGatePopUp.IsOpened || ExtrasPopup.m_IsOpen) || !InternalUpdate())
			{
				switch (m_State)
				{
				case State.Intro:
					UpdateIntro();
					break;
				case State.Question:
					UpdateQuestion();
					break;
				}
			}
		}

		private void UpdateIntro()
		{
			// Clicks are ignored under a popup, but back still closes the age gate first, then the
			// extras popup.
			if (!m_AgeGatePopUp.IsOpened && !ExtrasPopup.m_IsOpen)
			{
				HandleClicks();
			}
			if (IsUserTriggersBack())
			{
				if (m_AgeGatePopUp.IsOpened)
				{
					m_AgeGatePopUp.Reset();
				}
				else if (m_ExtrasPopup.IsOpened)
				{
					m_ExtrasPopup.Show(_Show: false);
				}
			}
		}

		private void UpdateQuestion()
		{
			m_Question.Update();
			// Yes quits and no returns to Intro; m_Answered is cleared so the same answer is not
			// handled on the next frame.
			if (m_Question.m_Answered)
			{
				if (m_Question.m_AnswerYes)
				{
					OnApplicationQuit();
				}
				else
				{
					m_State = State.Intro;
				}
				m_Question.m_Answered = false;
			}
		}

		/// <summary>
		/// Returns true when back is consumed: while leaving the scene, or in Intro state, where
		/// back opens the quit confirmation.
		/// </summary>
		protected override bool HandleOnScBackButton()
		{
			if (isLeavingScene)
			{
				return true;
			}
			if (m_State == State.Intro && IsUserTriggersBack())
			{
				PlayClickButtonSound();
				OnApplicationQuitConfirm();
				return true;
			}
			return false;
		}

		private void HandleClicks()
		{
			if (DisableGUI)
			{
				return;
			}
			// A layer with an external profile opens its own parent area; otherwise the button goes
			// behind the age gate, which then loads ScAbout.
			if (m_ActionFirstPage.webButton.activeSelf && MouseFinger.TestButtonDown(m_ActionFirstPage.webButtonRect))
			{
				PlayClickButtonSound();
				if (appContextServiceLayer.UsesExternalProfile())
				{
					appContextServiceLayer.GoToParentArea();
				}
				else
				{
					OpenAgeGatePopUp("ScAbout");
				}
			}
			if (MouseFinger.TestButtonDown(m_ActionFirstPage.editorButton))
			{
				OnClickEditor();
			}
			if (MouseFinger.TestButtonDown(m_ActionFirstPage.sideButton))
			{
				OnClickChangeSide();
			}
			// The quit button counts only if it exists and its GUITexture is enabled.
			if (m_ActionFirstPage.quitButton != null && m_ActionFirstPage.quitButton.GetComponent<GUITexture>().enabled && MouseFinger.TestButtonDown(m_ActionFirstPage.quitButtonRect))
			{
				PlayClickButtonSound();
				OnApplicationQuitConfirm();
			}
			if (MouseFinger.TestButtonDown(m_ActionFirstPage.hallOfFameButton))
			{
				PlayClickButtonSound();
				LoadScene("ScHallOfFame", true, false, null);
			}
		}

		private void LoadChapterMenu()
		{
			// Play always reselects the default bundle, undoing any practice selection.
			levelBundleManager.SwitchToDefault();
			OnClickLoadChapterMenu();
		}

		private Vector2 GetRandomIslandMvtDir()
		{
			// Each axis offset is uniform in [-0.02, 0.02]; the Vector3 is converted to Vector2 on
			// return.
			float x = UnityEngine.Random.Range(-1f, 1f);
			float y = UnityEngine.Random.Range(-1f, 1f);
			Vector3 result = default(Vector3);
			result.x = x * m_MaxIslandMvtDist;
			result.y = y * m_MaxIslandMvtDist;
			return result;
		}

		private void ComputeIslandsRandomMvt()
		{
			for (int i = 0; i < m_IslandList.Count; i++)
			{
				GameObject gameObject = m_IslandList[i];
				if (gameObject.activeSelf)
				{
					Vector2 vector = new Vector2(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y);
					Vector2 vector2 = m_IslandPosTargetList[i] - vector;
					// Once the island is within one step of its target, a new target is drawn
					// around the initial position, so the drift stays near home instead of
					// accumulating.
					if (Vector2.SqrMagnitude(vector2) <= m_IslandMvtSpeed * m_IslandMvtSpeed)
					{
						m_IslandPosTargetList[i] = m_IslandInitialPosList[i] + GetRandomIslandMvtDir();
					}
					Vector3 localPosition = gameObject.transform.localPosition;
					localPosition.x += m_IslandMvtSpeed * vector2.normalized.x;
					localPosition.y += m_IslandMvtSpeed * vector2.normalized.y;
					localPosition.z = gameObject.transform.localPosition.z;
					gameObject.transform.localPosition = new Vector3(localPosition.x, localPosition.y, localPosition.z);
				}
			}
		}

		/// <summary>
		/// Running on the fixed step ties drift speed to physics time rather than frame rate.
		/// </summary>
		private void FixedUpdate()
		{
			ComputeIslandsRandomMvt();
		}

		private void OpenAgeGatePopUp(string _ScToLoad)
		{
			// The scene loads only through the age gate's completion callback.
			m_AgeGatePopUp.Open(delegate
			{
				LoadScene(_ScToLoad, true, false, null);
			});
		}

		private void OnGUIIntro()
		{
			m_ActionFirstPage.OnGUI();
			ButtonManager.Instance.OnGUI();
		}

		private void OnGUIQuestion()
		{
			m_Question.OnGUI();
		}

		public static void OpenUrl(string _url, string _title, bool _forceNewPage)
		{
			Application.OpenURL(_url);
		}

		private void OnClickLoadChapterMenu()
		{
			if (isLeavingScene)
			{
				return;
			}
			gamingStatsManager.NotifyGamePlay();
			PlayClickButtonSound();
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
			// A player with zero stars on chapter 0 goes to the first intro level instead of the
			// chapter menu.
			if (progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(0).Stars == 0)
			{
				LoadScene("IntroLevel1", true, false, null);
			}
			else
			{
				LoadScene(PrefMgr.m_Game_MenuChapitre, true, false, null);
			}
		}

		public void OnClickLoadPracticeMenu()
		{
			if (!isLeavingScene)
			{
				// Selects the practice bundle and rebuilds the chapter bank before the practice
				// menu loads.
				levelBundleManager.SwitchToPractice();
				chapterBank.Clear();
				chapterBank.Initialize();
				gamingStatsManager.NotifyGamePlay();
				PlayClickButtonSound();
				LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
				LoadScene(PrefMgr.m_Game_MenuChapPractice, true, false, null);
			}
		}

		private void OnClickEditor()
		{
			if (!isLeavingScene)
			{
				PlayClickButtonSound();
				LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
				sceneContextLoader.LoadSceneAsync("ScCreateChapter", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
			}
		}

		public void OnClickChangeSide()
		{
			if (!isLeavingScene)
			{
				PlayClickButtonSound();
				// Flips the static side, shows islands only on side A, and empties the cached
				// chapter bank.
				m_IsSideA = !m_IsSideA;
				m_ActionFirstPage.ChangeSide();
				foreach (GameObject island in m_IslandList)
				{
					island.SetActive(IsSideA());
				}
				chapterBank.Clear();
			}
		}

		private void OnApplicationQuitConfirm()
		{
			// Switches to Question state; UpdateQuestion acts on the answer.
			m_Question.Start("Intro.ConfirmQuit");
			m_State = State.Question;
		}

		private void OnApplicationQuit()
		{
			gamingStatsManager.NotifyGameQuit();
			Quit();
		}

		public void LoadScene(string _SceneName)
		{
			// Unlike the four-argument call, this overload resets the return scene to "Intro"
			// first.
			Menu.sceneToLoadBackOnReturn = "Intro";
			LoadScene(_SceneName, true, false, null);
		}

		private void Quit()
		{
			Application.Quit();
		}

		/// <summary>
		/// Drops texture and first-page references and empties the island list, leaving
		/// m_IslandList null afterwards.
		/// </summary>
		protected override void InternalOnDisable()
		{
			m_TexBackButtonDown = null;
			m_TexBackButtonUp = null;
			m_TexHintButton = null;
			m_TexOptionButtonDown = null;
			m_TexOptionButtonUp = null;
			m_TexReplayButtonDown = null;
			m_TexReplayButtonUp = null;
			m_TexReportBugButton = null;
			m_TexUndoButtonDown = null;
			m_TexUndoButtonUp = null;
			m_ActionFirstPage.editorButton = null;
			m_ActionFirstPage.quitButton = null;
			m_ActionFirstPage.sideButton = null;
			m_ActionFirstPage.onUpdateSideButtons -= UpdateSideButtons;
			m_ActionFirstPage = null;
			if (m_IslandList != null)
			{
				for (int i = 0; i < m_IslandList.Count; i++)
				{
					m_IslandList[i] = null;
				}
				m_IslandList.Clear();
				m_IslandList = null;
			}
		}

		private void OnOpenExtrasPopupButtonClicked()
		{
			if (!DisableGUI)
			{
				// When the diploma feature is unavailable, the extras button opens the practice
				// menu instead of the popup.
				if (!appContextServiceLayer.CanUseDiplomaFeature())
				{
					OnClickLoadPracticeMenu();
				}
				else
				{
					m_BtOpenExtra.ShowExtrasPopup();
				}
			}
		}

		/// <summary>
		/// Undoes the subscriptions made in Start and SetupMainMenuButtons, and removes the Options
		/// button.
		/// </summary>
		private void OnDestroy()
		{
			m_BtOpenExtra.m_OpenPopupClicked -= OnOpenExtrasPopupButtonClicked;
			playButton?.onClick.RemoveAllListeners();
			practiceButton?.onClick.RemoveAllListeners();
			ButtonManager.Instance.RemoveButtonNow("Options");
		}
	}
}
