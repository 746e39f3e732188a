/*
 * Makes a card hint at a move by looping forever. The card eases out toward m_PosToGo over
 * m_MoveLength, comes back over the same time, then stays at its start position for m_StopLength.
 * DoAction always returns true, so a caller must stop the action. EndAction puts the card back at
 * the position captured by StartAction.
 */
using TalreLin.Algebra.Core.Display;

using UnityEngine;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardWantsToGo : ActionCardBase
    {
        public float m_MoveLength = 0.5f;
        public Vector2 m_PosStart;
        public Vector2 m_PosToGo;
        public float m_StartTime;
        public float m_StopLength;
        public float m_TotalLength;

        public ActionCardWantsToGo(Equations.Card _Card, Vector2 _where)
        {
            SetCard(_Card);
            m_PosToGo = _where;
        }

        void Update()
        {
        }

        public override void StartAction()
        {
            m_PosStart.x = m_Card.m_WL2.x;
            m_PosStart.y = m_Card.m_WL2.y;

            // One cycle is the outward move, the return and the pause. With the defaults of 0.5
            // and 0, the cycle is 1 second with no pause.
            m_TotalLength = m_MoveLength * 2.0f + m_StopLength;
        }

        public override void EndAction()
        {
            m_Card.m_WL2.x = m_PosStart.x;
            m_Card.m_WL2.y = m_PosStart.y;
        }

        public override bool DoAction()
        {
            float time = Time.time - m_StartTime;

            // Elapsed time wraps into a single cycle; for example, 1.3 seconds with a 1-second
            // cycle becomes 0.3.
            time = Mathf.Repeat(time, m_TotalLength);

            if (time < m_MoveLength)
            {
                float progress = time / m_MoveLength;
                // Squaring gives a slow start. At 0.3 of 0.5 seconds, progress is 0.6, which
                // squared is 0.36 of the way to the target.
                progress = progress * progress;
                m_Card.m_WL2.x = m_PosStart.x * (1.0f - progress) + progress * m_PosToGo.x;
                m_Card.m_WL2.y = m_PosStart.y * (1.0f - progress) + progress * m_PosToGo.y;
            }
            else if (time < 2.0f * m_MoveLength)
            {
                float progress = (time - m_MoveLength) / m_MoveLength;
                // The square root makes the return start fast. At 0.625 seconds, (0.625 - 0.5) /
                // 0.5 = 0.25, whose root 0.5 puts the card halfway back.
                progress = Mathf.Sqrt(progress);
                m_Card.m_WL2.x = m_PosToGo.x * (1.0f - progress) + progress * m_PosStart.x;
                m_Card.m_WL2.y = m_PosToGo.y * (1.0f - progress) + progress * m_PosStart.y;
            }
            else
            {
                m_Card.m_WL2.x = m_PosStart.x;
                m_Card.m_WL2.y = m_PosStart.y;
            }

            return true;
        }
    }
}
