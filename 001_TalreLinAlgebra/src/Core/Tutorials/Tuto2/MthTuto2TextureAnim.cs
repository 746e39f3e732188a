/*
 * Moves the pointing-hand image in a straight line from m_StartPos to m_EndPos over m_MvtDuration
 * seconds (6 by default). It clears earlier textures first, then resets the animation through the
 * base PrepareAction.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2TextureAnim : MthTutoTextArrow
	//--------------------------------------------------
	{
		//----------------------------------------------
		public				Texture2D   m_TexCard;
		public				Vector2		m_StartPos = Vector2.zero;
		public				Vector2		m_EndPos   = Vector2.zero;
		public				float		m_MvtDuration = 6.0f;
		//----------------------------------------------
		
		//----------------------------------------------
		public override void PrepareAction()
		//----------------------------------------------
		{
			Texture2D tex = Resources.Load("Images/Tutorial/HandPoint") as Texture2D;
			
			// Clearing first leaves only this one hand movement in the list when the base resets
			// the animation.
			Clear();
			AddTexture(m_StartPos, m_EndPos, m_MvtDuration, tex, 0.0f, false);
			
			// Reset anim
			base.PrepareAction();
		}
	}
}
