/*
 * Merges two number terms of the same addition group into one card that holds their sum.
 * CanExecute offers every other number term in the group as a target, as long as the sum stays
 * below 100 in absolute value. On release, the dragged card is destroyed and the target is
 * replaced by the sum, or by a hole card in hole mode. TrySimplify and its helpers collapse all
 * numbers on a side into a single card.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNAddN : RlRuleSnapTargetBase
    {

        #region Utils

        /// <summary>
        /// Example: a dragged 45 can target -60 (sum -15) but not 60 (sum 105).
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)
                return false;

            if (!(_Card is CardElementNumber))
                return false;

            if (LevelFunc.CardIsOnDeck(_Card))
                return false;

            Card parentCard = _Card.parent;
            if (parentCard == null || !(parentCard is CardGroupAdd))
                return false;

            CardElementNumber cen = (CardElementNumber)_Card;
            CardGroupAdd mcga = (CardGroupAdd)parentCard;
            bool returnValue = false;

            foreach (CardGroup.EqtGroupElt eqtElt in mcga.m_LEqtGroupElt)
            {
                Card Card = eqtElt.m_Value;

                if (Card != _Card && Card is CardElementNumber && Mathf.Abs(((CardElementNumber)Card).m_Value + cen.m_Value) < 100)
                {
                    RegisterSnapTarget(new RlSnapTarget(On(Card), this, eqtElt.m_Value, RlSnapTarget.Orientation.Complete));
                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Both sides are cast with as, so each must be a CardGroupAdd; the result is true when
        /// either side merged something.
        /// </summary>
        public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
        {
            CardGroupAdd mcgaLeft = _Eqt.m_LeftSide as CardGroupAdd;
            CardGroupAdd mcgaRight = _Eqt.m_RightSide as CardGroupAdd;
            bool leftIsSimplify = SimplifySide(ref mcgaLeft);
            bool rightIsSimplify = SimplifySide(ref mcgaRight);
            int tmp = 0;
            mcgaLeft.CountCard(ref tmp, CardPrototypeBank.m_CardKey, false);
            return (leftIsSimplify || rightIsSimplify);

        }

        /// <summary>
        /// Sums the numbers on the side with the unknown, destroys them, and adds the negated sum
        /// to the other side, which is then simplified. Example: 3 and 4 move across as -7. With no
        /// numbers it returns false and changes nothing.
        /// </summary>
        private bool SimplifyEqt(CardGroupAdd _XSide, CardGroupAdd _SideNoX)
        {
            List<Card> lCard = new List<Card>();
            _XSide.GetLNumCard(ref lCard);
            int cardsNumber = 0;

            if (lCard.Count > 0)
            {
                foreach (CardElementNumber cen in lCard)
                {
                    cardsNumber += cen.m_ValueAsInt;

                    ActionCardDestroy action = new ActionCardDestroy(cen);
                    StartAction(action);
                    action.DoAction();
                }

                CardElementNumber moved_cen = new CardElementNumber(cardsNumber * -1, CardPrototype.CardType.Transparent);
                _SideNoX.Add(moved_cen);

                return SimplifySide(ref _SideNoX);
            }
            return false;
        }

        /// <summary>
        /// Needs at least two number cards; they are summed as ints and replaced by one transparent
        /// card. Example: 2, -5 and 7 become 4.
        /// </summary>
        private bool SimplifySide(ref CardGroupAdd _GpAdd)
        {
            bool returnValue = false;
            List<Card> lCard = new List<Card>();
            _GpAdd.GetLNumCard(ref lCard);
            int cardsNumber = 0;

            if (lCard.Count > 1)
            {
                returnValue = true;
                foreach (CardElementNumber cen in lCard)
                {
                    cardsNumber += cen.m_ValueAsInt;
                    // Each destroy action is both started and run at once, so the card is gone
                    // before the sum card is added.
                    ActionCardDestroy action = new ActionCardDestroy(cen);
                    StartAction(action);
                    action.DoAction();
                }

                CardElementNumber cenAdded = new CardElementNumber(cardsNumber, CardPrototype.CardType.Transparent);
                _GpAdd.Add(cenAdded);
            }
            return returnValue;
        }

        /// <summary>
        /// The sum uses the preferred card type, while hole mode puts an empty hole in place of the
        /// result.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            LevelController.AddAMove();
            m_CardStart.SetPhantom(false);

            ActionSerie AS = new ActionSerie();

            AS.AddAction(new ActionCardDestroy(m_CardStart));
            StartAction(AS);

            AS = new ActionSerie();

            Card resultCard;
            if (!LevelController.instance.levelPrototype.m_CardHoleMode)
            {
                CardElementNumber cen = (CardElementNumber)m_CardStart;
                CardElementNumber cenCurrentCard = (CardElementNumber)m_RSTFound.m_AssociatedCard;
                resultCard = new CardElementNumber(cen.m_Value + cenCurrentCard.m_Value, RlRuleMgr.GetPreferedCardType());
            }
            else
            {
                resultCard = new CardHole();
            }
            // The geometry is set both before and after ReplaceChild, so the new card sits exactly
            // where the target was, whatever the replace does to its rectangles.
            resultCard.m_WG2 = m_RSTFound.m_SnapToSee.m_WG2;
            resultCard.m_WL2 = m_RSTFound.m_SnapToSee.m_WL2;

            m_RSTFound.m_AssociatedCard.parent.ReplaceChild(m_RSTFound.m_AssociatedCard, resultCard);
            resultCard.m_WG2 = m_RSTFound.m_SnapToSee.m_WG2;
            resultCard.m_WL2 = m_RSTFound.m_SnapToSee.m_WL2;

            AS.AddAction(new ActionRefreshBoard());
            StartAction(AS);

            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NaddN"));

            return true;
        }

        #endregion

    }
}
