/*
 * Moves a card in an inward spiral around a pivot card. The radius starts at the distance between
 * the two rects' positions and shrinks by a fixed amount on each DoAction call. The angle starts
 * from the pivot-to-card direction and advances 0.05 × m_speed radians per call. The spiral's
 * center is recomputed every call from the pivot's rect center, so the card follows a pivot that
 * is moving.
 */
using UnityEngine;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardTurnAround : ActionCardBase
    {
        public bool m_DoAction = false;
        public Vector2 m_Pos = Vector2.zero;
        public Vector2 m_Zoom = new Vector2(0.5f, 0.5f);
        public float m_Radius = 60.0f;
        Vector2 m_Center = Vector2.zero;
        float m_Angle = 0.0f;
        float m_Duration = 0.0f;
        float m_StartTime = 0.0f;
        public float m_speed = 1.5f;
        float sp2 = 1.0f;

        public Equations.Card m_CardPivot;

        public ActionCardTurnAround(Equations.Card _Card, Equations.Card _Pivot, float _duration = 2.0f)
        {
            SetCard(_Card);

            m_CardPivot = _Pivot;

            m_Duration = _duration;

            m_Radius = Vector2.Distance(new Vector2(_Card.m_WL2.x, _Card.m_WL2.y),
                                                     new Vector2(_Pivot.m_WL2.x, _Pivot.m_WL2.y));

            // The per-call shrink assumes 60 calls per second of duration. For example, a distance
            // of 120 over 2 seconds gives 120 / 2 / 60 = 1 unit per call, reaching zero after 120
            // calls.
            sp2 = m_Radius / _duration;
            sp2 /= 60.0f;

            Vector2 direc = new Vector2(_Card.m_WL2.x - _Pivot.m_WL2.x, _Card.m_WL2.y - _Pivot.m_WL2.y);
            direc = direc.normalized;

            m_Angle = Mathf.Atan2(direc.y, direc.x);
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_Pos = m_Center;
            m_Pos.x += m_Radius;
            m_StartTime = Time.time;
        }

        public override bool DoAction()
        {
            if(!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (Time.time - m_StartTime < m_Duration)
            {
                // The center is offset by half the card's size scaled by m_Zoom, so the card's
                // rect corner is placed so that the zoomed card is centred on the pivot.
                m_Center = new Vector2(m_CardPivot.m_WL2.center.x - m_Card.m_WL2.width / 2.0f *
                                        m_Zoom.x,
                                    m_CardPivot.m_WL2.center.y - m_Card.m_WL2.height / 2.0f *
                                        m_Zoom.y);
                m_Radius -= sp2;
                if (m_Radius < 0.0f)
                    m_Radius = 0.0f;

                float r1 = m_Radius;
                m_Pos.x = r1 * Mathf.Cos(m_Angle) + m_Center.x;
                m_Pos.y = r1 * Mathf.Sin(m_Angle) + m_Center.y;
                m_Card.m_WL2.x = m_Pos.x;
                m_Card.m_WL2.y = m_Pos.y;
                m_Angle += 0.05f * m_speed;
            }
            else
            {
                // The call that finds the time expired still returns true; the next call finds
                // m_DoAction false and returns false.
                m_DoAction = false;
            }

            return true;
        }

        public override void EndAction()
        {
        }
    };
}
