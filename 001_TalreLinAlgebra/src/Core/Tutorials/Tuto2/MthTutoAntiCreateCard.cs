/*
 * Teaches a double tap on a complex card while most rules are switched off. The constructor
 * empties the deck, disables seven rules and marks the tutorial as not interruptible. StartAction
 * shows the cinema screen, blocks input and enters Intro, and DoAction lifts the block after
 * m_BlockInputDuration. After the intro delay, DoAction picks the first complex card at the top
 * level of either side and enables AntiCreateCard alone. It then plays the move, double-tap and
 * fade hand animations in turn. After the fade it stays in InGame and replays the sequence every
 * m_DelayBeforeNextAction while m_CanDoAction is true.
 */
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Menus.Levels;
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoAntiCreateCard : MthTutoControl
    {
        private enum State
        {
            Intro,
            MoveToPos,
            TapAtPos,
            FadeHand,
            InGame
        }

        private State m_State;
        private MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        private MthTuto2ClickHandAnim m_Tuto2TapHand;
        private MthTuto2FadePointingAnim m_Tuto2FadeHand;

        /// <summary>
        /// The card the hand demonstrates on. It stays null until the Intro finds one, and the
        /// Intro keeps searching until it is set.
        /// </summary>
        private CardElementComplex m_CardCpx;
        private CardElementComplex m_RefCardCpx;

        /// <summary>
        /// The input block started in StartAction is lifted once, by DoAction, m_BlockInputDuration
        /// seconds after m_StartBlockInputTime.
        /// </summary>
        private bool m_IntroBlockInputDone;
        private float m_StartBlockInputTime;
        private float m_BlockInputDuration = 2.0f;

        public MthTutoAntiCreateCard()
        {
            m_DelayIntro = 1.0f;
            // The deck is emptied as soon as the tutorial is constructed, before StartAction runs.
            CardGroupDeck.m_Inst.m_LEqtGroupElt.Clear();
            m_CanBeInterrupted = false;
            // Every listed rule starts disabled, and the Intro later turns AntiCreateCard back on
            // by itself.
            SetRules(false);
        }
        /// <summary>
        /// Rules are addressed by name, so each name here must match one known to RlRuleMgr.
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("Appears1", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("MoveInBoard", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("TurnOnlyCard", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("CreateCard", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("AntiCreateCard", _enabled);
            RlRuleMgr.m_Inst.SetRuleAttribute("KillBubble", _enabled);
        }

        private List<List<Card>> FindAllCardCpx(CardElementComplex _CardCpx)
        {
            List<List<Card>> LlCpx = new List<List<Card>>();
            List<bool> LIsTitanium = new List<bool>();
            // Searches each side recursively for cards related to _CardCpx. Only the card lists
            // are returned, not the per-entry flags gathered in LIsTitanium.
            CardFuncComplex.FindCpxCard_recursiv(ref LlCpx, ref LIsTitanium, LevelController.instance.GetEqtLine().m_LeftSide as CardGroup, _CardCpx);
            CardFuncComplex.FindCpxCard_recursiv(ref LlCpx, ref LIsTitanium, LevelController.instance.GetEqtLine().m_RightSide as CardGroup, _CardCpx);

            return LlCpx;
        }

        private List<CardElementComplex> FindAllCardCpxOnBoard()
        {
            List<CardElementComplex> ListCardCpx = new List<CardElementComplex>();
            // Only the direct elements of each side's top-level add group are examined, left side
            // first, so complex cards nested deeper are not collected.
            foreach (CardGroup.EqtGroupElt _cgElt in (LevelController.instance.GetEqtLine().m_LeftSide as CardGroupAdd).m_LEqtGroupElt)
            {
                CardElementComplex _data = _cgElt.m_Value as CardElementComplex;
                if (_data != null)
                {
                    ListCardCpx.Add(_data);
                }
            }
            foreach (CardGroup.EqtGroupElt _cgElt in (LevelController.instance.GetEqtLine().m_RightSide as CardGroupAdd).m_LEqtGroupElt)
            {
                CardElementComplex _data = _cgElt.m_Value as CardElementComplex;
                if (_data != null)
                {
                    ListCardCpx.Add(_data);
                }
            }
            return ListCardCpx;
        }

        protected override bool FindCardsForAction()
        {
            List<CardElementComplex> LlCpx = FindAllCardCpxOnBoard();
            // If no card is found, false is returned and the previous m_CardCpx is kept. Otherwise
            // the first card is chosen, which favours the left side.
            if (0 < LlCpx.Count)
            {
                this.m_CardCpx = LlCpx[0];
                return true;
            }

            return false;
        }

        public override void StartAction()
        {
            base.StartAction();

            // Intro is entered whatever m_CanDoAction was, and m_CanDoAction is then forced to
            // true.
            m_State = State.Intro;

            m_IntroBlockInputDone = false;
            m_StartBlockInputTime = Time.time;
            ScPlayBase.m_CurrentScene.decor.m_CineState = MthDecor.CinemaScreenState.Visible;
            ActionBlockInput.ForceBlockInput();

            m_StartTime = Time.time;

            m_CanBeInterrupted = true;
            m_CanDoAction = true;
        }

        private Vector2 GetTapHandPos()
        {
            Vector2 _cardSize = m_CardCpx.GetGlobalSize();
            // The hand point is the card position shifted by half the card height on y. Example:
            // position (50, 80) and size (30, 40) give (50, 60).
            return m_CardCpx.GetGlobalPos() - new Vector2(0, _cardSize.y / 2);
        }

        private void ComputeSequenceState()
        {
            // Raises m_DelayIntro from the constructor's 1 s to 2 s once a card is known. Within
            // this class, that delay is read only by the Intro state.
            if (m_CardCpx != null)
            {
                m_DelayIntro = 2.0f;
            }
        }


        private void StartMoveToPos()
        {
            m_State = State.MoveToPos;

            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Both ends are the tap point, so the hand goes straight to the card.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetTapHandPos(), GetTapHandPos());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;

            // From the first demonstration on, replays in InGame are spaced 2 s apart.
            m_DelayBeforeNextAction = 2.0f;
        }

        private void StartTappingAtPos()
        {
            m_State = State.TapAtPos;

            m_Tuto2TapHand = new MthTuto2ClickHandAnim();
            SetDoubleTapParams(ref m_Tuto2TapHand, GetTapHandPos());
            m_Tuto2TapHand.StartAction();
        }

        private void StartFade()
        {
            m_State = State.FadeHand;

            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_Tuto2FadeHand.m_StartPos = GetTapHandPos();
            m_Tuto2FadeHand.StartAction();
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }
        protected override void AbortAll()
        {
            // Nothing has started during Intro, so there is nothing to end and the base abort is
            // skipped.
            if (m_State == State.Intro)
            {
                return;
            }

            base.AbortAll();

            if (m_Tuto2FadeHand != null)
                { m_Tuto2FadeHand.EndAction(); }
            if (m_Tuto2MovePointingHand != null)
                { m_Tuto2MovePointingHand.EndAction(); }
            if (m_Tuto2TapHand != null)
                { m_Tuto2TapHand.EndAction(); }

            m_State = State.InGame;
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
                m_CanDoAction = ComputeCanDoAction();
            }

            // This check runs in every state, so input is unblocked on time even while the Intro
            // is still waiting for a card. Example: a block started at 5 s ends on the first frame
            // after 7 s.
            if (m_IntroBlockInputDone == false && Time.time > m_StartBlockInputTime + m_BlockInputDuration)
            {
                m_IntroBlockInputDone = true;
                ScPlayBase.m_CurrentScene.decor.m_CineState = MthDecor.CinemaScreenState.Invisible;
                ActionBlockInput.ForceUnblockInput();
            }

            switch (m_State)
            {
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        FindCardsForAction();
                        // If no complex card exists yet, the state stays Intro and the search
                        // repeats on every frame until one appears.
                        if (m_CardCpx != null)
                        {
                            RlRuleMgr.m_Inst.SetRuleAttribute("AntiCreateCard", true);
                            StartMoveToPos();
                        }
                    }
                    break;

                case State.MoveToPos:
                    if (m_Tuto2MovePointingHand.DoAction() == false)
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartTappingAtPos();
                    }
                    break;

                case State.TapAtPos:
                    if (m_Tuto2TapHand.DoAction() == false)
                    {
                        m_Tuto2TapHand.EndAction();
                        m_Tuto2TapHand = null;
                        StartFade();
                    }
                    break;

                case State.FadeHand:
                    if (m_Tuto2FadeHand.DoAction() == false)
                    {
                        m_Tuto2FadeHand.EndAction();
                        m_Tuto2FadeHand = null;
                        SetInGameMode();
                    }
                    break;

                case State.InGame:
                    // The timer restarts even when m_CanDoAction is false, so the next try comes a
                    // full delay later.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        if (m_CanDoAction)
                        {
                            StartMoveToPos();
                        }
                    }
                    break;
            }

            // Runs after the state switch, so a card found in this frame's Intro already raises
            // the delay before the next frame.
            ComputeSequenceState();

            return true;
        }
        public override bool OnGUI()
        {
            base.OnGUI();

            // Intro and InGame draw nothing beyond the base.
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
