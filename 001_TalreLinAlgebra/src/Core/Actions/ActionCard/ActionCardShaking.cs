/*
 * Makes a card pulse by alternating two zoom actions: one toward the given zoom, the other back to
 * the zoom the card had at construction, each lasting _OneZoomLength. Both target the card's
 * current position, so only the scale changes. When one zoom reports it is done, the other is
 * restarted. After _HowLong seconds the card's zoom is restored and DoAction returns false.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	public class ActionCardShaking : ActionCardBase
	{
		public int m_CurrentZoom = 1;
		public ActionCardZoom m_Zoom1;
		public ActionCardZoom m_Zoom2;
		public float m_TimeStart;
		public float m_TimeLength;

		public ActionCardShaking(Equations.Card _Card, Vector2 _zoom, float _OneZoomLength, float _HowLong)
		{
			SetCard(_Card);
			Vector2 wherePos;
			wherePos.x = m_Card.m_WL2.x;
			wherePos.y = m_Card.m_WL2.y;
			m_Zoom1 = new ActionCardZoom(_Card, wherePos, _zoom, _OneZoomLength);
			m_Zoom2 = new ActionCardZoom(_Card, wherePos, _Card.m_ZL2, _OneZoomLength);
			m_TimeLength = _HowLong;
		}

		public override void StartAction()
		{
			m_CurrentZoom = 1;
			m_Zoom1.StartAction();
			m_TimeStart = Time.time;
		}

		public override bool DoAction()
		{
			if (Time.time >= m_TimeStart + m_TimeLength)
			{
				m_Card.m_ZL2 = m_Zoom2.m_ZoomToGo;
				return false;
			}
			if (m_CurrentZoom == 1)
			{
				if (m_Zoom1.DoAction() == false)
				{
					m_CurrentZoom = 2;
					m_Zoom2.StartAction();
				}
			}
			else if (m_Zoom2.DoAction() == false)
			{
				m_CurrentZoom = 1;
				m_Zoom1.StartAction();
			}
			return true;
		}
	}
}
