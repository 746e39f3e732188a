/*
 * Tracks the screen aspect ratio and its "standard" layout rect, which always has a width of 1024,
 * and passes that size to GUIUtility.SetIpadScreen. Zenject calls Initialize once to fill the
 * static ratio and rect lists and run a first detection; Tick repeats detection every frame unless
 * forceIpadScreen pins 4:3 at 1024x768. The static rect properties are computed again on each
 * read.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;

namespace TalreLin.Algebra.App {
    public class ScreenManager : IInitializable, ITickable {
        public enum Ratio {
            W4H3,
            W16H9,
            W16H10,
            Unknown
        };

        public static ScreenManager instance;
        public static  Ratio        ratio = Ratio.W4H3;

        public void Initialize()
        {
            instance = this;
            // Index i of ratios pairs with index i of screenRects; both DetectScreenRatio and
            // GetScreenStandard depend on this order.
            ratios.Add(Ratio.W4H3);
            ratios.Add(Ratio.W16H9);
            ratios.Add(Ratio.W16H10);
            screenRects.Add(screenRect_4_3);
            screenRects.Add(screenRect_16_9);
            screenRects.Add(screenRect_16_10);
            DetectResolution();
        }

        public void Tick() {
            if (forceIpadScreen) {
                ForceIpadStandard();
            } else {
                DetectResolution();
            }
        }

        private static readonly Rect screenRect_4_3  = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
        private static readonly Rect screenRect_16_9 = new Rect(0.0f, 0.0f, 1024.0f, 1024.0f * 9.0f / 16.0f);
        private static readonly Rect screenRect_16_10 = new Rect(0.0f, 0.0f, 1024.0f, 1024.0f * 10.0f / 16.0f);

        public static Rect ScreenStandardCached { get; private set; } = new Rect(0f, 0f, 0f, 0f);

        private static Rect realScreen = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        private static Rect deviceScreen = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        private static readonly List<Ratio> ratios = new List<Ratio>();
        private static readonly List<Rect>  screenRects = new List<Rect>();

        public static bool forceIpadScreen = false;

        public void DetectResolution() {
            ratio = DetectScreenRatio();
            GUIUtility.SetIpadScreen(GeometryUtility.GetSizeFromRect(GetScreenStandard()));
        }

        private Ratio DetectScreenRatio() {
            var screenRatio = (float)Screen.width / (float)Screen.height;
            for (int i = 0; i < screenRects.Count; i++) {
                // A tolerance of 0.01 on width over height: 1920x1080 gives 1.778 and matches
                // 16:9, while 2560x1080 gives about 2.37 and ends as Unknown.
                if (Mathf.Abs(screenRects[i].width / screenRects[i].height - screenRatio) <= 0.01f) {
                    return ratios[i];
                }
            }
            return Ratio.Unknown;
        }

        public void ForceIpadStandard() {
            ratio = Ratio.W4H3;
            GUIUtility.SetIpadScreen(new Vector2(1024, 768));
        }

        private static Rect GetScreenStandard() {
            for (int i = 0; i < ratios.Count; i++) {
                if (ratio == ratios[i]) {
                    return screenRects[i];
                }
            }
            // For Unknown the width stays 1024 and the height follows the screen's aspect, so
            // 2400x1080 gives 1024 * 1080 / 2400 = 460.8.
            return new Rect(0, 0, 1024, 1024 * (float)Screen.height / (float)Screen.width);
        }

        public static Rect ScreenStandard {
            get {
                // Each read recomputes the rect from the current ratio and refreshes
                // ScreenStandardCached.
                ScreenStandardCached = GetScreenStandard();
                return ScreenStandardCached;
            }
        }

        private static Rect GetScreenReal() {
            realScreen = GUIUtility.AdaptScreenToReal(GetScreenDevice());
            return realScreen;
        }

        public static Rect ScreenReal => GetScreenReal();

        private static Rect GetScreenDevice() {
            // One static rect is reused, and since Rect is a struct the caller receives a copy.
            deviceScreen.x = deviceScreen.y = 0;
            deviceScreen.width = Screen.width;
            deviceScreen.height = Screen.height;
            return deviceScreen;
        }

        public static Rect ScreenDevice => GetScreenDevice();

        public static Vector2 ScreenStandardToIpadRatio {
            get {
                // Scale relative to 1024x768: a 16:9 standard of 1024x576 gives (1, 0.75).
                return new Vector2(ScreenStandard.width / 1024, ScreenStandard.height / 768);
            }
        }
    }
}
