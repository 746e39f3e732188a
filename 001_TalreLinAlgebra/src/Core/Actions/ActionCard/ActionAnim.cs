/*
 * Plays a frame-by-frame texture animation. Frames are loaded from Resources under numbered names,
 * or handed in as a list, and the draw rectangle is sized from the first frame times the zoom.
 * StartAction records the start time. Each DoAction picks the frame for the elapsed time and ends
 * the action after m_HowLong seconds. OnGUI draws the current frame, tinted when a color was
 * given. Frames must be set before OnGUI runs, and StartAction must run before DoAction so the
 * start time is current.
 */
using System ;
using System.Collections.Generic ;

using UnityEngine ;

using TalreLin.Algebra.Utilities.Log ;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnim : ActionCardBase
    {
        public List<Texture2D> m_LTex = new  List<Texture2D> ();

        public Vector2                                  m_Pos = new Vector2 () ;
        public Vector2                                  m_Zoom = new Vector2 () ;
        public float                                    m_HowLong ;
        public float                                    m_HowLongPerImage ;
        public int                                      m_NbImage ;

        public string                                   m_FileName ;
        private UnityEngine.Color m_Color;

        public float                                    m_TimeStart = 0 ;
        /// <summary>
        /// Used as a "no tint" marker: when m_Color equals this transparent black, OnGUI leaves
        /// GUI.color as it is.
        /// </summary>
        public static readonly UnityEngine.Color Invisible = new UnityEngine.Color (0f, 0f, 0f, 0f);
        public int                                      m_CurrentImage ;

        public Rect                                     m_Rect;

        /// <summary>
        /// Without a color argument, Invisible is passed, so frames are drawn with whatever
        /// GUI.color is current.
        /// </summary>
        public ActionAnim (Vector2 _Pos, Vector2 _Zoom, float _HowLong, float _HowLongPerImage):this(_Pos, _Zoom, _HowLong, _HowLongPerImage, Invisible)
        {
            
        }

        public ActionAnim( Vector2 _Pos, Vector2 _Zoom, float _HowLong, float _HowLongPerImage , UnityEngine.Color _Color)
        {
            m_Pos = _Pos;
            m_Zoom = _Zoom;
            m_HowLong = _HowLong;
            m_HowLongPerImage = _HowLongPerImage;
            m_Color = _Color ;
        }

        public static List<Texture2D> LoadImages (int _NbImage, string _FileName)
        {
            List<Texture2D> l = new List<Texture2D>();
            for ( int i = 0 ; i < _NbImage ; i ++ )
            {
                // Frame numbers start at 1 and are padded to four digits, so for i = 0 the name is
                // _FileName followed by "0001", and for i = 11 it ends in "0012".
                string sFullPath = _FileName + ( i + 1 ).ToString().PadLeft(4, '0');
                Texture2D lTex = Resources.Load ( sFullPath ) as Texture2D ;
                // A missing texture is logged but its null entry is still added, so the list index
                // stays equal to the frame number.
                if (!lTex)
                {
                    Debug.LogError("couldn't load resource " + sFullPath );
                }
                l.Add(lTex);
            }
            return l;
        }


        public void SetAnimImages (int _NbImage, string _FileName)
        {

            List<Texture2D> l = LoadImages (_NbImage, _FileName);
            
            SetAnimImages(l);
        }

        /// <summary>
        /// Sets the animation images.
        /// </summary>
        /// <param name="_LTex">The textures to play.</param>
        public void SetAnimImages (List<Texture2D> _LTex)
        {
            // Frames are appended to m_LTex, while m_NbImage is set to the count of the list
            // passed in.
            m_NbImage       = _LTex.Count ;
            for(int i = 0 ; i < m_NbImage ; i ++ )
            {
                m_LTex.Add ( _LTex [i] );
            }
            ComputeRect();
        }
        
        
        public void ComputeRect(){
            // The size comes from the pixel size of frame 0 scaled by m_Zoom, so at least one
            // frame must be present. The position comes from m_Pos before the rectangle goes to
            // AdaptToScreenRect.
            m_Rect.width = m_LTex[0].width * m_Zoom.x;
            m_Rect.height =m_LTex[0].height * m_Zoom.y;
            m_Rect.x = m_Pos.x;
            m_Rect.y = m_Pos.y;
            m_Rect = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect (m_Rect, false);
        }


          TalreLin.Algebra.Utilities.Log.Logger m_Logger = LogManager.getLogger (typeof (ActionAnim), Level.Error);


        public override void StartAction()
        {
            m_TimeStart = Time.time ;
            m_CurrentImage = 0 ;
        }


        public override bool DoAction()
        {
            float TimeSinceStart = Time.time - m_TimeStart ;
            // Returning false once m_HowLong seconds have passed ends the animation, so the last
            // frame shown stays on screen until then.
            if ( TimeSinceStart >= m_HowLong )
            {
                return false ;
            }
            // With m_HowLong 0.2 and 0.025 s per image, t = 0.1 gives frame 4. With 6 frames, t =
            // 0.16 gives 6, which is clamped to frame 5 and held until the end.
            m_CurrentImage = (int) ( TimeSinceStart / m_HowLongPerImage ) ;
            if ( m_CurrentImage >= m_NbImage ) 
            {
                m_CurrentImage = m_NbImage - 1 ;
            }
            return true ;
        }

        

        public override bool OnGUI ()
        {
            if ( (null == m_LTex) || ( m_CurrentImage >= m_LTex.Count  )) {              
                m_Logger.Debug ("Pb");
            } 
            if ( m_LTex [m_CurrentImage] == null ) {
                m_Logger.Debug("Pb");
            }            
            // GUI.color is saved and restored around the draw so the tint does not carry over to
            // later GUI calls.
            UnityEngine.Color defaultColor = GUI.color;

            if (m_Color != Invisible) {
                GUI.color = m_Color;
            }

            GUI.DrawTexture (m_Rect , m_LTex [m_CurrentImage]);
            
            GUI.color = defaultColor;
            
            return true ;
        }

    }
}
