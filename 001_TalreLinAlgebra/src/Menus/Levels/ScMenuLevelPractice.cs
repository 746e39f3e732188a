/*
 * Shows a vertically scrolling list of practice levels for the current chapter, one row per level
 * with its equation, its number and a star rating taken from saved progression. Awake loads every
 * level prototype, builds a row and a star sprite for each, and measures the total scroll
 * distance. The scroll state is a normalized position m_T plus a velocity m_vy. UpdateMouse
 * changes them by dragging or the optional scroll buttons, and FixedUpdate applies inertia and
 * moves the rows. OnGUI draws the title and the equations of visible rows, and a short tap on a
 * row loads that level into the MathPlay scene.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
	public class ScMenuLevelPractice : Menu
	{
		public static float m_v = 0.02f;

		[Inject] private AppStatusManager appStatusManager;

		public static bool m_WasAwaken;

		public static ScMenuLevelPractice instance;

		public GUITexture m_Fondall;

		public GameObject m_LevelLinePrefab;

		private readonly int m_NbLvlPerRow = 1;
		private readonly float m_RowSpacing = 10;
		private float m_LineOffsetY = 320; // The offset from the top of the scroll area to the highest row.
		/// <summary>
		/// Pixel distance covered as m_T goes from 0 to 1; recomputed in Awake once the row height
		/// is known.
		/// </summary>
		private float m_HeightOfAllRows = 1000;
		private readonly List<LevelPrototype> m_LLevelPto = new List<LevelPrototype>();
		/// <summary>
		/// Parallel to m_LLevelPto: whether that level's equation has already been laid out, so
		/// OnGUI does it only once, on first visibility.
		/// </summary>
		private readonly List<bool> m_LLevelPtoDone = new List<bool>();
		private int m_NbRows;
		/// <summary>
		/// Pixel offset derived from m_T each FixedUpdate; also shifts the title in OnGUI so it
		/// scrolls with the rows.
		/// </summary>
		private float m_ScrollingValue;
		private GUITexture[] m_LevelRows; // Contains the containers of the test description line and the level number (it's a "vertical" version of a row)
		private GUITexture[] m_LevelStars;
		public Board m_Board = new Board();

		public Texture2D[] m_TexStars = new Texture2D[4];

		public GUISkin m_Skin;

		public bool m_ScreenIsMoving;
		public float m_TimeButtonDown; // Time when the button/finger started being pressed

		public float m_TButtonDown;
		public bool m_ButtonIsDown;

		/// <summary>
		/// Normalized scroll position, static so it survives scene reloads until Start resets it;
		/// inertia keeps it within -0.05 to 1.05.
		/// </summary>
		public static float m_T;

		/// <summary>
		/// Scroll velocity in m_T units per FixedUpdate step, set by drag speed or the scroll
		/// buttons and decayed by m_decreaseVy.
		/// </summary>
		public float m_vy;

		public DBButton m_BTScrollRight;

		public DBButton m_BTScrollLeft;

		public Vector3 m_LastPosition = new Vector3(-1, -1, -1);
		public Vector3 m_PosButtonDown = new Vector3(-1, -1, -1);

		public Texture2D m_TxtScrollLeftUp;
		public Texture2D m_TxtScrollLeftDown;
		public Texture2D m_TxtScrollRightUp;
		public Texture2D m_TxtScrollRightDown;
		public SliderUtility m_SliderUtility = new SliderUtility();

		public float m_decreaseVy = 0.95f; // Speed reduction rate

		private Texture2D m_BgTex;

		public static void Awake_LL()
		{
			m_WasAwaken = true;
		}

		public void InitScrollButton()
		{
			m_TxtScrollLeftUp = Resources.Load("Images/IntroDB2/Up") as Texture2D;
			m_TxtScrollLeftDown = Resources.Load("Images/IntroDB2/Up") as Texture2D;

			m_TxtScrollRightUp = Resources.Load("Images/IntroDB2/Down") as Texture2D;
			m_TxtScrollRightDown = Resources.Load("Images/IntroDB2/Down") as Texture2D;

			m_BTScrollRight = new DBButton("ScrollRight", new Vector2(0.85f, 0.9f),
				new Vector2(m_TxtScrollRightUp.width, m_TxtScrollRightUp.height), m_TxtScrollRightUp, null,
				m_TxtScrollRightDown);

			m_BTScrollLeft = new DBButton("ScrollLeft", new Vector2(0.85f, 0.10f),
				new Vector2(m_TxtScrollLeftUp.width, m_TxtScrollLeftUp.height), m_TxtScrollLeftUp, null,
				m_TxtScrollLeftDown);


			m_BTScrollLeft.m_ReleaseTime = 0;
			m_BTScrollRight.m_ReleaseTime = 0;
			m_BTScrollLeft.Input += () =>
			{
				// Dividing by the level count keeps the pixel speed roughly constant, because
				// m_HeightOfAllRows grows with the number of rows.
				m_vy = -0.025f / LevelBank.GetNbLevel();
				// Pulses the button between 0.75 and 1.25 scale while held; InputUp and
				// OnInputExit restore 1.
				m_BTScrollLeft.m_Scale.x = m_BTScrollLeft.m_Scale.y = 1f + Mathf.Sin(Time.time * 10) * 0.25f;
			};
			m_BTScrollLeft.InputUp += () => { m_BTScrollLeft.m_Scale.x = m_BTScrollLeft.m_Scale.y = 1f; };
			m_BTScrollLeft.OnInputExit += () => { m_BTScrollLeft.m_Scale.x = m_BTScrollLeft.m_Scale.y = 1f; };
			m_BTScrollRight.Input += () =>
			{
				m_vy = 0.025f / LevelBank.GetNbLevel();
				m_BTScrollRight.m_Scale.x = m_BTScrollRight.m_Scale.y = 1f + Mathf.Sin(Time.time * 10) * 0.25f;
			};
			m_BTScrollRight.InputUp += () => { m_BTScrollRight.m_Scale.x = m_BTScrollRight.m_Scale.y = 1f; };
			m_BTScrollRight.OnInputExit += () => { m_BTScrollRight.m_Scale.x = m_BTScrollRight.m_Scale.y = 1f; };
			ButtonManager.Instance.AddButton(m_BTScrollLeft);
			ButtonManager.Instance.AddButton(m_BTScrollRight);
		}

		public override void Awake()
		{
			base.Awake();

			instance = this;

			if (!IntroMenu.m_WasAwaken)
				IntroMenu.m_WasAwaken = true;
			Awake_LL();

			if (IntroMenu.IsSideA())
				IntroMenu.m_IsSideA = false;

			CreateBackButton(PrefMgr.m_Game_MenuChapPractice);
			CreateOptionsButton();

			// Backgrounds
			m_Fondall = GameObject.Find("Fondall").GetComponent<GUITexture>();
			m_Fondall.pixelInset = GUIUtility.AdaptToScreenRect(m_Fondall.pixelInset, false);

			TextureUtility.LoadFromBytes(ref m_BgTex, "Images/fond/FondMaths",
				TextureUtility.DoUponMissing.JUST_WARN);
			m_Fondall.texture = m_BgTex;

			// Load star gui texture
			for (int i = 0; i < 4; i++)
			{
				// Index equals the star count, so m_TexStars[n] is the picture for n stars (0 to
				// 3).
				m_TexStars[i] = Resources.Load("Images/Fx/Etoiles/" + i + "Etoiles") as Texture2D;
			}

			// Loading level data
			int nbLvl = LevelBank.GetNbLevel();

			// Despite the name this is the total of sub-levels over all levels, and one row is
			// created per sub-level.
			int nbSubLvlPerLvl = 0;
			for (int indexLvl = 0; indexLvl < nbLvl; indexLvl++)
			{
				nbSubLvlPerLvl += LevelBank.GetNbSubLevel(indexLvl);
			}

			foreach (object ld in LevelBank.Instance.GetLevelsData())
			{
				// Each entry of the level data is a dictionary whose "levelId" key names the level
				// to load.
				var levelId = ((IDictionary<string, object>) ld)["levelId"] as string;

				LevelPrototype level = LevelBank.Instance.LoadLevelById(levelId, true);
				m_LLevelPto.Add(level);
				m_LLevelPtoDone.Add(false);
			}

			// Creating containers of the test description line and the level number (it's a "vertical" version of a row)
			m_LevelRows = new GUITexture[nbSubLvlPerLvl];
			m_LevelStars = new GUITexture[nbSubLvlPerLvl];
			float fNbRow = (float) nbSubLvlPerLvl / (float) m_NbLvlPerRow;
			m_NbRows = Mathf.RoundToInt(fNbRow);
			for (int i = 0; i < nbSubLvlPerLvl; i++)
			{
				GameObject lbjInstance = (GameObject) Instantiate(m_LevelLinePrefab);
				lbjInstance.name = "LevelLine" + i;
				m_LevelRows[i] = lbjInstance.GetComponent<GUITexture>();
				m_LevelRows[i].pixelInset = GUIUtility.AdaptToScreenRect(m_LevelRows[i].pixelInset, false);

				m_LevelStars[i] = lbjInstance.transform.Find("Stars").GetComponent<GUITexture>();
				m_LevelStars[i].pixelInset = GUIUtility.AdaptToScreenRect(m_LevelStars[i].pixelInset, false);

				int chapterId = chapterManager.currentChapterId;
				// The saved star count indexes m_TexStars directly, so it must lie between 0 and
				// 3.
				int stars = progressionManager.Progression.GetOrCreateBundle()
					.GetOrCreateChapter(chapterId)
					.GetOrCreateLevel(m_LLevelPto[i].m_LevelId).stars;

				m_LevelStars[i].texture = m_TexStars[stars];
			}

			// Scales the 320 px reference offset to the current screen height before it enters the
			// scroll height.
			m_LineOffsetY *= GUIUtility.AdaptScreenHeightFactor();

			//Compute m_HeightOfAllRows
			m_HeightOfAllRows =
				m_LevelRows[0].pixelInset.height * 1.1f * m_NbRows + m_LineOffsetY
				- Screen.height;

			// With button scrolling featured, drag scrolling is turned off in UpdateMouse and
			// these buttons drive m_vy instead.
			if (ScMenuChapBase.IsFeaturedShowButtonScrolling())
				InitScrollButton();
		}

		private void Start()
		{
			// Resets the static scroll position so the list opens at the top.
			m_T = 0.0f;

			m_Board.Start(true);
			CardMultiplicationDivisionUtility.ChooseMultAndDivTexture(CardPrototype.CardType.Transparent);
			CardFuncBracket.GetInstance().Start();

			RlRuleMgr.PreferedCardType = CardPrototype.CardType.Transparent;

			MouseFingerAdv.m_EventRectForced = false;
			// Tells the shared Menu logic to return to this scene when leaving the played level.
			sceneToLoadBackOnReturn = "ScMenuLevelPractice";

			// Instantiation of the display manager
			var displayManager = new DisplayManager();

			CardLineList.m_ShowEqual = true;
		}

		// Report Needed values/computation in GUI
		void SetGUIPosition()
		{
			for (var i = 0; i < m_NbRows; i++)
			{
				for (var j = 0; j < m_NbLvlPerRow; j++)
				{
					var id = i * m_NbLvlPerRow + j;
					if (id >= m_LevelRows.Length)
						break;
					Rect lineRect = m_LevelRows[id].pixelInset;
					lineRect.x = Mathf.Floor(m_RowSpacing);
					// pixelInset y counts from the bottom: with screen 768, offset 320, rows 100
					// px high, row 2 at m_T 0 sits at 768 - (220 + 320) = 228, and a rising m_T
					// lifts it by m_T * m_HeightOfAllRows.
					lineRect.y = Mathf.Floor(Screen.height - ((lineRect.height * 1.1f) * i + m_LineOffsetY) -
						m_ScrollingValue);
					m_LevelRows[id].pixelInset = lineRect;

					Rect starRect = m_LevelStars[id].pixelInset;
					// Right-aligns the stars with half a star width of margin and lifts them 80
					// scaled pixels above the row's bottom.
					starRect.x = Mathf.Floor(Screen.width - starRect.width * 1.5f);
					starRect.y = Mathf.Floor(lineRect.y + 80 * GUIUtility.AdaptScreenHeightFactor());
					m_LevelStars[id].pixelInset = starRect;
				}
			}
		}

		void FixedUpdate()
		{
			if (isLeavingScene)
				return;
			RecomputeOffsetAndSpeed();
			// Display LevelsLines
			m_ScrollingValue = -m_T * m_HeightOfAllRows;
			SetGUIPosition();
		}

		void RecomputeOffsetAndSpeed()
		{
			if (!m_ButtonIsDown)
			{
				// Inertia only runs while not dragging; e.g. m_vy 0.01 becomes 0.0095 after one
				// step.
				m_T += m_vy;
				if (m_T < -0.05f) m_T = -0.05f;
				if (m_T > 1.05f) m_T = 1.05f;
				m_vy *= m_decreaseVy;
				// Past either end a small constant push brings the list back: below 0 it moves
				// down at 0.001 per step, above 1.02 it accelerates back by 0.001 per step.
				if (m_T < 0) m_vy = 0.001f;
				if (m_T > 1.02f) m_vy -= 0.001f;
			}
		}

		public virtual float ConvertXToT(float _X, float _CurrentT)
		{
			if (m_LevelRows.Length == 0 || m_NbRows == 0)
				return 0;
			// A drag of d pixels moves m_T by d / m_HeightOfAllRows: with 652 px, a difference of
			// -326 from a start of 0 gives 0.5.
			return _CurrentT - (_X / m_HeightOfAllRows);
		}

		private void UpdateMouse()
		{
			if (MouseFingerAdv.InputButtonDown())
			{
				m_PosButtonDown = m_LastPosition = MouseFingerAdv.InputPos();
				m_TimeButtonDown = Time.time;
				m_TButtonDown = m_T;
				m_SliderUtility.SetStartingSlidePos(m_T);
			}

			// Cleared every frame and set again only while a drag is in progress, so inertia
			// resumes as soon as the finger lifts.
			m_ButtonIsDown = false;
			if (!ScMenuChapBase.IsFeaturedShowButtonScrolling())
				if (MouseFingerAdv.InputButton() && (m_LastPosition.y != -1))
				{
					m_LastPosition = MouseFingerAdv.InputPos();
					// Position is always recomputed from the press point and the m_T at press
					// time, so rounding does not accumulate over frames.
					m_T = ConvertXToT(m_PosButtonDown.y - m_LastPosition.y, m_TButtonDown);
					m_ButtonIsDown = true;
					m_SliderUtility.AddSlidePos(m_T);
					// Recent positions give a release velocity, producing the fling after the
					// finger lifts.
					m_vy = m_SliderUtility.ComputeSpeed();
				}

			// A release over a scroll button must not also count as a tap on a row under it.
			var areInputButtonsLeftOrRight = false;
			if (ScMenuChapBase.IsFeaturedShowButtonScrolling())
				areInputButtonsLeftOrRight = MouseFingerAdv.InputButtonUp(m_BTScrollLeft.GetTrueRect()) ||
				                             MouseFingerAdv.InputButtonUp(m_BTScrollRight.GetTrueRect());

			if (MouseFingerAdv.InputButtonUp() && !areInputButtonsLeftOrRight)
			{
				// A tap counts only if it is short and moved vertically less than the scaled click
				// distance; longer or farther gestures are scrolls.
				if ((Time.time - m_TimeButtonDown) < ScMenuChapBase.m_TimeMaxClic &&
				    (Mathf.Abs(MouseFingerAdv.InputPos().y - m_PosButtonDown.y) <
				     ScMenuChapBase.m_DistMaxClic * GUIUtility.AdaptScreenHeightFactor()))
				{
					for (int i = 0; i < m_LevelRows.Length; i++)
					{
						if (m_LevelRows[i].HitTest(MouseFingerAdv.InputPos()))
						{
							StartLoadLevel(i);
							PlayClickButtonSound();
						}
					}
				}

				// Releases the finger lock in multi-touch mode so the next touch can become the
				// master finger.
				if (MouseFinger.m_IsMultiTouch)
					MouseFingerAdv.m_MasterFinger = -1;
			}
		}

		private void StartLoadLevel(int _levelId)
		{
			profileContext.LevelToLoad = m_LLevelPto[_levelId].m_LevelId;
			LoadScene("MathPlay");
			// Removes the scroll buttons registered with ButtonManager before the scene changes.
			ButtonManager.Instance.ClearAllButtons();
		}

		public void Update()
		{
			// When the shared Menu update handles the frame, this menu's input is skipped.
			if (InternalUpdate())
				return;
			UpdateMouse();
		}

		protected override void OnGUI()
		{
			base.OnGUI();

			// Drawing only on Repaint avoids repeating the equation layout and drawing for layout
			// and input events.
			if (!Event.current.type.Equals(EventType.Repaint))
				return;

			if (isLeavingScene)
				return;

			// GUI state is saved here and restored at the end because the title and row labels
			// overwrite color, font and alignment.
			var skin = GUI.skin;
			var GUIColor = GUI.color;

			// Title
			GUI.color = Color.black;
			GUI.skin.font = FontManager.GetFontTitle(3).font;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			var labelWidth = 500 * GUIUtility.AdaptScreenWidthFactor();

			var labelText = chapterManager.currentChapter.prototype.name;
			GUI.Label(new Rect(Screen.width / 2f - labelWidth / 2f, 20 + m_ScrollingValue, labelWidth, 100),
				TextManager.Instance.Get(labelText));

			// Level number and description
			GUI.skin.font = FontManager.GetFontTuto(2).font;
			for (int i = 0; i < m_LevelRows.Length; i++)
			{
				Rect levelTextRect = m_LevelRows[i].pixelInset;
				// Converts the bottom-up inset y into OnGUI's top-down y and keeps the upper half
				// of the row for text.
				levelTextRect.y = Screen.height - levelTextRect.y - levelTextRect.height * 0.75f;
				levelTextRect.height *= 0.5f;
				// Only rows overlapping the screen are laid out and drawn.
				if ((levelTextRect.y < Screen.height) && (levelTextRect.y + levelTextRect.height > 0))
				{
					if (!m_LLevelPtoDone[i])
					{
						m_LLevelPto[i].m_EqtLine.ComputeEqtPosZoom(Vector2.one, new Vector2(0, 0));
						DisplayManager.instance.InlineProcess(m_LLevelPto[i].m_EqtLine, true);
						m_LLevelPtoDone[i] = true;
					}

					DisplayManager.PlaceEquationInRect(m_LLevelPto[i].m_EqtLine,
						levelTextRect.AdaptScreenToIpadR(false));
					m_LLevelPto[i].m_EqtLine.DrawLine();
					levelTextRect.width = 200 * GUIUtility.AdaptScreenWidthFactor();
					// The narrower rect keeps the level number at the left of the row.
					GUI.Label(levelTextRect, (i + 1) + ".");
				}
			}

			GUI.color = GUIColor;
			GUI.skin = skin;
			GUI.skin.label.alignment = TextAnchor.UpperLeft;

			ButtonManager.Instance.OnGUI();
		}

		protected override void InternalOnDisable()
		{
			base.InternalOnDisable();

			// The background was loaded from bytes in Awake, so it is released here explicitly.
			TextureUtility.DestroyTex(ref m_BgTex);
		}
	}
}
