/*
 * Slides the "HandPayAttention" image from m_StartPos minus m_MoveOffsetPos to m_StartPos over
 * m_MovementDuration, then resets the animation through the base class. With the defaults, a start
 * of (100,50) gives a move from (80,50) to (100,50) in 0.5 s.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
	

using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2PayAttentionAnim : MthTutoTextArrow
	//--------------------------------------------------
	{
		//----------------------------------------------
		public				Vector2		m_StartPos = Vector2.zero;
		public              Vector2     m_MoveOffsetPos = new Vector2(20, 0);
		public				float		m_MovementDuration = 0.5f;
		public				float		m_ActionDuration = 5.0f;
		//----------------------------------------------
		
		//----------------------------------------------
		public override void PrepareAction()
		//----------------------------------------------
		{
			Texture2D tex = Resources.Load("Images/Tutorial/HandPayAttention") as Texture2D;
			AddTexture(m_StartPos - m_MoveOffsetPos, m_StartPos, m_MovementDuration, tex, 0.0f, true);
			
			// Reset anim
			base.PrepareAction();
		}
	}
}
