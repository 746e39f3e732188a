/*
 * Plays the animation that removes a card group holding a zero from the equation. Every other card
 * in the group is cloned into LevelController's m_LCardInde list, and each clone, staggered by 0.3
 * s, turns around a rotating clone of the zero while zooming towards Vector2.zero; the zero clone
 * then zooms away and its rotation stops. StartAction builds this action tree and edits the real
 * card tree at once. DoAction steps the tree each frame, and EndAction, called from DoAction after
 * the tree ends, reveals the replacement zero when there is one.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimKillZero : ActionCardBase
    {
        private bool m_DoAction = false;
        private Card m_Zero;
		/// <summary>
		/// Set only when the group was the sole element of its board parent and CZero took its
		/// place; EndAction then shows CZero and unblocks its input.
		/// </summary>
		bool m_replacedCardToDeleteWithZero;
        private Card m_ZeroClone = null;
        private CardGroup m_CardToKill = null;
        private List<Card> m_LCardToKill = new List<Card>();
        private List<Card> m_LCardInde = new List<Card>();
        /// <summary>
        /// Number card of value 0 that stands in for the removed group; it stays hidden and
        /// input-blocked until EndAction.
        /// </summary>
        private Card CZero = null;
        /// <summary>
        /// m_ActSerie runs the child block, the zero clone's zoom and the rotation stop in order,
        /// while m_ActPara runs that series next to m_ActRot.
        /// </summary>
        private Actions.ActionStandard.ActionSerie    m_ActSerie = new Actions.ActionStandard.ActionSerie();
        private Actions.ActionStandard.ActionParallel m_ActPara = new Actions.ActionStandard.ActionParallel();
        private ActionCardRotation m_ActRot;

        public ActionAnimKillZero(Card _zero ,CardGroup _cardToKill)
        {
            m_Zero = _zero;
            SetCard(_zero);
            m_CardToKill = _cardToKill;

            // The clone takes the zero's global rect and zoom as its local ones, so it can be
            // drawn at the same spot outside the card tree.
            m_ZeroClone = m_Zero.Clone();
            m_ZeroClone.m_WL2 = m_ZeroClone.m_WG2;
            m_ZeroClone.m_ZL2 = m_ZeroClone.m_ZG2;

            CZero = new CardElementNumber(0.0f, RlRuleMgr.PreferedCardType);
            CZero.m_WG2 = _zero.m_WG2;
            CZero.m_WL2 = _zero.m_WL2;
            CZero.m_ZG2 = _zero.m_ZG2;
            CZero.m_ZL2 = _zero.m_ZL2;
        }

        public override void StartAction()
        {
            m_Zero.BlockCardInput(true);
            m_CardToKill.BlockCardInput(true);
            m_DoAction = true;

            m_CardToKill.GetAllChildRecus(ref m_LCardToKill); //get all childrens
            // The zero is dropped so only its siblings are cloned and animated around it.
            m_LCardToKill.Remove(m_Zero);
            Actions.ActionStandard.ActionParallel act = new Actions.ActionStandard.ActionParallel();

            for (int i = 0; i < m_LCardToKill.Count; i++)
            {
                Actions.ActionStandard.ActionSerie act3 = new Actions.ActionStandard.ActionSerie();
                // Stagger: child i waits i*0.3 s before starting, so the third child (i = 2) waits
                // 0.6 s.
                act3.AddAction(new Actions.ActionStandard.ActionWait(i * 0.3f));

                Card c = m_LCardToKill[i].Clone();
                c.m_WL2 = m_LCardToKill[i].m_WG2;
                c.m_ZL2 = m_LCardToKill[i].m_ZG2;

                c.m_WG2 = m_LCardToKill[i].m_WG2;
                c.m_ZG2 = m_LCardToKill[i].m_ZG2;

                m_LCardInde.Add(c);
                LevelController.instance.m_LCardInde.Add(c);

                Actions.ActionStandard.ActionParallel actAlign = new Actions.ActionStandard.ActionParallel();

                ActionCardDelegate CustomAct = new ActionCardDelegate(c);
                
                // As the clone's turn starts, it is moved to the end of the shared list, so it is
                // the last entry while it animates.
                CustomAct.StartActionEvent += () =>
                {
                    LevelController.instance.m_LCardInde.Remove(CustomAct.m_Card);
                    LevelController.instance.m_LCardInde.Add(CustomAct.m_Card);
                };

                actAlign.AddAction(new ActionCardZoom(c, Vector2.zero, 0.7f));
                actAlign.AddAction(new ActionCardTurnAround(c, m_ZeroClone, 0.7f));

               
                act3.AddAction(CustomAct);
                act3.AddAction(actAlign);
                act.AddAction(act3);
            }
            m_ActSerie.AddAction(act);

            LevelController.instance.m_LCardInde.Add(m_ZeroClone);
            m_ActRot = new ActionCardRotation(m_ZeroClone, 2.0f, 10.0f);
			// Because this follows the parallel child block in the series, the zero clone only
			// zooms away after every child animation has ended.
			m_ActSerie.AddAction(new ActionCardZoom(m_ZeroClone, m_ZeroClone.m_WL2.center , Vector2.zero, 0.5f));

            Actions.ActionStandard.ActionDelegate actDel = new Actions.ActionStandard.ActionDelegate();
		
            // Clearing the rotation's flag ends the spin that runs in parallel with the series.
            actDel.StartActionEvent += () =>
            {
                m_ActRot.m_DoAction = false;
            };

            m_ActSerie.AddAction(actDel);
            m_ActPara.AddAction(m_ActSerie);
            m_ActPara.AddAction(m_ActRot);
            m_ActPara.StartAction();

            // The real group is hidden and taken out of the tree right away; only the clones
            // remain on screen during the animation.
            m_CardToKill.ShowCard(false);

			if ((m_CardToKill.GetBoardParent() as CardGroup).m_LEqtGroupElt.Count == 1)
			{
				m_CardToKill.parent.ReplaceChild(m_CardToKill, CZero);
				CZero.ShowCard(false);
				CZero.BlockCardInput(true);
				m_replacedCardToDeleteWithZero = true;
			}
			else
				m_CardToKill.parent.RemoveChild(m_CardToKill);
		}

        public override bool DoAction()
        {
            // On the frame the tree finishes, m_DoAction turns false but true is still returned,
            // so EndAction runs and false is returned on the next call.
            if (m_DoAction == false)
            {
                EndAction();
                return m_DoAction;
            }

            if (m_ActPara.DoAction() == false)
            {
                m_DoAction = false;
            }
            return true;
        }

        public override void EndAction()
        {
			if (m_replacedCardToDeleteWithZero)
			{
				CZero.ShowCard(true);
                CZero.BlockCardInput(false);
			}
            // Clears the whole shared list, not only the clones added by this action.
            LevelController.instance.m_LCardInde.Clear();
            CZero.m_WG2 = m_Card.m_WG2;
            CZero.m_WL2 = m_Card.m_WG2;
            CZero.m_ZG2 = m_Card.m_ZG2;
            CZero.m_ZL2 = m_Card.m_ZL2;
            LevelController.instance.ActivateDplMgr(false);


        }
    }
}
