/*
 * Plays a nine-frame explosion sprite animation centred on a given point by wrapping an ActionAnim
 * and forwarding StartAction, DoAction and OnGUI to it. The frame list is loaded on first
 * construction into a static field, and every instance shares it.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    //LEFT BOTTOM POS!!
    public class ActionAnimPaf : ActionCardBase
    {
        public ActionAnim m_Anim;
        private static List<Texture2D> m_LTex = null;

        public ActionAnimPaf(Vector2 _Pos, Vector2 _Size, float _HowLong)
            : this(_Pos, _Size, _HowLong, ActionAnim.Invisible)
        {

        }

        public ActionAnimPaf(Vector2 _Pos, Vector2 _Size, float _HowLong, Color _Color)
        {

            // Each of the nine frames gets an equal share of the duration; for example, 0.9 s
            // gives 0.1 s per frame.
            float SizeDelay = _HowLong / 9.0f;
            // The size is doubled before the zoom is derived, and the zoom is size/100: (50,50)
            // becomes (100,100), which gives a zoom of (1,1).
            _Size *= 2.0f;
			Vector2 newZoom = _Size / 100.0f;

			//Le pouf doit sortir du milieu
            Vector2 OriginPos = _Size * 0.5f;
			// Shifting by half the doubled size puts the middle of the animation on _Pos; for
			// example, with a doubled size of (100,100), a point at (200,200) gives a drawing
			// origin of (150,150).
			Vector2 Pos = _Pos /*from up lef corner*/ - OriginPos;

            m_Anim = new ActionAnim(Pos, newZoom, _HowLong, SizeDelay, _Color);

            if (m_LTex == null)
            {
                m_LTex = ActionAnim.LoadImages(9, "Anims/animdiv/explosion");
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
