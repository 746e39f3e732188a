/*
 * Lets the player factor a common card out of a sum by dragging each copy into a slot drawn at the
 * edge of the sum's bracket. In the Waiting state, CanExecute checks that every term of the
 * enclosing sum holds a card of the same value on the same side of the fraction bar, then
 * registers a snap target. After the first snap the rule switches to AddToSlot and collects one
 * matching card per drag. Once every copy is collected, AnimAndDoFactorize swaps the sum for a
 * product of the new factor and the sum, runs the appear and kill animations, and DoFactorizeStep2
 * restores the board when they finish.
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
using TalreLin.Algebra.Utilities;
using UnityEngine;
using ActionParallel = TalreLin.Algebra.Core.Actions.ActionStandard.ActionParallel;
using ActionPlaySound = TalreLin.Algebra.Core.Actions.ActionStandard.ActionPlaySound;
using ActionSerie = TalreLin.Algebra.Core.Actions.ActionStandard.ActionSerie;
using ActionWait = TalreLin.Algebra.Core.Actions.ActionStandard.ActionWait;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;
using ActionMisc = TalreLin.Algebra.Core.Actions.ActionMisc;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Rules
{
    /// <summary>
    /// Snap-target rule with a two-state cycle. Waiting searches for a factor common to every term.
    /// AddToSlot accepts drags of the remaining copies until the slot is full or the rule is
    /// aborted.
    /// </summary>
    public class RlRuleFactorize3 : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Picks which CanExecute branch runs. The rule leaves Waiting on the first snapped drag
        /// end and returns to it after the factorization or an abort.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Looking for a first card to start a factorization.
            /// </summary>
            Waiting,
            /// <summary>
            /// Slot shown; further drags of matching cards are collected.
            /// </summary>
            AddToSlot,
        }

        /// <summary>
        /// Starts at Waiting, the enum default.
        /// </summary>
        private State m_State;
        /// <summary>
        /// Sum being factorized, set by ComputeParentAddContainsSameCard through FindParentAdd.
        /// </summary>
        public CardGroupAdd m_ParentAdd;
        /// <summary>
        /// Nearest product enclosing m_ParentAdd, or null. Its denominators decide where the
        /// division bar is hidden and restored.
        /// </summary>
        public CardGroupMult m_ParentMult;
        /// <summary>
        /// Terms of the sum that still hold an uncollected copy. A product term is listed once, a
        /// bare card term is listed as itself, and each term is removed when its copy is collected.
        /// </summary>
        private List<Card> m_ListFactorContainers = new List<Card>();

        /// <summary>
        /// True when the dragged card is in a numerator or not in a product. All matching, slot
        /// placement and animation directions follow this side.
        /// </summary>
        private bool m_IsAbove = true;
        /// <summary>
        /// True when the product directly around the sum has a denominator member, as in (a·x +
        /// a·y)/b.
        /// </summary>
        private bool m_GroupHasDivision;
        /// <summary>
        /// Only computed for denominator cards: whether the same product has another denominator
        /// member.
        /// </summary>
        private bool m_HasOtherDivMembers;

        /// <summary>
        /// Direction the new factor slides in from. Chosen per side in
        /// ComputeParentAddContainsSameCard.
        /// </summary>
        private ActionCard.ActionAnimAppears1.Direction m_AppearMoveDir =
            ActionCard.ActionAnimAppears1.Direction.Down;

        /// <summary>
        /// Direction the removed copies slide out to in AnimAndDoFactorize.
        /// </summary>
        private ActionCard.ActionAnimKill1.Direction m_DisappearMoveDir;

        /// <summary>
        /// Texture actually drawn for the current slot, picked from the two below in
        /// CanExecuteWaiting.
        /// </summary>
        private UnityEngine.Texture2D m_TexSlot;
        /// <summary>
        /// Used when the factor is below the bar.
        /// </summary>
        private UnityEngine.Texture2D m_TexSlotMult;
        /// <summary>
        /// Used when the factor is above the bar.
        /// </summary>
        private UnityEngine.Texture2D m_TexSlotDiv;
        /// <summary>
        /// Clone of the first dragged card, kept as the value every later drag is compared against
        /// in IsCardRegistered.
        /// </summary>
        private Card m_FactorCard;
        /// <summary>
        /// One matching card per term, in term order. An entry is swapped for its phantom
        /// replacement when a string card is collected.
        /// </summary>
        private List<Card> m_ListFactor = new List<Card>();
        /// <summary>
        /// Clones of the collected cards drawn in the slot. Its count reaching m_ListFactor.Count
        /// triggers the factorization, and its first entry becomes the new factor.
        /// </summary>
        private List<Card> m_ListCollected = new List<Card>();

        /// <summary>
        /// Screen area of the slot. It is both the snap target and the event rect reported while in
        /// AddToSlot.
        /// </summary>
        private UnityEngine.Rect m_SlotRect;
        /// <summary>
        /// Door texture animation. Null means the slot is not shown, which is how the drag handlers
        /// know to create it only once.
        /// </summary>
        public ActionStandard.ActionShowTexture m_ActionShowSlot;
        /// <summary>
        /// Product built in DoFactorizeStep1 that replaces m_ParentAdd in the tree.
        /// </summary>
        private CardGroupMult m_ResultMult;

        /// <summary>
        /// Factor card placed in m_ResultMult. It is hidden during the appear animation and shown
        /// again in DoFactorizeStep2.
        /// </summary>
        private Card m_CreatedFactor;

        /// <summary>
        /// Draw actions of collected cards sitting in the slot, ended together by
        /// RemoveStartedActions.
        /// </summary>
        private List<ActionCard.ActionDrawCard> m_LActionDrawFactor = new List<ActionCard.ActionDrawCard>();

        /// <summary>
        /// Remembers whether the bracket fade-out was started, so HideSlot only fades it back in
        /// that case.
        /// </summary>
        private bool m_HasStartedFading;

        /// <summary>
        /// Seconds used by the kill, appear and arc animations and by the closing wait.
        /// </summary>
        private float m_FactorAnimDuration = 0.75f;

        /// <summary>
        /// Highlights over the copies still to be dragged. It is rebuilt after every collection.
        /// </summary>
        private ActionParallel m_ActionHighlightFactors;

        /// <summary>
        /// Shared by all instances. When true the player drags each copy in turn under non-auto
        /// mode. When false, one snapped drag collects every copy at once.
        /// </summary>
        public static bool m_DragAllFactor = true;

        /// <summary>
        /// Static count of copies collected in the current attempt. It is reset when a new attempt
        /// starts and on Abort.
        /// </summary>
        public static int m_NbFactorsCollected = 0;

        /// <summary>
        /// Loads both slot textures once per rule instance. The texture used for each attempt is
        /// picked later, depending on the side of the bar.
        /// </summary>
        public RlRuleFactorize3()
            : base()
        {
            m_TexSlotMult = Resources.Load("Anims/brackets/FactorizeAreaDiv") as Texture2D;
            m_TexSlotDiv = Resources.Load("Anims/brackets/FactorizeAreaMult") as Texture2D;
        }
        
        /// <summary>
        /// Returns the sum a card belongs to, either as a direct term or as a member of a product
        /// term. For a in a·x + a·y the parent is the product a·x, whose parent is the sum. Any
        /// other nesting yields null.
        /// </summary>
        private CardGroupAdd FindParentAdd(Card _Card)
        {
            CardGroupAdd pFoundAdd = null;
            if (_Card.parent == null)
            {
                return null;
            }

            Card pParent = _Card.parent;
            if (pParent is CardGroupAdd)
            {
                pFoundAdd = (CardGroupAdd) pParent;
            }
            else if (pParent is CardGroupMult && pParent.parent != null && pParent.parent is CardGroupAdd)
            {
                pFoundAdd = (CardGroupAdd) pParent.parent;
            }

            return pFoundAdd;
        }

        /// <summary>
        /// A card outside any product counts as a numerator. Otherwise the product's own sign for
        /// that member decides.
        /// </summary>
        private bool CardIsAbove(Card _Card)
        {
            CardGroupMult pMult = _Card.parent as CardGroupMult;
            return pMult == null || pMult.CardIsPositiv(_Card);
        }

        /// <summary>
        /// Scans the card's product for any denominator member other than the card itself.
        /// Comparison is by reference, so an equal-valued copy elsewhere in the product still
        /// counts.
        /// </summary>
        private bool CardHasOtherDivMembers(Card _Card)
        {
            CardGroupMult pMult = _Card.parent as CardGroupMult;
            if (pMult == null)
            {
                return false;
            }

            foreach (var pElt in pMult.m_LEqtGroupElt)
            {
                if (ReferenceEquals(pElt.m_Value, _Card))
                {
                    continue;
                }

                if (!pElt.m_Positiv)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether the product that directly holds the sum has a denominator. Only the
        /// immediate parent of the sum is examined, not further ancestors.
        /// </summary>
        private bool CardGroupHasDivision(Card _Card)
        {
            if (_Card.parent == null)
            {
                return false;
            }

            CardGroupAdd pFoundAdd = FindParentAdd(_Card);
            if (pFoundAdd == null)
            {
                return false;
            }

            CardGroupMult pGrandParentMult = pFoundAdd.parent as CardGroupMult;
            if (pGrandParentMult != null)
            {
                foreach (var pElt in pGrandParentMult.m_LEqtGroupElt)
                {
                    if (!pElt.m_Positiv)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns one card per term of the sum with the same value and on the same side as _Card,
        /// or null if any term lacks one. For a·x + a·y dragging a gives [a, a] and containers
        /// [a·x, a·y]. For a·x + y it gives null. As side effects it sets m_ParentAdd,
        /// m_ParentMult, the side flags and the animation directions.
        /// </summary>
        private List<Card> ComputeParentAddContainsSameCard(Card _Card)
        {
            List<Card> pResult = new List<Card>();
            // Must be assigned before the side checks, because the later code and the other
            // methods read it from the field.
            m_ParentAdd = FindParentAdd(_Card);
            if (m_ParentAdd == null)
            {
                return null;
            }

            // The board halves are themselves sums; factoring out of a whole board side is not
            // offered.
            if (LevelFunc.CardIsLeftOrRightBoard(m_ParentAdd))
            {
                return null;
            }


            // May be a more distant ancestor than the product tested by CardGroupHasDivision.
            m_ParentMult = m_ParentAdd.GetParent(typeof(CardGroupMult)) as CardGroupMult;
            m_IsAbove = CardIsAbove(_Card);

            // Only needed to pick the disappear direction of denominator cards.
            if (!m_IsAbove)
            {
                m_HasOtherDivMembers = CardHasOtherDivMembers(_Card);
            }

            m_GroupHasDivision = CardGroupHasDivision(_Card);

            // Numerator factors slide in from the left. Denominator factors slide in from the
            // right or from below, and leave upward unless another denominator member stays
            // behind.
            if (m_IsAbove)
            {
                m_AppearMoveDir = ActionCard.ActionAnimAppears1.Direction.Left;
                m_DisappearMoveDir = ActionCard.ActionAnimKill1.Direction.Right;
            }
            else if (m_GroupHasDivision)
            {
                m_AppearMoveDir = ActionCard.ActionAnimAppears1.Direction.Right;
                m_DisappearMoveDir = ActionCard.ActionAnimKill1.Direction.Up;
            }
            else
            {
                m_AppearMoveDir = ActionCard.ActionAnimAppears1.Direction.Down;
                if (m_HasOtherDivMembers)
                {
                    m_DisappearMoveDir = ActionCard.ActionAnimKill1.Direction.Right;
                }
                else
                {
                    m_DisappearMoveDir = ActionCard.ActionAnimKill1.Direction.Up;
                }
            }

            foreach (var pElt in m_ParentAdd.m_LEqtGroupElt)
            {
                Card pCurrent = pElt.m_Value;
                bool bValue = false;
                if (pCurrent is CardGroupMult)
                {
                    CardGroupMult pCGM = (CardGroupMult) pCurrent;

                    // Only the first matching member of each product is taken, and only if it sits
                    // on the dragged card's side.
                    foreach (var pEltMult in pCGM.m_LEqtGroupElt)
                    {
                        Card pCurMult = pEltMult.m_Value;
                        if (_Card.IsSameValue(pCurMult))
                        {
                            if (m_IsAbove == pEltMult.m_Positiv)
                            {
                                pResult.Add(pCurMult);
                                m_ListFactorContainers.Add(pCGM);
                                bValue = true;
                                break;
                            }
                        }
                    }
                }
                else if (_Card.IsSameValue(pCurrent))
                {
                    // A bare card term can only match from the numerator side, since it has no
                    // denominator.
                    if (m_IsAbove)
                    {
                        pResult.Add(pCurrent);
                        m_ListFactorContainers.Add(pCurrent);
                        bValue = true;
                    }
                }

                // One term without the factor rejects the whole sum, so the search stops early.
                if (!bValue)
                {
                    return null;
                }
            }

            return pResult;
        }

        /// <summary>
        /// Groups are never dragged as factors. Everything else depends on the current state.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card is CardGroup)
            {
                return false;
            }

            switch (m_State)
            {
                case State.Waiting:
                    return CanExecuteWaiting(_Evt, _Card);
                case State.AddToSlot:
                    return CanExecuteAddToSlot(_Evt, _Card);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts an attempt from the dragged card. It also resets the finished flag and records
        /// the start card even when the attempt is then rejected.
        /// </summary>
        private bool CanExecuteWaiting(MouseController.Evt _Evt, Card _Card)
        {
            m_IsNonAutoFinished = false;
            m_CardStart = _Card;
            if (_Card == null)
            {
                return false;
            }

            // Drags starting outside both board halves are ignored.
            if (!LevelController.instance.board.IsInBoardLeft(_Evt.m_Pos) &&
                !LevelController.instance.board.IsInBoardRight(_Evt.m_Pos))
            {
                return false;
            }

            m_ListFactorContainers.Clear();
            m_NbFactorsCollected = 0;
            m_ListFactorContainers.Clear();

            List<Card> pLFoundCards = ComputeParentAddContainsSameCard(_Card);
            if (pLFoundCards == null)
            {
                return false;
            }

            m_FactorCard = m_CardStart.Clone();
            // Copies the list so later edits of m_ListFactor do not touch the search result.
            m_ListFactor = pLFoundCards.GetRange(0, pLFoundCards.Count);
            // Slot center sits at the horizontal middle of the sum's global rect, on its y edge.
            // For denominator factors it moves down by the rect height to the opposite edge.
            Vector2 pPos = new Vector2(m_ParentAdd.m_WG2.x + m_ParentAdd.m_WG2.width / 2,
                m_ParentAdd.m_WG2.y);

            // TEXTURE CONFIG
            m_TexSlot = m_TexSlotDiv;

            if (!m_IsAbove)
            {
                pPos.y += m_ParentAdd.m_WG2.height;
                m_TexSlot = m_TexSlotMult;
            }

            //Add a Anim Show Area (between brackets))
            float fWidth = m_TexSlot.width * m_ParentAdd.m_ZG2.x * 0.5f;
            float fHeight = m_TexSlot.height * m_ParentAdd.m_ZG2.y * 0.5f;
            m_SlotRect = new Rect(pPos.x - fWidth / 2, pPos.y - fHeight / 2,
                fWidth, fHeight);
            RlSnapTarget pTarget = new RlSnapTarget(m_SlotRect, this, _Card, RlSnapTarget.Orientation.Complete);
            RegisterSnapTarget(pTarget);

            // A factor present in a single term gives nothing to factor out.
            return m_ListFactor.Count > 1 && m_LSnapTarget.Count > 0;
        }

        /// <summary>
        /// Accepts a card only if it has the factor's value and is one of the matching copies.
        /// Inside products, members are matched with Equals on the chosen side of the bar. Bare
        /// terms are matched by value.
        /// </summary>
        private bool IsCardRegistered(Card _Card)
        {
            if (_Card ==null || !_Card.IsSameValue(m_FactorCard))
            {
                return false;
            }

            BugFix.FailIfNull(m_ListFactor, "m_ListFactor null");
            foreach (var pFactor in m_ListFactor)
            {
                BugFix.FailIfNull(pFactor, "card null");
                CardGroupMult pMult = pFactor.parent as CardGroupMult;
                if (pMult != null)
                {
                    BugFix.FailIfNull(pMult.m_LEqtGroupElt, "mcgm.m_LEqtGroupElt null");
                    foreach (var pElt in pMult.m_LEqtGroupElt)
                    {
                        BugFix.FailIfNull(pElt, "elt null");
                        BugFix.FailIfNull(pElt.m_Value, "elt.m_Value null");
                        if (pElt.m_Positiv == m_IsAbove && (pElt.m_Value.Equals(_Card)))
                        {
                            return true;
                        }
                    }
                }
                else if (pFactor.IsSameValue(_Card))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// After the first collection, only the start of a drag on a matching card lets the rule
        /// act again.
        /// </summary>
        private bool CanExecuteAddToSlot(MouseController.Evt _Evt, Card _Card)
        {
            return _Evt.m_Type.Equals(MouseController.Type.DragStart) &&
                   IsCardRegistered(_Card);
        }

        /// <summary>
        /// Fades the sum's bracket unless it is in armored style, then plays the door sound and
        /// grows the slot texture from zero zoom to the sum's zoom over 0.25 s. It also highlights
        /// the copies still to drag.
        /// </summary>
        private void CreateSlotAppearsAnim()
        {
            if (!m_ParentAdd.BubbleBracketHasArmorConfig())
            {
                //Fade Bracket
                CardFuncBracket.GetInstance().StartTextureFading(m_ParentAdd.m_Bracket, true, true);
                m_HasStartedFading = true;
            }

            // Center of the slot, used for the first, unzoomed keyframe.
            Vector2 pPos = new Vector2(m_SlotRect.center.x, m_SlotRect.center.y);
            //Play Door open
            ActionParallel pActionParallel = new ActionParallel();
            pActionParallel.AddAction(new ActionPlaySound("Sons/SndEff_Factorization_door_open"));
            m_ActionShowSlot = new ActionStandard.ActionShowTexture(new Vector2(m_SlotRect.center.x, m_SlotRect.center.y),
                Vector2.zero, m_TexSlot);
            List<PosTarget> pLPos = new List<PosTarget>();
            PosTarget pPosTarget;
            //2 frames unzoomed texture
            pPosTarget = new PosTarget(pPos, Vector2.zero, 0f, 1.0f, 0f);
            pLPos.Add(pPosTarget);
            //6 frames zoomed texture
            pPosTarget = new PosTarget(new Vector2(m_SlotRect.x - m_SlotRect.width / 2,
                m_SlotRect.y - m_SlotRect.height / 2), m_ParentAdd.m_ZG2, 0.25f, 1.0f, 0f);
            pLPos.Add(pPosTarget);
            m_ActionShowSlot.m_LPosTarget = pLPos;
            pActionParallel.AddAction(m_ActionShowSlot);
            StartAction(pActionParallel);

            DrawFactorsHighlight();
        }

        /// <summary>
        /// Reverses CreateSlotAppearsAnim. The bracket fade-in only runs if a fade-out happened and
        /// the bracket is not armored. The slot texture and highlights are removed, and the shut
        /// sound plays on request.
        /// </summary>
        private void HideSlot(bool _DoFading, bool _PlaySound = false)
        {
            if (_DoFading && !m_ParentAdd.BubbleBracketHasArmorConfig())
            {
                CardFuncBracket.GetInstance().StartTextureFading(m_ParentAdd.m_Bracket, false, true);
            }

            if (m_ParentAdd.m_Bracket.m_ForceArmoredStyle)
            {
                m_ParentAdd.m_Bracket.m_ForceArmoredStyle = false;
            }

            if (m_ActionShowSlot != null)
            {
                //Hide Door (flip y)
                m_ActionShowSlot.EndAction();
                RemoveAction(m_ActionShowSlot);
                m_ActionShowSlot = null;
            }

            m_HasStartedFading = false;
            if (_PlaySound)
            {
                StartAction(new ActionPlaySound("Sons/SndEff_Factorization_door_shut"));
            }

            HideFactorsHighlight();
        }

        /// <summary>
        /// Shows the slot as soon as a snapping drag moves. The null check keeps it from being
        /// created twice.
        /// </summary>
        public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
        {
            base.ExecuteSnappingDragMove(_Evt);
            if (m_ActionShowSlot == null)
            {
                CreateSlotAppearsAnim();
            }
        }

        /// <summary>
        /// Called when a drag ends on the snap target. It moves the rule to AddToSlot and collects
        /// either the dragged copy or, when m_DragAllFactor is false, every copy by pointing
        /// m_CardStart at each in turn.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_ActionShowSlot == null)
            {
                CreateSlotAppearsAnim();
            }

            if (m_DragAllFactor)
            {
                RlRuleMgr.m_Inst.SetNonAutoMode(this);
            }

            m_State = State.AddToSlot;
            // Each attempt starts with an empty slot.
            m_ListCollected.Clear();

            if (m_DragAllFactor)
            {
                ExecuteNonAutoSnappingDragEnd(_Evt, _Card);
            }
            else
            {
                // ExecuteNonAutoSnappingDragEnd reads m_CardStart, so it is swapped per copy and
                // then restored.
                Card pMemCard = m_CardStart;
                foreach (var pCard in m_ListFactor)
                {
                    m_CardStart = pCard;
                    ExecuteNonAutoSnappingDragEnd(_Evt, _Card);
                }

                m_CardStart = pMemCard;
            }

            return true;
        }

        /// <summary>
        /// Shows the slot during the first drag-move pass if it is not yet visible, then defers to
        /// the base snapping logic.
        /// </summary>
        public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
        {
            if (m_ActionShowSlot == null)
            {
                CreateSlotAppearsAnim();
            }

            if (MouseController.HasSwipeTiming(_Evt) &&  m_CardStart is CardElementNumber &&
                ((CardElementNumber)m_CardStart).m_Value == 1f)
                return false;//One as only a sign crashes on android                
            
            return base.ExecuteDragMoveFirstPass(_Evt, ref _TargetInfo);
        }

        /// <summary>
        /// Records the card grabbed during AddToSlot, which ExecuteNonAutoSnappingDragEnd then
        /// collects.
        /// </summary>
        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            if (m_State == State.AddToSlot)
            {
                m_CardStart = _Card;
            }
        }

        /// <summary>
        /// Collects m_CardStart into the slot. The card must have reached the snap target, be a
        /// registered copy and belong to a term not yet collected. On the last copy it schedules
        /// the factorization; otherwise it refreshes the highlights.
        /// </summary>
        public override bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_RSTFound == null)
            {
                return false;
            }

            if (!IsCardRegistered(m_CardStart))
            {
                return false;
            }

            Card pCardMach = null;

            // Finds the term holding the card: its product parent, or the card itself when the
            // card is a bare term. A term already removed from the list cannot match again.
            foreach (var pCard in m_ListFactorContainers)
            {
                if ((pCard is CardGroupMult && ReferenceEquals(m_CardStart.parent, pCard)) ||
                    ReferenceEquals(pCard, m_CardStart))
                {
                    pCardMach = pCard;
                    break;
                }
            }

            if (pCardMach == null)
            {
                return false;
            }

            int i = 0;
            bool bValue = false;
            // Locates the index of this copy in m_ListFactor so it can be replaced below. i equals
            // Count when nothing matched.
            foreach (var pCard in m_ListFactor)
            {
                if (pCardMach is CardGroupMult && ReferenceEquals(pCard.parent, pCardMach))
                {
                    //Find Card in CardGroup
                    foreach (var pCardMult in (pCardMach as CardGroupMult)
                        .m_LEqtGroupElt)
                    {
                        if (ReferenceEquals(pCardMult.m_Value, m_CardStart))
                        {
                            bValue = true;
                            break;
                        }
                    }
                }
                else if (ReferenceEquals(pCard, m_CardStart))
                {
                    bValue = true;
                    break;
                }

                if (bValue)
                {
                    break;
                }

                i++;
            }

            if (i >= m_ListFactor.Count)
            {
                return false;
            }

            //Remove Factors Slot
            m_ListFactorContainers.Remove(pCardMach);

            // A dragged string card leaves a phantom in its place: a number 1 in a numerator, a
            // string card in a denominator. This keeps the product structure. m_ListFactor then
            // points at the replacement, which AnimAndDoFactorize kills or keeps.
            if (m_CardStart is CardElementString)
            {
                Card pCard;
                if (m_IsAbove)
                {
                    pCard = new CardElementNumber(1f, RlRuleMgr.GetPreferedCardType());
                }
                else
                {
                    pCard = new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);
                }

                pCard.m_IsPhantom = true;

                m_ListFactor[i] = pCard;
                (m_CardStart.parent as CardGroup).ReplaceChild(m_CardStart, pCard);
            }

            // The slot shows a clone, and the original is only made phantom, so the tree stays
            // intact until DoFactorizeStep1.
            Card pCardToCollect = m_CardStart.Clone();
            if (LevelFunc.IsCardBubbleBracket(pCardToCollect))
            {
                ((CardGroupAdd) pCardToCollect).m_FreezeBubbleAnim = true;
            }

            m_ListCollected.Add(pCardToCollect);
            m_NbFactorsCollected++;

            m_CardStart.m_IsPhantom = true;

            ActionParallel pAction = new ActionParallel();

            //Add a Anim DrawCard (from original plce to snaptarget)
            Vector2 pZoom = m_ParentAdd.m_ZG2;
            // Offsets the slot center by half a scaled card so the card appears centered in the
            // slot. For example, a center of (400,50), a card size of 100 and zoom 1 give (350,0).
            Vector2 pStartPos;
            pStartPos = new Vector2(
                m_SlotRect.center.x - AppStatusManager.CardSize / 2 * pZoom.x,
                m_SlotRect.center.y - AppStatusManager.CardSize / 2 * pZoom.y);

            ActionCard.ActionDrawCard pDrawCard = new ActionCard.ActionDrawCard(pCardToCollect, pStartPos, pZoom,
                1000f);
            // Kept so RemoveStartedActions can clear these cards from the slot once the factor is
            // created.
            m_LActionDrawFactor.Add(pDrawCard);
            pAction.AddAction(pDrawCard);
            ActionPlaySound pSnd = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Factorization_put_card");
            pAction.AddAction(pSnd);
            StartAction(pAction);

            // The slot is full only when every term has given its copy.
            if (m_ListCollected.Count == m_ListFactor.Count)
            {
                HideFactorsHighlight();
                //Hide Anim Slot    + Slide Brakets + Anim Factorization
                //(Hide Slot (Slots move + Fadding brakets + FlipX Slots + Show Factorize Bracket
                ActionMisc.ActionBlockInput.ForceBlockInput();
                m_IsNonAutoFinished = true;
                ActionSerie pActionSerie = new ActionSerie();
                pActionSerie.AddAction(new ActionWait(0.20f));
                pActionSerie.AddAction(new ActionStartAnimFactorize(this));
                StartAction(pActionSerie);
            }
            else
            {
                // Phantom cards must stay visible between drags of a non-auto collection.
                // ActionStartAnimFactorize clears this flag.
                RlRuleMgr.m_Inst.m_KeepPhantomCards = true;
                DrawFactorsHighlight();
            }

            return true;
        }

        /// <summary>
        /// One-shot action that runs the factorization when the series reaches it, after the 0.2 s
        /// pause. DoAction returns false on every call.
        /// </summary>
        private class ActionStartAnimFactorize : ActionBase
        {
            private RlRuleFactorize3 m_Rule;

            public ActionStartAnimFactorize(RlRuleFactorize3 _Rule)
            {
                m_Rule = _Rule;
            }

            public override void StartAction()
            {
                m_Rule.AnimAndDoFactorize();

                //Unblock KeepPhantomingCards
                RlRuleMgr.m_Inst.m_KeepPhantomCards = false;
            }

            public override bool DoAction()
            {
                return false;
            }
        }

        /// <summary>
        /// Plays the kill animations of the copies, restructures the tree at once through
        /// DoFactorizeStep1, clears the slot, and appends DoFactorizeStep2 to the already started
        /// series so it runs after the kills and the input block.
        /// </summary>
        private void AnimAndDoFactorize()
        {
            ActionSerie pActionSerie = new ActionSerie();

            ActionParallel pActionParallel = new ActionParallel();
            foreach (var pInMemCard in m_ListFactor)
            {
                // A copy is animated away when it is in a denominator or when its product has
                // other than exactly one numerator member. A copy that is its product's only
                // numerator is not given a kill animation.
                if (pInMemCard.parent is CardGroupMult)
                {
                    CardGroupMult pMult = pInMemCard.parent as CardGroupMult;
                    if (!pMult.CardIsPositiv(pInMemCard) || pMult.CountPositiv() != 1)
                    {
                        ActionCard.ActionAnimKill1 pActionKimSign =
                            new ActionCard.ActionAnimKill1(pInMemCard, m_DisappearMoveDir, m_FactorAnimDuration);
                        pActionParallel.AddAction(pActionKimSign);
                    }
                }
            }

            pActionSerie.AddAction(pActionParallel);
            pActionSerie.AddAction(new ActionBlockInput(m_Name));

            StartAction(pActionSerie);
            ActionPlaySound pActionPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Factorization_Anim_Factorization");
            StartAction(pActionPlaySound);
            // Must run before m_ListCollected is cleared below, because it reads the first
            // collected card.
            DoFactorizeStep1();
            // The slot cards and door are removed right after the new factor is built, leaving
            // only the new factor's animations.
            RemoveStartedActions();
            StartAction(new ActionWait(m_FactorAnimDuration));

            // Completion moves the rule back to Waiting and counts a move. It is checked before
            // the clear that follows.
            if (m_ListCollected.Count == m_ListFactor.Count)
            {
                m_State = State.Waiting;
                LevelController.AddAMove();
            }

            m_ListCollected.Clear();
            HideSlot(m_HasStartedFading);
            // Appended after the series has started, so step 2 runs only once the kill animations
            // and the input-block action have finished.
            ActionDelegate pAction = new ActionDelegate();
            pAction.DoActionEvent += DoFactorizeStep2;
            pActionSerie.AddAction(pAction);
        }


        /// <summary>
        /// Builds the product that replaces the sum, with the new factor on the chosen side. The
        /// product takes the sum's global position and zoom. It also prepares the factor's appear
        /// animation and, for numerator factors, an arc from the slot to the final position.
        /// </summary>
        private void DoFactorizeStep1()
        {
            // Static flag cleared in DoFactorizeStep2. Between the two steps it applies to every
            // product.
            CardGroupMult.m_PatchAnimFactoDev = true;
            m_ParentAdd.m_Bracket.m_IgnoreTextureFading = true;
            m_ResultMult = new CardGroupMult();
            m_ResultMult.m_WL2.x = m_ParentAdd.m_WG2.x;
            m_ResultMult.m_WL2.y = m_ParentAdd.m_WG2.y;
            m_ResultMult.m_ZL2 = m_ParentAdd.m_ZG2;

            Vector2 pSetAt;
            if (m_IsAbove)
            {
                //Snap above Parent group
                pSetAt = new Vector2(m_ParentAdd.m_WG2.x,
                    m_ParentAdd.m_WG2.y + m_ParentAdd.m_WG2.height / 2 - m_ListCollected[0].m_WG2.height / 2);
            }
            else
            {
                //Exists another bar (another div) ?
                if (m_ParentMult != null && m_ParentMult.CountNegativ() > 0)
                {
                    m_ParentMult.m_ShowDivisionBar = false;
                }
                else
                {
                    m_ResultMult.m_ShowDivisionBar = false;
                }

                pSetAt = new Vector2(m_ListCollected[0].m_WG2.x, m_ListCollected[0].m_WG2.y);
            }

            // All collected clones have the same value, so the first one stands for the new
            // factor.
            m_CreatedFactor = m_ListCollected[0].Clone();

            bool bMoveDivBar = false;
            //Create CardGroupAdd added
            if (m_GroupHasDivision)
            {
                // With a denominator factor under a fraction, the string denominators of
                // m_ParentMult move as clones into the new product. The bar then moves with them,
                // and the appear animation is played.
                if (!m_IsAbove) //Drag div on DrvBar
                {
                    //Move another sibling components on Div
                    List<CardElementString> lDiv = new List<CardElementString>();
                    foreach (var pElt in m_ParentMult.m_LEqtGroupElt)
                    {
                        if (!pElt.m_Positiv)
                        {
                            CardElementString pCes = pElt.m_Value as CardElementString;
                            if (pCes != null)
                            {
                                m_ResultMult.Add(pCes.Clone(), m_IsAbove);
                                lDiv.Add(pCes);
                            }
                        }
                    }

                    // Removal happens after the scan because changing m_LEqtGroupElt while
                    // enumerating it is not allowed.
                    foreach (var pCard in lDiv)
                    {
                        m_ParentMult.RemoveChild(pCard);
                    }

                    bMoveDivBar = true;
                }

                m_ResultMult.Add(m_CreatedFactor, m_IsAbove);
            }
            else
            {
                m_ResultMult.Add(m_CreatedFactor, m_IsAbove);
            }

            // The sum must be replaced in its parent before it is added into the new product, so
            // the sum is never a child of two groups.
            CardGroup pParent = m_ParentAdd.parent as CardGroup;
            pParent.ReplaceChild(m_ParentAdd, m_ResultMult);
            m_ResultMult.Add(m_ParentAdd);
            //early simplification, dont depends integrity for Compute Positions
            CardFunc.SimplifyMultMult(pParent);

            if (m_IsAbove)
            {
                // Hidden so the appear animation can fade it in from zero alpha. It is shown again
                // in DoFactorizeStep2.
                m_CreatedFactor.ShowCard(false); //For AnimAppears (set to alpha to 0)
            }

            ActionSerie pActionSerie = new ActionSerie();
            ActionParallel pActionParallel = new ActionParallel();
            ActionCard.ActionAnimAppears1 pAnimAppear =
                new ActionCard.ActionAnimAppears1(m_CreatedFactor, m_AppearMoveDir, m_FactorAnimDuration, false,
                    m_IsAbove);
            // Denominator factors without a moved bar skip the appear animation and appear at
            // once.
            if (m_IsAbove || bMoveDivBar)
            {
                pActionParallel.AddAction(pAnimAppear);
            }

            //Special anim for factorize above -> move factor to its new position
            if (m_IsAbove)
            {
                Card pCardToCollect = m_ListCollected[0].Clone();
                Vector2 pZoom = m_ParentAdd.m_ZG2;
                Vector2 pStartPos = new Vector2(
                    m_SlotRect.center.x - AppStatusManager.CardSize / 2 * pZoom.x,
                    m_SlotRect.center.y - AppStatusManager.CardSize / 2 * pZoom.y);
                ActionCard.ActionDrawCard pDrawCard = new ActionCard.ActionDrawCard(pCardToCollect, pStartPos, pSetAt,
                    m_ParentAdd.m_ZG2, m_FactorAnimDuration);
                // The constructor's default path is discarded and replaced by the hand-built arc
                // below.
                pDrawCard.m_LPosTarget.Clear();
                // The arc pivots on a point level with the target and straight above or below the
                // slot, with the horizontal gap as radius.
                Vector2 pCircleCenter = new Vector2(pStartPos.x, pSetAt.y);
                int iNbStep = 10;
                float fCurrentTime = 0f;
                float x = pStartPos.x;
                float y = pStartPos.y;
                float dfRadius = Mathf.Abs(pSetAt.x - pStartPos.x);
                float dTimeStep = m_FactorAnimDuration / iNbStep;
                float fStepCircle = -Mathf.PI / 2 / iNbStep;
                float fRotate = 0;
                // Builds 10 keyframes 0.075 s apart. x steps left by radius/10, and y follows cos
                // of an angle growing by −π/20. The first two keys share the start y. With start y
                // 0, target y 100 and a 0.75 s duration, the last key (at 0.675 s) has y = 100 −
                // 100·cos(72°) ≈ 69.1.
                for (int i = 0; i < iNbStep; i++)
                {
                    PosTarget pPosTarget = new PosTarget(new Vector2(x, y), m_ParentAdd.m_ZG2, fCurrentTime, 1, 0f);
                    pDrawCard.m_LPosTarget.Add(pPosTarget);
                    fCurrentTime += dTimeStep;
                    x -= dfRadius / iNbStep;
                    y = (pStartPos.x - pCircleCenter.x) * Mathf.Sin(fRotate) +
                        (pStartPos.y - pCircleCenter.y) * Mathf.Cos(fRotate);
                    y += pCircleCenter.y;
                    fRotate += fStepCircle;
                }

                pActionParallel.AddAction(pDrawCard);
            }

            pActionSerie.AddAction(pActionParallel);
            StartAction(pActionSerie);
        }

        /// <summary>
        /// Runs after the animations: it restores the division bar hidden in step 1, shows the new
        /// factor, clears phantoms and the patch flag, unblocks input and refreshes the board. It
        /// returns false.
        /// </summary>
        private bool DoFactorizeStep2()
        {
            if (!m_IsAbove)
            {
                if (m_ParentMult != null && m_ParentMult.CountNegativ() > 0)
                {
                    m_ParentMult.m_ShowDivisionBar = true;
                }
                else
                {
                    m_ResultMult.m_ShowDivisionBar = true;
                }
            }

            // Any denominator among all descendants forces the bar visible on the new product as
            // well.
            List<Card> outList = new List<Card>();
            m_ResultMult.GetAllChildRecus(ref outList);
            for (int i = 0; i < outList.Count; i++)
            {
                if (outList[i].IsDeno())
                {
                    m_ResultMult.m_ShowDivisionBar = true;
                    break;
                }
            }

            //End Anim begin game rules
            m_ParentAdd.m_Bracket.m_IgnoreTextureFading = false;
            m_CreatedFactor.ShowCard(true);
            m_ParentAdd.SetPhantom(false);
            ActionBlockInput.ForceUnblockInput();
            CardGroupMult.m_PatchAnimFactoDev = false;
            StartAction(new ActionRefreshBoard());
            return false;
        }

        /// <summary>
        /// Ends and removes every collected-card draw action and the slot texture, leaving the
        /// lists empty and the slot field null.
        /// </summary>
        private void RemoveStartedActions()
        {
            if (m_LActionDrawFactor.Count != 0)
            {
                foreach (var pAction in m_LActionDrawFactor)
                {
                    //Remove remaining Factor on answers slot (include group)
                    pAction.EndAction();
                    RemoveAction(pAction);
                }

                m_LActionDrawFactor.Clear();
            }

            if (m_ActionShowSlot != null)
            {
                m_ActionShowSlot.EndAction();
                RemoveAction(m_ActionShowSlot);
                m_ActionShowSlot = null;
            }
        }

        /// <summary>
        /// Zeroes a card's local position, leaving its global position and zoom as they are.
        /// </summary>
        private void SetCardPosToNull(Card _mcb)
        {
            _mcb.m_WL2.x = 0;
            _mcb.m_WL2.y = 0;
        }

        /// <summary>
        /// Zeroes the local position of each direct child only, not of deeper descendants.
        /// </summary>
        private void SetChildPosToNull(CardGroup _mcgb)
        {
            foreach (var pElt in _mcgb.m_LEqtGroupElt)
            {
                SetCardPosToNull(pElt.m_Value);
            }
        }

        /// <summary>
        /// When the collected and expected counts differ, it shuts the slot with sound, drops the
        /// drawn cards and returns to Waiting. The static counter is reset in every case.
        /// </summary>
        public override void Abort()
        {
            base.Abort();

            m_NbFactorsCollected = 0;
            if (m_ListCollected.Count != m_ListFactor.Count)
            {
                HideSlot(m_HasStartedFading, true);
                m_State = State.Waiting;

                RemoveStartedActions();
            }
        }

        /// <summary>
        /// During collection the slot counts as an event area, so drags ending there still reach
        /// the rule.
        /// </summary>
        public override void GetLEventRect(ref List<Rect> _LR)
        {
            if (m_State == State.AddToSlot)
            {
                _LR.Add(m_SlotRect);
            }
        }

        /// <summary>
        /// Redraws highlights from scratch. Only copies inside product terms still listed in
        /// m_ListFactorContainers are marked, and never m_CardStart. A bare-card term has the sum
        /// as parent, which is never in that list. Each mark is the snap texture over the card rect
        /// scaled by 1.5, with no time limit.
        /// </summary>
        public void DrawFactorsHighlight()
        {
            HideFactorsHighlight();
            m_ActionHighlightFactors = new ActionParallel();
            //Show on each CardContainers startcard

            foreach (var pFactor in m_ListFactor)
            {
                if (m_ListCollected.Contains(pFactor))
                    continue;
                if (m_ListFactorContainers.Contains(pFactor.parent))
                {
                    if(!ReferenceEquals(m_CardStart, pFactor))
                    {
                        Rect pCardRect = GeometryUtility.ZoomRect(pFactor.m_WG2, 1.5f);
                        m_ActionHighlightFactors.AddAction(new ActionStandard.ActionShowTexture(pCardRect,
                            CardElementString.m_TexSnapSelected, float.PositiveInfinity, Color.white));
                    }
                }
            }

            StartAction(m_ActionHighlightFactors);
        }

        /// <summary>
        /// Safe to call repeatedly; it does nothing once the highlight action is gone.
        /// </summary>
        public void HideFactorsHighlight()
        {
            if (m_ActionHighlightFactors != null)
            {
                m_ActionHighlightFactors.EndAction();
                RemoveAction(m_ActionHighlightFactors);
                m_ActionHighlightFactors = null;
            }
        }
    }
}
