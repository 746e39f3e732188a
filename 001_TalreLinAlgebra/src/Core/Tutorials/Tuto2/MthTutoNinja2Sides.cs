/*
 * Shows a two-part swipe hint for a pair of string cards. FindCardsForAction first prefers a left
 * card and a right card with equal strings. Next it tries two left cards whose strings differ by
 * one leading character, then the same test on the right. The first part points at card 1, swipes
 * across it and fades, and the controller then sits in InGame. Once
 * RlRuleNinja2Sides.m_IsFirstCardSwiped is set, the next timed hint is the second part for card 2;
 * until then, the first part is shown again whenever a pair can still be found. Both parts share
 * one pointing, one swipe and one fade field, and both fade phases end in InGame.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoNinja2Sides : MthTutoControl
    {
        /// <summary>
        /// First and Second phases run the same sequence on m_CardFound1 and m_CardFound2, and they
        /// are linked only through InGame.
        /// </summary>
        enum State
        {
            Intro,
            FirstPointAndMove,
            FirstSwipe,
            FirstFadeOut,
            SecondPointAndMove,
            SecondSwipe,
            SecondFadeOut,
            InGame,
        }
        State m_State;
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// The chosen pair. Card 2 is reused by the second part without a new search.
        /// </summary>
        Equations.Card m_CardFound1;
        Equations.Card m_CardFound2;

        public MthTutoNinja2Sides() : base()
        {

        }

        /// <summary>
        /// Collects the string cards of each side, skipping every other card type. Returns at the
        /// first match of three searches in order. On false, the previous pair is left in place.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            List<CardElementString> listCards1 = new List<CardElementString>();
            List<CardElementString> listCards2 = new List<CardElementString>();

            var side1 = (LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd);
            var side2 = (LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd);

            foreach (CardGroup.EqtGroupElt eqtElt in side1.m_LEqtGroupElt)
            {
                var cardStr = eqtElt.m_Value as CardElementString;
                if (cardStr != null)
                {
                    listCards1.Add(cardStr);
                }
            }
            foreach (CardGroup.EqtGroupElt eqtElt in side2.m_LEqtGroupElt)
            {
                var cardStr = eqtElt.m_Value as CardElementString;
                if (cardStr != null)
                {
                    listCards2.Add(cardStr);
                }
            }
            // First search: equal strings across the sides, such as "x" on the left and "x" on the
            // right. The earliest left card with any match wins.
            foreach (CardElementString card1 in listCards1)
            {
                foreach (CardElementString card2 in listCards2)
                {
                    if (card1.m_StrValue == card2.m_StrValue)
                    {
                        m_CardFound1 = card1;
                        m_CardFound2 = card2;
                        return true;
                    }
                }
            }

            // Second search, within the left side: one string equals the other minus its first
            // character. For example, "x" and "-x" match, since "-x".Substring(1) is "x". Both
            // directions are tested, so card 1 is simply the one met first in the outer loop.
            foreach (CardElementString card1 in listCards1)
            {
                foreach (CardElementString card2 in listCards1)
                {
                    // Reference check so a card is never paired with itself. Two equal strings
                    // such as "x" and "x" do not match here, because "x".Substring(1) is empty.
                    if (card1 != card2)
                    {
                        if (card1.m_StrValue == card2.m_StrValue.Substring(1) || card2.m_StrValue == card1.m_StrValue.Substring(1))
                        {
                            m_CardFound1 = card1;
                            m_CardFound2 = card2;
                            return true;
                        }
                    }
                }
            }
            // Third search: the same test on the right side, reached only when both earlier
            // searches fail.
            foreach (CardElementString card1 in listCards2)
            {
                foreach (CardElementString card2 in listCards2)
                {
                    if (card1 != card2)
                    {
                        if (card1.m_StrValue == card2.m_StrValue.Substring(1) || card2.m_StrValue == card1.m_StrValue.Substring(1))
                        {
                            m_CardFound1 = card1;
                            m_CardFound2 = card2;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Swipe start: left of the card by 0.8 of its width and offset by 0.1 of its height. For
        /// example, a card at (500, 300) of size (100, 40) gives (420, 304).
        /// </summary>
        Vector2 GetCard1PosStart()
        {
            Vector2 s = m_CardFound1.GetGlobalSize();
            Vector2 p = m_CardFound1.GetGlobalPos() + new Vector2(-s.x * 0.8f, s.y * 0.1f);
            return p;
        }
        /// <summary>
        /// Swipe end: right by half the width and back by 0.8 of the height. The same card gives
        /// (550, 268), so the swipe moves +130 in x and -36 in y.
        /// </summary>
        Vector2 GetCard1PosEnd()
        {
            Vector2 s = m_CardFound1.GetGlobalSize();
            Vector2 p = m_CardFound1.GetGlobalPos() + new Vector2(s.x * 0.5f, -s.y * 0.8f);
            return p;
        }

        /// <summary>
        /// Same offsets as card 1, applied to m_CardFound2.
        /// </summary>
        Vector2 GetCard2PosStart()
        {
            Vector2 s = m_CardFound2.GetGlobalSize();
            Vector2 p = m_CardFound2.GetGlobalPos() + new Vector2(-s.x * 0.8f, s.y * 0.1f);
            return p;
        }
        Vector2 GetCard2PosEnd()
        {
            Vector2 s = m_CardFound2.GetGlobalSize();
            Vector2 p = m_CardFound2.GetGlobalPos() + new Vector2(s.x * 0.5f, -s.y * 0.8f);
            return p;
        }
        /// <summary>
        /// Begins with the intro wait only when base.StartAction left m_CanDoAction true; otherwise
        /// the controller waits in InGame.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
                m_State = State.Intro;
            else
                m_State = State.InGame;
        }
        void StartFirstPointAndMoveHand()
        {
            m_State = State.FirstPointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // The start comes from the base GetHandStartPos, which this class does not override.
            // The target is card 1's swipe start, so the swipe follows on from there.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCard1PosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }
        void StartSecondPointAndMoveHand()
        {
            m_State = State.SecondPointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Same as the first part but aimed at card 2. m_Type is set again for each hint.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCard2PosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        void StartFirstSwipe()
        {
            m_State = State.FirstSwipe;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // The swipe reuses the move animation type, set up by SetSwipeParams between the two
            // card-relative points.
            SetSwipeParams(ref m_Tuto2MoveDraggingHand, GetCard1PosStart(), GetCard1PosEnd());
            m_Tuto2MoveDraggingHand.StartAction();
        }
        void StartSecondSwipe()
        {
            m_State = State.SecondSwipe;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetSwipeParams(ref m_Tuto2MoveDraggingHand, GetCard2PosStart(), GetCard2PosEnd());
            m_Tuto2MoveDraggingHand.StartAction();
        }
        void StartFirstFade()
        {
            m_State = State.FirstFadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand pauses for a wait of 0.5 at card 1's swipe end before fading.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCard1PosEnd();
            m_Tuto2FadeHand.StartAction();
        }
        void StartSecondFade()
        {
            m_State = State.SecondFadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand pauses at card 2's swipe end before fading.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCard2PosEnd();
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
            if (m_Tuto2MoveDraggingHand != null) m_Tuto2MoveDraggingHand.EndAction();
            m_State = State.InGame;
        }

        /// <summary>
        /// Unlike the other phase machines here, m_CanDoAction is not refreshed each frame. It is
        /// recomputed only in InGame, just before a first-part hint.
        /// </summary>
        public override bool DoAction()
        {
            if (base.DoAction() == false)
                return false;

            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                        StartFirstPointAndMoveHand();
                    break;
                case State.FirstPointAndMove:
                    if (m_Tuto2MovePointingHand.DoAction() == false)
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartFirstSwipe();
                    }
                    break;
                case State.FirstSwipe:
                    if (m_Tuto2MoveDraggingHand.DoAction() == false)
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFirstFade();
                    }
                    break;
                case State.SecondPointAndMove:
                    if (m_Tuto2MovePointingHand.DoAction() == false)
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartSecondSwipe();
                    }
                    break;
                case State.SecondSwipe:
                    if (m_Tuto2MoveDraggingHand.DoAction() == false)
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartSecondFade();
                    }
                    break;
                // Both parts end the same way. After either fade, InGame chooses the next hint
                // from the swipe flag.
                case State.FirstFadeOut:
                case State.SecondFadeOut:
                    if (m_Tuto2FadeHand.DoAction() == false)
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;
                case State.InGame:
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        // Static flag read from RlRuleNinja2Sides. While it is set, every timed
                        // hint is the second part, using card 2 from the last successful search
                        // without checking m_CanDoAction.
                        if (RlRuleNinja2Sides.m_IsFirstCardSwiped)
                            StartSecondPointAndMoveHand();
                        else
                        {
                            m_CanDoAction = ComputeCanDoAction();
                            if (m_CanDoAction)
                                StartFirstPointAndMoveHand();
                        }
                    }
                    break;
            }
            return true;
        }
        public override bool OnGUI()
        {
            base.OnGUI();
            // First and Second phases share their animation fields, so each pair of states draws
            // the same object.
            switch (m_State)
            {
                case State.FirstPointAndMove:
                case State.SecondPointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case State.FirstSwipe:
                case State.SecondSwipe:
                    m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case State.FirstFadeOut:
                case State.SecondFadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }

}
