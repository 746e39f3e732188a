/*
 * Handles dragging a face-up bubble card from the deck onto an expression on the board, which
 * wraps that expression's on-board parent in a new CardGroupAdd. CanExecute starts a wants-to-go
 * animation for the card. ExecuteDragStart marks the card as a phantom, and the two move passes
 * pick the nearest eligible string or mult card and highlight it. A drop either snaps through
 * ExecuteSnappingDragEnd or lands freely through ExecuteDragEnd, and both count a move and call
 * CreateFinalAction. Until m_IsNonAutoFinished is set, only the card already held by
 * m_DeckCardWantsToGo is accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Audio;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;
using ActionMisc = TalreLin.Algebra.Core.Actions.ActionMisc;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;
using Evt = TalreLin.Algebra.Utilities.MouseController.Evt;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDeckToBubble : RlRuleBase
	{
		public Card m_CardStart;
		public Card m_CardSnapped;
		private ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;
		/// <summary>
		/// Half of AppStatusManager.CardSize; a card farther than this from the pointer is neither
		/// found nor snapped.
		/// </summary>
		private float m_SnappingRadius = AppStatusManager.CardSize/2;

		/// <summary>
		/// Static, so it is shared by every instance; CreateFinalAction sets it once a parent is
		/// wrapped, and nothing here resets it.
		/// </summary>
		public static bool m_IsFirstBubbleCreatedTuto = false;

		public override bool CanExecute( Evt _Evt, Card _Card )
		{
			if (_Card == null)
				return false;

			CardElementBubble l_Bubble = _Card as CardElementBubble;

			if( l_Bubble == null)
				return false;

			if( !l_Bubble.m_IsRecto )
				return false;

			// While the non-auto step is unfinished, no new action is started and the call only
			// tells whether _Card is the card already being moved.
			if( !m_IsNonAutoFinished )
				return  (_Card == m_DeckCardWantsToGo.m_Card ) ;

			// A new wants-to-go action is created and started before the deck test and replaces
			// any previous one, even when the card then turns out not to be on the deck.
			m_DeckCardWantsToGo = new ActionCard.ActionCardWantsToGo(_Card, OverWantsToGo(_Card));
			m_DeckCardWantsToGo.StartAction();

			if ( LevelFunc.CardIsOnDeck(_Card))
			{
				Board.m_SnapPossibleLeft = true;
				Board.m_SnapPossibleRight = true;
				return true;
			}
			return false;
		}


		public override void ExecuteDragStart(Evt _Evt, Card _Card)
		{
			m_CardStart = _Card;
			m_CardStart.m_IsPhantom = true;
			m_CardSnapped = null;
		}

		public override bool ExecuteDragMoveFirstPass(Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
		{
			Vector2 l_Pos = _Evt.m_Pos;
			bool l_Found = false;
			Card l_Card = LevelController.instance.FindNearestCardAtPos(l_Pos, m_SnappingRadius );

			// Bubbles and deck cards are skipped, and only a string or mult card lying on top of
			// the board can be a target.
			if (l_Card != null && !(l_Card is CardElementBubble) && !LevelFunc.CardIsOnDeck(l_Card) )
			{
				if ((l_Card is CardElementString)||(l_Card is CardGroupMult))
				{
					if ( LevelFunc.CardIsOnTopOfBoard( l_Card ) )
					{
						float l_Dist = GeometryUtility.DistToRect(l_Card.m_WG2, l_Pos);
						// The card must beat both the best distance any rule has recorded so far
						// (DistMin) and the snap radius, and it then claims the target with
						// priority 10.
						if (l_Dist < _TargetInfo.DistMin && l_Dist < m_SnappingRadius)
						{
                            _TargetInfo.m_IsGauffre = false;
							_TargetInfo.m_Card = l_Card;
							_TargetInfo.DistMin = l_Dist;
							l_Found = true;
							_TargetInfo.Priority = 10.0f;
						}
					}
				}
			}
			return l_Found;
		}

		public override void ExecuteDragMoveSecondPass(Evt _Evt, RlRuleBase.TargetInfo _TargetInfo)
		{
			m_CardSnapped = _TargetInfo.m_Card;
        	m_CardSnapped.m_IsSnapSelected = true;
            
        }

		public override void ExecuteSnappingDragMove(Evt _Evt)
		{
			Vector2 l_Pos = _Evt.m_Pos;
			Card cardToSnap = LevelController.instance.FindNearestCardAtPos(l_Pos, m_SnappingRadius );
			
			// The pointer is still nearest the snapped card, so the snap is kept.
			if(cardToSnap == m_CardSnapped)
			{
				return;
			}
			
			if( m_CardSnapped != null)
			{
				m_CardSnapped.m_IsSnapSelected = false;
			}

			// Clearing SnappedRule drops this rule's snap so later moves search again;
			// m_CardSnapped itself keeps its value.
			RlRuleMgr.m_Inst.SnappedRule = null;
		}

		private bool ExecuteDragEnd_LL( Evt _Evt, Card _Card)
		{
			m_CardStart.m_IsPhantom = false;

			// A drop outside the board plays the abort sound, counts no move and builds nothing.
			if (!LevelController.instance.board.IsInBoard( _Evt.m_Pos))
			{
				AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_Abort"),1f);
				return false;
			}

			LevelController.AddAMove();

			CreateFinalAction( _Evt, _Card);

			return true;
		}

		public override bool ExecuteDragEnd( Evt _Evt, Card _Card)
		{
			if(!ExecuteDragEnd_LL(_Evt, _Card))
				return false;
			
			return true;
		}

		public override bool ExecuteNonAutoDragEnd( Evt _Evt, Card _Card)
		{
			m_CardStart.m_IsPhantom = false;

			if ( !LevelController.instance.board.IsInBoard( _Evt.m_Pos) )
				return false;

			// Only a drop outside the board's left part completes the non-auto step. It runs the
			// normal drop, ends the animation and sets m_IsNonAutoFinished so that CanExecute goes
			// back to its full checks.
			if ( !Board.m_Instance.IsInBoardLeft( _Evt.m_Pos))
			{
				ExecuteDragEnd_LL( _Evt, _Card);
				m_DeckCardWantsToGo.EndAction();
				m_IsNonAutoFinished = true;

				return true;
			}

			return false;
		}

		public override bool ExecuteSnappingDragEnd( Evt _Evt, Card _Card )
		{
			if( m_CardSnapped != null)
			{
				m_CardSnapped.m_IsSnapSelected = false;
			}

			RlRuleMgr.m_Inst.SnappedRule = null;
			m_CardStart.m_IsPhantom = false;

			// The method returns true even when no action is built, for example when _Card is null
			// or of another type.
			if ( _Card != null && (_Card is CardElementString || _Card is CardGroupMult))
			{
			   
                LevelController.AddAMove();	
				CreateFinalAction( _Evt, _Card);
			}
			return true;
		}

		/// <summary>
		/// Builds a CardGroupAdd with the preferred card type and simplification turned off, swaps
		/// it in for _Card's on-board parent, then plays the creation sound and refreshes the board
		/// in one action series.
		/// </summary>
		private void CreateFinalAction( Evt _Evt, Card _Card)
		{
			CardGroupAdd newCardBubble = new CardGroupAdd();
			newCardBubble.m_CardType = RlRuleMgr.GetPreferedCardType();
			newCardBubble.m_CanSimplify = false;

			Card l_ParentOnBoard = null;

			if(_Card != null)
			{
				l_ParentOnBoard = LevelFunc.GetParentOnBoard(_Card);

				List<Card> cardList = new List<Card>();
				if (l_ParentOnBoard != null)
					l_ParentOnBoard.CountCardWithBubbleBracket(cardList);

				// A parent that already holds 10 or more cards counted with bubble brackets gets
				// no new group, and no sound or refresh is played. With no parent, the list stays
				// empty and the count is 0.
				if( cardList.Count >= 10 )
				{
					return;
				}

				if(l_ParentOnBoard != null)
				{
					// The container is read before the swap so that ReplaceChild can put the new
					// group into the slot the parent held.
					Card l_OldParent = l_ParentOnBoard.GetParent(1);
					// A clone is wrapped, because the original parent is the card that
					// ReplaceChild takes out.
					newCardBubble.Add(l_ParentOnBoard.Clone());
					newCardBubble.ComputeLocal();

					// Copying WL2 and ZL2 places the new group at the parent's former position and
					// depth.
					newCardBubble.m_WL2.x = l_ParentOnBoard.m_WL2.x;
					newCardBubble.m_WL2.y = l_ParentOnBoard.m_WL2.y;
					newCardBubble.m_ZL2.x = l_ParentOnBoard.m_ZL2.x;
					newCardBubble.m_ZL2.y = l_ParentOnBoard.m_ZL2.y;
					l_OldParent.ReplaceChild(l_ParentOnBoard, newCardBubble);

					m_IsFirstBubbleCreatedTuto = true ;
				}
			}
			// The sound runs first and the board refresh second, in one series.
			ActionStandard.ActionSerie l_ActionSerie = new ActionStandard.ActionSerie();

			ActionStandard.ActionPlaySound l_ActionSoundCall = ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Bubble_create");

			l_ActionSerie.AddAction(l_ActionSoundCall);
			if (newCardBubble != null)
			{
				Vector2 l_MousePosition = _Evt.m_Pos;

				if (l_ParentOnBoard != null)
				{
					Rect l_ParentOnBoardRect = l_ParentOnBoard.GetVisibleCardRect();

					l_MousePosition.x -= l_ParentOnBoardRect.width / 2;
					l_MousePosition.y -= l_ParentOnBoardRect.height / 2;
				}
			}

			l_ActionSerie.AddAction(new ActionMisc.ActionRefreshBoard());

			StartAction(l_ActionSerie);
		}

		public override bool ExecuteNonAutoSnappingDragEnd( Evt _Evt, Card _Card)
		{
			m_CardStart.m_IsPhantom = false;

			return false;
		}

		/// <summary>
		/// Each call advances the wants-to-go animation, but only while the non-auto step is still
		/// open.
		/// </summary>
		public void UpdateDeckCardWantsToGo ()
		{
			if( !m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.DoAction();
			}
		}

		public override void Abort()
		{
			// A running wants-to-go animation is ended before the base abort runs.
			if ( !m_IsNonAutoFinished && m_DeckCardWantsToGo!= null)
			{
				m_DeckCardWantsToGo.EndAction();
			}
			base.Abort();
		}
	}
}
