/*
 * Distributes a factor over a sum by dragging. CanExecute registers a snap target to the right of
 * each term of every sum that is a sibling of the dragged non-group card in its product, and the
 * rule is usable only if at least one target exists. On a snapping drag end, the card leaves its
 * product, each term of the chosen sum becomes a product of the term and a clone of the card with
 * the card's sign flag, and both groups are simplified.
 */
using System;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using static TalreLin.Algebra.Utilities.MouseController;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDistribute : RlRuleSnapTargetBase
	{

		public CardGroupAdd m_ParentAdd;

		
		public void FindSnapTargetForDistribution (Card mcb)
		{
			if (mcb.parent == null) return;
			if (!(mcb.parent is CardGroupMult)) return; 
			if (mcb.IsAGroup ()) return; // force to do each times by hand

			CardGroupMult parent = mcb.parent as CardGroupMult;
			for (int indC = 0; indC < parent.Count (); indC++) {
				Card mcbChild = parent.Get (indC);
				if (mcbChild == mcb) continue;
				if (mcbChild is CardGroupAdd) {
					CardGroupAdd parentAdd = mcbChild as CardGroupAdd;
					for (int indCardB = 0; indCardB < parentAdd.Count (); indCardB++) {
						Card cardChildB = parentAdd.Get (indCardB);
						// Each term is stored as the associated card, which lets drag end reach
						// the sum through the term's parent.
						RegisterSnapTarget (new RlSnapTarget (RightOf (cardChildB, 1), this, cardChildB, RlSnapTarget.Orientation.Right));
					}

				}
			}

		
		}


		public override bool CanExecute (Evt _Evt, Card _Card)
		{
			// State from the previous evaluation is cleared before the target list is rebuilt.
			m_CardStart = null;
			StartSnapTarget ();

			if (_Card == null) return false;

			FindSnapTargetForDistribution (_Card);
		
			return m_LSnapTarget.Count > 0;
 
		}



		public void SetCardPosToNull (Card _mcb)
		{
			_mcb.m_WL2.x = 0;
			_mcb.m_WL2.y = 0;
		}

		public void SetChildPosToNull (CardGroup _mcgb)
		{
			foreach (CardGroup.EqtGroupElt mcbGrpElt in _mcgb.m_LEqtGroupElt) { 
				SetCardPosToNull (mcbGrpElt.m_Value);
			}
		}


		public override bool ExecuteSnappingDragEnd(Evt _Evt, Card _Card)
		{
		
			m_CardStart.m_IsPhantom = false;
			
			CardGroup parent = (CardGroup)m_CardStart.parent;
			// The snapped target's associated card is a term, so its parent is the sum to
			// distribute over.
			CardGroupAdd parentAdd = m_RSTFound.m_AssociatedCard.parent as CardGroupAdd;

			// Transmit pos to new parentAdd
			parentAdd.m_WL2.x = parent.m_WL2.x;
			parentAdd.m_WL2.y = parent.m_WL2.y;





			// The sign flag is read while the card is still a child of parent.
			bool _pos = parent.CardIsPositiv (m_CardStart);
			parent.RemoveChild (m_CardStart);

			// Each entry's value is swapped in place. For example, dragging a over (b + c) makes
			// the terms b·a and c·a, with a carrying its original flag in both products.
			foreach (CardGroup.EqtGroupElt mcbChild in parentAdd.m_LEqtGroupElt) {
				
				CardGroupMult parentMult = new CardGroupMult ();
				parentMult.Add (mcbChild.m_Value.Clone ());
				parentMult.Add (m_CardStart.Clone (), _pos);
				mcbChild.m_Value = parentMult;
			}

			// Simplification runs on parent, which has lost a factor, and on the sum, whose terms
			// are now products.
			CardFunc.SimplifyOnlyMult (parent);
			CardFunc.DoAllSimplification (parent);
			CardFunc.DoAllSimplification (parentAdd);
		
			StartAction (new ActionWait (0.02f));

			return true;
			
		}
		
	}
}
