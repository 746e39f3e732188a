/*
 * Specialises the deck multiply-or-divide rule with m_KSide 1 and m_IsPositiv false. It refuses a
 * number card whose value is 0, and while snapping it draws a division bar between the target card
 * and the snap preview when the enclosing mult group has no negatives.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Audio;
using Evt = TalreLin.Algebra.Utilities.MouseController.Evt;
namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDeckToDiv : RlRuleDeckToMultOrDiv  
	{
		public RlRuleDeckToDiv ()
		{        
			m_Name = "DeckToDiv";
				
			m_KSide = 1;
        
			m_IsPositiv = false;
        }
  
        /// <summary>
        /// A number card whose value is 0 is refused before any base check runs.
        /// </summary>
        public override bool CanExecute( Evt _Evt, Card _Card)
        {
            CardElementNumber num = _Card as CardElementNumber;
            if (num != null && num.m_Value == 0)
				return false;

            return base.CanExecute( _Evt, _Card);
        }

        private CardGroupMult FindParentMult()
        {
            // The walk starts at the associated card itself and climbs through its parents. The
            // first CardGroupMult it meets is returned, and a CardGroupAdd met first ends the walk
            // with null. For example, a card inside a mult inside an add gives that mult.
            for( Card groupCard = m_RSTFound.m_AssociatedCard ; groupCard!=null; groupCard = groupCard.parent )
            {
                if(groupCard is CardGroupAdd)
                    return null;
                else if(groupCard is CardGroupMult)
                    return (CardGroupMult)groupCard;
            }

            return null;
        }

        public override void GUIDrawSnap()
        {
            base.GUIDrawSnap();

            {
                CardGroupMult parentMult = FindParentMult();
                // No bar is drawn when the enclosing mult counts any negatives.
                if( parentMult!= null && parentMult.CountNegativ()!= 0 )
                    return;

                if( m_MultDivResources.CanDrawDivisionBar() )
                {
									Rect upRect;
									Rect downRect;
                    {
                        upRect = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
                        downRect = m_RSTFound.m_SnapToSee.GetVisibleCardRect();
                    }
                    
                    // The associated card's rectangle is used as the upper one and the snap
                    // preview as the lower one, drawn at the associated card's depth.
                    m_MultDivResources.DrawDivisionBarBetween( upRect, downRect, m_RSTFound.m_AssociatedCard.m_ZG2);

                    m_Logger.Debug( "DrawDivisionBar {0} == {1} == {2}", m_RSTFound, upRect, downRect );
                }
            }
        }



	}
}
