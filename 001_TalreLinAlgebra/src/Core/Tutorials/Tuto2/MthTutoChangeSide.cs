/*
 * Runs a tutorial hint that shows the player moving a card across the equals sign.
 * FindCardsForAction picks the target card, then DoAction steps a state machine once per call:
 * after an intro delay a pointing hand travels to the card, a dragging hand carries it to the
 * other side, and a hand fades out. Each phase owns one hand animation, which is created on entry,
 * driven by DoAction, drawn by OnGUI, and ended and cleared once its DoAction returns false. In
 * InGame the hint replays after m_DelayBeforeNextAction seconds if a card can still be found, and
 * a key press, when the base allows interruption, ends the running animations through AbortAll.
 */
using System;
using UnityEngine;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;


namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoChangeSide : MthTutoControl
    {
        /// <summary>
        /// Phases of the hint in the order DoAction walks them; after InGame the hint restarts at
        /// PointAndMove, not Intro.
        /// </summary>
        private enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut,
            InGame
        }
        private State m_State;

        private MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        private MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        private MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// Card chosen by FindCardsForAction; every position used by the hand animations is derived
        /// from it.
        /// </summary>
        private Card m_CardFound;
        /// <summary>
        /// Set as a side effect of GetCardPosStart to half the card's height, so it only holds a
        /// current value after that method has run.
        /// </summary>
        private Vector2 m_CardOffset;
        /// <summary>
        /// True when the card sits on the left side and must go right, false when it sits on the
        /// right and must go left.
        /// </summary>
        private bool m_DragToRight;

        public MthTutoChangeSide()
        {
        }

        /// <summary>
        /// Looks first on the left side for an x card; failing that, takes the first card on the
        /// right that is a string element, is not x and is not a number equal to zero. Returns
        /// false when neither exists, which ComputeCanDoAction treats as nothing to show.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            CardGroupAdd eqtLine = LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd;
            foreach (CardGroup.EqtGroupElt v in eqtLine.m_LEqtGroupElt)
            {
                Card card = v.m_Value as Card;
                if (LevelFunc.IsCardX(card))
                {
                    m_DragToRight = true;
                    m_CardFound = card;
                    return true;
                }
            }

            CardGroupAdd eqtLine1 = LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd;
            foreach (CardGroup.EqtGroupElt v in eqtLine1.m_LEqtGroupElt)
            {
                Card card = v.m_Value as Card;
                CardElementString cardElementString = card as CardElementString;
                if (cardElementString != null && !LevelFunc.IsCardX(card))
                {
                    CardElementNumber cardElementNumber = cardElementString as CardElementNumber;
                    // A string card that is not a number qualifies; a number qualifies only when
                    // it is non-zero, so a lone 0 is never suggested.
                    if (cardElementNumber == null || !cardElementNumber.Is0())
                    {
                        m_DragToRight = false;
                        m_CardFound = card;
                        return true;
                    }
                }
            }

            return false;
        }

        protected override Vector2 GetHandStartPos()
        {
            return GetCardPosStart();
        }

        /// <summary>
        /// Anchor is the card's global position moved up by half its height; for a card at (300,
        /// 200) with height 80 the offset is (0, 40) and the result is (300, 160).
        /// </summary>
        private Vector2 GetCardPosStart()
        {
            Vector2 cardSize = m_CardFound.GetGlobalSize();
            this.m_CardOffset = new Vector2(0.0f, cardSize.y / 2.0f);
            return m_CardFound.GetGlobalPos() - m_CardOffset;
        }

        /// <summary>
        /// Keeps the start height and sets x to three quarters of the screen width when going
        /// right, or one quarter when going left; with an IpadScreen.x of 1024 that gives 768 or
        /// 256.
        /// </summary>
        private Vector2 GetCardPosEnd()
        {
            Vector2 globalPos = GetCardPosStart();
            if (m_DragToRight)
            {
                return new Vector2(GUIUtility.IpadScreen.x * 0.75f, globalPos.y);
            }
            else
            {
                return new Vector2(GUIUtility.IpadScreen.x / 4f, globalPos.y);
            }
        }

        public override void StartAction()
        {
            base.StartAction();

            // m_CanDoAction was just computed by the base StartAction; without a card the
            // animations are skipped and the hint waits in InGame.
            if (m_CanDoAction)
            {
                m_State = State.Intro;
            }
            else
            {
                m_State = State.InGame;
            }
        }

        private void StartPointAndMoveHand()
        {
            this.m_State = State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());

            m_Tuto2MovePointingHand.StartAction();

            m_Type = MthTutoBase.Type.InGameInfo;
        }

        private void StartDraggingHand()
        {
            this.m_State = State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // GetCardPosStart is evaluated among the arguments before m_CardOffset is read, so the
            // offset passed matches the current card size.
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CardFound.m_Tex, m_CardOffset);

            m_Tuto2MoveDraggingHand.StartAction();
        }

        private void StartFade()
        {
            this.m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();

            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            this.m_State = State.InGame;
        }

        protected override void AbortAll()
        {
            // During Intro no animation exists yet, so an interruption leaves the state and its
            // timer untouched and the intro still plays.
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

            if (m_Tuto2MoveDraggingHand != null)
            {
                m_Tuto2MoveDraggingHand.EndAction();
            }

            // Whatever phase was running, the hint falls back to waiting, and base.AbortAll has
            // reset m_StartTime so the wait counts from now.
            this.m_State = State.InGame;
        }

        public override bool DoAction()
        {
            if (!base.DoAction())
            {
                return false;
            }
            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        StartPointAndMoveHand();
                    }
                    break;
                case State.PointAndMove:
                    // The hand animation returning false from DoAction marks it finished; it is
                    // ended and dropped before the next phase starts.
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                    }
                    break;
                case State.DragAndMove:
                    if (!m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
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
                    // Every m_DelayBeforeNextAction seconds the card search reruns because the
                    // equation may have changed; a success replays the hint from the pointing
                    // hand.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                        {
                            StartPointAndMoveHand();
                        }
                    }
                    break;
            }
            return true;
        }

        public override bool OnGUI()
        {
            base.OnGUI();
            // Only the animation of the current phase is drawn; Intro and InGame draw nothing
            // beyond the base.
            switch (m_State)
            {
                case State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case State.DragAndMove:
                    m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }

            return true;
        }
    }
}
