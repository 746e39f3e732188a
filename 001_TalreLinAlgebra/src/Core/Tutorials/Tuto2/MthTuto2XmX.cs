/*
 * Runs the hint for cancelling a variable card against its opposite. On the side of the equation
 * that holds x, it finds the first string card that is neither the key card nor the zero card. It
 * then finds the first later string card with the opposite value. Next it points a hand at the
 * first card, drags that card's texture onto its opposite, and fades at the opposite's position,
 * repeating after a delay. GetHandStartPos computes m_CardOffset, and later steps reuse it, so it
 * must run before StartDraggingHand and StartFade. OnGUI aborts everything while no pair is
 * stored.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;

using System;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2XmX : MthTutoControl
	//--------------------------------------------------
	{
		//----------------------------------------------
		private enum State {Intro, PointAndMove, FadeIn, DragAndMove, FadeOut, InGame, PayAttention};
		//----------------------------------------------
		
		//----------------------------------------------
		private	State					m_State;
		/// <summary>
		/// The pointing move and the dragging move use separate instances, one after the other.
		/// </summary>
		private	MthTuto2MoveHandAnim	m_Tuto2MovePointingHand;
		private	MthTuto2MoveHandAnim	m_Tuto2MoveDraggingHand;
		private	MthTuto2FadePointingAnim 	m_Tuto2FadeHand;
		/// <summary>
		/// FindPair writes these only on success, so a failed search leaves the previous pair in
		/// place.
		/// </summary>
		private	CardElementString		m_CardPair;
		private	CardElementString		m_AntiCardPair;
		/// <summary>
		/// Half the card height along y. GetHandStartPos sets it, and all later hand positions
		/// subtract it.
		/// </summary>
		private Vector2					m_CardOffset;
		//----------------------------------------------
		
		//----------------------------------------------
		protected override	bool FindCardsForAction()
		//----------------------------------------------
		{
			return FindPair(ref m_CardPair, ref m_AntiCardPair);
		}

		//----------------------------------------------
		public	override 	void StartAction()
		//----------------------------------------------
		{
			// We must define the type of tutorial here, as the action is recomputed on several updates and could lead to type mismatch
			m_Type				= Type.InGameInfo;
			
			// Base call
			base.StartAction();

		}
		
		//----------------------------------------------
		protected override	Vector2 GetHandStartPos()
		//----------------------------------------------
		{
			// For example, size (80,120) gives an offset of (0,60), and position (200,300) then
			// gives (200,240).
			m_CardOffset				= new Vector2(0,(m_CardPair.GetGlobalSize()/2).y);
			return m_CardPair.GetGlobalPos() - m_CardOffset;
		}
		
		
		//----------------------------------------------
		public void StartFadeIn()
		//----------------------------------------------
		{
			m_StartTime			= UnityEngine.Time.time;
			m_State				= State.FadeIn;
			
			// Fades the pointing hand in from alpha 0 to 1 at the first card and resets
			// m_StartTime.
			m_Tuto2FadeHand				= new MthTuto2FadePointingAnim();
			m_Tuto2FadeHand.m_StartPos	= GetHandStartPos();
			m_Tuto2FadeHand.m_StartAlpha	= 0.0f;
			m_Tuto2FadeHand.m_EndAlpha	= 1.0f;
			m_Tuto2FadeHand.StartAction();
		}
		
		//----------------------------------------------
		private	bool IsAGoodCard(Card _Card)
		//----------------------------------------------
		{
			CardElementString card = _Card as CardElementString;
			if(card == null) return false;
			// Cards whose string equals the key or zero prototype are never chosen as the first
			// card.
			if(card.m_StrValue == CardPrototypeBank.m_CardKey.m_StrValue) return false;
			if(card.m_StrValue == CardPrototypeBank.m_CardZero.m_StrValue) return false;
			
			return true;
		}
		
		//----------------------------------------------
		private	bool FindPair(ref CardElementString _First, ref CardElementString _Second)
		//----------------------------------------------
		{
			CardGroupAdd gpLeftOrRight;
			// Only the side holding x is searched.
			if(LevelFunc.CardIsOnLeftBoard(LevelFunc.FindX()))
			{
				gpLeftOrRight	= (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
			}
			else
			{
				gpLeftOrRight	= (CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide;
			}
			
			int iFirst			= -1;
			for(int i = 0; i<gpLeftOrRight.m_LEqtGroupElt.Count; i++)
			{
				var card0 = gpLeftOrRight.m_LEqtGroupElt[i].m_Value as CardElementString;
				if(card0 == null) continue;
				
				if(IsAGoodCard(card0))
				{
					iFirst = i;
					break; // We take the first card we find
				}
			}
			if(iFirst == -1) return false;
			
			int iSecond			= -1;
			// The search starts after iFirst, so the opposite must come later in the list. For
			// example, [3, x, 2, -x] gives indices 1 and 3. Only the first good card is tried: if
			// it has no opposite after it, the result is false.
			for(int i = iFirst + 1; i<gpLeftOrRight.m_LEqtGroupElt.Count; i++)
			{
				var card1 = gpLeftOrRight.m_LEqtGroupElt[i].m_Value as CardElementString;
				if(card1 == null) continue;
				
				if(card1.IsOppositeValue(gpLeftOrRight.m_LEqtGroupElt[iFirst].m_Value))
				{
					iSecond = i;
					break; // We take the first card we find
				}
			}
			if(iSecond == -1) return false;
			
			// The refs are written only here, after both cards are found.
			_First 				= gpLeftOrRight.m_LEqtGroupElt[iFirst].m_Value as CardElementString;
			_Second 				= gpLeftOrRight.m_LEqtGroupElt[iSecond].m_Value as CardElementString;
			return true;
		}
		
		//----------------------------------------------
		private	void StartMoveHand()
		//----------------------------------------------
		{
			m_State				= State.PointAndMove;
			
			m_Tuto2MovePointingHand			= new MthTuto2MoveHandAnim();
			// The start and target are equal, so the pointing phase holds the hand on the first
			// card.
			SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), m_CardPair.GetGlobalPos() - m_CardOffset);
			m_Tuto2MovePointingHand.StartAction();

			m_Type				= Type.InGameInfo;
		}

		//----------------------------------------------
		private	void StartDraggingHand()
		//----------------------------------------------
		{
			m_State				= State.DragAndMove;
			
			m_Tuto2MoveDraggingHand	= new MthTuto2MoveHandAnim();

			// The dragging hand carries the first card's texture from the first card to its
			// opposite, with both points shifted by m_CardOffset.
			Texture2D tex 			= m_CardPair.m_Tex;
			
			SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, m_CardPair.GetGlobalPos() - m_CardOffset, m_AntiCardPair.GetGlobalPos() - m_CardOffset, tex, m_CardOffset);
			
			m_Tuto2MoveDraggingHand.StartAction();
		}
		
		//----------------------------------------------
		private	void StartFade()
		//----------------------------------------------
		{
			m_State				= State.FadeOut;
			m_Tuto2FadeHand				= new MthTuto2FadePointingAnim();
			m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
			// The fade runs at the opposite card, where the drag ended.
			m_Tuto2FadeHand.m_StartPos	= m_AntiCardPair.GetGlobalPos() - m_CardOffset;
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
		protected override void AbortAll()
		//----------------------------------------------
		{
			// In Intro no child animation exists yet.
			if(m_State == State.Intro) return; // No pointing hand at all, nothing to abort
			
			// Abort End
			base.AbortAll();
			
			if(m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			
			if(m_Tuto2MovePointingHand != null)
				m_Tuto2MovePointingHand.EndAction();
				
			if(m_Tuto2MoveDraggingHand != null)
				m_Tuto2MoveDraggingHand.EndAction();

			m_State				= State.InGame;
		}

		
		//----------------------------------------------
		public override bool DoAction()
		//----------------------------------------------
		{
			// Base call
			if(!base.DoAction())
				return false;

			switch(m_State)
			{
			case State.Intro:
				if( UnityEngine.Time.time > m_StartTime + m_DelayIntro)
				{
					StartMoveHand();
				}
				break;
			case State.PointAndMove:
				//----------------
				if(!m_Tuto2MovePointingHand.DoAction())
				{
					m_Tuto2MovePointingHand.EndAction();
					m_Tuto2MovePointingHand = null;
					// The pointing phase leads straight into the drag; no tap phase comes between
					// them.
					StartDraggingHand();
				}
				break;
			case State.DragAndMove:
				//-----------------
				if(!m_Tuto2MoveDraggingHand.DoAction())
				{
					m_Tuto2MoveDraggingHand.EndAction();
					m_Tuto2MoveDraggingHand = null;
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
			// With no pair stored, it aborts and returns false before drawing anything. In Intro,
			// AbortAll returns at once.
			if(m_CardPair == null)
			{
				AbortAll();
				return false;
			}
			base.OnGUI();
			
			switch(m_State)
			{
			case State.PointAndMove:
				m_Tuto2MovePointingHand.OnGUI();
				break;
			case State.DragAndMove:
				m_Tuto2MoveDraggingHand.OnGUI();
				break;
			// FadeIn and FadeOut share m_Tuto2FadeHand, so both draw it.
			case State.FadeIn:
			case State.FadeOut:
				m_Tuto2FadeHand.OnGUI();
				break;
			}
			return true;
		}
		
	}
}
