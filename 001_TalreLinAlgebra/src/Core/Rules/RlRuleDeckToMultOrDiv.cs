/*
 * Lets a card dragged from the deck be inserted, with sign m_IsPositiv, into a CardGroupMult
 * around each term of both equation sides. CanExecute builds snap targets beside or under every
 * eligible term. The first snapping drop places the card in one term. MarkGauffre then plants a
 * hidden placeholder in each remaining term. In automatic mode ShowSolution animates the card into
 * every stored target at once. Otherwise the manager enters non-auto mode, each later drop
 * replaces one placeholder, and the rule aborts once no target stays active; m_NbNonAutoToDo and
 * m_NbNonAutoDone count terms across these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using static TalreLin.Algebra.Utilities.MouseController;
using UnityEngine;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Rules
{
    /// <summary>
    /// Snap-target rule whose state spans two phases: the first drop from the deck, then, while
    /// m_IsNonAutoFinished is false, the guided drops onto placeholders.
    /// </summary>
    public class RlRuleDeckToMultOrDiv : RlRuleSnapTargetBase
    {
        internal readonly Logger m_Logger;

        public float m_LastMoveLengthMax = .25f;

        #region Attributes

        /// <summary>
        /// Index into CardGroupMult.m_LRInter choosing which list of gap rectangles yields Complete
        /// targets and which list FindRectInter searches.
        /// </summary>
        public int m_KSide;

        /// <summary>
        /// Raised by AddSnapTargetSide for every child of both sides; once m_NbNonAutoDone reaches
        /// it, AddTheCard_DoConsequences marks the rule finished and counts a move.
        /// </summary>
        public int m_NbNonAutoToDo;
        public int m_NbNonAutoDone;

        /// <summary>
        /// Product under the pointer and the insertion index inside it, kept by
        /// ExecuteSnappingDragMove; null and -1 mean a drop wraps a plain term instead of inserting
        /// into a group.
        /// </summary>
        public Card m_LastSelected;
        public int m_LastPosition;
        public float m_LastStartTime;
        public float m_LastStartPosX;
        public float m_LastGoalPosX;
        public float m_LastMoveLength;
        /// <summary>
        /// Set once the gauffre zoom reaches full size so GUIDrawGauffre stops drawing;
        /// ExecuteSnappingDragEnd resets it.
        /// </summary>
        public bool m_ShowGauffre;
        public List<Rect> m_GauffresRect;

        private Texture2D m_TexGauffre;

        /// <summary>
        /// Time origin of the zoom animation played by GUIDrawGauffre.
        /// </summary>
        public float m_TimeStartDrawingTarget;
        public float m_TimeStartLastDrawTarget;

        public bool m_SplashGauffres;

        /// <summary>
        /// Started on the deck card after the first drop; while guided, CanExecute accepts only
        /// this action's card and UpdateDeckCardWantsToGo advances it; ended on finish or Abort.
        /// </summary>
        public ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;

        /// <summary>
        /// Sign given to the inserted card; true offers left and right targets, false offers one
        /// target under each term.
        /// </summary>
        public bool m_IsPositiv = true;

        /// <summary>
        /// Receives the dragged card's graphic info each time CanExecute starts a new pass.
        /// </summary>
        public Card m_NonAutoCardStart = new Card();

        /// <summary>
        /// Terms already handled in the current pass, skipped by AddSnapTargetSide and
        /// CreateShowOneSolutionAction; cleared at each new pass and before each first drop.
        /// </summary>
        public List<Card> m_LNonAutoCardDone = new List<Card>();
        public List<RlSnapTarget> m_LNonAutoSnapTarget = new List<RlSnapTarget>(); // To store the good solution

        internal CardMultiplicationDivisionUtility m_MultDivResources = new CardMultiplicationDivisionUtility();

        #endregion

        public RlRuleDeckToMultOrDiv()
        {
            // Logger set to the Error level for this rule's type.
            m_Logger = LogManager.getLogger(GetType(), Level.Error);
        }

        /// <summary>
        /// Uses List.Contains, so membership follows the card type's Equals.
        /// </summary>
        private bool IsCardAlreadyDone(Card _CardToCheck)
        {
            return m_LNonAutoCardDone.Contains(_CardToCheck);
        }

        /// <summary>
        /// True only when a target was found whose card is at most three levels deep and not
        /// already a product, so a drop there would wrap a lone term.
        /// </summary>
        internal bool IsSnapOnAloneCardOnDeck()
        {
            if (m_RSTFound == null || m_RSTFound.m_AssociatedCard == null) return false;
            if (m_RSTFound.m_AssociatedCard.CountLevel() > 3) return false;
            if (m_RSTFound.m_AssociatedCard is CardGroupMult) return false;

            return true;
        }

        /// <summary>
        /// Registers snap targets for each eligible child of one equation side; mcb must be a
        /// CardGroupAdd or the cast throws.
        /// </summary>
        private void AddSnapTargetSide(Card mcb, Card _CardMoving)
        {
            var mcgm = (CardGroupAdd)mcb;
            // Counted before filtering, so blocked, hole, empty-bubble and already-done children
            // still raise the to-do count.
            m_NbNonAutoToDo += mcgm.Count();

            for (int j = 0; j < mcgm.Count(); ++j)
            {
                Card mcbC = mcgm.Get(j);
                if (mcbC.m_InputCardBlocked) continue;
                if (mcbC is CardHole) continue;
                if (LevelFunc.IsCardEmptyBubble(mcbC)) continue;

                // Seach for group already in the group (the skipped)
                if (IsCardAlreadyDone(mcbC)) continue;

                // An existing product offers one Complete target per gap rectangle, letting the
                // card land between its factors.
                if (mcbC is CardGroupMult)
                {
                    var mcgmC = (CardGroupMult)mcbC;
                    mcgmC.ComputeLRectInter();
                    for (int i = 0; i < mcgmC.m_LRInter[m_KSide].Count; ++i)
                    {
                        RegisterSnapTarget(new RlSnapTarget(mcgmC.m_LRInter[m_KSide][i], this, mcgmC, RlSnapTarget.Orientation.Complete));
                    }
                }
                else
                {
                    // A term holding the opposite value of the moving card keeps only the outer
                    // eighth of each target: a left rect of width 80 becomes width 10 at the same
                    // x, and a right rect moves by 70 and keeps width 10.
                    bool isOpp = false;
                    if (mcbC.IsOppositeValue(_CardMoving)) isOpp = true;

                    // register new card in the group
                    if (m_IsPositiv)
                    {
                        var rL = LeftOf(mcbC);
                        if (isOpp) rL.width /= 8;
                        var rstL = new RlSnapTarget(rL, this, mcbC, RlSnapTarget.Orientation.Left);
                        rstL.SetFinalTarget(rL);
                        RegisterSnapTarget(rstL);

                        var rR = RightOf(mcbC);
                        if (isOpp)
                        {
                            rR.x += rR.width * (7f / 8f);
                            rR.width /= 8f;
                        }
                        var rstR = new RlSnapTarget(rR, this, mcbC, RlSnapTarget.Orientation.Right);
                        rstR.SetFinalTarget(rR);
                        RegisterSnapTarget(rstR);
                    }
                    else
                    {
                        // Negative sign: one target under the term; for an opposite term only the
                        // bottom eighth remains, e.g. height 40 becomes y+35, height 5.
                        var rU = Under(mcbC);
                        if (isOpp)
                        {
                            rU.y += rU.height * (7f / 8f);
                            rU.height /= 8f;
                        }
                        RegisterSnapTarget(new RlSnapTarget(rU, this, mcbC, RlSnapTarget.Orientation.Under));
                    }
                }
            }
        }

        /// <summary>
        /// Accepts or rejects the dragged card; when no guided pass is pending it also rebuilds the
        /// snap targets for a new pass.
        /// </summary>
        public override bool CanExecute(Evt _Evt, Card _Card)
        {
            if (_Card == null) return false;

            if (_Card is CardCapsule) return false;
            if (_Card is CardElementBubble) return false;
            if (_Card is CardHole) return false;
            if (_Card.m_InputCardBlocked) return false;

            // During a guided pass only the card carried by m_DeckCardWantsToGo may be dragged.
            if (m_IsNonAutoFinished == false)
            {
                return _Card == m_DeckCardWantsToGo.m_Card;
            }

            else
            {
                m_LNonAutoCardDone.Clear();

                m_CardStart = null;
				m_NonAutoCardStart.CopyGraphicInfo(_Card);

                StartSnapTarget();

                // its the first pass !
                if (LevelFunc.CardIsOnDeck(_Card))
                {
                    // Only deck cards get targets: counters restart, both sides are scanned, and
                    // the rule applies only if at least one target was registered.
                    m_NbNonAutoToDo = 0;
                    if (m_IsNonAutoFinished) m_NbNonAutoDone = 0;

                    AddSnapTargetSide(LevelController.instance.GetEqtLine().m_LeftSide, _Card);
                    AddSnapTargetSide(LevelController.instance.GetEqtLine().m_RightSide, _Card);

                    if (m_IsNonAutoFinished == false)
                    {
                        MarkGauffre();
                    }

                    return (m_LSnapTarget.Count > 0);
                }
            }
            return false;
        }

        public override void ExecuteDragStart(Evt _Evt, Card _Card)
        {
            base.ExecuteDragStart(_Evt, _Card);
        }

        /// <summary>
        /// Replaces the top-level term containing _Target by a new CardGroupMult holding that term
        /// and, when given, _CardToAdd; returns null when no element of the parent group holds the
        /// term.
        /// </summary>
        private CardGroupMult TransformCardIntoGroupMult(Card _Target, Card _CardToAdd, bool _PutOnLeft)
        {
            CardGroupMult mcgm = null;

            int CountLevel = _Target.CountLevel();
            if (CountLevel <= 2) Debug.Log("Object too high!!");
            // The ancestor at CountLevel-2 is the group listing the terms, and the one at
            // CountLevel-3 is the term itself.
            var mcgIn = (CardGroup)_Target.GetParent(CountLevel - 2);
            var mcbTop = _Target.GetParent(CountLevel - 3);

            foreach (CardGroup.EqtGroupElt mceThis in mcgIn.m_LEqtGroupElt)
            {
                if (mceThis.m_Value == mcbTop)
                {
                    // The product takes over the term's local position and its zoom divided by
                    // CardZoomFactor, while the term moves to the origin with the default zoom so
                    // it is laid out inside the product.
                    mcgm = new CardGroupMult();

                    //put the bubble in the mult
                    mcgm.m_WL2.x = mcbTop.m_WL2.x;
                    mcgm.m_WL2.y = mcbTop.m_WL2.y;
                    mcgm.m_ZL2.x = mcbTop.m_ZL2.x / AppStatusManager.CardZoomFactor;
                    mcgm.m_ZL2.y = mcbTop.m_ZL2.y / AppStatusManager.CardZoomFactor;
                    mcbTop.m_WL2.x = 0;
                    mcbTop.m_WL2.y = 0;
                    mcbTop.m_ZL2 = AppStatusManager.GetCardZoomVector();

                    // _PutOnLeft puts the added card before the term, otherwise after it; the term
                    // itself is always added positive.
                    if (_PutOnLeft && _CardToAdd != null)
                        mcgm.Add(_CardToAdd, m_IsPositiv, false);

                    mcgm.Add(mcbTop, true, false);

                    if (!_PutOnLeft && _CardToAdd != null)
                        mcgm.Add(_CardToAdd, m_IsPositiv, false);

                    mceThis.m_Value = mcgm;
                }
            }

            return mcgm;
        }

        public override bool ExecuteDragMoveFirstPass(Evt _Evt, ref TargetInfo _TargetInfo)
        {
            // This rule declines targets whose priority exceeds 5, and clears the selection so a
            // stale product is not reused.
            if (_TargetInfo.Priority > 5) return false;

            m_LastSelected = null;
            m_LastPosition = -1;

            return base.ExecuteDragMoveFirstPass(_Evt, ref _TargetInfo);
        }

        public override void ExecuteDragMoveSecondPass(Evt _Evt, TargetInfo _TargetInfo)
        {
            base.ExecuteDragMoveSecondPass(_Evt, _TargetInfo);
        }

        /// <summary>
        /// Guided mode uses the base behaviour; otherwise tracks which product and insertion index
        /// lie under the pointer.
        /// </summary>
        public override void ExecuteSnappingDragMove(Evt _Evt)
        {
            if (m_IsNonAutoFinished == false)
            {
                base.ExecuteSnappingDragMove(_Evt);
                return;
            }

            Vector2 mouseGlobalPos = _Evt.m_Pos;
            RlSnapTarget mschCurr = FindSnapTargetAtPos(mouseGlobalPos, m_RSTFound);
            if (mschCurr != null && (mschCurr.m_AssociatedCard is CardGroupMult))
            {
                var mcgm = (CardGroupMult)mschCurr.m_AssociatedCard;
                // FindRectInter maps the hovered target's visual position to a gap index on
                // m_KSide; a negative result leaves nothing selected.
                int CurrPosition = mcgm.FindRectInter(m_KSide, mschCurr.m_SnapToSee.m_WL2);
                if (m_LastSelected != mcgm)
                {
                    m_LastSelected = null;
                    m_LastPosition = -1;

                    if (CurrPosition >= 0)
                    {
                        m_LastSelected = mcgm;
                        m_LastPosition = CurrPosition;
                    }
                }
                else
                {
                    if (m_LastPosition != CurrPosition)
                    {
                        m_LastPosition = CurrPosition;
                    }
                }
            }

            // Leaving the found target, or finding none, drops the selection, unhighlights the
            // target and clears the manager's snapped rule.
            if (mschCurr == null || mschCurr.m_AssociatedCard != m_RSTFound.m_AssociatedCard)
            {
                m_LastSelected = null;
                m_LastPosition = -1;
            }

            if (mschCurr == null || mschCurr != m_RSTFound)
            {
                m_LastSelected = null;
                m_LastPosition = -1;

                m_RSTFound.m_SnapToSee.m_IsSnapSelected = false;
                RlRuleMgr.m_Inst.SnappedRule = null;
            }
        }

        /// <summary>
        /// Handles the first drop from the deck and starts the automatic or guided completion of
        /// the other terms.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(Evt _Evt, Card _Card)
        {
            m_CardStart.m_IsPhantom = false; // To display the card at the origin when it's executed from the hand
            if (_Card != null && _Card.m_InputCardBlocked) return false;

            m_LNonAutoCardDone.Clear();

            // With guidance off, or in editor play-test, only this placement happens and the
            // method returns right after it.
            var newCard = AddTheCardToBoard();

            // For the editor, we only do the action card.
            // So this bool is to avoid saving an empty action.
            if (!LevelController.instance.levelPrototype.m_Guidance || (ScPlayBase.m_CurrentScene is ScPlayEditor2 && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest))
                return true;

            // Must run before MarkGauffre and the copy below: it removes the filled term's
            // targets, so placeholders and stored solutions cover only the remaining terms.
            AddTheCard_DoConsequences(newCard);

            m_DeckCardWantsToGo = new ActionCard.ActionCardWantsToGo(m_CardStart, RlRuleBase.OverWantsToGo(m_CardStart));
            m_DeckCardWantsToGo.StartAction();

            MarkGauffre();

            RlSnapTarget.CopyList(ref m_LNonAutoSnapTarget, m_LSnapTarget);

            // Automatic mode plays the whole solution and finishes; otherwise the manager routes
            // later drags to the non-auto handlers.
            if (m_IsAutomatic)
            {
                ShowSolution();
                m_IsNonAutoFinished = true;
                m_DeckCardWantsToGo.EndAction();
            }
            else
            {
                RlRuleMgr.m_Inst.SetNonAutoMode(this);
                m_IsNonAutoFinished = false;
            }
            // Restarts the gauffre zoom and allows it to be drawn again.
            m_TimeStartDrawingTarget = Time.time;
            m_ShowGauffre = false;

            return true;
        }


        /// <summary>
        /// Applies the drop to the equation and returns the inserted clone or the new product, or
        /// null when nothing was targeted.
        /// </summary>
        private Card AddTheCardToBoard()
        {
            CardGroupMult mcgmNew = null;

            // Placeholders default to the left; they switch to the right when the term lies left
            // of its snap visual, i.e. the card was dropped on the term's right.
            if (m_IsNonAutoFinished) m_GauffreFromLeft = true;

            // The rule : Case 1 : put card from hand in a multiplier
            if (m_LastSelected != null && m_LastSelected is CardGroupMult)
            {
                if (m_IsNonAutoFinished)
                {
                    if (m_RSTFound != null)
                    {
                        if (m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x < m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
                        {
                            m_GauffreFromLeft = false;
                        }
                    }
                }

                // The clone goes into the product at m_LastPosition, between existing factors,
                // with sign m_IsPositiv.
                m_LNonAutoCardDone.Add(m_LastSelected);

                var gmNewCard = CloneWithResetLocalPos(m_CardStart);
                var grElt = new CardGroup.EqtGroupElt(m_IsPositiv, gmNewCard);

                ((CardGroupMult)m_LastSelected).m_LEqtGroupElt.Insert(m_LastPosition, grElt);

                var actPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");

                StartAction(actPlaySound);
                return gmNewCard;
            }

            // A plain term is wrapped with the clone into a new product, on the side chosen above,
            // and that product is marked done.
            if (m_RSTFound != null)
            {
                var newCard = CloneWithResetLocalPos(m_CardStart);

                if (m_IsNonAutoFinished)
                {
                    if (m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x < m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
                    {
                        m_GauffreFromLeft = false;
                    }
                }
                mcgmNew = TransformCardIntoGroupMult(m_RSTFound.m_AssociatedCard, newCard, m_GauffreFromLeft);
                m_LNonAutoCardDone.Add(mcgmNew);

                return mcgmNew;
            }
            return null;
        }

        /// <summary>
        /// Counts one handled term; with three eligible terms the third drop finishes the pass,
        /// counts a move and ends the deck card action.
        /// </summary>
        private void AddTheCard_DoConsequences(Card mcgmNew)
        {
            m_NbNonAutoDone++;

            m_IsNonAutoFinished = (m_NbNonAutoDone >= m_NbNonAutoToDo);
            if (m_IsNonAutoFinished)
            {
                LevelController.AddAMove();
            }
            if (m_IsNonAutoFinished && m_DeckCardWantsToGo != null) m_DeckCardWantsToGo.EndAction();

            // Removes every target tied to the found card, the selected product or the new card;
            // the foreach restarts after each removal because changing the list invalidates its
            // enumerator.
            bool bContinue = true;
            while (bContinue)
            {
                bContinue = false;
                foreach (RlSnapTarget mschCurr in m_LSnapTarget)
                {
                    if (mschCurr.m_AssociatedCard == m_RSTFound.m_AssociatedCard || mschCurr.m_AssociatedCard == m_LastSelected || mschCurr.m_AssociatedCard == mcgmNew)
                    {
                        m_LSnapTarget.Remove(mschCurr);
                        bContinue = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws each gauffre rect zooming with the time since m_TimeStartDrawingTarget; once a
        /// zoomed rect regains its full width, the hidden gauffre cards are shown and later calls
        /// draw nothing.
        /// </summary>
        public override void GUIDrawGauffre()
        {
            if (m_ShowGauffre) return; // 1 display only

            // Texture is loaded on the first draw and reused afterwards.
            if (m_TexGauffre == null) m_TexGauffre = (Texture2D)Resources.Load("Images/Fx/gauffre");

            foreach (Rect r in m_GauffresRect)
            {
                Rect rZ = r;
                rZ = DoZoomTarget(rZ, Time.time - m_TimeStartDrawingTarget);
                if (rZ.width == r.width)
                {
                    m_ShowGauffre = true; // 1 display only
                    var mcbFound = LevelFunc.FindAllGauffres();
                    foreach (Card mcb in mcbFound) mcb.m_ShowCard = true;
                }

                // The rect is converted to screen space before drawing.
                rZ = GUIUtility.AdaptToScreenRect(rZ, false);
                GUI.DrawTexture(rZ, m_TexGauffre);
            }
        }

        /// <summary>
        /// Keeps one target per term, scanning from the end m_GauffreFromLeft selects: [A-left,
        /// A-right, B-left, B-right] keeps A-left and B-left from the left, B-right and A-right
        /// from the right.
        /// </summary>
        private void MarkGauffre()
        {
            List<Card> LOk = new List<Card>();

            int i = m_LSnapTarget.Count - 1;
            int end = -1;
            int dir = -1;

            if (m_GauffreFromLeft)
            {
                i = 0;
                end = m_LSnapTarget.Count;
                dir = 1;
            }

            for (; i != end; i += dir)
            {
                RlSnapTarget rst = m_LSnapTarget[i];
                rst.m_IsGauffre = false;
                rst.m_IsActive = false;

                var exist = LOk.Find(mcb0 => mcb0 == rst.m_AssociatedCard);
                if (exist == null)
                {
                    LOk.Add(rst.m_AssociatedCard);
                    rst.m_IsGauffre = true;
                    rst.m_IsActive = true;
                }

            }

            // Each kept target gets a hidden placeholder, added to an existing product with sign
            // false for RlRuleDeckToDiv and true otherwise, or wrapped with a plain term into a
            // new product; the target is repointed so a later drop replaces the placeholder.
            foreach (RlSnapTarget rst in m_LSnapTarget)
            {
                if (rst.m_IsActive)
                {
                    Card mcbToGoin = rst.m_AssociatedCard;
                    CardElementString mceGauffre = new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);
                    mceGauffre.m_ShowCard = false;
                    if (mcbToGoin is CardGroupMult)
                    {
                        var mcgmOther = (CardGroupMult)mcbToGoin;
                        if (this is RlRuleDeckToDiv)
                            mcgmOther.Add(mceGauffre, false, m_GauffreFromLeft);
                        else
                            mcgmOther.Add(mceGauffre, true, m_GauffreFromLeft);
                    }
                    else
                    {
						TransformCardIntoGroupMult(mcbToGoin, mceGauffre, m_GauffreFromLeft);
                    }
    
                    rst.m_AssociatedCard = mceGauffre;
                    rst.m_SnapToSee = mceGauffre;
                }
            }
        }

        /// <summary>
        /// A guided drop away from any target only restores the start card's display and reports
        /// failure.
        /// </summary>
        public override bool ExecuteNonAutoDragEnd(Evt _Evt, Card _Card)
        {
            m_CardStart.m_IsPhantom = false; // To display the card at the origin when it's executed from the hand
            return false;
        }

        /// <summary>
        /// Guided drop on a placeholder: swaps in a copy of the deck card and animates it there.
        /// </summary>
        public override bool ExecuteNonAutoSnappingDragEnd(Evt _Evt, Card _Card)
        {
            m_CardStart.m_IsPhantom = false; // To display the card at the origin when it's executed from the hand

            if (m_RSTFound == null) return false;

            // This clone replaces the placeholder in its parent but stays hidden while a second
            // clone flies from the drag position.
            var cardCopy = m_CardStart.Clone();

            m_RSTFound.m_SnapToSee.parent.ReplaceChild(m_RSTFound.m_SnapToSee, cardCopy);

            var actPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");

            cardCopy.m_ShowCard = false;


            var CardInde = m_CardStart.Clone();
            CardInde.m_WL2 = m_CardStart.m_WG2;
            CardInde.m_WL2.x = RlRuleMgr.m_Inst.m_CardDrag.m_WL2.x;
            CardInde.m_WL2.y = RlRuleMgr.m_Inst.m_CardDrag.m_WL2.y;
            CardInde.m_ShowCard = true;

            LevelController.instance.m_LCardInde.Add(CardInde);
            var actSerie = new ActionSerie();

            // Distance is scaled by 0.0005, e.g. 400 becomes 0.2, for the zoom; the delegate that
            // follows shows the placed copy and removes the flying one.
            float dist = Vector2.Distance(m_RSTFound.m_SnapToSee.GetGlobalPos(), new Vector2(CardInde.m_WL2.x, CardInde.m_WL2.y));
            dist *= .0005f;
            var actZoom = new ActionCardZoom(CardInde, m_RSTFound.m_SnapToSee.GetGlobalPos(), cardCopy.m_ZG2, dist);

            var actDel = new ActionDelegate();
            actDel.StartActionEvent += delegate {
                cardCopy.m_ShowCard = true;
                LevelController.instance.m_LCardInde.Remove(CardInde);
            };

            actSerie.AddAction(actZoom);
            actSerie.AddAction(actDel);

            StartAction(actPlaySound);
            StartAction(actSerie);
            // Deactivated so IsOneActivTarget counts only unfilled placeholders; when none remain
            // a move is counted, the deck card hidden, the pass aborted and the board refreshed.
            m_RSTFound.m_IsActive = false;

            if (IsOneActivTarget() == false)
            {
                LevelController.AddAMove();
                if (m_CardStart != null)
                    CardGroupDeck.ShowCard(m_CardStart, false);

                Abort();
                StartAction(new ActionRefreshBoard());
            }

            return true;
        }

        /// <summary>
        /// Local position is zeroed so the clone is placed at its container's origin.
        /// </summary>
        private static Card CloneWithResetLocalPos(Card _Card)
        {
            var gmNewCard = _Card.Clone();
            gmNewCard.m_WL2.x = 0;
            gmNewCard.m_WL2.y = 0;
            return gmNewCard;
        }

        ///////////////////////////////////////////////////////////
        /// Others

        private ActionBase CreateShowOneSolutionAction(RlSnapTarget rst, bool _PlaySound)
        {
            // Builds one target's animation, or null if its term is done: the hand reaches the
            // start card's centre (0.3), card and hand travel to the target (0.5), both linger
            // (0.3), then ActionAddToGroup adds the clone. Any wrapping happens now, when the
            // action is built.
            CardGroupMult mcgm = null;

            ActionSerie actSerie = new ActionSerie();

            if (IsCardAlreadyDone(rst.m_AssociatedCard)) return null;

            var gmNewCard = CloneWithResetLocalPos(m_CardStart);
            Vector2 v1 = rst.m_SnapToSee.GetGlobalPos();
            Vector2 v0 = m_CardStart.GetGlobalPos();

            var actShowHandPos0 = new ActionShowTexture(v0 + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, .3f);
            actShowHandPos0.SetStartingPos(RlRuleMgr.m_Inst.m_PosHandWaiting);

            var actParGroup = new ActionParallel();

            float show = .5f;
            var actShowHandPos1 = new ActionShowTexture(v1 + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, show);
            actShowHandPos1.SetStartingPos(v0 + new Vector2(36, 36));

            var actShowCardPos0 = new ActionShowTexture(v1, AppStatusManager.GetCardZoomVector(), gmNewCard.m_Tex, show);
            actShowCardPos0.SetStartingPos(v0);

            actParGroup.AddAction(actShowCardPos0);
            actParGroup.AddAction(actShowHandPos1);

            var actParvanish = new ActionParallel();

            var actShowHandPos2 = new ActionShowTexture(v1 + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.m_Inst.m_NonAutoHand, .3f);
            var actShowCardPos1 = new ActionShowTexture(v1, AppStatusManager.GetCardZoomVector(), gmNewCard.m_Tex, .3f);

            actParvanish.AddAction(actShowCardPos1);
            actParvanish.AddAction(actShowHandPos2);

            actSerie.AddAction(actShowHandPos0);
            actSerie.AddAction(actParGroup);
            actSerie.AddAction(actParvanish);

            if (_PlaySound)
            {
                actSerie.AddAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult"));
            }

            if (rst.m_AssociatedCard is CardGroupMult)
            {
                mcgm = (CardGroupMult)rst.m_AssociatedCard;
                m_LNonAutoCardDone.Add(mcgm);
            }
            else
            {
                m_LNonAutoCardDone.Add(rst.m_AssociatedCard);
                mcgm = TransformCardIntoGroupMult(rst.m_AssociatedCard, null, false);
            }

            ActionCard.ActionAddToGroup actAdd = new ActionCard.ActionAddToGroup(gmNewCard, m_IsPositiv, mcgm);
            actSerie.AddAction(actAdd);
            return actSerie;
        }

        /// <summary>
        /// Global rects of every gauffre card currently found on the board.
        /// </summary>
        public List<Rect> GetGauffresRect()
        {
            var mcbFound = LevelFunc.FindAllGauffres();

            List<Rect> LRect = new List<Rect>();
            for (int i = 0; i < mcbFound.Count; ++i)
            {
                LRect.Add(mcbFound[i].m_WG2);
            }
            return LRect;
        }

        /// <summary>
        /// Plays every stored solution in parallel between the counter start and end, then blocks
        /// input under the rule's name, refreshes the board and ends the pass.
        /// </summary>
        public override void ShowSolution()
        {
            if (m_CardStart != null)
            {
                m_CardStart.m_IsPhantom = false; // To display the card at the origin when it's executed from the hand
            }
            var actStartCounter = new ActionCounter(true, RlRuleMgr.m_Inst.m_ShowHandCounter);
            var actEndCounter = new ActionCounter(false, RlRuleMgr.m_Inst.m_ShowHandCounter);
            var actSerieTotal = new ActionSerie();
            var actParTotal = new ActionParallel();

            actSerieTotal.AddAction(actStartCounter);
            bool bPlaySound = true;

            // Iterates last to first; only the action built on the first iteration carries the
            // sound, since the flag clears even when that target is skipped.
            for (int i = m_LNonAutoSnapTarget.Count - 1; i >= 0; --i)
            {
                RlSnapTarget rst = m_LNonAutoSnapTarget[i];
                ActionBase act = CreateShowOneSolutionAction(rst, bPlaySound);
                bPlaySound = false;
                if (act == null) continue;
                actParTotal.AddAction(act);
            }

            actSerieTotal.AddAction(actParTotal);
            actSerieTotal.AddAction(actEndCounter);
            var actBlockInput = new ActionBlockInput(m_Name);
            actSerieTotal.AddAction(actBlockInput);
            actSerieTotal.AddAction(new ActionRefreshBoard());

            StartAction(actSerieTotal);

            m_IsNonAutoFinished = true;
            m_DeckCardWantsToGo.EndAction();
        }

        /// <summary>
        /// Advances the pending deck card action during a guided pass and refreshes m_GauffresRect
        /// for GUIDrawGauffre.
        /// </summary>
        public void UpdateDeckCardWantsToGo()
        {
            if (m_IsNonAutoFinished == false && m_DeckCardWantsToGo != null)
                m_DeckCardWantsToGo.DoAction();

            m_GauffresRect = GetGauffresRect();
        }

        /// <summary>
        /// Ends any pending deck card action and marks the pass finished, so the next CanExecute
        /// starts a fresh pass.
        /// </summary>
        public override void Abort()
        {
            if (m_IsNonAutoFinished == false && m_DeckCardWantsToGo != null)
                m_DeckCardWantsToGo.EndAction();

            m_IsNonAutoFinished = true;

            base.Abort();
        }
    }
}
