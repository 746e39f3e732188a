/*
 * Animates a multiplication group into the reordered group that ReOrderNumLeft returns, then swaps
 * that group into the card tree. StartAction hides the group, puts clones of its cards into
 * LevelController's m_LCardInde, and moves every clone that finds a matching slot, in parallel, to
 * that matching card in the new group. DoAction steps this animation, and EndAction takes the
 * clones out of the shared list and performs the swap.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimMoveNumGpMultOnLeft : ActionCardBase
    {
        private Actions.ActionStandard.ActionParallel m_ActPara = new Actions.ActionStandard.ActionParallel();
        private Actions.ActionStandard.ActionSerie m_ActSerie = new Actions.ActionStandard.ActionSerie();

        private bool m_DoAction = false;
        private CardGroupMult m_GpMFinal;
        private List<Card> m_LCardInGp = new List<Card>();

        /// <summary>
        /// Recorded at construction so EndAction puts the new group into the shared list in place
        /// of the original only when the original was already there.
        /// </summary>
        private bool CardiSInde = false;

        public ActionAnimMoveNumGpMultOnLeft(Card _card)
        {
            SetCard(_card);
           if (LevelController.instance.m_LCardInde.Contains(_card))
            {
                CardiSInde = true;
            }
        }

        public override void StartAction()
        {
            // For any other card type nothing is built and m_DoAction stays false, so the first
            // DoAction calls EndAction, which does nothing with an empty clone list, and returns
            // false.
            if (m_Card is CardGroupMult)
            {
                CardGroupMult gm = m_Card as CardGroupMult;
                gm.ShowCard(false);

                List<Card> lCardInMp = new List<Card>();
                gm.GetLCardInGroup(ref lCardInMp);

                m_GpMFinal = gm.ReOrderNumLeft();

                for (int i = 0; i < lCardInMp.Count; i++)
                {
                    // Each clone takes its source card's global rect and zoom as local ones, so it
                    // is drawn in place while the real group is hidden.
                    m_LCardInGp.Add(lCardInMp[i].Clone());
                    m_LCardInGp[i].m_WL2 = lCardInMp[i].m_WG2;
                    m_LCardInGp[i].m_ZL2 = lCardInMp[i].m_ZG2;

                    LevelController.instance.m_LCardInde.Add(m_LCardInGp[i]);
                }

				bool[] AlreadyBound = new bool[m_LCardInGp.Count];
				for (int i = 0; i < AlreadyBound.Length; i++)
					AlreadyBound[i] = false;
				
				for (int i = 0; i < m_LCardInGp.Count; i++)
				{
					for (int j = 0; j < m_GpMFinal.m_LEqtGroupElt.Count; j++)
					{
						// The inner loop stops at the first match, so each clone claims a single
						// still-free slot with the same absolute value.
						if (AlreadyBound[j] == false && m_LCardInGp[i].CompareAbsoluteValue(m_GpMFinal.m_LEqtGroupElt[j].m_Value)
														!= Card.ComparedAbsoluteValue.DifferentValue)
						{
							// Example: if two clones both have absolute value 2, the first takes
							// the first free slot holding a 2 and the second takes the next one; a
							// clone with no free matching slot gets no move.
							AlreadyBound[j] = true;
							m_ActPara.AddAction(new ActionCardZoom(m_LCardInGp[i], m_GpMFinal.m_LEqtGroupElt[j].m_Value.GetGlobalPos(
							), m_GpMFinal.m_LEqtGroupElt[j].m_Value.m_ZG2, 1.0f));
							break;
						}
					}
				}


                m_ActSerie.AddAction(m_ActPara);
                m_ActSerie.StartAction();

                m_DoAction = true;
            }
        }

        public override bool DoAction()
        {
            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }

            if (m_ActSerie.DoAction() == false)
            {
                m_DoAction = false;
            }
            return true;
        }

        public override void EndAction()
        {
            // An empty clone list means StartAction built nothing, so the tree is left unchanged.
            if (m_LCardInGp.Count != 0)
            {
                for (int i = 0; i < m_LCardInGp.Count; i++)
                {
                    LevelController.instance.m_LCardInde.Remove(m_LCardInGp[i]);
                }

                // A group without a parent is not swapped into the tree.
                if (m_Card.parent != null)
                {
                    m_Card.parent.ReplaceChild(m_Card, m_GpMFinal);
                }

                if (CardiSInde == true)
                {
                  LevelController.instance.m_LCardInde.Remove(m_Card);
                  LevelController.instance.m_LCardInde.Add(m_GpMFinal); 
                }
            }
                    
        }
    }
}
