/*
 * Shows the end-of-chapter victory screen. Start loads the chapter's background, its two
 * foreground layers, the chapter's dragon and the halo, adds a next button and records the start
 * time that all animation is timed from. Each frame, Update first lets the base menu's
 * InternalUpdate take the frame, unless the age-gate popup is open. It then bounces the dragon,
 * fades the halo in and handles solution-tester clicks. OnGUI draws the flag, the localized title
 * lines, the star total, the foreground layers and the buttons. Pressing next picks the following
 * scene from the side, the chapter number and rate-app eligibility.
 */
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;

using LevelRecorderInputInfoReader=TalreLin.Algebra.Core.Levels.LevelRecorder.InputInfoReader;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using TalreLin.LegacyGUIElements;
using TalreLin.Algebra.Menus.Tests;
using UnityEngine;
using TalreLin.Algebra.App;
using System;
using TalreLin.Algebra.Menus.AgeGate;
using Zenject;
using TalreLin.Algebra.Analytics;
using static TalreLin.Algebra.App.ProfileContext;
using UniRx;

namespace TalreLin.Algebra.Menus.Victory
{
    public class ScWin1 : Menu
    {
        private float m_ScreenDisplayDuration = 4.5f;
        /// <summary>
        /// Seconds after m_StartTime before the halo starts fading in.
        /// </summary>
        private readonly float m_HaloAppearDelay = 1f;
        /// <summary>
        /// Time for the halo alpha to climb from 0 to 0.5; each frame adds 0.5 / this *
        /// Time.deltaTime.
        /// </summary>
        private readonly float m_HaloAppearsDuration = 1f;
        /// <summary>
        /// A 2x2 inset centred on the anchor, used by Start as the dragon's starting inset before
        /// UpdateScWin sizes it from m_DragonRectFinal.
        /// </summary>
        private readonly Rect m_DragonRect = new Rect(-1f, -1f, 2f, 2f);
        /// <summary>
        /// One-based chapter number, overwritten in Start from currentChapterId + 1; it picks the
        /// dragon texture, fills the title text and drives the branching in OnBtnSkipPressed.
        /// </summary>
        public int m_NumChapter = 1;
        public Color m_TextColor = Color.white;
        /// <summary>
        /// Scale applied to the star icon's texture size beside the star count.
        /// </summary>
        private readonly float m_EtoileResize = 0.8f;

        [Inject]
        private IAppContextServiceLayer appContextServiceLayer;
        [SerializeField]
        private GUITexture victoryBackground = null;

        private GameObject m_Dragon;
        private GameObject m_Halo;
        private GUISkin m_TextSkin1;
        private GUISkin m_TextSkin2;
        /// <summary>
        /// Time.time at the end of Start; UpdateScWin measures elapsed time from here.
        /// </summary>
        private float m_StartTime;
        /// <summary>
        /// Full-size, screen-adapted dragon inset centred on its anchor; UpdateScWin multiplies
        /// every component by the bounce factor.
        /// </summary>
        private Rect m_DragonRectFinal;
        /// <summary>
        /// While this popup is open, Update skips InternalUpdate and click handling, and a back
        /// press resets the popup.
        /// </summary>
        public AgeGatePopUp m_AgeGatePopUp;

        void Start()
        {
            CreateBackButton("");

            // Title font 3 is used for the chapter-finished line and the star count, font 2 for
            // the congratulation line.
            m_TextSkin1 = FontManager.GetFontTitle(3);
            m_TextSkin2 = FontManager.GetFontTitle(2);

            m_ClickDone = false;

            // Background and foregrounds load only when the background GUITexture is assigned;
            // otherwise the foreground textures stay null and OnGUI skips them.
            if (victoryBackground != null)
            {
                string bgNameNoExt = chapterManager.currentChapter.prototype.backgroundImage;
                TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref m_BgTex, "Images/fond/" + bgNameNoExt);

                victoryBackground.texture = m_BgTex;

                // Foreground names are built from the background name with every trailing 'b'
                // removed, so a background 'isle3b' would pair with 'isle3Plan1' and 'isle3Plan2'.
                bgNameNoExt = bgNameNoExt.TrimEnd('b');

                TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref m_TheTexFrontL, "Images/fond/" + bgNameNoExt + "Plan1");
                TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref m_TheTexFrontR, "Images/fond/" + bgNameNoExt + "Plan2");

