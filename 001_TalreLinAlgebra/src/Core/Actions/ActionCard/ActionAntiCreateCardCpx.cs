/*
 * An action with no effect: m_Doaction is private and never set to true, so the first DoAction
 * calls the empty EndAction and returns false, ending the action at once.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAntiCreateCardCpx : ActionCardBase
    {
        bool m_Doaction = false;
        public ActionAntiCreateCardCpx()
        {
        }

        public override void StartAction()
        {

        }

        public override bool DoAction()
        {
            if (m_Doaction == false)
            {
                EndAction();
                return false;
            }
            else
            {

                return true;
            }
        }

        public override void EndAction()
        {

        }
    }
}
