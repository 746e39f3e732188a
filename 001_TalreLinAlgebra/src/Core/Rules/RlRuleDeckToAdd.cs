/*
 * Runs the rule for dragging a card out of the deck into the equation: the card can be dropped on
 * either board side, into the group of an absorbing bracket, onto a card of opposite value (both
 * become a zero card) or onto a number card when the NaddN rule is active (the two become their
 * sum). The drag handlers share m_CardStart, which ExecuteDragStart sets and every drop handler
 * dereferences. On levels with guidance, a successful first drop records the drop point and the
 * opposite side. Automatic mode then animates the mirroring move with ShowSolution. Otherwise the
 * rule enters non-auto mode, showing a target rect and a crack effect until the player repeats the
 * move on the other side through the NonAuto handlers.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules
{
	/// <summary>
	/// The NonAuto fields keep the first drop so that the second, mirroring move can be checked
	/// against it or shown by ShowSolution.
	/// </summary>
	public class RlRuleDeckToAdd : RlRuleBase
	{
		public Card m_CardStart;

		public Card m_CardSnapped;

		/// <summary>
		/// Pointer position of the first drop; ShowSolution mirrors it onto the other board.
		/// </summary>
		private Vector2 m_NonAutoEvtPos;

		private Card m_NonAutoCard;

		/// <summary>
		/// Side the mirroring move must land on, always set to the opposite of the first drop's
		/// side or target card's side.
		/// </summary>
		private bool m_NonAutoTargetIsOnLeftSide;

		private Texture2D m_TexGauffre;

		public float m_TimeStartDrawingTarget;

		public float m_TimeStartLastDrawTarget;

		/// <summary>
		/// Target rect in board coordinates, placed by ComputeRectGauffre and hit-tested with
		/// m_SnappingRadius as tolerance.
		/// </summary>
		public Rect m_RectGauffre;

		public bool m_ShowGauffre;

		/// <summary>
		/// Cleared on every first pass and set by the second pass when the target rect wins; at
		/// drop time it selects a drop on the target rect over a drop on a card.
		/// </summary>
		public bool m_SnapGauffre;

		public Card m_NonAutoCardStart = new Card();

		/// <summary>
		/// Half a card size is the tolerance for both card snapping and target-rect hits.
		/// </summary>
		private readonly float m_SnappingRadius = AppStatusManager.CardSize / 2f;

		/// <summary>
		/// Animation of the deck card while a non-auto step is pending; stepped by
		/// UpdateDeckCardWantsToGo and ended by Abort or EndOfRule.
		/// </summary>
		public Actions.ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;

		/// <summary>
		/// Group of the current absorbing bracket, captured during drag moves; when set, a drop on
		/// the same side goes into this group instead of onto the board.
		/// </summary>
		private CardGroupAdd m_BubbleMcga;

		/// <summary>
		/// Rejects null, capsule, bubble and hidden cards. While a non-auto step is pending, only
		/// the card already being animated may be dragged again. Otherwise it copies the card's
		/// graphics, starts its wants-to-go animation and accepts the card only if it sits on the
		/// deck, opening snapping on both sides.
		/// </summary>
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return false;
			}
			if (_Card is CardCapsule || _Card is CardElementBubble || !_Card.m_ShowCard)
			{
				return false;
			}
			if (!m_IsNonAutoFinished)
			{
				return _Card == m_DeckCardWantsToGo.m_Card;
			}
			m_NonAutoCardStart.CopyGraphicInfo(_Card);
			m_DeckCardWantsToGo = new Actions.ActionCard.ActionCardWantsToGo(_Card, OverWantsToGo(_Card));
			m_DeckCardWantsToGo.StartAction();
			if (LevelFunc.CardIsOnDeck(_Card))
			{
				Board.m_SnapPossibleLeft = true;
				Board.m_SnapPossibleRight = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The source card stays a phantom until one of the drop handlers clears the flag.
		/// </summary>
		public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart = _Card;
			m_CardStart.m_IsPhantom = true;
			m_CardSnapped = null;
		}

		/// <summary>
		/// Offers a snap target to the rule manager: the nearest card within the radius that is on
		/// top of the board, has exactly the dragged card's type and is either its opposite or a
		/// number while NaddN is active. In non-auto state it must also lie on the required side. A
		/// card only wins if it beats the distance already in _TargetInfo; the target rect then
		/// overrides it with distance 0.
		/// </summary>
		public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref TargetInfo _TargetInfo)
		{
            Vector2 pos = _Evt.m_Pos;
			bool result = false;
			m_SnapGauffre = false;
            Card card = LevelController.instance.FindNearestCardAtPos(pos, m_SnappingRadius);
			CardFuncBracket.Bracket absorbingBracket = CardFuncBracket.GetInstance().GetAbsorbingBracket();
			if (card != null && LevelFunc.CardIsOnTopOfBoard(card) && TypeEqualsUtility.Equals(card.GetType(), RlRuleMgr.m_Inst.m_CardDrag.GetType()))
			{
				if ((card.IsOppositeValue(RlRuleMgr.m_Inst.m_CardDrag)) || (card is CardElementNumber && IsRuleNaddNActive()))
				{
					bool flag = LevelFunc.CardIsOnLeftBoard(card);
					if (!RlRuleMgr.m_Inst.IsInsideNonAutoState() || flag == m_NonAutoTargetIsOnLeftSide)
					{
						float num = GeometryUtility.DistToRect(card.m_WG2, pos);
						if (num < _TargetInfo.DistMin && num < m_SnappingRadius)
						{
							_TargetInfo.m_IsGauffre = false;
							_TargetInfo.m_Card = card;
							_TargetInfo.DistMin = num;
							result = true;
							_TargetInfo.Priority = 10f;
						}
					}
				}
			}
			if (m_ShowGauffre && GeometryUtility.RectContainsPnt(m_RectGauffre, pos, m_SnappingRadius))
			{
				_TargetInfo.m_IsGauffre = true;
				_TargetInfo.DistMin = 0f;
				result = true;
				_TargetInfo.Priority = 10f;
			}
			// Reset every move so that a bracket from an earlier move is not used after the
			// pointer leaves it.
			m_BubbleMcga = null;
			if (absorbingBracket != null && !LevelFunc.IsCardInsideArmoredBubbleRecursive(absorbingBracket.m_Mcga))
			{
				m_BubbleMcga = absorbingBracket.m_Mcga;
				// Returning false cancels snapping, so the drop ends in ExecuteDragEnd and reaches
				// the bracket's group.
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Stores the winning target; only one of m_SnapGauffre and m_CardSnapped is meaningful
		/// afterwards.
		/// </summary>
		public override void ExecuteDragMoveSecondPass(MouseController.Evt _Evt, TargetInfo _TargetInfo)
		{
			if (_TargetInfo.m_IsGauffre)
			{
				m_SnapGauffre = true;
				m_CardSnapped = null;
				return;
			}
			if (_TargetInfo.m_Card != null)
			{
				m_CardSnapped = _TargetInfo.m_Card;
				m_CardSnapped.m_IsSnapSelected = true;
				return;
			}
		}

		/// <summary>
		/// Keeps the snap while the pointer stays inside the target rect, or while the nearest card
		/// is still the snapped one; otherwise clears the highlight and releases the snap.
		/// </summary>
		public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{
            Vector2 pos = _Evt.m_Pos;
			if (m_SnapGauffre)
			{
                if (GeometryUtility.RectContainsPnt(m_RectGauffre, pos, m_SnappingRadius))
				{
					return;
				}
			}
            else if (LevelController.instance.FindNearestCardAtPos(pos, m_SnappingRadius) == m_CardSnapped)
            {
                return;
            }
			if (m_CardSnapped != null)
			{
				m_CardSnapped.m_IsSnapSelected = false;
			}
			RlRuleMgr.m_Inst.SnappedRule = null;
		}

		/// <summary>
		/// Places a clone of the dragged card and returns false only for a drop outside the board
		/// that is not on the target rect. The clone is centred on the pointer: with width 100,
		/// offset 10 and pointer x 500 it lands at 500 - 50 + 5 = 455.
		/// </summary>
		private bool ExecuteDragEnd_LL(MouseController.Evt _Evt, Card _Card)
		{
			m_ShowGauffre = false;
			StopCrack();
			m_CardStart.m_IsPhantom = false;
			if (!m_SnapGauffre && !LevelController.instance.board.IsInBoard(_Evt.m_Pos))
			{
				AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_Abort"), 1f);
				return false;
			}
			Vector2 pos = _Evt.m_Pos;
			Card card = RlRuleMgr.m_Inst.m_CardDrag.Clone();
			pos.x = pos.x - card.m_WG2.width / 2f + card.m_DecalCardX / 2;
			pos.y = pos.y - card.m_WG2.height / 2f + card.m_DecalCardY / 2;
			Actions.ActionStandard.ActionSerie actionSerie = new Actions.ActionStandard.ActionSerie();
			Actions.ActionStandard.ActionPlaySound action = Actions.ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToAdd");
			bool flag;
			// A drop on the target rect goes to the recorded required side; any other drop goes to
			// the side under the pointer.
			if (m_SnapGauffre)
			{
				flag = m_NonAutoTargetIsOnLeftSide;
			}
            else
            {
                flag = Board.m_Instance.IsInBoardLeft(_Evt.m_Pos);
            }
			// The drop sound plays only outside a pending non-auto step.
			if (m_IsNonAutoFinished)
			{
				actionSerie.AddAction(action);
			}
			// The bracket group is used only when it sits on the same side as the drop; otherwise
			// the card is added to the board.
			if (m_BubbleMcga != null && ((flag && LevelFunc.CardIsOnLeftBoard(m_BubbleMcga)) || (!flag && !LevelFunc.CardIsOnLeftBoard(m_BubbleMcga))))
			{
				Actions.ActionCard.ActionCardAddToBubble action2 = new Actions.ActionCard.ActionCardAddToBubble(card, pos, m_BubbleMcga);
				actionSerie.AddAction(action2);
			}
			else
			{
				Actions.ActionCard.ActionCardAddToBoard action3 = new Actions.ActionCard.ActionCardAddToBoard(card, pos, flag);
				actionSerie.AddAction(action3);
			}
			actionSerie.AddAction(new ActionRefreshBoard());
			StartAction(actionSerie);
			ScPlayBase.m_CurrentScene.SetAvatarState(MthDecorAvatar.State.DeckToAdd, null);
			return true;
		}

		/// <summary>
		/// After placement, levels without guidance and editor play-tests stop here. Otherwise the
		/// drop is recorded and the mirroring step is either shown automatically, hiding the deck
		/// card, or left to the player through the target rect and crack.
		/// </summary>
		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (!ExecuteDragEnd_LL(_Evt, _Card))
			{
				return false;
			}
            if (!LevelController.instance.levelPrototype.m_Guidance || (ScPlayBase.m_CurrentScene is ScPlayEditor2 && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest))
            {
                return true;
            }
			Card card = RlRuleMgr.m_Inst.m_CardDrag;
            bool flag = Board.m_Instance.IsInBoardLeft(_Evt.m_Pos);
            m_NonAutoEvtPos = _Evt.m_Pos;
			m_NonAutoCard = card.Clone();
			// The mirroring move must go to the side opposite the drop.
			m_NonAutoTargetIsOnLeftSide = !flag;
			if (m_IsAutomatic)
			{
				ShowSolution();
				if (m_CardStart != null)
				{
					CardGroupDeck.ShowCard(m_CardStart, false);
				}
			}
            else
            {
                RlRuleMgr.m_Inst.SetNonAutoMode(this);
                ComputeRectGauffre();
                StartCrack();
            }
			return true;
		}

		/// <summary>
		/// Handles the player's second drop: a drop on the target rect, or a drop anywhere on the
		/// required side, places the card, ends the rule and counts one move. Drops on the wrong
		/// side or off the board return false.
		/// </summary>
		public override bool ExecuteNonAutoDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart.m_IsPhantom = false;
			if (m_SnapGauffre)
			{
				// The card argument is not read by ExecuteDragEnd_LL, so null is passed for
				// target-rect drops.
				ExecuteDragEnd_LL(_Evt, null);
				EndOfRule();
				LevelController.AddAMove();
				return true;
			}
			if (!LevelController.instance.board.IsInBoard(_Evt.m_Pos))
			{
				return false;
			}
			if (Board.m_Instance.IsInBoardLeft(_Evt.m_Pos) == m_NonAutoTargetIsOnLeftSide)
			{
				ExecuteDragEnd_LL(_Evt, _Card);
				EndOfRule();
				LevelController.AddAMove();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces the target number with a new number holding the sum, e.g. 3 dropped on 4 gives
		/// 7. Both casts assume number cards, which the callers check before calling.
		/// </summary>
		private void CreateFinaleActionNaddN(Card _Card)
		{
			CardElementNumber cardElementNumber = (CardElementNumber)_Card;
			CardElementNumber cardElementNumber2 = (CardElementNumber)RlRuleMgr.m_Inst.m_CardDrag;
			Card card = new CardElementNumber(cardElementNumber.m_Value + cardElementNumber2.m_Value, RlRuleMgr.GetPreferedCardType());
			Actions.ActionStandard.ActionSerie actionSerie = new Actions.ActionStandard.ActionSerie();
			// Cards inside a bubble are replaced in place; others are replaced on the board.
			if (LevelFunc.IsCardInBubble(_Card))
			{
				ActionCardReplace action = new ActionCardReplace(_Card, card);
				actionSerie.AddAction(action);
			}
            else
            {
                ActionCardReplaceOnBoard action2 = new ActionCardReplaceOnBoard(card, _Card);
                actionSerie.AddAction(action2);
            }
			actionSerie.AddAction(new ActionRefreshBoard());
			StartAction(actionSerie);
			StartAction(Actions.ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NaddN"));
		}

		/// <summary>
		/// Replaces the target with a zero card and plays a puff at the target's old position.
		/// </summary>
		private void CreateFinalActionNMinN(Card _Card)
		{
			Actions.ActionStandard.ActionSerie actionSerie = new Actions.ActionStandard.ActionSerie();
            // Read before the replacement runs, so the puff appears where the removed card was.
            Vector2 globalPos = _Card.GetGlobalPos();
			CardElementNumber cardElementNumber = new CardElementNumber(0f, RlRuleMgr.GetPreferedCardType());
			if (LevelFunc.IsCardInBubble(_Card))
			{
				ActionCardReplace action = new ActionCardReplace(_Card, cardElementNumber);
				actionSerie.AddAction(action);
			}
            else
            {
                ActionCardReplaceOnBoard action2 = new ActionCardReplaceOnBoard(cardElementNumber, _Card);
                actionSerie.AddAction(action2);
            }
			actionSerie.AddAction(new ActionAnimPouf(globalPos, _Card.m_ZG2, 0.5f));
			actionSerie.AddAction(new ActionRefreshBoard());
			StartAction(Actions.ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XmXTo0"));
			StartAction(actionSerie);
		}

		private bool IsRuleNaddNActive()
		{
			return RlToolMgr.m_Inst.m_ToolNormal.m_RuleNAddN.IsActive();
		}

		/// <summary>
		/// Clears snap state, then acts if the drop hit the target rect, an opposite card or a
		/// number card. The opposite test runs first, so two opposite numbers cancel to zero rather
		/// than summing.
		/// </summary>
		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (m_CardSnapped != null)
			{
				m_CardSnapped.m_IsSnapSelected = false;
			}
			RlRuleMgr.m_Inst.SnappedRule = null;
			m_ShowGauffre = false;
			StopCrack();
			m_CardStart.m_IsPhantom = false;
			bool flag = _Card != null && _Card.IsOppositeValue(RlRuleMgr.m_Inst.m_CardDrag);
			bool flag2 = _Card != null && _Card is CardElementNumber && RlRuleMgr.m_Inst.m_CardDrag is CardElementNumber;
			if (m_SnapGauffre | flag | flag2)
			{
				m_NonAutoEvtPos = _Evt.m_Pos;
				m_NonAutoCard = RlRuleMgr.m_Inst.m_CardDrag.Clone();
				// For a target-rect drop the required side is set before ExecuteDragEnd_LL reads
				// it, so the card goes to the side opposite the pointer.
				if (m_SnapGauffre)
				{
					m_NonAutoTargetIsOnLeftSide = !Board.m_Instance.IsInBoardLeft(_Evt.m_Pos);
					ExecuteDragEnd_LL(_Evt, null);
				}
                else if (flag | flag2)
                {
                    LevelController.AddAMove();
                    // After merging into a card, the mirror must be made on the side away from
                    // that card.
                    m_NonAutoTargetIsOnLeftSide = !LevelFunc.CardIsOnLeftBoard(_Card);
                    if (flag)
                    {
                        CreateFinalActionNMinN(_Card);
                    }
                    else
                    {
                        CreateFinaleActionNaddN(_Card);
                    }
                }
				if (!LevelController.instance.levelPrototype.m_Guidance)
				{
					return true;
				}
				// Automatic mode counts a second move for the mirrored step it shows.
				if (m_IsAutomatic)
				{
					ShowSolution();
					LevelController.AddAMove();
				}
                else
                {
                    RlRuleMgr.m_Inst.SetNonAutoMode(this);
                    ComputeRectGauffre();
                    StartCrack();
                }
				ScPlayBase.m_CurrentScene.SetAvatarState(MthDecorAvatar.State.DeckToAdd, null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A drop that snapped to no card is handled as a plain non-auto drop.
		/// </summary>
		public override bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return ExecuteNonAutoDragEnd(_Evt, _Card);
			}
			// Counted for every snapped drop before branching; the card branch below counts
			// another.
			LevelController.AddAMove();
			m_CardStart.m_IsPhantom = false;
			if (m_SnapGauffre)
			{
				ExecuteDragEnd_LL(_Evt, null);
				EndOfRule();
				return true;
			}
			bool flag = _Card != null && _Card.IsOppositeValue(RlRuleMgr.m_Inst.m_CardDrag);
			bool flag2 = _Card != null && _Card is CardElementNumber && RlRuleMgr.m_Inst.m_CardDrag is CardElementNumber;
			if (flag | flag2)
			{
				if (flag)
				{
					CreateFinalActionNMinN(_Card);
				}
				else
				{
					CreateFinaleActionNaddN(_Card);
				}
				LevelController.AddAMove();
				EndOfRule();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Plays the demonstration of the mirroring move and marks the step finished. In order:
		/// counter on, the clone added at the deck card's position on the required side, the hand
		/// moving in from its waiting spot, the card and hand travelling together to the mirrored
		/// drop point, a short pause, counter off, then input blocked under this rule's name.
		/// </summary>
		public override void ShowSolution()
		{
			m_IsNonAutoFinished = true;
			if (m_CardStart != null)
			{
				m_CardStart.m_IsPhantom = false;
			}
			Actions.ActionStandard.ActionSerie actionSerie = new Actions.ActionStandard.ActionSerie();
            // The mirror of the first drop, centred the same way ExecuteDragEnd_LL centres a drop.
            Vector2 mirrorPos = LevelController.instance.board.GetMirrorPos(m_NonAutoEvtPos);
			mirrorPos.x = mirrorPos.x - m_NonAutoCard.m_WG2.width / 2f + m_NonAutoCard.m_DecalCardX / 2;
			mirrorPos.y = mirrorPos.y - m_NonAutoCard.m_WG2.height / 2f + m_NonAutoCard.m_DecalCardY / 2;
			Vector2 pos;
			pos.x = m_CardStart.m_WG2.x;
			pos.y = m_CardStart.m_WG2.y;
			Actions.ActionCard.ActionCardAddToBoard action = new Actions.ActionCard.ActionCardAddToBoard(m_NonAutoCard, pos, m_NonAutoTargetIsOnLeftSide);
			Actions.ActionStandard.ActionShowTexture action2 = new Actions.ActionStandard.ActionShowTexture(pos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, 0.1f);
			action2.SetStartingPos(RlRuleMgr.m_Inst.m_PosHandWaiting);
			Actions.ActionStandard.ActionParallel actionParallel = new Actions.ActionStandard.ActionParallel();
			Actions.ActionCard.ActionCardGoTo actionCardGoTo = new Actions.ActionCard.ActionCardGoTo(m_NonAutoCard, mirrorPos, 1000f);
			actionParallel.AddAction(actionCardGoTo);
			// Gives the hand the card's travel time, e.g. 500 units at speed 1000 take 0.5.
			float time = Vector2.Distance(mirrorPos, pos) / actionCardGoTo.m_Speed;
			Actions.ActionStandard.ActionShowTexture action3 = new Actions.ActionStandard.ActionShowTexture(mirrorPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, time);
			action3.SetStartingPos(pos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f));
			actionParallel.AddAction(action3);
			Actions.ActionStandard.ActionShowTexture _Action = new Actions.ActionStandard.ActionShowTexture(mirrorPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, 0.1f);
			Actions.ActionStandard.ActionCounter action4 = new Actions.ActionStandard.ActionCounter(true, RlRuleMgr.m_Inst.m_ShowHandCounter);
            Actions.ActionStandard.ActionCounter action5 = new Actions.ActionStandard.ActionCounter(false, RlRuleMgr.m_Inst.m_ShowHandCounter);
			actionSerie.AddAction(action4);
			actionSerie.AddAction(action);
			actionSerie.AddAction(action2);
			actionSerie.AddAction(actionParallel);
			actionSerie.AddAction(_Action);
			actionSerie.AddAction(action5);
			actionSerie.AddAction(new ActionBlockInput(m_Name));
			StartAction(actionSerie);
		}

		/// <summary>
		/// Starts the crack from the target rect's centre across both boards, if the effect exists
		/// in the scene.
		/// </summary>
		public void StartCrack()
		{
            Rect rectPokemonTwoBoards = Board.m_Instance.m_RectPokemonTwoBoards;
			if (MthDecor.m_FxCrack != null)
			{
				MthDecor.m_FxCrack.StartCrack(m_RectGauffre.center, rectPokemonTwoBoards, 1.5f);
			}
		}

		public void StopCrack()
		{
			if (MthDecor.m_FxCrack != null)
			{
				MthDecor.m_FxCrack.StopCrack();
			}
		}

		/// <summary>
		/// Loads the texture on first use, scales it by the card zoom and places it at the spot
		/// FindFurtherPosition picks among the visible cards of the required side. Callers must set
		/// m_NonAutoTargetIsOnLeftSide first. Also restarts the zoom timer used by GUIDrawGauffre.
		/// </summary>
		public void ComputeRectGauffre()
		{
			if (m_TexGauffre == null)
			{
				m_TexGauffre = (Texture2D)Resources.Load("Images/Fx/gauffre");
			}
			m_ShowGauffre = true;
			m_TimeStartDrawingTarget = Time.time;
			m_RectGauffre.width = m_TexGauffre.width * AppStatusManager.CardZoomFactor;
			m_RectGauffre.height = m_TexGauffre.height * AppStatusManager.CardZoomFactor;
			Vector2 vector;
			List<Rect> cardsRect = new List<Rect>();
			if (m_NonAutoTargetIsOnLeftSide)
			{
				cardsRect = LevelController.instance.GetEqtLine().m_LeftSide.GetLRectVisible();
				vector = DisplayManager.FindFurtherPosition(Board.m_Instance.m_RectBoard1, cardsRect);
			}
			else
			{
				cardsRect = LevelController.instance.GetEqtLine().m_RightSide.GetLRectVisible();
				vector = DisplayManager.FindFurtherPosition(Board.m_Instance.m_RectBoard2, cardsRect);
			}
			m_RectGauffre.y = vector.y;
			m_RectGauffre.x = vector.x;
		}

		/// <summary>
		/// Shifts the rect by 9 units scaled by the zoom factor, applies the zoom animation for the
		/// time since ComputeRectGauffre, then converts it to screen space.
		/// </summary>
		public override void GUIDrawGauffre()
		{
			if (m_ShowGauffre)
			{
				Rect _R = m_RectGauffre;
				_R.x -= 9f * AppStatusManager.CardZoomFactor;
				_R.y -= 9f * AppStatusManager.CardZoomFactor;
				_R = RlRuleSnapTargetBase.DoZoomTarget(_R, Time.time - m_TimeStartDrawingTarget);
				_R = GUIUtility.AdaptToScreenRect(_R, false);
				GUI.DrawTexture(_R, m_TexGauffre);
			}
		}

		/// <summary>
		/// Steps the deck card animation only while a non-auto step is pending.
		/// </summary>
		public void UpdateDeckCardWantsToGo()
		{
			if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.DoAction();
			}
		}

		/// <summary>
		/// Ends the pending animation and hides the target and crack before the base abort runs.
		/// </summary>
		public override void Abort()
		{
			if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.EndAction();
			}
			m_ShowGauffre = false;
			StopCrack();
			base.Abort();
		}

		/// <summary>
		/// Expands a verification node with three children per card, each one layer deeper and
		/// parented to the current node: the card added to both sides, the card and its opposite on
		/// the left, and the card and its opposite on the right. Two cards add six nodes, moving
		/// _NbNode from 5 to 11, so _ANode needs room for three times the list count. The casts
		/// need every card to be a CardElementString.
		/// </summary>
		public override void ApplyRule(ref VerificationManager.VfNode _CurrentNode, ref VerificationManager.VfNode[] _ANode, ref int _NbNode, CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false)
		{
			foreach (Card item in _LCard)
			{
				CardLine cardLine = _eqt.Clone() as CardLine;
				Card item2 = item.Clone();
				cardLine.m_RightSide.Add(item2);
				item2 = item.Clone();
				cardLine.m_LeftSide.Add(item2);
				_ANode[_NbNode] = new VerificationManager.VfNode(cardLine, _NbNode, _CurrentNode.m_MyID, _CurrentNode.m_MyCouche + 1);
				_NbNode++;
			}
			for (int i = 0; i < _LCard.Count; i++)
			{
				CardLine cardLine2 = _eqt.Clone() as CardLine;
				cardLine2.m_LeftSide.Add(_LCard[i].Clone());
				cardLine2.m_LeftSide.Add((Card)((CardElementString)_LCard[i]).GetOpposite());
				_ANode[_NbNode] = new VerificationManager.VfNode(cardLine2, _NbNode, _CurrentNode.m_MyID, _CurrentNode.m_MyCouche + 1);
				_NbNode++;
			}
			for (int j = 0; j < _LCard.Count; j++)
			{
				CardLine cardLine3 = _eqt.Clone() as CardLine;
				cardLine3.m_RightSide.Add(_LCard[j].Clone());
				cardLine3.m_RightSide.Add((Card)((CardElementString)_LCard[j]).GetOpposite());
				_ANode[_NbNode] = new VerificationManager.VfNode(cardLine3, _NbNode, _CurrentNode.m_MyID, _CurrentNode.m_MyCouche + 1);
				_NbNode++;
			}
		}

		/// <summary>
		/// Closes the non-auto step: hides the target and crack, ends the deck card animation,
		/// marks the step finished and hides the deck card.
		/// </summary>
		public void EndOfRule()
		{
			m_ShowGauffre = false;
			StopCrack();
			if (m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.EndAction();
			}
			m_IsNonAutoFinished = true;
			if (m_CardStart != null)
			{
				CardGroupDeck.ShowCard(m_CardStart, false);
			}
		}
	}
}
