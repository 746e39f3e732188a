/*
 * Guides the player to double-tap a bubble bracket with an animated hand, then gives control back
 * and repeats the hint while a bubble remains. DoAction drives a state machine from Intro through
 * PointAndMove, TapCard and FadeOut to InGame. Each stage owns one animation that is ticked until
 * it reports done, then ended, nulled and replaced by the animation of the next stage. OnGUI draws
 * only the animation of the current stage. Every hand position comes from the last bubble that
 * FindCardsForAction found.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoKillBubble : MthTutoControl
    {
        //  Internal Use
        enum State
        {
            Intro,
            PointAndMove,
            TapCard,
            FadeOut,
            InGame
        };

        State m_State;

        MthTuto2MoveHandAnim m_Tuto2MoveHand;
        MthTuto2ClickHandAnim m_Tuto2ClickHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// Refilled by each FindCardsForAction call; its last entry is the bubble the hand points
        /// at.
        /// </summary>
        List<Card> m_LBubbleCard = new List<Card>();

        public MthTutoKillBubble() { }

        protected override void SetRules(bool _enabled)
        {
            // Only the ChangeSide rule is switched with this step.
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
        }

        protected override Vector2 GetHandStartPos()
        {
            return GetBubbleCardClickPos();
        }

        protected override bool FindCardsForAction()
        {
            m_LBubbleCard = LevelFunc.FindAllBubbleBrackets();
            // True when at least one bubble bracket is on the board; an empty list means there is
            // nothing to show.
            return (m_LBubbleCard.Count > 0);
        }

        public override void StartAction()
        {
            base.StartAction();

            // Without a bubble the intro is skipped, and the step waits in InGame until one
            // appears.
            if (m_CanDoAction)
            {
                m_State = State.Intro;
            }
            else
            {
                m_State = State.InGame;
            }
        }

        void StartMoveHand()
        {
            m_State = State.PointAndMove;

            m_Tuto2MoveHand = new MthTuto2MoveHandAnim();
            // The start and end passed here are the same tap point, so the hand is brought onto
            // the bubble without travelling across the board.
            SetMoveToCardParams(ref m_Tuto2MoveHand, GetHandStartPos(), GetBubbleCardClickPos());
            m_Tuto2MoveHand.StartAction();

            m_Type = Type.InGameInfo;

        }

        void StartClickHand()
        {
            m_State = State.TapCard;

            m_Tuto2ClickHand = new MthTuto2ClickHandAnim();
            SetDoubleTapParams(ref m_Tuto2ClickHand, GetBubbleCardClickPos());
            m_Tuto2ClickHand.StartAction();
        }

        void StartFade()
        {
            m_State = State.FadeOut;

            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetBubbleCardClickPos();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();

            m_State = State.InGame;
        }

        Vector2 GetBubbleCardClickPos()
        {
            // Needs a non-empty list, because with a Count of 0 the index is -1. The point sits a
            // quarter of the card width to the right of its position; for example, position (100,
            // 200) and size (80, 40) give (120, 200).
            Card lBubbleCard = m_LBubbleCard[m_LBubbleCard.Count - 1];
            Vector2 lSize = lBubbleCard.GetGlobalSize();

            return lBubbleCard.GetGlobalPos() + new Vector2(lSize.x * 0.25f, 0);
        }


        protected override void AbortAll()
        {
            // Aborting during Intro is ignored, so the intro delay still runs to its end.
            if (m_State == State.Intro)
            {
                return;
            }

            // Ends any animation still held; animations that finished normally were already ended
            // and set to null.
            base.AbortAll();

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

        public override bool DoAction()
        {
            if (!base.DoAction())
            {
                return false;
            }

            // Intro keeps the value set in StartAction, while the other states recheck the board
            // on every frame.
            if (m_State != State.Intro)
            {
                m_CanDoAction = ComputeCanDoAction();
            }

            switch (m_State)
            {
                case State.Intro:
                    // The first hand sequence starts only after the intro delay has passed since
                    // m_StartTime.
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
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
                case State.TapCard:
                    if (!m_Tuto2ClickHand.DoAction())
                    {
                        m_Tuto2ClickHand.EndAction();
                        m_Tuto2ClickHand = null;
                        StartFade();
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
                case State.InGame:
                    // After each wait the timer restarts. The hand loop replays only if a bubble
                    // is still present; otherwise the timer simply keeps cycling.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;

                        if (m_CanDoAction)
                        {
                            StartMoveHand();
                        }
                    }
                    break;
            }

            return true;
        }

        public override bool OnGUI()
        {
            base.OnGUI();

            // The animation field for a state is assigned when that state is entered and cleared
            // only while leaving it, so the call matches the running stage.
            switch (m_State)
            {
                case State.PointAndMove:
                    m_Tuto2MoveHand.OnGUI();
                    break;
                case State.TapCard:
                    m_Tuto2ClickHand.OnGUI();
                    break;
                case State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }

            return true;
        }
    };

}
