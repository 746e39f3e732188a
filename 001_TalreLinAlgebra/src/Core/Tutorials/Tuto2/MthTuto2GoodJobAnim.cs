/*
 * Shows a good-job hand that fades in over m_FadeInDuration, stays for m_DisplayDuration, then
 * fades out over m_FadeOutDuration. The fade-in texture is built at StartAction, and DoAction
 * swaps it for a fade-out texture once the first two durations have elapsed; with the defaults the
 * swap comes at 1.333 s.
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
    /// Display a good job hand animation
    /// </summary>
    public class MthTuto2GoodJobAnim : MthTutoTextArrow
    {
        enum State
        {
            ShowGoodJobHand,
            FadeOut,
        }
        State m_State;
        float m_StateStartTime;

        /// <summary>
        /// The hand is drawn at this point at the texture's own size, with no hand offset.
        /// </summary>
        public Vector2 m_StartPos = Vector2.zero;
        public Texture2D m_Tex;
        public float m_DisplayDuration = 1;
        public float m_FadeInDuration = 0.333f;
        public float m_FadeOutDuration = 0.333f;

        public MthTuto2GoodJobAnim():base()
        {
            // Loaded per instance; the texture's width and height are read when the rectangles are
            // built.
            m_Tex = (Texture2D)Resources.Load("Images/Tutorial/HandGoodJob");
        }

        public override void StartAction()
        {
            // Here base.StartAction runs only inside PrepareGoodJobHand, after the texture has
            // been added.
            Clear();
            PrepareGoodJobHand();
        }

        void PrepareGoodJobHand ()
        {
            AddTexture(
                new Rect(m_StartPos.x, m_StartPos.y,
                m_Tex.width,
                m_Tex.height),
                0, 1, m_FadeInDuration,
                m_Tex, 0,0,m_DisplayDuration);

            base.StartAction();

            m_State = State.ShowGoodJobHand;

            m_StateStartTime = Time.time;
        }

        void StartFadeOut ()
        {
            // The fade-in texture is cleared so that only the fading-out copy is drawn.
            Clear();
            AddTexture(
                new Rect(m_StartPos.x, m_StartPos.y,
                m_Tex.width,
                m_Tex.height),
                1, 0, m_FadeOutDuration,
                m_Tex, 0, false);

            base.StartAction();

            m_State = State.FadeOut;

            m_StateStartTime = Time.time;
        }

        public override bool DoAction()
        {
            switch (m_State)
            {
                case State.ShowGoodJobHand:
                    if (Time.time > m_StateStartTime + m_FadeInDuration + m_DisplayDuration)
                    {
                        StartFadeOut();
                    }
                    break;

                case State.FadeOut:
                    break;
            }

            return base.DoAction();
        }
    }
}
