/*
 * Runs the options screen. Start finds the scene's text and button objects by name, gives them
 * fonts, lays out a grid of language flags and fills the localized labels. Each Update fades
 * clicked texts back to white and handles clicks on the flags and volume buttons; the level
 * design, tutorial, editor mode and debug controls respond only when IsWorkVersion is true, and it
 * returns false. OnGUI draws the flags with every language except the current one dimmed, and
 * OnDestroy saves the app status and persists storage.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.LegacyGUIElements;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Options
{
    public class OptionMenu : Menu
    {
        [Inject]
        AppStatusManager appStatusManager;

        [Inject]
        ILevelBundleManager levelBundleManager;

        /// <summary>
        /// Every GUIText found by FindAndResizeText. ResetFont swaps the font of each entry, and
        /// Update fades each material color toward white.
        /// </summary>
        readonly List<GUIText> m_LGO = new List<GUIText>();

        /// <summary>
        /// Tint given to a value text when it is clicked; the fade in Update brings it back to
        /// white over the following frames.
        /// </summary>
        readonly Color m_ColorAction = Color.red;

        /// <summary>
        /// m_LFlag, m_LRFlag and m_LRFlag2 run in parallel, indexed by position in
        /// TextManager.supportedLanguages: the flag texture, its full grid cell, and the inset rect
        /// used for both drawing and hit testing.
        /// </summary>
        readonly List<Texture2D> m_LFlag = new List<Texture2D>();
        readonly List<Rect> m_LRFlag = new List<Rect>();
        readonly List<Rect> m_LRFlag2 = new List<Rect>();
        /// <summary>
        /// Flags per row: with 6, the seventh language starts a second row.
        /// </summary>
        readonly int m_NbFlagPerLine = 6;
        /// <summary>
        /// An alpha of 0.3 dims the flags of languages that are not selected.
        /// </summary>
        readonly Color UnselectedFlagColor = new Color(1f, 1f, 1f, 0.3f);

        GameObject m_LanguageVal;

        GameObject m_MusicPlus;
        GameObject m_MusicMinus;
        GameObject m_SoundPlus;
        GameObject m_SoundMinus;

        GameObject m_LanguageTxt;

        GameObject m_LevelDesignTxt;
        GameObject m_LevelDesignVal;
        GameObject m_LevelDesignVal2;
        GameObject m_OptionTutoTxt;
        GameObject m_OptionTutoVal;

        GameObject m_MusicTxt;
        GameObject m_SoundTxt;

        GameObject m_MusicVal;
        GameObject m_SoundVal;

        GameObject m_EditorModeTxt;
        GameObject m_EditorModeVal;
        /// <summary>
        /// Start uses this to hide the work-only labels, and Update uses it to ignore clicks on
        /// them.
        /// </summary>
        bool IsWorkVersion()
        {
            return false;
        }
        /// <summary>
        /// Rect of the first flag cell; its x is also where each wrapped row starts again.
        /// </summary>
        Rect m_RFlag;
        protected void Start()
        {
            // Setting the intro menu's shared flag here keeps the first-open setup from running
            // again.
            if (!IntroMenu.m_WasAwaken)
            {
                IntroMenu.m_WasAwaken = true;
                MouseFingerAdv.m_EventRectForced = false;
            }

            gamingStatsManager.NotifySelectedOption("Options");

            FindAndAdaptToScreenRect("Background");

            m_LanguageTxt = FindAndResizeText("LanguageTxt", FontManager.Type.Tuto);
            m_LanguageVal = FindAndResizeText("LanguageVal", FontManager.Type.Tuto);
            m_LevelDesignTxt = FindAndResizeText("LevelDesignTxt", FontManager.Type.Tuto);
            m_LevelDesignVal = FindAndResizeText("LevelDesignVal", FontManager.Type.Tuto);
            m_LevelDesignVal2 = FindAndResizeText("LevelDesignVal2", FontManager.Type.Tuto);

            m_LevelDesignTxt.SetActive(IsWorkVersion());
            m_LevelDesignVal.SetActive(IsWorkVersion());
            m_LevelDesignVal2.SetActive(IsWorkVersion());

            m_OptionTutoTxt = FindAndResizeText("OptionTutoTxt", FontManager.Type.Tuto);
            m_OptionTutoVal = FindAndResizeText("OptionTutoVal", FontManager.Type.Tuto);

            m_OptionTutoTxt.SetActive(IsWorkVersion());
            m_OptionTutoVal.SetActive(IsWorkVersion());

            m_MusicTxt = FindAndResizeText("MusicTxt", FontManager.Type.Tuto);
            m_SoundTxt = FindAndResizeText("SoundTxt", FontManager.Type.Tuto);
            m_MusicVal = FindAndResizeText("MusicVal", FontManager.Type.Tuto);
            m_SoundVal = FindAndResizeText("SoundVal", FontManager.Type.Tuto);

            m_EditorModeTxt = FindAndResizeText("EditorModeTxt", FontManager.Type.Tuto);
            m_EditorModeVal = FindAndResizeText("EditorModeVal", FontManager.Type.Tuto);

            m_EditorModeTxt.SetActive(IsWorkVersion());
            m_EditorModeVal.SetActive(IsWorkVersion());

            m_MusicMinus = FindAndResizeButton("MusicMinus");
            m_MusicPlus = FindAndResizeButton("MusicPlus");
            m_SoundPlus = FindAndResizeButton("SoundPlus");
            m_SoundMinus = FindAndResizeButton("SoundMinus");

            CreateBackButton("");

            // Integer division comes before the float store: at a width of 1200, 600 / 6 gives
            // 100, which becomes 130 when the reference ratio is under 0.99, and the height is
            // three quarters of the width (75 or 97.5).
            m_RFlag.width = (Screen.width / 2) / m_NbFlagPerLine;
            if (GUIUtility.GetScreenRefRatio() < 0.99f)
                m_RFlag.width *= 1.3f;
            // The horizontal step between flags is the cell width scaled by the screen ratio, so
            // cells can sit closer together or further apart than their width.
            float shift = m_RFlag.width * GUIUtility.GetScreenRefRatio();
            m_RFlag.height = m_RFlag.width * 3.0f / 4.0f;
            float cx = m_LanguageVal.GetComponent<GUIText>().GetScreenRect().center.x;
            // Centers a full row of six steps on the language value text: with cx 600 and a shift
            // of 100, the row starts at 300.
            m_RFlag.x = cx - shift * m_NbFlagPerLine * 0.5f;
            m_RFlag.y = Screen.height * 0.175f / GUIUtility.GetScreenRefRatio();
            Rect RR = new Rect();
            RR = m_RFlag;

            for (int IDLang = 0; IDLang < TextManager.supportedLanguages.Length; IDLang++)
            {
                // The texture path is built from each language's file extension.
                m_LFlag.Add((Texture2D)Resources.Load("Languages/Flag/Flag_" + TextManager.GetExtension(TextManager.supportedLanguages[IDLang])));
                m_LRFlag.Add(RR);
                Rect RR2 = RR;
                // The hit rect is inset by 10% and shrunk to 80%, then ratio-corrected; x is then
                // reset to the cell's left edge, so only the vertical inset is kept.
                RR2.x += RR.width * 0.1f;
                RR2.y += RR.height * 0.1f;
                RR2.width = RR2.width * 4.0f / 5.0f;
                RR2.height = RR2.height * 4.0f / 5.0f;
                RR2 = GUIUtility.ResizeRectToKeepRatio(RR2);
                RR2.x = RR.x;
                m_LRFlag2.Add(RR2);
                RR.x += shift;
                // After every sixth flag, x goes back to the row start and y moves down one cell
                // height.
                if ((IDLang + 1) % m_NbFlagPerLine == 0)
                {
                    RR.x = m_RFlag.x;
                    RR.y += RR.height;
                }
            }

            // The label reads "Normal" until SetEditorMode writes the actual mode.
            m_EditorModeVal.GetComponent<GUIText>().text = "Normal";

            // ResetFont runs last, so every collected text ends with the title font, not the
            // per-call choice from FindAndResizeText.
            SetLevelDesign();
            SetLanguage();
            ResetFont();
        }

        GameObject FindAndResizeButton(string _GOName)
        {
            // The named object must exist and carry a GUITexture; its pixel inset is rescaled in
            // place for the current screen.
            GameObject ptrGO = GameObject.Find(_GOName);
            ptrGO.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(ptrGO.GetComponent<GUITexture>().pixelInset, false);
            return ptrGO;
        }

        /// <summary>
        /// Applies _FontChoice and registers the object in m_LGO only when it has a GUIText; other
        /// objects are returned unchanged.
        /// </summary>
        GameObject FindAndResizeText(string _GOName, FontManager.Type _FontChoice = FontManager.Type.Tuto)
        {
            GameObject ptrGO = GameObject.Find(_GOName);
            if (ptrGO.GetComponent<GUIText>() != null)
            {
                ptrGO.GetComponent<GUIText>().font = FontManager.GetFont(_FontChoice, (int)FontManager.Align.CENTERED).font;
                m_LGO.Add(ptrGO.GetComponent<GUIText>());
            }
            return ptrGO;
        }

        void ResetFont()
        {
            // Assigns the centered title font and its material to every registered text, so all
            // texts switch together after a language change.
            Font nextF = (FontManager.GetFontTitle(FontManager.Align.CENTERED)).font;
            for (int i = 0; i < m_LGO.Count; i++)
            {
                m_LGO[i].GetComponent<GUIText>().font = nextF;
                m_LGO[i].GetComponent<GUIText>().material = nextF.material;
            }
        }

        void SetLevelDesign()
        {
            m_LevelDesignVal.GetComponent<GUIText>().text = levelBundleManager.GetCurrentLevelBundleKey();
            m_LevelDesignVal2.GetComponent<GUIText>().text = PrefMgr.m_Game.ToString();
        }

        /// <summary>
        /// Toggles the static editor mode: Normal becomes Debug, and any other value becomes
        /// Normal.
        /// </summary>
        void SetEditorMode()
        {
            if (AppStatusManager.editorMode == AppStatusManager.EditorMode.Normal)
                AppStatusManager.editorMode = AppStatusManager.EditorMode.Debug;
            else
                AppStatusManager.editorMode = AppStatusManager.EditorMode.Normal;

            m_EditorModeVal.GetComponent<GUIText>().text = AppStatusManager.editorMode.ToString();
        }

        void SetOptionTuto()
        {
            if (appStatusManager.GetShowTutorial())
                m_OptionTutoVal.GetComponent<GUIText>().text = TextManager.Instance.Get("ON");
            else
                m_OptionTutoVal.GetComponent<GUIText>().text = TextManager.Instance.Get("OFF");
        }
        /// <summary>
        /// Rewrites every localized label after a language switch, including the tutorial and
        /// volume values, then calls CardMultiplicationDivisionUtility.ResetButtonMult.
        /// </summary>
        void SetLanguage()
        {
            m_LanguageTxt.GetComponent<GUIText>().text = TextManager.Instance.Get("Language");
            m_LanguageVal.GetComponent<GUIText>().text = TextManager.Instance.Get("LanguageName");

            m_LevelDesignTxt.GetComponent<GUIText>().text = TextManager.Instance.Get("LevelDesign");

            m_OptionTutoTxt.GetComponent<GUIText>().text = TextManager.Instance.Get("OptionTuto");
            SetOptionTuto();

            m_MusicTxt.GetComponent<GUIText>().text = TextManager.Instance.Get("Music");
            m_SoundTxt.GetComponent<GUIText>().text = TextManager.Instance.Get("Sound");
            SetMusicVolumeText();

            CardMultiplicationDivisionUtility.ResetButtonMult();
        }

        void SetMusicVolumeText()
        {
            // Shows each volume on a 0 to 10 scale, for example 0.7 becomes 7; one call refreshes
            // both the music and sound labels.
            m_MusicVal.GetComponent<GUIText>().text = Mathf.RoundToInt(AudioManager.m_MusicVol * 10.0f).ToString();
            m_SoundVal.GetComponent<GUIText>().text = Mathf.RoundToInt(AudioManager.m_SoundEffectVol * 10.0f).ToString();
        }

        public void Update()
        {
            // When InternalUpdate returns true, the frame's fade and click handling are skipped.
            if (InternalUpdate())
                return;

            for (int i = 0; i < m_LGO.Count; i++)
            {
                Color c = m_LGO[i].material.color;
                // Each channel closes part of its gap to 1 in every frame: a red channel at 0 with
                // deltaTime 0.02 moves to 0.02, then 0.0396, so a red tint eases back to white.
                c.g += (1.0f - c.g) * Time.deltaTime;
                c.b += (1.0f - c.b) * Time.deltaTime;
                c.r += (1.0f - c.r) * Time.deltaTime;
                m_LGO[i].material.color = c;
            }

            GUIText GT = m_LanguageVal.GetComponent<GUIText>();
            for (int IDLang = 0; IDLang < TextManager.supportedLanguages.Length; IDLang++)
            {
                // A hit uses the inset flag rect. The language is set and fonts are reset before
                // the labels are rewritten, and the language value flashes red.
                if (MouseFinger.TestButtonDown(m_LRFlag2[IDLang]))
                {
                    PlayClickButtonSound();
                    appStatusManager.SetCurrentLanguage(TextManager.supportedLanguages[IDLang]);
                    ResetFont();
                    SetLanguage();
                    GT.material.color = m_ColorAction;
                }
            }

            GT = m_EditorModeVal.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(GT))
            {
                PlayClickButtonSound();
                SetEditorMode();
                GT.material.color = m_ColorAction;
            }
            GT = m_LevelDesignVal.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(GT))
            {
                PlayClickButtonSound();
                levelBundleManager.NextLevelBundle();
                SetLevelDesign();
                GT.material.color = m_ColorAction;
            }
            GT = m_LevelDesignVal2.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(GT))
            {
                PlayClickButtonSound();
                // Steps the game value through two enum values: 0 becomes 1 and 1 becomes 0.
                PrefMgr.SetGame((PrefMgr.Game)(((int)PrefMgr.m_Game + 1) % 2));
                SetLevelDesign();
                GT.material.color = m_ColorAction;
            }
            GT = m_OptionTutoVal.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(GT))
            {
                PlayClickButtonSound();
                appStatusManager.ToggleShowTutorial();
                SetOptionTuto();
                GT.material.color = m_ColorAction;
            }
            if (MouseFinger.TestButtonDown(m_MusicPlus.GetComponent<GUITexture>()))
            {
                PlayClickButtonSound();
                // A step of 0.1 is one unit on the displayed 0 to 10 scale.
                AudioManager.AddMusicVol(.1f);
                SetMusicVolumeText();
            }
            if (MouseFinger.TestButtonDown(m_MusicMinus.GetComponent<GUITexture>()))
            {
                PlayClickButtonSound();
                AudioManager.AddMusicVol(-.1f);
                SetMusicVolumeText();
            }
            if (MouseFinger.TestButtonDown(m_SoundPlus.GetComponent<GUITexture>()))
            {
                PlayClickButtonSound();
                AudioManager.AddSoundEffectVol(.1f);
                // SetMusicVolumeText also refreshes the sound label, so sound changes reuse it.
                SetMusicVolumeText();
            }
            if (MouseFinger.TestButtonDown(m_SoundMinus.GetComponent<GUITexture>()))
            {
                PlayClickButtonSound();
                AudioManager.AddSoundEffectVol(-.1f);
                SetMusicVolumeText();
            }

            // The hotspot is a 30 by 30 pixel square in the top-right corner of the screen.
            if (IsWorkVersion() && MouseFinger.TestButtonDown(new Rect(Screen.width - 30, 0, 30, 30)))
            {
                PlayClickButtonSound();
                DebugManager.ToggleDebug();
            }
        }

        protected void OnDestroy()
        {
            // App status is saved before the storage manager persists its changes.
            appStatusManager.Save();
            dataStorageManager.PersistChanges();
        }

        protected override void OnGUI()
        {
            Color tmpC;
            // The base menu draws first; once the scene is leaving, no flags or debug label are
            // drawn.
            base.OnGUI();

            if (isLeavingScene)
                return;

            tmpC = GUI.color;
            for (int IDLang = 0; IDLang < TextManager.supportedLanguages.Length; IDLang++)
            {
                // Only the current language's flag is drawn fully opaque; GUI.color is saved
                // before the loop and restored after it so later GUI calls are not tinted.
                GUI.color = UnselectedFlagColor;
                if (IDLang == (int)appStatusManager.GetCurrentLanguage())
                    GUI.color = Color.white;
                GUI.DrawTexture(m_LRFlag2[IDLang], m_LFlag[IDLang]);
            }
            GUI.color = tmpC;

            // Shows the debug level label only while it is nonzero.
            if (DebugManager.m_ShowDebug != 0)
                GUI.Label(new Rect(Screen.width - 100, 10, 100, 25), string.Format("Debug {0}", DebugManager.m_ShowDebug));

            // Buttons are drawn last, above the flags and the debug label.
            ButtonManager.Instance.OnGUI();
        }

        protected override bool BackButtonReturnsWhereItBelongs()
        {
            return true;
        }
    }
}
