/*
 * Runs a looping hint that shows a hand dragging a deck card onto the board. The target is picked
 * each frame from one of two sequences: a multiplication group that holds an x card and a
 * non-positive string element, or the first gauffre card when any gauffres exist. DoAction steps a
 * state machine through Intro, PointAndMove, DragAndMove, FadeOut and InGame. Each stage owns one
 * hand animation, which is ticked until its DoAction returns false, then ended and replaced by the
 * next; OnGUI draws whichever animation the current state owns. FindCardsForAction fills
 * m_BoardCardFound and m_DeckCardFound, which every position getter reads, and in the
 * multiplication sequence a gauffre texture stays pinned beside the board card until the group
 * reaches three elements.
 */
using UnityEngine;
using System.Collections.Generic;

using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.App;


namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    /// <summary>
    /// Display the tutorial of moving a deck card onto a multiplication.
    /// </summary>
    public class MthTuto2DeckToMult : MthTutoControl
    {
        /// <summary>
        /// Hint stages in play order; InGame is the idle wait between replays.
        /// </summary>
        enum State
        {
            Intro,
            PointAndMove,
            DragAndMove,
            FadeOut, // Fade on target cards
            InGame,
        }

        /// <summary>
        /// Which target the hand drags to; it is recomputed from the board at the end of every
        /// DoAction by ComputeSequenceState.
        /// </summary>
        enum SeqState
        {
            DeckToMult,
            DeckToGauffres,
        }

        State m_State;
        SeqState m_SeqState;

        /// <summary>
        /// Gauffre cards found by the last ComputeSequenceState call; FindCardsDeckToGauffres reads
        /// this list without searching again.
        /// </summary>
        List<Card> m_LGauffres = new List<Card>();
        MthTuto2MoveHandAnim m_Tuto2MovePointingHand;
        MthTuto2MoveHandAnim m_Tuto2MoveDraggingHand;
        MthTuto2FadePointingAnim m_Tuto2FadeHand;

        // Card to use for the algorithm
        Card m_BoardCardFound;
        /// <summary>
        /// Deck card whose drag is shown; in the multiplication sequence its string value equals
        /// that of the group's non-positive string element.
        /// </summary>
        Card m_DeckCardFound;
        /// <summary>
        /// Half-height offset set as a side effect of GetCardPosStart and handed to the drag
        /// animation together with the start point.
        /// </summary>
        Vector2 m_CardOffset;
        /// <summary>
        /// Gauffre texture shown beside the multiplication group; it is created once, then ended in
        /// EndAction or once the group is done.
        /// </summary>
        ActionShowTexture m_ShowTex;
        Texture2D m_TexGauffre;
        /// <summary>
        /// Multiplication group that holds m_BoardCardFound; CheckMultDone watches its element
        /// count.
        /// </summary>
        CardGroupMult m_XCardGpMult;
        /// <summary>
        /// Copy of the base delay, restored after a shortened 0.5 s delay has been used for one
        /// replay.
        /// </summary>
        float m_defaultDelayValue;

        public MthTuto2DeckToMult() : base()
        {
            m_TexGauffre = Resources.Load("Images/Fx/gauffre") as Texture2D;
            // Captures the delay the base class set, so DoAction can restore it after a sequence
            // change shortens it.
            m_defaultDelayValue = m_DelayBeforeNextAction;
        }


        ///<summary>
        /// Enable or Disable rules for the tutorial
        /// </summary>
        protected override void SetRules(bool _enabled)
        {
            RlRuleMgr.m_Inst.SetRuleAttribute("DeckToDiv", _enabled, false);
        }

        ///<summary>
        /// End the current tutorial.
        /// </summary>
        public override void EndAction()
        {
            base.EndAction();
            // The gauffre texture lives outside the hand animations, so it has to be ended here as
            // well.
            if (m_ShowTex != null)
            {
                m_ShowTex.EndAction();
                m_ShowTex = null;
            }
        }

        /// <summary>
        /// Refreshes the gauffre list and picks DeckToGauffres when any exist, else DeckToMult. It
        /// returns true only when the choice changed: for example, the first gauffre appearing
        /// switches DeckToMult to DeckToGauffres and returns true.
        /// </summary>
        bool ComputeSequenceState()
        {
            SeqState prevSeqState = m_SeqState;
            m_LGauffres = LevelFunc.FindAllGauffres();
            if (m_LGauffres.Count!=0)
            {
                m_SeqState = SeqState.DeckToGauffres;
            }
            else
            {
                m_SeqState = SeqState.DeckToMult;
            }

            if (prevSeqState != m_SeqState)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Looks for an x card inside a multiplication group, then for a deck card with the same
        /// string as that group's non-positive string element. On success it also creates the
        /// gauffre texture if none exists yet.
        /// </summary>
        bool FindCardsDeckToMult()
        {
            List<Card> LXCard = new List<Card>();

            LXCard = LevelFunc.FindAllX();
            // Find a gcard on board the contains x
            CardElementString XCardBoardFound = null;
            // Both results are cleared first, so a failed search leaves no card from an earlier
            // call.
            m_BoardCardFound = null;
            m_DeckCardFound = null;
            if (LXCard.Count > 0)
            {
                foreach (var xcard in LXCard)
                {
                    if (xcard.parent is CardGroupMult)
                    {
                        CardGroupMult groupCard = xcard.parent as CardGroupMult;
                        foreach (var element in groupCard.m_LEqtGroupElt)
                        {
                            // A positive element other than this x abandons the whole group, while
                            // the first non-positive string element ends the scan as a match.
                            if (element.m_Positiv && element.m_Value != xcard)
                                break; // cancel all, not a x^y = x family

                            else if (!element.m_Positiv && element.m_Value is CardElementString)
                            {
                                XCardBoardFound = element.m_Value as CardElementString;
                                break;
                            }
                        }
                        // XCardBoardFound is set only on a match, so the first matching group wins
                        // and the outer loop stops.
                        if (XCardBoardFound != null)
                        {
                            m_BoardCardFound = xcard;
                            m_XCardGpMult = groupCard;
                            break;
                        }

                    }
                }
            }

            if (m_BoardCardFound == null)
                return false;

            // Find the corresponding X card on the deck
            LXCard = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
            foreach (var card in LXCard)
            {
                if (card is CardElementString)
                {
                    CardElementString strCardDeck = card as CardElementString;
                    // Deck cards are matched by string value only, and the first equal one is
                    // taken.
                    if (strCardDeck.m_StrValue == XCardBoardFound.m_StrValue)
                    {
                        m_DeckCardFound = card;
                        break;
                    }
                }
            }

            if (m_DeckCardFound != null)
            {
                if (m_ShowTex == null)
                {
                    // Built only once, at the gauffre point of the board card with its m_ZG2;
                    // DoAction then moves its target every frame.
                    m_ShowTex = new ActionShowTexture(GetGauffrePos(), m_BoardCardFound.m_ZG2, m_TexGauffre, float.MaxValue);
                }

                return true;
            }

            return false;
        }

        private bool FindCardsDeckToGauffres()
        {
            m_BoardCardFound = null;
            m_DeckCardFound = null;
            // Takes the first gauffre and the first deck card with no matching between them; the
            // method returns true only when both exist.
            if (m_LGauffres.Count > 0)
                m_BoardCardFound = m_LGauffres[0];

            List<Card> LDeckCards = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
            if (LDeckCards.Count > 0)
                m_DeckCardFound = LDeckCards[0];

            return (m_BoardCardFound != null && m_DeckCardFound!=null);
        }

        protected override bool FindCardsForAction()
        {
            switch (m_SeqState)
            {
                case SeqState.DeckToMult: return FindCardsDeckToMult();
                case SeqState.DeckToGauffres: return FindCardsDeckToGauffres();
                default: return false;
            }
        }

        bool CheckMultDone()
        {
            // The multiplication counts as done once its group holds exactly three elements; with
            // no group found it is not done.
            return (m_XCardGpMult!=null && m_XCardGpMult.m_LEqtGroupElt.Count==3);
        }

        ////////////////////////////////////////////////////////////
        protected override Vector2 GetHandStartPos()
        {
            return GetCardPosStart();
        }

        /// <summary>
        /// Get the Positions of cards
        /// </summary>
        Vector2 GetCardPosStart()
        {
            Vector2 cardSize = m_DeckCardFound.GetGlobalSize();
            // The hand point sits half a card height above the deck card's position. For example,
            // a card at (100, 200) sized (40, 60) gives an offset of (0, 30) and a start of (100,
            // 170).
            m_CardOffset = new Vector2(0, cardSize.y / 2f);
            return m_DeckCardFound.GetGlobalPos() - m_CardOffset;
        }

        Vector2 GetCardPosEnd()
        {
            Vector2 cardSize = m_BoardCardFound.GetGlobalSize();
            // For a multiplication the drop point is one card width to the right of the board card
            // and half a height up; for a gauffre it is straight above the card.
            if (m_SeqState == SeqState.DeckToMult)
                return m_BoardCardFound.GetGlobalPos() + new Vector2(cardSize.x, -cardSize.y / 2f);
            else
                return m_BoardCardFound.GetGlobalPos() + new Vector2(0, -cardSize.y / 2f);
        }

        Vector2 GetGauffrePos()
        {
            Vector2 cardSize = m_BoardCardFound.GetGlobalSize();
            // The gauffre is drawn one card width to the right and a tenth of a height up; a card
            // at (300, 200) sized (40, 60) gives (340, 194).
            return m_BoardCardFound.GetGlobalPos() + new Vector2(cardSize.x, -cardSize.y*0.1f);
        }

        ////////////////////////////////////////////////////////////

        public override void StartAction()
        {
            base.StartAction();
            // m_CanDoAction, as left by the base start, decides whether the intro plays or the
            // hint waits in InGame.
            if (m_CanDoAction)
                m_State = State.Intro;
            else
                m_State = State.InGame;
        }

        private void StartPointAndMoveHand()
        {
            // Cards may have moved or vanished during the intro or the wait, so the check is
            // redone here; on failure the hint returns to InGame before any position getter reads
            // the cards.
            m_CanDoAction = ComputeCanDoAction();
            if (!m_CanDoAction)
            {
                m_State = State.InGame;
                return;
            }
            m_State = State.PointAndMove;
            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Start and end are both the deck card point, so this stage shows the hand settling on
            // the deck card before the drag.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetHandStartPos(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();
            m_Type = Type.InGameInfo;
        }

        private void StartDraggingHand()
        {
            m_State = State.DragAndMove;
            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // C# evaluates arguments left to right, so GetCardPosStart refreshes m_CardOffset
            // before that offset is passed; the drag shows the deck card's texture under the hand.
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), m_DeckCardFound.m_Tex, m_CardOffset);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        private void StartFade()
        {
            m_State = State.FadeOut;
            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            // The hand lingers 0.5 s on the drop point before it fades.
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
            // An abort during the intro is ignored, so the intro timer keeps running.
            if (m_State == State.Intro)
                return;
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
            // When the base declines this frame, nothing below runs, including the gauffre update.
            if (!base.DoAction())
                return false;
            if (m_ShowTex != null)
            {
                // The gauffre ends once the board card is gone or the multiplication has three
                // elements; otherwise its target is replaced so it follows the board card.
                if (m_BoardCardFound == null || CheckMultDone())
                {
                    m_ShowTex.EndAction();
                    m_ShowTex = null;
                }
                else
                {
                    m_ShowTex.m_LPosTarget[0] = new PosTarget(GetGauffrePos(),0,1);
                    m_ShowTex.DoAction();
                }
            }

            if (m_State != State.Intro)
            {
                // Outside the intro the action check is redone every frame, so the InGame branch
                // sees the current board.
                m_CanDoAction = ComputeCanDoAction();
            }

            switch (m_State)
            {
                //------------------------------------
                case State.Intro:
                    if (Time.time > m_StartTime + m_DelayIntro)
                        StartPointAndMoveHand();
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

                //------------------------------------
                case State.InGame:
                    // After the delay the timer restarts, and a replay starts only when cards were
                    // found. The default delay is restored either way, so a shortened delay
                    // applies just once.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        if (m_CanDoAction)
                            StartPointAndMoveHand();

                        m_DelayBeforeNextAction = m_defaultDelayValue;
                    }
                    break;

            }

            // A sequence switch shortens the next wait to 0.5 s so the new hint shows almost at
            // once. The switch is computed after the stages, so FindCardsForAction ran with the
            // sequence from the previous frame.
            if (ComputeSequenceState())
                m_DelayBeforeNextAction = 0.5f;

            return true;
        }

        public override bool OnGUI()
        {
            base.OnGUI();
            if (m_ShowTex != null)
            {
                m_ShowTex.OnGUI();
            }

            // Intro and InGame draw no hand; the other states draw the animation they own.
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
