/*
 * Plays a dragon change animation of about 1.3 seconds, drawn with immediate-mode GUI.
 * StartAction(int, bool) turns a level into a dragon step, and StartAction clamps that step,
 * records the start time and loads the current and next dragon textures. Each OnGUI call derives a
 * frame index from the elapsed time, draws the texture, scale and alpha for that frame, and
 * returns false once frame 15 is reached. In transform mode the old dragon pulses, blows up,
 * flashes and is replaced by the next one; otherwise only one dragon is shown. EndAction frees the
 * two loaded dragon textures.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.App;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimExplosion : Actions.ActionCard.ActionCardBase
    {
        /// <summary>
        /// Static, so every instance shares it; LoadTextures overwrites it whenever any instance
        /// starts.
        /// </summary>
        static float m_DragonZoom = 1f;

        /// <summary>
        /// Scale factors used by the transform sequence in OnGUI, multiplied by m_DragonZoom before
        /// drawing.
        /// </summary>
        static readonly Vector2 Vector100 = new Vector2(1f, 1f);
        static readonly Vector2 Vector110 = new Vector2(1.1f, 1.1f);
        static readonly Vector2 Vector121 = new Vector2(1.21f, 1.21f);
        static readonly Vector2 Vector132 = new Vector2(1.32f, 1.32f);
        static readonly Vector2 Vector267 = new Vector2(2.67f, 2.67f);
        static readonly Vector2 Vector160 = new Vector2(1.6f, 1.6f);
        static readonly Vector2 Vector250 = new Vector2(2.5f, 2.5f);
        /// <summary>
        /// Seconds per animation frame; the 15 frames make the whole animation last 15 × 0.085 =
        /// 1.275 s.
        /// </summary>
        readonly float m_HowLongStep = .085f;
        float m_TimeStart;
        int m_CurrentImage;
        Vector2 m_MiddleScreen;
        public bool m_DoTransform;
        Texture2D m_Tex;
        Texture2D m_Tex3;
        /// <summary>
        /// Flash image loaded once in the constructor and kept across runs; EndAction does not
        /// release it.
        /// </summary>
        readonly Texture2D m_TexEclair;

        readonly AppStatusManager appStatusManager;
        /// <summary>
        /// Dragon step, clamped to 1..7 by StartAction; LoadTextures reads name entries step − 1
        /// and step, so the indices used are 0..7.
        /// </summary>
        public int m_KneuStep = 1;

        public ActionAnimExplosion(AppStatusManager appStatusManager)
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
            // Large screens draw at 1x and other screens at 2x; Small loads the half-size "Demi"
            // images, so doubling them keeps the on-screen size.
            m_DragonZoom = appStatusManager.screen == AppStatusManager.Screen.Large ? 1f : 2f;

            string path = "Dragons";
            if (appStatusManager.screen == AppStatusManager.Screen.Small)
            {
                path += "Demi";
            }

            // m_Tex is the current dragon and m_Tex3 the next one, which is drawn only after the
            // explosion.
            TextureUtility.LoadFromBytes(ref m_Tex, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]}");
            TextureUtility.LoadFromBytes(ref m_Tex3, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep]}");

            // If the full-size image is absent, the half-size set is loaded instead and the zoom
            // is forced to 2 so that it covers the same area.
            if (m_Tex == null && appStatusManager.screen != AppStatusManager.Screen.Small)
            {
                path += "Demi";
                TextureUtility.LoadFromBytes(ref m_Tex, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]}");
                TextureUtility.LoadFromBytes(ref m_Tex3, $"{path}/{DragonTextureUtility.dragonTextureNames[m_KneuStep]}");
                m_DragonZoom = 2f;
            }
        }

        public override void StartAction()
        {
            m_TimeStart = Time.time;
            m_CurrentImage = 0;

            m_MiddleScreen.x = GUIUtility.IpadScreen.x / 2;
            // The vertical centre is raised 120 reference units, scaled by the screen height
            // factor.
            m_MiddleScreen.y = GUIUtility.IpadScreen.y / 2 - 120f * GUIUtility.AdaptScreenHeightFactor();

            // The clamp runs before LoadTextures so that both index expressions stay within 0..7.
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
            // The horizontal centre sits at 1.5 × m_MiddleScreen.x, which is three quarters of the
            // reference width. Width / 2 is integer division, so a 301-pixel texture is offset by
            // 150 × scale.
            r.x = m_MiddleScreen.x * 3 / 2 - _Tex.width / 2 * _scale.x;
            r.width = _Tex.width * _scale.x;
            r.y = m_MiddleScreen.y - _Tex.height / 2 * _scale.y;
            r.height = _Tex.height * _scale.y;

            // GUI.color is global to the GUI pass, so the alpha is applied only for this draw and
            // the previous colour is restored to leave later GUI calls unaffected.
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
            // Also writes m_CurrentImage, the same field OnGUI updates, from the same start time.
            m_CurrentImage = Mathf.FloorToInt(currTime / m_HowLongStep);

            return m_CurrentImage >= 15;
        }

        public override bool OnGUI()
        {
            float currTime = Time.time - m_TimeStart;
            m_CurrentImage = Mathf.FloorToInt(currTime / m_HowLongStep);

            // Without transform, the single dragon is shown at full opacity for all 15 frames.
            if (!m_DoTransform)
            {
                DrawCentered(m_Tex, Vector2.one * m_DragonZoom, 1);
                return (m_CurrentImage < 15);
            }

            // Frames 0–2 draw nothing; frame 3 fades in at 0.35 alpha; frames 4–10 pulse 1 → 1.32
            // → 1; frame 11 jumps to 2.67; frame 12 shows the flash at its native scale with the
            // new dragon at 1.6; frame 13 shows the new dragon at 2.5.
            switch (m_CurrentImage)
            {
                case 3:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom, (float).35);
                    break;
                case 4:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom, 1);
                    break;
                case 5:
                    DrawCentered(m_Tex, Vector110 * m_DragonZoom, 1);
                    break;
                case 6:
                    DrawCentered(m_Tex, Vector121 * m_DragonZoom, 1);
                    break;
                case 7:
                    DrawCentered(m_Tex, Vector132 * m_DragonZoom, 1);
                    break;
                case 8:
                    DrawCentered(m_Tex, Vector121 * m_DragonZoom, 1);
                    break;
                case 9:
                    DrawCentered(m_Tex, Vector110 * m_DragonZoom, 1);
                    break;
                case 10:
                    DrawCentered(m_Tex, Vector100 * m_DragonZoom, 1);
                    break;

                case 11:
                    DrawCentered(m_Tex, Vector267 * m_DragonZoom, 1);
                    break;
                case 12:
                    DrawCentered(m_TexEclair, Vector100, 1);
                    DrawCentered(m_Tex3, Vector160 * m_DragonZoom, 1);
                    break;
                case 13:
                    DrawCentered(m_Tex3, Vector250 * m_DragonZoom, 1);
                    break;
                case 14: break;
            }
            // From frame 14 on, the new dragon rests at normal size until the return value turns
            // false at frame 15.
            if (m_CurrentImage >= 14)
            {
                DrawCentered(m_Tex3, Vector100 * m_DragonZoom, 1);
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
