/*
 * Lets a deck card other than a capsule or bubble be dragged onto a CardHole on the board. When it
 * snaps, the hole is replaced in its parent by a clone of the dragged card. CanExecute starts the
 * wants-to-go animation, the move passes find and highlight the nearest hole, and ExecuteDragEnd
 * ends the animation. A drop that does not snap, and both non-auto ends, change nothing.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Audio;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;
using Evt = TalreLin.Algebra.Utilities.MouseController.Evt;
namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDeckToHole : RlRuleBase
	{
		public bool m_SnapHole = false;
		public Card m_CardStart;
		public Card m_CardSnapped;
		private ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;
		private float m_SnappingRadius = AppStatusManager.CardSize/2;

		public override bool CanExecute( Evt _Evt, Card _Card )
		{
			if (_Card == null)
				return false;

			if ((_Card is CardCapsule) || (_Card is CardElementBubble))
				return false;

			// Only deck cards qualify: each one gets a new wants-to-go animation and opens
			// snapping on both board sides.
			if (LevelFunc.CardIsOnDeck(_Card))
			{
				m_DeckCardWantsToGo = new ActionCard.ActionCardWantsToGo(_Card, OverWantsToGo(_Card));
				m_DeckCardWantsToGo.StartAction();

				Board.m_SnapPossibleLeft = true;
				Board.m_SnapPossibleRight = true;
				return true;
			}
			return false;
		}

		public override void ExecuteDragStart(Evt _Evt, Card _Card)
		{
			m_SnapHole = false;
			m_CardStart = _Card;
    	m_CardSnapped = null;
		}

		public override bool ExecuteDragMoveFirstPass(Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
		{
			Vector2 l_Pos = _Evt.m_Pos;

			Card l_Card = LevelController.instance.FindNearestCardAtPos(l_Pos, m_SnappingRadius);

			// The target must be a hole that is off the deck and closer than both DistMin and the
			// snap radius, and it is recorded with priority 10.
			if (l_Card != null && !LevelFunc.CardIsOnDeck(l_Card) && (l_Card is CardHole))
			{
				float l_Dist = GeometryUtility.DistToRect(l_Card.m_WG2, l_Pos);
				if (l_Dist < _TargetInfo.DistMin && l_Dist < m_SnappingRadius)
				{
					_TargetInfo.m_IsGauffre = false;
                    _TargetInfo.m_Card = l_Card;
					_TargetInfo.DistMin = l_Dist;
                    _TargetInfo.Priority = 10.0f;
					return true;
				}
			}
			return false;
		}

		public override void ExecuteSnappingDragMove(Evt _Evt)
		{
			Vector2 l_Pos = _Evt.m_Pos;
			Card cardToSnap = LevelController.instance.FindNearestCardAtPos(l_Pos, m_SnappingRadius);
			
			if (cardToSnap == m_CardSnapped)
			{
				return;
			}
			
			if (m_CardSnapped != null)
			{
				m_CardSnapped.m_IsSnapSelected = false;
			}

			RlRuleMgr.m_Inst.SnappedRule = null;
		}

		public override bool ExecuteSnappingDragEnd(  Evt _Evt, Card _Card)
		{
            // This needs a snapped hole that has a parent. The dragged card stays on the deck, and
            // only its clone takes the hole's place.
            m_CardSnapped.parent.ReplaceChild(m_CardSnapped, m_CardStart.Clone());
            return true;
		}

		public override bool ExecuteNonAutoDragEnd( Evt _Evt, Card _Card)
		{
			return false;
		}

		public override bool ExecuteNonAutoSnappingDragEnd( Evt _Evt, Card _Card)
		{
			return false;
		}

		public override void ExecuteDragMoveSecondPass(Evt _Evt, RlRuleBase.TargetInfo _TargetInfo)
		{

			// A target not flagged as gauffre is highlighted as the snapped card. A gauffre target
			// sets m_SnapHole and leaves no snapped card.
			if (!_TargetInfo.m_IsGauffre)
			{
				if (_TargetInfo.m_Card != null)
				{
					m_CardSnapped = _TargetInfo.m_Card;
					m_CardSnapped.m_IsSnapSelected = true;
				}
			}
			else
			{
				m_SnapHole = true;
				m_CardSnapped = null;
            }
		}

		public override bool ExecuteDragEnd(Evt _Evt, Card _Card)
		{
			// The animation ends, but false reports that no free drop was applied.
			m_DeckCardWantsToGo.EndAction();
			return false;
		}
	}
}
