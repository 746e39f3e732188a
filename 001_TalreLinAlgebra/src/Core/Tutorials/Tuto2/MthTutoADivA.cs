/*
 * Shows a looping hand demonstration for a pair of matching string cards inside one multiplication
 * group: one element marked not positive and one marked positive with the same text. DoAction
 * drives a small state machine that runs Intro, then PointAndMove, DragAndMove and FadeOut. Each
 * phase owns one hand animation, which is polled every frame, then ended, nulled and replaced by
 * the next. FadeOut ends in InGame, which replays the demonstration after m_DelayBeforeNextAction.
 * OnGUI draws only the animation of the current phase, so the state and the live animation field
 * must always change together.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoADivA : MthTutoControl
    {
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

        private Card m_CardFound;
        private Card m_OtherCardFound;

        private Vector2 m_CardOffset;

        public MthTutoADivA()
        {
        }

        protected override bool FindCardsForAction()
        {
            // Both sides of the equation line must be CardGroupAdd, because the as casts otherwise
            // yield null. Groups from the left side are added to the list first, so a pair on the
            // left wins over one on the right.
            List<CardGroupMult> lCGMult = new List<CardGroupMult>();
            (LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd).GetLGpMult(ref lCGMult);
            (LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd).GetLGpMult(ref lCGMult);

            foreach (CardGroupMult _Cg in lCGMult)
            {
                foreach (CardGroup.EqtGroupElt _elt in _Cg.m_LEqtGroupElt)
                {
                    // m_CardFound is assigned for every non-positive string candidate, so after a
                    // false return it may still hold the last candidate seen.
                    if (_elt.m_Positiv == false && _elt.m_Value is CardElementString) // card x
                    {
                        this.m_CardFound = _elt.m_Value;
                        string _x = (m_CardFound as CardElementString).m_StrValue;
                        // The partner is searched only within the same multiplication group, and
                        // the first positive string element with identical text is taken. The
                        // search stops at the first complete pair.
                        foreach (CardGroup.EqtGroupElt _elt2 in _Cg.m_LEqtGroupElt)
                        {
                            if (_elt2.m_Positiv == true && _elt2.m_Value is CardElementString && (_x == (_elt2.m_Value as CardElementString).m_StrValue))
                            {
                                this.m_OtherCardFound = _elt2.m_Value; // card x
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        protected override Vector2 GetHandStartPos()
        {
            return GetCardPosStart();
        }

        private Vector2 GetCardPosStart()
        {
            // Besides returning the point, this stores half the card height in m_CardOffset for
            // the drag animation. Example: a card at (100, 200) of size (40, 60) gives
            // m_CardOffset (0, 30) and a start point of (100, 170).
            Vector2 _cardSize = m_CardFound.GetGlobalSize();
            m_CardOffset = new Vector2(0, _cardSize.y / 2);
            return m_CardFound.GetGlobalPos() - m_CardOffset;
        }
        private Vector2 GetCardPosEnd()
        {
            Vector2 _otherCardSize = m_OtherCardFound.GetGlobalSize();
            // Uses the same half-height offset as the start point, but on the partner card, so the
            // drag ends at the matching spot.
            return m_OtherCardFound.GetGlobalPos() - new Vector2(0, _otherCardSize.y / 2);
        }

        public override void StartAction()
        {
            base.StartAction();

            // m_CanDoAction is read as base.StartAction left it. When it is false, the
            // demonstration is skipped and the InGame state retries later.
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
            m_State = State.PointAndMove;

            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Start and end are the same point, so the hand points at the card instead of
            // travelling.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        private void StartDraggingHand()
        {
            m_State = State.DragAndMove;

            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // C# evaluates arguments left to right, so GetCardPosStart refreshes m_CardOffset
            // before m_CardOffset is passed in.
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CardFound.m_Tex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        private void StartFade()
        {
            m_State = State.FadeOut;

            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }
        protected override void AbortAll()
        {
            // No animation exists yet during Intro, so there is nothing to end, and the base abort
            // is skipped as well.
            if (m_State == State.Intro)
            {
                return;
            }

            base.AbortAll();

            // The animations are ended here, but their fields are not cleared.
            if (m_Tuto2FadeHand != null)
                {m_Tuto2FadeHand.EndAction(); }
            if (m_Tuto2MovePointingHand != null)
                {m_Tuto2MovePointingHand.EndAction();  }
            if (m_Tuto2MoveDraggingHand != null)
                {m_Tuto2MoveDraggingHand.EndAction(); }

            m_State = State.InGame;
        }
        public override bool DoAction()
        {
            // When the base reports false, this tutorial does no update for the frame and passes
            // the false on.
            if (base.DoAction() == false)
            {
                return false;
            }

            switch (m_State)
            {
                case State.Intro:
                    // Example: with m_StartTime 10 and m_DelayIntro 1, the pointing starts on the
                    // first frame after time 11.
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        StartPointAndMoveHand();
                    }
                    break;

                case State.PointAndMove:
                    // Each animation returns false from DoAction when it has finished. It is then
                    // ended and nulled before the next phase starts, so at most one hand animation
                    // is live at a time.
                    if (m_Tuto2MovePointingHand.DoAction() == false)
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                    }
                    break;

                case State.DragAndMove:
                    if (m_Tuto2MoveDraggingHand.DoAction() == false)
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFade();
                    }
                    break;

                case State.FadeOut:
                    if (m_Tuto2FadeHand.DoAction() == false)
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;

                case State.InGame:

                    // The timer restarts whether or not the pair can still be found, so a failed
                    // check waits a full m_DelayBeforeNextAction before the next try.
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

            // Intro and InGame draw nothing beyond the base, and the return value is true in every
            // state.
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
