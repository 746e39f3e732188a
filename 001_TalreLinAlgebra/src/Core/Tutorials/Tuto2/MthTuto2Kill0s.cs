/*
 * Runs a repeating hint for the first 0 card on the left side of the equation: a hand fades in
 * over it, taps or double-taps it, then fades out, and a new-power message can show at the same
 * time. DoAction steps a state machine through Intro, FadeIn, PointAndMove, Click, FadeOut and
 * InGame. It ends each stage's animation when that animation's DoAction returns false and starts
 * the next, while OnGUI draws the animation the current state owns. The class keeps its own
 * timers, a 6 s intro and then replays from InGame after m_RemindTimer, and any key press or
 * enable change aborts the hint back to InGame.
 */
using UnityEngine;
using System.Collections.Generic;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using ActionMisc = TalreLin.Algebra.Core.Actions.ActionMisc;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    /// <summary>
    /// Display a tutorial for 0 / x = 0
    /// </summary>
    public class MthTuto2Kill0s : MthTutoBase
    {
        enum State
        {
            Intro,
            FadeIn,
            PointAndMove,
            Click,
            FadeOut,
            InGame
        }
        State m_State;

        MthTuto2MoveHandAnim m_Tuto2MoveHand;
        MthTuto2ClickHandAnim m_Tuto2ClickHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;
        MthTuto2CardArrivedOnBoard m_Tuto2CardOnBoard;

        /// <summary>
        /// Set before StartAction to also run the new-power message alongside the hint.
        /// </summary>
        public bool m_ShowNewPowerMsg;
        public ActionMisc.ActionNewPower m_ActionNewPower;

        /// <summary>
        /// Reference card of value 0, passed to CountCard as the card to match on the board.
        /// </summary>
        CardElementNumber m_CardZero;
        Vector2 m_CardZeroPos;

        /// <summary>
        /// Seconds after StartAction before the first hand appears.
        /// </summary>
        float m_DelayIntro = 6.0f;
        /// <summary>
        /// Starts at 0, so the first time InGame is waited in, the hint replays as soon as time
        /// passes m_StartTime; it is then set to 1 s between replays.
        /// </summary>
        float m_RemindTimer;

        public MthTuto2Kill0s():base()
        {
            m_CardZero = new CardElementNumber(0,CardPrototype.CardType.Pokemon);
        }

        Vector2 GetCardZeroPos ()
        {
            List<Card> LCards = new List<Card>();
            // Only the left side of the equation is searched and the first match is used; with no
            // 0 card the point falls back to Vector2.zero.
            var groupAdd = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
            groupAdd.CountCard(LCards, m_CardZero, false);
            if (LCards.Count == 0)
                return Vector2.zero;
            var card = LCards[0];
            Vector2 cardSize = card.GetGlobalSize();
            // The hand point is half a card height above the card's position.
            return card.GetGlobalPos() - new Vector2(0, cardSize.y / 2f);
        }

        public override void StartAction()
        {
            m_Type = Type.InGameInfo;
            
            if (m_ShowNewPowerMsg)
            {
                m_ActionNewPower = new ActionNewPower();
                m_ActionNewPower.StartAction();
            }

            // The intro timer starts here; the base StartAction is not called.
            m_State = State.Intro;
            m_StartTime = Time.time;
        }

        private Vector2 GetHandStartPos()
        {
            return GetCardZeroPos();
        }

        private void StartFadeIn()
        {
            m_State = State.FadeIn;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_StartPos = GetHandStartPos();
            // The fade is reversed so the hand appears, with alpha going from 0 to 1.
            m_Tuto2FadeHand.m_StartAlpha = 0;
            m_Tuto2FadeHand.m_EndAlpha = 1;
            m_Tuto2FadeHand.StartAction();
        }

        private void StartMoveHand()
        {
            // The card point is captured once here and reused by the click and fade-out stages, so
            // those stages do not follow a card that moves later.
            m_CardZeroPos = GetCardZeroPos();
            m_State = State.PointAndMove;
            m_Tuto2MoveHand = new MthTuto2MoveHandAnim();
            m_Tuto2MoveHand.m_IsPointingHand = true;
            m_Tuto2MoveHand.m_StartPos = GetHandStartPos();
            // Start and end are the same point, so the hand stays over the card through the three
            // phases, about 1.5 s in total (0.333 + 0.666 + 0.5).
            m_Tuto2MoveHand.m_EndPos = m_CardZeroPos;
            m_Tuto2MoveHand.m_IdlePhase1Duration = 0.333f;
            m_Tuto2MoveHand.m_MvtPhase2Duration = 0.666f;
            m_Tuto2MoveHand.m_IdlePhase3Duration = 0.5f;
            m_Tuto2MoveHand.StartAction();
        }

        private void StartClickHand()
        {
            m_State = State.Click;
            m_Tuto2ClickHand = new MthTuto2ClickHandAnim();
            // Shows a double tap when the app uses double-click control.
            m_Tuto2ClickHand.m_OptionDoubleClick = TalreLin.Algebra.App.AppStatusManager.UseDoubleClickControl;
            m_Tuto2ClickHand.m_ClickPos = m_CardZeroPos;
            m_Tuto2ClickHand.StartAction();
        }

        private void StartFadeOut()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_StartPos = m_CardZeroPos;
            m_Tuto2FadeHand.StartAction();
        }

        private void SetInGameMode()
        {
            m_State = State.InGame;
            m_Type = Type.InGameInfo;
            // Restarts the timer, so the next replay waits m_RemindTimer from now.
            m_StartTime = Time.time;
        }

        protected void AbortAll()
        {
            // Every existing animation is ended and the timer restarts, so after any abort the
            // hint replays from InGame once m_RemindTimer has passed.
            m_StartTime = Time.time;
            if (m_Tuto2FadeHand != null)
            {
                m_Tuto2FadeHand.EndAction();
            }

            if (m_Tuto2MoveHand != null)
            {
                m_Tuto2MoveHand.EndAction();
            }

            if (m_Tuto2ClickHand != null)
            {
                m_Tuto2ClickHand.EndAction();
            }

            m_State = State.InGame;
        }

        ////////////////////////////////////////////////////////////

        public override void SetEnabled(bool _Enabled)
        {
            base.SetEnabled(_Enabled);
            // Both enabling and disabling reset the hint to InGame.
            AbortAll();
        }

        public override bool DoAction()
        {
            if (!m_IsEnabled)
                return false;

            if (m_ActionNewPower != null)
            {
                m_ActionNewPower.DoAction();
            }

            // A key held this frame aborts the hint, and the frame returns false.
            if (Input.anyKey)
            {
                AbortAll();
                return false;
            }

            switch (m_State)
            {
                //------------------------------------
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                        StartFadeIn();
                    break;

                case State.FadeIn:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        StartMoveHand();
                    }

                    break;

                case State.PointAndMove:
                    if (!m_Tuto2MoveHand.DoAction())
                    {
                        m_Tuto2MoveHand.EndAction();
                        m_Tuto2MoveHand = null;
                        StartClickHand();
                    }
                    break;

                case State.Click:
                    if (!m_Tuto2ClickHand.DoAction())
                    {
                        m_Tuto2ClickHand.EndAction();
                        m_Tuto2ClickHand = null;
                        StartFadeOut();
                    }
                    break;

                case State.FadeOut:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }

                    break;

                //------------------------------------
                case State.InGame:
                    // The timer is set to 1 s after the first replay, so the following replays are
                    // spaced by 1 s.
                    if (Time.time > m_StartTime + m_RemindTimer)
                    {
                        m_RemindTimer = 1;
                        StartFadeIn();
                    }
                    break;
            }

            return true;
        }

        public override bool OnGUI()
        {
            if (!m_IsEnabled)
                return false;
            if (m_ActionNewPower != null)
                m_ActionNewPower.OnGUI();
            // FadeIn and FadeOut share m_Tuto2FadeHand, while Intro and InGame have nothing to
            // draw.
            switch (m_State)
            {
                case State.PointAndMove:
                    m_Tuto2MoveHand.OnGUI();
                    break;

                case State.Click:
                    m_Tuto2ClickHand.OnGUI();
                    break;

                case State.FadeIn:
                case State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
