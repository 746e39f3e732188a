/*
 * Shakes a card sideways with a fading sine wave for 0.35 s, then puts its offset back to 0.
 */
using UnityEngine ;
using TalreLin.Algebra.Core.Equations ;

using TalreLin.Algebra.Core.Actions;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimKill1Forbidden : ActionCardBase
    {
        public float m_TimeStart ;
        public float m_HowLong = 0.35f ;

        public ActionAnimKill1Forbidden( Card _Card)
        {
            SetCard( _Card) ;            
        }


        public override void StartAction()
        {
            m_TimeStart = Time.time ;
            m_Card.m_IsBehind = true ;
        }


        public override bool DoAction()
        {
            float TimeSinceStart = Time.time - m_TimeStart ;
            if ( TimeSinceStart >= m_HowLong )
            {
                m_Card.m_GraphicDecalage.x = 0 ;
                return false ;
            }
            // 12π over the normalised time gives 6 full swings. The amplitude of 20 decays by e^-3
            // ≈ 0.05, to about 1 at the end. At a quarter swing (t/H = 1/24) the offset is 20 × 1
            // × e^-0.125 ≈ 17.6.
            m_Card.m_GraphicDecalage.x = 20 * Mathf.Sin (  TimeSinceStart / m_HowLong * 12 * 3.1415927f) * Mathf.Exp (-3 * TimeSinceStart / m_HowLong)  ;
            return true ;
        }



    }
}
