/*
 * Sets the card's m_ShowCard flag to the chosen value on every DoAction call and always returns
 * true, so it never ends by itself.
 */
using UnityEngine;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardShow : ActionCardBase
    {
        bool m_Show;

        public ActionCardShow(Equations.Card _Card, bool _Show = true)
        {
            SetCard(_Card);
            m_Show = _Show;
        }

        void Update()
        {
        }

        public override bool DoAction()
        {
            m_Card.m_ShowCard = m_Show;

            return true;
        }
    };
}
