/*
 * Lets a player multiply two number cards that sit in the same product, and folds all-number
 * products during automatic simplification. CanExecute checks the picked number and registers a
 * snap target on each other number in the same part of its product, numerator or denominator,
 * whose product with it stays below 100. ExecuteSnappingDragEnd then destroys the dragged card and
 * replaces the target with the product. TrySimplify walks both equation sides and collapses each
 * all-numeric product with no denominator into a single number card added to the enclosing sum.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using static TalreLin.Algebra.Utilities.MouseController;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNMultN : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Whether the picked card is in the numerator (positive) part of its product; targets must
        /// share this part, so a numerator number is never merged with a denominator one.
        /// </summary>
        bool m_StartCardIsAbove = true;
        public override bool CanExecute(Evt _Evt, Card _Card)
        {
            bool canExecute = false;
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)
                return canExecute;

            if ((_Card is CardElementNumber) == false)
                return canExecute;

            // Multiplying by 1 changes nothing, so a 1 offers no targets.
            if ((_Card as CardElementNumber).m_Value == 1)
                return canExecute;

            if (LevelFunc.CardIsOnDeck(_Card))
                return canExecute;


            Card parent = _Card.parent;

            if (parent == null)
                return canExecute;
            if (!(parent is CardGroupMult))
                return canExecute;

            CardGroupMult theSideOfTheCommon = (CardGroupMult)parent;
            foreach (CardGroup.EqtGroupElt e in theSideOfTheCommon.m_LEqtGroupElt)
            {
                if (e.m_Value == _Card)
                {
                    m_StartCardIsAbove = e.m_Positiv;
                    break;
                }
            }

            float value = ((CardElementNumber)_Card).m_Value;
            canExecute = false;
            foreach (CardGroup.EqtGroupElt EGCE in theSideOfTheCommon.m_LEqtGroupElt)
            {
                Card rootWithParent = EGCE.m_Value;
                if (rootWithParent != _Card)
                {
                    if (EGCE.m_Positiv == m_StartCardIsAbove)
                    {
                        if (rootWithParent is CardElementNumber)
                        {
                            // Products of 100 or more in absolute value are refused: 12 on 9 gives
                            // 108 and gets no target, while 12 on 8 gives 96 and does.
                            if (Mathf.Abs(((CardElementNumber)rootWithParent).m_Value * value) < 100)
                            {
                                RegisterSnapTarget(new RlSnapTarget(On(rootWithParent), this, EGCE.m_Value, RlSnapTarget.Orientation.Complete));
                                canExecute = true;
                            }
                        }
                    }
                }
            }
            return canExecute;



        }


        public override bool ExecuteSnappingDragEnd(Evt _Evt, Card _Card)
        {

            // The dragged card is destroyed in its own series before the target is replaced, so
            // the result takes the target's place. Dropping 3 onto 4 turns the 4 into 12. In hole
            // mode a CardHole goes there instead of the number.
            LevelController.AddAMove();
            m_CardStart.SetPhantom(false);
            ActionSerie actionSerie = new ActionSerie();
            actionSerie.AddAction(new ActionCardDestroy(m_CardStart));
            StartAction(actionSerie);
            ActionSerie actionSerie2 = new ActionSerie();
            Card newCard;
            if (!LevelController.instance.levelPrototype.m_CardHoleMode)
            {
                CardElementNumber csA = (CardElementNumber)m_CardStart;
                CardElementNumber csB = (CardElementNumber)m_RSTFound.m_AssociatedCard;
                newCard = new CardElementNumber(csA.m_Value * csB.m_Value, RlRuleMgr.GetPreferedCardType());

            }
            else
                newCard = new CardHole();


            ActionCardReplace actionCardReplace = new ActionCardReplace(m_RSTFound.m_AssociatedCard, newCard);
            actionSerie2.AddAction(actionCardReplace);
            actionSerie2.AddAction(new ActionRefreshBoard());

            StartAction(actionSerie2);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NmultN"));
            return true;
        }

        public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
        {
            CardGroupAdd leftSide = _Eqt.m_LeftSide as CardGroupAdd;
            CardGroupAdd rightSide = _Eqt.m_RightSide as CardGroupAdd;
            // Both sides are simplified before the results are combined, so neither call is
            // skipped when the left side already changed.
            bool b1 = SimplifySide(ref leftSide);
            bool b2 = SimplifySide(ref rightSide);
            return (b1 || b2);
        }
        private bool SimplifySide(ref CardGroupAdd _Side)
        {
            bool found = false;
            List<CardGroupMult> lgm = new List<CardGroupMult>();

            _Side.GetLGpMultRecursiv(ref lgm);
            for (int i = 0; i < lgm.Count; ++i)
            {
                // Only products that IsFullNum accepts are folded; products with letters are left
                // alone.
                if (lgm[i].IsFullNum())
                {
                    CardGroupMult tmp = lgm[i];
                    if (SimplifyMult(ref tmp))
                        found = true;
                }
            }
            return found;
        }
        private bool SimplifyMult(ref CardGroupMult _GpMult)
        {
            int scalar = 1;
            foreach (CardGroup.EqtGroupElt e in _GpMult.m_LEqtGroupElt)
            {
                // A number in the denominator stops the fold and leaves the group unchanged, since
                // only whole products are built here.
                if (e.m_Positiv == false)
                    return false;
                scalar = scalar * ((CardElementNumber)e.m_Value).m_ValueAsInt;
            }
            (_GpMult.parent as CardGroupAdd).Add(new CardElementNumber(scalar, CardPrototype.CardType.Transparent));
            (_GpMult.parent as CardGroupAdd).RemoveChild(_GpMult);
            return true;

        }



    }
}
