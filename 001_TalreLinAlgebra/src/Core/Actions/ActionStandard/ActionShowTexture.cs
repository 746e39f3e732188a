using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    /// <summary>
    /// This Class display a texture on screen, you can make her moving and fading using the POsTarget Class of this class.
    /// </summary>
    public class ActionShowTexture : ActionBase
    {
        #region Parameter

        public Texture2D m_Tex;             //the texture to be display
        public Vector2 m_Pos;               //the position on screen
        public Vector2 m_Zoom;              //the Zoom that will be applied over the material
        public Color m_TextColor;        //the tint color  
        public float m_Alpha;               //texture Alpha (for fadein/fadeout, etc...)
        public float m_StartTime;           //when does the action start (might be defere so you can use it in a wait action)
        public float m_MvtDuration;         //the length of the action

        public bool m_DoAdaptToScreen = true;
        public bool m_IsPingPong;           //does the movement go back and forth
        /// <summary>
        /// if you want the texture to go throught more than simple continous mouvement
        /// </summary>
        public List<PosTarget> m_LPosTarget = new List<PosTarget>();
        public float m_TotalDuration;       //when does the whole thing end
        private Material m_TexMat;           //material (to tint it for example)
        /// <summary>
        /// RotAngle of the texture
        /// </summary>
        public float m_RotAngle;
        public bool m_RotOnCenter = true;   //do we rotae around center?
        public Rect m_ImgSrcRect = new Rect(0, 0, 1, 1);

        public bool m_DoPosCenteredZoom = false;    //is the zoom done from the center of the image
        #endregion

        #region Constructor

        /// <summary>
        /// Create a texture to be show at the pos for the _MvtDuration without any special tint and pingpong
        /// </summary>
        public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration = 0f)
        {
            // Color.clear means no tint: OnGUI then keeps the current GUI color and only replaces
            // its alpha.
            Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, Color.clear);
        }
        /// <summary>
        /// Create a texture to be show at the pos for the _MvtDuration with any tint and pingpong
        /// </summary>
        public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, Color _TextColor)
        {
            Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, _TextColor);
        }
        /// <summary>
        /// Create a texture to be show at the placement defined by the rectangle, even if texture is not the same size!
        /// </summary>
        /// <param name="_Where">Placement to be use</param>
        /// <param name="_Tex">Texture</param>
        /// <param name="_MvtDuration">How long texture will be there (wait)</param>
        public ActionShowTexture(Rect _Where, Texture2D _Tex, float _MvtDuration, Color _TextColor)
        {
            Vector2 SPos = new Vector2(_Where.x, _Where.y);
            // Zoom is rect size over texture size: a 64x32 texture in a 128x128 rect gives zoom
            // (2, 4), so the texture is stretched to fill the rect.
            Vector2 Zoom = new Vector2((_Where.width / _Tex.width), (_Where.height / _Tex.height));
            Create(SPos, SPos, Zoom, _Tex, _MvtDuration, _TextColor);
        }
        /// <summary>
        /// Create a texture to start at position start and zoom start then to go throug another placement/zoom for movement _MvtDuration with the tint color as _TextColor
        /// </summary>
        public ActionShowTexture(Rect _WhereStart, Rect _WhereEnd, Texture2D _Tex, float _MvtDuration, Color _TextColor)
        {
            Vector2 SPos = new Vector2(_WhereStart.x, _WhereStart.y);
            Vector2 Zoom = new Vector2((_WhereStart.width / _Tex.width), (_WhereStart.height / _Tex.height));
            Create(SPos, SPos, Zoom, _Tex, _MvtDuration, _TextColor);
            // Overwrites the end target that Create added, so the texture moves and zooms from the
            // start rect to the end rect over _MvtDuration.
            m_LPosTarget[m_LPosTarget.Count - 1].m_P = new Vector2(_WhereEnd.x, _WhereEnd.y);
            m_LPosTarget[m_LPosTarget.Count - 1].m_Zoom = new Vector2((_WhereEnd.width / _Tex.width), (_WhereEnd.height / _Tex.height));
        }
        /// <summary>
        /// Create a texture to start at position start then to go through another placement
        /// </summary>
        public ActionShowTexture(Vector2 _StartPos, Vector2 _EndPos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, bool _IsPingPong = false)
        {
            Create(_StartPos, _EndPos, _Zoom, _Tex, _MvtDuration, Color.clear);
            m_IsPingPong = _IsPingPong;
        }
        /// <summary>
        ///  Create a texture to start at position start and alpha start then to go through another placement and alpha
        /// </summary>

        public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, float _StartAlpha, float _EndAlpha, Texture2D _Tex, float _MvtDuration, bool _IsPingPong = false)
        {
            Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, Color.clear);
            m_LPosTarget[0].m_Alpha = _StartAlpha;
            m_Alpha = _StartAlpha;
            m_LPosTarget[m_LPosTarget.Count - 1].m_Alpha = _EndAlpha;
            m_IsPingPong = _IsPingPong;
        }
        /// <summary>
        /// Set different alpha values at the beginning and end of the mvt
        /// </summary>
        public void SetAlphaValues(float _StartAlpha, float _EndAlpha)
        {
            m_LPosTarget[0].m_Alpha = _StartAlpha;
            m_LPosTarget[m_LPosTarget.Count - 1].m_Alpha = _EndAlpha;
        }

        #endregion

        #region Virtualizer

        /// <summary>
        /// Builds exactly two targets, start at time 0 and end at _MvtDuration, both with zoom
        /// _Zoom and alpha 1. Constructors that change alpha or end pos rely on index 0 and Count-1
        /// existing after this call.
        /// </summary>
        protected void Create(Vector2 _Pos, Vector2 _EndPos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, Color _TextColor)
        {
            m_Pos = _Pos;
            m_Zoom = _Zoom;
            m_Alpha = 1f;
            m_Tex = _Tex;
            m_TextColor = _TextColor;
            m_MvtDuration = _MvtDuration;
            m_LPosTarget.Clear();
            PosTarget a = new PosTarget(_Pos, m_Zoom, 0, m_Alpha, 0, false);
            m_LPosTarget.Add(a);
            m_TotalDuration = 0;
            m_TotalDuration += _MvtDuration;

            a = new PosTarget(_EndPos, m_Zoom, m_TotalDuration, m_Alpha, 0, false);
            m_LPosTarget.Add(a);

            LoadTexture();
        }

        private void LoadTexture()
        {
            m_TexMat = new Material(Shader.Find("Anims/Shader/ActionShowTextureBlend"));
            m_TexMat.mainTexture = m_Tex;
        }

        public void SetStartingPos(Vector2 _P)
        {
            // Replaces the whole first target, so any zoom or alpha set on it before is lost.
            PosTarget newPosTar = new PosTarget(_P, 0, 1);
            m_LPosTarget[0] = newPosTar;
            m_Pos = _P;
        }

        /// <summary>
        /// From a percent of the mvt (t), tell what the pos is and between wich segment it is.
        /// </summary>
        /// <param name="_iSeg">index of the segment between you are</param>
        /// <param name="_InterT">percent in between the segment</param>
        public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
        {
            float TimeLocal = _T - m_StartTime;
            _iSeg = 0;
            // Only inner targets are checked, so _iSeg stays below Count-1 and _iSeg+1 is always a
            // valid index. Targets must be sorted by time for the last match to be the right
            // segment.
            for (int i = 1; i < m_LPosTarget.Count - 1; i++)
            {
                if (m_LPosTarget[i].m_Time < TimeLocal)
                {
                    _iSeg = i;
                }
            }
            // Example: targets at 0 and 2, local time 0.5 gives 0.25. Two targets with the same
            // time make the divisor zero.
            _InterT = (TimeLocal - m_LPosTarget[_iSeg].m_Time) / (m_LPosTarget[_iSeg + 1].m_Time - m_LPosTarget[_iSeg].m_Time);
            _InterT = MathUtility.AsPercent(_InterT);
        }

        /// <summary>
        /// Take the computation of inter-position and apply it to the member of the class
        /// </summary>
        public void ComputePos(float _T)
        {
            int NumSeg = 0;
            float InterT = 0;
            ComputeInter(ref NumSeg, ref InterT, _T);
            m_Pos = m_LPosTarget[NumSeg].m_P * (1 - InterT) + m_LPosTarget[NumSeg + 1].m_P * InterT;
            m_Alpha = m_LPosTarget[NumSeg].m_Alpha * (1 - InterT) + m_LPosTarget[NumSeg + 1].m_Alpha * InterT;
            m_Zoom = m_LPosTarget[NumSeg].m_Zoom * (1 - InterT) + m_LPosTarget[NumSeg + 1].m_Zoom * InterT;
            // Rotation is not blended: it jumps to the value of the segment's start target.
            m_RotAngle = m_LPosTarget[NumSeg].m_RotAngle;
            m_RotOnCenter = m_LPosTarget[NumSeg].m_RotOnCenter;
        }

        /// <summary>
        /// Initialize internal time for the action
        /// </summary>
        public override void StartAction()
        {
            m_StartTime = Time.time;
        }
        /// <summary>
        /// Release texture (well, removing the reference so the GC will do the real work)
        /// </summary>
        public override void EndAction()
        {
            m_Tex = null;
        }
        /// <summary>
        /// Compute the Position of the texture in function of the target and the time. After that, it decide if the action continue or not
        /// </summary>
        /// <returns>Tell if action stop or need to continue</returns>
        public override bool DoAction()
        {
            if (m_Tex == null)
            {
                return false;
            }
            // At the end of a cycle ping-pong swaps the first and last targets and restarts the
            // clock, so the next pass runs backwards. Inner targets are not reordered, so this
            // only reverses a two-target path cleanly.
            if (Time.time - m_StartTime >= m_TotalDuration)
            {
                if (m_IsPingPong)
                {
                    m_StartTime = Time.time;
                    int LastTarget = m_LPosTarget.Count - 1;
                    PosTarget Temp = m_LPosTarget[0];
                    m_LPosTarget[0] = m_LPosTarget[LastTarget];
                    m_LPosTarget[LastTarget] = Temp;
                    m_LPosTarget[0].m_Time = 0;
                    // Times are reset after the swap because the swapped targets still carry their
                    // old times (end time then 0).
                    m_LPosTarget[LastTarget].m_Time = m_MvtDuration;
                    m_Pos = m_LPosTarget[0].m_P;
                    m_Alpha = m_LPosTarget[0].m_Alpha;
                    m_Zoom = m_LPosTarget[0].m_Zoom;
                }
                else
                {
                    // Returning false ends the action once the total duration has passed;
                    // EndAction then drops the texture.
                    return false;
                }
            }
            // Time.time is passed, not local time; ComputeInter subtracts m_StartTime itself.
            ComputePos(Time.time);
            return true;
        }
        /// <summary>
        /// Here is where computation is made. First I agregate zooming with local image, after that I compute the color (should be color time reason) 
        /// and I restart original color 
        /// </summary>
        public override bool OnGUI()
        {
            if (m_Tex == null)
            {
                return false;
            }
            Rect PixRect = new Rect();
            if (m_DoPosCenteredZoom)
            {
                PixRect.width = ((m_Tex).width * m_Zoom.x);
                PixRect.height = ((m_Tex).height * m_Zoom.y);
                // Centered mode treats m_Pos as the middle of the image, so the rect is shifted
                // back by half its size.
                PixRect.x = m_Pos.x - PixRect.width * (0.5f);
                PixRect.y = m_Pos.y - PixRect.height * (0.5f);
            }
            else
            {
                PixRect.x = m_Pos.x;
                PixRect.y = m_Pos.y;
                PixRect.width = ((m_Tex).width * m_Zoom.x);
                PixRect.height = ((m_Tex).height * m_Zoom.y);
            }

            if (m_DoAdaptToScreen)
            {
                PixRect = GUIUtility.AdaptToScreenRect(PixRect);
            }

            // GUI.color is global IMGUI state; it is saved here and restored at the end so later
            // draws are not tinted.
            var ColorBeforeBlend = UnityEngine.GUI.color;

            Color GUIColor = UnityEngine.GUI.color;
            if (m_TextColor != Color.clear)
            {
                GUIColor = m_TextColor;
            }
            GUIColor.a = m_Alpha;
            UnityEngine.GUI.color = GUIColor;

            m_TexMat.SetColor("_Color", GUIColor);

            Vector2 RotatePos = new Vector2(PixRect.x, PixRect.y);
            if (m_RotOnCenter)
            {
                RotatePos = PixRect.center;
            }

            if (m_RotAngle != 0)
            {
                // The rotation is applied to the GUI matrix and undone with the negated angle
                // after drawing; skipping the undo would rotate everything drawn after.
                UnityEngine.GUIUtility.RotateAroundPivot(m_RotAngle, RotatePos);
            }

            // Drawing only on Repaint avoids drawing during layout and input events, which OnGUI
            // also receives.
            if (Event.current.type.Equals(EventType.Repaint))
            {
                Graphics.DrawTexture(PixRect, m_Tex, m_ImgSrcRect, 0, 0, 0, 0, m_TexMat);
            }

            if (m_RotAngle != 0)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(-m_RotAngle, RotatePos);
            }

            UnityEngine.GUI.color = ColorBeforeBlend;
            return true;
        }

        #endregion
    }

    public class ActionShowTextureFuzzy : ActionShowTexture
    {
        public Texture2D m_TexFuzzy;
        private Material m_MaterialFuzzy;
        private float m_CenterX = 0.3f, m_CenterY = 0.7f, m_RadiusX = 0.25f, m_RadiusY = 0.35f;
        public ActionShowTextureFuzzy(Rect _Where, Texture2D _Tex, Texture2D _TexFuzzy, float _HowLong, Color _TextColor) : base(_Where, _Tex, _HowLong, _TextColor)
        {
            SetTextureFuzzy(_TexFuzzy);
        }
        public void SetTextureFuzzy(Texture2D _TexFuzzy)
        {
            m_MaterialFuzzy = (Material)Resources.Load("Anims/TutoGoal/MatFuzzyBlend");
            m_TexFuzzy = _TexFuzzy;
        }

        public void SetClearSpot(float _CenterX, float _CenterY, float _RadiusX, float _RadiusY)
        {
            m_CenterX = _CenterX;
            m_CenterY = _CenterY;
            m_RadiusX = _RadiusX;
            m_RadiusY = _RadiusY;
        }
        public override bool OnGUI()
        {
            // Ends the fuzzy draw after m_MvtDuration, not m_TotalDuration, and without looking at
            // ping-pong.
            if (Time.time - m_StartTime >= m_MvtDuration)
            {
                return false;
            }
            // With no mask texture the plain texture path of the base class is used.
            if (m_TexFuzzy == null)
            {
                return base.OnGUI();
            }
            m_MaterialFuzzy.SetTexture("_MainTex", m_Tex);
            m_MaterialFuzzy.SetTexture("_MaskTex", m_TexFuzzy);
            m_MaterialFuzzy.SetFloat("_CenterX", m_CenterX);
            m_MaterialFuzzy.SetFloat("_CenterY", m_CenterY);
            m_MaterialFuzzy.SetFloat("_RadiusX", m_RadiusX);
            m_MaterialFuzzy.SetFloat("_RadiusY", m_RadiusY);



            // Unlike the base class, this path always adapts to screen and ignores centered zoom,
            // rotation and the source rect.
            Rect PixRect = new Rect();
            PixRect.x = m_Pos.x;
            PixRect.y = m_Pos.y;
            PixRect.width = ((m_Tex).width * m_Zoom.x);
            PixRect.height = ((m_Tex).height * m_Zoom.y);

            Color ColorBeforeBlend = UnityEngine.GUI.color;

            Color GUIColor = UnityEngine.GUI.color;
            if (m_TextColor != Color.clear)
            {
                GUIColor = m_TextColor;
            }
            GUIColor.a = m_Alpha;
            UnityEngine.GUI.color = GUIColor;
            if (Event.current.type.Equals(EventType.Repaint))
            {
                Graphics.DrawTexture(GUIUtility.AdaptToScreenRect(PixRect), m_Tex, m_MaterialFuzzy);
            }

            UnityEngine.GUI.color = ColorBeforeBlend;
            return true;
        }
    }
}
