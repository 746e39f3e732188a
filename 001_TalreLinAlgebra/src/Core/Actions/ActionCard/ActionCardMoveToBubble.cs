/*
 * Moves a card, or the CardGroupMult that contains it, into a bubble group with an animation.
 * StartAction calls Compute: a hidden clone goes into the bubble at once, the original is removed
 * from its parent, and a phantom clone centred on the given point is registered as independent.
 * DoAction waits 0.3 s, then zooms the phantom onto the hidden clone's computed global position
 * and zoom. EndAction reveals the clone in the bubble and takes the phantom off the independent
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardMoveToBubble:ActionCardBase
    {
        public bool m_DoAction = false;

        public ActionCardZoom m_ActCdZoom;

        public CardGroupAdd m_GpAdd;
        private CardGroup m_CdParent = null;

        /// <summary>
        /// CdClone is the phantom that is seen moving; CardClone is the hidden copy placed in the
        /// bubble, whose layout gives the target.
        /// </summary>
        Card CdClone;
        Card CardClone;

        ActionWait m_WaitAtion;

        bool wait = false;

        Vector2 m_Position;


        bool m_SkipAnim = false;
        public ActionCardMoveToBubble(Card _card, CardGroupAdd _GpAdd,Vector2 _pos,bool _SkipAnim = false)
        {
            // A card inside a CardGroupMult moves together with its whole group.
            if(_card.parent is CardGroupMult)
            {
                SetCard(_card.parent);
            }
            else
            {
                SetCard(_card);
            }
            m_GpAdd = _GpAdd;
            m_WaitAtion = new ActionWait(0.3f);

            wait = true;

            m_Position = _pos;
            m_SkipAnim = _SkipAnim;
        }        

        public override void StartAction()
        {
            // With _SkipAnim, the flag starts false, so the first DoAction calls EndAction
            // directly. Compute still runs, so the bubble and the parent end up the same either
            // way.
            m_DoAction = !m_SkipAnim;
            m_WaitAtion.StartAction();
            Compute();
        }
		
        public override bool DoAction()
        {
            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }
            else
            {
                if (wait)
                {
                    wait = m_WaitAtion.DoAction();
                    if (wait == false)
                    {
                        Vector2 from = new Vector2(CardClone.m_WG2.x, CardClone.m_WG2.y);

                        // The zoom time comes from the distance: distance / 100 / 3, so 600 units
                        // gives 2 s.
                        float t = Vector2.Distance(from, new Vector2(CdClone.m_WG2.x, CdClone.m_WG2.y));
                        t /= 100.0f;
                        t /= 3.0f;
                        m_ActCdZoom = new ActionCardZoom(CdClone, from, new Vector2(CardClone.m_ZG2.x, CardClone.m_ZG2.y), t);
                        m_ActCdZoom.StartAction();
                    }
                }
                else
                {
                    // Once the wait is over, each step advances the zoom, and the action ends when
                    // the zoom reports done.
                    m_DoAction = m_ActCdZoom.DoAction();
                }
                return true;
            }
        }

        public void Compute()
        {
            m_Card.SetPhantom(true);
            m_CdParent = m_Card.parent as CardGroup;
            // Clone the card
            CardClone = m_Card.Clone();
            CardClone.ShowCard(false);
            // Add it to the gp
            m_GpAdd.Add(CardClone);
            // Compute the add
            m_GpAdd.ComputeLocal();
            m_GpAdd.ComputeGlobal(Vector2.one, Vector2.zero);
            // Set the card as phantom
            m_Card.SetPhantom(true);
			
            // Remove the card from it's parents
            m_CdParent.RemoveChild(m_Card);
            // Create the phantom card
            CdClone = m_Card.Clone();
            CdClone.SetPhantom(true);
			
            // Position correctly the new card
            CdClone.m_WL2.x = m_Position.x - CdClone.GetVisibleCardRect().width / 2.0f;
            CdClone.m_WL2.y = m_Position.y - CdClone.GetVisibleCardRect().height / 2.0f;
			
            // Add the card to the card indep
            LevelController.instance.m_LCardInde.Add(CdClone);

        }

        public override void EndAction()
        {
            CardClone.ShowCard(true);
            m_CdParent.RemoveChild(m_Card);
            // remove the phantom card
            LevelController.instance.m_LCardInde.Remove(CdClone);
        }

    }
}
