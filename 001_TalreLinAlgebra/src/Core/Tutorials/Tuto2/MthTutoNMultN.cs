/*
 * Shows a hint inside a product. Across the multiplication groups of both sides, it looks for a
 * group whose first element is a string card containing "x". From that group it takes two further
 * positive string elements. After the intro delay, a pointing hand moves to the first of them, and
 * a dragging hand carries its texture to the second. The hand fades there, and the controller
 * returns to InGame, from which the hint repeats after m_DelayBeforeNextAction. DoAction aborts a
 * running hint as soon as m_CanDoAction becomes false. GetCardPosStart also stores m_CardOffset,
 * which the drag step reads.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Rules;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoNMultN : MthTutoControl
    {
        /// <summary>
        /// Hint phases in the order DoAction moves through them. InGame is the idle state between
        /// hints and the state every abort returns to.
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
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        Equations.Card m_CardFound;
        Equations.Card m_OtherCardFound;
        /// <summary>
        /// Half the first card's height, written by GetCardPosStart and handed to the drag
        /// animation. It is only current after GetCardPosStart has run.
        /// </summary>
        Vector2 m_CardOffset;
        public MthTutoNMultN() : base()
        {

        }


        /// <summary>
        /// Passes the same flag to all three named rule attributes, so they change together.
        /// </summary>
        protected override void		SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("SplitN", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("MoveInMult", _enabled);
        }

        protected override bool FindCardsForAction()
        {
			// Cleared first so the new search starts without the previous hint's cards.
			m_CardFound = m_OtherCardFound = null;
            // Both sides append to one list, left groups first, so a qualifying group on the left
            // is tried before any on the right.
            List<Equations.CardGroupMult> lCards = new List<Equations.CardGroupMult>();
            (Levels.LevelController.instance.GetEqtLine().m_LeftSide as Equations.CardGroupAdd).GetLGpMult(ref lCards);
            (Levels.LevelController.instance.GetEqtLine().m_RightSide as Equations.CardGroupAdd).GetLGpMult(ref lCards);

            foreach (Equations.CardGroupMult group in lCards)
            {
                // A group qualifies only when its first element is a string card whose value
                // contains "x" anywhere. That first element is never one of the chosen pair.
                Equations.CardElementString ccc0 = group.m_LEqtGroupElt[0].m_Value as Equations.CardElementString;
                if (ccc0 != null && ccc0.m_StrValue.Contains("x"))
                {
                    {
                        m_CardFound = null;
                        foreach (Equations.CardGroup.EqtGroupElt gpg in group.m_LEqtGroupElt)
                        {
                            Equations.CardElementString crt = gpg.m_Value as Equations.CardElementString;
                            // Candidates are the other string elements with m_Positiv true. For
                            // example, elements x, a (positive), b (not positive), c (positive)
                            // give a and c.
                            if (gpg.m_Value != ccc0 && crt != null && gpg.m_Positiv == true)
                            {
                                // Both cards found come from the same product, since
                                // m_CardFound is reset for each group.
                                if (m_CardFound == null)
                                    m_CardFound = crt;
                                else if (m_OtherCardFound == null)
                                {
                                    m_OtherCardFound = crt;
                                    return (true);
                                }
                            }
                        }
                    }
                }
            }
            return (false);
        }
        protected override Vector2 GetHandStartPos()
        {
            Vector2 p = GetCardPosStart();
            return p;
        }

        /// <summary>
        /// For example, a card at (400, 300) of size (60, 80) gives an offset of (0, 40) and a
        /// point of (400, 260). The offset is also kept for the drag.
        /// </summary>
        Vector2 GetCardPosStart()
        {
            Vector2 s = m_CardFound.GetGlobalSize();
            m_CardOffset = new Vector2(0, s.y / 2);
            Vector2 p = m_CardFound.GetGlobalPos() - m_CardOffset;
            return p;
        }
        Vector2 GetCardPosEnd()
        {
            // Same shift as GetCardPosStart but for the second card, and it leaves m_CardOffset
            // unchanged.
            Vector2 s = m_OtherCardFound.GetGlobalSize();
            Vector2 p = m_OtherCardFound.GetGlobalPos() - new Vector2(0, s.y / 2);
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
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }
        void StartDraggingHand()
        {
            m_State = State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // C# evaluates arguments left to right, so GetCardPosStart refreshes m_CardOffset
            // before this.m_CardOffset is read.
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CardFound.m_Tex, this.m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }
        void StartFade()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand pauses for a wait of 0.5 at the second card before fading.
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
        public override bool DoAction()
        {
            if (base.DoAction() == false)
                return false;
            // Rechecked each frame. A failed search leaves the fields null, so a running hint is
            // aborted and InGame checks m_CanDoAction before starting a new hint.
            if (m_State != State.Intro)
            {
                m_CanDoAction = ComputeCanDoAction();
                // The outer check excludes Intro, so this call never reaches AbortAll's early
                // return. In InGame there is nothing to abort.
                if (!m_CanDoAction && m_State != State.InGame)
                    AbortAll();
            }

            switch (m_State)
            {
                case State.Intro:
                    // The intro runs without the per-frame check, so the first hint starts once
                    // the delay passes.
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
                    // m_StartTime is reset even when no hint starts, spacing checks a full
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
