/*
 * Shows the all-chapters-complete screen. Start builds one dragon per chapter in the ChapterBank,
 * hides the halo and totals every chapter's starMax. It also marks practice unlocked and saves and
 * persists the progression. Each frame, Update lets InternalUpdate take the frame unless the
 * age-gate popup is open. It then spirals the dragons once around the centre while they bounce,
 * fades the halo in, and turns a Fire1 press into a move to the diploma scene or the intro. OnGUI
 * draws the profile avatar, the mastered title and the collected/possible star count. OnDestroy
 * releases the dragon textures.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.Localization;

using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus.Tests;
using TalreLin.Algebra.Menus.Victory;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using TalreLin.Algebra.Menus.AgeGate;
using Zenject;
using static TalreLin.Algebra.App.ProfileContext;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Victory
{
    public class ScWinAll : Menu
    {
        /// <summary>
        /// Seconds after m_StartTime before the halo starts fading in.
        /// </summary>
        private readonly float m_HaloAppearDelay = 0.1f;
        private readonly float m_HaloAppearsDuration = 1f;
        public Color m_TextColor = Color.white;
        /// <summary>
        /// Scale applied to the star icon's height, relative to the reference screen.
        /// </summary>
        private readonly float m_EtoileResize = 0.4f;

        [Inject]
        private IAppContextServiceLayer appContextServiceLayer;
        [Inject]
        private AccountServices.Profiles.Views.ProfileViewData profile;
        [Inject]
        private ChapterBank chapterBank=null;
        [SerializeField]
        private GUITexture victoryBackground = null;

        /// <summary>
        /// One GameObject per chapter; index i holds chapter i + 1, named 'Dragon&lt;i+1&gt;' so
        /// OnDestroy can find it again.
        /// </summary>
        private GameObject[] m_Dragon;
        private int m_NbChapters;
        private GameObject m_Halo;
        private float m_StartTime;
        private int m_StarTot;
        private int m_StarMax;
        /// <summary>
        /// Multiplies half the texture size, so a value of 2 draws each dragon at its texel size
        /// times the bounce factor.
        /// </summary>
        private float factScreenSmall;

        public GameObject m_ButRate;

        public GameObject m_ButFB;

        private Rect m_RectRate;
        private Rect m_RectFB;

        public AgeGatePopUp m_AgeGatePopUp;


        void Start()
        {

            
            CreateBackButton("Intro");

            // The dragon count follows the ChapterBank, so the circle spacing in UpdateScWin
            // adapts to it.
            m_NbChapters = chapterBank.chapters.Count;
            m_Dragon = new GameObject[m_NbChapters];
            factScreenSmall = 2f;
            string dragonPath = "DragonsDemi";
            for (int i = 0; i < m_Dragon.Length; i++)
            {
                m_Dragon[i] = new GameObject("Dragon" + (i + 1).ToString());
                Transform dragonTrans = m_Dragon[i].transform;
                // Centre of the screen in viewport units. With x/y scale 0, the drawn size comes
                // from pixelInset alone.
                dragonTrans.position = new Vector3(0.5f, 0.5f, 2f);
                dragonTrans.localScale = new Vector3(0f, 0f, 1f);

                GUITexture dragonGUI = m_Dragon[i].AddComponent<GUITexture>();
                dragonGUI.pixelInset = new Rect(-220f, -210f, 443f, 420f);
                // Hidden until the first UpdateScWin sets its animated inset.
                dragonGUI.enabled = false;
                if (dragonGUI != null)
                {
                    Texture2D texture = null;
                    // Path has the form 'DragonsDemi/L<n>_08', e.g. 'DragonsDemi/L1_08' for the
                    // first dragon.
                    TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref texture, dragonPath + "/L" + (i + 1).ToString() + "_08");
                    dragonGUI.texture = texture;
                    if (dragonGUI.texture == null && appStatusManager.screen != AppStatusManager.Screen.Small)
                    {
                        dragonPath += "Demi";
                        Texture2D texture2 = null;
                        TalreLin.Algebra.Utilities.TextureUtility.LoadFromBytes(ref texture2, dragonPath + "/L" + (i + 1).ToString() + "_08");
                        dragonGUI.texture = texture2;
                        factScreenSmall = 2f;
                    }
                    dragonGUI.pixelInset = GUIUtility.AdaptToScreenRect(dragonGUI.pixelInset);
                }
            }

            m_TexEtoile = Resources.Load("Images/MenuWin2/etoile") as Texture2D;
            FindAndAdaptToScreenRect(victoryBackground.name);

            m_StartTime = Time.time;

            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/win_game_clap"));


            m_Halo = GameObject.Find("Halo");
            m_Halo.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectKeepRatio(m_Halo.GetComponent<GUITexture>().pixelInset);
            Color haloColor = m_Halo.GetComponent<GUITexture>().color;
            haloColor.a = 0f;
            m_Halo.GetComponent<GUITexture>().color = haloColor;

            // m_StarMax sums every chapter's starMax, so the label reads collected/possible. For
            // example, three chapters of 30 stars with 72 collected show '72/90'.
            m_StarTot = progressionManager.Progression.GetOrCreateBundle().Stars;
            foreach (ChapterPrototype prot in chapterBank.chapters)
            {
                m_StarMax += prot.starMax;

            }

            // Practice is unlocked here; the progression is saved and persisted right away.
            progressionManager.Progression.practiceUnlocked = true;
            progressionManager.Save();
            dataStorageManager.PersistChanges();
        }

        /// <summary>
        /// Fire1 presses within 0.1 s of Start are ignored. After that, a press opens ScDiploma
        /// with Intro as the return scene when the diploma feature is available, otherwise Intro.
        /// </summary>
        void HandleClicks()
        {
            if (Time.time - m_StartTime > 0.1f)
            {

                if (Input.GetButtonDown("Fire1"))
                {
                    if (!appContextServiceLayer.CanUseDiplomaFeature())
                    {
                        LoadScene("Intro");
                    }
                    else
                    {
                        sceneToLoadBackOnReturn = "Intro";
                        LoadScene("ScDiploma");
                    }
                }
            }
        }

        /// <summary>
        /// Each dragon's size is texture/2 · f · factScreenSmall. Dragon i starts at angle i·2π/n
        /// and eases toward that angle + 2π with weight 1 - e^(-t/0.6), so each makes one full turn
        /// and ends evenly spaced. With 10 dragons, dragon 2 starts at 0.4π and has turned about
        /// 0.63 of a circle by t = 0.6 s.
        /// </summary>
        void UpdateScWin()
        {
            float t = Time.time - m_StartTime;

            // Same damped bounce as the chapter screen: it dips to about 0.35, overshoots to about
            // 1.27, then settles at 1.
            float f = 1f - Mathf.Exp(-t / 0.6f) * Mathf.Sin(t * 6f);
            Rect pixelInset = new Rect();
            for (int i = 0; i < m_Dragon.Length; i++)
            {
                pixelInset.width = m_Dragon[i].GetComponent<GUITexture>().texture.width / 2 * f * factScreenSmall;
                pixelInset.height = m_Dragon[i].GetComponent<GUITexture>().texture.height / 2 * f * factScreenSmall;

                float angleStart = i * Mathf.PI * 2 / m_Dragon.Length;
                float angleEnd = i * Mathf.PI * 2 / m_Dragon.Length + Mathf.PI * 2;
                float ftmp = 1f - Mathf.Exp(-t / 0.6f);

                float angle = angleStart * (1f - ftmp) + angleEnd * ftmp;

                // The circle radius follows the bounce too, so the ring shrinks and swells with
                // the dragons.
                float radiusMax = 300 * f;

                // Subtracting half the size centres each dragon's rect on its point of the circle.
                pixelInset.x = Mathf.Cos(angle) * radiusMax - pixelInset.width / 2;
                pixelInset.y = Mathf.Sin(angle) * radiusMax - pixelInset.height / 2;
                m_Dragon[i].GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRectInBetween(pixelInset, 0.5f, 0.35f);
                m_Dragon[i].GetComponent<GUITexture>().enabled = true;
            }

            //Halo
            if (t > m_HaloAppearDelay)
            {
                Color newHaloCol = m_Halo.GetComponent<GUITexture>().color;
                if (newHaloCol.a < 0.5f)
                {
                    newHaloCol.a += 0.5f / m_HaloAppearsDuration * Time.deltaTime;
                    m_Halo.GetComponent<GUITexture>().color = newHaloCol;
                }
            }
        }

        /// <summary>
        /// InternalUpdate can end the frame early, but only while the age gate is closed. The
        /// animation runs even under an open gate, clicks are handled only when it is closed, and a
        /// back press while it is open resets it.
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
        /// Draws nothing once the scene is being left; GUI color and skin are restored at the end.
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


            if (profile.avatar != null)
            {
                Texture2D profTex = profile.avatar.texture;
                // The avatar height scales with the screen: a 256-pixel avatar with a 768
                // reference on a 1536-pixel screen draws 512 high. Its width keeps the texture's
                // aspect, and it is centred and shifted 30 scaled units down.
                float height = profTex.height * Screen.height / GUIUtility.RefScreen.y;
                float width = (float)height * profTex.width / profTex.height;

                GUI.DrawTexture(new Rect(Screen.width / 2f - width / 2, Screen.height / 2f - height / 2 + 30f * (Screen.height / GUIUtility.RefScreen.y), width, height), profTex);
            }

            DrawText();

            GUI.skin.font = FontManager.GetFontTitle(2).font;
            GUI.color = m_TextColor;

            if (m_TexEtoile != null)
            {
                // The count ends 15% of screen width (times the reference ratio) right of centre,
                // at 51% of screen height; the icon sits 5 scaled units after it.
                Rect etoileRect = new Rect(Screen.width / 2f + Screen.width * 0.15f * GUIUtility.GetScreenRefRatio(),
                                                      Screen.height * 0.51f,
                                                      200f * GUIUtility.GetScreenRefRatio(),
                                                      100f);
                string strChap = m_StarTot.ToString() + "/" + m_StarMax.ToString();
                Vector2 measure = GUIUtility.MeasureString(strChap);
                etoileRect.x -= measure.x;

                GUI.color = m_TextColor;
                GUI.Label(etoileRect, strChap);
                Rect rectStar = etoileRect;
                rectStar.x += measure.x + 5f * GUIUtility.GetScreenRefRatio();
                rectStar.height = m_TexEtoile.height * m_EtoileResize * (Screen.height / GUIUtility.RefScreen.y);
                // The icon width comes from its height and the texture's aspect ratio.
                rectStar.width = rectStar.height * m_TexEtoile.width / m_TexEtoile.height;
                rectStar.y += measure.y / 3 - rectStar.height / 2;
                GUI.DrawTexture(rectStar, m_TexEtoile);
            }

            GUI.color = OriginalHGUIColor;
            GUI.skin = SkinBank;

            if (popupCamera != null)
            {
                popupCamera.Render();
            }
        }

        /// <summary>
        /// The label alignment is saved and restored, so MiddleCenter applies only to this title,
        /// which sits 130 reference units above the screen middle.
        /// </summary>
        private void DrawText()
        {
            GUI.skin.font = FontManager.GetFontTitle(3).font;
            GUI.color = m_TextColor;
            TextAnchor txtAnc = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;

            string line1 = TextManager.Instance.Get("Win.Mastered");
            Vector2 line1Measure = GUIUtility.MeasureString(line1);
            GUIUtility.DrawTextXCentered(Screen.height / 2f - line1Measure.y / 2 - 130f * (Screen.height / GUIUtility.RefScreen.y), line1);

            GUI.skin.label.alignment = txtAnc;
        }

        /// <summary>
        /// Looks each dragon up again by its 'Dragon&lt;n&gt;' name, then detaches and destroys its
        /// texture; objects or textures already gone are skipped.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < m_Dragon.Length; i++)
            {
                m_Dragon[i] = GameObject.Find("Dragon" + (i + 1).ToString());
                if (m_Dragon[i] != null)
                {
                    GUITexture texture = m_Dragon[i].GetComponent<GUITexture>();
                    if (texture != null)
                    {
                        if (texture.texture != null)
                        {
                            Texture2D tx = (Texture2D)texture.texture;

                            texture.texture = null;
                            TalreLin.Algebra.Utilities.TextureUtility.DestroyTex(ref tx);

                        }
                    }
                }
            }
        }

        Texture2D m_TexEtoile = null;
    }
}
