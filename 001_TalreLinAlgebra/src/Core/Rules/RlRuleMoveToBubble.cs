/*
 * Lets the player drag a term of an addition group into a bracketed bubble that is a sibling term
 * of the same group. CanExecute registers an enlarged target over each such bubble that is not
 * armored. On release, ExecuteSnappingDragEnd takes the bubble under the pointer and hands the
 * card and that bubble to a move-to-bubble action, followed by a board refresh. A dragged card
 * that is itself a bubble loses its bracket first.
 */
using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleMoveToBubble : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Target addition group, cleared by StoreCard and set from the snap target on release.
        /// </summary>
        private CardGroupAdd m_Mcga = null;

        /// <summary>
        /// Static flag set after the first successful move into a bubble and kept for the rest of
        /// the run.
        /// </summary>
        public static bool m_FirstMoveToBubbleDoneTuto = false;

        #region Utils
        private void StoreCard(Card _Card)
        {
            m_CardStart = _Card;
            m_Mcga = null;
        }

        /// <summary>
        /// Refuses bubble elements, deck cards, a board drag whose card sits in a product, and
        /// cards inside a product other than the board parent. The nearest CardGroupAdd ancestor is
        /// the group searched for bubbles.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if(_Card == null)
            {
                return false;
            }

            if (_Card is CardElementBubble)
            {
                return false;
            }

            if (LevelFunc.CardIsOnDeck(_Card))
            {
                return false;
            }

            if (RlRuleMgr.m_Inst.m_BoardCardDrag != null && RlRuleMgr.m_Inst.m_BoardCardDrag.parent is CardGroupMult)
            {
                return false;
            }

            if (_Card.parent != null && _Card.parent != _Card.GetBoardParent() && _Card.parent is CardGroupMult)
            {
                return false;
            }

            Card ancestor = _Card;
            ancestor = _Card.GetParent(typeof(CardGroupAdd));
            if (ancestor == null)
            {
                return false;
            }

            CardGroupAdd ancestorAsMcga = (CardGroupAdd)ancestor;

            bool returnValue = false;
            int levelsBetweenCardAndGroup = ancestor.CountLevel();
            int levelCard = _Card.CountLevel();

            // The two CountLevel values are subtracted, minus one, to step up to the group's
            // direct child that holds the card; that child is excluded so the card is never
            // offered its own branch.
            Card previousAncestor = _Card.GetParent(levelCard - levelsBetweenCardAndGroup - 1);
            Card Card = new CardGroup();

            foreach (CardGroup.EqtGroupElt eqtElt in ancestorAsMcga.m_LEqtGroupElt)
            {
                if (eqtElt.m_Value != previousAncestor)
                {
                    Card = eqtElt.m_Value;
                    if (Card is CardGroupAdd && ((CardGroupAdd)Card).m_Bracket != null && !((CardGroupAdd)Card).m_Bracket.IsArmored())
                    {
                        // The target extends a quarter of the card size beyond the bubble on every
                        // side, which makes it easier to hit than the bubble itself.
                        Rect snapTarget = GeometryUtility.ExpandRect(Card.m_WG2, AppStatusManager.CardSize / 4.0f);
                        RlSnapTarget rST = new RlSnapTarget(snapTarget, this, eqtElt.m_Value, RlSnapTarget.Orientation.Complete);
                        m_LSnapTarget.Add(rST);
                        RlSnapMgr.AddSnapTarget(rST);
                        returnValue = true;
                    }
                }
            }

            // StoreCard runs whether or not a target was found, and clears m_Mcga.
            StoreCard(_Card);

            return returnValue;
        }

        /// <summary>
        /// Counts one move, plus one more in CreateFinalAction when the dragged card is itself a
        /// bubble.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_RSTFound.m_AssociatedCard is CardGroupAdd)
            {
                m_Mcga = (CardGroupAdd)m_RSTFound.m_AssociatedCard;
            }

            m_CardStart.m_IsPhantom = false;

            CreateFinalAction(_Evt, _Card);
            LevelController.AddAMove();
            return true;
        }

        private void CreateFinalAction(MouseController.Evt _Evt, Card _Card)
        {
            bool m_CardJumpHigher = false;

            // A dragged bubble gives up its bracket and is allowed to simplify before it is merged
            // into the target.
            if (LevelFunc.IsCardBubbleBracket(m_CardStart))
            {
                LevelController.AddAMove();

                CardGroupAdd mcgaIt = m_CardStart as CardGroupAdd;
                mcgaIt.m_CanSimplify = true;
                CardFuncBracket.GetInstance().RemoveBracket(mcgaIt.m_Bracket);
            }

            ActionSerie AS = new ActionSerie();

            AS.AddAction(new ActionCardMoveToBubble(m_CardStart, m_Mcga, _Evt.m_Pos, m_CardJumpHigher));
            AS.AddAction(new ActionRefreshBoard());

            StartAction(AS);

            m_FirstMoveToBubbleDoneTuto = true;
        }

        #endregion
    }
}
