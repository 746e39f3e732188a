/*
 * Runs a tutorial hint that shows how to factor a common X card out of a two-term sum by dragging
 * it in front of the bracket, and it stops once RlRuleFactorize3 has counted two collected
 * factors. The constructor resets static tutorial flags held in rule classes, and SetRules toggles
 * four rules together. FindCardsForActionFactorize locates the sum and its X cards, recording
 * whether one of them has already been moved. The GetCardPos helpers turn those cards into start
 * and drop points and cache the current card and its offset. DoAction steps through intro, point,
 * drag, fade and idle states, and on replay it skips pointing when the first factor is already
 * done. OnGUI draws the active animation.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;

using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoFactorize : MthTutoControl
    {
        private MthTutoFactorize.State m_State;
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
        /// These are static fields, so they keep their values across tutorial instances until they
        /// are reset here.
        /// </summary>
        public MthTutoFactorize()
        {
            RlRuleDeckToBubble.m_IsFirstBubbleCreatedTuto = false;
            RlRuleMoveToBubble.m_FirstMoveToBubbleDoneTuto = false;
            RlRuleFactorize3.m_NbFactorsCollected = 0;
        }

        protected override void SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToMult", _enabled, false);
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled, false);
        }

        /// <summary>
        /// Returns false straight away once two factors have been collected. Otherwise it scans the
        /// bracket groups from the left side, then the right, for a sum of exactly two positive
        /// terms that are both products.
        /// </summary>
        private bool FindCardsForActionFactorize()
        {
            if (RlRuleFactorize3.m_NbFactorsCollected >= 2) return false;

            List<CardGroupAdd> _list = new List<CardGroupAdd>();
            LevelController.instance.GetEqtLine().m_LeftSide.GetLGpBracket(ref _list);
            LevelController.instance.GetEqtLine().m_RightSide.GetLGpBracket(ref _list);

            m_FactorCard1Found = null;
            m_FactorCard2Found = null;
            foreach (CardGroupAdd _curClpm in _list)
            {
                // Only the first two operands of each product are read, so each product is
                // expected to hold at least two.
                if (_curClpm.m_LEqtGroupElt.Count == 2 &&
                    _curClpm.m_LEqtGroupElt[0].m_Positiv &&
                    _curClpm.m_LEqtGroupElt[1].m_Positiv &&
                    _curClpm.m_LEqtGroupElt[0].m_Value is CardGroupMult &&
                    _curClpm.m_LEqtGroupElt[1].m_Value is CardGroupMult)
                {
                    CardGroupMult _firstMult = _curClpm.m_LEqtGroupElt[0].m_Value as CardGroupMult;
                    CardGroupMult _secondMult = _curClpm.m_LEqtGroupElt[1].m_Value as CardGroupMult;
                    if (LevelFunc.IsCardX(_firstMult.m_LEqtGroupElt[0].m_Value))
                        m_FactorCard1Found = _firstMult.m_LEqtGroupElt[0].m_Value;
                    else if (LevelFunc.IsCardX(_firstMult.m_LEqtGroupElt[1].m_Value))
                        m_FactorCard1Found = _firstMult.m_LEqtGroupElt[1].m_Value;
                    if (LevelFunc.IsCardX(_secondMult.m_LEqtGroupElt[0].m_Value))
                        m_FactorCard2Found = _secondMult.m_LEqtGroupElt[0].m_Value;
                    else if (LevelFunc.IsCardX(_secondMult.m_LEqtGroupElt[1].m_Value))
                        m_FactorCard2Found = _secondMult.m_LEqtGroupElt[1].m_Value;
                    // The first bracket of the right shape decides the result. If neither product
                    // still holds an X card, the method returns false without trying any later
                    // bracket.
                    if (m_FactorCard1Found == null && m_FactorCard2Found == null) return false;
                    m_AddGroupFound = _curClpm;
                    // Exactly one X card found means the player has already moved one factor out.
                    // For example, 2·x + 3·x finds both cards and sets the flag false, while a
                    // first product with no X leaves card 1 null and sets it true.
                    m_PlayerHasDoneFirstFactor = m_FactorCard1Found == null || m_FactorCard2Found == null;
                    // After this line card 2 is never null, falling back to card 1, so the
                    // position helpers always have a card to use.
                    m_FactorCard2Found = m_FactorCard2Found != null ? m_FactorCard2Found : m_FactorCard1Found;
                    return true;
                }
            }
            return false;
        }

        protected override bool FindCardsForAction()
        {
            return this.FindCardsForActionFactorize();
        }

        /// <summary>
        /// Picks card 1 when present, else card 2, and caches it with its half-height offset.
        /// GetCardPosEndFactorize reads m_CurrentFactorCard, so this must run first.
        /// </summary>
        private Vector2 GetCardPosStartFactorize()
        {
            m_CurrentFactorCard = m_FactorCard1Found != null ? m_FactorCard1Found : m_FactorCard2Found;
            Vector2 _sizeX = m_CurrentFactorCard.GetGlobalSize();
            m_CardOffset = new Vector2(0f, _sizeX.y / 2f);
            return m_CurrentFactorCard.GetGlobalPos() - m_CardOffset;
        }

        /// <summary>
        /// Centres the card horizontally on the bracket and places it 0.666 of the bracket's height
        /// in the negative y direction. For a bracket 300×90 and a card 30 wide, the offset is
        /// (135, -59.94).
        /// </summary>
        private Vector2 GetCardPosEndFactorize()
        {
            Vector2 _sizeBracket = m_AddGroupFound.GetGlobalSize();
            return m_AddGroupFound.GetGlobalPos() + new Vector2(_sizeBracket.x / 2f - m_CurrentFactorCard.GetGlobalSize().x / 2f,
                                                                -_sizeBracket.y * 0.666f);
        }

        private Vector2 GetCardPosStart()
        {
            return GetCardPosStartFactorize();
        }

        private Vector2 GetCardPosEnd()
        {
            return GetCardPosEndFactorize();
        }

        /// <summary>
        /// Relies on m_CanDoAction as base.StartAction leaves it, choosing between Intro and idle
        /// InGame.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
            {
                m_State = MthTutoFactorize.State.Intro;
                return;
            }
            m_State = MthTutoFactorize.State.InGame;
        }

        /// <summary>
        /// Both the start and the target of the pointing hand are the same point under the current
        /// factor card.
        /// </summary>
        private void StartPointAndMoveHand()
        {
            m_State = MthTutoFactorize.State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetCardPosStart(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        /// <summary>
        /// GetCardPosStart runs first among the arguments, which sets m_CurrentFactorCard and
        /// m_CardOffset before they are read later in this call.
        /// </summary>
        private void StartDraggingHand()
        {
            m_State = MthTutoFactorize.State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CurrentFactorCard.m_Tex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        /// <summary>
        /// The hand fades at the drop point after a 0.5 wait.
        /// </summary>
        private void StartFade()
        {
            m_State = MthTutoFactorize.State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = MthTutoFactorize.State.InGame;
        }

        /// <summary>
        /// Nothing is created during Intro, so an abort there changes nothing. Otherwise every live
        /// hand animation is ended and the tutorial idles in InGame.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == MthTutoFactorize.State.Intro)
                return;
            base.AbortAll();
            HideSlot();
            if (m_Tuto2FadeHand != null)
                m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null)
                m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2MoveDraggingHand != null)
                m_Tuto2MoveDraggingHand.EndAction();
            m_State = MthTutoFactorize.State.InGame;
        }


        /// <summary>
        /// The method returns false when the base fails or when two factors have been collected,
        /// which stops the hint. Outside Intro, the target is re-evaluated every frame.
        /// </summary>
        public override bool DoAction()
        {
            if (!base.DoAction())
                return false;

            if (RlRuleFactorize3.m_NbFactorsCollected >= 2)
                return false;

            if (m_State != MthTutoFactorize.State.Intro)
                m_CanDoAction = ComputeCanDoAction();
            switch (m_State)
            {
                // After the intro delay the target is checked again. If none is found, the timer
                // restarts and the tutorial idles instead of animating.
                case MthTutoFactorize.State.Intro:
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
                            m_State = MthTutoFactorize.State.InGame;
                        }
                    }
                    break;
                // When pointing finishes, dragging starts and the bracket's slot animation is
                // created with true as its flag.
                case MthTutoFactorize.State.PointAndMove:
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                        CreateSlotAppearsAnim(m_AddGroupFound as CardGroupAdd, true);
                    }
                    break;
                case MthTutoFactorize.State.DragAndMove:
                    if (!m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFade();
                    }
                    break;
                case MthTutoFactorize.State.FadeOut:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;
                // Each timeout resets the timer. If the first factor was already moved, the
                // pointing stage is skipped and the drag is replayed directly.
                case MthTutoFactorize.State.InGame:
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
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
        /// Only the animation that belongs to the current state is drawn. Intro and InGame show
        /// just the base GUI.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case MthTutoFactorize.State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case MthTutoFactorize.State.DragAndMove:
                    m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case MthTutoFactorize.State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
