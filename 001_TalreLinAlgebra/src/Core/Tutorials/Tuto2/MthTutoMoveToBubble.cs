/*
 * Shows the player, with an animated hand, how to drag an x card into a bubble bracket, then
 * repeats the hint while that setup remains. FindCardsForAction takes the parent of an x card
 * outside any bubble as the start and the first bubble as the destination. DoAction runs Intro,
 * PointAndMove, DragAndMove, FadeOut and InGame in turn, ending each animation before it creates
 * the next. The wait between hints drops to half a second the first time a bubble exists. The
 * constructor's default is restored once InGame has used that shorter wait.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoMoveToBubble : MthTutoControl
    {
        //  Internal Use
        enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut,
            InGame
        };

        State m_State;

        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        Card m_StartCardFound;
        Card m_DestCardFound;
        Vector2 m_CardOffset;
        /// <summary>
        /// Texture of the chosen x card, handed to the drag animation together with the start and
        /// end points.
        /// </summary>
        Texture2D m_CardTex;

        List<Card> m_LBubbles = new List<Card>();

        /// <summary>
        /// Base delay copied at construction; it restores m_DelayBeforeNextAction after the one-off
        /// short wait.
        /// </summary>
        float m_defaultDelayValue;

        /// <summary>
        /// Set once the short wait has been applied, so it is applied only on the first frame a
        /// bubble is found.
        /// </summary>
        bool m_FirstTimeSecondPartDone = false;

        public MthTutoMoveToBubble()
        {
            m_defaultDelayValue = m_DelayBeforeNextAction;
        }

        protected override void SetRules(bool _enabled)
        {
            // The side-change rule and the three deck rules are switched on or off together with
            // this step.
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("DeckToAdd", _enabled);
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("DeckToMult", _enabled);
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled);
        }

        protected override bool FindCardsForAction()
        {
            m_LBubbles = LevelFunc.FindAllBubbleBrackets();
            if (m_LBubbles.Count == 0)
            {
                return false;
            }
            // A first bubble that already holds more than one element does not qualify.
            if (((CardGroupAdd)m_LBubbles[0]).m_LEqtGroupElt.Count > 1)
            {
                return false;
            }

            List<Card> lLxs = LevelFunc.FindAllX();
            // At least two x cards are needed, and the first two in the list must be on the same
            // side of the equation.
            if (lLxs.Count < 2)
            {
                return false;
            }

            if (!LevelFunc.CardsAreOnSameSide(lLxs[0], lLxs[1]))
            {
                return false;
            }

            m_StartCardFound = null;
            // Each x card outside a bubble replaces the previous choice, so the last one in list
            // order becomes the start. Its parent is what gets dragged.
            foreach (Card lCard in lLxs)
            {
                if (!LevelFunc.IsCardInBubble(lCard))
                {
                    m_StartCardFound = (lCard).parent;
                    m_CardTex = lCard.m_Tex;
                }
            }

            // The first bubble is the target; if no x card lies outside a bubble, the result is
            // false.
            m_DestCardFound = m_LBubbles[0];
            return ((m_DestCardFound != null) && (m_StartCardFound != null));
        }

        Vector2 GetCardPosStart()
        {
            // The offset is reset to zero here, so the start point is the card's position
            // unchanged.
            m_CardOffset = Vector2.zero;
            return m_StartCardFound.GetGlobalPos() - m_CardOffset;
        }

        Vector2 GetCardPosEnd()
        {

            Vector2 lSize = m_DestCardFound.GetGlobalSize();
            // Aims a quarter of the bubble's size in from its position; for example, position
            // (300, 100) and size (80, 40) give (320, 110).
            return m_DestCardFound.GetGlobalPos() + new Vector2(lSize.x / 4.0f, lSize.y / 4.0f);
        }

        protected override Vector2 GetHandStartPos()
        {
            return GetCardPosStart();
        }

        public override void StartAction()
        {
            base.StartAction();

            if (m_CanDoAction)
            {
                m_State = State.Intro;
            }
            else
            {
                m_State = State.InGame;
            }
        }

        void StartPointAndMoveHand()
        {
            // Rechecks the board right before starting, since the setup may have changed during
            // the intro delay. If nothing qualifies, the step goes straight to InGame.
            m_CanDoAction = ComputeCanDoAction();

            if (m_CanDoAction == false)
            {
                m_State = State.InGame;
                return;
            }

            m_State = State.PointAndMove;

            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Both points are the start card, so this stage brings the hand onto the card before
            // the drag begins.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;

        }

        void StartDraggingHand()
        {
            m_State = State.DragAndMove;

            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_CardTex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        void StartFade()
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
        }

        protected override void AbortAll()
        {
            if (m_State == State.Intro)
            {
                return;
            }

            base.AbortAll();

            if (m_Tuto2FadeHand != null)
            {
                m_Tuto2FadeHand.EndAction();
            }
            if (m_Tuto2MovePointingHand != null)
            {
                m_Tuto2MovePointingHand.EndAction();
            }
            if (m_Tuto2MoveDraggingHand != null)
            {
                m_Tuto2MoveDraggingHand.EndAction();
            }

            m_State = State.InGame;
        }

        public override bool DoAction()
        {
            if (!base.DoAction())
            {
                return false;
            }

            if (m_State != State.Intro)
            {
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
                    if (!m_Tuto2MovePointingHand.DoAction())
                    {
                        m_Tuto2MovePointingHand.EndAction();
                        m_Tuto2MovePointingHand = null;
                        StartDraggingHand();
                    }
                    break;
                case State.DragAndMove:
                    if (!m_Tuto2MoveDraggingHand.DoAction())
                    {
                        m_Tuto2MoveDraggingHand.EndAction();
                        m_Tuto2MoveDraggingHand = null;
                        StartFade();
                    }
                    break;
                case State.FadeOut:
                    if (!m_Tuto2FadeHand.DoAction())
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

                        if (m_CanDoAction)
                        {
                            StartPointAndMoveHand();
                        }

                        // Restores the default after each wait, so the 0.5-second value set below
                        // shortens a single interval only.
                        m_DelayBeforeNextAction = m_defaultDelayValue;
                    }

                    break;
            }

            // Runs after the switch on every frame. The first time any bubble exists, the next
            // wait is shortened to 0.5 seconds.
            if (LevelFunc.FindAllBubbleBrackets().Count > 0 && !m_FirstTimeSecondPartDone)
            {
                m_FirstTimeSecondPartDone = true;
                m_DelayBeforeNextAction = 0.5f;
            }

            return true;
        }

        public override bool OnGUI()
        {
            base.OnGUI();

            // Only the current stage's animation is drawn; its field is assigned when the stage
            // begins and cleared when the stage ends.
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
    };

}
