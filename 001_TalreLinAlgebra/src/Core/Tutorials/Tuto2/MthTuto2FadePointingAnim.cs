/*
 * Shows the pointing hand at a fixed spot, holds it for m_WaitBeforeFadeDuration, then fades its
 * alpha from m_StartAlpha to m_EndAlpha over m_FadeDuration. StartAction builds the texture from
 * the public fields, so callers set them before starting. Once the total time has passed, DoAction
 * moves to StopFadePointingHand, which clears the textures; the result of each frame comes from
 * the base DoAction.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    /// <summary>
    /// Display an handpoint animation
    /// </summary>
    public class MthTuto2FadePointingAnim : MthTutoTextArrow
    {
        enum State
        {
            ShowPointingHand,
            StartFadePointingHand,
            StopFadePointingHand,
        }
        State m_State;
        float m_StateStartTime;

        /// <summary>
        /// Point the hand is drawn at, before m_TutoHandOffset is added.
        /// </summary>
        public Vector2 m_StartPos = Vector2.zero;

        public float m_WaitBeforeFadeDuration = 0;
        public float m_FadeDuration = 0.5f;
        public float m_StartAlpha = 1;
        public float m_EndAlpha = 0;
        float m_TotalDuration;

        public MthTuto2FadePointingAnim():base() { }

        public override void StartAction()
        {
            Clear();
            base.StartAction();

            PrepareFadeHand();
        }

        /// <summary>
        /// Initialize the pointing hand
        /// </summary>
        public void PrepareFadeHand()
        {
            Clear();
            // Pointing hand
            Texture2D HandPoint = (Texture2D)Resources.Load("Images/Tutorial/HandPoint");
            AddTexture(
                new Rect(m_StartPos.x + m_TutoHandOffset.x, m_StartPos.y + m_TutoHandOffset.y,
                HandPoint.width,
                HandPoint.height),
                m_StartAlpha, m_EndAlpha, m_FadeDuration,
                HandPoint, 0, m_WaitBeforeFadeDuration, 0);

            // Time until the fade ends; for example, a 0.5 s wait plus the default 0.5 s fade
            // gives 1 s.
            m_TotalDuration = m_FadeDuration + m_WaitBeforeFadeDuration;

            base.StartAction();

            m_State = State.StartFadePointingHand;

            m_StateStartTime = Time.time;
        }

        /// <summary>
        /// Stop fade the pointing hand
        /// </summary>
        public void StopFade()
        {
            // Clearing removes the hand texture, so nothing stays drawn after the fade.
            Clear();
            base.StartAction();

            m_State = State.StopFadePointingHand;

            m_StateStartTime = Time.time;
        }

        public override bool DoAction()
        {
            switch (m_State)
            {
                case State.StartFadePointingHand:
                    if (Time.time > m_StateStartTime + m_TotalDuration)
                    {
                        StopFade();
                    }
                    break;

                case State.StopFadePointingHand:

                    break;
            }

            return base.DoAction();
        }
    }
}
