/*
 * Animates a CardGroupMult being rearranged into a new order. StartAction hides the original group
 * and builds the final group from a clone of the target order, placed at the original's position.
 * It also makes clones of every old child and zooms each clone in parallel to a matching slot in
 * the final group. DoAction steps that animation. Once it has ended, EndAction takes the clones
 * off the level's independent-card list and puts the final group into the parent in place of the
 * original. If the card is not a CardGroupMult, nothing is built and the action finishes on its
 * first step.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities.Log;
using System;
using TalreLin.Algebra.Audio;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimReOrder : ActionCardBase
    {
        /// <summary>
        /// Stays false when the card is not a CardGroupMult, so the first DoAction goes straight to
        /// EndAction and returns false.
        /// </summary>
        bool m_DoAction = false;
        float m_Duration = 1.0f;
        /// <summary>
        /// Clones of the old children, in the order GetAllChildRecus returned them; these are the
        /// cards seen moving.
        /// </summary>
        List<Card> m_LCardInGp = new List<Card>();
        ActionParallel m_ActPara = new ActionParallel();
        ActionSerie m_ActSerie = new ActionSerie();

        /// <summary>
        /// The offset built from _DecX/_DecY, added to the final group's position and local
        /// position in StartAction.
        /// </summary>
        Vector2 m_Decalage = Vector2.zero;

        CardGroupMult m_GpMFinal;
        Card m_NewOrder;

        /// <summary>
        /// Recorded at construction, before StartAction adds any clones to the independent list, so
        /// that EndAction knows whether to register the final group there.
        /// </summary>
        bool CardiSInde = false;

        //DecX et DecY permet de rajouter un entrevalle si il y a plusieurs Animation Reorder en même temps (car il y a un problème lors de la création de card clone parfois on récupère la position de la première animation au lieu de la position actuel de la card)
        public ActionAnimReOrder(Card _card, Card _NewOrder, float _duration,float _DecX = 0.0f, float _DecY = 0.0f)
        {
            SetCard(_card);
            m_NewOrder = _NewOrder;

            if (LevelController.instance.m_LCardInde.Contains(_card))
                CardiSInde = true;

            m_Duration = _duration;
            m_Decalage = new Vector2(_DecX,_DecY);
        }

        public override void StartAction()
        {
            if (m_Card is CardGroupMult)
            {
                CardGroupMult t = (CardGroupMult)m_Card;

                t.ShowCard(false);

                List<Card> all_card_old = new List<Card>();
                t.GetAllChildRecus(ref all_card_old);
                List<Card> all_card_new = new List<Card>();


                // The final group is a clone of the target order, laid out once here so that its
                // children have positions before it is moved.
                m_GpMFinal = (CardGroupMult)m_NewOrder.Clone();
                m_GpMFinal.ComputeLocal();
                m_GpMFinal.ComputeGlobal(Vector2.one, Vector2.zero);

                // The final group takes the original's position and zoom, shifted by the offset,
                // and is laid out again so that its children's global positions reflect the new
                // place.
                m_GpMFinal.m_WG2 = m_Card.m_WG2;
                m_GpMFinal.m_WL2 = m_Card.m_WL2;
                m_GpMFinal.m_ZG2 = m_Card.m_ZG2;
                m_GpMFinal.m_ZL2 = m_Card.m_ZL2;
                m_GpMFinal.m_WG2.x += m_Decalage.x;
                m_GpMFinal.m_WG2.y += m_Decalage.y;
                m_GpMFinal.m_WL2.x += m_Decalage.x;
                m_GpMFinal.m_WL2.y += m_Decalage.y;
                m_GpMFinal.ComputeLocal();
                m_GpMFinal.ComputeGlobal(Vector2.one, Vector2.zero);

                m_GpMFinal.GetAllChildRecus(ref all_card_new);

                for (int i = 0; i < all_card_old.Count; i++)
                {
                    // Each clone takes the old child's global position and zoom as its own local
                    // values and is added to the level's independent-card list; EndAction removes
                    // it again.
                    m_LCardInGp.Add(all_card_old[i].Clone());
                    m_LCardInGp[i].m_WL2 = all_card_old[i].m_WG2;
                    m_LCardInGp[i].m_ZL2 = all_card_old[i].m_ZG2;
                    LevelController.instance.m_LCardInde.Add(m_LCardInGp[i]);
                }

                bool[] all_card_old_reorder;
                bool[] all_card_new_reorder;

                // Despite their names, the first array is indexed by j and marks slots in the new
                // layout that are already claimed, and the second is indexed by i and marks clones
                // that already have a target.
                all_card_old_reorder = new bool[m_LCardInGp.Count];
                all_card_new_reorder = new bool[m_LCardInGp.Count];

                for (int i = 0; i < all_card_old_reorder.Length; i++)
                {
                    all_card_old_reorder[i] = false;
                }
                for (int i = 0; i < all_card_new_reorder.Length; i++)
                {
                    all_card_new_reorder[i] = false;
                }

                //GOOD positionnement
                for (int i = 0; i < m_LCardInGp.Count; i++)
                {
                    // First pass: each clone takes the first unclaimed new child whose value
                    // matches (anything but DifferentValue). For example, with old [a, b] and new
                    // [b, a], clone a goes to new index 1 and clone b to new index 0.
                    for (int j = 0; j < all_card_new.Count; j++)
                    {
                        if (!all_card_old_reorder[j])
                        {
                            if (m_LCardInGp[i].CompareAbsoluteValue(all_card_new[j]) != Card.ComparedAbsoluteValue.DifferentValue)
                            {
                                all_card_old_reorder[j] = true;
                                all_card_new_reorder[i] = true;
                                m_ActPara.AddAction(new ActionCardZoom(m_LCardInGp[i], all_card_new[j].GetGlobalPos(), all_card_new[j].m_ZG2, m_Duration));
                                break;
                            }
                        }
                    }
                }

                //move la ou il dervait etre
                for (int i = 0; i < all_card_new_reorder.Length; i++)
                {
                    // Second pass for clones that found no match: each takes the first unclaimed
                    // slot j. Here j indexes the final group's direct elements rather than the
                    // recursive child list.
                    if (!all_card_new_reorder[i])
                    {
                        for (int j = 0; j < all_card_new_reorder.Length; j++)
                        {
                            if (!all_card_old_reorder[j])
                            {
                                all_card_new_reorder[i] = true;
                                all_card_old_reorder[j] = true;
                                m_ActPara.AddAction(new ActionCardZoom(m_LCardInGp[i], m_GpMFinal.m_LEqtGroupElt[j].m_Value.GetGlobalPos(), m_GpMFinal.m_LEqtGroupElt[j].m_Value.m_ZG2, m_Duration));
                                // That slot in the final group is replaced with a clone of the
                                // moving card, so the value the player saw moving is the one left
                                // there.
                                m_GpMFinal.ReplaceChild(m_GpMFinal.m_LEqtGroupElt[j].m_Value, m_LCardInGp[i].Clone());
                                break;
                            }
                        }
                    }
                }


                // The parallel group is wrapped in a series and started at once; DoAction then
                // only steps the series.
                m_ActSerie.AddAction(m_ActPara);

                m_ActSerie.StartAction();
                m_DoAction = true;
            }
        }


        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            else
            {
                // When the series finishes, the flag is cleared but true is still returned, so
                // EndAction runs on the following call.
                if (!m_ActSerie.DoAction())
                {
                    m_DoAction = false;
                }
                return true;
            }
        }

        public override void EndAction()
        {
            // An empty clone list means StartAction built nothing, so there is no final group to
            // swap in.
            if (m_LCardInGp.Count != 0)
            {
                for (int i = 0; i < m_LCardInGp.Count; i++)
                {
                    LevelController.instance.m_LCardInde.Remove(m_LCardInGp[i]);
                }

                if (m_Card.parent != null)
                {
                    // The final group takes the original's place in the parent, and m_Card is
                    // repointed to it.
                    m_Card.parent.ReplaceChild(m_Card, m_GpMFinal);
                    m_Card = m_GpMFinal;
                }

                // When the original was independent, the final group is added to the independent
                // list.
                if (CardiSInde)
                {
                    LevelController.instance.m_LCardInde.Remove(m_Card);
                    LevelController.instance.m_LCardInde.Add(m_GpMFinal);
                }
            }
        }
    }
}
