/*
 * Pulses a padlock texture over a dragon's lock rectangle for a few seconds. The constructor
 * copies the dragon's RLock as the starting rect, and StartAction arms the effect. Each frame
 * DoAction advances a slowed clock and recomputes the pulsing rect, and OnGUI draws it. Once the
 * clock passes m_Timer, DoAction and OnGUI each call EndAction and return false on their next
 * call.
 */
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionShowLevelLock : ActionBase
    {
        public bool m_DoAction = false;
        public float m_StartTime = 0f;
        public ScMenuLevel2.OneDragon m_Dragon = null;
        public Rect m_RctCadenas = new Rect(0, 0, 0, 0);
        public float m_Timer = 2f;

        public ActionShowLevelLock( ScMenuLevel2.OneDragon _dragon)
            {
                m_Dragon = _dragon;

                m_RctCadenas = _dragon.RLock;
            }
     
         public override void StartAction()
        {
            m_StartTime = 0;
            m_DoAction = true;
            // Overrides the field default of 2, so the effect stops once m_StartTime exceeds 1.
            m_Timer = 1f;
        }

         public override bool DoAction()
         {
             if (m_DoAction == false)
             {
                 EndAction();
                 return false;
             }

             // The clock advances at a fifth of real time, so reaching 1 takes about 5 seconds.
             m_StartTime += Time.deltaTime/5f;

             // The zoom factor swings between 0 and 1 around 0.5 and is 0.5 at t=0. sin(35t)
             // completes a cycle every 2π/35 ≈ 0.18 clock units, about 0.9 s of real time.
             m_RctCadenas =  Utilities.GeometryUtility.ZoomRect(m_Dragon.RLock, 0.5f + Mathf.Sin(m_StartTime * 35f) * 0.5f);

             if (m_StartTime > m_Timer)
             {
                 m_DoAction = false;
             }

             return true;
         }
         public override void EndAction()
         {

         }

         public override bool OnGUI()
         {
             if (m_DoAction == false)
             {
                 EndAction();
                 return false;
             }

             // The texture is fetched through Resources.Load on every OnGUI call.
             GUI.DrawTexture(m_RctCadenas, Resources.Load("Images/Fx/cadenas") as Texture2D);

             return true;
         }
    }
}
