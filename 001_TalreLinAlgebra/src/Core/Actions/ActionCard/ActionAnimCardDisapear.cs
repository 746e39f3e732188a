/*
 * Hides its card one second after the action object is created and then ends.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Levels ;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Rules;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimCardDisapear : ActionCardBase
    {
        private float m_StartTime;
        private float m_Delay = 1;

        public ActionAnimCardDisapear( Card _Card)
        {
            SetCard( _Card) ;
            // The start time is taken in the constructor, not in StartAction, so the delay counts
            // from construction.
            m_StartTime = Time.fixedTime;
        }
        

        public override bool DoAction()
        {
            // With m_Delay 1 the ratio reaches 1 after one second of fixed time. Then m_ShowCard
            // is cleared and false ends the action.
            if ((Time.fixedTime - m_StartTime)/m_Delay >= 1){
                 m_Card.m_ShowCard = false;
                return false;
            }
            return true;
        }
        



    }
}
