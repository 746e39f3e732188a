/*
 * Specialises the deck multiply-or-divide rule with m_KSide 0 and m_IsPositiv true, and draws a
 * multiply button between the target and the snap preview when the snap is on a lone card from the
 * deck.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Audio;
namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDeckToMult : RlRuleDeckToMultOrDiv  
	{
		public RlRuleDeckToMult ()
		{        
			m_Name = "DeckToMult";
				
			m_KSide = 0;
        
			m_IsPositiv = true;
		}

		public override void GUIDrawSnap()
		{
			base.GUIDrawSnap();

			{
                if (!IsSnapOnAloneCardOnDeck())
                    return;

				if(m_MultDivResources.CanDrawMultiplyBouton())
				{
					Rect leftRect,rightRect;
					bool inv = true;
					// Whichever card lies farther left gets the left slot, and m_FinalTarget fills
					// the other side. inv is true when the associated card ends up on the right.
					if ( m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x < m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
					{
						leftRect = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
						rightRect = m_RSTFound.m_FinalTarget;
						inv = false;
					}
					else
					{
						rightRect = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
						leftRect = m_RSTFound.m_FinalTarget;
						inv = true;
					}
  
					Rect middleRect = m_MultDivResources.DrawMultiplyBoutonBetween( leftRect, rightRect ,
						m_RSTFound.m_AssociatedCard.m_ZG2, inv);

					m_Logger.Debug( "DrawMultiplyBouton {0} == {1} == {2} == {3}",m_RSTFound,leftRect,rightRect,middleRect );
				}
			}
		}
	}
}
