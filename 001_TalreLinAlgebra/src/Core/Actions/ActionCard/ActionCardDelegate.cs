/*
 * Builds an action from caller-supplied handlers. StartActionEvent runs on start. DoActionEvent
 * runs each step, and its result decides whether to continue. EndActionEvent runs once a step
 * finds the action finished.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardDelegate : ActionCardBase
    {
        public bool m_DoAction = false;

        public delegate bool BoolDelegate();
        public delegate void VoidDelegate();

        public event BoolDelegate DoActionEvent;
        public event VoidDelegate StartActionEvent;
        public event VoidDelegate EndActionEvent;

        public ActionCardDelegate(Card _card)
        {
            SetCard(_card);
        }

        public override void StartAction()
        {
            if (StartActionEvent != null)
            {
                StartActionEvent();
            }
            // The flag is set after the start handlers, so the first DoAction always reaches the
            // step handler.
            m_DoAction = true;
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
                // With no step handler, the action finishes after one step. With one, returning
                // false ends it. Either way this call returns true, and the next call fires
                // EndAction and returns false; for example, a handler that returns false at once
                // gives DoAction results of true, then false.
                if (DoActionEvent != null)
                {
                    m_DoAction = DoActionEvent();
                }
                else
                {
                    m_DoAction = false;
                }

                return true;
            }
        }

        public override void EndAction()
        {
            if(EndActionEvent!=null)
            {
                EndActionEvent();
            }
        }
    }
}
