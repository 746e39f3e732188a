/*
 * Implements the rule that cancels a term against its opposite inside the same sum. CanExecute
 * finds opposite terms in the picked card's CardGroupAdd and registers them with RlSnapMgr. During
 * the drag, the first pass picks the nearest registered target, the second pass claims the snap,
 * and the snapping move releases it when the pointer leaves that card. On drop,
 * CardCanAcceptDraggedCard validates the target and ShowSolution destroys the dragged card and
 * turns the target into 0, or into a hole in hole mode. TrySimplify applies the rule without
 * dragging: it removes opposite pairs and merges equal pairs into a product with 2.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleXMinusX : RlRuleBase
	{
		/// <summary>
		/// Collects every member of the card's parent sum that is the opposite of the card. Each
		/// one found is also added to RlSnapMgr's shared target list and flagged, so calling this
		/// has a side effect beyond its return value. A card outside a CardGroupAdd yields an empty
		/// list.
		/// </summary>
		private List<Card> ParentContainsInverse(Card _Card)
		{
			List<Card> list = new List<Card>();
			CardGroupAdd cardGroupAdd = _Card.parent as CardGroupAdd;
			if (cardGroupAdd != null)
			{
				int count = cardGroupAdd.Count();
				for (int i = 0; i < count; i++)
				{
					if (_Card.IsOppositeValue(cardGroupAdd.Get(i)))
					{
						list.Add(cardGroupAdd.Get(i));
					}
				}
			}
			foreach (Card mcb in list)
			{
				RlSnapMgr.AddCardTarget(mcb);
			}
			return list;
		}

		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			return _Card != null && _Card.parent is CardGroupAdd && this.ParentContainsInverse(_Card).Count > 0;
		}

		public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
		{
			// The start card is marked phantom for the whole drag; both drag-end handlers clear
			// this flag.
			this.m_CardStart = _Card;
			this.m_CardStart.m_IsPhantom = true;
			this.m_CardSnapped = null;
		}

		public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
		{
			Vector2 pos = _Evt.m_Pos;
			// Only a card within half a card size of the pointer counts as nearest.
			Card card = LevelController.instance.FindNearestCardAtPos(pos, AppStatusManager.CardSize / 2f);
			bool flag = false;
			// The nearest card qualifies only if CanExecute registered it and the side check
			// holds: a card dragged from the deck may target either side, otherwise the target
			// must be on the same side.
			foreach (Card card2 in RlSnapMgr.m_LCardTarget)
			{
				if (card2 == card && this.CardStartFromDeckOrEndOnSameSide(card2))
				{
					flag = true;
				}
			}
			if (!flag)
			{
				return false;
			}
			if (card != null && !(card is CardGroupAdd) && card.IsOppositeValue(RlRuleMgr.m_Inst.m_CardDrag))
			{
				// DistMin is passed by reference, so a target is only taken when it is closer than
				// the best already recorded in _TargetInfo.
				float num = TalreLin.Algebra.Utilities.GeometryUtility.DistToRect(card.m_WG2, pos);
				if (num < _TargetInfo.DistMin)
				{
					_TargetInfo.DistMin = num;
					_TargetInfo.m_Card = card;
					return true;
				}
			}
			return false;
		}

		public override void ExecuteDragMoveSecondPass(MouseController.Evt _Evt, RlRuleBase.TargetInfo _TargetInfo)
		{
			this.m_CardSnapped = _TargetInfo.m_Card;
			this.m_CardSnapped.m_IsSnapSelected = true;
			RlRuleMgr.m_Inst.SnappedRule = this;
		}

		public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{
			Vector2 pos = _Evt.m_Pos;
			Card card = LevelController.instance.FindNearestCardAtPos(pos, AppStatusManager.CardSize / 2f);
			// The snap holds while the pointer stays nearest to the snapped card; otherwise the
			// selection flag and the manager's snapped rule are cleared.
			if (card == this.m_CardSnapped)
			{
				return;
			}
			this.m_CardSnapped.m_IsSnapSelected = false;
			RlRuleMgr.m_Inst.SnappedRule = null;
		}

		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			// The phantom flag is cleared before validation, so the start card shows again even
			// when the drop is refused.
			this.m_CardStart.m_IsPhantom = false;
			if (this.CardCanAcceptDraggedCard(_Card))
			{
				LevelController.AddAMove();
				this.ShowSolution(_Card);
				ScPlayBase.m_CurrentScene.SetAvatarState(MthDecorAvatar.State.XminX, null);
				return true;
			}
			return false;
		}

		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			LevelController.AddAMove();
			this.m_CardStart.m_IsPhantom = false;
			if (this.CardCanAcceptDraggedCard(_Card))
			{
				this.ShowSolution(_Card);
				ScPlayBase.m_CurrentScene.SetAvatarState(MthDecorAvatar.State.XminX, null);
				return true;
			}
			return false;
		}

		private bool CardCanAcceptDraggedCard(Card _CardEnd)
		{
			// The target must exist, differ from the start card, pass the side check, not sit
			// inside a product, and be the opposite of the dragged card.
			return _CardEnd != null && _CardEnd != this.m_CardStart && this.CardStartFromDeckOrEndOnSameSide(_CardEnd) && !(_CardEnd.parent is CardGroupMult) && _CardEnd.IsOppositeValue(RlRuleMgr.m_Inst.m_CardDrag);
		}

		private bool CardStartFromDeckOrEndOnSameSide(Card _CardEnd)
		{
			return LevelFunc.CardIsOnDeck(this.m_CardStart) || LevelFunc.CardsAreOnSameSide(this.m_CardStart, _CardEnd);
		}

		/// <summary>
		/// Runs three things: a poof animation at the target, destruction of the start card
		/// followed by a board refresh, and the target's replacement by 0 or by a CardHole in hole
		/// mode.
		/// </summary>
		public void ShowSolution(Card _Card)
		{
			ActionSerie actionSerie = new ActionSerie();
			ActionAnimPouf action = new ActionAnimPouf(_Card.GetGlobalPos(), _Card.m_ZG2, 0.5f);
			actionSerie.AddAction(action);
			this.StartAction(actionSerie);
			actionSerie = new ActionSerie();
			ActionCardDestroy action2 = new ActionCardDestroy(this.m_CardStart);
			actionSerie.AddAction(action2);
			actionSerie.AddAction(new ActionRefreshBoard());
			this.StartAction(actionSerie);
			Card newCard;
			if (!LevelController.instance.levelPrototype.m_CardHoleMode)
			{
				newCard = new CardElementNumber(0f, RlRuleMgr.GetPreferedCardType());
			}
			else
			{
				newCard = new CardHole();
			}
			// The new card takes the target's position info so it appears where the target was.
			newCard.CopyPosInfo(_Card);
			ActionCardReplace action3 = new ActionCardReplace(_Card, newCard);
			this.StartAction(action3);
			this.StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XmXTo0"));
		}

		public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
		{
			bool result = false;
			bool flag;
			do
			{
				flag = this.ApplyOnGroup(_Eqt, true);
				if (flag)
				{
					result = true;
				}
			}
			while (flag);
			do
			{
				flag = this.ApplyOnGroup(_Eqt, false);
				if (flag)
				{
					result = true;
				}
			}
			while (flag);
			return result;
		}

		public override void ApplyRule(ref VerificationManager.VfNode _CurrentNode, ref VerificationManager.VfNode[] _ANode, ref int _NbNode, CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false)
		{
		}

		/// <summary>
		/// Casts the chosen side straight to CardGroupAdd, so a side of any other type throws
		/// InvalidCastException.
		/// </summary>
		private bool ApplyOnGroup(CardLine _Eqt, bool _OnLeft)
		{
			bool result = false;
			if (_OnLeft)
			{
				result = this.SimplifySide((CardGroupAdd)_Eqt.m_LeftSide);
			}
			else
			{
				result = this.SimplifySide((CardGroupAdd)_Eqt.m_RightSide);
			}
			return result;
		}

		/// <summary>
		/// Flattens the group's cards into one list. The array marks cards already handled, and a
		/// card is also marked once its inner search ends without a match.
		/// </summary>
		private bool SimplifySide(CardGroup _gp)
		{
			List<Card> list = new List<Card>();
			_gp.GetLCardInGroup(ref list);
			bool[] array = new bool[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				if (!array[i] && list[i].parent is CardGroupAdd)
				{
					for (int j = 0; j < list.Count; j++)
					{
						// Only a CardElementString in a sum starts a pair; the partner may be any
						// card in the list.
						if (i != j && !array[i] && !array[j] && list[i] is CardElementString)
						{
							// A card of equal absolute value but opposite sign cancels: x and -x
							// are both removed.
							if (list[i].CompareAbsoluteValue(list[j]) == Card.ComparedAbsoluteValue.OppositeSign)
							{
								array[i] = true;
								array[j] = true;
								_gp.RemoveChild(list[i]);
								_gp.RemoveChild(list[j]);
								return true;
							}
							// A card of equal absolute value and the same sign merges: x and x
							// become a new product of x and 2, added to the group before the
							// originals are removed.
							if (list[i].CompareAbsoluteValue(list[j]) == Card.ComparedAbsoluteValue.SameSign)
							{
								array[i] = true;
								array[j] = true;
								CardGroupMult cardGroupMult = new CardGroupMult();
								cardGroupMult.Add(new CardElementString(((CardElementString)list[i]).m_StrValue, CardPrototype.CardType.Transparent));
								cardGroupMult.Add(new CardElementNumber(2f, CardPrototype.CardType.Transparent));
								_gp.Add(cardGroupMult);
								_gp.RemoveChild(list[i]);
								_gp.RemoveChild(list[j]);
								// The method returns after one change, since the group no longer
								// matches the flattened list; TrySimplify calls again until
								// nothing changes.
								return true;
							}
						}
					}
				}
				array[i] = true;
			}
			return false;
		}

		public Card m_CardStart;

		public Card m_CardSnapped;
	}
}
