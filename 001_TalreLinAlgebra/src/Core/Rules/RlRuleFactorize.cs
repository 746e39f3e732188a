/*
 * Lets the player factor a shared card out of two terms of a sum by dragging one copy of it onto
 * another. CanExecute finds the sum that holds the dragged card, either directly or through one
 * product. It registers every matching card in the other terms as a snap target and stores that
 * sum and the card's side in fields. ExecuteSnappingDragEnd depends on those fields from the
 * preceding CanExecute: it takes the card out of both terms and puts card × (leftover + leftover)
 * back into the sum.
 */
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;


namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleFactorize : RlRuleSnapTargetBase
    {
        /// <summary>
        /// The sum found by the last CanExecute. ExecuteSnappingDragEnd edits it, so it must still
        /// belong to the same drag.
        /// </summary>
        public CardGroupAdd                                 m_ParentAdd     = null;

        private bool                                        m_IsAbove       = true;

        /// <summary>
        /// Returns the parent when the parent is a CardGroupAdd, or the grandparent when a
        /// CardGroupMult sits between them. Any other layout gives null.
        /// </summary>
        private CardGroupAdd FindParentAdd(Card _Card)
        {
            CardGroupAdd        mga     = null;

            if (_Card.parent == null)   { return null; }

            if (_Card.parent is CardGroupAdd)
                mga = _Card.parent as CardGroupAdd;
            else
            if (_Card.parent is CardGroupMult && _Card.parent.parent != null && _Card.parent.parent is CardGroupAdd)
                mga = _Card.parent.parent as CardGroupAdd;

            return mga;
        }

        /// <summary>
        /// A card outside a product counts as above. Inside a CardGroupMult, the answer comes from
        /// CardIsPositiv.
        /// </summary>
        private bool CardIsAbove(Card _Card)
        {
            CardGroup       CG  = _Card.parent as CardGroup;

            if (!(CG is CardGroupMult))
                return true;

            return (CG.CardIsPositiv(_Card) == true);
        }

        private List<Card> ParentAddContainsSameCard(Card _Card)
        {
            List<Card>      LC      = new List<Card>();

            // Sets m_ParentAdd and m_IsAbove as a side effect for the drop that follows. With no
            // enclosing sum the list stays empty.
            if ((m_ParentAdd   = FindParentAdd(_Card)) == null)         { return LC; }

            m_IsAbove   = CardIsAbove(_Card);

            foreach (CardGroup.EqtGroupElt CGE in m_ParentAdd.m_LEqtGroupElt)
            {
                Card      CardTmp = CGE.m_Value;

                if (_Card != CardTmp)
                {
                    // A lone term matches only when the dragged card is on the above side, because
                    // lone terms count as above.
                    if (m_IsAbove == true && _Card.IsSameValue(CardTmp))
                        LC.Add(CardTmp);

                    // Skips the dragged card's own product, so the card never pairs with a card
                    // from its own term.
                    if (CardTmp is CardGroupMult && _Card.parent != CardTmp)
                    {
                        foreach (CardGroup.EqtGroupElt CGE2 in (CardTmp as CardGroupMult).m_LEqtGroupElt)
                        {
                            Card      CC  = CGE2.m_Value;

                            if (_Card != CC && _Card.IsSameValue(CC) == true && m_IsAbove == CardIsAbove(CC))
                                LC.Add(CC);
                        }
                    }
                }
            }

            return LC;
        }

        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)              { return false; }

            List<Card>                  LC  = ParentAddContainsSameCard(_Card);

            if (LC.Count > 0)
            {
                foreach (Card CC in LC)
                    RegisterSnapTarget(new RlSnapTarget(On(CC), this, CC, RlSnapTarget.Orientation.Complete));
            }

            return (LC.Count > 0);
        }

		public void         SetCardPosToNull(Card _mcb)
		{
			_mcb.m_WL2.x = 0f;
			_mcb.m_WL2.y = 0f;
		}
		
		public void         SetChildPosToNull(CardGroup _mcgb)
		{
			foreach (CardGroup.EqtGroupElt C in _mcgb.m_LEqtGroupElt)
			{
				SetCardPosToNull(C.m_Value);
			}
		}
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart.m_IsPhantom = false;

            CardGroupMult       CGM = new CardGroupMult();
			
			SetCardPosToNull(m_CardStart);

            CardGroupAdd        CGA = new CardGroupAdd();

            // Builds the start card's cofactor: its product without the card, or the number 1 when
            // the card was a whole term. Dragging a out of a·b leaves b; dragging a lone a leaves
            // 1.
            if (m_CardStart.parent is CardGroupMult)
            {
                CardGroupMult       Tmp = m_CardStart.parent as CardGroupMult;
                // The whole term leaves the sum before it is stripped of the card and reused
                // inside CGA.
                m_ParentAdd.RemoveChild(Tmp);   // IMPORTANT
                Tmp.RemoveChild(m_CardStart);
				
				SetChildPosToNull(Tmp);
				SetCardPosToNull(Tmp);

                CGA.Add(Tmp);
            }
            else
            {
                m_ParentAdd.RemoveChild(m_CardStart);   // IMPORTANT
                CGA.Add(new CardElementNumber(1f, CardPrototype.CardType.Pokemon));
            }

            // Builds the target's cofactor the same way. CGM takes the target term's position, so
            // the new product appears where that term was.
            if (m_RSTFound.m_AssociatedCard.parent is CardGroupMult)
            {
                CardGroupMult       Tmp = m_RSTFound.m_AssociatedCard.parent as CardGroupMult;
                m_ParentAdd.RemoveChild(Tmp);   // IMPORTANT
                Tmp.RemoveChild(m_RSTFound.m_AssociatedCard);

                CGM.m_WL2.x = Tmp.m_WL2.x;
                CGM.m_WL2.y = Tmp.m_WL2.y;
				
				SetChildPosToNull(Tmp);
				SetCardPosToNull(Tmp);

                CGA.Add(Tmp);
            }
            else
            {
                CGM.m_WL2.x = m_RSTFound.m_AssociatedCard.m_WL2.x;
                CGM.m_WL2.y = m_RSTFound.m_AssociatedCard.m_WL2.y;

                m_ParentAdd.RemoveChild(m_RSTFound.m_AssociatedCard);   // IMPORTANT
                CGA.Add(new CardElementNumber(1f, RlRuleMgr.GetPreferedCardType()));
            }

            // CGM = start card (kept on its side) × (start cofactor + target cofactor). For
            // example, a·b + a·c becomes a·(b + c), and a + a·c becomes a·(1 + c).
            CGM.Add(m_CardStart, m_IsAbove, false);
            CGM.Add(CGA);

            m_ParentAdd.Add(CGM);

            StartAction(new ActionStandard.ActionWait(0.02f));

            return true;
        }
    }
}
