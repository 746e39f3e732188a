/*
 * Runs the hint for a product inside an equation. It looks for a multiplication group in which
 * every element is positive, every number card has the value -1, and there is exactly one string
 * card. It then moves a hand to the first -1 card, double-taps it, and fades. SetRules switches
 * the "ChangeSide" rule attribute. m_CardFound, set during the search, supplies every hand
 * position. Outside Intro, m_CanDoAction is refreshed on every DoAction call, not only when InGame
 * retries.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2TurnInMult : MthTutoControl
	//--------------------------------------------------
	{
		//----------------------------------------------
		private enum State {Intro, PointAndMove, DbleTap, FadeOut, InGame};
		//----------------------------------------------
		
		//----------------------------------------------
		private State				m_State;
		private MthTuto2MoveHandAnim	m_TutoMoveHand;
		private MthTuto2ClickHandAnim	m_TutoTapHand;
		private MthTuto2FadePointingAnim 	m_TutoFadeHand;
		private Card				m_CardFound;
		//----------------------------------------------
		
		//----------------------------------------------
		protected override void SetRules(bool _enabled)
		//----------------------------------------------
		{
			RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
		}
		//----------------------------------------------
		protected override	bool FindCardsForAction()
		//----------------------------------------------
		{
			// Both sides are cast to CardGroupAdd, and left products are collected before right
			// ones, so a match on the left wins.
			List<CardGroupMult> mults = new List<CardGroupMult>();
			((CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide).GetLGpMult(ref mults);
			((CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide).GetLGpMult(ref mults);
			
			foreach(CardGroupMult gp in mults)
			{
				// The card and this flag are reset for each product, so only its own cards count.
				m_CardFound = null;
				bool hasVar = false;
				// first have only true natural numbers
				bool ok = true;
				// For example, (-1 card)·x passes and stores the -1 card. 2·x fails because 2 is
				// not -1, x·y fails on the second string card, and any element with m_Positiv
				// false fails.
				foreach(var g in gp.m_LEqtGroupElt)
				{
					if(!g.m_Positiv) 
					{
						ok = false;
						break;
					}
					var c = g.m_Value;
					if(c is CardElementNumber)
					{
						if((c as CardElementNumber).m_Value != -1)
						{
							ok = false;
							break;
						}
						// Only the first -1 card of the product is kept.
						if(m_CardFound == null)
							m_CardFound = c;
					}
					else if(c is CardElementString)
					{
						if(!hasVar)
							hasVar = true;
						else
						{
							ok = false;
							break;
						}
					}
				}
				// A product with no string card is skipped even if all its numbers are -1.
				if(ok && hasVar)
				{
					// The search stops at the first matching product, leaving m_CardFound set for
					// the hand positions.
					return true;
				}
			}
			return false;
		}

		//----------------------------------------------
		protected override	Vector2 GetHandStartPos()
		//----------------------------------------------
		{
			return GetCardPos();
		}
		
		//----------------------------------------------
		private Vector2 GetCardPos()
		//----------------------------------------------
		{
			Vector2 cardSize	= m_CardFound.GetGlobalSize();
			// The point is shifted by half the card height along y, the same way as the deck card
			// in the turn tutorial.
			return (m_CardFound.GetGlobalPos() - new Vector2(0,cardSize.y/2));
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
		private	void StartPointAndMoveHand()
		//----------------------------------------------
		{
			m_State				= State.PointAndMove;
			
			m_TutoMoveHand			= new MthTuto2MoveHandAnim();
			// The start and target are both the found card, so the hand stays on it.
			SetMoveToCardParams(ref m_TutoMoveHand, GetHandStartPos(), GetCardPos());
			m_TutoMoveHand.StartAction();

			m_Type				= Type.InGameInfo;
		}

		//----------------------------------------------
		private	void StartDbleTapHand()
		//----------------------------------------------
		{
			// With no card found, the hint stops and the tutorial goes back to in-game mode.
			if(m_CardFound == null) { SetInGameMode(); return; }
			
			m_State				= State.DbleTap;
			m_TutoTapHand			= new MthTuto2ClickHandAnim();
			// A double tap is used here, not the single tap used for the deck card.
			SetDoubleTapParams(ref m_TutoTapHand, GetCardPos());
			m_TutoTapHand.StartAction();
		}
		
		//----------------------------------------------
		private	void StartFade()
		//----------------------------------------------
		{
			// The same guard as the double tap, so a missing card skips the fade.
			if(m_CardFound == null) { SetInGameMode(); return; }
			m_State				= State.FadeOut;
			m_TutoFadeHand			= new MthTuto2FadePointingAnim();
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos	= GetCardPos();
			m_TutoFadeHand.StartAction();
		}
		
		//----------------------------------------------
		protected override	void SetInGameMode()
		//----------------------------------------------
		{
			base.SetInGameMode();
			m_State				= State.InGame;
		}
		
		//----------------------------------------------
		protected override void AbortAll()
		//----------------------------------------------
		{
			// In Intro no child animation exists yet.
			if(m_State == State.Intro) return; // No pointing hand at all, nothing to abort
			
			// Abort End
			base.AbortAll();
			
			if(m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction();
			
			if(m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction();
				
			if(m_TutoTapHand != null)
				m_TutoTapHand.EndAction();

			m_State				= State.InGame;
		}

		//----------------------------------------------
		public override bool DoAction()
		//----------------------------------------------
		{
			// Base call
			if(!base.DoAction())
				return false;
			
			// Refreshing here means the InGame branch uses the most recent value when its delay
			// runs out.
			if(m_State != State.Intro)
				m_CanDoAction = ComputeCanDoAction();
			
			switch(m_State)
			{
				case State.Intro:
					if( UnityEngine.Time.time > m_StartTime + m_DelayIntro)
					{
						StartPointAndMoveHand();
					}
					break;
				case State.PointAndMove:
				//----------------
					if(!m_TutoMoveHand.DoAction())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						// This may switch straight to InGame when no card was found.
						StartDbleTapHand();
					}
					break;
				case State.DbleTap:
				//---------------
					if(!m_TutoTapHand.DoAction())
					{
						m_TutoTapHand.EndAction();
						m_TutoTapHand = null;
						StartFade();
					}
					break;
				case State.FadeOut:
				//-----------------
					if(!m_TutoFadeHand.DoAction())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						SetInGameMode();
					}
					break;
				case State.InGame:
				//-----------------
					// Delay before restarting the hand
					if( UnityEngine.Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						// Set next time for action
						m_StartTime = UnityEngine.Time.time;
						
						// Start action if possible
						if(m_CanDoAction)
						{
							// Uses the m_CanDoAction value refreshed at the top of this call.
							StartPointAndMoveHand();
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
			// Draws the base GUI, then only the child of the current state.
			base.OnGUI();

			switch(m_State)
			{
				case State.PointAndMove:
					m_TutoMoveHand.OnGUI();
					break;
				case State.DbleTap:
					m_TutoTapHand.OnGUI();
					break;
				case State.FadeOut:
					m_TutoFadeHand.OnGUI();
					break;
			}
			return true;
		}
			
	}
}
