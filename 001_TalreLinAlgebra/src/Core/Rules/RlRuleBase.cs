/*
 * Base class for board rules. Every hook is virtual and, by default, does nothing or returns
 * false, so a rule takes part only in the hooks it overrides. StartAction and RemoveAction route
 * actions through the current level's action manager. DestroyOrRespawn is a shared helper that
 * removes a card with an animation and may put a 0 card in its place.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleBase
	{
		public RlRuleBase()
		{
			// The name is the type name minus its first six characters, so RlRuleAppears1 becomes
			// Appears1. A type name shorter than six characters makes Substring throw.
			this.m_Name = base.GetType().Name.Substring(6);
		}

		public virtual bool IsActive()
		{
			// The static m_ForceActivation switch turns on every rule, whatever each instance's
			// own m_IsActive flag says.
			return RlRuleBase.m_ForceActivation || this.m_IsActive;
		}

		/// <summary>
		/// By default a rule refuses every card, so its other hooks are not reached through it
		/// unless this is overridden.
		/// </summary>
		public virtual bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			return false;
		}

		public virtual void ExecuteClic(MouseController.Evt _Evt, Card _Card)
		{
		}

		public virtual void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
		{
		}

		/// <summary>
		/// The TargetInfo is passed by reference so an override can update or replace the candidate
		/// target.
		/// </summary>
		public virtual bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
		{
			return false;
		}

		public virtual void ExecuteDragMoveSecondPass(MouseController.Evt _Evt, RlRuleBase.TargetInfo _TargetInfo)
		{
		}

		public virtual bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			return false;
		}

		public virtual void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{
		}

		public virtual bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			return false;
		}

		public virtual bool ExecuteNonAutoDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			return false;
		}

		public virtual bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			return false;
		}

		public virtual bool IsNonAutoFinished()
		{
			return this.m_IsNonAutoFinished;
		}

		public virtual void NonAutoAbortDrag()
		{
		}

		public virtual void ShowSolution()
		{
		}

		public virtual void GUIDrawGauffre()
		{
		}

		public virtual void GUIDrawSnap()
		{
		}

		public virtual bool AcceptSwipe()
		{
			return this.m_AcceptSwipe;
		}

		/// <summary>
		/// Aborting marks a non-automatic rule as finished, the same state it starts in.
		/// </summary>
		public virtual void Abort()
		{
			this.m_IsNonAutoFinished = true;
		}

		public void StartAction(ActionBase _Action)
		{
			LevelController.instance.root.actionManager.Add(_Action);
		}

		public void RemoveAction(ActionBase _Action)
		{
			LevelController.instance.root.actionManager.Remove(_Action);
		}

		public void RemoveAction(Type _ActionType)
		{
			LevelController.instance.root.actionManager.Remove(_ActionType);
		}

		/// <summary>
		/// Takes the visible rect's position and lowers its y by half the rect height. A rect at
		/// y=100 with height 40 gives y=80.
		/// </summary>
		public static Vector2 OverWantsToGo(Card _Card)
		{
			Rect visibleCardRect = _Card.GetVisibleCardRect();
			visibleCardRect.y -= visibleCardRect.height / 2f;
			return new Vector2(visibleCardRect.x, visibleCardRect.y);
		}

		public virtual void ApplyRule(ref VerificationManager.VfNode _CurrentNode, ref VerificationManager.VfNode[] _ANode, ref int _NbNode, CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false)
		{
		}

		public virtual List<CardLine> ApplyRule(CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false)
		{
			return null;
		}

		public virtual bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
		{
			return false;
		}

		public virtual void GetLEventRect(ref List<Rect> _LR)
		{
		}

		/// <summary>
		/// Returns a snapshot of the rule's name, m_IsActive and m_IsAutomatic fields, not a live
		/// link to them.
		/// </summary>
		public RlRuleMgr.RuleInfo GetRlInfo()
		{
			return new RlRuleMgr.RuleInfo(this.m_Name, this.m_IsActive, this.m_IsAutomatic);
		}

		/// <summary>
		/// Counts a move, then destroys the card while playing a kill animation at its position,
		/// with both in parallel. When LevelFunc.ShouldRespawnZero holds, the steps run in
		/// sequence: a hidden 0 card is first added at the same spot and same board side, then the
		/// destroy and kill run, then a respawn animation plays, and finally the 0 card is shown.
		/// </summary>
		protected void DestroyOrRespawn(Card _Card)
		{
			LevelController.AddAMove();
			bool canRespawnZero = LevelFunc.ShouldRespawnZero(_Card) == true;
			Card card = _Card;
			Vector2 initialPos;
			// The position is copied before any destroy action is queued, so every animation uses
			// the card's place at call time.
			initialPos.x = _Card.m_WG2.x;
			initialPos.y = _Card.m_WG2.y;
			ActionAnimKill0 action = new ActionAnimKill0(initialPos, AppStatusManager.GetCardZoomVector());
			ActionCardDestroy action2 = new ActionCardDestroy(card);
			ActionParallel actionParallel = new ActionParallel();
			actionParallel.AddAction(action2);
			actionParallel.AddAction(action);
			ActionBase action3;
			if (canRespawnZero)
			{
				CardElementNumber newCard = new CardElementNumber(0f, RlRuleMgr.GetPreferedCardType());
				// The replacement card stays hidden until the final ActionCardShow step runs.
				newCard.m_ShowCard = false;
				bool isLeftBoard = LevelFunc.CardIsOnLeftBoard(_Card);
				ActionCardAddToBoard action4 = new ActionCardAddToBoard(newCard, initialPos, isLeftBoard);
				ActionSerie actionSerie = new ActionSerie();
				actionSerie.AddAction(action4);
				actionSerie.AddAction(actionParallel);
				actionSerie.AddAction(new ActionAnimRespawn0(initialPos, Vector2.one));
				actionSerie.AddAction(new ActionCardShow(newCard, true));
				action3 = actionSerie;
			}
			else
			{
				action3 = actionParallel;
			}
			this.StartAction(action3);
		}

		/// <summary>
		/// False by default; AcceptSwipe reports it.
		/// </summary>
		public bool m_AcceptSwipe;

		public bool m_IsActive = true;

		public bool m_IsAutomatic = true;

		public bool m_IsNonAutoFinished = true;

		public string m_Name;

		/// <summary>
		/// Static, so one value is shared by every rule instance; see IsActive.
		/// </summary>
		public static bool m_ForceActivation = false;

		public class TargetInfo
		{
			public TargetInfo()
			{
			}

			public float DistMin = 1000f;

			public float Priority;

			public Card m_Card;

			public bool m_IsGauffre;

			public RlSnapTarget m_Target;
		}
	}
}
