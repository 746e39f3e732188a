/*
 * Describes one snap zone: the rect where it shows, the rule that created it, the card it stands
 * over, and its orientation. The constructor builds a preview string card placed exactly on the
 * zone, with zero offsets and no shadow, and it throws when no card is given. CopyList rebuilds a
 * list through a private copy constructor. That constructor shares the preview card, rule and
 * associated card by reference and copies only the orientation and flags, so in a copy
 * m_FinalTarget and m_AssociatedCardPos keep their defaults.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlSnapTarget
	{
		public RlSnapTarget(Rect _Where, RlRuleBase _Rule, Card _Card, RlSnapTarget.Orientation _Orientation = RlSnapTarget.Orientation.Complete)
		{
			if (_Card == null)
			{
				throw new ArgumentNullException("null Card");
			}
			this.m_Orientation = _Orientation;
			this.m_SnapToSee = new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);
			this.m_SnapToSee.m_WL2.x = _Where.x;
			this.m_SnapToSee.m_WL2.y = _Where.y;
			this.m_SnapToSee.m_WL2.width = _Where.width;
			this.m_SnapToSee.m_WL2.height = _Where.height;
			// Local and global rects and zooms are set to the same values at unit zoom, so the
			// preview draws at _Where without any parent transform.
			this.m_SnapToSee.m_ZL2 = Vector2.one;
			this.m_SnapToSee.m_WG2 = this.m_SnapToSee.m_WL2;
			this.m_SnapToSee.m_ZG2 = this.m_SnapToSee.m_ZL2;
			this.m_SnapToSee.m_DecalCardX = (this.m_SnapToSee.m_DecalCardY = 0);
			// Starts equal to the zone rect; SetFinalTarget can change it later without moving the
			// preview.
			this.m_FinalTarget = _Where;
			this.m_SnapToSee.m_ShowShadow = false;
			this.m_Rule = _Rule;
			this.m_AssociatedCard = _Card;
		}

		public void SetFinalTarget(Rect _FinalTarget)
		{
			this.m_FinalTarget = _FinalTarget;
		}

		private RlSnapTarget(RlSnapTarget _src)
		{
			this.m_SnapToSee = _src.m_SnapToSee;
			this.m_Rule = _src.m_Rule;
			this.m_AssociatedCard = _src.m_AssociatedCard;
			this.m_Orientation = _src.m_Orientation;
			this.m_IsActive = _src.m_IsActive;
			this.m_IsGauffre = _src.m_IsGauffre;
		}

		public static void CopyList(ref List<RlSnapTarget> _Ldst, List<RlSnapTarget> _Lsrc)
		{
			_Ldst.Clear();
			foreach (RlSnapTarget rlSnapTarget in _Lsrc)
			{
				RlSnapTarget item = new RlSnapTarget(rlSnapTarget);
				_Ldst.Add(item);
			}
		}

		public override string ToString()
		{
			return string.Format("SnapTarget: Card: {0} m_SnapToSee {1} Rule: {2} Orientation {3}", new object[]
			{
				this.m_AssociatedCard,
				this.m_SnapToSee,
				this.m_Rule,
				this.m_Orientation
			});
		}

		public CardElementString m_SnapToSee;

		public Rect m_FinalTarget;

		public readonly RlRuleBase m_Rule;

		/// <summary>
		/// The card this zone acts on; RlRuleXDivX reads it as the partner in its cancellation
		/// animation.
		/// </summary>
		public Card m_AssociatedCard;

		public readonly RlSnapTarget.Orientation m_Orientation;

		public Vector2 m_AssociatedCardPos = Vector2.zero;

		public bool m_IsActive = true;

		public bool m_IsGauffre;

		public enum Orientation
		{
			Complete,
			Left,
			Right,
			Under
		}
	}
}
