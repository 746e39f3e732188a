/*
 * Animates a stamp image that shrinks from full-screen size to 300×200 and plays a stamp sound
 * once partway through. The constructor fixes the rectangle's position and resets the timers.
 * DoAction then updates the rectangle's size each frame, and OnGUI draws it. The animation keeps
 * running until the level has ended and the history line is closed, after which DoAction returns
 * false.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionStamp : ActionBase {

        public float m_Timer = 0f;
        public Texture2D m_TxtStamp = Resources.Load("Images/Fx/approuved") as Texture2D;
        public bool m_DoAction = true;

        private Vector2 m_StartPos = Vector2.zero;
        private Vector2 m_StartSize = Vector2.zero;

        private Vector2 m_FinishPos = Vector2.zero;
        private Vector2 m_FinishSize = Vector2.zero;
        public float m_Speed = 1.0f;

        private bool m_Done = false;
        private Rect m_DrawRect = new Rect(0, 0, 0, 0);

        public ActionStamp () 
        {
            m_StartPos.x = Screen.width / 2f;
            m_StartPos.y = Screen.height / 2f;

            m_StartSize.x = Screen.width;
            m_StartSize.y = Screen.height;

            m_FinishPos.x = Screen.width / 2f;
            m_FinishPos.y = Screen.height / 2f;
            
            m_FinishSize.x = 300;
            m_FinishSize.y = 200;

            m_DrawRect.x = Screen.width / 2f;
            // Position is set only here, and DoAction changes just the width and height.
            m_DrawRect.y = Screen.height / 2f + 100f;

            m_Timer = 0;
            m_DoAction = true;
            m_Done = false;
        }


        public  override bool DoAction()
        {
            if (!m_DoAction)
            {
                return false;
            }
            // Stopping takes effect on the next call, so this frame still updates the size and
            // returns true.
            if (ScPlayBase.m_CurrentScene.historyManager.m_LevelEnded && CardLineHistory.m_HistState == CardLineHistory.State.CLOSE)
            {
                m_DoAction = false;
            }

            // Vector2.Lerp clamps its factor to 0..1, so once m_Timer × m_Speed reaches 1 the size
            // stays at 300×200.
            Vector2 m_actualSize = Vector2.Lerp(m_StartSize, m_FinishSize, m_Timer * m_Speed);

            // Speed grows by 0.1 per call rather than per second, so the shrink speeds up with
            // frame count. At 60 fps, after 20 calls the factor is 20/60 × 3.0 = 1.0.
            m_Speed += 0.1f;
            m_Timer += Time.deltaTime;

            // m_Done limits the sound to one play. At 60 fps the product first exceeds 0.7 on the
            // 17th call (17/60 × 2.7 ≈ 0.77).
            if (m_Timer * m_Speed > 0.7f && !m_Done)
            {
                m_Done = true;
                AudioManager.PlayClip2D("Sons/SndEff_Stamp", 5f);
            }

            m_DrawRect.width = m_actualSize.x;
            m_DrawRect.height = m_actualSize.y;

            return true;
        }

        public override void StartAction()
        {
        }


        public override bool OnGUI()
        {
            // Drawn on every call, even after DoAction has stopped updating the size.
            GUI.DrawTexture(Utilities.GUIUtility.AdaptToScreenRect(m_DrawRect, false), m_TxtStamp);
            return true;
        }

        public override void EndAction()
        {
        }
    }
}
