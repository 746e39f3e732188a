/*
 * Lets the player drag a term from one side of the equation to the other, negating it on the way.
 * CanExecute records the origin side, that side's CardGroupAdd and the top-level card being moved.
 * While dragging, ExecuteDragMoveFirstPass watches for crossings of the board boundary and
 * previews the negation by turning a card or attaching a -1 factor. It undoes that preview when
 * the pointer comes back, and offers a snap target on the far side. A snapped drop merges the term
 * into the target, while a plain drop adds a negated clone where released. Either way the original
 * card is destroyed and an emptied side gets a 0.
 */
using System.Collections.Generic;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleChangeSide : RlRuleBase
    {
        private Card                        m_CardSnapped;                          // The card on which we are snapped
        /// <summary>
        /// Set in ExecuteDragStart to the enclosing CardGroupMult when the grabbed card is a
        /// factor. Its position is where a replacement 0 goes, and CreateFinalActionNAddN reads it
        /// as the number being subtracted.
        /// </summary>
        private Card                        m_CardStart;                        //the card at the begining of the drag.

        /// <summary>
        /// Selects the preview and drop strategy. While true, a lone string card is turned and
        /// anything else is wrapped as (-1)*card. While false, a lone number is turned and anything
        /// else is wrapped.
        /// </summary>
        private bool                        m_CanInverseCardStr                 = true;    // true if CardStr can be inverse (ex : -x or x)

        /// <summary>
        /// The -1 factor of the current preview. It is created whenever no card is turned, so the
        /// return-to-origin branch knows there is a -1 to animate away.
        /// </summary>
        private CardElementNumber           m_CardMinus1;
        /// <summary>
        /// The factor whose sign the preview flips, or null when a -1 was attached instead.
        /// </summary>
        private CardElementString           m_CardToTurn;
        /// <summary>
        /// Term list of the origin side; CreateFinalActionChangeSide checks its count to decide
        /// whether to leave a 0 behind.
        /// </summary>
        private CardGroupAdd                m_Board;

        /// <summary>
        /// Kept so that a still-running turn can be cancelled on the next crossing or settled by
        /// CheckActionTurnDone.
        /// </summary>
        private ActionCardTurn              m_ActionCardTurn;                   // Action faite pour inverser le premier terme du produit
        /// <summary>
        /// Top-level board card under the grab, captured in CanExecute. Snapping compares against
        /// it, and it is the card destroyed at the end, even after the manager's drag card has been
        /// replaced by a -1 group.
        /// </summary>
        private Card                        m_DraggedCard;



        private bool                        m_IsFromLeftBoard = false;          // true if the card move true in the left
        /// <summary>
        /// When this differs from m_IsFromLeftBoard the pointer is on the far side; ExecuteDragEnd
        /// and the snap search act only then.
        /// </summary>
        private bool                        m_IsInLeftBoard = false;            // true if is in the left at this moment

        /// <summary>
        /// Half a card, used both as the radius of the nearest-card search and as the maximum rect
        /// distance for a snap.
        /// </summary>
        private float               m_SnappingRadius = AppStatusManager.CardSize / 2;


        /// <summary>
        /// Accepts only cards lying on one of the two boards, and rejects a string card whose value
        /// is "0". As a side effect it fixes the origin side, m_Board and m_DraggedCard, so it must
        /// run before any drag callback.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
                return false;
            // Cleared first so a rejected card leaves no stale dragged card behind.
            m_DraggedCard = null;
            if (_Card is CardElementString && ((CardElementString)_Card).m_StrValue == "0")
                return false;

            if (LevelFunc.CardIsOnLeftBoard(_Card))
            {
                m_Board = (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
                m_IsFromLeftBoard = m_IsInLeftBoard = true;
                m_DraggedCard = GetDraggedCardOnBoard(_Card);
                return true;
            }
            if (LevelFunc.CardIsOnRightBoard(_Card))
            {
                m_Board = (CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide;
                m_IsFromLeftBoard = m_IsInLeftBoard = false;
                m_DraggedCard = GetDraggedCardOnBoard(_Card);
                return true;
            }
            return false;

        }

        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            // A factor inside a product starts as its whole CardGroupMult; for example, grabbing x
            // in 3x records the 3x group.
            if (_Card.parent is CardGroupMult)
            {
                m_CardStart = _Card.parent;
            }
            else
            {
                m_CardStart = _Card;
            }

            m_CardSnapped = null;
        }


        private void CreateMinus1Card(Card _cardDrag)
        {
            // Each call builds a fresh -1 in the preferred card type, replacing any earlier one,
            // and copies m_ZL2 and m_ZG2 from the given card.
            m_CardMinus1 = new CardElementNumber(-1, RlRuleMgr.GetPreferedCardType());
            m_CardMinus1.m_ZL2 = _cardDrag.m_ZL2;
            m_CardMinus1.m_ZG2 = _cardDrag.m_ZG2;
        }



        // Get the parent of the _CardDrag, in case of it's the sub-card of a CardGroupMult in the board,  instead of the Card itselt
        private Card GetDraggedCardOnBoard(Card _CardDrag)
        {
            Card MyDraggedCard = _CardDrag;
            // A sub-card, such as a factor of a product, is replaced by its ancestor that sits
            // directly on the board.
            if (!LevelFunc.CardIsOnTopOfBoard(MyDraggedCard))
            {
                MyDraggedCard = LevelFunc.GetParentOnBoard(MyDraggedCard);
            }
            return MyDraggedCard;
        }


        /// <summary>
        /// Wraps the card as the product (-1)*card, reusing m_CardMinus1 when a preview already
        /// made one. The group takes the card's m_WL2 shifted left by CardSize times its m_ZG2.x,
        /// leaving room for the -1 that is placed first.
        /// </summary>
        private CardGroupMult CreateInverseGroup(Card _card)
        {
            if (m_CardMinus1 == null)
                CreateMinus1Card(_card);
            CardGroupMult NewMultGroup  = new CardGroupMult();

            NewMultGroup.Add(m_CardMinus1);
            NewMultGroup.Add(_card);
            NewMultGroup.m_WL2 = _card.m_WL2;
            NewMultGroup.m_WL2.x -= AppStatusManager.CardSize * NewMultGroup.m_ZG2.x;

            return NewMultGroup;
        }




        /// <summary>
        /// Runs on each drag move. GoInRight and GoInLeft are true only on the move that crosses
        /// the boundary, since each needs the previous side to be the other one. Between crossings
        /// only the snap search at the end runs.
        /// </summary>
        public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref TargetInfo _TargetInfo)
        {
            Vector2 MyPos = _Evt.m_Pos;


            bool GoInRight = m_IsInLeftBoard && Board.m_Instance.IsInBoardRight(MyPos);
            bool GoInLeft = !m_IsInLeftBoard && Board.m_Instance.IsInBoardLeft(MyPos);

            if (GoInRight)
            {
                m_IsInLeftBoard = false;
            }
            else if (GoInLeft)
            {
                m_IsInLeftBoard = true;
            }

            if (GoInLeft | GoInRight)
            {
                // The manager's current drag card, which is not necessarily m_DraggedCard.
                Card PosDragdedCard = RlRuleMgr.m_Inst.m_CardDrag;

                // Verifies if we are in the change side action

                bool IsChangeSide = (
                    (GoInRight && m_IsFromLeftBoard) ||
                    (GoInLeft && !m_IsFromLeftBoard)
                    );

                // A dragged 0 returns here, before the turn sound and the snap search, so it gets
                // no preview and no snap target.
                if (PosDragdedCard is CardElementNumber &&
                    (PosDragdedCard as CardElementNumber).m_Value == 0)
                    return false;

                if (IsChangeSide)
                {
                    // Reset so the new preview starts from nothing; the previous values matter
                    // only on the way back.
                    m_CardMinus1 = null;
                    m_CardToTurn = null;

                    CardGroupMult PosNewCardGroupM = null;
                    // cas où le nouvel élément est une CardGroupMult
                    if (PosDragdedCard is CardGroupMult)
                    {
                        PosNewCardGroupM = ((CardGroupMult)(PosDragdedCard));
                        //recherche la card à inverser
                        foreach (CardGroup.EqtGroupElt PosEqtEel in PosNewCardGroupM.m_LEqtGroupElt)
                        {
                            // Factor choice: a +1 wins at once; a -1 replaces any earlier pick,
                            // but the scan goes on looking for a +1; any other number is kept only
                            // if nothing is picked yet. For factors 2, -1, x, the 2 is picked
                            // first and then replaced by the -1. Factors with a negative sign are
                            // skipped.
                            if (PosEqtEel.m_Positiv) // We search for terms with the '+' sign on the left.
                            {
                                CardElementNumber PosCardElNum = null;
                                // A number wrapped in a CardCapsule is unwrapped before the test.
                                if (PosEqtEel.m_Value is CardCapsule)
                                {
                                    PosCardElNum = ((CardCapsule)(PosEqtEel.m_Value)).m_Card as CardElementNumber;
                                }
                                if (PosCardElNum == null)
                                {
                                    PosCardElNum = PosEqtEel.m_Value as CardElementNumber;
                                }
                                if (PosCardElNum != null)
                                {
                                    if (PosCardElNum.m_Value == 1.0f) // If +1 we inverse it
                                    {
                                        m_CardToTurn = PosCardElNum;
                                        break;
                                    }
                                    else
                                    {
                                        if (PosCardElNum.m_Value == -1)
                                        {
                                            m_CardToTurn = PosCardElNum;
                                            // We are looking for another positive term in case of +1.
                                        }
                                        else if (m_CardToTurn == null) // PosCardElNum.m_Value isn't 1 or -1
                                        {
                                            m_CardToTurn = PosCardElNum;
                                        }
                                    }
                                }
                            }
                        }
                        if (m_CardToTurn != null)
                        {
                            // A turn still running from an earlier crossing is cancelled before
                            // the new one starts.
                            if (m_ActionCardTurn != null && !m_ActionCardTurn.m_IsActionFinished)
                                m_ActionCardTurn.CancelAction();

                            m_ActionCardTurn = new ActionCardTurn(m_CardToTurn, .5f);
                            StartAction(m_ActionCardTurn);
                        }

                        else // in case of 2x, we add a minus 1 by multiplication
                        {
                            //On crée un -1
                            CreateMinus1Card(PosDragdedCard);
                            // With no number factor to flip, as in a product of strings x·y, a -1
                            // is inserted as the first, positive factor, giving (-1)·x·y. Its
                            // parent is set by hand because it goes straight into m_LEqtGroupElt.
                            PosNewCardGroupM.m_LEqtGroupElt.Insert(0, new CardGroup.EqtGroupElt(true, m_CardMinus1));
                            m_CardMinus1.parent = PosNewCardGroupM;
                        }
                    }
                    else if (m_CanInverseCardStr) // The new element isn't a CardGroupMult but a Card String or a number and for the moment we can inverse CardStr
                    {
                        CardElementString PosCardElementString = PosDragdedCard as CardElementString;
                        if (PosCardElementString != null) // case of a CardStr alone
                        {
                            m_CardToTurn = PosCardElementString;
                            m_ActionCardTurn = new ActionCardTurn(m_CardToTurn, .5f);
                            StartAction(m_ActionCardTurn);

                        }
                        else //if the card is just a number, so we inverse it and add a -
                        {
                            // For example, a lone 5 becomes the group (-1)*5 while
                            // m_CanInverseCardStr is true.
                            PosNewCardGroupM = CreateInverseGroup(PosDragdedCard);
                        }
                    }
                    else // We can't inverse X*-1, so we Create the X*-1 CardGroupMult
                    {
                        CardElementNumber PosCardElementNumber = PosDragdedCard as CardElementNumber;
                        if (PosCardElementNumber != null) // if the card is just a number we inverse it
                        {
                            m_CardToTurn = PosCardElementNumber;
                            m_ActionCardTurn = new ActionCardTurn(m_CardToTurn, .5f);
                            StartAction(m_ActionCardTurn);
                        }
                        else // Else create the Minus -1
                        {
                            PosNewCardGroupM = CreateInverseGroup(PosDragdedCard);
                        }
                    }

                    // Reaching here with no card to turn means one of the branches above created
                    // m_CardMinus1. It then slides in from the left, starting with
                    // m_PercentMvtBehindX at 1.
                    if (m_CardToTurn == null)
                    {

                        m_CardMinus1.m_PercentMvtBehindX = 1;
                        ActionAnimAppears1 ActionApp = new ActionAnimAppears1(m_CardMinus1, ActionAnimAppears1.Direction.Left, 0.25f, false, true);
                        StartAction(ActionApp);
                    }
                    // When the dragged card was wrapped, the new group replaces it as the
                    // manager's drag card and the old card leaves m_LCardInde. In the
                    // CardGroupMult branch this variable is the drag card itself, so that card is
                    // removed from m_LCardInde and set back.
                    if (PosNewCardGroupM != null)
                    {
                        LevelController.instance.m_LCardInde.Remove(RlRuleMgr.m_Inst.m_CardDrag);
                        RlRuleMgr.m_Inst.m_CardDrag = PosNewCardGroupM;
                    }
                }
                else
                {
                    // Back on the origin side, a -1 preview slides out to the right and is then
                    // destroyed, one step after the other.
                    if (m_CardMinus1 != null)
                    {
                        ActionSerie LocActionSerie = new ActionSerie();

                        ActionParallel LocActionParallel = new ActionParallel();
                        ActionAnimKill1 LocActionAnimKill1 = new ActionAnimKill1(m_CardMinus1, ActionAnimKill1.Direction.Right, 0.25f);
                        LocActionParallel.AddAction(LocActionAnimKill1);
                        LocActionSerie.AddAction(LocActionParallel);
                        LocActionSerie.AddAction(new ActionCardDestroy(m_CardMinus1));

                        StartAction(LocActionSerie);
                    }
                    else if (m_CardToTurn != null && CheckActionTurnDone())
                    {
                        StartAction(new ActionCardTurn(m_CardToTurn, .5f));
                    }
                }
                StartAction(ActionPlaySound.CreatePlaySoundDefault(_SoundName: "Sons/SndEff_T_TurnInMult"));
            }
            Card PosNearestCard = LevelController.instance.FindNearestCardAtPos(MyPos, m_SnappingRadius);

            // Snap test: the nearest card within half a card must sit directly on the board, have
            // the same type as m_DraggedCard, lie on the side opposite the origin, and be a number
            // or equal in value. It becomes the target, with priority 10, only if it is also
            // closer than any target found so far.
            if (PosNearestCard != null && LevelFunc.CardIsOnTopOfBoard(PosNearestCard) && TypeEqualsUtility.Equals(PosNearestCard.GetType(), m_DraggedCard.GetType()))
            {
                bool IsCardOnLeftBoard = LevelFunc.CardIsOnLeftBoard(PosNearestCard);

                if (m_IsFromLeftBoard != IsCardOnLeftBoard)
                {
                    if ((PosNearestCard is CardElementNumber || PosNearestCard.IsSameValue(m_DraggedCard)))
                    {
                        float PosDist = TalreLin.Algebra.Utilities.GeometryUtility.DistToRect(PosNearestCard.m_WG2, MyPos);
                        if (PosDist < _TargetInfo.DistMin && PosDist < m_SnappingRadius)
                        {
                            _TargetInfo.m_IsGauffre = false;
                            _TargetInfo.m_Card = PosNearestCard;
                            _TargetInfo.DistMin = PosDist;
                            _TargetInfo.Priority = 10;

                            return true;
                        }
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// Stores and highlights the target only when it is a non-gauffre card; a gauffre target
        /// clears m_CardSnapped.
        /// </summary>
        public override void ExecuteDragMoveSecondPass(MouseController.Evt _Evt,
            TargetInfo _TargetInfo)
        {
            if (!_TargetInfo.m_IsGauffre)
            {
                if (_TargetInfo.m_Card != null)
                {
                    m_CardSnapped = _TargetInfo.m_Card;
                    m_CardSnapped.m_IsSnapSelected = true;
                }
            }
            else
                m_CardSnapped = null;
        }

        /// <summary>
        /// As soon as the nearest card differs from the snapped one, the highlight is dropped and
        /// the manager's SnappedRule is cleared.
        /// </summary>
        public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
        {
            Vector2 MyPos = _Evt.m_Pos;

            Card PosNearestCard = LevelController.instance.FindNearestCardAtPos(MyPos, m_SnappingRadius);
            if (PosNearestCard != m_CardSnapped)
            {
                if (m_CardSnapped != null)
                    m_CardSnapped.m_IsSnapSelected = false;
                RlRuleMgr.m_Inst.SnappedRule = null;
            }
        }
        /// <summary>
        /// Drop while snapped: clears the highlight, then merges only when the drop card is on the
        /// side opposite the origin and either equals the dragged card in value or both are
        /// numbers. Anything else falls through to a plain ExecuteDragEnd.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_CardSnapped != null)
            {
                m_CardSnapped.m_IsSnapSelected = false;
            }
            RlRuleMgr.m_Inst.SnappedRule = null;


            bool CardSameValue = _Card != null && _Card.IsSameValue(m_DraggedCard);
            bool CardIsnumber = _Card != null && _Card is CardElementNumber && m_DraggedCard is CardElementNumber;
            // Equal value is tested first, so 3 dropped on 3 goes to CreateFinalActionNMinN and
            // yields 0, the same as 3 - 3.
            if (CardSameValue | CardIsnumber)
            {
                bool CardIsInLeftBoard = LevelFunc.CardIsOnLeftBoard(_Card);
                if (m_IsFromLeftBoard != CardIsInLeftBoard)
                {
                    if (CardSameValue)
                    {
                        CreateFinalActionNMinN(_Card);
                    }
                    else
                    {
                        CreateFinalActionNAddN(_Card);
                    }
                    // Runs after either merge to destroy the dragged card and refill an emptied
                    // origin side.
                    CreateFinalActionChangeSide();

                    return true;
                }
            }


            return ExecuteDragEnd(_Evt, _Card);
        }



        /// <summary>
        /// Moving n across subtracts it: dropping 3 from the left onto 7 on the right replaces the
        /// 7 with 7 - 3 = 4. The subtracted value is read from m_CardStart, so the cast needs the
        /// start card to be a CardElementNumber.
        /// </summary>
        private void CreateFinalActionNAddN(Card _Card)
        {
            CardElementNumber PosNewCard = (CardElementNumber)_Card;
            CardElementNumber PosOldCard = (CardElementNumber)m_CardStart;

            Card NewCard = new CardElementNumber(PosNewCard.m_Value - PosOldCard.m_Value, RlRuleMgr.GetPreferedCardType());
            bool CardIsInBubble = LevelFunc.IsCardInBubble(_Card);

            ActionSerie ActionSerie = new ActionSerie();

            // A card inside a bubble is swapped with ActionCardReplace; a card on the board uses
            // ActionCardReplaceOnBoard, which takes the new card first.
            if (CardIsInBubble)
            {
                ActionCardReplace ActionNAddN = new ActionCardReplace(_Card, NewCard);
                ActionSerie.AddAction(ActionNAddN);
            }
            else
            {
                ActionCardReplaceOnBoard ActionNAddN = new ActionCardReplaceOnBoard(NewCard, _Card);
                ActionSerie.AddAction(ActionNAddN);
            }
            StartAction(ActionSerie);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NaddN"));
            LevelController.AddAMove();
        }

        /// <summary>
        /// Moving x onto an equal x on the other side cancels them: the target becomes 0, with a
        /// puff animation at its former spot.
        /// </summary>
        private void CreateFinalActionNMinN(Card _Card)
        {
            ActionSerie ActionSerie = new ActionSerie();

            // The position is read before the replacement is queued, so the puff plays where the
            // old card was.
            Vector2 OldPos = _Card.GetGlobalPos();

            CardElementNumber NewCard = new CardElementNumber(0, RlRuleMgr.GetPreferedCardType());

            if (LevelFunc.IsCardInBubble(_Card))
            {
                ActionCardReplace LocActionXmX = new ActionCardReplace(_Card, NewCard);
                ActionSerie.AddAction(LocActionXmX);
            }
            else
            {
                ActionCardReplaceOnBoard LocActionXmX = new ActionCardReplaceOnBoard(NewCard, _Card);
                ActionSerie.AddAction(LocActionXmX);
            }

            ActionSerie.AddAction(new ActionAnimPouf(OldPos, _Card.m_ZG2, 0.5f));

            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XmXTo0"));
            StartAction(ActionSerie);
            LevelController.AddAMove();
        }



        /// <summary>
        /// Settles a turn preview that is still running: destroys its capsule, gives the turned
        /// card m_CardStart's m_ZL2, and, if the flip has not happened yet, performs it at once and
        /// returns false. It returns true when nothing was pending, when either card is missing, or
        /// when the card had already turned.
        /// </summary>
        private bool CheckActionTurnDone()
        {
            if (m_ActionCardTurn != null && !m_ActionCardTurn.m_IsActionFinished)
            {
                if (m_ActionCardTurn.m_Capsule != null)
                    m_ActionCardTurn.m_Capsule.Destroy();

                if (m_CardStart != null && m_CardToTurn != null)
                {
                    m_CardToTurn.m_ZL2 = m_CardStart.m_ZL2;

                    if (!m_ActionCardTurn.m_IsCardTurned)
                    {
                        m_CardToTurn.Turn();
                        return false;
                    }
                }
            }

            return true;
        }


        private void CreateFinalActionChangeSide()
        {
            // Starts the final step with an empty parallel block.
            ActionParallel PosActParallel = new ActionParallel();
            CreateFinalActionChangeSide(ref PosActParallel);
        }

        /// <summary>
        /// Destroys m_DraggedCard in parallel with whatever _ap already holds, then runs the whole
        /// block as one series and counts one move.
        /// </summary>
        private void CreateFinalActionChangeSide(ref ActionParallel _ap)
        {
            ActionSerie ActSer = new ActionSerie();

            ActionCardDestroy Act1 = new ActionCardDestroy(m_DraggedCard);
            _ap.AddAction(Act1);

            // As there is no card left in the start board, we replace it by a 0
            if (m_Board.Count() == 1)
            {
                // A count of 1 means the moved term was the side's only term. The 0 is created
                // hidden at m_CardStart's old global position, and is shown only after the respawn
                // animation.
                Vector2 MyOldPos = m_CardStart.GetGlobalPos();

                CardElementNumber MyNewCard = new CardElementNumber(0, RlRuleMgr.GetPreferedCardType());
                MyNewCard.m_ShowCard = false;
                ActionCardAddToBoard LocActionAngAddToBoard = new ActionCardAddToBoard(MyNewCard, MyOldPos, m_IsFromLeftBoard);
                
                ActionSerie LocActionSerie = new ActionSerie();
                LocActionSerie.AddAction(LocActionAngAddToBoard);
                LocActionSerie.AddAction(new ActionAnimRespawn0(MyOldPos, Vector2.one));
                LocActionSerie.AddAction(new ActionCardShow(MyNewCard, true));

                _ap.AddAction(LocActionSerie);
            }

            ActSer.AddAction(_ap);

            StartAction(ActSer);
            LevelController.AddAMove();
        }




        
        /// <summary>
        /// Plain drop: acts only when the pointer ends on the side opposite the origin, and returns
        /// false otherwise.
        /// </summary>
        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (
                (m_IsFromLeftBoard && !m_IsInLeftBoard) ||
                (!m_IsFromLeftBoard && m_IsInLeftBoard)

                )
            {
                // Any running turn preview is settled first; the clone below is then negated on
                // its own.
                CheckActionTurnDone();

                Vector2 MyPos = _Evt.m_Pos;
                // The placed card is a clone built by CloneFromCardDrag and shown explicitly,
                // while the original is destroyed by CreateFinalActionChangeSide.
                Card NewDraggedCard = m_DraggedCard.CloneFromCardDrag();

                NewDraggedCard.ShowCard(true);

                // Stays true until some card gets turned; if still true at the end, the clone is
                // wrapped as (-1)*card.
                bool IsCardTurned = true;


                if (m_CanInverseCardStr)
                {
                    CardElementString PosElemStr = NewDraggedCard as CardElementString;
                    if (PosElemStr != null)
                    {
                        PosElemStr.Turn();
                        IsCardTurned = false;
                    }
                }
                else
                {
                    CardElementNumber PosElemNum = NewDraggedCard as CardElementNumber;
                    if (PosElemNum != null)
                    {
                        PosElemNum.Turn();
                        IsCardTurned = false;
                    }
                }

                // Same factor choice as the preview, but without unwrapping capsules: a +1 first,
                // otherwise the last -1, otherwise the first other positive number factor.
                if (IsCardTurned && NewDraggedCard is CardGroupMult)
                {
                    Card PosCardToReturn = null;
                    foreach (CardGroup.EqtGroupElt PosEqtEel in (NewDraggedCard as CardGroupMult).m_LEqtGroupElt)
                    {
                        if (PosEqtEel.m_Positiv)
                        {
                            CardElementNumber PosCardElNum = PosEqtEel.m_Value as CardElementNumber;
                            if (PosCardElNum != null)
                            {
                                if (PosCardElNum.m_Value == 1.0f)
                                {
                                    PosCardToReturn = PosCardElNum;
                                    break;
                                }
                                else
                                {
                                    if (PosCardElNum.m_Value == -1)
                                    {
                                        PosCardToReturn = PosCardElNum;
                                    }
                                    else if (PosCardToReturn == null)
                                    {
                                        PosCardToReturn = PosCardElNum;
                                    }
                                }
                            }
                        }
                    }
                    if (PosCardToReturn != null)
                    {
                        IsCardTurned = false;
                        PosCardToReturn.Turn();
                    }
                }

                // Reached, for example, for a lone number while m_CanInverseCardStr is true, or
                // for a product with no number factor.
                if (IsCardTurned)
                {
                    CreateMinus1Card(NewDraggedCard);
                    NewDraggedCard = CreateInverseGroup(NewDraggedCard);
                }

                // Moves the drop point back by half the card's size, adjusted by half of
                // m_DecalCardX and m_DecalCardY, so the card sits around the pointer.
                MyPos.x = MyPos.x - NewDraggedCard.m_WG2.width / 2 + NewDraggedCard.m_DecalCardX / 2;
                MyPos.y = MyPos.y - NewDraggedCard.m_WG2.height / 2 + NewDraggedCard.m_DecalCardY / 2;

                ActionParallel MyActPara = new ActionParallel();

                ActionPlaySound LocActPlaySound = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToAdd");

                MyActPara.AddAction(LocActPlaySound);
                ActionCardAddToBoard Act2 = new ActionCardAddToBoard(NewDraggedCard, MyPos, m_IsInLeftBoard);
                MyActPara.AddAction(Act2);

                // Passing MyActPara makes the add, the sound and the destroy of the original run
                // in parallel.
                CreateFinalActionChangeSide(ref MyActPara);

                return true;
            }
            return false;
        }
    }
}
