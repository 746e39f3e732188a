/*
 * Plays a win animation for m_Card as a per-frame state machine driven by OnGUI. StartAction
 * builds the inherited move of m_Card to the centre and clears the static CardLineList.m_ShowEqual
 * flag. Each OnGUI call then runs the current stage's sub-action and moves to the next stage once
 * that sub-action's DoAction returns false: the move to the centre, a 0.5 s pause, every other
 * card flying to the centre in staggered order, the Blurp sequence on m_Card, and a final
 * zero-length wait. OnGUI returns true while running and hands back the final wait's result at the
 * end.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using Rect = UnityEngine.Rect;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimWinSousLevel1 : ActionAnimWinSousLevel
    {
        private enum State
        {
            Goto,
            FirstWait,
            AttractFood,
            Eat,
            Wait
        }
        /// <summary>
        /// Current stage. It only advances when the running sub-action's DoAction returns false, so
        /// the stages run strictly in enum order.
        /// </summary>
        private State m_State;
        private ActionCardGoTo m_ActionGoto;
        private ActionParallel m_ActionAttractFood;
        private ActionWait m_ActionEat;
        private ActionWait m_ActionWait;
        private ActionSerie m_ActionBlurp;
      
        public ActionAnimWinSousLevel1()
        {
         
        }
        /// <summary>
        /// Puts every card on both sides of the equation line except m_Card into its own series: a
        /// stagger wait, then a curved move to the centre. All the series run in parallel. Because
        /// nbcard is shared by both loops, the delays keep rising across sides. With two left-side
        /// cards and one right-side card, the waits are 0.1, 0.2 and 0.3 s.
        /// </summary>
        private ActionParallel CreateActionAttractFood()
        {
            var actionParallel = new ActionParallel();

            var nbcard = 0.0f;
            var level = LevelController.instance.GetEqtLine();
            foreach (CardGroup.EqtGroupElt value in level.m_LeftSide.m_LEqtGroupElt)
            {
                if (value.m_Value != m_Card)
                {
                    // The count rises before the wait is built, so even the first card waits 0.1 s
                    // rather than starting at once.
                    nbcard++;
                    var actionserie = new ActionSerie();
                    actionserie.AddAction(new ActionWait(nbcard / 10.0f));
                    actionserie.AddAction(CreateAnimGoToCenterCurb(value.m_Value));
                    actionParallel.AddAction(actionserie);
                }
            }
            foreach (CardGroup.EqtGroupElt value in level.m_RightSide.m_LEqtGroupElt)
            {
                if (value.m_Value != m_Card)
                {
                    nbcard++;
                    var actionserie = new ActionSerie();
                    actionserie.AddAction(new ActionWait(nbcard / 10.0f));
                    actionserie.AddAction(CreateAnimGoToCenterCurb(value.m_Value));
                    actionParallel.AddAction(actionserie);
                }
            }
            return actionParallel;
        }

        public override void StartAction()
        {
            m_ActionGoto = CreateAnimGoToCenter(m_Card);
            m_State = State.Goto;
            CardLineList.m_ShowEqual = false;
        }
        public override bool OnGUI()
        {
            switch (m_State)
            {
                case State.Goto:
                    if (!m_ActionGoto.DoAction())
                    {
                        m_State = State.FirstWait;
                     
                        // m_ActionWait holds the 0.5 s pause here and is reused later for the
                        // final wait.
                        m_ActionWait = new ActionWait(0.5f);
                    }
                    break;
                case State.FirstWait:
                    if (!m_ActionWait.DoAction())
                    {
                        m_State = State.AttractFood;
                        m_ActionAttractFood = CreateActionAttractFood();
                        m_ActionAttractFood.StartAction();
                    }
                    break;
                case State.AttractFood:
                    if (!m_ActionAttractFood.DoAction())
                    {
                        m_State = State.Eat;
                        // The Blurp is built only after the attract step reports done, so it runs
                        // after every card move has finished.
                        m_ActionBlurp = CreateActionBlurp(m_Card);
                        m_ActionBlurp.StartAction();
                    }
                    break;
                case State.Eat:
                    if (!m_ActionBlurp.DoAction())
                    {
                        m_State = State.Wait;
                        // A zero-second wait. In the Wait stage OnGUI returns this wait's DoAction
                        // result directly, so it reports false, meaning finished, once the wait
                        // ends. Every earlier stage returns true to keep the animation going.
                        m_ActionWait = new ActionWait(0.0f);
                        m_ActionWait.StartAction();
                    }
                    break;
                case State.Wait:
                    return m_ActionWait.DoAction();
            }
         
            return true;
        }
    }
}
