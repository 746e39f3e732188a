/*
 * Defines a rule that applies to a card whose entry in its multiplication parent is marked not
 * positive. Clicking it replaces every hole card on both sides of the equation line with a clone
 * of that card, then refreshes the board.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using static TalreLin.Algebra.Utilities.MouseController;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDenoToCardHole : RlRuleBase
	{
	
		public RlRuleDenoToCardHole() :base(){

		}

		
		public override bool CanExecute (Evt _Evt, Card _Card)
		{
			if (_Card == null) return false;
			if (_Card is CardCapsule) return false;
			if (_Card is CardElementBubble) return false;

			if (LevelFunc.CardIsOnDeck (_Card))
				return false;
			
			// The rule looks up the card's own entry in the parent's element list and applies only
			// when that entry's positive flag is false; a card not found there falls through to
			// false.
			if (_Card.parent is CardGroupMult) {
				for (int indC = 0; indC < (_Card.parent as CardGroupMult).m_LEqtGroupElt.Count; indC++) {
					if ((_Card.parent as CardGroupMult).m_LEqtGroupElt[indC].m_Value == _Card)
						return !(_Card.parent as CardGroupMult).m_LEqtGroupElt[indC].m_Positiv;
				}

			}

			return false;
		}
		
		public override void ExecuteClic (Evt _Evt, Card _Card)
		{
			List<Card> lCardHole = new List<Card> ();
			LevelController.instance.GetEqtLine ().m_LeftSide.CountCard (lCardHole, CardPrototypeBank.m_CardHole, false);
		    LevelController.instance.GetEqtLine ().m_RightSide.CountCard (lCardHole, CardPrototypeBank.m_CardHole, false);
	
			// Each hole gets its own clone, so the same card instance is never placed in several
			// spots.
			for (int indC = 0; indC < lCardHole.Count; indC++)
				lCardHole [indC].parent.ReplaceChild (lCardHole [indC], _Card.Clone ());

			StartAction (new ActionRefreshBoard ());

		}

	}
}
