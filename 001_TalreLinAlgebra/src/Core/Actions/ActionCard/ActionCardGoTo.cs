/*
 * Moves a card's local position toward a target at constant speed, one fixed-timestep step per
 * DoAction call. When the remaining distance is no more than one step, the card snaps onto the
 * target. ToTheEnd jumps straight to the target and stops further steps.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardGoTo : ActionCardBase
    {
        public Vector2 m_PosToGo = new Vector2();
        public Vector2 m_Dir = new Vector2();

        public bool m_DoAction = false;

        public float m_Speed = 2600.0f;

        public ActionCardGoTo(Card _Card, Vector2 _where, float _speed)
        {
            SetCard(_Card);
            SetTarget(_where);
            m_Speed = _speed;
            m_DoAction = true;
        }


        public void SetTarget(Vector2 p1)
        {
            m_PosToGo = p1;
        }

        public override bool DoAction()
        {
            if (m_DoAction == false)
            {
                return false;
            }

            m_Dir.x = m_PosToGo.x - m_Card.m_WL2.x;
            m_Dir.y = m_PosToGo.y - m_Card.m_WL2.y;

            Vector2 normDir = m_Dir;
            normDir.Normalize();

            // Step length is speed × fixedDeltaTime; for example, 2600 × 0.02 gives 52 units per
            // call, however often DoAction is actually called.
            Vector2 nexDir = normDir * m_Speed * Time.fixedDeltaTime;

            // Snapping here avoids overshooting: with 30 units left and a 52-unit step, the card
            // is set on the target and false is returned.
            if (m_Dir.magnitude <= nexDir.magnitude)
            {
                m_Card.m_WL2.x = m_PosToGo.x;
                m_Card.m_WL2.y = m_PosToGo.y;
                return false;
            }

            m_Card.m_WL2.x += nexDir.x;
            m_Card.m_WL2.y += nexDir.y;
            return true;
        }

        public override void ToTheEnd()
        {
            m_Card.m_WL2.x = m_PosToGo.x;
            m_Card.m_WL2.y = m_PosToGo.y;
            m_DoAction = false;
        }
    }
}
