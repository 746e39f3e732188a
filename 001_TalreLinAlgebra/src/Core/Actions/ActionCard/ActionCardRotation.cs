/*
 * Rotates a card by changing its m_RotationAngleDegree once per DoAction call, in one of two modes
 * chosen by the constructor. Mode 1 steps by 5 degrees toward m_EndDegree and snaps to it. Mode 2
 * spins in the positive direction for a set number of seconds, multiplying the step by
 * m_Acceleration on every call, and EndAction resets the angle to zero. DoAction returns true
 * while rotating; once m_DoAction is cleared, the next call runs EndAction, which restores the
 * shadow, and returns false.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardRotation : ActionCardBase
    {
        public bool m_ShowCardShadow = true;
        public bool m_DoAction = false;
        public float m_Acceleration = 1.15f;
        float m_Speed = 1.0f;
        float m_RotDegreeStep = 1.0f;
        float m_Duration = 0;
        float m_StartTime;
        public float m_StartDegree;
        public float m_EndDegree;
        int m_Mode;

        public ActionCardRotation(Equations.Card _card, float _endDegree)
        {
            SetCard(_card);

            m_Speed = 1.0f;
            m_EndDegree = _endDegree;
            m_RotDegreeStep = 1.0f;
            // A negative target makes the step negative. For example, from 0 toward -90 the angle
            // moves -5 per call, and after 18 calls its absolute value is no longer below 90, so
            // it is set to -90 and the action stops.
            if (_endDegree < 0.0f)
                m_RotDegreeStep *= -1.0f;
            m_Mode = 1;
            // This overrides the speed of 1 set above, so mode 1 always moves 5 degrees per call.
            m_Speed = 5.0f;
        }

        public ActionCardRotation(Equations.Card _card, float _speed, float _duration)
        {
            SetCard(_card);

            m_Speed = _speed;
            m_Duration = _duration;
            m_Mode = 2;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_StartTime = Time.time;
            m_Card.m_ShowShadow = m_ShowCardShadow;
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            switch (m_Mode)
            {
                case 1:
                    UpdateMode1();
                    break;

                case 2:
                    UpdateMode2();
                    break;

                default:
                    return false;
            }

            return true;
        }

        void UpdateMode1()
        {
            if (Mathf.Abs(m_Card.m_RotationAngleDegree) < Mathf.Abs(m_EndDegree))
            {
                m_Card.m_RotationAngleDegree += m_RotDegreeStep * m_Speed;
            }
            else
            {
                m_Card.m_RotationAngleDegree = m_EndDegree;
                m_DoAction = false;
            }
        }

        void UpdateMode2()
        {
            float time = Time.time - m_StartTime;
            if (time > m_Duration)
            {
                m_DoAction = false;
            }
            else
            {
                m_Card.m_RotationAngleDegree += m_RotDegreeStep * m_Speed;
                // The speed grows geometrically: with the default 1.15 the steps are 1, 1.15,
                // 1.3225 and so on, so the spin keeps accelerating until the duration ends.
                m_Speed *= m_Acceleration;
            }
        }

        public override void EndAction()
        {
            if (m_Mode == 2)
            {
                m_Card.m_RotationAngleDegree = 0.0f;
            }

            m_Card.m_ShowShadow = true;
        }
    };
}
