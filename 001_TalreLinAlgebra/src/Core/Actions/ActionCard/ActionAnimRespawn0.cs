/*
 * Plays a six-frame sprite animation in reverse order, with a sound, through a wrapped ActionAnim.
 * Its length is the static HowLong, copied from ActionAnimKill0.HowLong.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimRespawn0 : ActionCardBase
    {
        public ActionAnim m_Anim;
        private static List<Texture2D> m_LTex = null;

        public ActionAnimRespawn0(Vector2 _Pos, Vector2 _Zoom)
        {
            float SizeDelay = HowLong / 8;
            m_Anim = new ActionAnim(_Pos, _Zoom, HowLong, SizeDelay);

            if (m_LTex == null)
            {
                // The frames are reversed in place only when first loaded, so the cached static
                // list stays in reversed order and later instances reuse it as it is.
                m_LTex = ActionAnim.LoadImages(6, "Anims/disparitionZERO/zeroDispa");
                m_LTex.Reverse();
            }
            m_Anim.SetAnimImages(m_LTex);
        }

        public override void StartAction()
        {
            // The clip is loaded from Resources on each start and played in 2D at volume 1.
            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_A_Respawn0"), 1.0f);
            m_Anim.StartAction();
        }

        public override bool DoAction()
        {
            return m_Anim.DoAction();
        }

        public override bool OnGUI()
        {
            return m_Anim.OnGUI();
        }

        /// <summary>
        /// A static initialiser copies the value once, so later changes to ActionAnimKill0.HowLong
        /// are not seen here.
        /// </summary>
        public static float HowLong = ActionAnimKill0.HowLong;
    }
}
