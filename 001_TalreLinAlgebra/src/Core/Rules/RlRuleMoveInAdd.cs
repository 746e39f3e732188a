/*
 * Lets the player drag a term of an addition group to another slot in the same group. CanExecute
 * checks that the card sits in a CardGroupAdd with at least two terms. It records the card's index
 * in m_Rank and registers one drop target for each slot that would actually change the order. When
 * the drag ends on a target, ExecuteSnappingDragEnd first snapshots clones of every term. It then
 * reorders the group and keeps a parallel index list in step, so that each term can animate from
 * its old snapshot to its new place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleMoveInAdd : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Passed as the sign flag of the element inserted on drop; nothing in this class changes
        /// it from true.
        /// </summary>
        private bool m_StartCardIsAbove = true;
        /// <summary>
        /// Index of the dragged card in its parent group, set by CanExecute and read by
        /// ExecuteSnappingDragEnd to rebuild the order.
        /// </summary>
        private int m_Rank;
        #region Utils


        /// <summary>
        /// Refuses deck cards, cards on top of the board unless the level uses the in-line format,
        /// and single-term groups. Each target is a square 10 times the group's number size,
        /// vertically centred on its neighbour. Example with 4 terms and m_Rank 1: a Left target
        /// before term 0, no gap targets at i=0 or i=1 (both touch the dragged card), a Right
        /// target after term 2, and one after term 3, which makes 3 targets, equal to Count-1.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)
                return false;
            if (LevelFunc.CardIsOnDeck(_Card))
                return false;
            if (LevelFunc.CardIsOnTopOfBoard(_Card) && LevelController.instance.levelPrototype.m_FormatInLine == false)
                return false;

            Card parentCard = _Card.parent;
            if (parentCard == null || !(parentCard is CardGroupAdd))
                return false;

            CardGroupAdd mcga = (CardGroupAdd)parentCard;

            if (mcga.m_LEqtGroupElt.Count <= 1)
                return false;

            m_Rank = mcga.FindPositionOfCardInGroup(_Card);
            if (m_Rank == -1)
                return false;

            float NumberSize = Mathf.Max(mcga.m_ZL2.x, mcga.m_ZL2.y);

            Rect RR1 = new Rect();
            Rect RR2 = new Rect();

            Rect RSnapTooltip = new Rect();
            RSnapTooltip.width = 10.0f * NumberSize;
            RSnapTooltip.height = 10.0f * NumberSize;

            // Dropping before the first term only makes sense when the dragged card is not already
            // first.
            if (m_Rank != 0)
            {
                RR2 = mcga.m_LEqtGroupElt[0].m_Value.m_WG2;
                RSnapTooltip.x = RR2.x - 5.0f * NumberSize;
                RSnapTooltip.y = RR2.y + RR2.height / 2.0f - 5.0f * NumberSize;

                RegisterSnapTarget(new RlSnapTarget(RSnapTooltip, this, mcga.m_LEqtGroupElt[0].m_Value, RlSnapTarget.Orientation.Left));
            }

            for (int i = 0; i < mcga.m_LEqtGroupElt.Count - 1; i++)
            {
                if (i != m_Rank && (i + 1) != m_Rank)
                {
                    RR1 = mcga.m_LEqtGroupElt[i].m_Value.m_WG2;
                    RR2 = mcga.m_LEqtGroupElt[i + 1].m_Value.m_WG2;

                    RSnapTooltip.y = RR2.y + RR2.height / 2.0f - 5.0f * NumberSize;
                    RSnapTooltip.x = (RR1.x + RR1.width + RR2.x) / 2.0f - 5.0f * NumberSize;

                    RegisterSnapTarget(new RlSnapTarget(RSnapTooltip, this, mcga.m_LEqtGroupElt[i].m_Value, RlSnapTarget.Orientation.Right));
                }
            }


            // The slot after the last term is skipped when the dragged card is already last.
            if (m_Rank != (mcga.m_LEqtGroupElt.Count - 1))
            {
                int index = mcga.m_LEqtGroupElt.Count - 1;
                RR1 = mcga.m_LEqtGroupElt[index].m_Value.m_WG2;

                RSnapTooltip.x = RR1.x + RR1.width + 5.0f * NumberSize;
                RSnapTooltip.y = RR1.y + RR1.height / 2.0f - 5.0f * NumberSize;

                RegisterSnapTarget(new RlSnapTarget(RSnapTooltip, this, mcga.m_LEqtGroupElt[index].m_Value, RlSnapTarget.Orientation.Right));
            }

            // Every term except the dragged one yields exactly one target, so any other count is
            // logged as a placement error.
            if (m_LSnapTarget.Count != mcga.m_LEqtGroupElt.Count - 1)
                Debug.Log("Error in RlRuleMoveInAdd Target determination");


            return m_LSnapTarget.Count > 0;
        }


        /// <summary>
        /// Clones the card and zeroes its local position, so the copy starts at its parent's
        /// origin.
        /// </summary>
        private static Card CloneWithResetLocalPos(Card _Card)
        {
            Card res = _Card.Clone();

            res.m_WL2.x = 0.0f;
            res.m_WL2.y = 0.0f;

            return res;
        }

        /// <summary>
        /// A Right target inserts after its associated term and a Left target before it. lIndex
        /// maps each final slot to the snapshot of the card that was there before. Example with 4
        /// terms, m_Rank 0, drop Right of term 2: newRank is 3. lIndex goes from [0,1,2,3] to
        /// [0,1,2,0,3] after the insert, and to [1,2,0,3] after removing index 0.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_RSTFound == null)
                return false;

            Card movingCard = m_CardStart.Clone();

            CardGroup.EqtGroupElt eqtElt = new CardGroup.EqtGroupElt(m_StartCardIsAbove, movingCard);
            CardGroupAdd mcga = (CardGroupAdd)m_RSTFound.m_AssociatedCard.parent;

            int newRank = mcga.FindPositionOfCardInGroup(m_RSTFound.m_AssociatedCard);

            if (m_RSTFound.m_Orientation == RlSnapTarget.Orientation.Right)
                newRank++;

            // Snapshots are taken before the group is changed. The dragged slot uses the clone of
            // the card currently being dragged, so its animation starts from the pointer.
            List<Card> lC = new List<Card>();
            List<int> lIndex = new List<int>();

            for (int i = 0; i < mcga.m_LEqtGroupElt.Count; i++)
            {
                if (i != m_Rank)
                {
                    lC.Add(mcga.m_LEqtGroupElt[i].m_Value.Clone());
                }
                else
                {
                    lC.Add(RlRuleMgr.m_Inst.m_CardDrag.Clone());
                }
                lIndex.Add(i);
            }

            mcga.m_LEqtGroupElt.Insert(newRank, eqtElt);

            // The new element is inserted before the old card is removed, so the old element's
            // index is shifted by one when it is at or after newRank.
            mcga.RemoveChild(m_CardStart);
            lIndex.Insert(newRank, m_Rank);

            int i_Rm;
            if (m_Rank >= newRank)
                i_Rm = m_Rank + 1;
            else
                i_Rm = m_Rank;

            BugFix.FailIf(i_Rm < 0 || i_Rm >= lIndex.Count,
                    "ExecuteSnappingDragEnd_RemoveAt_OutOfRange"
                    + " RankToRemove=" + i_Rm.ToString()
                    + " NewRank=" + newRank.ToString()
                    + " LIndex=" + lIndex.Count.ToString()
                );

            lIndex.RemoveAt(i_Rm);

            // Relies on lIndex having as many entries as the group has after the move; each term
            // then flies from its snapshot to its new place at speed 200.
            for (int i = 0; i < mcga.m_LEqtGroupElt.Count; i++)
            {
                int index = lIndex[i];
                Card previousCard = lC[index];
                Card currentCard = mcga.m_LEqtGroupElt[i].m_Value;

                ActionCardIndeGoToCard actionCardGoTo = new ActionCardIndeGoToCard(
                    previousCard,
                    currentCard,
                    200.0f
                    );

                ScPlayBase.m_CurrentScene.actionManager.Add(actionCardGoTo);
            }

            ActionPlaySound actPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToAdd");
            StartAction(actPlaySound);

            return true;
        }

        #endregion
    }
}
