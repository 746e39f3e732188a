/*
 * Swaps its card for another card in the same parent in one DoAction call. The new card first
 * takes the old card's local position and zoom, so it sits in the same place. Without a parent, it
 * only logs and returns.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities.Log;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardReplace : ActionCardBase
    {

        private Card m_NewCard;

        protected static Logger m_Logger = LogManager.getLogger(typeof(ActionCardReplace), Level.Error);
		
        public ActionCardReplace(Card _OldOne, Card _NewOne)
        {
            SetCard(_OldOne);
            m_NewCard = _NewOne;
        }

        public override bool DoAction()
        {
            Card ParentCard = m_Card.parent;
            if(ParentCard==null)
            {
                m_Logger.Debug("Replace impossible");
                return false;
            }

            // Position and zoom are copied before ReplaceChild, so the new card is already placed
            // when it enters the parent.
            m_NewCard.m_WL2.x = m_Card.m_WL2.x;
            m_NewCard.m_WL2.y = m_Card.m_WL2.y;

            m_NewCard.m_ZL2.x = m_Card.m_ZL2.x;
            m_NewCard.m_ZL2.y = m_Card.m_ZL2.y;

            ParentCard.ReplaceChild(m_Card, m_NewCard);
            // Always false: the replacement takes one step.
            return false;
        }
    }
}
