/*
 * Draws black bars at the top and bottom of the screen that grow in over m_ApparitionLength
 * seconds, stay until StartDisappearing is called, then shrink away. DoAction moves the bar height
 * according to the state, using fixed time. ComputeRect turns that height into the two rects, and
 * OnGUI paints them with a white texture tinted black. The action finishes only when the shrink
 * completes.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionFakeCinemaScreen : ActionBase
	{
		public enum State
		{
			Invisible,
			Appearing,
			Visible,
			Disappearing
		}

		public ActionFakeCinemaScreen()
		{
			this.m_Tex = (Resources.Load("Images/Fx/white64") as Texture2D);
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.fixedTime;
			this.m_State = ActionFakeCinemaScreen.State.Appearing;
			this.m_BlackRectHeight = 0f;
			// Integer division: a 1080-pixel screen gives 135-pixel bars, and a 1000-pixel one
			// gives 125.
			this.m_BlackRectHeightFinal = (float)(Screen.height / 8);
			this.ComputeRect();
		}

		public void StartDisappearing()
		{
			this.m_StartTime = Time.fixedTime;
			this.m_State = ActionFakeCinemaScreen.State.Disappearing;
		}

		public override bool DoAction()
		{
			ActionFakeCinemaScreen.State state = this.m_State;
			// The Visible and Invisible states fall through and keep returning true, so the action
			// stays alive until a disappearance ends.
			if (state != ActionFakeCinemaScreen.State.Appearing)
			{
				if (state == ActionFakeCinemaScreen.State.Disappearing)
				{
					// Mirror of the growth, shrinking from the final height toward zero.
					this.m_BlackRectHeight = this.m_BlackRectHeightFinal - (Time.fixedTime - this.m_StartTime) * this.m_BlackRectHeightFinal / this.m_ApparitionLength;
					if (Time.fixedTime > this.m_StartTime + this.m_ApparitionLength)
					{
						this.m_State = ActionFakeCinemaScreen.State.Invisible;
						this.m_BlackRectHeight = 0f;
						this.ComputeRect();
						return false;
					}
				}
			}
			else
			{
				// Linear growth: with a final height of 135 and a length of 1, 0.5 s in gives
				// 67.5.
				this.m_BlackRectHeight = (Time.fixedTime - this.m_StartTime) * this.m_BlackRectHeightFinal / this.m_ApparitionLength;
				if (Time.fixedTime > this.m_StartTime + this.m_ApparitionLength)
				{
					this.m_State = ActionFakeCinemaScreen.State.Visible;
					this.m_BlackRectHeight = this.m_BlackRectHeightFinal;
				}
			}
			this.ComputeRect();
			return true;
		}

		public void ComputeRect()
		{
			this.m_RectTop.x = 0f;
			this.m_RectTop.y = 0f;
			this.m_RectTop.width = (float)Screen.width;
			this.m_RectTop.height = this.m_BlackRectHeight;
			this.m_RectBottom.x = 0f;
			// The bottom bar is anchored to the screen bottom, so it grows upward.
			this.m_RectBottom.y = (float)Screen.height - this.m_BlackRectHeight;
			this.m_RectBottom.width = (float)Screen.width;
			this.m_RectBottom.height = this.m_BlackRectHeight;
		}

		public override bool OnGUI()
		{
			if (this.m_State == ActionFakeCinemaScreen.State.Invisible)
			{
				return false;
			}
			Color color = GUI.color;
			GUI.color = Color.black;
			GUI.DrawTexture(this.m_RectTop, this.m_Tex);
			GUI.DrawTexture(this.m_RectBottom, this.m_Tex);
			GUI.color = color;
			return true;
		}

		public ActionFakeCinemaScreen.State m_State;

		public float m_StartTime;

		public float m_BlackRectHeight;

		public float m_BlackRectHeightFinal;

		public float m_ApparitionLength = 1f;

		public Rect m_RectTop;

		public Rect m_RectBottom;

		public Texture2D m_Tex;
	}
}
