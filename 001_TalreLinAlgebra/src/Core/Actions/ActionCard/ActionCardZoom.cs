/*
 * Moves a card's local rect position and local zoom in a straight line from the values captured at
 * StartAction to target values, over m_TimeLength seconds. When the time is up, both are set
 * exactly to their targets and DoAction returns false. If the card is null, the constructor logs
 * and returns, leaving m_DoAction false, so StartAction, DoAction and ToTheEnd do nothing.
 * ToTheEnd jumps straight to the final state.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardZoom : ActionCardBase
    {
        public Vector2 m_PosToGo;
        public Vector2 m_ZoomToGo;
        public float m_TimeLength;

        public Vector2 m_PosStart;
        public Vector2 m_ZoomStart;
        public float m_TimeStart;
        /// <summary>
        /// Set true only in the constructors; cleared when the time runs out or by ToTheEnd, after
        /// which DoAction returns false.
        /// </summary>
        public bool m_DoAction = false;

        public ActionCardZoom(Equations.Card _Card, Vector2 _zoom, float _HowLong)
        {
            if (_Card == null)
            {
                Debug.Log("ActionCardZoom Card is Null");
                return;
            }

            SetCard(_Card);

            // The target keeps the card's global center fixed: the global x plus half the global
            // width, minus half the zoomed local width. For example, x 100, both widths 40 and
            // zoom 2 give 100 + 20 - 40 = 80.
            m_PosToGo.x = _Card.m_WG2.x + 0.5f * m_Card.m_WG2.width - _zoom.x * 0.5f * m_Card.m_WL2.width;
            m_PosToGo.y = _Card.m_WG2.y + 0.5f * m_Card.m_WG2.height - _zoom.y * 0.5f * m_Card.m_WL2.height;

            m_ZoomToGo = _zoom;
            m_TimeLength = _HowLong;
            m_DoAction = true;
        }

        public ActionCardZoom(Equations.Card _Card, Vector2 _PosToGo, Vector2 _zoom, float _HowLong)
        {
            if (_Card == null)
            {
                Debug.Log("ActionCardZoom Card is Null");
                return;
            }

            SetCard(_Card);

            m_PosToGo = _PosToGo;
            m_ZoomToGo = _zoom;
            m_TimeLength = _HowLong;
            m_DoAction = true;
        }

        public override void StartAction()
        {
            if (m_Card == null)
            {
                return;
            }

            m_TimeStart = Time.time;
            m_ZoomStart = m_Card.m_ZL2;
            m_PosStart.x = m_Card.m_WL2.x;
            m_PosStart.y = m_Card.m_WL2.y;
        }

        public override bool DoAction()
        {
            if (m_Card == null)
            {
                return false;
            }

            if (m_DoAction == false)
            {
                return false;
            }

            float currTime = Time.time;

            // This test runs before the division below, so a zero length snaps to the targets on
            // the first call instead of dividing by zero.
            if (currTime >= m_TimeStart + m_TimeLength)
            {
                m_Card.m_ZL2 = m_ZoomToGo;
                m_Card.m_WL2.x = m_PosToGo.x;
                m_Card.m_WL2.y = m_PosToGo.y;

                m_DoAction = false;
                return false;
            }

            // This is the fraction of the duration already elapsed, from 0 to 1; for example, 0.1
            // seconds into a 0.25-second zoom gives 0.4.
            float time = (currTime - m_TimeStart) / m_TimeLength;

            m_Card.m_ZL2.x = m_ZoomStart.x * (1.0f - time) + m_ZoomToGo.x * time;
            m_Card.m_ZL2.y = m_ZoomStart.y * (1.0f - time) + m_ZoomToGo.y * time;
            m_Card.m_WL2.x = m_PosStart.x * (1.0f - time) + m_PosToGo.x * time;
            m_Card.m_WL2.y = m_PosStart.y * (1.0f - time) + m_PosToGo.y * time;

            return true;
        }

        public override void ToTheEnd()
        {
            if (m_Card == null)
            {
                return;
            }

            m_Card.m_ZL2 = m_ZoomToGo;
            m_Card.m_WL2.x = m_PosToGo.x;
            m_Card.m_WL2.y = m_PosToGo.y;
            m_DoAction = false;
        }

        public override void EndAction()
        {
            
        }
    }
}
