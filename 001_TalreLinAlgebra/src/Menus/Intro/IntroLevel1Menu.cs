/*
 * Plays a timed intro cutscene and then loads the first level, and also defines a small component
 * that jitters an object around. In IntroLevel1Menu, Update moves through the State values in
 * order: pause, forest scroll, halo fade-in, eyes shown then hidden, halo fade-out, typed text
 * with a delayed skip button, fade to black, and loading. Each state measures its length from
 * m_TimeStart, which every transition resets. OnGUI draws the forest and scrolls it, creates the
 * text action on its first DisplayText pass, and paints the black overlay. Update's DisplayText
 * case depends on that OnGUI pass having run before it.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.DB2;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Menus.Intro
{
    /// <summary>
    /// Each physics tick shifts the object's local x and z by a random step. Nothing pulls it back,
    /// so over time it drifts in a random walk.
    /// </summary>
    public class Firefly : MonoBehaviour
    {

        /// <summary>
        /// Scales the step size: at 0.8, each axis moves at most 0.8 × 0.2 = 0.16 units per tick.
        /// </summary>
        public float nervous = 0.8f;

        void Start ()
        {
		
        }
	
        void FixedUpdate ()
        {
            // localPosition returns a Vector3 copy, so the change only takes effect when it is
            // written back at the end.
            Vector3 pos = transform.localPosition;
            pos.x += nervous * UnityEngine.Random.Range (-0.2f, 0.2f);
            pos.z += nervous * UnityEngine.Random.Range (-0.2f, 0.2f);
            transform.localPosition = pos;
        }
    }


    public class IntroLevel1Menu : Menu
    {
        /// <summary>
        /// States are entered in declaration order. The skip button is the one exception and jumps
        /// straight to FadeOut.
        /// </summary>
        private enum State
        {
            Start,
            ForestMove,
            HaloAppears,
            EyesAppears,
            DisapearBox,
            DisplayText,
            FadeOut,
            LoadingScene
        }

        [Inject]
        private ILevelBundleManager levelBundleManager;

        private State m_CurState;
        /// <summary>
        /// Time of the last state change. Every transition resets it, so each duration below is
        /// counted from entering its state.
        /// </summary>
        private float m_TimeStart;
        private readonly float m_ForestMoveDuration = 1.2f;
        private readonly float m_HaloAppearsDuration = 0.25f;
        private readonly float m_EyesAppearsDuration = 2.0f;
        /// <summary>
        /// The eyes stay hidden for this long, then show for m_EyesAppearsDuration, so EyesAppears
        /// lasts 1.0 + 2.0 = 3 s in total.
        /// </summary>
        private readonly float m_EyesBeforeAppearsDuration = 1.0f;
        private readonly float m_FadeToBlackDuration = 1.0f;
        private readonly float m_BoxDisappearsDuration = 1.0f;
        private readonly float m_DisplayTextDuration = 8.0f;
        /// <summary>
        /// The skip button appears 2.5 s into the 8 s DisplayText state.
        /// </summary>
        private readonly float m_DisplaySkipBtnDelay = 2.5f;

        [SerializeField]
        private Transform images;

        private GameObject m_Background;
        private GameObject m_Eyes;
        private GameObject m_Halo;
        private GameObject m_FadeToBlack;

        private TalreLin.LegacyGUIElements.GUITexture m_HaloGuiTex;
        private TalreLin.LegacyGUIElements.GUITexture m_FadeGuiTex;
        /// <summary>
        /// Set only in FadeOut; OnGUI draws the overlay in that state only once it is true.
        /// </summary>
        private bool m_StartFade;

        private Texture2D m_ForestTex1;
        private Rect m_ForestRect1;
        private Color m_FadeCol;
        /// <summary>
        /// Copy of the halo colour taken when the eyes hide; its alpha is lowered during
        /// DisapearBox.
        /// </summary>
        private Color m_FadeBoxCol;

        private DBButton m_ButNext;

        /// <summary>
        /// Created in OnGUI, not here, because measuring the text needs the GUI skin.
        /// </summary>
        ActionShowText m_ActionShowText = null;

        void Start ()
        {
            // The images transform must have children with these exact names, or Find returns null
            // and reading .gameObject throws.
            m_Background = images.Find("Background").gameObject;
            m_Eyes = images.Find("BoxEyes").gameObject;
            m_Halo = images.Find("Halo").gameObject;
            m_FadeToBlack = images.Find("FadeToBlack").gameObject;

            m_HaloGuiTex = m_Halo.GetComponent<TalreLin.LegacyGUIElements.GUITexture>();
            m_FadeGuiTex = m_FadeToBlack.GetComponent<TalreLin.LegacyGUIElements.GUITexture>();
            m_FadeCol = m_FadeGuiTex.color;

            // Rescales each element's pixel inset from the reference layout to the current screen.
            m_Background.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_Background.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);
            m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);
            m_Halo.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_Halo.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);
            m_FadeToBlack.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_FadeToBlack.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);

            // At start only the background shows; the eyes, halo and fade overlay are enabled
            // later by their own states.
            m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
            m_Halo.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
            m_FadeGuiTex.enabled = false;

            // The forest texture comes from a scene object named Forest. A texture that is not a
            // Texture2D gives null here.
            m_ForestTex1 = GameObject.Find("Forest").GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture as Texture2D;
            // Places the texture's bottom edge at the bottom of the reference screen, one pixel
            // lower. For example, a height of 768 and a 300 px texture give y = 469.
            m_ForestRect1 = new Rect(0, TalreLin.Algebra.Utilities.GUIUtility.IpadScreen.y - m_ForestTex1.height + 1, m_ForestTex1.width, m_ForestTex1.height);

            m_TimeStart = Time.time;

            // Plays the music belonging to the current chapter.
            AudioManager.PlayMusic(ScMenuLevel2.FindChapterMusic(chapterManager.currentChapterId), 1f);
        }

        public void Update ()
        {
            switch (m_CurState) {
            case State.Start:
                if (Time.time > m_TimeStart + 1.0f)
                {
                    m_CurState = State.ForestMove;
                    m_TimeStart = Time.time;
                }
                break;
            case State.ForestMove:
                if (Time.time > m_TimeStart + m_ForestMoveDuration)
                {
                    // The halo is enabled at alpha 0 so that HaloAppears can fade it in from
                    // nothing.
                    m_Halo.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = true;

                    Color c = m_HaloGuiTex.color;
                    c.a = 0.0f;
                    m_HaloGuiTex.color = c;

                    m_CurState = State.HaloAppears;
                    m_TimeStart = Time.time;
                }
                break;
            case State.HaloAppears:
                Color c1 = m_HaloGuiTex.color;
                // Alpha rises by 1 / 0.25 = 4 per second, reaching about 1 after 0.25 s. It is not
                // clamped, so one frame's overshoot can push it slightly past 1.
                c1.a += (1.0f/m_HaloAppearsDuration)*Time.deltaTime;
                m_HaloGuiTex.color = c1;

                if (Time.time > m_TimeStart + m_HaloAppearsDuration)
                {
                    m_CurState = State.EyesAppears;
                    m_TimeStart = Time.time;
                }
                break;
            case State.EyesAppears:
                // Whether the eyes are enabled tells the two phases apart. They show once 1 s has
                // passed and hide once 3 s have passed, after which the halo starts fading.
                if (!m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled && Time.time > m_TimeStart + m_EyesBeforeAppearsDuration)
                {
                    m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = true;
                }
                else if (m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled && Time.time > m_TimeStart + m_EyesBeforeAppearsDuration + m_EyesAppearsDuration)
                {
                    m_Eyes.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
                    m_FadeBoxCol = m_HaloGuiTex.color;
                    m_CurState = State.DisapearBox;
                    m_TimeStart = Time.time;
                }
                break;
            case State.DisapearBox:
                // Alpha falls by 1 per second over the 1 s state, starting from whatever value the
                // halo reached.
                m_FadeBoxCol.a -= (1.0f / m_BoxDisappearsDuration) * Time.deltaTime;
                m_HaloGuiTex.color = m_FadeBoxCol;
                if (Time.time > m_TimeStart + m_BoxDisappearsDuration) {
                    m_CurState = State.DisplayText;
                    m_TimeStart = Time.time;
                }
                break;
            case State.DisplayText:
                m_ActionShowText.DoAction ();
                // The null check ensures the button is built and registered only once, sized to
                // its texture.
                if (m_ButNext == null && Time.time > m_TimeStart + m_DisplaySkipBtnDelay) {
                    Texture2D texBack = Resources.Load("Images/MenuWin2/BtnSuivant") as Texture2D;
                    m_ButNext = new DBButton("introNext", new Vector2(0.85f, 0.8f), new Vector2(texBack.width, texBack.height), texBack, null, null);
                    m_ButNext.InputDown += OnBtnSkipPressed;
                    ButtonManager.Instance.AddButton(m_ButNext);
                }
                // Without a skip, FadeOut starts when the 8 s text time ends.
                if (Time.time > m_TimeStart + m_DisplayTextDuration) {
                    m_CurState = State.FadeOut;
                    m_TimeStart = Time.time;
                }
                break;
            case State.FadeOut:
                if (!m_StartFade) {
                    m_StartFade = true;
                }
                // After the 1 s fade, the overlay keeps the faded colour and the level load
                // starts. LoadingScene has no way out, so LoadFirstLevel runs only once.
                if (Time.time > m_TimeStart + m_FadeToBlackDuration)
                {
                    m_CurState = State.LoadingScene;
                    m_TimeStart = Time.time;
                    m_FadeGuiTex.color = m_FadeCol;
                    m_FadeGuiTex.enabled = true;
                    LoadFirstLevel ();
                }
                break;
            default:
                break;
            }

            // Buttons get input updates in every state, but they are drawn only during
            // DisplayText.
            ButtonManager.Instance.Update();
        }

        /// <summary>
        /// Draws the forest twice, the second copy turned 180° about the screen centre so it
        /// mirrors at the top. The rotation is undone so later GUI drawing is not rotated.
        /// </summary>
        private void DrawForest ()
        {
            GUI.DrawTexture(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_ForestRect1, false), m_ForestTex1);

            // Screen sizes are integers, so an odd width or height is halved with truncation.
            Vector2 pivot = new Vector2(Screen.width/2, Screen.height/2);
            UnityEngine.GUIUtility.RotateAroundPivot(180f, pivot);
            GUI.DrawTexture(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_ForestRect1, false), m_ForestTex1);
            UnityEngine.GUIUtility.RotateAroundPivot(-180f, pivot);
        }

        private void DrawFadeToBlack ()
        {
            Color oldCol = GUI.color;
            // Alpha grows by 1 / 1.0 = 1 per second, once a frame on the repaint event. The
            // previous GUI.color is restored afterwards so other GUI drawing keeps its own tint.
            if (Event.current.type == EventType.Repaint)
                m_FadeCol.a += (1.0f / m_FadeToBlackDuration) * Time.deltaTime;
            GUI.color = m_FadeCol;
            GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), m_FadeGuiTex.texture);
            GUI.color = oldCol;
        }

        /// <summary>
        /// Skipping jumps to FadeOut and restarts its timer; the text stops being drawn and
        /// updated.
        /// </summary>
        void OnBtnSkipPressed() {
            m_CurState = State.FadeOut;
            m_TimeStart = Time.time;
        }

        protected override void OnGUI()
        {
            base.OnGUI();

            if (m_CurState != State.LoadingScene)
                DrawForest();

            switch (m_CurState)
            {
            case State.ForestMove:
                // OnGUI runs several times per frame, so movement happens only on Repaint. The
                // forest moves down 0.3 of its height over 1.2 s; a 300 px texture moves 90 px, or
                // 75 px/s.
                if (Event.current.type == EventType.Repaint)
                    m_ForestRect1.y += ((float) m_ForestTex1.height*0.3f/m_ForestMoveDuration)*Time.deltaTime;
                break;
            case State.DisplayText:
                // Built once, on the first DisplayText pass. The font is set so that the measured
                // size matches, and the text is centred horizontally with its middle at a quarter
                // of the reference screen height.
                if (m_ActionShowText == null)
                {
                    string forestText = TextManager.Instance.Get("Goal.YouMust");
                    GUI.skin.font = FontManager.GetFontTitle(3).font;
                    Vector2 textSize = TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenToIpad(TalreLin.Algebra.Utilities.GUIUtility.MeasureString(forestText), false);
                    Rect textRect = new Rect(
                                        TalreLin.Algebra.Utilities.GUIUtility.IpadScreen.x/2 - textSize.x/2,
                                        TalreLin.Algebra.Utilities.GUIUtility.IpadScreen.y/4 - textSize.y/2,
                                        textSize.x,
                                        textSize.y
                                    );
                    // Typed out at 20 letters per second, drawn in black and not re-centred inside
                    // its rect.
                    m_ActionShowText = new ActionShowText(
                                            textRect,
                                            FontManager.Type.Title,
                                            3,
                                            "Goal.YouMust",
                                            m_DisplayTextDuration,
                                            Color.black,
                                            true
                                        ){
                        m_CenterInRect = false,
                        m_NbLetterPerSec = 20.0f
                    };

                    m_ActionShowText.StartAction();
                }

                m_ActionShowText.OnGUI();
                ButtonManager.Instance.OnGUI();
                break;
            case State.FadeOut:
                if (m_StartFade) {
                    DrawFadeToBlack();
                }

                break;
            case State.LoadingScene:
                // The overlay keeps drawing while loading, with alpha still rising each repaint,
                // so the screen stays black.
                DrawFadeToBlack();
                break;
            case State.Start:
            case State.HaloAppears:
            case State.EyesAppears:
            case State.DisapearBox:
            default:
                break;
            }
        }

        /// <summary>
        /// Starts chapter 0 with the current level bundle key and queues sub-level 0 of level 0. It
        /// sets ScMenuLevel as the scene to return to, then loads the MathPlay scene.
        /// </summary>
        private void LoadFirstLevel()
        {
            ScMenuChap_DB2.StartChapter_LL(0, levelBundleManager.GetCurrentLevelBundleKey());
            profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(0, 0);
            Menu.sceneToLoadBackOnReturn = "ScMenuLevel";
            DragonTextureUtility.SetChapter(0);
            LoadScene("MathPlay", true, false, null);
        }
    }
}
