/*
 * Runs a repeating hint for a multiplication by 1. It finds a 1 card whose parent is a
 * multiplication group on either side of the equation, moves a pointing hand onto it, shows a tap
 * there, then fades the hand out. MthTutoControl supplies the control flow: StartAction picks
 * Intro or InGame from m_CanDoAction, and the stages only advance when the base DoAction returns
 * true. Each stage ends its animation when that animation's DoAction returns false and starts the
 * next. From InGame the search is redone every m_DelayBeforeNextAction seconds, and the hint
 * replays only when a match exists.
 */
using UnityEngine;
using System.Collections.Generic;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    /// <summary>
    /// Display a tutorial for 1 * x = x
    /// </summary>
    public class MthTuto2Kill1 : MthTutoControl
    {
        enum State
        {
            Intro,
            PointAndMove,
            TapHand,
            FadeOut, // Fade on 1
            InGame,
        }

        State m_State;

        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2ClickHandAnim m_Tuto2ClickHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// The 1 card the hand points at; every hint position is derived from it.
        /// </summary>
        Card m_CardOneFound;
        /// <summary>
        /// First other element of the same multiplication group, such as the x in 1 * x.
        /// </summary>
        Card m_OtherCardFound;
        CardElementNumber m_CardRef;

        public MthTuto2Kill1()
            : base()
        {
            // Reference card of value 1, passed to CountCard as the card to match.
            m_CardRef = new CardElementNumber(1,CardPrototype.CardType.Pokemon);
        }

        protected override bool FindCardsForAction()
        {
            // Left-side matches are collected first, so a 1 on the left is tried before one on the
            // right.
            List<Card> LCards = new List<Card>();
            var groupAdd = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
            groupAdd.CountCard(LCards, m_CardRef,false);

            var groupAdd2 = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
            groupAdd2.CountCard(LCards, m_CardRef,false);


            foreach (var card in LCards) // find 1*x
            {
                // A 1 outside a multiplication group is skipped, and the first group with another
                // element gives the match; for example, in 1 * x the 1 is pointed at and x is
                // recorded.
                if (card.parent is CardGroupMult)
                {
                    m_CardOneFound = card;
                    var gpmult = card.parent as CardGroupMult;
                    foreach (var elt in gpmult.m_LEqtGroupElt)
                    {
                        if (elt.m_Value != m_CardOneFound)
                        {
                            m_OtherCardFound = elt.m_Value;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        ////////////////////////////////////////////////////////////
        protected override Vector2 GetHandStartPos()
        {
            return GetCardOnePos();
        }

        /// <summary>
        /// Get the Positions of cards
        /// </summary>
        Vector2 GetCardOnePos()
        {
            Vector2 cardSize = m_CardOneFound.GetGlobalSize();
            // The hand point is half a card height above the card's position.
            return m_CardOneFound.GetGlobalPos() - new Vector2(0, cardSize.y / 2);
        }

        Vector2 GetOtherCardPos()
        {
            Vector2 cardSize = m_OtherCardFound.GetGlobalSize();
            return m_OtherCardFound.GetGlobalPos() - new Vector2(0, cardSize.y / 2);
        }

        ////////////////////////////////////////////////////////////

        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
                m_State = State.Intro;
            else
                m_State = State.InGame;
        }

        private void StartPointAndMoveHand()
        {
            m_State = State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Hand start and end are both the 1 card point, so the move stage holds the hand over
            // the card.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardOnePos());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        private void StartDraggingHand()
        {
            // This stage is a simple tap on the 1 card.
            m_State = State.TapHand;
            m_Tuto2ClickHand = new MthTuto2ClickHandAnim();
            SetSimpleTapParams(ref m_Tuto2ClickHand, GetCardOnePos());
            m_Tuto2ClickHand.StartAction();
        }

        private void StartFade()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand stays 0.5 s on the 1 card before it fades.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardOnePos();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }

        protected override void AbortAll()
        {
            // An abort during the intro is ignored, so the intro still plays after its delay.
            if (m_State == State.Intro)
                return;
            base.AbortAll();
            if (m_Tuto2FadeHand != null)
            {
                m_Tuto2FadeHand.EndAction();
            }

            if (m_Tuto2MovePointingHand != null)
            {
                m_Tuto2MovePointingHand.EndAction();
            }

            if (m_Tuto2ClickHand != null)
            {
                m_Tuto2ClickHand.EndAction();
            }

            m_State = State.InGame;
        }

        public override bool DoAction()
        {
            // When the base declines this frame, no stage advances.
            if (!base.DoAction())
                return false;

            switch (m_State)
            {
                //------------------------------------
                case State.Intro:
                    // m_CanDoAction was set by StartAction, so the intro starts without searching
                    // the cards again.
                    if (Time.time > m_StartTime + m_DelayIntro)
                        StartPointAndMoveHand();
                    break;

                case State.PointAndMove:
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                    }

                    break;

                case State.TapHand:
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

                //------------------------------------
                case State.InGame:
                    // After the delay the timer restarts and the cards are searched again; a
                    // replay starts only on a match.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                            StartPointAndMoveHand();
                    }
                    break;

            }

            return true;
        }

        public override bool OnGUI()
        {
            base.OnGUI();

            // Intro and InGame draw nothing; the other states draw the animation they own.
            switch (m_State)
            {
                case State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;

                case State.TapHand:
                    m_Tuto2ClickHand.OnGUI();
                    break;

                case State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }

    }
}
