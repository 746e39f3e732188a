/*
 * Moves a card along a list of PosTarget keyframes and draws it. DoAction blends position, zoom
 * and alpha between the surrounding keyframes, then recomputes the card's local and global layout.
 * OnGUI applies the alpha and draws the card. Both return false once m_HowLong seconds have passed
 * since StartAction, or after EndAction has dropped the card. Each constructor builds two
 * keyframes, the second created with _HowLong.
 */
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	using Equations;
	using ActionStandard;
	using Utilities;
	using UnityEngine;

	public class ActionDrawCard : Actions.ActionStandard.ActionBase
	{
		public Card m_Card;

		public Vector2 m_Pos;
		public Vector2 m_Zoom;
		public float m_Alpha;

		public float m_HowLong;
		public float m_StartTime;

		public List<PosTarget> m_LPosTarget = new List<PosTarget>();

		public ActionDrawCard(Card _Card, Vector2 _Pos, Vector2 _Zoom, float _HowLong)
		{
			m_Card = _Card;
			// The card's local x and y are zeroed; its placement is then supplied through m_Pos to
			// ComputeGlobal.
			m_Card.m_WL2.x = 0.0f;
			m_Card.m_WL2.y = 0.0f;
			m_Pos = _Pos;
			m_Zoom = _Zoom;
			m_HowLong = _HowLong;
			m_LPosTarget.Clear();

			PosTarget t = new PosTarget(_Pos, m_Zoom, 0.0f, 1.0f, 0.0f);
			m_LPosTarget.Add(t);

			t = new PosTarget(_Pos, m_Zoom, _HowLong, 1.0f, 0.0f);
			m_LPosTarget.Add(t);
		}

		public ActionDrawCard(Card _Card, Vector2 _StartPos, Vector2 _EndPos, Vector2 _Zoom, float _HowLong)
		{
			m_Card = _Card;
			m_Card.m_WL2.x = 0.0f;
			m_Card.m_WL2.y = 0.0f;
			m_Pos = _StartPos;
			m_Zoom = _Zoom;
			m_HowLong = _HowLong;
			m_LPosTarget.Clear();

			PosTarget t = new PosTarget(_StartPos, m_Zoom, 0.0f, 1.0f, 0.0f);
			m_LPosTarget.Add(t);

			t = new PosTarget(_EndPos, m_Zoom, _HowLong, 1.0f, 0.0f);
			m_LPosTarget.Add(t);
		}

		/// <summary>
		/// Replaces only the first keyframe and the current position; the three-argument PosTarget
		/// is built without a zoom.
		/// </summary>
		public void SetStartingPos(Vector2 _P)
		{
			PosTarget p = new PosTarget(_P, 0.0f, 1.0f);
			m_LPosTarget[0] = p;
			m_Pos = _P;
		}

		public Vector2 ComputePos(float _T)
		{
			float timeUsed = _T - m_StartTime;
			int theChangePosId = 0;

			// This picks the last keyframe, from index 1 to the second-to-last, whose time is
			// before the elapsed time, or index 0 if none; with the two keyframes the constructors
			// create, the loop never runs.
			for (int i = 1; i < m_LPosTarget.Count - 1; i++)
			{
				if (m_LPosTarget[i].m_Time < timeUsed)
				{
					theChangePosId = i;
				}
			}

			// The fraction of the current segment that has elapsed. For example, keyframe times of
			// 0 and 2 with 0.5 seconds elapsed give 0.25. It then passes through
			// MathUtility.AsPercent before blending.
			float rapport = (timeUsed - m_LPosTarget[theChangePosId].m_Time) / (m_LPosTarget[theChangePosId + 1].m_Time - m_LPosTarget[theChangePosId].m_Time);

			rapport = MathUtility.AsPercent(rapport);

			Vector2 p = m_LPosTarget[theChangePosId].m_P * (1.0f - rapport) + m_LPosTarget[theChangePosId + 1].m_P * rapport;
			m_Alpha = m_LPosTarget[theChangePosId].m_Alpha * (1.0f - rapport) + m_LPosTarget[theChangePosId + 1].m_Alpha * rapport;
			m_Zoom = m_LPosTarget[theChangePosId].m_Zoom * (1.0f - rapport) + m_LPosTarget[theChangePosId + 1].m_Zoom * rapport;

			return p;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			// Called only for its side effect of setting alpha and zoom from the first keyframe
			// before the first draw; the returned position is ignored.
			ComputePos(m_StartTime);
		}

		public override void EndAction()
		{
			m_Card = null;
		}

		public override bool DoAction()
		{
			if (m_Card == null)
			{
				return false;
			}

			if (Time.time - m_StartTime >= m_HowLong)
				return false;

			m_Pos = ComputePos(Time.time);

			m_Card.ComputeLocal();
			m_Card.ComputeGlobal(m_Zoom, m_Pos);

			return true;
		}

		public override bool OnGUI()
		{
			if (m_Card == null)
			{
				return false;
			}

			if (Time.time - m_StartTime >= m_HowLong)
				return false;

			m_Card.SetAlpha(m_Alpha);
			m_Card.DrawCard();
			return true;
		}

	};
}
