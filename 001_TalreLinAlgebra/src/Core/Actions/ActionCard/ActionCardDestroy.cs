/*
 * Removes its card from the card's parent in one DoAction call. If the card has no parent, it only
 * logs and finishes without changing anything.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities.Log;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardDestroy : ActionCardBase
    {
        private Logger m_Logger = LogManager.getLogger(typeof(ActionCardDestroy), Level.Error);

        public ActionCardDestroy(Card _Card)
        {
            SetCard(_Card);
        }

        internal void RemoveFromParent(Card _Parent, Card _Child)
        {

            // When the parent is a bubble bracket whose only element is the card being removed, it
            // is flagged m_CanSimplify before the removal empties it.
            if (LevelFunc.IsCardBubbleBracket(_Parent))
            {
                CardGroupAdd gp = _Parent as CardGroupAdd;

                if (gp.m_LEqtGroupElt.Count == 1)
                {
                    gp.m_CanSimplify = true;
                }
            }

            _Parent.RemoveChild(_Child);
        }

        public override bool DoAction()
        {
            Card ParentCard = m_Card.parent;
            if (ParentCard == null)
            {
                m_Logger.Debug("Destroy impossible");
                return false;
            }
            RemoveFromParent(ParentCard, m_Card);
            // Always false: removal takes one step, whether or not it succeeded.
            return false;
        }
    }
}
