/*
 * Demonstrates distributing a factor over a sum by dragging a hand from the factor card onto the
 * sum group. FindCardsForAction picks the first product group made of exactly a positive string
 * card followed by a positive sum group. DoAction plays a pointing move at the factor, then a drag
 * showing the factor's texture while a slot animation runs on the sum group, then a fade. From
 * InGame it restarts after the inherited delay while the action stays possible, and AbortAll ends
 * any running animation and hides the slot.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2 {
	public class MthTutoDistribute : MthTutoControl {

		enum State {
			Intro,
			PointAndMove,
			DragAndMove,
			FadeOut,
			InGame,
		};

		State	m_State;

		MthTuto2MoveHandAnim 	m_Tuto2MovePointingHand;
		MthTuto2MoveHandAnim 	m_Tuto2MoveDraggingHand;
		MthTuto2FadePointingAnim m_Tuto2FadeHand;

		Card m_FactorCardFound;
		Card m_AddGroupFound;

		Vector2 m_CardOffset;
		
		public MthTutoDistribute()
		{
		}

		protected override void SetRules (bool _enabled)
		{
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("ChangeSide", _enabled);
		}

        protected override bool FindCardsForAction()
        {
            // Collects product groups from the left side, then the right, so a left-side match
            // wins.
            var lstCardGp = new System.Collections.Generic.List< CardGroupMult >();
            Levels.LevelController.instance.GetEqtLine().m_LeftSide.GetLGpMult(ref lstCardGp);
            Levels.LevelController.instance.GetEqtLine().m_RightSide.GetLGpMult(ref lstCardGp);

			foreach ( var gp in lstCardGp )
			{
				// The factor must come first and the sum second; a group with the factor after the
				// sum is not matched.
				if ( gp.m_LEqtGroupElt.Count == 2 && 
					gp.m_LEqtGroupElt[0].m_Positiv &&
					gp.m_LEqtGroupElt[1].m_Positiv &&
					gp.m_LEqtGroupElt[0].m_Value is CardElementString && 
					gp.m_LEqtGroupElt[1].m_Value is CardGroupAdd )
				{
					m_FactorCardFound = gp.m_LEqtGroupElt[0].m_Value;
					m_AddGroupFound = gp.m_LEqtGroupElt[1].m_Value;
					return true;
				}
			}

			return false;
		}

		protected override Vector2 GetHandStartPos ()
		{
			return GetCardPosStart();
		}

		Vector2 GetCardPosStart()
		{
			var size = m_FactorCardFound.GetGlobalSize();
			// The grab offset is half the factor's height (a card 60 high gives (0, 30)) and is
			// stored for the drag setup.
			m_CardOffset = new Vector2( 0, size.y / 2f);

			return m_FactorCardFound.GetGlobalPos() - m_CardOffset;
		}
		
		Vector2 GetCardPosEnd()
		{
			Vector2 size = m_AddGroupFound.GetGlobalSize();
			Vector2 sizeFactor = m_FactorCardFound.GetGlobalSize();

			// Offsets the sum group's position by 0.8 of the factor's width and minus 0.4 of the
			// group's height: a factor 50 wide on a group 100 high gives (40, -40).
			return m_AddGroupFound.GetGlobalPos() + new Vector2( sizeFactor.x * 0.8f, -size.y * 0.4f);
		}
		
		public override void StartAction ()
		{
			base.StartAction ();
			if ( m_CanDoAction )
			{
				m_State = State.Intro;
			}
			else
			{
				m_State = State.InGame;
			}
		}
		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;
			m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
			// Start and end are the same point, so the pointing hand appears on the factor card.
			SetMoveToCardParams( ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart() );
			m_Tuto2MovePointingHand.StartAction();
			m_Type = MthTutoBase.Type.InGameInfo;
		}

		void StartDraggingHand()
		{
			m_State = State.DragAndMove;
			m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
			// GetCardPosStart is evaluated before m_CardOffset is read, so the offset passed
			// matches the start point.
			SetDragAndDropParams( ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_FactorCardFound.m_Tex, m_CardOffset );
			m_Tuto2MoveDraggingHand.StartAction();
		}

		void StartFade()
		{
			m_State = State.FadeOut;
			m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
			m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
			m_Tuto2FadeHand.StartAction();
		}

		protected override void SetInGameMode ()
		{
			base.SetInGameMode ();
			m_State = State.InGame;
		}

		protected override void AbortAll ()
		{
			// An abort during Intro is ignored, since no animation has started yet.
			if ( m_State == State.Intro )
			{
				return;
			}

			base.AbortAll ();

			// Removes the slot shown by CreateSlotAppearsAnim during the drag.
			HideSlot ();

			if ( m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			if ( m_Tuto2MovePointingHand != null)
				m_Tuto2MovePointingHand.EndAction();
			if ( m_Tuto2MoveDraggingHand != null)
				m_Tuto2MoveDraggingHand.EndAction();
			m_State = State.InGame;
		}
		
		public override bool DoAction ()
		{
			if ( !base.DoAction() )
			{
				return false;
			}

			if (m_State != State.Intro)
			{
				// Refreshed on every call outside Intro; the InGame branch relies on this value
				// before restarting.
				m_CanDoAction = ComputeCanDoAction ();
			}

			switch( m_State )
			{
			case State.Intro:
				if ( Time.time > ( m_StartTime + m_DelayIntro) )
				{
					StartPointAndMoveHand();
				}
				break;
			case State.PointAndMove:
				if ( !m_Tuto2MovePointingHand.DoAction() )
				{
					m_Tuto2MovePointingHand.EndAction();
					m_Tuto2MovePointingHand = null;
					StartDraggingHand();
					// The slot animation on the sum group starts together with the drag.
					CreateSlotAppearsAnim(m_AddGroupFound as CardGroupAdd, true);
				}
				break;
			case State.DragAndMove:
				if ( !m_Tuto2MoveDraggingHand.DoAction() )
				{
					m_Tuto2MoveDraggingHand.EndAction();
					m_Tuto2MoveDraggingHand = null;
					StartFade();
				}
				break;
			case State.FadeOut:
				if ( !m_Tuto2FadeHand.DoAction() )
				{
					m_Tuto2FadeHand.EndAction();
					m_Tuto2FadeHand = null;
					SetInGameMode();
				}
				break;
			case State.InGame:
				if ( Time.time > (m_StartTime + m_DelayBeforeNextAction ) )
				{
					// Resets the timer whether or not the action can run, so the next check waits
					// a full delay.
					m_StartTime = Time.time;
					if ( m_CanDoAction )
					{
						StartPointAndMoveHand();
					}
				}
				break;
			}
			return true;
		}
		
		public override bool OnGUI ()
		{
			base.OnGUI();
			switch( m_State )
			{
			case State.PointAndMove:
				m_Tuto2MovePointingHand.OnGUI();
				break;
			case State.DragAndMove:
				m_Tuto2MoveDraggingHand.OnGUI();
				break;
			case State.FadeOut:
				m_Tuto2FadeHand.OnGUI();
				break;
			}
			return true;
		}
	}
}
