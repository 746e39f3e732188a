/*
 * Runs the hint that points at the top deck card. When that card accepts input and is recto, an
 * intro delay passes and then a hand moves onto the card, taps it, and fades. After that it waits
 * m_DelayBeforeNextAction and starts again if the action is still possible. DoAction drives a
 * state machine that runs one child animation at a time, and OnGUI draws the same child. Every
 * DoAction call also sets the "DeckToAdd" rule attribute to true when the deck card is not recto
 * and false when it is.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;

using UnityEngine;
using System;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2Turn : MthTutoControl
	//--------------------------------------------------
	{
		//----------------------------------------------
		private enum State {Intro, PointAndMove, TapCard, FadeOut, InGame};
		//----------------------------------------------
		
		//----------------------------------------------
		private State				m_State;
		/// <summary>
		/// At most one of these three children is non-null at a time; each is set to null when its
		/// phase ends.
		/// </summary>
		private MthTuto2MoveHandAnim	m_Tuto2MoveHand;
		private MthTuto2ClickHandAnim	m_Tuto2ClickHand;
		private MthTuto2FadePointingAnim 	m_Tuto2FadeHand;
		//----------------------------------------------
		
		//----------------------------------------------
		protected override	bool FindCardsForAction()
		//----------------------------------------------
		{
			// Both checks look at deck card index 0, so the deck must hold at least one card.
			return IsCardOnDeckActive() && IsCardOnDeckRecto();
		}

		//----------------------------------------------
		public	override 	void StartAction()
		//----------------------------------------------
		{
			// Base call
			base.StartAction();
			
			// Set specific parameters
			if(m_CanDoAction)
				m_State = State.Intro;
			else
				m_State = State.InGame;

		}
		
		//----------------------------------------------
		protected override	Vector2 GetHandStartPos()
		//----------------------------------------------
		{
			return GetDeckCardClickPos();
		}
		
		
		//----------------------------------------------
		private	void StartMoveHand()
		//----------------------------------------------
		{
			m_State				= State.PointAndMove;
			
			m_Tuto2MoveHand				= new MthTuto2MoveHandAnim();
			// The start and target are the same point, so the move phase keeps the hand on the
			// deck card.
			SetMoveToCardParams(ref m_Tuto2MoveHand, GetHandStartPos(), GetDeckCardClickPos());
			m_Tuto2MoveHand.StartAction();
			
			m_Type				= Type.InGameInfo;
		}
		
		//----------------------------------------------
		private	void StartClickHand()
		//----------------------------------------------
		{
			m_State				= State.TapCard;
			m_Tuto2ClickHand = new MthTuto2ClickHandAnim();
			SetSimpleTapParams(ref m_Tuto2ClickHand, GetDeckCardClickPos());
			m_Tuto2ClickHand.StartAction();
		}

		//----------------------------------------------
		private	void StartFade()
		//----------------------------------------------
		{
			m_State				= State.FadeOut;
			m_Tuto2FadeHand				= new MthTuto2FadePointingAnim();
			// The fade waits 0.5 s before it starts.
			m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_Tuto2FadeHand.m_StartPos	= GetDeckCardClickPos();
			m_Tuto2FadeHand.StartAction();
		}

		//----------------------------------------------
		protected override	void SetInGameMode()
		//----------------------------------------------
		{
			base.SetInGameMode();
			m_State				= State.InGame;
		}

		//----------------------------------------------
		private Vector2 GetDeckCardClickPos()
		//----------------------------------------------
		{
			Card card 		= LevelController.instance.m_CardGroupDeck.Get(0);
			Vector2 cardSize	= card.GetGlobalSize();
			// The point is the card position shifted by half its height along y. For example,
			// position (300,400) with size (80,120) gives (300,340).
			return (card.GetGlobalPos() - new Vector2(0,cardSize.y/2));
		}
		
		//----------------------------------------------
		private bool IsCardOnDeckActive()
		//----------------------------------------------
		{
			return (!LevelController.instance.m_CardGroupDeck.Get(0).m_InputCardBlocked);
		}
		
		//----------------------------------------------
		private bool IsCardOnDeckRecto()
		//----------------------------------------------
		{
			return LevelController.instance.m_CardGroupDeck.Get(0).m_IsRecto;
		}
		
		//----------------------------------------------
		protected override void AbortAll()
		//----------------------------------------------
		{
			// In Intro no child animation exists yet.
			if(m_State == State.Intro) return; // No pointing hand at all, nothing to abort
			
			// Abort End
			base.AbortAll();
			
			// Finished children were already ended and set to null in DoAction, so only the one
			// still running gets ended here.
			if(m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			
			if(m_Tuto2MoveHand != null)
				m_Tuto2MoveHand.EndAction();
				
			if(m_Tuto2ClickHand != null)
				m_Tuto2ClickHand.EndAction();

			// Going back to InGame restarts the delay-and-retry cycle.
			m_State				= State.InGame;
		}

		//----------------------------------------------
		public override bool DoAction()
		//----------------------------------------------
		{
			// The rule attribute is set before the base call, so it updates even on frames where
			// the base returns false.
			if(!IsCardOnDeckRecto())
			{
				// Cas de jouer carte du deck en miroir
				RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", true);
			}
			else
			{
				RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", false);
			}
			
			
			// Base call
			if(!base.DoAction())
				return false;

			switch(m_State)
			{
				case State.Intro:
					// The first hand appears only after m_DelayIntro seconds have passed since
					// m_StartTime.
					if( UnityEngine.Time.time > m_StartTime + m_DelayIntro)
					{
						StartMoveHand();
					}
					break;
				case State.PointAndMove:
				//----------------
					if(!m_Tuto2MoveHand.DoAction())
					{
						// Each phase's child is ended and set to null before the next phase
						// starts.
						m_Tuto2MoveHand.EndAction();
						m_Tuto2MoveHand = null;
						StartClickHand();
					}
					break;
				case State.TapCard:
				//---------------
					if(!m_Tuto2ClickHand.DoAction())
					{
						m_Tuto2ClickHand.EndAction();
						m_Tuto2ClickHand = null;
						StartFade();
					}
					break;
				case State.FadeOut:
				//-----------------
					if(!m_Tuto2FadeHand.DoAction())
					{
						m_Tuto2FadeHand.EndAction();
						m_Tuto2FadeHand = null;
						SetInGameMode();
					}
					break;
				// m_StartTime is reset whether or not the hint restarts, so m_CanDoAction is
				// checked again every m_DelayBeforeNextAction seconds.
				case State.InGame:
				//-----------------
					// Delay before restarting the hand
					if( UnityEngine.Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						// Set next time for action
						m_StartTime = UnityEngine.Time.time;
						// Check if action is possible
						m_CanDoAction = ComputeCanDoAction();
						
						// Start action if possible
						if(m_CanDoAction)
						{
							StartMoveHand();
						}
					}
					break;
			}
			
			return true;
		}

		//----------------------------------------------
		public override bool OnGUI()
		//----------------------------------------------
		{
			// The base GUI is drawn first, then the current child. Intro and InGame add nothing,
			// and the base result is ignored.
			base.OnGUI();

			switch(m_State)
			{
				case State.PointAndMove:
					m_Tuto2MoveHand.OnGUI();
					break;
				case State.TapCard:
					m_Tuto2ClickHand.OnGUI();
					break;
				case State.FadeOut:
					m_Tuto2FadeHand.OnGUI();
					break;
			}
			return true;
		}
			
	}
}
