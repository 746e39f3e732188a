/*
 * Shows the player, with an animated hand, how to drag one product of a number and x onto another
 * such product on the same side of the equation. FindCardsForAction collects the multiplication
 * groups of the left side and, if no pair is found there, those of the right side. FindCardPair
 * then picks two distinct groups through two calls to FindGrpMultWithFactor. DoAction moves
 * through Intro, PointAndMove, DragAndMove, FadeOut and InGame, creating each animation when its
 * stage begins and ending it when it reports done. It replays the hint after a delay while a pair
 * can still be found.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoNAAddNA : MthTutoControl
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

        /// <summary>
        /// Parent of the number card in the first matching group, used as the drag start.
        /// </summary>
        Card m_CardFound;
        /// <summary>
        /// Parent of the number card in the second matching group, used as the drag target.
        /// </summary>
        Card m_OtherCardFound;

        /// <summary>
        /// Letter that the second match must share with the first. It is cleared before each search
        /// and set by the first match.
        /// </summary>
        string m_WantedStrValue = "";

        public MthTutoNAAddNA() {}

        protected override void SetRules(bool _enabled)
        {
            // The side-change, turn-into-multiplication and deck-to-bubble rules are switched
            // together with this step.
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("ChangeSide", _enabled);
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("TurnInMult", _enabled);
            Rules.RlRuleMgr.m_Inst.SetRuleAttribute("DeckToBubble", _enabled);
        }

        /// <summary>
        /// Scans the groups in list order, skipping _otherMcgm, and returns the parent of the
        /// number card in the first group that qualifies, or null if no group does.
        /// </summary>
        Card FindGrpMultWithFactor(System.Collections.Generic.List<CardGroupMult> _mcgmList, CardGroupMult _otherMcgm)
        {
            foreach (CardGroupMult lCgm in _mcgmList)
            {
                if (lCgm != _otherMcgm)
                {
                    CardElementNumber lNumber = null;
                    CardElementString lString = null;

                    // Only two-element products are considered. The type tests below need both
                    // elements to pass the CardElementString test and at least one to pass the
                    // CardElementNumber test, but they exclude the case where both are
                    // CardElementNumber.
                    if (lCgm.m_LEqtGroupElt.Count == 2)
                    {
                        Card lCA = (lCgm).m_LEqtGroupElt[0].m_Value;
                        Card lCB = (lCgm).m_LEqtGroupElt[1].m_Value;

                        if (!(lCA is CardElementNumber && lCB is CardElementNumber))
                        {
                            if (lCA is CardElementString && lCB is CardElementString)
                            {
                                if (lCA is CardElementNumber || lCB is CardElementNumber)
                                {
                                    foreach (CardGroup.EqtGroupElt lEGE in (lCgm).m_LEqtGroupElt)
                                    {
                                        // Elements whose parent is a CardGroupDeck are skipped. A
                                        // later element overwrites an earlier one of the same
                                        // kind.
                                        if (!(lEGE.m_Value.parent is CardGroupDeck))
                                        {
                                            CardElementNumber lCN = lEGE.m_Value as CardElementNumber;
                                            if (lCN != null)
                                            {
                                                lNumber = lCN;
                                            }
                                            else
                                            {
                                                lString = lEGE.m_Value as CardElementString;
                                            }
                                        }
                                    }
                                    // A group qualifies only when it has both a number and a
                                    // string equal to "x". Since that string must be "x",
                                    // m_WantedStrValue can only be empty or "x".
                                    if ((lNumber != null && lString != null) && lString.m_StrValue == "x")
                                    {
                                        if (m_WantedStrValue == "" || lString.m_StrValue == m_WantedStrValue)
                                        {
                                            m_WantedStrValue = lString.m_StrValue;
                                            // Returns the number card's parent. Callers cast it to
                                            // CardGroupMult, both to exclude it from the second
                                            // search and to read its first element.
                                            return lNumber.parent;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        bool FindCardPair(System.Collections.Generic.List<CardGroupMult> _mcgmList)
        {
            // The first search excludes nothing. The second search excludes the first result, so
            // the pair is two different groups, and it must share the letter fixed by the first
            // match.
            m_CardFound = FindGrpMultWithFactor(_mcgmList, null);
            if (m_CardFound != null)
            {
                m_OtherCardFound = FindGrpMultWithFactor(_mcgmList, m_CardFound as CardGroupMult);
                if (m_OtherCardFound != null)
                {
                    return true;
                }
            }

            return false;
        } 

        protected override bool FindCardsForAction()
        {
            System.Collections.Generic.List<CardGroupMult> lMcgmList = new System.Collections.Generic.List<CardGroupMult>();

            // Cleared so that a letter fixed by an earlier search cannot restrict this one.
            m_WantedStrValue = "";

            ((CardGroupAdd)(Levels.LevelController.instance.GetEqtLine().m_LeftSide)).GetLGpMult(ref lMcgmList);

            bool lFound = FindCardPair(lMcgmList);
            if (lFound == false)
            {
                // The right side is tried only when the left side has no pair. The list is emptied
                // first so left-side groups are not carried over, which keeps both groups of a
                // pair on one side.
                lMcgmList.Clear();
                ((CardGroupAdd)(Levels.LevelController.instance.GetEqtLine().m_RightSide)).GetLGpMult(ref lMcgmList);

                lFound = FindCardPair(lMcgmList);
            }

            return lFound;
        }

        Vector2 GetCardPosStart()
        {
            return m_CardFound.GetGlobalPos();
        }

        Vector2 GetCardPosEnd()
        {
            return m_OtherCardFound.GetGlobalPos();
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
            m_State = State.PointAndMove;

            m_Tuto2MovePointingHand = new MthTuto2MoveHandAnim();
            // Start and end are both the first group, so this stage brings the hand onto it before
            // the drag.
            SetMoveToCardParams(ref m_Tuto2MovePointingHand, GetCardPosStart(), GetCardPosStart());
            m_Tuto2MovePointingHand.StartAction();

            m_Type = Type.InGameInfo;
        }

        void StartDraggingHand()
        {
            m_State = State.DragAndMove;

            m_Tuto2MoveDraggingHand = new MthTuto2MoveHandAnim();
            // The dragged texture comes from the first element of the first group, which may be
            // either the number or the x.
            Card lCard = ((CardGroupMult)m_CardFound).m_LEqtGroupElt[0].m_Value;
            SetDragAndDropParams(ref m_Tuto2MoveDraggingHand, GetCardPosStart(), GetCardPosEnd(), lCard.m_Tex);
            m_Tuto2MoveDraggingHand.StartAction();
        }

        void StartFade()
        {
            m_State = State.FadeOut;

            m_Tuto2FadeHand = new MthTuto2FadePointingAnim();
            m_Tuto2FadeHand.m_WaitBeforeFadeDuration = 0.5f;
            // The fade starts where the drag ended, on the second group.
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
                // Intro keeps the value set in StartAction, while the other states recheck for a
                // pair on every frame.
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
                    // After each wait the timer restarts, and the hint replays only while a pair
                    // is still found.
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
