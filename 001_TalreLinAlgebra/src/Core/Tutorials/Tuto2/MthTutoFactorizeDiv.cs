/*
 * Runs a tutorial hint for factoring a common number card out of a two-term sum. It targets number
 * cards whose value is exactly 3 and stops once RlRuleFactorize3 has counted two collected
 * factors. FindCardsForAction finds the sum, its matching cards and whether one has already been
 * moved. The GetCardPos helpers compute the start and drop points and cache the current card and
 * offset. DoAction steps through intro, point, drag, fade and idle states, and it refreshes the
 * target only at the intro timeout and at each idle timeout. OnGUI draws the active animation.
 * This class does not override SetRules.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;

using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoFactorizeDiv : MthTutoControl
    {
        private MthTutoFactorizeDiv.State m_State;
        private MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        private MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        private MthTuto2FadePointingAnim m_Tuto2FadeHand;
        private Card m_FactorCard1Found;
        private Card m_FactorCard2Found;
        private Card m_CurrentFactorCard;
        private Card m_AddGroupFound;
        private CardElementBubble m_CardBubble;
        private CardGroupAdd m_BracketGroup;
        private CardGroupMult m_FirstGrpMult;
        private CardGroupMult m_SecondGrpMult;
        private Vector2 m_CardOffset;
        private bool m_PlayerHasDoneFirstFactor;

        private enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut,
            InGame
        }

        /// <summary>
        /// Resets static tutorial flags on the rule classes, since their values otherwise carry
        /// over from earlier tutorial instances.
        /// </summary>
        public MthTutoFactorizeDiv()
        {
            RlRuleDeckToBubble.m_IsFirstBubbleCreatedTuto = false;
            RlRuleMoveToBubble.m_FirstMoveToBubbleDoneTuto = false;
            RlRuleFactorize3.m_NbFactorsCollected = 0;
        }
        /// <summary>
        /// Returns false once two factors have been collected. It then looks through the bracket
        /// groups on both sides for a sum of exactly two positive terms that are both products.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            if (RlRuleFactorize3.m_NbFactorsCollected >= 2) return false;

            List<CardGroupAdd> _list = new List<CardGroupAdd>();
            LevelController.instance.GetEqtLine().m_LeftSide.GetLGpBracket(ref _list);
            LevelController.instance.GetEqtLine().m_RightSide.GetLGpBracket(ref _list);

            m_FactorCard1Found = null;
            m_FactorCard2Found = null;
            foreach (CardGroupAdd _curClpm in _list)
            {
                if (_curClpm.m_LEqtGroupElt.Count == 2 &&
                    _curClpm.m_LEqtGroupElt[0].m_Positiv &&
                    _curClpm.m_LEqtGroupElt[1].m_Positiv &&
                    _curClpm.m_LEqtGroupElt[0].m_Value is CardGroupMult &&
                    _curClpm.m_LEqtGroupElt[1].m_Value is CardGroupMult)
                {
                    CardGroupMult _firstMult = _curClpm.m_LEqtGroupElt[0].m_Value as CardGroupMult;
                    CardGroupMult _secondMult = _curClpm.m_LEqtGroupElt[1].m_Value as CardGroupMult;
                    // The `as` casts make any operand that is not a number card null, so only
                    // number cards can match below. Each product must hold at least two operands.
                    CardElementNumber _firstMultOpArg0 = _firstMult.m_LEqtGroupElt[0].m_Value as CardElementNumber;
                    CardElementNumber _firstMultOpArg1 = _firstMult.m_LEqtGroupElt[1].m_Value as CardElementNumber;
                    CardElementNumber _secondMultOpArg0 = _secondMult.m_LEqtGroupElt[0].m_Value as CardElementNumber;
                    CardElementNumber _secondMultOpArg1 = _secondMult.m_LEqtGroupElt[1].m_Value as CardElementNumber;
                    // A card matches only when its value equals 3 exactly, and operand 0 is
                    // checked before operand 1.
                    if (_firstMultOpArg0 != null && _firstMultOpArg0.m_Value == 3f)
                        m_FactorCard1Found = _firstMultOpArg0;
                    else if (_firstMultOpArg1 != null && _firstMultOpArg1.m_Value == 3f)
                        m_FactorCard1Found = _firstMultOpArg1;
                    if (_secondMultOpArg0 != null && _secondMultOpArg0.m_Value == 3f)
                        m_FactorCard2Found = _secondMultOpArg0;
                    else if (_secondMultOpArg1 != null && _secondMultOpArg1.m_Value == 3f)
                        m_FactorCard2Found = _secondMultOpArg1;
                    // The first bracket with the right shape decides the result. If neither
                    // product holds a 3, the method returns false without looking at later
                    // brackets.
                    if (m_FactorCard1Found == null && m_FactorCard2Found == null) return false;
                    m_AddGroupFound = _curClpm;
                    // The flag is true when exactly one matching card remains, meaning one factor
                    // has already been taken out.
                    m_PlayerHasDoneFirstFactor = m_FactorCard1Found == null || m_FactorCard2Found == null;
                    // Card 2 falls back to card 1, so at least one card field is set whenever this
                    // method returns true.
                    m_FactorCard2Found = m_FactorCard2Found != null ? m_FactorCard2Found : m_FactorCard1Found;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prefers card 1, otherwise card 2, and stores the chosen card and half its height for the
        /// drag and end-point code. For a card at (50,120) that is 30 tall, the result is (50,105).
        /// </summary>
        private Vector2 GetCardPosStart()
        {
            m_CurrentFactorCard = m_FactorCard1Found != null ? m_FactorCard1Found : m_FactorCard2Found;
            Vector2 _sizeX = m_CurrentFactorCard.GetGlobalSize();
            m_CardOffset = new Vector2(0f, _sizeX.y / 2f);
            return m_CurrentFactorCard.GetGlobalPos() - m_CardOffset;
        }

        /// <summary>
        /// Uses m_CurrentFactorCard, so GetCardPosStart must have run first. The card is centred on
        /// the bracket and moved up by 0.666 of the bracket height. For a bracket 240×60 and a card
        /// 30 wide, the offset is (105, 39.96).
        /// </summary>
        private Vector2 GetCardPosEnd()
        {
            Vector2 _sizeBracket = m_AddGroupFound.GetGlobalSize();
            return m_AddGroupFound.GetGlobalPos() + new Vector2(_sizeBracket.x / 2f - m_CurrentFactorCard.GetGlobalSize().x / 2f,
                                                                _sizeBracket.y * 0.666f);
        }

        /// <summary>
        /// Starts in Intro when m_CanDoAction is set after the base start, otherwise in idle
        /// InGame.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
            {
                m_State = MthTutoFactorizeDiv.State.Intro;
                return;
            }
            m_State = MthTutoFactorizeDiv.State.InGame;
        }

        /// <summary>
        /// Both points come from GetCardPosStart, so the pointing hand stays on the current card.
        /// </summary>
        private void StartPointAndMoveHand()
        {
            m_State = MthTutoFactorizeDiv.State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetCardPosStart(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        /// <summary>
        /// The arguments evaluate left to right, so the current card and offset are set before
        /// m_CurrentFactorCard and m_CardOffset are read.
        /// </summary>
        private void StartDraggingHand()
        {
            m_State = MthTutoFactorizeDiv.State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CurrentFactorCard.m_Tex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        /// <summary>
        /// The fade starts at the drop point after a 0.5 wait.
        /// </summary>
        private void StartFade()
        {
            m_State = MthTutoFactorizeDiv.State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = MthTutoFactorizeDiv.State.InGame;
        }

        /// <summary>
        /// Aborting during Intro does nothing. Otherwise every live hand animation is ended and the
        /// state returns to InGame.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == MthTutoFactorizeDiv.State.Intro)
                return;
            base.AbortAll();
            HideSlot();
            if (m_Tuto2FadeHand != null)
                m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null)
                m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2MoveDraggingHand != null)
                m_Tuto2MoveDraggingHand.EndAction();
            m_State = MthTutoFactorizeDiv.State.InGame;
        }


        /// <summary>
        /// Unlike the other states, m_CanDoAction is not refreshed every frame here. It is
        /// recomputed only when the intro delay or the idle delay expires.
        /// </summary>
        public override bool DoAction()
        {
            if (!base.DoAction())
                return false;

            if (RlRuleFactorize3.m_NbFactorsCollected >= 2)
                return false;

            switch (m_State)
            {
                // If no target exists when the intro delay ends, the timer restarts and the
                // tutorial waits in InGame.
                case MthTutoFactorizeDiv.State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                        {
                            StartPointAndMoveHand();
                        }
                        else
                        {
                            m_StartTime = Time.time;
                            m_State = MthTutoFactorizeDiv.State.InGame;
                        }
                    }
                    break;
                // When pointing finishes, dragging starts and the slot animation is created for
                // the bracket with false as its flag.
                case MthTutoFactorizeDiv.State.PointAndMove:
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                        this.CreateSlotAppearsAnim(m_AddGroupFound as CardGroupAdd, false);
                    }
                    break;
                case MthTutoFactorizeDiv.State.DragAndMove:
                    if (!m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFade();
                    }
                    break;
                case MthTutoFactorizeDiv.State.FadeOut:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;
                // On each idle timeout the target is recomputed. The drag goes straight in when
                // one factor has already been moved, otherwise the pointing stage runs first.
                case MthTutoFactorizeDiv.State.InGame:
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                        {
                            if (m_PlayerHasDoneFirstFactor)
                                StartDraggingHand();
                            else
                                StartPointAndMoveHand();
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Only the animation that matches the current state is drawn on top of the base GUI.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case MthTutoFactorizeDiv.State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case MthTutoFactorizeDiv.State.DragAndMove:
                    m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case MthTutoFactorizeDiv.State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
