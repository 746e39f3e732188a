/*
 * Implements a click rule that unwraps a complex card back into its content. CanExecute accepts
 * only a CardElementComplex that is not on the deck and stores it in m_Card, which ExecuteClic
 * then relies on. A click removes the first matching entry from RlRuleCreateCard's shared list and
 * from the deck, then replaces the card with a clone of its value. A card whose m_IsRecto is false
 * becomes a product of -1 and that clone instead. CheckOtherCardCpx then unwraps every other
 * complex card in the equation with the same absolute value, and the layout is recomputed and
 * refreshed.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlRuleAntiCreateCard : RlRuleBase
	{
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return false;
			}
			if (!(_Card is CardElementComplex))
			{
				return false;
			}
			if (LevelFunc.CardIsOnDeck(_Card))
			{
				return false;
			}
			this.m_Card = (_Card as CardElementComplex);
			return true;
		}

		public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
		{
			LevelController.AddAMove();
			for (int i = 0; i < RlRuleCreateCard.m_LCardCpx.Count; i++)
			{
				// Only the first entry with a matching absolute value is removed from the shared
				// list and the deck.
				if (RlRuleCreateCard.m_LCardCpx[i].CompareAbsoluteValue(_Card) != Card.ComparedAbsoluteValue.DifferentValue)
				{
					RlRuleCreateCard.m_LCardCpx.Remove(RlRuleCreateCard.m_LCardCpx[i]);
					CardGroupDeck.RemoveCard(_Card);
					break;
				}
			}
			Card card;
			if (!this.m_Card.m_IsRecto)
			{
				CardGroupMult cardGroupMult = new CardGroupMult();
				cardGroupMult.CopyGraphicInfo(this.m_Card);
				cardGroupMult.Add(new CardElementNumber(-1f, this.m_Card.m_CardType));
				cardGroupMult.Add(this.m_Card.m_CardValue.Clone());
				card = cardGroupMult;
			}
			else
			{
				card = this.m_Card.m_CardValue.Clone();
				// The value's m_CanSimplify is saved and restored around CopyGraphicInfo, so the
				// clone keeps its own flag.
				bool canSimplify = card.m_CanSimplify;
				card.CopyGraphicInfo(this.m_Card);
				card.m_CanSimplify = canSimplify;
			}
			// A sum placed directly inside a product is marked not simplifiable.
			if (card is CardGroupAdd && this.m_Card.parent is CardGroupMult)
			{
				card.m_CanSimplify = false;
			}
			// A clone is taken before the replacement to serve as the comparison key for the other
			// complex cards.
			CardElementComplex cardElementComplex = (CardElementComplex)this.m_Card.Clone();
			this.m_Card.parent.ReplaceChild(this.m_Card, card);
			this.CheckOtherCardCpx(cardElementComplex);
			LevelController.instance.GetEqtLine().ComputeEqtPosZoom(Vector2.one, Vector2.zero);
			LevelController.instance.ActivateDplMgr(true);
			AudioManager.PlayClip2D("Sons/SndEff_CreateCard_destroy", 1f);
			ActionSerie actionSerie = new ActionSerie();
			ActionDelegate actionDelegate = new ActionDelegate();
			actionSerie.AddAction(new ActionRefreshBoard());
			this.StartAction(actionSerie);
		}

		/// <summary>
		/// Walks the equation's cards and replaces each complex card of equal absolute value the
		/// same way as ExecuteClic. It returns true if at least one card was replaced.
		/// </summary>
		private bool CheckOtherCardCpx(CardElementComplex _CardCpx)
		{
			bool result = false;
			List<Card> eqCard = LevelController.instance.GetEqtLine().GetEqCard();
			for (int i = 0; i < eqCard.Count; i++)
			{
				if (eqCard[i] is CardElementComplex && _CardCpx.CompareAbsoluteValue(eqCard[i]) != Card.ComparedAbsoluteValue.DifferentValue)
				{
					result = true;
					Card card;
					if (!eqCard[i].m_IsRecto)
					{
						CardGroupMult cardGroupMult = new CardGroupMult();
						cardGroupMult.CopyGraphicInfo(eqCard[i]);
						cardGroupMult.Add(new CardElementNumber(-1f, eqCard[i].m_CardType));
						cardGroupMult.Add(((CardElementComplex)eqCard[i]).m_CardValue.Clone());
						card = cardGroupMult;
					}
					else
					{
						card = ((CardElementComplex)eqCard[i]).m_CardValue.Clone();
						bool canSimplify = card.m_CanSimplify;
						card.CopyGraphicInfo(this.m_Card);
						card.m_CanSimplify = canSimplify;
					}
					if (card is CardGroupAdd && eqCard[i].parent is CardGroupMult)
					{
						card.m_CanSimplify = false;
					}
					// The replacement takes the old card's local and global rects and recomputes
					// them, so it appears where the old card was before the layout is redone.
					card.m_WG2 = eqCard[i].m_WG2;
					card.m_WL2 = eqCard[i].m_WL2;
					card.ComputeLocal();
					card.ComputeGlobal(Vector2.one, Vector2.zero);
					eqCard[i].parent.ReplaceChild(eqCard[i], card);
				}
			}
			return result;
		}

		private CardElementComplex m_Card;
	}
}
