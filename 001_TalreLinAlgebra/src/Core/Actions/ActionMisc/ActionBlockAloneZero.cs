/*
 * Locks a string card while it is the only element of its additive group, and unlocks it when the
 * group gains another element. The card must be a CardElementString and its board parent a
 * CardGroupAdd; the casts throw otherwise.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionBlockAloneZero : ActionCard.ActionCardBase
    {
        CardGroupAdd m_MySide;

        public bool m_DoAction = false;

        public ActionBlockAloneZero(Card _card)
        {
            SetCard(_card);
            // The group is captured once at construction; DoAction counts the elements of this
            // group.
            m_MySide = (CardGroupAdd)_card.GetBoardParent();
        }

        public override void StartAction()
        {
            m_DoAction = true;
            ((CardElementString)m_Card).Lock(true);
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // More than one element drops the flag, and the next DoAction unlocks the card through
            // EndAction.
            if (m_MySide.CountElt() > 1) {
                m_DoAction = false;
            }

            return true;
        }

        public override void EndAction()
        {
            ((CardElementString)m_Card).Lock(false);
        }
    }
}
