using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using UnityEngine;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// Radar rings around a card: a ring grows from its centre to m_RadiusMax while fading, once per m_Duration.
	/// DoAction lasts one ring; OnGUI keeps drawing rings until the action is dropped.
	/// </summary>
	public class ActionRadar : ActionCardBase
	{
		public Texture2D m_TexRadar = Resources.Load("Images/Fx/Radar") as Texture2D;

		public float m_Duration = 1.5f;

		public float m_RadiusMax = 200f;

		protected Vector2 m_Center;

		protected float m_StartTime;

		public void SetCenter(Vector3 _Center)
		{
			m_Center = _Center;
		}

		public void SetCardCenter(Card _Card)
		{
			SetCard(_Card);
			if (_Card != null)
				m_Center = _Card.GetVisibleCardRect().center;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
		}

		public override bool DoAction()
		{
			return Time.time - m_StartTime < m_Duration;
		}

		protected float Radius()
		{
			return m_RadiusMax * ((Time.time - m_StartTime) % m_Duration) / m_Duration;
		}

		public override bool OnGUI()
		{
			float r = Radius();
			Color color = GUI.color;
			GUI.color = new Color(1f, 1f, 1f, 1f - r / m_RadiusMax);
			GUI.DrawTexture(GUIUtility.AdaptToScreenRect(new Rect(m_Center.x - r, m_Center.y - r, 2f * r, 2f * r), false), m_TexRadar);
			GUI.color = color;
			return true;
		}
	}

	/// <summary>
	/// One radar ring from the X card that marks the rects in its way (the other cards of its side) as it
	/// reaches them.
	/// </summary>
	public class ActionRadarDetector : ActionRadar
	{
		private List<Rect> m_LBlock = new List<Rect>();

		public void SetLBlock(List<Rect> _LBlock)
		{
			m_LBlock = _LBlock;
		}

		public void UpdateCenter(Vector2 _Center)
		{
			SetCenter(_Center);
		}

		public override bool OnGUI()
		{
			base.OnGUI();
			foreach (Rect block in m_LBlock)
			{
				if (GeometryUtility.DistToRect(block, m_Center) < Radius() && CardElementString.m_TexSnapSelected != null)
					GUI.DrawTexture(GUIUtility.AdaptToScreenRect(block, false), CardElementString.m_TexSnapSelected);
			}
			return true;
		}
	}
}
