/*
 * Implements the rule that cancels a factor marked not positive against an equal factor of
 * opposite mark inside the same CardGroupMult. CanExecute checks the picked card and registers an
 * enlarged snap zone over each matching factor. ExecuteSnappingDragEnd refuses the drop if it
 * would remove the last x instances; otherwise it removes the dragged card and runs the
 * cancellation animation against the snapped target's card. TrySimplify does the same cancellation
 * automatically on each side, leaving 1 or -1 in place of each pair. The m_StartCardIsAbove field
 * carries the picked card's mark from the first scan in CanExecute to the target search.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleXDivX : RlRuleSnapTargetBase
	{
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			// Clearing the start card and restarting snap-target collection happen before any
			// early return, so an earlier drag's targets never carry over into this check.
			this.m_CardStart = null;
			base.StartSnapTarget();
			if (_Card == null)
			{
				return false;
			}
			if (LevelFunc.CardIsOnDeck(_Card))
			{
				return false;
			}
			Card parent = _Card.parent;
			if (parent == null || !(parent is CardGroupMult))
			{
				return false;
			}
			CardGroupMult cardGroupMult = (CardGroupMult)parent;
			// The picked card's mark is read from its entry in the group. If the card is not
			// found, the field keeps its value from the previous call, which starts as true.
			foreach (CardGroup.EqtGroupElt cardGroupElt in cardGroupMult.m_LEqtGroupElt)
			{
				if (cardGroupElt.m_Value == _Card)
				{
					this.m_StartCardIsAbove = cardGroupElt.m_Positiv;
					break;
				}
			}
			// Only a card whose m_Positiv flag is false can start this rule; a positive card
			// returns false here.
			if (this.m_StartCardIsAbove)
			{
				return false;
			}
			bool result = false;
			foreach (CardGroup.EqtGroupElt cardGroupElt2 in cardGroupMult.m_LEqtGroupElt)
			{
				Card value = cardGroupElt2.m_Value;
				// A candidate must be another card in the same product, carry the opposite mark,
				// not be a bubble bracket, and have the same value as the picked card.
				if (value != _Card && cardGroupElt2.m_Positiv != this.m_StartCardIsAbove && !LevelFunc.IsCardBubbleBracket(value) && value.IsSameValue(_Card))
				{
					Rect expandedZoneHint = RlRuleSnapTargetBase.On(value);
					float boardCardSize = Board.GetBoardCardSize(expandedZoneHint.center);
					// The zone grows by a quarter of the board card size and is then moved up by
					// the same amount. For a card size of 80, it grows by 20 and its y drops by
					// 20.
					expandedZoneHint = TalreLin.Algebra.Utilities.GeometryUtility.ExpandRect(expandedZoneHint, boardCardSize / 4f);
					expandedZoneHint.y -= boardCardSize / 4f;
					this.RegisterSnapTarget(new RlSnapTarget(expandedZoneHint, this, value, RlSnapTarget.Orientation.Complete));
					result = true;
				}
			}
			return result;
		}

		private static bool IsSameOrOppositeValue(Card egeValue, Card _Card)
		{
			return egeValue.IsSameValue(_Card) || egeValue.IsOppositeValue(_Card);
		}

		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return false;
			}
			// The x-elimination check only runs when the card sits in a product and the dragged
			// card holds cards matching m_CardKey. The refusal plays the forbidden animation and
			// sound and opens the error popup.
			if (_Card.parent is CardGroupMult && this.DraggedCardContainsX(RlRuleMgr.m_Inst.m_BoardCardDrag))
			{
				if (LevelFunc.XDivXEliminatesLastRemainingXInstances(RlRuleMgr.m_Inst.m_BoardCardDrag, _Card))
				{
					this.StartAction(new ActionAnimKill1Forbidden(_Card));
					this.StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_WrongSolution_tuer1"));
					ScPlayHelp.m_PopupXEliminationError.OpenPopup();
					return false;
				}
			}
			LevelController.AddAMove();
			// The dragged card is detached before the equation rect is recomputed, so the new
			// layout no longer makes room for it.
			RlRuleMgr.m_Inst.m_BoardCardDrag.parent.RemoveChild(RlRuleMgr.m_Inst.m_BoardCardDrag);
			DisplayManager.ComputeEquationRect(LevelController.instance.GetEqtLine());
			// A clone of the dragged card is taken so the animation has its own starting copy.
			Card animLast1Begin = RlRuleMgr.m_Inst.m_CardDrag.Clone();
			ActionSerie actionSerie = new ActionSerie();
			actionSerie.AddAction(new ActionAnimAdivA(RlRuleMgr.m_Inst.m_BoardCardDrag, this.m_RSTFound.m_AssociatedCard, animLast1Begin));
			actionSerie.AddAction(new ActionRefreshBoard());
			this.StartAction(actionSerie);
			// The sound goes in its own series after a 0.272 s wait instead of being appended to
			// the animation series.
			ActionSerie actionSerie2 = new ActionSerie();
			actionSerie2.AddAction(new ActionWait(0.272f));
			actionSerie2.AddAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Rule_a_by_a"));
			this.StartAction(actionSerie2);
			return true;
		}

		/// <summary>
		/// Counts matching cards into one shared list, first in the card itself, then in the value
		/// of a complex card. Any match in either pass returns true.
		/// </summary>
		private bool DraggedCardContainsX(Card draggedCard)
		{
			List<Card> list = new List<Card>();
			draggedCard.CountCard(list, CardPrototypeBank.m_CardKey, true);
			if (list.Count > 0)
			{
				return true;
			}
			if (draggedCard is CardElementComplex)
			{
				((CardElementComplex)draggedCard).m_CardValue.CountCard(list, CardPrototypeBank.m_CardKey, true);
				if (list.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
		{
			bool result = false;
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			bool flag = false;
			bool flag2 = false;
			// Each side is simplified repeatedly until a pass changes nothing; the result is true
			// if any pass changed something.
			do
			{
				flag = this.SimplifySide(ref cardGroupAdd);
				if (flag)
				{
					result = true;
				}
			}
			while (flag);
			do
			{
				flag2 = this.SimplifySide(ref cardGroupAdd2);
				if (flag2)
				{
					result = true;
				}
			}
			while (flag2);
			return result;
		}

		/// <summary>
		/// Collects every product group under the side, then looks for the first non-positive
		/// element that pairs with a positive element of equal absolute value.
		/// </summary>
		private bool SimplifySide(ref CardGroupAdd _Gp)
		{
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMultRecursiv(ref list);
			foreach (CardGroupMult cardGroupMult in list)
			{
				for (int i = 0; i < cardGroupMult.m_LEqtGroupElt.Count; i++)
				{
					if (cardGroupMult.m_LEqtGroupElt[i].m_Value is CardElementString || cardGroupMult.m_LEqtGroupElt[i].m_Value is CardElementNumber)
					{
						CardElementString cardElementString = cardGroupMult.m_LEqtGroupElt[i].m_Value as CardElementString;
						if (!cardGroupMult.m_LEqtGroupElt[i].m_Positiv)
						{
							for (int j = 0; j < cardGroupMult.m_LEqtGroupElt.Count; j++)
							{
								if (i != j && cardGroupMult.m_LEqtGroupElt[j].m_Positiv)
								{
									if (cardGroupMult.m_LEqtGroupElt[j].m_Value is CardElementString || cardGroupMult.m_LEqtGroupElt[i].m_Value is CardElementNumber)
									{
										CardElementString candidate = cardGroupMult.m_LEqtGroupElt[j].m_Value as CardElementString;
										Card.ComparedAbsoluteValue comparedAbsoluteValue = cardElementString.CompareAbsoluteValue(candidate);
										if (comparedAbsoluteValue != Card.ComparedAbsoluteValue.DifferentValue)
										{
											cardGroupMult.RemoveChild(candidate);
											cardGroupMult.RemoveChild(cardElementString);
											// Both cards are removed, and 1 is added for a
											// same-sign pair or -1 for an opposite-sign pair, so x
											// over -x leaves -1.
											int value = (comparedAbsoluteValue == Card.ComparedAbsoluteValue.SameSign) ? 1 : -1;
											// An emptied product is replaced in its enclosing sum,
											// or in _Gp when its parent is not a CardGroupAdd, by
											// the bare number.
											if (cardGroupMult.m_LEqtGroupElt.Count == 0)
											{
												CardGroupAdd _owner = (cardGroupMult.parent as CardGroupAdd) ?? _Gp;
												_owner.RemoveChild(cardGroupMult);
												_owner.Add(new CardElementNumber((float)value, CardPrototype.CardType.Transparent));
											}
											else
											{
												cardGroupMult.Add(new CardElementNumber((float)value, CardPrototype.CardType.Transparent));
											}
											// The method returns after one change because removing
											// elements shifts the indices of the element list;
											// TrySimplify calls again for the next pair.
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Set in CanExecute to the picked card's m_Positiv flag.
		/// </summary>
		private bool m_StartCardIsAbove = true;
	}
}
