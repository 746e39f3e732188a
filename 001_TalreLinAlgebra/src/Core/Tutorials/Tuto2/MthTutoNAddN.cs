/*
 * Shows a hint for combining two number cards that sit on one side of the equation. FindCardPair
 * looks for two distinct nonzero number cards, first on the left side and then, only if the left
 * has no pair, on the right. After the intro delay, a pointing hand goes to the first card. A
 * dragging hand then carries that card's texture to the second card, and the hand fades there. The
 * controller then returns to InGame, from which the hint replays each time m_DelayBeforeNextAction
 * elapses while m_CanDoAction holds. The Start methods, DoAction and OnGUI all share the three
 * animation fields and the two found cards.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Rules;


namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoNAddN : MthTutoControl
    {
        /// <summary>
        /// Hint phases in the order DoAction moves through them. InGame is both the idle state
        /// between hints and the starting state when StartAction finds no action possible.
        /// </summary>
        enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut,
            InGame,
        }
        State m_State;
        /// <summary>
        /// Each animation is created by its Start method and set back to null by DoAction when its
        /// phase ends.
        /// </summary>
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// The pair chosen by FindCardPair: the card that is dragged and the card it is dragged
        /// onto. Both are taken from the same side.
        /// </summary>
        Equations.Card m_CardFound;
        Equations.Card m_OtherCardFound;

        public MthTutoNAddN() : base()
        {

        }


        /// <summary>
        /// Passes the same flag to all four rule attributes, so they are enabled or disabled
        /// together.
        /// </summary>
        protected override void		SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToMult", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
        }

        /// <summary>
        /// Takes the first nonzero card in list order, then rescans from the start for any other
        /// nonzero card. For example, values [0, 3, 0, 5] give 3 and 5. Values [0, 4] return false
        /// but leave m_CardFound set to the 4 card.
        /// </summary>
        bool    FindCardPair(List<Equations.Card> _cardList)
        {
            foreach (Equations.Card c in _cardList)
            {
                // Every entry is read as a CardElementNumber, since the list comes from
                // GetLNumCard.
                if ((c as Equations.CardElementNumber).m_Value != 0)
                {
                    m_CardFound = c;
                    foreach (Equations.Card other in _cardList)
                    {
                        Equations.CardElementNumber	crt = other as Equations.CardElementNumber;
                        // Reference comparison, so two cards of equal value still form a pair when
                        // they are distinct objects.
                        if (other != m_CardFound && crt.m_Value != 0)
                        {
                            m_OtherCardFound = other;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A pair on the left side always wins; the right side is searched only when the left gives
        /// none.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            List<Equations.Card> lCards = new List<Equations.Card>();
            (Levels.LevelController.instance.GetEqtLine().m_LeftSide as Equations.CardGroupAdd).GetLNumCard(ref lCards);

            bool	res = FindCardPair(lCards);
            if (res == false)
            {
                // The list is filled by reference, so it is cleared to keep left-side cards out of
                // the right-side search.
                lCards.Clear();
                (Levels.LevelController.instance.GetEqtLine().m_RightSide as Equations.CardGroupAdd).GetLNumCard(ref lCards);

                res = FindCardPair(lCards);
            }
            return res;
        }
        /// <summary>
        /// The pointing hand starts at the first card, so the start and target passed in
        /// StartPointAndMoveHand are the same point.
        /// </summary>
        protected override Vector2 GetHandStartPos()
        {
            Vector2 p = GetCardPosStart();
            return p;
        }

        Vector2 GetCardPosStart()
        {
            // Vector2 is a value type, so each animation gets the card position as it was when
            // that phase started.
            Vector2 p = m_CardFound.GetGlobalPos();
            return p;
        }
        Vector2 GetCardPosEnd()
        {
            Vector2 p = m_OtherCardFound.GetGlobalPos();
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
        void StartPointAndMoveHand()
        {
            m_State = State.PointAndMove;
            // A fresh animation is made for each run, and m_Type becomes InGameInfo whenever a
            // hint begins.
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }
        void StartDraggingHand()
        {
            m_State = State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // Drags from the first card's position to the second's, showing the first card's
            // texture.
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CardFound.m_Tex);
            m_Tuto2MoveDraggingHand.StartAction();
        }
        void StartFade()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand pauses for a wait of 0.5 at the drop position before fading.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
            m_Tuto2FadeHand.StartAction();
        }
        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }
        /// <summary>
        /// Ignored during the intro, so the first hint still plays. Otherwise it ends every
        /// animation still referenced and falls back to InGame.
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
        /// Called each frame and stops early when the base DoAction returns false. Each phase runs
        /// until its animation's DoAction returns false; that animation is then ended and cleared,
        /// and the next phase starts in the same call.
        /// </summary>
        public override bool DoAction()
        {
            if (base.DoAction() == false)
                return false;
            // m_CanDoAction is refreshed each frame outside the intro, but only the InGame branch
            // reads it, so a running hint plays to its end.
            if (m_State != State.Intro)
                m_CanDoAction = ComputeCanDoAction();
            switch (m_State)
            {
                case State.Intro:
                    // Time.time counts seconds. For example, m_StartTime 2 and m_DelayIntro 3
                    // start the hint on the first frame after time 5.
                    if (Time.time > m_StartTime + m_DelayIntro) StartPointAndMoveHand();
                    break;
                case State.PointAndMove:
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
                    // m_StartTime is reset whether or not a hint starts, so the next check comes a
                    // full m_DelayBeforeNextAction later.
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
