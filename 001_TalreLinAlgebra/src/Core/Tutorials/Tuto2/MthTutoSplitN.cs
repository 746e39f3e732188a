/*
 * Shows a double-tap hint on one number card on the left side of the equation. The card is the
 * first one CountCard returns for a reference card built from 6 in the constructor. After the
 * intro delay, a pointing hand moves to the card, and a click animation double-taps it. The hand
 * then fades at the same point, and the controller returns to InGame. From there the hint repeats
 * after m_DelayBeforeNextAction while m_CanDoAction holds. All three phases use the one point from
 * GetCardPos.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Rules;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoSplitN : MthTutoControl
    {
        /// <summary>
        /// Hint phases in the order DoAction moves through them. InGame is the idle state between
        /// hints.
        /// </summary>
        enum State
        {
            Intro,
            PointAndMove,
            DoubleTap,
            FadeOut,
            InGame,
        }
        State m_State;
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2ClickHandAnim m_Tuto2DbleTapHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        Equations.Card m_CardFound;
        /// <summary>
        /// Built once in the constructor and used only as the comparison card passed to CountCard.
        /// </summary>
        Equations.CardElementNumber m_CardRef;

        public MthTutoSplitN() : base()
        {
            m_CardRef = new Equations.CardElementNumber(6, RlRuleMgr.PreferedCardType);

        }


        /// <summary>
        /// Only the ChangeSide attribute is toggled, with the given flag.
        /// </summary>
        protected override void		SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
        }

        /// <summary>
        /// Searches the left side only; the right side is never checked. The list is new on each
        /// call, and its first entry becomes the card.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            System.Collections.Generic.List<Equations.Card> lCards = new System.Collections.Generic.List<Equations.Card>();
            (Levels.LevelController.instance.GetEqtLine().m_LeftSide as Equations.CardGroupAdd).CountCard(lCards,
                m_CardRef, false);
            // An empty result means no hint, and m_CardFound keeps its previous value.
            if (lCards.Count == 0)
                return false;
            m_CardFound = lCards[0];
            return true;
        }
        /// <summary>
        /// Returns the card point itself, so the pointing move starts and ends at the same point.
        /// </summary>
        protected override Vector2 GetHandStartPos()
        {
            Vector2 p = GetCardPos();
            return p;
        }
        Vector2 GetCardPos()
        {
            // For example, a position of (200, 150) and a size of (60, 90) give (200, 105).
            Vector2 s = m_CardFound.GetGlobalSize();
            Vector2 p = m_CardFound.GetGlobalPos() - new Vector2(0, s.y / 2);
            return p;
        }
        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
                m_State = State.Intro;
            else
                m_State = State.InGame;
        }
        void StartPointAndMoveHand()
        {
            m_State = State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPos());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }
        void StartDoubleTap()
        {
            m_State = State.DoubleTap;
            m_Tuto2DbleTapHand = new MthTuto2ClickHandAnim();
            // The double tap is played at the same point the pointing hand stopped on.
            SetDoubleTapParams(ref m_Tuto2DbleTapHand, GetCardPos());
            m_Tuto2DbleTapHand.StartAction();
        }
        void StartFade()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand pauses for a wait of 0.5 at the card before fading.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPos();
            m_Tuto2FadeHand.StartAction();
        }
        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }
        /// <summary>
        /// Ignored during the intro. Otherwise it ends every animation still referenced and sets
        /// InGame.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == State.Intro)
                return;
            base.AbortAll();
            if (m_Tuto2FadeHand != null) m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null) m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2DbleTapHand != null) m_Tuto2DbleTapHand.EndAction();
            m_State = State.InGame;
        }
        public override bool DoAction()
        {
            if (base.DoAction() == false)
                return false;
            // Refreshed each frame outside the intro, but only the InGame branch reads it, so a
            // running hint plays to its end.
            if (m_State != State.Intro)
                m_CanDoAction = ComputeCanDoAction();

            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro) StartPointAndMoveHand();
                    break;
                case State.PointAndMove:
                    if (m_Tuto2MovePointingHand.DoAction() == false)
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDoubleTap();
                    }
                    break;
                case State.DoubleTap:
                    if (m_Tuto2DbleTapHand.DoAction() == false)
                    {
                        m_Tuto2DbleTapHand.EndAction();
                        m_Tuto2DbleTapHand = null;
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
                    // m_StartTime is reset even when no hint starts, so checks stay a full
                    // m_DelayBeforeNextAction apart.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        if (m_CanDoAction)
                            StartPointAndMoveHand();
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Draws only the animation of the current phase; Intro and InGame draw nothing beyond the
        /// base.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case State.DoubleTap:
                    m_Tuto2DbleTapHand.OnGUI();
                    break;
                case State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }

}
