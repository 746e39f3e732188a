/*
 * Runs a timed tutorial hint that shows the player how to distribute a factor into a bracket by
 * animating a hand over the equation. FindCardsForAction picks the target factor card and bracket,
 * and the two GetCardPos helpers turn them into screen points. DoAction is a per-frame state
 * machine: it waits out the intro delay, moves a pointing hand, drags a copy of the factor card
 * into the bracket, fades the hand out, then idles and replays the hint after each delay. OnGUI
 * draws only the animation that matches the current state. The hand animation fields hold the live
 * animation and are nulled once it finishes.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;

using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoDistribute2 : MthTutoControl
    {
        private MthTutoDistribute2.State m_State;
        private MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        private MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        private MthTuto2FadePointingAnim m_Tuto2FadeHand;
        private Card m_FactorCardFound;
        private Card m_AddGroupFound;
        private Vector2 m_CardOffset;

        /// <summary>
        /// Intro waits before the first hint, the next three states each own one hand animation,
        /// and InGame idles between replays.
        /// </summary>
        private enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut,
            InGame
        }

        public MthTutoDistribute2()
        {
        }

        /// <summary>
        /// Toggles only the "ChangeSide" rule, passing the same flag through for the whole
        /// tutorial.
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled, false);
        }

        /// <summary>
        /// Collects every multiplication group from both sides of the equation, left side first,
        /// and keeps the first one that qualifies. A group qualifies when it has exactly two
        /// operands: a positive bracketed sum with at least two terms, followed by a string element
        /// whose m_Positiv flag is false. It returns false when no group matches, and then the card
        /// fields keep whatever they held before.
        /// </summary>
        protected override bool FindCardsForAction()
        {
            List<CardGroupMult> _list = new List<CardGroupMult>();
            LevelController.instance.GetEqtLine().m_LeftSide.GetLGpMult(ref _list);
            LevelController.instance.GetEqtLine().m_RightSide.GetLGpMult(ref _list);

            foreach (CardGroupMult _curClpm in _list)
            {
                if (_curClpm.m_LEqtGroupElt.Count == 2 &&
                    _curClpm.m_LEqtGroupElt[0].m_Positiv &&
                    !_curClpm.m_LEqtGroupElt[1].m_Positiv &&
                    _curClpm.m_LEqtGroupElt[0].m_Value is CardGroupAdd &&
                    _curClpm.m_LEqtGroupElt[1].m_Value is CardElementString &&
                    (_curClpm.m_LEqtGroupElt[0].m_Value as CardGroupAdd).m_LEqtGroupElt.Count > 1)
                {
                    // The sum's operand is stored as a Card, so later code casts it back to
                    // CardGroupAdd when it needs the group type.
                    m_AddGroupFound = _curClpm.m_LEqtGroupElt[0].m_Value;
                    m_FactorCardFound = _curClpm.m_LEqtGroupElt[1].m_Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pointing hand therefore starts on the same point it is sent to, which is just under
        /// the factor card's centre.
        /// </summary>
        protected override Vector2 GetHandStartPos()
        {
            return GetCardPosStart();
        }

        /// <summary>
        /// The point is the card's global position shifted by half the card's height. For a card at
        /// (100,200) that is 40 tall, the offset is (0,20) and the result is (100,180). The offset
        /// is also cached in m_CardOffset for the drag animation.
        /// </summary>
        private Vector2 GetCardPosStart()
        {
            Vector2 _sizeX = m_FactorCardFound.GetGlobalSize();
            m_CardOffset = new Vector2(0, _sizeX.y / 2f);
            return m_FactorCardFound.GetGlobalPos() - m_CardOffset;
        }

        /// <summary>
        /// Centres the factor card horizontally over the bracket and lifts it by half the bracket's
        /// height. For a bracket 200×60 and a card 40 wide, the offset from the bracket position is
        /// (80,30).
        /// </summary>
        private Vector2 GetCardPosEnd()
        {
            Vector2 _sizeBracket = m_AddGroupFound.GetGlobalSize();
            Vector2 _sizeX = m_FactorCardFound.GetGlobalSize();
            return m_AddGroupFound.GetGlobalPos() + new Vector2(_sizeBracket.x / 2f - _sizeX.x / 2f, _sizeBracket.y / 2f);
        }

        /// <summary>
        /// Whether the hint is shown at once depends on m_CanDoAction as base.StartAction leaves
        /// it. Without a target, the tutorial goes straight to idle InGame mode.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            if (m_CanDoAction)
            {
                m_State = MthTutoDistribute2.State.Intro;
                return;
            }
            m_State = MthTutoDistribute2.State.InGame;
        }

        /// <summary>
        /// Switches the panel type to InGameInfo once the first hand animation begins.
        /// </summary>
        private void StartPointAndMoveHand()
        {
            m_State = MthTutoDistribute2.State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        /// <summary>
        /// Arguments are evaluated left to right, so GetCardPosStart refreshes m_CardOffset before
        /// that field is read as the last argument.
        /// </summary>
        private void StartDraggingHand()
        {
            m_State = MthTutoDistribute2.State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_FactorCardFound.m_Tex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        /// <summary>
        /// The fade begins where the drag ended and waits 0.5 before fading.
        /// </summary>
        private void StartFade()
        {
            m_State = MthTutoDistribute2.State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetCardPosEnd();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = MthTutoDistribute2.State.InGame;
        }

        /// <summary>
        /// In Intro no animation has been created yet, so there is nothing to stop. Otherwise every
        /// live hand animation is ended and the state drops to InGame. The fields are not nulled
        /// here.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == MthTutoDistribute2.State.Intro)
                return;
            base.AbortAll();
            HideSlot();
            if (m_Tuto2FadeHand != null)
                m_Tuto2FadeHand.EndAction();
            if (m_Tuto2MovePointingHand != null)
                m_Tuto2MovePointingHand.EndAction();
            if (m_Tuto2MoveDraggingHand != null)
                m_Tuto2MoveDraggingHand.EndAction();
            m_State = MthTutoDistribute2.State.InGame;
        }

        /// <summary>
        /// A false result from the base stops this frame, and the method returns true otherwise.
        /// Outside Intro, m_CanDoAction is recomputed every frame, so the InGame replay check sees
        /// the current board.
        /// </summary>
        public override bool DoAction()
        {
            if (!base.DoAction())
                return false;

            if (m_State != MthTutoDistribute2.State.Intro)
                m_CanDoAction = ComputeCanDoAction();
            switch (m_State)
            {
                case MthTutoDistribute2.State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        StartPointAndMoveHand();
                    }
                    break;
                // An animation reports that it is finished by returning false from DoAction. The
                // finished one is ended and dropped, then the next stage and the bracket's slot
                // animation start.
                case MthTutoDistribute2.State.PointAndMove:
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                        CreateSlotAppearsAnim(m_AddGroupFound as CardGroupAdd, false);
                    }
                    break;
                case MthTutoDistribute2.State.DragAndMove:
                    if (!m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFade();
                    }
                    break;
                case MthTutoDistribute2.State.FadeOut:
                    if (!m_Tuto2FadeHand.DoAction())
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;
                // The timer is reset on every timeout, even when nothing can be shown, so the
                // check repeats once per m_DelayBeforeNextAction.
                case MthTutoDistribute2.State.InGame:
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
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

        /// <summary>
        /// Intro and InGame draw nothing beyond the base GUI.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case MthTutoDistribute2.State.PointAndMove:
                    m_Tuto2MovePointingHand.OnGUI();
                    break;
                case MthTutoDistribute2.State.DragAndMove:
                    m_Tuto2MoveDraggingHand.OnGUI();
                    break;
                case MthTutoDistribute2.State.FadeOut:
                    m_Tuto2FadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
