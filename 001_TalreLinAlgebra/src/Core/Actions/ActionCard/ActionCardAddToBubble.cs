/*
 * Places a card at a given position and adds it to a given CardGroupAdd in one DoAction call,
 * which returns false to signal completion.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardAddToBubble : ActionCardBase
    {
        public Vector2 m_Where = new Vector2();
        public CardGroupAdd m_McgaBubble;

        public ActionCardAddToBubble(Card _Card, Vector2 _Where,CardGroupAdd _McgaBubble)
        {
            SetCard(_Card);
            m_Where = _Where;
			m_McgaBubble = _McgaBubble;
        }

        public override void StartAction()
        {

        }

        private void AddToBubble(Card _Card, CardGroupAdd _Mcga)
        {
            _Mcga.Add(_Card);
            // Copying the local position into the global one leaves both at m_Where once the card
            // is added.
            _Card.m_WG2 = _Card.m_WL2;
        }

        public override bool DoAction()
        {
            // The position is set before the add so that the group receives the card already
            // placed.
            m_Card.m_WL2.x = m_Where.x;

            m_Card.m_WL2.y = m_Where.y;

            AddToBubble(m_Card, m_McgaBubble);

            return false;
        }
    }
}
