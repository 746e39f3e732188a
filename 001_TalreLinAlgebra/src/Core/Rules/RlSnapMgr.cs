/*
 * Holds the static snap state that rules share during a drag. Rules fill it with cards flagged as
 * snappable and with zone targets; Update refreshes each zone's preview geometry, OnGUI draws the
 * previews, and StopSnap clears the flags and zones at the end. Start must run before DrawGUI,
 * because it creates the snap effect object that m_SnapFx refers to.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Fx;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlSnapMgr
	{
		public static void Start()
		{
			UnityEngine.Object.Instantiate(Resources.Load("Anims/FxSnap/FxSnap"));
			RlSnapMgr.m_SnapFx = FxSnap.GetInstance();
			RlSnapMgr.m_SnapFx.ShowFx(false);
		}

		public static void AddCardTarget(Card mcb)
		{
			mcb.m_IsSnapPossible = true;
			RlSnapMgr.m_LCardTarget.Add(mcb);
		}

		public static void AddSnapTarget(RlSnapTarget _rst)
		{
			RlSnapMgr.m_LSnapTarget.Add(_rst);
		}

		public static void OnGUI()
		{
			foreach (RlSnapTarget rlSnapTarget in RlSnapMgr.m_LSnapTarget)
			{
				rlSnapTarget.m_SnapToSee.DrawCard();
			}
		}

		public static void Update()
		{
			foreach (RlSnapTarget rlSnapTarget in RlSnapMgr.m_LSnapTarget)
			{
				if (rlSnapTarget.m_SnapToSee != null)
				{
					// Unit zoom and zero offset keep the preview at exactly the rect it was built
					// with.
					rlSnapTarget.m_SnapToSee.ComputeZoomAndWhereGlobal(Vector2.zero, Vector2.one);
				}
			}
		}

		/// <summary>
		/// Resets the flags on every registered card and on both board sides, then drops all zone
		/// targets.
		/// </summary>
		public static void StopSnap()
		{
			foreach (Card card in RlSnapMgr.m_LCardTarget)
			{
				card.m_IsSnapPossible = false;
				card.m_IsSnapSelected = false;
			}
			Board.m_SnapPossibleLeft = false;
			Board.m_SnapPossibleRight = false;
			RlSnapMgr.m_LSnapTarget.Clear();
		}

		public static void DrawGUI()
		{
			RlSnapMgr.m_SnapFx.DrawGUI();
		}

		/// <summary>
		/// Filled by AddCardTarget and read by rules while they search for a target.
		/// </summary>
		public static List<Card> m_LCardTarget = new List<Card>();

		public static List<RlSnapTarget> m_LSnapTarget = new List<RlSnapTarget>();

		public static FxSnap m_SnapFx;
	}
}
