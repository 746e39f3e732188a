/*
 * Demonstrates a rightward swipe on an x card on the right side of the equation. While the hand
 * swipes, it applies the real Appears1 rule to that card so the result appears on the board.
 * DoAction runs Intro, PointAndMove, DragAndMove and FadeOut, and each phase owns one hand
 * animation that is polled, ended and nulled before the next starts. StartDraggingHand triggers
 * DoAppearsOne, which runs the rule with a built drag event and takes the move back out of the
 * move count. When the fade ends, or on abort, RemoveAppearsOne puts the card back in place of the
 * group that holds it. InGame replays the demonstration after m_DelayBeforeNextAction.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoAppears1 : MthTutoControl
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
        /// <summary>
        /// True only between a successful DoAppearsOne and the next RemoveAppearsOne. Both
        /// SetInGameMode and AbortAll call the undo, so this flag makes it run at most once per
        /// demonstration.
        /// </summary>
        private bool m_TutoAppearsOneDone;

        public MthTutoAppears1()
        {
        }
        /// <summary>
        /// Toggles five rules by name, so each name must match one known to RlRuleMgr.
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToMult", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToBubble", _enabled);
        }

        protected override bool FindCardsForAction()
        {
            // Only the right side is searched. The first string card whose text is exactly "x" and
            // which LevelFunc.CardIsOnTopOfRightBoard accepts is taken. With no match, false is
            // returned and m_CardFound keeps its previous value.
            List<Card> ListCardFound = new List<Card>();
            (LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd).GetLNumOrStrCard(ref ListCardFound);

            foreach (Card _card in ListCardFound)
            {
                CardElementString _cardStr = _card as CardElementString;
                if (_cardStr != null && _cardStr.m_StrValue == "x")
                {
                    if (LevelFunc.CardIsOnTopOfRightBoard(_cardStr))
                    {
                        m_CardFound = _cardStr;
                        return true;
                    }
                }
            }

            return false;
        }

        private Vector2 GetCardPosStart()
        {
            Vector2 _cardSize = m_CardFound.GetGlobalSize();
            return m_CardFound.GetGlobalPos() - new Vector2(0, _cardSize.y / 2);
        }

        private Vector2 GetCardPosEnd()
        {
            Vector2 _cardSize = m_CardFound.GetGlobalSize();
            // The end point is the start shifted by one card width along x. Example: a card at
            // (100, 200) of size (40, 60) gives a start of (100, 170) and an end of (140, 170).
            return GetCardPosStart() + new Vector2(_cardSize.x, 0);
        }

        public override void StartAction()
        {
            base.StartAction();

            // m_CanDoAction, as base.StartAction left it, decides whether the demonstration opens
            // with Intro or waits in InGame.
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
            // The same point is passed twice, so the hand only points at the card.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetCardPosStart(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        private void StartDraggingHand()
        {
            m_State = State.DragAndMove;

            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetSwipeParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd());
            m_Tuto2MoveDraggingHand.StartAction();

            m_Type = Type.InGameInfo;
            // The rule is applied when the swipe animation starts, not when it ends.
            DoAppearsOne();
        }

        private void DoAppearsOne()
        {
            RlRuleAppears1 _ruleAppears1 = LevelController.instance.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleAppears1;
            _ruleAppears1.m_Card = m_CardFound;
            _ruleAppears1.m_IsCardInMultGrp = false;
            _ruleAppears1.m_ParentMcga = _ruleAppears1.m_Card.parent as CardGroupAdd;
            // Without an add group as parent, the rule is not run and m_TutoAppearsOneDone stays
            // false, so RemoveAppearsOne later does nothing. The rule object keeps the values
            // assigned above.
            if (_ruleAppears1.m_ParentMcga == null)
            {
                return;
            }
            MouseController.Evt evt = new MouseController.Evt();
            // set POS START and END
            evt.m_MousePos = new Vector2(m_CardFound.m_WG2.x + m_CardFound.m_WG2.width, m_CardFound.m_WG2.y);
            evt.m_MouseStartPos = new Vector2(m_CardFound.m_WG2.x, m_CardFound.m_WG2.y);
            evt.m_Pos = GUIUtility.AdaptScreenToIpad(evt.m_MousePos);
            evt.m_RecordTime = Time.time;
            evt.m_Time = Time.time;
            evt.m_StartPos = GUIUtility.AdaptScreenToIpad(evt.m_MouseStartPos);
            evt.m_State = MouseController.State.Draging;
            evt.m_Type = MouseController.Type.DragEnd;
            // Tells the rule the swipe goes rightwards, which matches an end point beyond the
            // start.
            _ruleAppears1.m_IsLeftDirSwipe = false;

            _ruleAppears1.ExecuteClic(evt, m_CardFound);

            //undo the move count of the demonstrated move
            LevelController.instance.m_EqtLineList.m_LNbMove[LevelController.instance.m_EqtLineList.m_LNbMove.Count - 1]--;

            m_TutoAppearsOneDone = true;
        }

        private void RemoveAppearsOne()
        {
            if (m_TutoAppearsOneDone)
            {
                // At this point the card's parent is the group that holds the card after the rule
                // ran. The parent's position is saved before the parent is replaced.
                Vector2 _newPos = new Vector2(m_CardFound.parent.m_WG2.x, m_CardFound.parent.m_WG2.y);
                // The grandparent swaps that parent group for the card itself, and the card then
                // takes the saved position in both its global and local rectangles.
                m_CardFound.parent.parent.ReplaceChild(m_CardFound.parent, m_CardFound);

                m_CardFound.m_WG2.x = m_CardFound.m_WL2.x = _newPos.x;
                m_CardFound.m_WG2.y = m_CardFound.m_WL2.y = _newPos.y;
                m_TutoAppearsOneDone = false;
            }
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
            // Undoing here restores the board as soon as the fade finishes.
            RemoveAppearsOne();
        }
        protected override void AbortAll()
        {
            // Nothing has been shown or applied during Intro, so neither the base abort nor the
            // undo is needed.
            if (m_State == State.Intro)
            {
                return;
            }

            base.AbortAll();

            if (m_Tuto2FadeHand != null)
                { m_Tuto2FadeHand.EndAction(); }
            if (m_Tuto2MovePointingHand != null)
                { m_Tuto2MovePointingHand.EndAction(); }
            if (m_Tuto2MoveDraggingHand != null)
                { m_Tuto2MoveDraggingHand.EndAction(); }

            m_State = State.InGame;
            RemoveAppearsOne();
        }
        public override bool DoAction()
        {
            if (base.DoAction() == false)
            {
                return false;
            }

            // update the card candidates
            if (m_State != State.Intro)
            {
                // m_CanDoAction is refreshed on every frame outside Intro, so the InGame check
                // uses the current board.
                m_CanDoAction = ComputeCanDoAction();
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
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        // The timer restarts whether or not a replay begins, so a failed check
                        // waits a full delay.
                        m_StartTime = Time.time;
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

            // Intro and InGame draw nothing beyond the base.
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
