/*
 * Waits for a delay, then builds a complex card from the given base cards and animates the base
 * cards into the places the display manager computed for the new card's parts. During the
 * animation the new card's value is hidden, both the new card and the base cards are phantoms, and
 * the base cards sit in LevelController's m_LCardInde list. EndAction undoes this: it shows the
 * new card, removes the base cards from that list, clears the list that was passed in (it is
 * stored, not copied) and turns the display manager off. DoAction returns true while waiting and
 * animating, and returns false on the call after the animation ends.
 */
using UnityEngine;
using TalreLin.Algebra;

using System.Collections.Generic;

using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCreateCardCpx : ActionCardBase
    {
        public bool m_DoAction = false;
        /// <summary>
        /// Copied onto the complex card when it is created, so it must be set before the delay
        /// expires.
        /// </summary>
        public int m_TexBgId = 0;

        CardElementComplex m_CardCplx = null;
        ActionParallel m_ActionPara;
        ActionWait m_WaitAction;
        bool[] m_LBoolCardSelected;

        List<Card> m_LCardBase = null;
        bool m_InvertMult;
        bool m_wait = false;

        public ActionCreateCardCpx(List<Card> _LCdB, bool _InvertMult, float _Delay)
        {
            m_CardCplx = null;
            m_LCardBase = _LCdB;
            m_InvertMult = _InvertMult;
            m_wait = true;
            m_WaitAction = new ActionWait(_Delay);
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_WaitAction.StartAction();

            DisplayManager.ComputeEquationRect(LevelController.instance.GetEqtLine());
        }

        /// <summary>
        /// Pairs each part of the new card with a base card of equal absolute value, marking each
        /// base card as used so duplicates map to distinct cards. A single base card is returned
        /// without comparing. A null result makes ActionCardZoom log and skip that part.
        /// </summary>
        public Card SelectCard(Card _card)
        {
            if (m_LCardBase.Count == 1)
            {
                return m_LCardBase[0];
            }

            for (int i = 0; i < m_LCardBase.Count; i++)
            {
                if (!m_LBoolCardSelected[i] && _card.CompareAbsoluteValue(m_LCardBase[i]) == 0)
                {
                    m_LBoolCardSelected[i] = true;
                    return m_LCardBase[i];
                }
            }
            return null;
        }


        public void compute()
        {
            // The equation is laid out at unit zoom with no offset, and the display manager's
            // rects are computed, so that each card's m_DplMgrComputedRect and
            // m_DplMgrComputedZoom hold the target positions read below.
            LevelController.instance.GetEqtLine().ComputeEqtPosZoom(Vector2.one, Vector2.zero);
            LevelController.instance.ActivateDplMgr(true);
            DisplayManager.ComputeEquationRect(LevelController.instance.GetEqtLine());

            m_CardCplx.SetPhantom(true);

            CardGroup parentCardCplx = m_CardCplx.m_CardValue as CardGroup;

            m_ActionPara = new ActionParallel();
            m_LBoolCardSelected = new bool[m_LCardBase.Count];

            for (int i = 0; i < m_LBoolCardSelected.Length; i++)
            {
                m_LBoolCardSelected[i] = false;
            }

            // When the new card's value is a sum or product group, or any group whose card sits
            // inside a product, each child gets its own zoom from a matched base card. Otherwise
            // the first base card alone moves to the value's rect.
            if (parentCardCplx is CardGroupAdd || parentCardCplx is CardGroupMult
                || (parentCardCplx != null && m_CardCplx.parent is CardGroupMult))
            {
                for (int i = 0; i < parentCardCplx.m_LEqtGroupElt.Count; i++)
                {
                    Vector2 pos;
                    pos.x = parentCardCplx.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.x;
                    pos.y = parentCardCplx.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.y;
                    Vector2 zoom = parentCardCplx.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedZoom;
                    m_ActionPara.AddAction(new ActionCardZoom(SelectCard(parentCardCplx.m_LEqtGroupElt[i].m_Value), pos, zoom, .25f));
                }
            }
            else
            {
                Vector2 pos;
                pos.x = m_CardCplx.m_CardValue.m_DplMgrComputedRect.x;
                pos.y = m_CardCplx.m_CardValue.m_DplMgrComputedRect.y;
                Vector2 zoom = m_CardCplx.m_CardValue.m_DplMgrComputedZoom;
                m_ActionPara.AddAction(new ActionCardZoom(m_LCardBase[0], pos, zoom, .3f));
            }

            for (int i = 0; i < m_LCardBase.Count; i++)
            {
                if (m_LCardBase[i].parent is CardGroupMult)
                {
                    // The zoom actions were created above but have not started yet; their start
                    // values are read at StartAction, so copying the global rect here makes cards
                    // inside a product begin their move from that rect.
                    m_LCardBase[i].m_WL2 = m_LCardBase[i].m_WG2;
                }
                m_LCardBase[i].SetPhantom(true);
                LevelController.instance.m_LCardInde.Add(m_LCardBase[i]);
            }

            m_ActionPara.StartAction();
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (m_wait)
            {
                // The wait action's DoAction result keeps waiting true until the delay ends; on
                // that same call the card is built and the animation set up.
                m_wait = m_WaitAction.DoAction();

                if (!m_wait)
                {
                    m_CardCplx = RlRuleCreateCard.CreateCardCpx(m_LCardBase, m_InvertMult, true);
                    m_CardCplx.m_TexBgId = m_TexBgId;
                    m_CardCplx.m_CardValue.m_ShowCard = false;
                    compute();
                }
            }
            else
            {
                m_DoAction = m_ActionPara.DoAction();
            }

            return true;
        }

        public override void EndAction()
        {
            if (m_CardCplx != null)
            {
                m_CardCplx.SetPhantom(false);
                m_CardCplx.m_CardValue.m_ShowCard = true;
            }

            for (int i = 0; i < m_LCardBase.Count; i++)
            {
                LevelController.instance.m_LCardInde.Remove(m_LCardBase[i]);
            }

            m_LCardBase.Clear();
            LevelController.instance.ActivateDplMgr(false);
        }
    }
}
