/*
 * Guides the player through building a card with the create-card tool by animating a pointing
 * hand. FindCardsForAction picks a product group whose second and third elements are negative
 * simple cards. ComputeSequenceState reads the tool state to decide whether the hand points at the
 * tool, at one of those two cards, or back at the tool to confirm. DoAction moves the hand through
 * Intro, MoveToPos, TapAtPos, FadeHand and InGame, adding a second move and tap when the first
 * card is still unselected, and OnGUI draws only the current animation.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2 {
	public class MthTutoCreateCard2 : MthTutoControl {

		/// <summary>
		/// Phase of the hand animation; DoAction advances it at most one step per call.
		/// </summary>
		enum State {
			Intro,
			MoveToPos,
			TapAtPos,
			FadeHand,
			InGame,
		};

		State	m_State;
		/// <summary>
		/// Step of the tool workflow the hint shows, derived from the tool state by
		/// ComputeSequenceState.
		/// </summary>
		enum SequenceState {
			ActivateTool = 0,
			TapTwoCards,
			ValidateSelection,
		};
		SequenceState	m_SeqState;

		MthTuto2MoveHandAnim 	m_Tuto2MovePointingHand;
		MthTuto2ClickHandAnim   m_Tuto2TapHand;
		MthTuto2FadePointingAnim m_Tuto2FadeHand;

		Card m_Card1Found;
		Card m_Card2Found;
		Vector2 m_ToolPos;

		Rules.Tool.RlToolCreateCard	m_CreateCardTool;
		/// <summary>
		/// Set once the hand has tapped the first card during TapTwoCards, so the next move and tap
		/// go to the second card; cleared after the fade and on entering TapTwoCards.
		/// </summary>
		bool					m_IsFirstCardTapped;

		public MthTutoCreateCard2()
		{
			// Requires the current scene to register a tool of this type under this name, since
			// its m_Where rectangle is read right after.
			m_CreateCardTool = Menus.Levels.ScPlayBase.m_CurrentScene.levelController.ruleManager.m_ToolMgr.GetTool ("RlToolCreateCard") as Rules.Tool.RlToolCreateCard;
			var rect = m_CreateCardTool.m_Where;
			// The hand target for the tool is the rectangle corner shifted by (-10, -40): a
			// rectangle at (200, 300) gives (190, 260).
			m_ToolPos = new Vector2( rect.x - 10, rect.y - 40 );
			
			m_SeqState = SequenceState.ActivateTool;
		}

		protected override void SetRules (bool _enabled)
		{
			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("ChangeSide", _enabled);

			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("TurnInMult", _enabled);

			Rules.RlRuleMgr.m_Inst.SetRuleAttribute ("DeckToBubble", _enabled);
		}

        protected override bool FindCardsForAction()
        {
            // No hint while the deck holds more than one element.
            if (Levels.LevelController.instance.m_CardGroupDeck.m_LEqtGroupElt.Count > 1 )
				return false;
			var lstCardGp = new System.Collections.Generic.List< CardGroupMult >();
            Levels.LevelController.instance.GetEqtLine().m_LeftSide.GetLGpMult(ref lstCardGp);
            Levels.LevelController.instance.GetEqtLine().m_RightSide.GetLGpMult(ref lstCardGp);

			// Takes the first group, left side before right, with exactly three elements where the
			// first is positive and the other two are negative and not complex; those two become
			// the cards to tap.
			foreach ( var gp in lstCardGp )
			{
				if ( gp.m_LEqtGroupElt.Count == 3 &&
					gp.m_LEqtGroupElt[0].m_Positiv &&
					!gp.m_LEqtGroupElt[1].m_Positiv  && 
					!gp.m_LEqtGroupElt[2].m_Positiv &&
					!(gp.m_LEqtGroupElt[1].m_Value is CardElementComplex) &&
					!(gp.m_LEqtGroupElt[2].m_Value is CardElementComplex) )
				{
					m_Card1Found = gp.m_LEqtGroupElt[1].m_Value;
					m_Card2Found = gp.m_LEqtGroupElt[2].m_Value;
					return true;
				}
			}

			return false;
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

		Vector2 GetTapHandPos()
		{
			switch (m_SeqState)
			{
				case SequenceState.ActivateTool:
					return m_ToolPos;
				case SequenceState.TapTwoCards:
					return GetTapCardPos();
				case SequenceState.ValidateSelection:
					return m_ToolPos;
			}

			return m_ToolPos;
		}

		Vector2 GetTapCardPos()
		{
			// Card 1 is the target unless the tool already holds exactly card 1 or the first tap
			// was shown, in which case the hand goes to card 2.
			Card cardToGo = m_Card1Found;

			var rule = m_CreateCardTool.m_RuleCreateCard;
			if( rule.m_LCard.Count == 1 && rule.m_LCard[0] == m_Card1Found)
				cardToGo = m_Card2Found;
			else if ( m_IsFirstCardTapped )
				cardToGo = m_Card2Found;

			var size = cardToGo.GetGlobalSize();
			// Subtracts a third of the card's width and height from its global position: a 90 by
			// 120 card gives an offset of (30, 40).
			return cardToGo.GetGlobalPos() - new Vector2( size.x * 0.333f, size.y * 0.333f );
		}

		void ComputeSequenceState()
		{
			// Whenever the tool is not the current one, the workflow restarts at ActivateTool,
			// whatever step it had reached.
			if (!IsCreateCardToolActive())
			{
				m_SeqState = SequenceState.ActivateTool;
				return;
			}

			var currentState = m_SeqState;

			switch (m_SeqState)
			{
				// Reaching this case means the tool is active, so the hint moves on to tapping and
				// forgets any earlier first tap.
				case SequenceState.ActivateTool:
					if ( IsCreateCardToolActive() )
					{
						currentState = SequenceState.TapTwoCards;
						m_IsFirstCardTapped = false;
					}
					break;
				case SequenceState.TapTwoCards:
					if (m_CreateCardTool.m_RuleCreateCard.m_LCard.Count == 2)
					{
						currentState = SequenceState.ValidateSelection;
					}
					break;
				// Falls back to tapping if the selection no longer has two cards, and returns to
				// ActivateTool once the rule reports a built complex card.
				case SequenceState.ValidateSelection:
					if (m_CreateCardTool.m_RuleCreateCard.m_LCard.Count != 2)
					{
						currentState = SequenceState.TapTwoCards;
					}
					else if ( m_CreateCardTool.m_RuleCreateCard.GetCardCpx() != null)
					{
						currentState = SequenceState.ActivateTool;
					}
					break;
			}

			// A step change shortens m_DelayIntro to 0.5 seconds; otherwise it is set to 2
			// seconds.
			if (m_SeqState != currentState)
			{
				m_SeqState = currentState;
				m_DelayIntro = 0.5f;
			}
			else
				m_DelayIntro = 2.0f;
		}

		protected override Vector2 GetHandStartPos ()
		{
			switch( m_SeqState )
            {
                case SequenceState.ActivateTool:
                    return m_ToolPos;
                case SequenceState.TapTwoCards:
					// Starts at card 2 once any card is selected. For the second move in one cycle
					// nothing is selected yet, so the hand travels from card 1 to card 2, the
					// target given by GetTapCardPos.
					var cardToGo = m_Card1Found;
					if ( GetNbCardsSelected() > 0)
                        cardToGo = m_Card2Found;
					var size = cardToGo.GetGlobalSize();
					return cardToGo.GetGlobalPos() - new Vector2( size.x * 0.333f, size.y * 0.333f );
				case SequenceState.ValidateSelection:
					return m_ToolPos;
			}

			return m_ToolPos;
		}

		void StartMoveToPos()
		{
			m_State = State.MoveToPos;
			m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
			// For ActivateTool and ValidateSelection, start and end are both m_ToolPos.
			SetMoveToCardParams( ref m_Tuto2MovePointingHand, GetHandStartPos(), GetTapHandPos() );
			m_Tuto2MovePointingHand.StartAction();
			m_Type = MthTutoBase.Type.InGameInfo;
		}

		void StartTappingAtPos()
		{
			m_State = State.TapAtPos;
			m_Tuto2TapHand = new MthTuto2ClickHandAnim();
			SetSimpleTapParams( ref m_Tuto2TapHand, GetTapHandPos() );
			m_Tuto2TapHand.StartAction();
		}

		void StartFade()
		{
			m_State = State.FadeHand;
			m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
			m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_Tuto2FadeHand.m_StartPos = GetTapHandPos();
			m_Tuto2FadeHand.StartAction();
		}

		bool IsCreateCardToolActive()
		{
			return Menus.Levels.ScPlayBase.m_CurrentScene.levelController.ruleManager.m_ToolMgr.m_CurrentTool == m_CreateCardTool;
		}

		int GetNbCardsSelected()
		{
			return m_CreateCardTool.m_RuleCreateCard.m_LCard.Count;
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

			// Ends whichever animations are still held; completed ones were already nulled by
			// DoAction.
			if ( m_Tuto2FadeHand != null)
				m_Tuto2FadeHand.EndAction();
			if ( m_Tuto2MovePointingHand != null)
				m_Tuto2MovePointingHand.EndAction();
			if ( m_Tuto2TapHand != null)
				m_Tuto2TapHand.EndAction();
			m_State = State.InGame;
		}

		public override bool DoAction ()
		{
			if ( !base.DoAction() )
			{
				return false;
			}

			// m_CanDoAction is refreshed on every call except during Intro.
			if (m_State != State.Intro)
			{
				m_CanDoAction = ComputeCanDoAction ();
			}

			switch( m_State )
			{
				case State.Intro:
					if ( Time.time > ( m_StartTime + m_DelayIntro) )
					{
						StartMoveToPos();
					}
					break;
				case State.MoveToPos:
					if ( !m_Tuto2MovePointingHand.DoAction() )
					{
						m_Tuto2MovePointingHand.EndAction();
						m_Tuto2MovePointingHand = null;
						StartTappingAtPos();
					}
					break;
				case State.TapAtPos:
					if ( !m_Tuto2TapHand.DoAction() )
					{
						m_Tuto2TapHand.EndAction();
						m_Tuto2TapHand = null;
						// A first tap on an empty selection is followed by a second move and tap
						// on card 2 before fading.
						if (m_SeqState == SequenceState.TapTwoCards && 
							m_IsFirstCardTapped == false && 
							GetNbCardsSelected() == 0)
						{
							m_IsFirstCardTapped = true;
							StartMoveToPos();
						}
						else
						{
							StartFade();
						}
					}
					break;
				case State.FadeHand:
					if ( !m_Tuto2FadeHand.DoAction() )
					{
						m_Tuto2FadeHand.EndAction();
						m_Tuto2FadeHand = null;
						SetInGameMode();
						// Clearing the flag lets the next cycle start again from card 1.
						if (m_SeqState == SequenceState.TapTwoCards && m_IsFirstCardTapped == true)
						{
							m_IsFirstCardTapped = false;
						}
					}
					break;
				case State.InGame:
					if ( Time.time > (m_StartTime + m_DelayBeforeNextAction ) )
					{
						// Re-reads the workflow step before restarting, so the next hand sequence
						// targets the tool or the cards as the player's progress requires.
						ComputeSequenceState();
						m_StartTime = Time.time;
						if ( m_CanDoAction )
						{
							StartMoveToPos();
						}
					}
					break;
			}

			return true;
		}
		
		public override bool OnGUI ()
		{
			base.OnGUI();
			// Intro and InGame draw nothing beyond the base.
			switch( m_State )
			{
				case State.MoveToPos:
					m_Tuto2MovePointingHand.OnGUI();
					break;
				case State.TapAtPos:
					m_Tuto2TapHand.OnGUI();
					break;
				case State.FadeHand:
					m_Tuto2FadeHand.OnGUI();
					break;
			}
			return true;
		}
	}
}
