/*
 * Picks IMGUI skins, and the fonts they carry, from per-size arrays filled in the Inspector,
 * scaling the requested size by screen height and swapping to the m_SkinKorean array when the
 * current language is not Latin. Awake stores the component in a static field that every static
 * method reads, so none of them works before Awake has run. GetFont wraps the lookup and throws on
 * a null result; the two fitting helpers lower the size one step at a time until text measured
 * with that font fits a rect.
 */
using TalreLin.Algebra.Localization;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.App {
    /// <summary>
    /// Makes sure adapted skin to resolution (hdpi, lpdi...) used
    /// </summary>
    public class FontManager : MonoBehaviour {
        public enum Type {
            Title,
            Tuto
        };

        public static class Align {
            public const int CENTERED = 2;
        }

        /// <summary>
        /// Injected services read only through the static instance inside GetFontInternal.
        /// </summary>
        [Inject] private AppStatusManager appStatusManager;
        [Inject] private TextManager textManager;

        public static FontManager instance;

        void Awake() {
            instance = this;
        }

        public GUISkin[] m_SkinTuto = new GUISkin[5];
        public GUISkin[] m_SkinTitle = new GUISkin[5];
        public GUISkin[] m_SkinKorean = new GUISkin[5];
        public GUISkin   m_SkinCBOGreen;
        public GUISkin   m_SkinCBOBlue;

        public static GUISkin GetFont(GUISkin[] skins, int size) {
            GUISkin skin = GetFontInternal(skins, size);
            if (skin == null) {
                throw new System.InvalidOperationException($"FontMgr : Askin contains null instance {size}");
            }
            return skin;
        }

        private static GUISkin GetFontInternal(GUISkin[] skins, int size) {
            // For a non-Latin language the array passed in is replaced, so Tuto and Title requests
            // both get m_SkinKorean.
            if (!instance.textManager.IsLatinLanguage(instance.appStatusManager.GetCurrentLanguage())) {
                skins = instance.m_SkinKorean;
            }
            var index = Mathf.Max(0, size - 3);
            var rapport = Screen.height / 768.0f;
            // Scales size by screen height relative to 768, rounds it and clamps it to the last
            // index: size 3 on a 1536-pixel-high screen gives 6, clamped to 4 for five skins; on a
            // 768-pixel screen it stays 3.
            index = (int)Mathf.Min(skins.Length - 1, Mathf.RoundToInt(size * rapport));
            // Falls back to the nearest smaller non-null skin, throwing with size, index, ratio
            // and language once the index goes below zero.
            while (skins[index] == null) {
                var moreInfo = $"size={size}, SkinIndex={index}, rapport={rapport}, Language={instance.appStatusManager.GetCurrentLanguage()}";
                index--;
                if (index < 0) {
                    throw new System.InvalidOperationException($"SkinIndex < 0: {moreInfo}");
                }
            }
            return skins[index];
        }

        public static GUISkin GetFontTuto(int size) {
            // The size is clamped to the array bounds before GetFont, which then still scales it
            // by screen height.
            return GetFont(instance.m_SkinTuto, Mathf.Min(instance.m_SkinTuto.Length - 1, Mathf.Max(size, 0)));
        }

        public static GUISkin GetFontTitle(int size) {
            return GetFont(instance.m_SkinTitle, Mathf.Min(instance.m_SkinTitle.Length - 1, Mathf.Max(size, 0)));
        }

        public static GUISkin GetFont(Type type, int size) {
            if (type == Type.Tuto) {
                return GetFont(instance.m_SkinTuto, size);
            } else {
                return GetFont(instance.m_SkinTitle, size);
            }
        }

        /// <summary>
        /// assumes that string GUI and font are selected as expected.
        /// </summary>
        public static int GetFontAdaptedForRect(Rect RToFitIn, string _txt, FontManager.Type _Type, int StartSize,
            bool _txtMustBeLocalised = true) {
            string txt;
            if (_txtMustBeLocalised) {
                txt = TextManager.Instance.Get(_txt);
            } else {
                txt = _txt;
            }
            // Changes the font on the global GUI.skin and leaves it set after returning.
            GUI.skin.font = GetFont(_Type, StartSize).font;
            var textSize = GUI.skin.label.CalcSize(new GUIContent(txt));
            // Recursion stops at size 0, which is returned even if the text still does not fit;
            // starting at 4 with text that first fits at 2 returns 2.
            if (StartSize > 0) {
                if (textSize.x >= RToFitIn.width || textSize.y >= RToFitIn.height) {
                    return GetFontAdaptedForRect(RToFitIn, _txt, _Type, StartSize - 1, _txtMustBeLocalised);
                }
            }
            return StartSize;
        }

        public static void GUILabelCenteredInRect(Rect ROption, string _txt, FontManager.Type _Type, int size,
            bool _txtMustBeLocalised = true) {
            string txt;
            if (_txtMustBeLocalised) {
                txt = TextManager.Instance.Get(_txt);
            } else {
                txt = _txt;
            }
            GUI.skin.font = GetFont(_Type, size).font;
            var textSize = GUI.skin.label.CalcSize(new GUIContent(txt));
            if (size > 0) {
                if (textSize.x >= ROption.width || textSize.y >= ROption.height) {
                    GUILabelCenteredInRect(ROption, _txt, _Type, size - 1, _txtMustBeLocalised);
                    return;
                }
            }
            // Centers the label on the rect's midpoint using the size measured with the final
            // font.
            var x = ROption.x + ROption.width / 2 - textSize.x / 2;
            var y = ROption.y + ROption.height * 1 / 2 - textSize.y / 2;
            GUI.Label(new Rect(x, y, textSize.x, textSize.y), txt);
        }
    }
}
