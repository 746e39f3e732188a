/*
 * Shows a hand dragging a card into a bubble bracket, in two phases chosen by whether any bubble
 * bracket exists yet. In DeckToBubble, once at least two x cards sit in product groups, the first
 * deck card is dragged onto the product group of the first x. In MoveToBubble, the product group
 * of an x outside the bubble is dragged into the first bubble. DoAction runs Intro, PointAndMove,
 * DragAndMove, FadeOut and InGame in that order, and InGame re-chooses the phase before each new
 * attempt; the first time a bubble appears, the wait before the next attempt drops to 0.5 seconds
 * for one cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2 {
	public class MthTutoDeckToBubble : MthTutoControl {

		enum State {
			Intro,
			PointAndMove,
			DragAndMove,
			FadeOut,
			InGame,
		};

		State	m_State;

		/// <summary>
		/// Phase of the lesson; set only by ComputeSequenceState, so it starts as DeckToBubble.
		/// </summary>
		enum SeqState
		{
			DeckToBubble =0,
			MoveToBubble,
		};

		SeqState m_SeqState;

		MthTuto2MoveHandAnim 	m_Tuto2MovePointingHand;
		MthTuto2MoveHandAnim 	m_Tuto2MoveDraggingHand;
		MthTuto2FadePointingAnim m_Tuto2FadeHand;

		Card m_FirstGroupFound;
		Card m_SecondGroupFound;
		Card m_StartCardFound;
		Card m_DestCardFound;

        private List<Card> m_LBubbles = new List<Card>();
		/// <summary>
		/// Grab offset written by GetCardPosStart and passed to the drag animation.
		/// </summary>
		Vector2 m_CardOffset;
		Texture2D m_CardTex;
		/// <summary>
		/// The inherited delay captured at construction, restored after each InGame wait has
		/// elapsed.
		/// </summary>
		float		m_defaultDelayValue;
		/// <summary>
		/// Makes the short wait after the first bubble appears apply only once.
		/// </summary>
		bool		m_FirstTimeSecondPartDone;
		
		public MthTutoDeckToBubble()
		{
			m_FirstGroupFound = null;
			m_SecondGroupFound = null;
			m_defaultDelayValue = m_DelayBeforeNextAction;
		}

		protected override void SetRules (bool _enabled)
		{
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("ChangeSide", _enabled);
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("DeckToAdd", _enabled);
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("DeckToMult", _enabled);
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("DeckToDiv", _enabled);
		}

		void ComputeSequenceState()
		{
			// Refreshes the list that FindCardsMoveToBubble indexes; MoveToBubble is chosen only
			// when this list is non-empty, which keeps m_LBubbles[0] valid there.
			m_LBubbles = Levels.LevelFunc.FindAllBubbleBrackets ();

			if ( m_LBubbles.Count == 0)
				m_SeqState = SeqState.DeckToBubble;
			else
				m_SeqState = SeqState.MoveToBubble;
		}

		bool FindCardsDeckToBubble()
		{
			var lstXFound = Levels.LevelFunc.FindAllX ();
			m_DestCardFound = m_FirstGroupFound = m_SecondGroupFound = null;

			if ( lstXFound.Count > 0 )
			{
				// Takes the parents of the first two x cards that sit in product groups and keeps
				// the first one's texture for later drags; the search stops at the second.
				foreach( var xCard in lstXFound )
				{
                    if ( xCard.parent is CardGroupMult ) 
					{	
						if ( m_FirstGroupFound == null)
						{
                            m_FirstGroupFound = xCard.parent;
							m_CardTex = xCard.m_Tex;
						}
						else if( m_SecondGroupFound == null)
						{
                            m_SecondGroupFound = xCard.parent;
							break;
						}
					}
				}
			}

			if ( m_FirstGroupFound == null || m_SecondGroupFound == null )
			{
				return false;
			}

			// The first group is the drop target for the deck card.
			m_DestCardFound = m_FirstGroupFound;

			//find deck source 1
			lstXFound = Levels.LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			// Takes the first deck card, or none when the deck is empty.
			m_StartCardFound = lstXFound.Count > 0 ? lstXFound[0] : null;

			if ( m_StartCardFound != null)
				return true;
			else
				return false;
        }

        bool FindCardsMoveToBubble()
        {
            // No hint once the first bubble already holds more than one element.
            if ((m_LBubbles[0] as CardGroupAdd).m_LEqtGroupElt.Count > 1) {
                return false;
            }

            List<Card> lstXFound = Levels.LevelFunc.FindAllX();

            if (lstXFound.Count < 2)
                return false;

            // Only the first two x cards are compared; they must be on the same side.
            if (!Levels.LevelFunc.CardsAreOnSameSide(lstXFound[0], lstXFound[1]))
                return false;
            
            m_StartCardFound = null;
            // The loop keeps overwriting, so the parent of the last x outside a bubble becomes the
            // dragged card.
            foreach( var xCard in lstXFound )
            {
                if (!Levels.LevelFunc.IsCardInBubble(xCard))
                    m_StartCardFound = xCard.parent;
            }
            m_DestCardFound = m_LBubbles[0];

            return m_DestCardFound != null && m_StartCardFound != null;
        }

        protected override bool FindCardsForAction()
        {
            switch( m_SeqState )
            {
                case SeqState.DeckToBubble:
                    return FindCardsDeckToBubble();
                case SeqState.MoveToBubble:
                    return FindCardsMoveToBubble();
            }
            return false;
        }

		Vector2 GetCardPosStart()
		{
			var size = m_StartCardFound.GetGlobalSize();
			// Deck cards are grabbed half their height off, so a card 100 high gives (0, 50); in
			// MoveToBubble the grab point is the position itself. The offset is stored because the
			// drag setup reads it.
			if ( m_SeqState == SeqState.DeckToBubble )
				m_CardOffset = new Vector2( 0, size.y / 2f);
			else
				m_CardOffset = Vector2.zero;

			return m_StartCardFound.GetGlobalPos() - m_CardOffset;
		}

		Vector2 GetCardPosEnd()
		{
			Vector2 size = m_DestCardFound.GetGlobalSize();

			// Deck phase adds (width / 4, -height / 2) to the target position, bubble phase adds
			// (width / 4, height / 4): a 120 by 80 target gives (30, -40) or (30, 20).
			if ( m_SeqState == SeqState.DeckToBubble )
				return m_DestCardFound.GetGlobalPos() + new Vector2( size.x / 4f, -size.y / 2f);
			else
				return m_DestCardFound.GetGlobalPos() + new Vector2( size.x / 4f, size.y / 4f);
		}

		protected override Vector2 GetHandStartPos ()
		{
			// Start and end of the pointing move are the same point, so the hand appears on the
			// grabbed card.
			return GetCardPosStart();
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
			// Re-checks the action right before animating and falls back to InGame when no valid
			// cards are found.
			m_CanDoAction = ComputeCanDoAction();
			if ( !m_CanDoAction )
			{
				m_State = State.InGame;
				return;
			}

			m_State = State.PointAndMove;
			m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
			SetMoveToCardParams( ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart() );
			m_Tuto2MovePointingHand.StartAction();
			m_Type = MthTutoBase.Type.InGameInfo;
		}

		void StartDraggingHand()
		{
			m_CanDoAction = ComputeCanDoAction();
			if ( !m_CanDoAction )
			{
				m_State = State.InGame;
				return;
			}

			m_State = State.DragAndMove;
			m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();

			// The deck phase drags the deck card's own texture; the bubble phase reuses the x
			// texture last stored by FindCardsDeckToBubble.
			var texxx = m_CardTex;
			if ( m_SeqState == SeqState.DeckToBubble )
				texxx = m_StartCardFound.m_Tex;

			// GetCardPosStart runs before m_CardOffset is read, as C# evaluates arguments left to
			// right, so the offset matches this start point.
			SetDragAndDropParams( ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), texxx, m_CardOffset );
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
			if ( m_State == State.Intro )
			{
				return;
			}

			base.AbortAll ();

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
					ComputeSequenceState();
					m_StartTime = Time.time;
					if ( m_CanDoAction )
					{
						StartPointAndMoveHand();
					}
                    // A shortened wait lasts one cycle, because the default is restored here after
                    // it elapses.
                    m_DelayBeforeNextAction = m_defaultDelayValue;
				}
				break;
			}


			// Checked on every call: when a bubble first exists, the next InGame wait shortens to
			// 0.5 seconds.
			if ( Levels.LevelFunc.FindAllBubbleBrackets().Count > 0 && !m_FirstTimeSecondPartDone)
			{
				m_FirstTimeSecondPartDone = true;
				m_DelayBeforeNextAction = 0.5f;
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
