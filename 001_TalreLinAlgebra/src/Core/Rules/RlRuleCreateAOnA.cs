/*
 * Two-step rule that rewrites a factor 1 as a product of two holes and then fills every hole with
 * a card the player picks. In the Waiting state, CanExecute accepts a 1 that is not on the deck,
 * in an empty bubble or a denominator, and remembers its parent group. Dragging that 1 far enough
 * along y replaces it with the holes and switches the rule manager to non-auto mode for this rule.
 * In ChooseTheCard, a click on an allowed card copies it into each hole on both sides, and the
 * rule returns to Waiting, as Abort also does.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

using System.Collections.Generic;

using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleCreateAOnA : RlRuleBase
    {
        /// <summary>
        /// The 1 accepted by CanExecuteWaiting; ExecuteDragEndWaiting uses it, so the two must run
        /// in that order.
        /// </summary>
        public  Card                      m_Card;
        /// <summary>
        /// Parent product of the 1 if it had one, otherwise the product built to replace it; m_mcga
        /// holds the parent sum when the 1 stood alone.
        /// </summary>
        public  CardGroupMult             m_mcgm;
        CardGroupAdd                      m_mcga;

        /// <summary>
        /// Decides which handler CanExecute, ExecuteClic and ExecuteDragEnd route to.
        /// </summary>
        public State                      m_State;

        public enum State
        {
            Waiting,
            ChooseTheCard
        }



        public RlRuleCreateAOnA()
        {

        }

        /***************************************
        * 
        * CanExecuteWaiting
        * 
        ****************************************/

        public bool CanExecuteWaiting(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
            {
                return false;
            }

            // we can't apply the rule on cards in deck or on an empty bubble
            if (LevelFunc.CardIsOnDeck(_Card))
            {
                return false;
            }
            if (LevelFunc.IsCardEmptyBubble(_Card))
            {
                return false;
            }

            // we can't apply the rule on number != 1
            if (!(_Card is CardElementNumber))
            {
                return false;
            }
            CardElementNumber number = _Card as CardElementNumber;
            if (number != null && number.m_Value != 1)
            {
                return false;
            }


            // il faut que la carte ne soit pas un dénominateur

            if (_Card.IsDeno())
            {
                return false;
            }

            // Both parents are cleared so that only the one matching this card's parent is set;
            // ExecuteDragEndWaiting branches on whether m_mcgm is null.
            m_mcgm = null;
            m_mcga = null;

            m_Card = _Card;
            Card parent = _Card.parent;

            // The card is in a CardGroupMult (a X-1)
            if (parent != null && parent is CardGroupMult)
            {
                m_mcgm = parent as CardGroupMult;

                return true;
            }
            // The card is alone, not in a CardGroupMult
            else if (parent != null && parent is CardGroupAdd)
            {
                m_mcga = parent as CardGroupAdd;

                return true;
            }
            // A parent of any other kind, or no parent, rejects the card.
            return false;

        }

        public bool ExecuteDragEndWaiting(MouseController.Evt _Evt, Card _Card)
        {
            // The drag must increase y, and by at least half of the 1's height; shorter or
            // opposite drags do nothing.
            if (_Evt.m_Pos.y <= _Evt.m_StartPos.y)
            {
                return false;
            }

            if (Mathf.Abs(_Evt.m_Pos.y - _Evt.m_StartPos.y) < m_Card.m_WG2.height / 2)
            {
                return false;
            }

            if (m_mcgm != null)
            {
                // Inside a product, such as the 1 in 1·x, the 1 becomes a hole and a second hole
                // is appended to the same product.
                m_mcgm.ReplaceChild(m_Card, CardPrototypeBank.m_CardHole.Clone());
                m_mcgm.Add(CardPrototypeBank.m_CardHole.Clone(), false);
            }
            else
            {
                // A lone 1 in a sum is swapped for a new two-hole product that takes over its
                // position info.
                m_mcgm = new CardGroupMult();
                m_mcgm.Add(CardPrototypeBank.m_CardHole.Clone(), true);
                m_mcgm.Add(CardPrototypeBank.m_CardHole.Clone(), false);
                m_mcgm.CopyPosInfo(m_Card);
                m_mcga.ReplaceChild(m_Card, m_mcgm);
            }

            RlRuleMgr.m_Inst.SetNonAutoMode(this);
            m_State = State.ChooseTheCard;

            return true;
        }


        /***************************************
        * 
        * CanExecuteChoose
        * 
        ****************************************/

        public bool CanExecuteChoose(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
            {
                return false;
            }
            if (_Card is CardCapsule)
            {
                return false;
            }
            if (_Card is CardElementBubble)
            {
                return false;
            }

            if (_Card is CardHole)
            {
                return false;
            }
            if (_Card is CardElementNumber && (_Card as CardElementNumber).m_Value == 0)
            {
                return false;
            }

            // Deck cards are accepted even when they are groups, whereas board groups are refused;
            // capsules, bubbles, holes and 0 are refused everywhere.
            if (LevelFunc.CardIsOnDeck(_Card))
            {
                return true;
            }
            if (_Card is CardGroup)
            {
                return false;
            }

            return true;
        }

        public void ExecuteClicChoose(MouseController.Evt _Evt, Card _Card)
        {
            List<Card> LCardHole = new List<Card>();
            // Holes on both sides are gathered by comparing against the hole prototype. Each found
            // hole gets its own clone of the chosen card, so choosing x fills two holes with two
            // separate x cards.
            LevelController.instance.GetEqtLine().m_LeftSide.CountCard(LCardHole, (CardElementString)CardPrototypeBank.m_CardHole, false);
            LevelController.instance.GetEqtLine().m_RightSide.CountCard(LCardHole, (CardElementString)CardPrototypeBank.m_CardHole, false);
            for (int i = 0; i < LCardHole.Count; ++i)
            {
                LCardHole[i].parent.ReplaceChild(LCardHole[i], _Card.Clone());
            }

            // Marks the non-auto step as done and returns to Waiting so that a new 1 can be
            // picked.
            m_IsNonAutoFinished = true;
            m_State = State.Waiting;
            StartAction(new ActionPlaySound(_SoundName: "Sons/SndEff_Rule_a_by_a"));
            LevelController.AddAMove();
        }


        /***************************************
         * 
         * 
         *  Handling the events
         * 
         * 
         ****************************************/

        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.Waiting:
                    return CanExecuteWaiting(_Evt, _Card);

                case State.ChooseTheCard:
                    return CanExecuteChoose(_Evt, _Card);
            }
            return false;
        }




        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.Waiting:
                    break;

                case State.ChooseTheCard:
                    ExecuteClicChoose(_Evt, _Card);
                    break;
            }

        }




        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.Waiting:
                    return ExecuteDragEndWaiting(_Evt, _Card);

                case State.ChooseTheCard:

                    return false;
            }
            return false;

        }


        /// <summary>
        /// Resetting to Waiting after the base abort means an interrupted choice does not leave the
        /// rule expecting a card.
        /// </summary>
        public override void Abort()
        {
            base.Abort();

            m_State = State.Waiting;
        }
    }
}
