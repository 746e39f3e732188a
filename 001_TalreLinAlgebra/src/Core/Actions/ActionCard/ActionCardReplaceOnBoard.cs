/*
 * Swaps a card inside one side of the equation for a new card, which takes over the old card's
 * local rect and zoom. The side is chosen at construction by asking LevelFunc where the replaced
 * card sits. DoAction does the whole swap in one call and returns false, so the action finishes
 * immediately. Nothing changes unless that side is a CardGroupAdd.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardReplaceOnBoard : ActionCardBase
    {
        public bool m_IsLeftBoard = true;
        Equations.Card m_ReplacedCard;

        public ActionCardReplaceOnBoard(Equations.Card _NewCard, Equations.Card _ReplacedCard)
        {
            SetCard(_NewCard);
            m_IsLeftBoard = Levels.LevelFunc.CardIsOnLeftBoard(_ReplacedCard);
            m_ReplacedCard = _ReplacedCard;
        }

        void AddToSide(Equations.Card _Side)
        {
            if (_Side is Equations.CardGroupAdd)
            {
                Equations.CardGroup parent = m_ReplacedCard.parent as Equations.CardGroup;
                parent.ReplaceChild(m_ReplacedCard, m_Card);
                m_Card.m_WL2 = m_ReplacedCard.m_WL2;
                m_Card.m_ZL2 = m_ReplacedCard.m_ZL2;

                // A group nested deeper than two levels that is left with a single child is
                // collapsed: the child takes the group's x and y and replaces the group in the
                // grandparent.
                if (parent.CountLevel() > 2 && parent.Count() == 1)
                {
                    Equations.CardGroup grandParent = parent.parent as Equations.CardGroup;
                    Equations.Card newNode = parent.Get(0);
                    newNode.m_WL2.x = parent.m_WL2.x;
                    newNode.m_WL2.y = parent.m_WL2.y;
                    grandParent.ReplaceChild(parent, newNode);
                }
            }
        }

        public override bool DoAction()
        {
            Equations.CardLine eqtLine = Levels.LevelController.instance.GetEqtLine();

            if (m_IsLeftBoard)
                AddToSide(eqtLine.m_LeftSide);
            else
                AddToSide(eqtLine.m_RightSide);

            return false;
        }
    }
}
