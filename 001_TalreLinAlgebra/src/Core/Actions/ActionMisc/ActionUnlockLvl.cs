/*
 * Pulses a lock image over a dragon's lock rectangle for a short time. DoAction advances a slow
 * counter and rescales the rectangle with a sine of it, and OnGUI draws the lock texture in that
 * rectangle. Once the counter passes m_Timer the flag is cleared, and the next DoAction or OnGUI
 * call runs EndAction and returns false.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Actions.ActionCard ;
using TalreLin.Algebra.Core.Actions.ActionStandard ;

using TalreLin.Algebra.Menus.Levels;

using TalreLin.Algebra.Audio ;

using TalreLin.Algebra.Utilities ;


namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionUnlockLvl : ActionBase
    {
        public bool                                     m_DoAction       = false ;
        public float                                    m_StartTime      = 0 ;
        public ScMenuLevel2.OneDragon                    m_Dragon        = null;
        public Rect                                     m_RctCadenas     = new Rect(0, 0, 0, 0) ;
        /// <summary>
        /// StartAction resets this to 0.5, so the value of 2 set here is not what the run uses.
        /// </summary>
        public float                                    m_Timer          = 2 ;


        public ActionUnlockLvl(ScMenuLevel2.OneDragon _dragon)
        {
            m_Dragon                                                     = _dragon;
            m_RctCadenas                                                 = _dragon.RLock ;
        }

        public override void StartAction()
        {
            m_StartTime      = 0 ;
            m_DoAction       = true ;
            m_Timer          = 0.5f ;
        }



        public override bool DoAction()
        {
            if ( m_DoAction == false )
            {
                EndAction() ;
                return false ;
            }
            
            // The counter grows at one fifth of real time, so it passes 0.5 after about 2.5
            // seconds.
            m_StartTime                                                 += Time.deltaTime / 5;
            
            // The scale factor 0.5 + 0.5·sin lies between 0 and 1. The angle grows by 35 per
            // counter unit, which is 7 radians per second, giving one pulse about every 0.9 s.
            m_RctCadenas = TalreLin.Algebra.Utilities.GeometryUtility.ZoomRect (m_Dragon.RLock, 0.5f + Mathf.Sin (m_StartTime * 35) * 0.5f);

            if (  m_StartTime  > m_Timer)
            {
                // Returns true once more after clearing the flag, and the following call returns
                // false.
                m_DoAction = false ;
            }
            return true ;
        }

        public override void EndAction()
        {
        }


        public override bool OnGUI ()
        {
            if ( m_DoAction == false )
            {
                EndAction() ;
                return false ;
            }
            // The texture is fetched from Resources on every GUI call.
            GUI.DrawTexture (m_RctCadenas, Resources.Load ("Images/Fx/cadenas") as Texture2D);
            return true;
        }


    }
}
