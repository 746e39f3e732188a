/*
 * Makes the sign of a card group pulse for a set duration by writing a sine-driven factor into its
 * m_ZoomSignFactor on each DoAction call, then resets the factor to 1 and the sign colour to
 * black.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimSign : Actions.ActionStandard.ActionBase
    {
        float m_Duration = 1f;

        public bool m_DoAction;
        float m_StartTime;
        private Equations.CardGroup m_GP;
        public ActionAnimSign(Equations.CardGroup _gp, float _duration= 1f)
        {
            this.m_Duration = _duration;
            this.m_GP = _gp;
        }

        public override void StartAction()
        {
            m_StartTime = Time.time;
            m_DoAction = true;
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (m_GP == null)
            {
                return false;
            }

            // f swings between −0.5 and 0.5 about every 0.63 s, so the multiplier ranges from 0.9
            // to 2.1 and the zoom is 1 plus m_ZG2.x times that multiplier.
            float f = Mathf.Sin((Time.time - m_StartTime) * 10) * .5f;
            Vector2 z = m_GP.m_ZG2 * (1.5f + f * 1.2f);

            m_GP.m_ZoomSignFactor = 1f + z.x;

            if (Time.time - m_StartTime >= m_Duration)
            {
                m_DoAction = false;
            }
            return true;
        }

        public override void EndAction()
        {
            if (m_GP == null)
            {
                return;
            }

            m_GP.m_ZoomSignFactor = 1;
            m_GP.m_SignColor = Color.black;
        }


    }
}
