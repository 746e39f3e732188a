/*
 * Plays an eight-frame sprite animation at a given position and zoom through a wrapped ActionAnim,
 * forwarding the three action calls to it. The frames are loaded once into a static list that all
 * instances share.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    //LEFT BOTTOM POS!!
    public class ActionAnimPouf : ActionCardBase
    {
        public ActionAnim m_Anim;
        private static List<Texture2D> m_LTex = null;

        public ActionAnimPouf(Vector2 _Pos, Vector2 _Zoom, float _HowLong)
            : this(_Pos, _Zoom, _HowLong, ActionAnim.Invisible)
        {

        }

        public ActionAnimPouf(Vector2 _Pos, Vector2 _Zoom, float _HowLong, Color _Color)
        {

            // The duration is split evenly over eight frames; 0.8 s gives 0.1 s per frame.
            float SizeDelay = _HowLong / 8.0f;

            // The position and zoom are passed through unchanged, with no centring or doubling.
            m_Anim = new ActionAnim(_Pos, _Zoom, _HowLong, SizeDelay, _Color);

            if (m_LTex == null)
            {
                m_LTex = ActionAnim.LoadImages(8, "Anims/animm/anim");
            }
            m_Anim.SetAnimImages(m_LTex);
        }

        public override void StartAction()
        {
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
    }
}
