/*
 * Lets a click destroy a card on the left or right board, but only while a static switch shared by
 * all instances is on. ApplyRule removes a whole list of cards, either with DestroyOrRespawn's
 * animation and possible 0 respawn, or with an immediate destroy when forced, then queues one
 * board refresh.
 */
using System.Collections.Generic;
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
	public class RlRuleCardDestruction : RlRuleBase
	{
		public static bool m_CardDestructionActivated = false;

		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			// Both a board-side check and the static switch must hold; the switch is off by
			// default.
			return (LevelFunc.CardIsOnLeftBoard(_Card) || LevelFunc.CardIsOnRightBoard(_Card)) && RlRuleCardDestruction.m_CardDestructionActivated;
		}

		public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
		{
			this.DestroyOrRespawn(_Card);
		}

		public override List<CardLine> ApplyRule(CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false)
		{
			foreach (Card card in _LCard)
			{
				// In the non-forced path, every card counts a move and may respawn a 0. In the
				// forced path, the destroy is queued and also executed at once through DoAction,
				// with no animation or respawn.
				if (!_ForcedAction)
				{
					this.DestroyOrRespawn(card);
				}
				else
				{
					ActionCardDestroy actionCardDestroy = new ActionCardDestroy(card);
					this.StartAction(actionCardDestroy);
					actionCardDestroy.DoAction();
				}
			}
			// The refresh is queued once after all cards are handled. The method always returns
			// null.
			ActionRefreshBoard action = new ActionRefreshBoard();
			this.StartAction(action);
			return null;
		}
	}
}