                // Ratio of real screen height to the reference height. If the reference height
                // were 768 on a 1536-pixel screen, factReso would be 2 and the layers would draw
                // at twice their texel size.
                float factReso = (float)Screen.height / GUIUtility.RefScreen.y;
                if (m_TheTexFrontL != null)
                {
                    // The left layer is pinned to the top-left corner.
                    m_RectTexFrontL = new Rect(0, 0, factReso * m_TheTexFrontL.width, factReso * m_TheTexFrontL.height);
                }
                if (m_TheTexFrontR != null)
                {
                    // The right layer's x is the screen width minus its scaled width, so it
                    // touches the right edge.
                    m_RectTexFrontR = new Rect(Screen.width - factReso * m_TheTexFrontR.width, 0, factReso * m_TheTexFrontR.width, factReso * m_TheTexFrontR.height);
                }
            }

            m_Halo = GameObject.Find("Halo");
            // The halo inset is rescaled to the screen with its aspect kept, and its alpha starts
            // at 0 so UpdateScWin can fade it in.
            m_Halo.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(m_Halo.GetComponent<GUITexture>().pixelInset);
            Color haloColor = m_Halo.GetComponent<GUITexture>().color;
            haloColor.a = 0f;
            m_Halo.GetComponent<GUITexture>().color = haloColor;

            m_FlagTex = Resources.Load("Images/Tutorial/NewPowerN") as Texture2D;
            // Centred on the iPad reference width and raised 10 units; OnGUI re-adapts this rect
            // every frame and recentres it on the real screen.
            m_FlagRect = new Rect(GUIUtility.IpadScreen.x / 2f - m_FlagTex.width / 2f, -10f, m_FlagTex.width, m_FlagTex.height);


            // currentChapterId is zero-based, so chapter id 0 shows as chapter 1.
            m_NumChapter = chapterManager.currentChapterId + 1;

            Texture2D tex = Resources.Load("Images/MenuWin2/BtnSuivant") as Texture2D;

            // Placed at 85% across and 75% down in normalized coordinates, sized from its texture
            // times the reference ratio.
            DBButton nexButton = new DBButton("WinChapNext",
                                             new Vector2(0.85f, 0.75f), new Vector2(tex.width, tex.height) * GUIUtility.GetScreenRefRatio(),
                                             tex);
            nexButton.InputDown += OnBtnSkipPressed;
            ButtonManager.Instance.AddButton(nexButton);


            m_TexEtoile = Resources.Load("Images/MenuWin2/etoile") as Texture2D;

            m_Dragon = GameObject.Find("Dragon");
            // Small screens use the 'DragonsDemi' set, whose textures are drawn at double size.
            string DragonPath = "Dragons";
            if (appStatusManager.screen == AppStatusManager.Screen.Small)
            {
                DragonPath += "Demi";
            }
            Texture2D texture = null;

            // The path has the form '<set>/L<chapter>_08', e.g. 'Dragons/L3_08' for chapter 3 on a
            // screen that is not small.
            TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref texture, DragonPath + "/L" + (m_NumChapter).ToString() + "_08");
            m_Dragon.GetComponent<GUITexture>().texture = texture;
            float size = 1f;
            if (appStatusManager.screen == AppStatusManager.Screen.Small)
            {
                size = 2f;
            }

            // If the full-size dragon is missing on a screen that is not small, the Demi set is
            // tried instead and drawn at double size.
            if (m_Dragon.GetComponent<GUITexture>().texture == null && appStatusManager.screen != AppStatusManager.Screen.Small)
            {
                DragonPath += "Demi";
                Texture2D texture2 = null;
                TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref texture2, DragonPath + "/L" + (m_NumChapter).ToString() + "_08");
                m_Dragon.GetComponent<GUITexture>().texture = texture2;
                size = 2f;
            }
            // The final rect is centred on the anchor: a 200x150 texture at size 2 gives (-200,
            // -150, 400, 300) before screen adaptation.
            if (m_Dragon != null && m_Dragon.GetComponent<GUITexture>().texture != null)
            {
                m_DragonRectFinal.width = m_Dragon.GetComponent<GUITexture>().texture.width * size;
                m_DragonRectFinal.height = m_Dragon.GetComponent<GUITexture>().texture.height * size;
                m_DragonRectFinal.x = -m_DragonRectFinal.width / 2f;
                m_DragonRectFinal.y = -m_DragonRectFinal.height / 2f;
                m_DragonRectFinal = GUIUtility.AdaptToScreenRectKeepRatio(m_DragonRectFinal);
                m_Dragon.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(m_DragonRect);
            }

            FindAndAdaptToScreenRect(victoryBackground.name);

            // Recorded after all loading, so the load time does not eat into the bounce and halo
            // timing.
            m_StartTime = Time.time;

            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/win_chapter_alt"));
            // Clears the buttons already in the list; the next button, still queued by AddButton
            // above, is not among them and stays.
            ButtonManager.Instance.ClearAllButtons();
            ButtonManager.Instance.ClearCache();

            SetDefaultFadeTexture();
        }

        /// <summary>
        /// On side A, the chapter 4 diploma takes priority when the feature is available, then
        /// chapter 10 goes to ScVictoryAll. Chapter 1 requests an app rating when allowed, and
        /// every other case opens the chapter menu. Any other side goes to the practice chapter
        /// menu.
        /// </summary>
        private void OnBtnSkipPressed()
        {
            // Ignores presses while the menu is already leaving the scene.
            if (isLeavingScene)
            {
                return;
            }

            if (IntroMenu.IsSideA())
            {
                if (appContextServiceLayer.CanUseDiplomaFeature() && m_NumChapter == 4)
                {
                    // Stored before loading ScDiplomaInter as the scene to return to.
                    sceneToLoadBackOnReturn = "ScMenuChap";
                    LoadScene("ScDiplomaInter"); //Reward Game Level4
                }
                else if(m_NumChapter==10)
                {
                    LoadScene("ScVictoryAll");
                }
                else if
                (
                    m_NumChapter == 1
                    && AppContextService.CanShowRateAppDialog()
                )
                {
                    // Both the result and the error path continue to the chapter menu, so the
                    // screen moves on whether or not the review request succeeds. AddTo ties the
                    // subscription to this component's lifetime.
                    AppContextService.RequestRateApp()
                    .Subscribe(x =>
                    {
                        Debug.Log("requesting review result:" + x);
                        ContinueToChaptersMenu();
                    },
                    ex =>
                    {
                        Debug.LogException(new Exception("exception requesting review:" + ex));
                        ContinueToChaptersMenu();
                    })
                    .AddTo(this);
                    // A disabled MonoBehaviour gets no Update or OnGUI calls, so animation,
                    // drawing and clicks stop while the request is pending.
                    this.enabled = false;
                }
                else
                {
                    ContinueToChaptersMenu();
                }
            }
            else
            {
                LoadScene(PrefMgr.m_Game_MenuChapPractice);
            }
        }

        private void ContinueToChaptersMenu()
        {
            LoadScene(PrefMgr.m_Game_MenuChapitre);
        }

        /// <summary>
        /// Acts only in solution-tester mode. The first frame it sees the tester flag, it advances
        /// the test sequence through ScTest2.Next and sets m_ClickDone, so it fires once per
        /// screen.
        /// </summary>
        void HandleClicks()
        {
            float t = Time.time - m_StartTime;

            if (LevelRecorderInputInfoReader.m_SolutionTester && !m_ClickDone)
            {
                if (LevelRecorderInputInfoReader.m_SolutionTester)
                {
                    ScTest2.Next(sceneContextLoader);
                    m_ClickDone = true;
                }
                else if (IntroMenu.IsSideA())
                {
                    LoadScene(PrefMgr.m_Game_MenuChapitre);
                }
                else
                {
                    LoadScene(PrefMgr.m_Game_MenuChapPractice);
                }
            }
        }

        void UpdateScWin()
        {
            float t = Time.time - m_StartTime;

            if (IntroMenu.IsSideA())
            {
                // Damped bounce f = 1 - e^(-t/0.6)·sin(6t). It starts at 1, shrinks to about 0.35
                // near t = 0.26 s (e^-0.43 ≈ 0.65, sin ≈ 1), overshoots to about 1.27 near t =
                // 0.79 s, then settles at 1.
                float f = 1f - Mathf.Exp(-t / 0.6f) * Mathf.Sin(t * 6f);
                m_Dragon.GetComponent<GUITexture>().pixelInset = new Rect(m_DragonRectFinal.x * f,
                                                                                                m_DragonRectFinal.y * f,
                                                                                                m_DragonRectFinal.width * f,
                                                                                                m_DragonRectFinal.height * f);
                m_Dragon.GetComponent<GUITexture>().enabled = true;

                //Halo
                if (t > m_HaloAppearDelay)
                {
                    Color newHaloCol = m_Halo.GetComponent<GUITexture>().color;
                    if (newHaloCol.a < 0.5f)
                    {
                        // With a duration of 1, alpha goes from 0 to 0.5 in about a second. It
                        // stops rising once it reaches 0.5, possibly one frame's step past it.
                        newHaloCol.a += 0.5f / m_HaloAppearsDuration * Time.deltaTime;
                        m_Halo.GetComponent<GUITexture>().color = newHaloCol;
                    }
                }
            }
        }

        /// <summary>
        /// InternalUpdate can end the frame early, but only while the age gate is closed. The
        /// animation runs even under an open gate, and clicks are handled only when it is closed.
        /// </summary>
        public void Update()
        {
            if (!m_AgeGatePopUp.IsOpened)
            {
                if (InternalUpdate())
                {
                    return;
                }
            }

            UpdateScWin();


            if (!m_AgeGatePopUp.IsOpened)
            {
                HandleClicks();
            }

            if (IsUserTriggersBack() && m_AgeGatePopUp.IsOpened)
            {
                m_AgeGatePopUp.Reset();
            }
        }

        /// <summary>
        /// Flushes textures held by CardPrototypeBank, then asks Unity to unload assets no longer
        /// referenced.
        /// </summary>
        public static void HandleRateButton()
        {
            CardPrototypeBank.FlushAllTexture();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// True only when the chapter number equals ScMenuChapBase.NB_ISLANDS.
        /// </summary>
        private static bool IsLastChapter(int _Chapter)
        {
            return (_Chapter == ScMenuChapBase.NB_ISLANDS);
        }

        /// <summary>
        /// Draws nothing once the scene is being left. The incoming GUI.color is restored after the
        /// text, and the skin reference is put back before the foregrounds.
        /// </summary>
        protected override void OnGUI()
        {
            base.OnGUI();
            if (isLeavingScene)
            {
                return;
            }

            GUISkin SkinBank = GUI.skin;
            Color OriginalHGUIColor = GUI.color;

            // Re-adapted every frame and recentred on the real screen width.
            Rect rect = GUIUtility.AdaptToScreenRectKeepRatio(m_FlagRect);
            rect.x = Screen.width / 2f - rect.width / 2f;

            // Rotating 180° around the rect centre draws the flag upside down; the opposite
            // rotation right after undoes it for everything drawn later.
            UnityEngine.GUIUtility.RotateAroundPivot(180f, rect.center);
            GUI.DrawTexture(rect, m_FlagTex);
            UnityEngine.GUIUtility.RotateAroundPivot(-180f, rect.center);

            GUI.skin.font = m_TextSkin1.font;

            GUI.color = m_TextColor;
            // The first line sits 55 reference pixels down, scaled by screen height.
            float firstLinePos = 55 * Screen.height / GUIUtility.RefScreen.y;
            Vector2 retVec = GUIUtility.DrawTextXCentered(firstLinePos, TextManager.Instance.Get("ChapterWin.ChapterXFinished", m_NumChapter));
            // The second line goes at firstLinePos + retVec.y + size/4. With firstLinePos 55 and
            // retVec.y 95, size is 40 and that line lands at 160.
            float size = retVec.y - firstLinePos;

            GUI.skin.font = m_TextSkin2.font;
            GUIUtility.DrawTextXCentered(firstLinePos + retVec.y + size / 4, TextManager.Instance.Get("ChapterWin.Congrats"));

            GUI.color = OriginalHGUIColor;
            GUI.skin.font = m_TextSkin1.font;

            if (m_TexEtoile != null)
            {
                // The count ends at the screen centre: the label starts at centre minus its
                // measured width. The star icon follows 10 scaled units to its right, vertically
                // centred on the text.
                Rect etoileRect = new Rect(Screen.width / 2f,
                                                      Screen.height - 100f * GUIUtility.AdaptScreenHeightFactor(),
                                                      200f,
                                                      100f);
                // Read from the progression bundle on every GUI pass.
                int starTot=progressionManager.Progression.GetOrCreateBundle().Stars;
                string strChap = starTot.ToString();
                Vector2 measure = GUIUtility.MeasureString(strChap);
                etoileRect.x -= measure.x;

                GUI.Label(etoileRect, strChap);
                Rect rectStar = etoileRect;
                rectStar.x += measure.x + 10f * GUIUtility.AdaptScreenWidthFactor();
                rectStar.width = m_TexEtoile.width * m_EtoileResize * GUIUtility.AdaptScreenWidthFactor();
                rectStar.height = m_TexEtoile.height * m_EtoileResize * GUIUtility.AdaptScreenHeightFactor();
                rectStar.y += measure.y / 2 - rectStar.height / 2;
                GUI.DrawTexture(rectStar, m_TexEtoile);
            }

            // The foregrounds are drawn after the text, so they cover it where they overlap;
            // buttons come next, and the popup camera renders last on top.
            GUI.skin = SkinBank;

            if (m_TheTexFrontR != null)
            {
                GUI.DrawTexture(m_RectTexFrontR, m_TheTexFrontR);
            }
            if (m_TheTexFrontL != null)
            {
                GUI.DrawTexture(m_RectTexFrontL, m_TheTexFrontL);
            }
            ButtonManager.Instance.OnGUI();

            if (popupCamera != null)
            {
                popupCamera.Render();
            }
        }

        /// <summary>
        /// Only the dragon's texture is released here: it is detached from the GUITexture first,
        /// then destroyed through TextureUtility.DestroyTex.
        /// </summary>
        void OnDestroy()
        {
            if (m_Dragon != null)
            {
                if (m_Dragon.GetComponent<GUITexture>().texture != null)
                {
                    Texture2D tx = (Texture2D)m_Dragon.GetComponent<GUITexture>().texture;

                    m_Dragon.GetComponent<GUITexture>().texture = null;
                    TalreLin.Algebra.Utilities.TextureUtility.DestroyTex(ref tx);
                }

            }
        }

        /// <summary>
        /// The background texture is released when the menu is disabled.
        /// </summary>
        protected override void InternalOnDisable()
        {
            base.InternalOnDisable();
            TalreLin.Algebra.Utilities.TextureUtility.DestroyTex(ref m_BgTex);
        }

        /// <summary>
        /// Set once the solution tester has been advanced; reset to false in Start.
        /// </summary>
        public bool m_ClickDone;

        protected override bool BackButtonReturnsWhereItBelongs()
        {
            return true;
        }

        Texture2D m_TexEtoile = null;

        Texture2D m_FlagTex = null;
        Rect m_FlagRect;

        Texture2D m_TheTexFrontL;
        Texture2D m_TheTexFrontR;
        Rect m_RectTexFrontL;
        Rect m_RectTexFrontR;

        /// <summary>
        /// Loaded in Start only when victoryBackground is set; released in InternalOnDisable.
        /// </summary>
        Texture2D m_BgTex = null;
        #region SHARE_RECORD_GIF
        static string[] FBNames = { "Ohh Dragons!", "Wait a minute...sneaky game...is this math?", "I'm well on my way to becoming a math superhero!", "I'm doing math and I'm not bored!", "Who knew I remembered algebra?", "I just solved a fractional equation...", "I think I'm about to be...wait for it", "Pssshhh...algebra is easy", "Solving algebraic equations", "Blowing my mind...just played a game" };
        static string[] FBCaptions = { "... and learning at the same time", "Sneaky!!!!!", "I wish more games like this!", "Incredible!", "Amazing!", "can YOU do that?", "...a math genius!", "I wish I had TalreLin in my math class!", "like a dragon ninja!", "and actually learned algebra!" };
        #endregion
    }
}
