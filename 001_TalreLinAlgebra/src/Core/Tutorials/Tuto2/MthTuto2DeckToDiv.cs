/*
 * Guides the player by animating a hand that drags a deck card onto a board card, in one of two
 * sequences that ComputeSequenceState re-chooses each frame. While the board has no gauffre,
 * FindCardsDeckToDiv looks for an X card inside a multiplication group with no negative element.
 * It pairs that X card with a deck card whose string matches a positive string element found
 * beside an X card, and shows the gauffre texture next to the X card. Once gauffres exist, the
 * first deck card is dragged onto the first gauffre. DoAction steps the hand state machine from
 * Intro to InGame, and OnGUI draws the texture and the active hand.
 */
using TalreLin.Algebra.Core.Tutorials.Tuto2;
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Levels;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	public class MthTuto2DeckToDiv : MthTutoControl
	{
		enum State
		{
			Intro = 0,
			PointAndMove = 1,
			DragAndMove = 2,
			FadeOut = 3,
			InGame = 4,
		}
		
		enum SeqState
		{
			DeckToDiv = 0,
			DeckToGauffres = 1,
		}
		
		State m_State = State.InGame;
		
		SeqState m_SeqState = SeqState.DeckToDiv;
		
		MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
		MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
		
		MthTuto2FadePointingAnim m_Tuto2FadeHand;
		Card m_BoardCardFound = null;
		Card m_DeckCardFound = null;
		Vector2 m_CardOffset = Vector2.zero;
		ActionStandard.ActionShowTexture m_ShowTex;
		Texture2D m_TexGauffre;
		List<Card> m_LGauffres = new List<Card>();
		
		CardGroupMult m_XCardGpMult;
		
		public MthTuto2DeckToDiv() : base()
		{
			// Loaded once per instance and shown beside the board card during the DeckToDiv
			// sequence.
			m_TexGauffre = Resources.Load("Images/Fx/gauffre") as Texture2D;
		}
		
		bool ComputeSequenceState()
		{
			// Refreshes m_LGauffres as a side effect, which FindCardsDeckToGauffres reads. Returns
			// true only when the sequence changed, e.g. the first gauffre appearing moves
			// DeckToDiv to DeckToGauffres.
			var oldSeq = m_SeqState;
			
			m_LGauffres = LevelFunc.FindAllGauffres();
			if (m_LGauffres.Count != 0)
				m_SeqState = SeqState.DeckToGauffres;
			else
				m_SeqState = SeqState.DeckToDiv;
			
			if (oldSeq != m_SeqState)
				return true;
			
			return false;
		}
		
		protected override Vector2 GetHandStartPos()
		{
			return GetCardPosStart();
		}
		
		bool FindCardsDeckToDiv()
		{
			List<Card> lCardBoard = new List<Card>();
			lCardBoard = LevelFunc.FindAllX();
			CardElementString firstFoundBoardCard = null;
			m_BoardCardFound = null;
			m_DeckCardFound = null;
			if (lCardBoard.Count > 0)
			{
				foreach (var xCard in lCardBoard)
				{
					if ((xCard.parent) is CardGroupMult)
					{
						// Any non-positive element marks the group as already dividing, and such a
						// group is skipped.
						bool isDiv = false;
						var xCardGpMult = (xCard.parent) as CardGroupMult;
						foreach (var xEqt in xCardGpMult.m_LEqtGroupElt)
						{
							if (!xEqt.m_Positiv)
								isDiv = true;
							// Keeps the first positive string element that is not the X card
							// itself; the deck card must match its string.
							if (firstFoundBoardCard == null && xEqt.m_Positiv && xEqt.m_Value != xCard && xEqt.m_Value is CardElementString)
								firstFoundBoardCard = (xEqt.m_Value as CardElementString);
						}
						if (firstFoundBoardCard != null && !isDiv)
						{
							m_BoardCardFound = xCard;
							m_XCardGpMult = xCardGpMult;
							// The first qualifying X card wins, and its group is kept for
							// CheckMultDone.
							break;
						}
					}
				}
			}
			if (m_BoardCardFound == null)
				return false;
			var lCardDeck = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			foreach (var xDeckCard in lCardDeck)
			{
				var xDeckCardString = (xDeckCard as CardElementString);
				// Non-string deck cards are skipped, and the first card with an equal string value
				// is chosen.
				if (xDeckCardString != null && xDeckCardString.m_StrValue == firstFoundBoardCard.m_StrValue)
				{
					m_DeckCardFound = xDeckCard;
					break;
				}
			}
			if (m_DeckCardFound != null && m_BoardCardFound != null)
			{
				// The texture is created only once and lasts float.MaxValue, so only DoAction
				// moves it and ends it.
				if (m_ShowTex == null)
					m_ShowTex = new ActionStandard.ActionShowTexture(GetGauffrePos(), m_BoardCardFound.m_ZG2, m_TexGauffre, float.MaxValue);
				return true;
			}
			return false;
		}
		
		bool IsBoardCardGauffre()
		{
			CardElementString cardString = (m_BoardCardFound as CardElementString);
			if (cardString != null && cardString.IsGauffre())
				return true;
			return false;
		}
		
		bool FindCardsDeckToGauffres()
		{
			m_BoardCardFound = null;
			m_DeckCardFound = null;
			// Uses the first gauffre and the first deck card; if either list is empty, no hint is
			// given.
			if (m_LGauffres.Count > 0)
				m_BoardCardFound = m_LGauffres[0];
			var lDeckCards = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			if (lDeckCards.Count > 0)
				m_DeckCardFound = lDeckCards[0];
			
			return m_BoardCardFound != null && m_DeckCardFound != null;
		}
		
		protected override bool FindCardsForAction()
		{
			switch (m_SeqState)
			{
				case SeqState.DeckToDiv:
					return FindCardsDeckToDiv();
				case SeqState.DeckToGauffres:
					return FindCardsDeckToGauffres();
			}
			return false;
		}
		
		Vector2 GetCardPosStart()
		{
			Vector2 size = m_DeckCardFound.GetGlobalSize();
			m_CardOffset = new Vector2(0, size.y / 2);
			return (m_DeckCardFound.GetGlobalPos() - m_CardOffset);
		}
		
		Vector2 GetCardPosEnd()
		{
			Vector2 size = m_BoardCardFound.GetGlobalSize();
			// DeckToDiv shifts half the width down in x and adds half the height in y; the gauffre
			// case subtracts half the height. E.g. a board card at (400,300) of size (80,120)
			// gives (360,360) for DeckToDiv and (400,240) for gauffres.
			if (m_SeqState == SeqState.DeckToDiv)
				return (m_BoardCardFound.GetGlobalPos() - new Vector2(size.x / 2, -size.y / 2));
			else
				return (m_BoardCardFound.GetGlobalPos() - new Vector2(0, size.y / 2));
		}
		
		Vector2 GetGauffrePos()
		{
			Vector2 size = m_BoardCardFound.GetGlobalSize();
			// E.g. a board card at (400,300) of size (80,120) puts the texture at (352,420).
			return (m_BoardCardFound.GetGlobalPos() + new Vector2(-size.x * 0.6f, size.y));
		}
		
		public override void StartAction()
		{
			base.StartAction();
			
			if (m_CanDoAction == true)
				m_State = State.Intro;
			else
			{
				m_State = State.InGame;
			}
		}
		
		void StartPointAndMoveHand()
		{
			// The board is rechecked because it may have changed during the intro delay; with
			// nothing to show, the state falls back to InGame.
			m_CanDoAction = ComputeCanDoAction();
			if (!m_CanDoAction)
			{
				m_State = State.InGame;
				return;
			}
			
			m_State = State.PointAndMove;
			m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
			
			SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
			m_Tuto2MovePointingHand.StartAction();
			
			m_Type = Type.InGameInfo;
		}
		
		void StartDraggingHand()
		{
			m_State = State.DragAndMove;
			m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
			// GetCardPosStart is called again, which refreshes m_CardOffset before it goes into
			// the drag params.
			SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_DeckCardFound.m_Tex, m_CardOffset);
			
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
		
		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			
			m_State = State.InGame;
		}
		
		protected override void AbortAll()
		{
			if (m_State == State.Intro)
				return;
			
			base.AbortAll();
			
			// m_ShowTex is left running here; only DoAction ends it.
			if (m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			if (m_Tuto2MovePointingHand != null)
				m_Tuto2MovePointingHand.EndAction();
			if (m_Tuto2MoveDraggingHand != null)
				m_Tuto2MoveDraggingHand.EndAction();
			
			
			m_State = State.InGame;
		}
		
		bool CheckMultDone()
		{
			// Three elements in the chosen group are taken as the deck card having been added to
			// it.
			if (m_XCardGpMult != null && m_XCardGpMult.m_LEqtGroupElt.Count == 3)
				return true;
			return false;
		}
		
		public override bool DoAction()
		{
			if (!base.DoAction())
				return false;
			
			if (m_ShowTex != null)
			{
				// The texture is removed when there is no target, when the group is complete, or
				// when the target is itself a gauffre; otherwise its target is moved to follow the
				// board card each frame.
				if (m_BoardCardFound == null || CheckMultDone() || IsBoardCardGauffre())
				{
					m_ShowTex.EndAction();
					m_ShowTex = null;
				}
				else
				{
					m_ShowTex.m_LPosTarget[0] = new PosTarget(GetGauffrePos(), 0.0f, 1.0f);
					m_ShowTex.DoAction();
				}
			}
			
			switch (m_State)
			{
				case State.Intro:
					if (Time.time > m_StartTime + m_DelayIntro)
					{
						StartPointAndMoveHand();
					}
					break;
				case State.PointAndMove:
					if (!m_Tuto2MovePointingHand.DoAction())
					{
						m_Tuto2MovePointingHand.EndAction();
						m_Tuto2MovePointingHand = null;
						StartDraggingHand();
					}
					break;
				case State.DragAndMove:
					if (!m_Tuto2MoveDraggingHand.DoAction())
					{
						m_Tuto2MoveDraggingHand.EndAction();
						m_Tuto2MoveDraggingHand = null;
						StartFade();
					}
					break;
				case State.FadeOut:
					if (!m_Tuto2FadeHand.DoAction())
					{
						m_Tuto2FadeHand.EndAction();
						m_Tuto2FadeHand = null;
						
						SetInGameMode();
					}
					break;
				case State.InGame:
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						// After each delay the timer restarts, and the hint replays while cards
						// are still found.
						m_CanDoAction = ComputeCanDoAction();
						
						if (m_CanDoAction)
						{
							StartPointAndMoveHand();
						}
					}
					break;
			}
			// A change of sequence shortens the wait before the next hint to 0.5 s.
			if (ComputeSequenceState() == true)
			{
				m_DelayBeforeNextAction = 0.5f;
			}
			return true;
		}
		
		public override bool OnGUI()
		{
			base.OnGUI();
			
			// The texture is drawn whatever the hand state.
			if (m_ShowTex != null)
			{
				m_ShowTex.OnGUI();
			}
			switch (m_State)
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
