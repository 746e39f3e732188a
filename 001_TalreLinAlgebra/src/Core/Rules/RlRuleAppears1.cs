/*
 * Implements a swipe rule that puts a new number card built from 1f beside a card on the board, on
 * the side the horizontal swipe points to. CanExecute checks the card and stores it, its parent
 * group and whether that parent is a multiplication group in fields that ExecuteDragEnd and
 * ExecuteClic read later, so it must run first for the same card. If the parent is a
 * multiplication group, the new card is inserted at that group's front or end. If the parent is an
 * addition group, the card and the new card are wrapped in a new multiplication group, which takes
 * the card's place. The change is then animated, the board refreshed and a sound played.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleAppears1 : RlRuleBase
	{
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return false;
			}
			if (LevelFunc.CardIsOnDeck(_Card))
			{
				return false;
			}
			if (LevelFunc.IsCardEmptyBubble(_Card))
			{
				return false;
			}
			CardElementNumber cardElementNumber = _Card as CardElementNumber;
			// Number cards for which Is0() holds are refused, as are deck cards and empty bubbles.
			if (cardElementNumber != null && cardElementNumber.Is0())
			{
				return false;
			}
			Card parent = _Card.parent;
			// Only a direct parent of one of the two group types qualifies; any other parent, or
			// none, refuses the rule.
			if (parent != null && parent is CardGroupMult)
			{
				this.m_IsCardInMultGrp = true;
				this.m_mcgm = (parent as CardGroupMult);
				this.m_Card = _Card;
				return true;
			}
			if (parent != null && parent is CardGroupAdd)
			{
				this.m_IsCardInMultGrp = false;
				this.m_ParentMcga = (parent as CardGroupAdd);
				this.m_Card = _Card;
				return true;
			}
			return false;
		}

		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (!MouseController.HasSwipeTiming(_Evt))
			{
				return false;
			}
			if (MouseController.m_SwipeType != MouseController.SwipeType.Horizontal)
			{
				return false;
			}
			// A swipe counts as leftward only if its x movement is larger than its y movement and
			// negative. For a start of (0,0) and an end of (-30,10), 30 > 10 and the sign is
			// negative, so it is leftward. Unity's Mathf.Sign gives 1 for zero, so a zero x
			// movement counts as rightward.
			bool flag = Mathf.Abs(_Evt.m_Pos.x - _Evt.m_StartPos.x) > Mathf.Abs(_Evt.m_Pos.y - _Evt.m_StartPos.y);
			bool flag2 = Mathf.Sign(_Evt.m_Pos.x - _Evt.m_StartPos.x) < 0f;
			this.m_IsLeftDirSwipe = (flag2 && flag);
			CardGroupMult cardGroupMult = this.m_Card.parent as CardGroupMult;
			if (cardGroupMult != null)
			{
				bool flag3 = cardGroupMult.IsCardTheRightMostElt(this.m_Card);
				bool flag4 = cardGroupMult.IsCardTheLeftMostElt(this.m_Card);
				// A card in the middle of a multiplication group cannot grow a neighbour. A card
				// that is both leftmost and rightmost, the only element, accepts either direction.
				if (!flag3 && !flag4)
				{
					return false;
				}
				if (flag3 != flag4)
				{
					// The rightmost card refuses a leftward swipe and the leftmost card refuses a
					// rightward one, so the 1 is only ever added on the group's outer edge.
					if (flag3 && this.m_IsLeftDirSwipe)
					{
						return false;
					}
					if (flag4 && !this.m_IsLeftDirSwipe)
					{
						return false;
					}
				}
			}
			// The stored card is passed in, because ExecuteClic's wrapping branch works on its
			// _Card argument.
			this.ExecuteClic(_Evt, this.m_Card);
			return true;
		}

		public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
		{
			LevelController.AddAMove();
			CardElementNumber cardElementNumber = new CardElementNumber(1f, RlRuleMgr.GetPreferedCardType());
			if (this.m_IsCardInMultGrp)
			{
				// The new element copies the sign of the card's entry. If the card matches more
				// than one entry, the last match wins. If none matches, the sign stays positive.
				bool flag = true;
				for (int i = 0; i < this.m_mcgm.m_LEqtGroupElt.Count; i++)
				{
					if (this.m_mcgm.m_LEqtGroupElt[i].m_Value == this.m_Card)
					{
						flag = this.m_mcgm.m_LEqtGroupElt[i].m_Positiv;
					}
				}
				if (this.m_IsLeftDirSwipe)
				{
					this.m_mcgm.m_LEqtGroupElt.Insert(0, new CardGroup.EqtGroupElt(flag, cardElementNumber));
					cardElementNumber.parent = this.m_mcgm;
				}
				else
				{
					// A rightward swipe inserts at the index returned by the group's Count().
					int index = this.m_mcgm.Count();
					this.m_mcgm.m_LEqtGroupElt.Insert(index, new CardGroup.EqtGroupElt(flag, cardElementNumber));
					cardElementNumber.parent = this.m_mcgm;
				}
			}
			else
			{
				// The new group becomes m_mcgm, so the positioning step below measures it rather
				// than an old group.
				CardGroupMult cardGroupMult = new CardGroupMult();
				this.m_mcgm = cardGroupMult;
				cardElementNumber.m_ZL2 = _Card.m_ZL2;
				cardElementNumber.m_ZG2 = _Card.m_ZG2;
				cardGroupMult.m_WG2 = _Card.m_WG2;
				cardGroupMult.m_WL2 = _Card.m_WG2;
				cardGroupMult.m_ZL2 = _Card.m_ZL2;
				if (this.m_IsLeftDirSwipe)
				{
					cardGroupMult.Add(cardElementNumber);
					cardGroupMult.Add(_Card);
				}
				else
				{
					cardGroupMult.Add(_Card);
					cardGroupMult.Add(cardElementNumber);
				}
				// The card's m_WL2 offset is zeroed now that the card sits inside the new group.
				_Card.m_WL2.x = 0f;
				_Card.m_WL2.y = 0f;
				// Only the entry's value is swapped, so the entry's sign now applies to the whole
				// new group.
				foreach (CardGroup.EqtGroupElt eqtGroupElt in this.m_ParentMcga.m_LEqtGroupElt)
				{
					if (eqtGroupElt.m_Value == _Card)
					{
						eqtGroupElt.m_Value = cardGroupMult;
					}
				}
			}
			ActionSerie actionSerie = new ActionSerie();
			ActionParallel actionParallel = new ActionParallel();
			ActionAnimAppears1.Direction direction;
			if (this.m_IsLeftDirSwipe)
			{
				direction = ActionAnimAppears1.Direction.Left;
			}
			else
			{
				direction = ActionAnimAppears1.Direction.Right;
			}
			ActionAnimAppears1 actionAnimation = new ActionAnimAppears1(cardElementNumber, direction, 0.1f, false, true);
			actionParallel.AddAction(actionAnimation);
			// The group is slid left only when wrapping a card on a leftward swipe and positives
			// exceed negatives plus one. With 2 positives and 0 negatives, 2 > 1 holds and it
			// moves a full card width. With 3 positives and 1 negative, 3 > 2 holds, and since 3
			// is not 1 + 1 the width is not halved.
			bool flag2 = !this.m_IsCardInMultGrp && this.m_IsLeftDirSwipe && this.m_mcgm.CountPositiv() > this.m_mcgm.CountNegativ() + 1;
			if (flag2)
			{
				cardElementNumber.ComputeLocal();
				float num = AppStatusManager.CardSize * this.m_mcgm.m_ZG2.x;
				if (this.m_mcgm.CountNegativ() > 0 && this.m_mcgm.CountPositiv() == this.m_mcgm.CountNegativ() + 1)
				{
					num /= 2f;
				}
				Vector2 vWantposition = new Vector2(_Card.m_WG2.x - num, _Card.m_WG2.y);
				int num2 = this.m_ParentMcga.CountLevel();
				// The slide is skipped when the addition group's CountLevel() is above
				// Card.m_BoardLevel.
				bool flag3 = num2 <= Card.m_BoardLevel;
				if (flag3)
				{
					float delayStart = 0f;
					ActionCardGoTo action = new ActionCardGoTo(this.m_mcgm, vWantposition, delayStart);
					actionParallel.AddAction(action);
				}
			}
			actionSerie.AddAction(actionParallel);
			actionSerie.AddAction(new ActionRefreshBoard());
			this.StartAction(actionSerie);
			this.StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_Kill1"));
		}

		/// <summary>
		/// Set by CanExecute; ExecuteDragEnd reads it and passes it on to ExecuteClic.
		/// </summary>
		public Card m_Card;

		public bool m_IsCardInMultGrp = true;

		public bool m_IsLeftDirSwipe = true;

		/// <summary>
		/// Only assigned when the parent is an addition group; the wrapping path and the level
		/// check read it.
		/// </summary>
		public CardGroupAdd m_ParentMcga;

		public CardGroupMult m_mcgm;
	}
}
