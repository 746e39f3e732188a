/*
 * Shows a tap or double-tap hint centered on a point by wrapping an ActionShowTexture. The
 * constructor loads both hint textures into static fields on first use, so later instances reuse
 * them. It then picks one by TapType and shifts the position so the scaled texture is centered on
 * the point. StartAction starts the inner action and plays a tick sound, while DoAction and OnGUI
 * pass on the inner action's results.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Equations.History;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionShowTap : ActionBase
    {
        public enum TapType
        {
            SingleTap,
            DoubleTap
        }

        private readonly ActionShowTexture m_ActionShowTexture = null;

        static public Texture2D m_TexTap = null;
        static public Texture2D m_Tex2Tap = null;
        /// <summary>
        /// Scale applied to the hint texture, which also sets the centering offset in the
        /// constructor.
        /// </summary>
        public Vector2 m_Zoom = new Vector2(2f/3f, 2f/3f);
     
        public ActionShowTap(Vector2 _Pos, TapType _Type, float _HowLong)
        {
            if (m_TexTap == null)
            {
                m_TexTap = (Texture2D)Resources.Load("Images/Fx/Tap");
            }
            if (m_Tex2Tap == null)
            {
                m_Tex2Tap = (Texture2D)Resources.Load("Images/Fx/DoubleTap");
            }
            // Defaults to the single-tap texture, which also covers any TapType value outside the
            // two cases.
            Texture2D TxtTap = m_TexTap;
            switch (_Type)
            {
                case TapType.SingleTap:TxtTap = m_TexTap;break;
                case TapType.DoubleTap:TxtTap = m_Tex2Tap;break;
            }
            Vector2 Pos = new Vector2();
            Pos = _Pos;
            // Moves from the center to the top-left corner: for a width of 96 the shift is 48 ×
            // 2/3 = 32. Integer division drops the half pixel of an odd width, so 97 also gives
            // 32.
            Pos.x -= (TxtTap.width / 2) * m_Zoom.x;
            Pos.y -= (TxtTap.height / 2) * m_Zoom.y;

            m_ActionShowTexture = new ActionShowTexture(Pos, m_Zoom, TxtTap, _HowLong);
        }

        public override void StartAction()
        {
            m_ActionShowTexture.StartAction();

            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndTic2"), 1f);
        }

        public override bool DoAction()
        {
            return m_ActionShowTexture.DoAction();
        }

        public override bool OnGUI()
        {
            return m_ActionShowTexture.OnGUI();
        }
    }
}
