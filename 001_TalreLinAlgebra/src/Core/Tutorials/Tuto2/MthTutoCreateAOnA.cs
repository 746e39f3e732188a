/*
 * Runs a tutorial that uses animated hands to teach rewriting an x next to a 1 in a multiplication
 * group. Each frame DoAction checks whether a target still exists, turns the blocked rules on or
 * off, and steps a state machine: Intro, then a move to the target, then a swipe or a tap, then a
 * fade, then InGame. SequenceState records which step is next, swipe over the 1 or pick a card. It
 * switches according to whether the game's CreateAOnA rule is waiting for a card choice. When the
 * demonstrated swipe finishes, the code fires that rule with a made-up drag event and queues board
 * animations that rebuild the x group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using MouseController = TalreLin.Algebra.Utilities.MouseController;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoCreateAOnA : MthTutoControl
    {
        /// <summary>
        /// Animation phase of the hand. InGame is the idle phase that waits m_DelayBeforeNextAction
        /// and then chooses the next hint.
        /// </summary>
        enum State
        {
            Intro,
            MoveToPos,
            SwipeDown,
            TapAtPos,
            FadeHand,
            InGame,
        }

        // Handling SequenceState
        enum SequenceState
        {
            /// <summary>
            /// Show a swipe over the 1 card in the x group.
            /// </summary>
            SwipeDown,
            /// <summary>
            /// Show a tap on a card while the CreateAOnA rule is in its ChooseTheCard state.
            /// </summary>
            SelectCard,
        }
        State m_State;
        SequenceState m_SeqState;

        // Animation objects 
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2ClickHandAnim m_Tuto2TapHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        // Animation positions
        Card m_CardXSelect;
        /// <summary>
        /// The x whose multiplication group is swiped. FindCardForSwipeDown sets it, and so does
        /// FindCardSelect when that x's group has three elements.
        /// </summary>
        Card m_CardXSwipe;
        /// <summary>
        /// The card to tap in the SelectCard step. It is cleared by AbortAll so that GetTapHandPos
        /// searches for it again.
        /// </summary>
        Card m_Card3Found;
        Card m_CardOne;

        /// <summary>
        /// Holds the last value passed to SetRules, so CheckRulesActivation calls SetRules only
        /// when the wanted state changes.
        /// </summary>
        bool m_AreRulesActive;
        /// <summary>
        /// True from the end of the swipe animation until the queued swap delegate has rebuilt the
        /// group. While it is true, FindCardsForAction keeps reporting a target.
        /// </summary>
        bool m_IsInCreateAOnAAnim;

        /// <summary>
        /// True when the 1 is not the first element of its group. The rebuilt group then puts x
        /// before the new 1.
        /// </summary>
        public bool m_OneIsOnRight = true;

        public MthTutoCreateAOnA()
        {
            m_SeqState = SequenceState.SwipeDown;
        }

        /// <summary>
        /// Turns the listed board rules on or off together and records the new state in
        /// m_AreRulesActive.
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            m_AreRulesActive = _enabled;
            RlRuleMgr.m_Inst.SetRuleAttribute("MoveInBoard", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("Appears1", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("Kill1", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("TurnInMult", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("TurnOnlyCard", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("MoveInMult", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("MoveInBoard", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToMult", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToBubble", _enabled, false);
        }

        /// <summary>
        /// Looks for the swipe target and returns true only if there are exactly two x cards. The
        /// chosen x must sit in a multiplication group that has at least one positive element.
        /// Every number in that group must equal 1, and at least one number must be present. The
        /// first 1 found becomes m_CardOne.
        /// </summary>
        bool FindCardForSwipeDown()
        {
            List<Card> lx = LevelFunc.FindAllX();

            if (lx.Count != 2)
                return false;

            foreach (var x in lx)
            {
                bool found = false;
                // Each x that qualifies overwrites m_CardXSwipe, so the last qualifying x in the
                // list wins.
                var par = x.parent as CardGroupMult;
                if (par != null)
                {
                    for (int i = 0; i < par.m_LEqtGroupElt.Count && !found; i++)
                    {
                        if (par.m_LEqtGroupElt[i].m_Positiv)
                        {
                            m_CardXSwipe = x;
                            found = true;
                        }
                    }
                }
            }

            if (m_CardXSwipe != null)
            {
                var cgm = m_CardXSwipe.parent as CardGroupMult;
                if (cgm != null)
                {
                    int index = 0;
                    bool foundOne = false;

                    // need 1*x
                    for (int i = 0; i < cgm.m_LEqtGroupElt.Count; i++)
                    {
                        if (cgm.m_LEqtGroupElt[i].m_Value is CardElementNumber)
                        {
                            var num = (CardElementNumber)cgm.m_LEqtGroupElt[i].m_Value;
                            // A single number other than 1 rejects the whole group. For example,
                            // [x, 2] returns false here.
                            if (num.m_Value != 1) // must be a one !
                                return false;
                            else
                            {
                                if (!foundOne)
                                {
                                    foundOne = true;
                                    // index counts every element, not only numbers. For [x, 1] the
                                    // 1 is at index 1, so m_OneIsOnRight is true. For [1, x] it is
                                    // at index 0, so it is false.
                                    m_OneIsOnRight = index > 0;
                                    m_CardOne = num;
                                }
                            }
                        }
                        index++;
                    }

                    return foundOne;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// While the tutorial has no hint to show, the blocked rules are enabled so the player can
        /// act freely. While a hint can be shown, they are disabled.
        /// </summary>
        void CheckRulesActivation()
        {
            if (!m_CanDoAction && !m_AreRulesActive)
                SetRules(true);
            else if (m_CanDoAction && m_AreRulesActive)
                SetRules(false);
        }

        /// <summary>
        /// Sorts the two x cards by the size of their group. A two-element group gives
        /// m_CardXSelect, and a three-element group gives m_CardXSwipe. It then looks in
        /// m_CardXSelect's group for a negative number element equal to 2, which becomes the tap
        /// target.
        /// </summary>
        bool FindCardSelect()
        {
            List<Card> lx = LevelFunc.FindAllX();

            if (lx.Count != 2)
                return false;

            foreach (var x in lx)
            {
                var par = x.parent as CardGroupMult;
                if (par != null)
                {
                    if (par.m_LEqtGroupElt.Count == 2)
                        m_CardXSelect = x;
                    else if (par.m_LEqtGroupElt.Count == 3)
                        m_CardXSwipe = x;
                }
            }
            var cgm = m_CardXSelect.parent as CardGroupMult;
            if (cgm != null)
            {
                // find two
                for (int i = 0; i < cgm.m_LEqtGroupElt.Count; i++)
                {
                    var num = cgm.m_LEqtGroupElt[i].m_Value as CardElementNumber;
                    if (num != null &&
                        !cgm.m_LEqtGroupElt[i].m_Positiv &&
                        num.m_Value == 2)
                    {
                        m_Card3Found = num;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// In the swipe step it reports success without searching while the rebuild animation runs
        /// or the rule already waits for a choice. A search would fail then, because the board is
        /// mid-change.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            switch (m_SeqState)
            {
                case SequenceState.SwipeDown:
                    // we are not done in the first part of the process
                    if (m_IsInCreateAOnAAnim || IsCreateAOnAActive())
                        return true;
                    return FindCardForSwipeDown();

                case SequenceState.SelectCard:
                    return FindCardSelect();

                default:
                    return false;
            }
        }

        /// <summary>
        /// If a target exists, the hints start from Intro. Otherwise the tutorial goes straight to
        /// InGame and waits there.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();

            if (m_CanDoAction)
                m_State = State.Intro; // else we are just showing the info (used during InGame)
            else
                m_State = State.InGame;
        }

        /// <summary>
        /// If no tap target is known yet, it searches for one. If the search fails, it falls back
        /// to the deck card at index 1.
        /// </summary>
        Vector2 GetTapHandPos()
        {
            if (m_Card3Found == null)
            {
                // call this to initialize m_Card3Found
                if (!FindCardSelect())
                    m_Card3Found = LevelController.instance.m_CardGroupDeck.Get(1);
            }

            Vector2 size = m_Card3Found.GetGlobalSize();
            // Shifts the hand by a third of the card's size toward smaller x and y. For example, a
            // 90 by 120 card moves the point by (30, 40).
            return m_Card3Found.GetGlobalPos() - new Vector2(size.x * 0.333f, size.y * 0.333f);
        }

        Vector2 GetHandMoveToPos()
        {
            switch (m_SeqState)
            {
                case SequenceState.SwipeDown:
                    return GetSwipeDownStartPos();

                case SequenceState.SelectCard:
                    return GetTapHandPos();

                default:
                    return GetTapHandPos();
            }
        }

        /// <summary>
        /// The swipe starts half a card size above the top-left corner of the 1 card's global rect.
        /// </summary>
        Vector2 GetSwipeDownStartPos()
        {
            var cardOne = m_CardOne;
            if (cardOne != null)
            {
                Vector2 Pos2 = new Vector2(cardOne.m_WG2.x, cardOne.m_WG2.y);
                Pos2.y -= AppStatusManager.CardSize * 0.5f;

                return Pos2;
            }

            // ow find the good place
            Vector2 size = m_CardXSwipe.GetGlobalSize();

            return m_CardXSwipe.GetGlobalPos() + new Vector2(size.x * 0.8f, 0);
        }

        /// <summary>
        /// The swipe goes 1.2 card sizes downward from the start. With CardSize 100 it starts 50
        /// above the 1's top and ends 70 below it.
        /// </summary>
        Vector2 GetSwipeDownEndPos()
        {
            Vector2 startPos = GetSwipeDownStartPos();
            startPos.y += AppStatusManager.CardSize * 1.2f;
            return startPos;
        }

        /// <summary>
        /// True while the CreateAOnA rule of the normal tool waits for the player to choose a card.
        /// </summary>
        bool IsCreateAOnAActive()
        {
            return RlToolMgr.m_Inst.m_ToolNormal.m_RuleCreateAOnA.m_State == RlRuleCreateAOnA.State.ChooseTheCard;
        }

        /// <summary>
        /// Moves to the next step depending on the rule's state. The delay becomes 0.5 s right
        /// after a step change and 2 s otherwise.
        /// </summary>
        void ComputeSequenceState()
        {
            SequenceState newState = m_SeqState;

            switch (m_SeqState)
            {
                case SequenceState.SwipeDown:
                    if (IsCreateAOnAActive())
                        newState = SequenceState.SelectCard;
                    break;

                case SequenceState.SelectCard:
                    if (!IsCreateAOnAActive())
                    {
                        // Leaving the choice state means the sequence is finished, so the hint is
                        // switched off until the next ComputeCanDoAction.
                        m_CanDoAction = false;
                        newState = SequenceState.SwipeDown;
                    }
                    break;
            }

            if (m_SeqState != newState)
            {
                m_SeqState = newState;
                m_DelayIntro = 0.5f;
            }
            else
                m_DelayIntro = 2;
        }

        void StartMoveToPos()
        {
            m_State = State.MoveToPos;
            // Start and end are the same point, so the pointing hand appears directly on the
            // target of the current step.
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // To Pos!
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandMoveToPos(), GetHandMoveToPos());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        void StartNextHandAction()
        {
            switch (m_SeqState)
            {
                case SequenceState.SwipeDown:
                    StartSwipeDown();
                    break;

                case SequenceState.SelectCard:
                    StartTappingAtPos();
                    break;
            }
        }

        /// <summary>
        /// Acts as if the player had swiped over the 1 card. It points the rule at the 1 and its
        /// group, then passes the rule a drag-end event. It returns without doing anything if there
        /// is no 1 or it is not in a multiplication group.
        /// </summary>
        void CreateAOnA()
        {
            var rule = LevelController.instance.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleCreateAOnA;

            if (m_CardOne == null)
            {
                return;
            }

            rule.m_mcgm = m_CardOne.parent as CardGroupMult;
            if (rule.m_mcgm == null)
            {
                return;
            }

            rule.m_Card = m_CardOne;

            MouseController.Evt _evt = new MouseController.Evt();
            // The fake drag runs from the top of the 1 card's rect to its bottom edge, which is a
            // downward swipe of one card height.
            _evt.m_MousePos = new Vector2(m_CardOne.m_WG2.x, m_CardOne.m_WG2.y + m_CardOne.m_WG2.height);
            _evt.m_MouseStartPos = new Vector2(m_CardOne.m_WG2.x, m_CardOne.m_WG2.y);

            // The event carries raw mouse positions and positions converted with
            // AdaptScreenToIpad, as a real drag event would.
            _evt.m_Pos = GUIUtility.AdaptScreenToIpad(_evt.m_MousePos, false);
            _evt.m_RecordTime = Time.time;
            _evt.m_Time = Time.time;
            _evt.m_StartPos = GUIUtility.AdaptScreenToIpad(_evt.m_MouseStartPos, false);
            _evt.m_State = MouseController.State.Draging;
            _evt.m_Type = MouseController.Type.DragEnd;
            rule.ExecuteDragEndWaiting(_evt, m_CardOne);
        }

        void StartSwipeDown()
        {
            // If the player already triggered the rule, the swipe is skipped and the tap hint is
            // shown at once.
            if (IsCreateAOnAActive())
            {
                m_SeqState = SequenceState.SelectCard;
                StartNextHandAction();
                return;
            }

            m_State = State.SwipeDown;

            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetSwipeParams(ref m_Tuto2MoveDraggingHand, GetSwipeDownStartPos(), GetSwipeDownEndPos());
            // The swipe has three phases: 0.3 s idle, 0.2 s of movement, then 0.15 s idle.
            m_Tuto2MoveDraggingHand.m_IdlePhase1Duration = 0.3f;
            m_Tuto2MoveDraggingHand.m_MvtPhase2Duration = 0.2f;
            m_Tuto2MoveDraggingHand.m_IdlePhase3Duration = 0.15f;
            m_Tuto2MoveDraggingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        void StartTappingAtPos()
        {
            m_State = State.TapAtPos;
            m_Tuto2TapHand = new MthTuto2ClickHandAnim();
            SetSimpleTapParams(ref m_Tuto2TapHand, GetTapHandPos());
            m_Tuto2TapHand.StartAction();
        }

        Vector2 GetFadeHandPos()
        {
            switch (m_SeqState)
            {
                case SequenceState.SwipeDown:
                    return GetSwipeDownEndPos();

                case SequenceState.SelectCard:
                    return GetTapHandPos();

                default:
                    return GetTapHandPos();
            }
        }

        void StartFade()
        {
            m_State = State.FadeHand;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand stays still for 1 s before it fades, at the end point of the step just
            // shown.
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 1;
            m_Tuto2FadeHand.m_StartPos = GetFadeHandPos();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }

        protected override void AbortAll()
        {
            // Nothing runs during Intro yet, so an abort is ignored there.
            if (m_State == State.Intro)
                return;

            base.AbortAll();

            m_Card3Found = null;

            if (m_Tuto2FadeHand != null)
                m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null)
                m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2MoveDraggingHand != null)
                m_Tuto2MoveDraggingHand.EndAction();
            if (m_Tuto2TapHand != null)
                m_Tuto2TapHand.EndAction();

            m_State = State.InGame;
        }

        /// <summary>
        /// Returns false only when the base class stops the tutorial. ComputeCanDoAction is skipped
        /// during Intro so that a pending intro is not cancelled.
        /// </summary>
        public override bool DoAction()
        {
            if (!base.DoAction())
                return false;

            if (m_State != State.Intro)
                m_CanDoAction = ComputeCanDoAction();

            CheckRulesActivation();

            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        StartMoveToPos();
                    }
                    break;

                case State.MoveToPos:
                    if (m_Tuto2MovePointingHand != null && !m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartNextHandAction();
                    }
                    break;

                case State.SwipeDown:
                    if (m_Tuto2MoveDraggingHand != null && !m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        // This flag must be set before the rule and board change, so
                        // FindCardsForAction does not report a lost target during the rebuild.
                        m_IsInCreateAOnAAnim = true;
                        StartFade();
                        CreateAOnA();

                        // After the rule is fired, the sequence is queued: a 0.8 s wait, then hole
                        // cards in the x group disappearing in parallel, then the swap.
                        LevelController.instance.ruleManager.SetNonAutoMode(null);

                        ActionSerie actions = new ActionSerie();

                        actions.AddAction(new ActionWait(0.8f));
                        List<Card> lhole = new List<Card>();
                        // Hole cards are collected now, before the delegate replaces the group
                        // they belong to.
                        var cgm = (CardGroup)m_CardXSwipe.parent;
                        for (int i = 0; i < cgm.m_LEqtGroupElt.Count; i++)
                        {
                            if (cgm.m_LEqtGroupElt[i].m_Value is CardHole)
                            {
                                lhole.Add(cgm.m_LEqtGroupElt[i].m_Value);
                            }
                        }
                        var actionSwap = new ActionDelegate();

                        actionSwap.StartActionEvent += delegate
                        {
                            Vector2 pos = new Vector2(m_CardXSwipe.parent.m_WG2.x, m_CardXSwipe.parent.m_WG2.y);
                            var newCgm = new CardGroupMult();
                            // The swap puts a new group in place of x's old group under the same
                            // parent. The new group holds only x and a fresh 1.
                            m_CardXSwipe.parent.parent.ReplaceChild(m_CardXSwipe.parent, newCgm);

                            // The original order is kept. For example, for [x, 1] x is added
                            // first.
                            if (m_OneIsOnRight)
                            {
                                newCgm.Add(m_CardXSwipe, true, false);
                                newCgm.Add(new CardElementNumber(1, RlRuleMgr.PreferedCardType));
                            }
                            else
                            {
                                newCgm.Add(new CardElementNumber(1, RlRuleMgr.PreferedCardType));
                                newCgm.Add(m_CardXSwipe, true, false);
                            }
                            // The new group gets the old group's global position as both its local
                            // and global coordinates.
                            newCgm.m_WG2.x = newCgm.m_WL2.x = pos.x;
                            newCgm.m_WG2.y = newCgm.m_WL2.y = pos.y;

                            m_IsInCreateAOnAAnim = false;

                            return;
                        };

                        var actionsAnim = new ActionParallel();

                        // This delegate does nothing, so the parallel block still has a member
                        // even when no holes were found.
                        var actionConstant = new ActionDelegate();
                        actionConstant.StartActionEvent += delegate
                                   {
                                       return;
                                   };
                        for (int i = 0; i < lhole.Count; i++)
                        {
                            actionsAnim.AddAction(new ActionAnimCardDisapear(lhole[i]));
                        }
                        actionsAnim.AddAction(actionConstant);
                        actions.AddAction(actionsAnim);
                        actions.AddAction(actionSwap);

                        LevelController.instance.root.actionManager.Add(actions);
                    }

                    break;

                case State.TapAtPos:
                    if (m_Tuto2TapHand != null && !m_Tuto2TapHand.DoAction())
                    {
                        m_Tuto2TapHand.EndAction();
                        m_Tuto2TapHand = null;
                        StartFade();
                    }
                    break;

                case State.FadeHand:
                    if (m_Tuto2FadeHand != null && !m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;

                case State.InGame:
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        // The next step is chosen only after the wait between hints. A new hint
                        // starts only if a target still exists.
                        ComputeSequenceState();

                        m_StartTime = Time.time;
                        if (m_CanDoAction)
                            StartMoveToPos();
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Draws only the hand animation of the current phase. Intro and InGame draw nothing here
        /// beyond the base class.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();

            switch (m_State)
            {
                case State.MoveToPos:
                    if (m_Tuto2MovePointingHand != null)
                        m_Tuto2MovePointingHand.OnGUI();
                    break;
                case State.TapAtPos:
                    if (m_Tuto2TapHand != null)
                        m_Tuto2TapHand.OnGUI();
                    break;
                case State.SwipeDown:
                    if (m_Tuto2MoveDraggingHand != null)
                        m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case State.FadeHand:
                    if (m_Tuto2FadeHand != null)
                        m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
