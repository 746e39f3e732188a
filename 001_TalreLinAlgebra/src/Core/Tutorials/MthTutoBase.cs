/*
 * Base for tutorial actions that handles timing, step counting and an optional ActionParallel,
 * which DoAction and OnGUI forward to. StartAction stamps the start and step times and resets the
 * step. DoAction then marks the tutorial finished when the parallel action returns false, or once
 * m_TimeEnd seconds have passed. NextStep and GoToStep restart the per-step clock that TimeInStep
 * reads.
 */
namespace TalreLin.Algebra.Core.Tutorials
{
    using UnityEngine;
    using Actions.ActionStandard;
    using Utilities;
    using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
    using TalreLin.Algebra.App;
    using System;

    public class MthTutoBase : ActionBase
    {
        //*** ActionParallelVariables
        public ActionParallel m_ActionParallel;
        public float m_StartTime;
        public float m_StartStepTime;
        public int m_Step;
        public Vector2 m_Center;
        public bool m_IsFinished;
        //***

        public Type m_Type = Type.Movement;
        public float m_TimeEnd = 5.0f;
        public float m_TimeLength = 15.0f;

        public string m_FondName = "";

        protected bool m_IsEnabled = true;

        public MthTutoBase()
        {
            // m_Center is the middle of the IpadScreen size, with 100 subtracted from y.
            m_Center = new Vector2(GUIUtility.IpadScreen.x / 2.0f, GUIUtility.IpadScreen.y / 2.0f - 100);
        }

        public virtual void SetEnabled(bool _Enabled)
        {
            m_IsEnabled = _Enabled;
        }

        public override void StartAction()
        {
            m_StartTime = m_StartStepTime = Time.time;
            m_Step = 0;
            m_IsFinished = false;
        }

        public override bool DoAction()
        {
            // Without a parallel action, every call returns false and nothing is updated.
            if (m_ActionParallel == null)
            {
                return (false);
            }
            if (m_ActionParallel.DoAction() == false)
            {
                m_ActionParallel = null;
                m_IsFinished = true;
                return (false);
            }

            // Passing m_TimeEnd only sets m_IsFinished; the method still returns true and the
            // parallel action keeps running. With the default of 5 s, a call 5.1 s after
            // StartAction marks the tutorial finished.
            if (Time.time - m_StartTime > m_TimeEnd)
            {
                m_IsFinished = true;
            }
            return (true);
        }

        public override bool OnGUI()
        {
            if (m_ActionParallel == null)
            {
                return (false);
            }
            return m_ActionParallel.OnGUI();
        }

        public override void EndAction()
        {
            m_ActionParallel = null;
            m_IsFinished = true;
        }

        public virtual void DoUndo()
        {
            // The default undo just ends the tutorial; the tutorial classes here that override it
            // re-arm their checks instead.
            EndAction();
        }

        public virtual bool HasHint()
        {
            return (false);
        }

        public virtual void DoHint()
        {

        }

        public bool IsFinished()
        {
            return (m_IsFinished);
        }

        /// <summary>
        /// Passage à l'étape suivante
        /// </summary>
        public void NextStep()
        {
            m_Step++;
            m_StartStepTime = Time.time;
        }

        public void GoToStep(int which)
        {
            // Unlike NextStep, this can jump to any index; both restart the clock that TimeInStep
            // reads.
            m_Step = which;
            m_StartStepTime = Time.time;
        }

        public float TimeInStep()
        {
            return (Time.time - m_StartStepTime);
        }

        public virtual bool DrawBackground()
        {
            return (true);
        }

        public enum Type
        {
            GameRule = 0,
            Movement = 1,
            InGameInfo = 2,
        }

    }
}
