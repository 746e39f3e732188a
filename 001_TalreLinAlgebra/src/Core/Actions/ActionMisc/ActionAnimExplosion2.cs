/*
 * Plays a dragon change animation of about 1.3 seconds, centred on the reference screen, with a
 * 0.2-second grow-in. StartAction(int, bool) converts a level into a step that StartAction clamps
 * to 1..7. StartAction also records the start time and loads the current and next dragon textures.
 * Each OnGUI call turns the elapsed time into a frame index and a grow-in factor, draws the
 * matching texture and scale, and returns false once frame 15 is reached. In transform mode the
 * old dragon pulses, bursts with a flash and is replaced by the next one; otherwise only the
 * current dragon is shown. EndAction frees both dragon textures.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra;
using TalreLin.Algebra.App;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimExplosion2 : Actions.ActionCard.ActionCardBase
    {
        /// <summary>
        /// Static, so every instance shares it; LoadTextures overwrites it whenever any instance
        /// starts.
        /// </summary>
        static float m_DragonZoom = 1f;

        static readonly Vector2 Vector100 = new Vector2(1f, 1f);
        static readonly Vector2 Vector110 = new Vector2(1.1f, 1.1f);
        static readonly Vector2 Vector121 = new Vector2(1.21f, 1.21f);
        static readonly Vector2 Vector132 = new Vector2(1.32f, 1.32f);
        static readonly Vector2 Vector267 = new Vector2(2.67f, 2.67f);
        static readonly Vector2 Vector160 = new Vector2(1.6f, 1.6f);
        static readonly Vector2 Vector250 = new Vector2(2.5f, 2.5f);

        /// <summary>
        /// Seconds per animation frame; 15 frames make the animation last 15 × 0.085 = 1.275 s.
        /// </summary>
        private readonly float m_HowLongStep = .085f;
        private float m_TimeStart;
        private int m_CurrentImage;
        private Vector2 m_MiddleScreen;
        public bool m_DoTransform;
        private Texture2D m_Tex;
        private Texture2D m_Tex3;
        /// <summary>
        /// Flash image loaded once in the constructor and kept across runs; EndAction does not
        /// release it.
        /// </summary>
        private readonly Texture2D m_TexEclair;

        public int m_KneuStep = 1;

        private readonly AppStatusManager appStatusManager;
        /// <summary>
        /// Length of the grow-in: m_ZoomAnimFactor rises linearly from 0 to 1 over these 0.2 s and
        /// stays at 1 afterwards.
        /// </summary>
        private readonly float m_ZoomAnimDuration = .2f;
        private float m_ZoomAnimFactor;

        public ActionAnimExplosion2(AppStatusManager appStatusManager)
        {
            this.appStatusManager = appStatusManager;
            m_TexEclair = (Texture2D)Resources.Load("Anims/Explosion/eclair");

        }

        /// <summary>
        /// In transform mode the old dragon (entry _Level − 1) turns into entry _Level; otherwise
        /// the step is _Level + 1, so m_Tex is entry _Level. Example: _Level 3 ends on entry 3 in
        /// both modes.
        /// </summary>
        public void StartAction(int _Level, bool _DoTransform)
        {
            if (_DoTransform)
            {
                m_KneuStep = _Level;
            }
            else
            {
                m_KneuStep = _Level + 1;
            }

            m_DoTransform = _DoTransform;
            StartAction();
        }

        void LoadTextures()
        {
            bool small = appStatusManager.screen == AppStatusManager.Screen.Small;

            // Only Small screens double the zoom, because they load the half-size images.
            m_DragonZoom = small ? 2f: 1f;

            string path = "Dragons";
            if (small)
            {
                path += "Demi";
            }

            TextureUtility.LoadFromBytes(ref m_Tex, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]}");
            TextureUtility.LoadFromBytes(ref m_Tex3, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep]}");

            // If the full-size image is absent, the half-size set is loaded instead and the zoom
            // is forced to 2 so that it covers the same area.
            if (m_Tex == null && !small)
            {
                path += "Demi";
                TextureUtility.LoadFromBytes(ref m_Tex, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]}");
                TextureUtility.LoadFromBytes(ref m_Tex3, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep]}");
                m_DragonZoom = 2f;
            }

            // Applied after the resolution choice. Because m_DragonZoom is reassigned above on
            // every call, this ratio does not compound across runs.
            m_DragonZoom *= GUIUtility.GetScreenRefRatio();
        }

        public override void StartAction()
        {

            m_TimeStart = Time.time;
            m_CurrentImage = 0;

            m_MiddleScreen.x = GUIUtility.IpadScreen.x / 2;
            // The vertical centre is raised 120 reference units, scaled by the screen ratio.
            m_MiddleScreen.y = GUIUtility.IpadScreen.y / 2 - 120f * GUIUtility.GetScreenRefRatio();

            // The clamp runs before LoadTextures so that both name indices stay within 0..7.
            if (m_KneuStep >= 8)
            {
                m_KneuStep = 7;
            }

            if (m_KneuStep < 1)
            {
                m_KneuStep = 1;
            }

            LoadTextures();
        }
        public void DrawCentered(UnityEngine.Texture _Tex, Vector2 _scale, float _alpha)
        {
            if (_Tex == null)
            {
                return;
            }

            Rect r = new Rect();
            // The texture is centred on m_MiddleScreen in reference coordinates, then
            // AdaptToScreenRect maps the rect to the real screen. Width / 2 is integer division,
            // so odd widths lose half a pixel before scaling.
            r.x = m_MiddleScreen.x - _Tex.width / 2 * _scale.x;
            r.width = _Tex.width * _scale.x;
            r.y = m_MiddleScreen.y - _Tex.height / 2 * _scale.y;
            r.height = _Tex.height * _scale.y;

            // GUI.color is global to the GUI pass, so the alpha is applied only for this draw and
            // the previous colour is restored afterwards.
            Color c = UnityEngine.GUI.color;
            Color c2 = c;
            c.a = _alpha;
            UnityEngine.GUI.color = c;
            UnityEngine.GUI.DrawTexture(GUIUtility.AdaptToScreenRect(r), _Tex);
            UnityEngine.GUI.color = c2;
        }

        public bool IsFinished()
        {
            float currTime = Time.time - m_TimeStart;
            m_CurrentImage = Mathf.FloorToInt(currTime / m_HowLongStep);

            return m_CurrentImage >= 15;
        }

        public override bool OnGUI()
        {
            float currTime = Time.time - m_TimeStart;

            // Example: 0.1 s after the start the factor is 0.5, so the dragon is drawn at half its
            // final size.
            if(currTime <= m_ZoomAnimDuration)
            {
                m_ZoomAnimFactor = currTime / m_ZoomAnimDuration;
            }
            else
            {
                m_ZoomAnimFactor = 1;
            }

            m_CurrentImage = Mathf.FloorToInt(currTime / m_HowLongStep);

            // The grow-in is only visible on this path. Transform mode draws nothing before frame
            // 3, which starts at 0.255 s, when the factor is already 1.
            if (!m_DoTransform)
            {
                DrawCentered(m_Tex, Vector2.one * m_DragonZoom * m_ZoomAnimFactor, 1);
                return (m_CurrentImage < 15);
            }

            // Frames 0–2 draw nothing; frame 3 fades in at 0.35 alpha; frames 4–10 pulse 1 → 1.32
            // → 1; frame 11 jumps to 2.67; frame 12 adds the flash and the new dragon at 1.6;
            // frame 13 shows the new dragon at 2.5.
            switch (m_CurrentImage)
            {
                case 3:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom * m_ZoomAnimFactor, (float).35);
                    break;
                case 4:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 5:
                    DrawCentered(m_Tex, Vector110 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 6:
                    DrawCentered(m_Tex, Vector121 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 7:
                    DrawCentered(m_Tex, Vector132 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 8:
                    DrawCentered(m_Tex, Vector121 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 9:
                    DrawCentered(m_Tex, Vector110 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 10:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;

                case 11:
                    DrawCentered(m_Tex, Vector267 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 12:
                    // The flash ignores both m_DragonZoom and the grow-in factor and is drawn at
                    // its native size.
                    DrawCentered(m_TexEclair, Vector100, 1);
                    DrawCentered(m_Tex3, Vector160 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 13:
                    DrawCentered(m_Tex3, Vector250 * m_DragonZoom * m_ZoomAnimFactor, 1);
                    break;
                case 14: break;
            }
            // From frame 14 on, the new dragon rests at normal size until the return value turns
            // false at frame 15.
            if (m_CurrentImage >= 14)
            {
                DrawCentered(m_Tex3, Vector100 * m_DragonZoom * m_ZoomAnimFactor, 1);
            }

            return (m_CurrentImage < 15);
        }

        public override void EndAction()
        {
            TextureUtility.DestroyTex(ref m_Tex);
            TextureUtility.DestroyTex(ref m_Tex3);
        }
    }
}
