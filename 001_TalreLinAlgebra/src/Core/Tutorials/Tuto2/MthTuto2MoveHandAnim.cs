/*
 * Builds a hand hint that moves from m_StartPos to m_EndPos using the MthTutoTextArrow texture
 * list. An optional faint card texture can slide with the hand, and a swipe trail object can
 * follow it. PrepareAction clears the list, adds the card if there is one, adds the hand, and only
 * then calls the base PrepareAction. DoAction moves the trail to the current animated position
 * before stepping the base animation, and EndAction destroys the trail. Card and hand get the same
 * three phase durations (idle, move, idle), so they stay in step.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2MoveHandAnim : MthTutoTextArrow
	//--------------------------------------------------
	{
		//----------------------------------------------
		public				bool		m_IsPointingHand = true;
		public				Vector2		m_StartPos	= Vector2.zero;
		public				Vector2		m_EndPos	= Vector2.zero;
		public				Vector2		m_TexOffsetPos	= Vector2.zero;
		public				float		m_IdlePhase1Duration = 0;
		public				float		m_MvtPhase2Duration = 1;
		public				float		m_IdlePhase3Duration = 0;
		public				Texture2D	m_TexCard;
		
		public				bool		m_HasSwipeTrail;
		protected	        GameObject  m_SwipeTrail;
		protected           Vector2     m_SwipeTrailOffset = new Vector2(40, 40);
		//----------------------------------------------
		
		//----------------------------------------------
		public override void PrepareAction()
		//----------------------------------------------
		{
			// Dual Mvt
			string resPath = m_IsPointingHand ? "HandPoint" : "HandDrag";
			// m_IsPointingHand picks the "HandPoint" or "HandDrag" image under Images/Tutorial.
			Texture2D tex = Resources.Load("Images/Tutorial/" + resPath) as Texture2D;

			// Clearing first keeps a repeated PrepareAction from stacking textures from an earlier
			// run.
			Clear();
			if(m_TexCard != null)
			{
				AddTexture(m_StartPos + m_TexOffsetPos, m_EndPos + m_TexOffsetPos, m_MvtPhase2Duration, m_TexCard, 0.0f, m_IdlePhase1Duration, m_IdlePhase3Duration);
				// The card was just appended, so it is the last entry. Its alpha goes only from
				// 0.3 to 0.31, so it stays a faint ghost for the whole move.
				ShowTexture show = m_LTexture[m_LTexture.Count - 1];
				show.m_StartAlpha = 0.3f;
				show.m_EndAlpha = 0.31f;
			}
			// The hand is shifted by m_TutoHandOffset, not by m_TexOffsetPos, so the hand and card
			// offsets can be set apart.
			AddTexture(m_StartPos + m_TutoHandOffset, m_EndPos + m_TutoHandOffset, m_MvtPhase2Duration, tex, 0.0f, m_IdlePhase1Duration, m_IdlePhase3Duration);
			
			// Reset anim
			base.PrepareAction();
            
            // Add Swipe trail
            if(m_HasSwipeTrail)
            {
                // This runs after the base reset, so it reads the reset animation's position. The
                // trail sits at that position plus (40,40) by default, converted to 3D by
                // MthDrawX.
                Vector3 pos = MthDrawX.ParticuleV2ToV3(m_CurrentActionShowTexture.m_Pos + m_SwipeTrailOffset);
                var swipeTrail = Resources.Load("Anims/FxTrail/FxSwipeTrail") as GameObject;
                m_SwipeTrail = GameObject.Instantiate(swipeTrail, pos, Quaternion.identity);
            }
		}
		
		//----------------------------------------------
		public override bool DoAction()
		//----------------------------------------------
		{
            // Update swipe trail
            if(m_SwipeTrail != null)
            {
                Vector3 pos = MthDrawX.ParticuleV2ToV3(m_CurrentActionShowTexture.m_Pos + m_SwipeTrailOffset);
                m_SwipeTrail.transform.position = pos;
            }
            
            // Base call
			return base.DoAction();
		}
        
        //----------------------------------------------
        public override void EndAction()
        //----------------------------------------------
        {
            // Base call
            base.EndAction();
            
            // Delete swipe trail
            if(m_SwipeTrail != null)
            {
                GameObject.Destroy(m_SwipeTrail);
                // Clearing the field makes a later DoAction or EndAction skip the destroyed
                // object.
                m_SwipeTrail = null;
            }
        }
	}
}
