/*
 * Adds its card to a given group with a sign flag in a single step: the work happens on the first
 * DoAction call, which also ends the action.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Actions ;
using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Levels ;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAddToGroup : ActionCardBase
    {
        public CardGroup m_Group = null ;
        
        public bool m_IsPositiv = true;
        
        public ActionAddToGroup( Card _Card, bool _IsPositiv, CardGroup _Group )
        {
            SetCard( _Card) ;
            m_IsPositiv = _IsPositiv;
            m_Group = _Group ;
        }


        public override void StartAction()
        {        
        }
        
        /// <summary>
        /// Only acts when the side is a CardGroupAdd; after adding, it copies the card's WL2
        /// rectangle into WG2.
        /// </summary>
        void AddToSide(Card _Card, Card _Side)
        {
            if (_Side is CardGroupAdd)
            {
                (_Side as CardGroupAdd).Add (_Card);
                _Card.m_WG2 = _Card.m_WL2;
            }
        }

        public override bool DoAction()
        {
            // The third argument is passed as false. Returning false right away means the card is
            // added exactly once, on the first tick.
            m_Group.Add (m_Card, m_IsPositiv, false);
            return false ;
        }
    }
}
