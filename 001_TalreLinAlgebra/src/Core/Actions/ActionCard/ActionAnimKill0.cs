/*
 * Plays a short six-frame animation at a given position and zoom, with a sound effect. All the
 * timing and drawing is handed to an inner ActionAnim.
 */
using System.Collections.Generic ;

using UnityEngine ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Levels ;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Audio;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimKill0 : ActionCardBase
    {

        public static float HowLong = 0.2f ;

        public ActionAnim m_Anim ;

        /// <summary>
        /// Static, so the frames are loaded on the first construction only and shared by every
        /// later instance.
        /// </summary>
        static List<Texture2D> m_LTex ;

        public ActionAnimKill0( Vector2 _Pos, Vector2 _Zoom) 
        {
            // 0.2 / 8 gives 0.025 s per image. The 6 frames cover 0.15 s, and the last one is held
            // until 0.2 s.
            float HowLongPerImage = HowLong / 8 ;
            m_Anim = new ActionAnim ( _Pos , _Zoom, HowLong,HowLongPerImage );
            if ( null == m_LTex ) 
            {
                m_LTex = ActionAnim.LoadImages ( 6 , "Anims/disparitionZERO/zeroDispa");
            }
            m_Anim.SetAnimImages ( m_LTex );
        }
        
        
        
        public override void StartAction()
        {
            AudioManager.PlayClip2D("Sons/SndEff_A_Kill0", 1f);
            m_Anim.StartAction();
        }

        
        
        public override bool DoAction()
        {
            
            
            return m_Anim.DoAction ();
        }




        public override bool OnGUI ()
        {
            return m_Anim.OnGUI ();
        }


    }
}
