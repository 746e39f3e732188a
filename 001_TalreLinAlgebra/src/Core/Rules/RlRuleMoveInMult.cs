/*
 * Lets the player reorder a factor inside a product group, within its own row, which is chosen by
 * the factor's m_Positiv flag. CanExecute finds the factor's row and rank and registers a small
 * target at each gap between factors of that row, apart from the two gaps beside the factor
 * itself. While dragging, ExecuteSnappingDragMove converts the hovered target into an insertion
 * index. On release, ExecuteSnappingDragEnd reorders the group and animates every factor from a
 * snapshot of where it stood.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleMoveInMult : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Copied from the dragged factor's m_Positiv flag; picks row 0 when true and row 1
        /// otherwise, and becomes the sign of the reinserted element.
        /// </summary>
        private bool m_StartCardIsAbove = true;
        /// <summary>
        /// Insertion index computed during the drag; -1 means no valid target is under the pointer.
        /// </summary>
        private int m_LastPosition = -1;
        private int m_Rank;
        #region Utils

        /// <summary>
        /// Only cards whose direct parent is a CardGroupMult qualify. rankTemp counts the elements
        /// before the card. numberOfInverseCardBefore counts those before it with m_Positiv set,
        /// and is forced to 0 when the card itself is positive.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)
                return false;
            if (LevelFunc.CardIsOnDeck(_Card))
                return false;

            Card parentCard = _Card.parent;
            if (parentCard == null || !(parentCard is CardGroupMult))
                return false;

            int rankInY = 0;
            CardGroupMult mcgm = (CardGroupMult)parentCard;
            int rankTemp = 0;
            int numberOfInverseCardBefore = 0;

            foreach (CardGroup.EqtGroupElt eqtElt in mcgm.m_LEqtGroupElt)
            {
                if (eqtElt.m_Value == _Card)
                {
                    m_StartCardIsAbove = eqtElt.m_Positiv;

                    rankInY = m_StartCardIsAbove ? 0 : 1;
                    break;
                }
                rankTemp++;
                if (eqtElt.m_Positiv)
                    numberOfInverseCardBefore++;
            }

            m_Rank = rankTemp;

            if (m_StartCardIsAbove)
                numberOfInverseCardBefore = 0;

            // Recomputes the gap rectangles so that the targets match the product's current
            // layout.
            mcgm.ComputeLRectInter();

            // The gaps at index k and k+1, where k is the card's index within the row, lie next to
            // the card. Example: a factor at k=1 in a row of 3 factors has gaps 0 to 3, and only 0
            // and 3 become targets.
            for (int i = 0; i < mcgm.m_LRInter[rankInY].Count; i++)
            {
                if (i != rankTemp - numberOfInverseCardBefore && 
                    i != rankTemp - numberOfInverseCardBefore + 1)
                {
                    Rect RR = mcgm.m_LRInter[rankInY][i];
                    // Each target shrinks to a 2 by 2 square at the centre of its gap, so it is
                    // matched only near that point.
                    RR.x = RR.center.x - 1.0f;
                    RR.y = RR.center.y - 1.0f;
                    RR.width = RR.height = 2.0f;

                    RegisterSnapTarget(new RlSnapTarget(RR, this, mcgm, RlSnapTarget.Orientation.Complete));
                }
            }

            return m_LSnapTarget.Count > 0;
        }


        public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
        {
            base.ExecuteSnappingDragMove(_Evt);
            // A target whose snap marker is not selected is dropped, so the release does nothing.
            if (!m_RSTFound.m_SnapToSee.m_IsSnapSelected)
            {
                m_RSTFound = null;
                return;
            }

            Vector2 posClic = _Evt.m_Pos;

            m_RSTFound = FindSnapTargetAtPos(posClic, m_RSTFound);
            m_LastPosition = -1;
            int rankInY = m_StartCardIsAbove ? 0 : 1;

            if (m_RSTFound != null && m_RSTFound.m_AssociatedCard is CardGroupMult)
            {
                CardGroupMult mcgm = (CardGroupMult)m_RSTFound.m_AssociatedCard;
                // The insertion index comes from the product's own gap lookup at the centre of the
                // marker, within the dragged factor's row.
                m_LastPosition = mcgm.FindRectInter(rankInY, m_RSTFound.m_SnapToSee.m_WL2.center);
            }
        }


        private static Card CloneWithResetLocalPos(Card _Card)
        {
            Card res = _Card.Clone();

            res.m_WL2.x = 0.0f;
            res.m_WL2.y = 0.0f;

            return res;
        }

        /// <summary>
        /// Rebuilds the order in the same way as the addition version: snapshot clones, insert the
        /// new element, remove the old one, and keep lIndex aligned. Example with m_Rank 2 and
        /// m_LastPosition 0: lIndex [0,1,2] becomes [2,0,1,2], and index 3 is removed, giving
        /// [2,0,1].
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_RSTFound == null)
            {
                return false;
            }

            Card movingCard = CloneWithResetLocalPos(m_CardStart);
            CardGroup.EqtGroupElt eqtElt = new CardGroup.EqtGroupElt(m_StartCardIsAbove, movingCard);

            CardGroupMult mcgm = (CardGroupMult)m_RSTFound.m_AssociatedCard;

            // Count itself is allowed, because List.Insert accepts an index equal to Count and
            // appends.
            if (m_LastPosition < 0 || m_LastPosition > mcgm.m_LEqtGroupElt.Count)
                return false;

            List<Card> lC = new List<Card>();
            List<int> lIndex = new List<int>();

            for (int i = 0; i < mcgm.m_LEqtGroupElt.Count; i++)
            {
                if (i != m_Rank)
                {
                    lC.Add(mcgm.m_LEqtGroupElt[i].m_Value.Clone());
                }
                else
                {
                    lC.Add(RlRuleMgr.m_Inst.m_CardDrag.Clone());
                }
                lIndex.Add(i);
            }
            

            mcgm.m_LEqtGroupElt.Insert(m_LastPosition, eqtElt);
            mcgm.RemoveChild(m_CardStart);
            lIndex.Insert(m_LastPosition, m_Rank);
            // When the new slot is at or before the old rank, the insert has pushed the old
            // element one place right.
            if (m_Rank >= m_LastPosition)
            {
                lIndex.RemoveAt(m_Rank + 1);
            }
            else
            {
                lIndex.RemoveAt(m_Rank);
            }


            for (int i = 0; i < mcgm.m_LEqtGroupElt.Count; i++)
            {
                int index = lIndex[i];
                Card previousCard = lC[index]; 
                Card currentCard = mcgm.m_LEqtGroupElt[i].m_Value;

                ActionCardIndeGoToCard actionCardGoTo = new ActionCardIndeGoToCard(
                    previousCard,
                    currentCard,
                    200.0f
                    );

                ScPlayBase.m_CurrentScene.actionManager.Add(actionCardGoTo);
            }

            StartAction(new ActionRefreshBoard());

            ActionPlaySound actionPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_M_MoveInBoard");
            StartAction(actionPlaySound);

            return true;
        }


        #endregion

    }
}
