/*
 * Runs a tutorial that shows, with a tapping hand, how to use the create-card tool on a bracketed
 * sum of two letters. FindCardsForAction searches both sides of the equation for such a sum.
 * DoAction drives the phases of the hand, and the InGame phase uses ComputeSequenceState to choose
 * the next step. The steps are: tap the tool, tap the sum, and tap the tool again to confirm the
 * selection. The step is read back from the tool's state each time, so the hint follows what the
 * player actually did.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using MouseController = TalreLin.Algebra.Utilities.MouseController;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    /// <summary>
    /// Needs a create-card tool registered with the current scene's tool manager when it is
    /// constructed.
    /// </summary>
    public class MthTutoCreateCard : MthTutoControl
    {

        enum State
        {
            Intro,
            MoveToPos,
            TapAtPos,
            FadeHand,
            InGame,
        }
        enum SequenceState
        {
            ActivateTool,
            SelectGroup,
            /// <summary>
            /// The sum has been selected, and the tool must be tapped again to confirm.
            /// </summary>
            ValidateSelection,
        }
        State m_State;
        SequenceState m_SeqState;
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2ClickHandAnim m_Tuto2TapHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        Card m_Card1Found;

        Vector2 m_ToolPos;
        RlToolCreateCard m_CreateCardTool;

        public MthTutoCreateCard()
        {
            // The tool is looked up once, and its screen rect gives a fixed tap point 10 to the
            // left of and 40 above the rect's corner.
            m_CreateCardTool = ScPlayBase.m_CurrentScene.levelController.ruleManager.m_ToolMgr.GetTool("RlToolCreateCard") as RlToolCreateCard;
            Rect r = m_CreateCardTool.m_Where;
            m_ToolPos = new Vector2(r.x - 10, r.y - 40);
            m_SeqState = SequenceState.ActivateTool;
        }
        /// <summary>
        /// Turns the three listed board rules on or off together.
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            TalreLin.Algebra.Core.Rules.RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled, false);
            TalreLin.Algebra.Core.Rules.RlRuleMgr.m_Inst.SetRuleAttribute("TurnInMult", _enabled, false);
            TalreLin.Algebra.Core.Rules.RlRuleMgr.m_Inst.SetRuleAttribute("DeckToBubble", _enabled, false);
        }
        /// <summary>
        /// Collects every multiplication group on both sides of the equation, then the bracketed
        /// sums inside them. It succeeds on the first sum that has exactly two positive string
        /// elements, such as (a + b), and records its first element as the tap target.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            List<CardGroupMult> lgm = new List<CardGroupMult>();
            List<CardGroupAdd> lga = new List<CardGroupAdd>();

            ((CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide).GetLGpMult(ref lgm);
            ((CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide).GetLGpMult(ref lgm);

            foreach (var mult in lgm)
            {
                mult.GetLGpBracket(ref lga);
            }

            foreach (var add in lga)
            {
                if(add.m_LEqtGroupElt.Count == 2 && 
                    add.m_LEqtGroupElt[0].m_Positiv && 
                    add.m_LEqtGroupElt[1].m_Positiv &&
                    add.m_LEqtGroupElt[0].m_Value is CardElementString && 
                    add.m_LEqtGroupElt[1].m_Value is CardElementString)
                {
                    m_Card1Found = add.m_LEqtGroupElt[0].m_Value;
                    return true;
                }
            }
            return false;
        }

        public override void StartAction()
        {
            base.StartAction();

            if (m_CanDoAction)
                m_State = State.Intro; // else we are just showing the info (used during InGame)
            else
                m_State = State.InGame;
        }

        /// <summary>
        /// The tap point lies half a card width to the right of and half a card height above the
        /// target card's global position.
        /// </summary>
        Vector2 GetTapCardsPos()
        {
            Vector2 size = m_Card1Found.GetGlobalSize();
            return m_Card1Found.GetGlobalPos() + new Vector2(size.x/2, -size.y/2);
        }

        Vector2 GetTapHandPos()
        {
            switch (m_SeqState)
            {
                case SequenceState.ActivateTool:
                    return m_ToolPos;

                case SequenceState.SelectGroup:
                    return GetTapCardsPos();

                case SequenceState.ValidateSelection:
                    return m_ToolPos;

                default:
                    return m_ToolPos;
            }
        }

        /// <summary>
        /// If the tool is not the current tool, the step goes back to ActivateTool, with no change
        /// to the delay.
        /// </summary>
        void ComputeSequenceState()
        {
            if(!IsCreateCardToolActive())
            {
                m_SeqState = SequenceState.ActivateTool;
                return;
            }

            SequenceState newState = m_SeqState;

            switch (m_SeqState)
            {
                case SequenceState.ActivateTool:
                    if (IsCreateCardToolActive())
                        newState = SequenceState.SelectGroup;
                    break;

                case SequenceState.SelectGroup:
                    // The selection counts as done when exactly one item is selected and it is a
                    // sum group.
                    if (m_CreateCardTool.m_RuleCreateCard.m_LCard.Count == 1 &&
                        m_CreateCardTool.m_RuleCreateCard.m_LCard[0] is CardGroupAdd)
                    {
                        newState = SequenceState.ValidateSelection;
                    }
                    break;

                case SequenceState.ValidateSelection:
                    // An emptied selection means the player must select again. A non-null result
                    // from GetCardCpx means the card was created, so the cycle starts over.
                    if (m_CreateCardTool.m_RuleCreateCard.m_LCard.Count == 0)
                        newState = SequenceState.SelectGroup;
                    else if(m_CreateCardTool.m_RuleCreateCard.GetCardCpx() != null)
                        newState = SequenceState.ActivateTool;
                    break;
            }

            // The delay becomes 0.5 s right after a step change and 2 s otherwise.
            if (m_SeqState != newState)
            {
                m_SeqState = newState;
                m_DelayIntro = 0.5f;
            }
            else
                m_DelayIntro = 2;
        }

        /// <summary>
        /// Returns the same point as GetTapHandPos, so the pointing hand appears directly on the
        /// target.
        /// </summary>
        protected override Vector2 GetHandStartPos()
        {
            switch (m_SeqState)
            {
                case SequenceState.ActivateTool:
                    return m_ToolPos;

                case SequenceState.SelectGroup:
                    return GetTapCardsPos();

                case SequenceState.ValidateSelection:
                    return m_ToolPos;

                default:
                    return m_ToolPos;
            }
        }

        void StartMoveToPos()
        {
            m_State = State.MoveToPos;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // To Pos!
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetTapHandPos());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        void StartTappingAtPos()
        {
            m_State = State.TapAtPos;
            m_Tuto2TapHand = new MthTuto2ClickHandAnim();
            SetSimpleTapParams(ref m_Tuto2TapHand, GetTapHandPos());
            m_Tuto2TapHand.StartAction();
        }

        void StartFade()
        {
            m_State = State.FadeHand;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetTapHandPos();
            m_Tuto2FadeHand.StartAction();
        }

        bool IsCreateCardToolActive()
        {
            // Both sides are cast to object, so this is a plain reference comparison with the tool
            // found in the constructor.
            return (object)ScPlayBase.m_CurrentScene.levelController.ruleManager.m_ToolMgr.m_CurrentTool == (object)m_CreateCardTool;
        }

        int GetNbCardsSelected()
        {
            // Number of items currently held in the tool rule's selection list.
            return m_CreateCardTool.m_RuleCreateCard.m_LCard.Count;
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }

        /// <summary>
        /// Ignored during Intro. Otherwise every running hand animation is ended and the phase
        /// returns to InGame.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == State.Intro)
                return;

            base.AbortAll();

            if (m_Tuto2FadeHand != null)
                m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null)
                m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2TapHand != null)
                m_Tuto2TapHand.EndAction();

            m_State = State.InGame;
        }

        /// <summary>
        /// The phase sequence is move, then tap, then fade, then InGame, and each animation is
        /// ended and dropped once its DoAction reports it finished. ComputeCanDoAction is skipped
        /// during Intro.
        /// </summary>
        public override bool DoAction()
        {
            if (!base.DoAction())
                return false;

            if (m_State != State.Intro)
                m_CanDoAction = ComputeCanDoAction();

            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        StartMoveToPos();
                    }
                    break;

                case State.MoveToPos:
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartTappingAtPos();
                    }
                    break;

                case State.TapAtPos:
                    if (!m_Tuto2TapHand.DoAction())
                    {
                        m_Tuto2TapHand.EndAction();
                        m_Tuto2TapHand = null;
                        StartFade();
                    }
                    break;

                case State.FadeHand:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;

                case State.InGame:
                    // After the wait between hints, the step is chosen again, and a new hint
                    // starts only if a target still exists.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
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
        /// Draws only the hand animation of the current phase.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();

            switch (m_State)
            {
                case State.MoveToPos:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case State.TapAtPos:
                    m_Tuto2TapHand.OnGUI();
                    break;
                case State.FadeHand:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
