/*
 * Drives a repeating wiggle value in m_Angle for drawing code to read. Four linear interpolations
 * swing it from 0 to 10, to -10, to 10 and back to 0 over 0.32 s, followed by a 1.5 s pause.
 * DoAction rebuilds and restarts the sequence whenever it ends, so the wiggle loops for as long as
 * the action runs.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using static TalreLin.Algebra.Utilities.Interpolation;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Menus.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionBtPhoto : ActionBase
    {
        ActionSerie m_ActS;

        public float m_Angle = 0;

        public override void StartAction()
        {
            m_ActS = new ActionSerie();

            // Total swing time is 0.064 × (1 + 1 + 2 + 1) = 0.32 s.
            const float dur= 0.064f;
            const float ang = 10f;

            var Act1 = new ActionInterpolate(Easing.Linear, 0, ang, dur);
            // Each callback copies its own interpolation's current value into m_Angle while that
            // step runs.
            Act1.m_UpdateValue += () => { m_Angle = Act1.GetValue(); };
            var Act2 = new ActionInterpolate(Easing.Linear, ang, -ang, dur);
            Act2.m_UpdateValue += () => { m_Angle = Act2.GetValue(); };
            var Act3 = new ActionInterpolate(Easing.Linear, -ang, ang, 2*dur);
            Act3.m_UpdateValue += () => { m_Angle = Act3.GetValue(); };
            var Act4 = new ActionInterpolate(Easing.Linear, ang, 0f, dur);
            Act4.m_UpdateValue += () => { m_Angle = Act4.GetValue(); };

            m_ActS.AddAction(Act1);
            m_ActS.AddAction(Act2);
            m_ActS.AddAction(Act3);
            m_ActS.AddAction(Act4);
            m_ActS.AddAction(new ActionWait(1.5f));

            m_ActS.StartAction();
        }

        public override bool DoAction()
        {
            if (!m_ActS.DoAction())
            {
                // Builds a new ActionSerie for each loop; DoAction always returns true.
                StartAction();
            }

            return true;
        }
    }
}
