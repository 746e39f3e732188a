/*
 * Handles dragging a non-recto bubble card from the deck onto a bracketed add group: a valid drop
 * marks the group as simplifiable, plays burst particles sized to it, plays a sound and refreshes
 * the board. CanExecute gates the drag and finds the particle objects on first use.
 * ExecuteDragStart turns the dragged card into a phantom. ExecuteSnappingDragEnd climbs from the
 * target card to its enclosing bracket before CreateFinalAction runs. Armored brackets only play a
 * snap sound and refuse the drop.
 */
using UnityEngine;
using TalreLin.Algebra;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleKillBubble2 : RlRuleBase
	{
		#region methods
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			if (_Card == null)
			{
				return false;
			}
			CardElementBubble l_Ceb = _Card as CardElementBubble;
			if (l_Ceb == null)
			{
				return false;
			}
			if (l_Ceb.m_IsRecto)
			{
				return false;
			}

			// While m_IsNonAutoFinished is false, only the card already held by
			// m_DeckCardWantsToGo is accepted, and no new wants-to-go action is started.
			if (m_IsNonAutoFinished == false)
			{
				return _Card == m_DeckCardWantsToGo.m_Card;
			}
			// The wants-to-go action starts before the deck check, so it also runs for a card that
			// is then refused because it is not on the deck.
			m_DeckCardWantsToGo = new ActionCard.ActionCardWantsToGo(_Card, RlRuleBase.OverWantsToGo(_Card));
			m_DeckCardWantsToGo.StartAction();
			if (LevelFunc.CardIsOnDeck(_Card) == false)
				return false;

			Board.m_SnapPossibleLeft = true;
			Board.m_SnapPossibleRight = true;
			// The lookup runs once per rule instance and then stays cached; the loop looks up
			// Cercle0 to Cercle3, one object per array slot.
			if (m_ParticleKillBubble == null)
			{
				m_ParticleKillBubble = GameObject.Find("PartKillBubble/CercleExplose");
				m_ParticleKillBubble2 = new GameObject[4];
				for (int l_Cpt = 0; l_Cpt < m_ParticleKillBubble2.Length; l_Cpt++)
				{
					m_ParticleKillBubble2[l_Cpt] = GameObject.Find("PartKillBubble/Cercle" + l_Cpt);
				}
			}
			return true;
		}

		public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart = _Card;
			m_CardStart.m_IsPhantom = true;
			m_CardSnapped = null;
			m_NearestBracket = null;
		}

		public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref TargetInfo _TargetInfo)
		{
			if (LevelController.instance.FindNearestCardWithBracketAtPos(_Evt.m_Pos, m_SnappingRadius, true) != null)
			{
				return true;
			}
			return false;
		}

		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart.m_IsPhantom = false;
			return base.ExecuteDragEnd(_Evt, _Card);
		}

		public bool IsBubble(Card _Card)
		{
			CardGroupAdd l_Cga = _Card as CardGroupAdd;
			if (l_Cga == null)
			{
				return false;
			}

			return l_Cga.HasBracket();
		}

		public CardGroupAdd FindParentBracket(Card _Card)
		{
			Card l_Card = _Card;
			// Tests the card and its ancestors while the counter stays above 2, so the two topmost
			// levels are never tested; with CountLevel 5 it checks the card, its parent and its
			// grandparent.
			for (int l_Cpt = _Card.CountLevel(); l_Cpt > 2; l_Cpt--)
			{
				if (IsBubble(l_Card))
				{
					return l_Card as CardGroupAdd;
				}
				l_Card = l_Card.parent;
			}
			return null;
		}

		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			// The phantom flag is cleared before any early return, so every exit path shows the
			// card again.
			m_CardStart.m_IsPhantom = false;

			if (_Card == null)
			{
				return false;
			}

			m_Mcga = FindParentBracket(_Card);
			if (m_Mcga != null && m_Mcga.m_Bracket != null)
			{
				m_NearestBracket = m_Mcga.m_Bracket;
			}
			else
			{
				return false;
			}

			if (m_NearestBracket.IsArmored())
			{
				StartAction(TalreLin.Algebra.Core.Actions.ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_SnapDetected_snap"));
				return false;
			}

			CreateFinalAction(_Evt, _Card);

			return true;
		}

		private void CreateFinalAction(TalreLin.Algebra.Utilities.MouseController.Evt _Evt, TalreLin.Algebra.Core.Equations.Card _Card)
		{
			m_Mcga.m_CanSimplify = true;

			int l_Nb = 1;
			// One ring per 70 units of group width, at least 1 and at most the array length: width
			// 150 gives 2, width 50 gives 1, width 400 is capped at 4.
			l_Nb = Mathf.Max(1, Mathf.Min((int)m_Mcga.m_WG2.width / 70, m_ParticleKillBubble2.Length));

			Vector3 l_PosWorld = MthDrawX.ParticuleV2ToV3(m_Mcga.m_WG2.center);
			
			// The explosion plays at the pointer, while the rings play at the group's centre.
			m_ParticleKillBubble.transform.localPosition = MthDrawX.ParticuleV2ToV3(_Evt.m_Pos);

			for (int l_Cpt = 0; l_Cpt < l_Nb; l_Cpt++)
			{
				m_ParticleKillBubble2[l_Cpt].transform.localPosition = l_PosWorld;
			}
					
			Vector3 l_Scale = new Vector3(1, 1, 1);
			// Width 500 gives scale 1, so a group 250 wide and 100 high gets x 0.5 and y 0.2.
			l_Scale.x = m_Mcga.m_WG2.width / 500;
			l_Scale.y = m_Mcga.m_WG2.height / 500;
			m_ParticleKillBubble.transform.localScale = l_Scale;
			for (int l_Cpt = 0; l_Cpt < l_Nb; l_Cpt++)
			{
				m_ParticleKillBubble2[l_Cpt].transform.localScale = l_Scale;
			}

			ParticleSystem l_Ps = m_ParticleKillBubble.GetComponent<ParticleSystem>();
			l_Ps.Play();
			for (int l_Cpt = 0; l_Cpt < l_Nb; l_Cpt++)
			{
				ParticleSystem l_Ps2 = m_ParticleKillBubble2[l_Cpt].GetComponent<ParticleSystem>();
				l_Ps2.Play();
			}


			ActionPlaySound l_Aps = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Bubble_destroy");
			StartAction(l_Aps);
			StartAction(new ActionRefreshBoard());
		}

		#endregion
		#region data
		Card m_CardStart;
		/// <summary>
		/// A bracket card counts as a snap target within half a card size of the pointer.
		/// </summary>
		float m_SnappingRadius = AppStatusManager.CardSize / 2f;
		CardGroupAdd m_Mcga;

		public Card m_CardSnapped;
		public CardFuncBracket.Bracket m_NearestBracket;
		private ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;
		GameObject m_ParticleKillBubble;
		GameObject[] m_ParticleKillBubble2;
		#endregion
	}
}
