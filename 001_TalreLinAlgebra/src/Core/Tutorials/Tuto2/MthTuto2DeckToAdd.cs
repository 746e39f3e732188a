/*
 * Guides the player by animating a hand that points at the first card of the deck and drags it to
 * a fixed screen position, repeating until a card has been detected on both sides of the equation.
 * DoAction steps a state machine from Intro through PointAndMove, DragAndMove and FadeOut to
 * InGame, where a timer restarts the hint. After the switch, CheckCards runs each frame: it first
 * finds which side received a card, then watches only the other side. OnGUI draws whichever
 * animation belongs to the current state.
 */
using TalreLin.Algebra.Core.Tutorials.Tuto2;
using System;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	public class MthTuto2DeckToAdd : MthTutoControl
	{
		enum State
		{
			Intro = 0,
			FadeIn = 1,
			PointAndMove = 2,
			DragAndMove = 3,
			FadeOut = 4,
			InGame = 5,
		}
		
		enum SequenceState
		{
			FirstSide = 0,
			SecondSide = 1,
		}
		
		/// <summary>
		/// Used only as the match value passed to CountCard when checking whether a side already
		/// holds one such card.
		/// </summary>
		CardElementNumber m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);
		bool m_FirstCardLeftOK = false;
		bool m_FirstCardRightOK = false;
		bool m_SecondCardOK = false;
		/// <summary>
		/// Right-side element count taken in StartAction; a count of this plus one means a card has
		/// been added on the right.
		/// </summary>
		int m_NbCardsRight = 0;
		
		State m_State = State.InGame;
		SequenceState m_SeqState = SequenceState.FirstSide;
		
		MthTuto2FadePointingAnim m_Tuto2FadeHand;
		MthTuto2MoveHandAnim m_Tuto2MoveHand;
		
		Card m_DraggedCard = null;
		Vector2 m_CardOffset = Vector2.zero;
		
		Vector2 m_DragPos_1 = new Vector2(340.0f,320.0f);
		Vector2 m_DragPos_2 = new Vector2(720.0f,380.0f);
		public MthTuto2DeckToAdd()
			: base()
		{
		}
		
		protected override Vector2 GetHandStartPos()
		{
			return GetDeckCardPos();
		}
		
		protected override bool FindCardsForAction()
		{
			// No hint is offered when the deck is empty or once the second card is detected,
			// because both sides are then done.
			if (LevelController.instance.m_CardGroupDeck.GetLCardDeck().Count == 0 || m_SecondCardOK)
				return false;
			
			return true;
		}
		
		Vector2 GetCardPosEnd()
		{
			
			// Target 2 is used only after the first card went left and the sequence has moved to
			// its second side; a first card on the right keeps target 1.
			if (!m_FirstCardLeftOK || m_SeqState == SequenceState.FirstSide)
				return m_DragPos_1;
			else
				return m_DragPos_2;
		}
		
		Vector2 GetDeckCardPos()
		{
			// Needs m_DraggedCard, which StartPointAndMoveHand sets. Side effect: m_CardOffset
			// becomes half the card height and is later passed to the drag params. E.g. a card at
			// (500,600) of size (80,120) gives offset (0,60) and returns (500,540).
			Vector2 size = m_DraggedCard.GetGlobalSize();
			m_CardOffset = new Vector2(0, size.y / 2);
			return (m_DraggedCard.GetGlobalPos() - m_CardOffset);
		}
		
		public override void StartAction()
		{
			base.StartAction();
			
			if (m_CanDoAction)
				m_State = State.Intro;
			else
				m_State = State.InGame;
			
			// Baseline for DetectFirstCard and DetectSecondCardRight, taken before any card has
			// been dropped.
			m_NbCardsRight = (LevelController.instance.GetEqtLine().m_RightSide  as CardGroupAdd).m_LEqtGroupElt.Count;
		}
		
		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;
			m_Tuto2MoveHand = new MthTuto2MoveHandAnim();
			
			var lDeck = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			m_DraggedCard = lDeck[0];
			// Start and target are the same point here, since GetHandStartPos also returns
			// GetDeckCardPos.
			SetMoveToCardParams(ref m_Tuto2MoveHand, GetHandStartPos(), GetDeckCardPos());
			
			m_Tuto2MoveHand.StartAction();
			m_Type = Type.InGameInfo;
		}
		
		void StartDraggingHand()
		{
			m_State = State.DragAndMove;
			m_Tuto2MoveHand = new MthTuto2MoveHandAnim();
			SetDragAndDropParams(ref m_Tuto2MoveHand, GetDeckCardPos(), GetCardPosEnd(), m_DraggedCard.m_Tex, m_CardOffset);
			
			
			m_Tuto2MoveHand.StartAction();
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
		
		public void DetectFirstCard()
		{
			var side = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
			int nbCards = 0;
			// The counter is passed by ref, so it is zeroed before each side is counted.
			side.CountCard(ref nbCards, m_CardZero, false);
			// The left side counts as done on exactly one zero card or once its group has 3
			// elements; the right side uses the baseline plus one instead.
			if (nbCards == 1 || side.m_LEqtGroupElt.Count == 3)
				m_FirstCardLeftOK = true;
			
			side = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
			nbCards = 0;
			side.CountCard(ref nbCards, m_CardZero, false);
			if (nbCards == 1 || side.m_LEqtGroupElt.Count == m_NbCardsRight + 1)
				m_FirstCardRightOK = true;
		}
		
		public void DetectSecondCardRight()
		{
			var side = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
			int nbCards = 0;
			side.CountCard(ref nbCards, m_CardZero, false);
			if (nbCards == 1 || side.m_LEqtGroupElt.Count == m_NbCardsRight + 1)
				m_SecondCardOK = true;
		}
		
		public void DetectSecondCardLeft()
		{
			var side = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
			int nbCards = 0;
			side.CountCard(ref nbCards, m_CardZero, false);
			if (nbCards == 1 || side.m_LEqtGroupElt.Count == 3)
				m_SecondCardOK = true;
		}
		
		protected override void AbortAll()
		{
			// During Intro nothing is cancelled, base.AbortAll is skipped, and the state stays
			// Intro.
			if (m_State == State.Intro)
				return;
			
			base.AbortAll();
			
			if (m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			if (m_Tuto2MoveHand != null)
				m_Tuto2MoveHand.EndAction();
			
			
			m_State = State.InGame;
		}
		
		public override bool DoAction()
		{
			if (!base.DoAction())
				return false;
			
			switch (m_State)
			{
				case State.Intro:
					if (Time.time > m_StartTime + m_DelayIntro)
					{
						StartPointAndMoveHand();
					}
					
					break;
				case State.PointAndMove:
					if (!m_Tuto2MoveHand.DoAction())
					{
						m_Tuto2MoveHand.EndAction();
						m_Tuto2MoveHand = null;
						StartDraggingHand();
					}
					break;
				case State.DragAndMove:
					if (!m_Tuto2MoveHand.DoAction())
					{
						m_Tuto2MoveHand.EndAction();
						m_Tuto2MoveHand = null;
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
					// Each hint cycle restarts the timer and sets the next delay to 2 s; the 0.5 s
					// that CheckCards sets only shortens the wait already pending.
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						m_DelayBeforeNextAction = 2.0f;
						// Once either first card is in, GetCardPosEnd can switch to the second
						// drop target.
						if (m_FirstCardLeftOK || m_FirstCardRightOK)
							m_SeqState = SequenceState.SecondSide;
						if (m_CanDoAction)
						{
							StartPointAndMoveHand();
						}
					}
					break;
			}
			
			// Detection runs every frame whatever the state, but only when base.DoAction let the
			// frame through.
			CheckCards();
			return true;
		}
		
		void CheckCards()
		{
			if (!m_FirstCardLeftOK && !m_FirstCardRightOK)
			{
				DetectFirstCard();
				if (m_FirstCardLeftOK)
				{
					// A card landing on the left brings the next hint sooner.
					m_DelayBeforeNextAction = 0.5f;
				}
			}
			else
			{
				if (!m_SecondCardOK)
				{
					if (m_FirstCardLeftOK)
						DetectSecondCardRight();
					else
						DetectSecondCardLeft();
				}
			}
			
			
		}
		
		public override bool OnGUI()
		{
			base.OnGUI();
			// Intro and InGame draw nothing extra here.
			switch (m_State)
			{
				case State.PointAndMove:
					m_Tuto2MoveHand.OnGUI();
					break;
				case State.DragAndMove:
					m_Tuto2MoveHand.OnGUI();
					break;
				case State.FadeOut:
					m_Tuto2FadeHand.OnGUI();
					break;
			}
			
			return true;
		}
	}
}
