/*
 * Factors one card out of every term of a sum through several player inputs. In Waiting, a card is
 * accepted only when each term of its sum is a product holding a card of the same value on the
 * same side. A click then opens a round target above the sum and puts the rule manager in non-auto
 * mode for this rule. In AddToRound, the player drags each matching card into the round, and a
 * copy of it is kept there. When no cards remain, the originals and copies are animated away and
 * the sum is rebuilt as factor × (sum of cofactors).
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;


namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleFactorize2 : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Selects which CanExecute, ExecuteClic and ExecuteDragStart branch runs.
        /// ExecuteClicWaiting moves it to AddToRound, and Abort returns it to Waiting.
        /// </summary>
        private State                           m_State         = State.Waiting;
        
        public  CardGroupAdd                    m_ParentAdd     = null;

        private Texture2D                       m_TexRound      = null;
        private Vector2                         m_PosRound      = Vector2.zero;
        /// <summary>
        /// Screen area of the round texture. It acts as the snap target for dragged factors and as
        /// the click area tested by CanExecuteJoinFactors.
        /// </summary>
        private Rect                            m_RectRound;

        private ActionShowTexture               m_ActionShowRound;


        /// <summary>
        /// Product that replaces the sum in its parent. DoFactorizeStep1 fills it and
        /// DoFactorizeStep2 finishes it.
        /// </summary>
        private CardGroupMult                   m_ResultMult    = null;

        private bool                            m_IsAbove       = true;

        /// <summary>
        /// Matching cards still to be dragged into the round. It shrinks with each accepted drop.
        /// </summary>
        private List<Card>                      m_ListFactorTmp = new List<Card>();
        /// <summary>
        /// Full copy of the matches, taken before any removal. The rebuild walks this list.
        /// </summary>
        private List<Card>                      m_ListFactor    = new List<Card>();
        /// <summary>
        /// Clones of the cards already dropped into the round, drawn at the round until the
        /// rebuild.
        /// </summary>
        private List<Card>                      m_ListCollected = new List<Card>();

        /// <summary>
        /// Draw actions for the clones, kept so AnimAndDoFactorize can end and remove them.
        /// </summary>
        private List<ActionDrawCard>            m_LActionDrawFactor = new List<ActionDrawCard>();



        public RlRuleFactorize2()
        {
            m_TexRound = Resources.Load("Anims/brackets/FactorizeArea") as Texture2D;
        }








        private CardGroupAdd FindParentAdd(Card _Card)
        {
            CardGroupAdd        mga     = null;

            if (_Card.parent == null)   { return null; }

            if (_Card.parent is CardGroupAdd)
                mga = _Card.parent as CardGroupAdd;
            else
            if (_Card.parent is CardGroupMult && _Card.parent.parent != null && _Card.parent.parent is CardGroupAdd)
                mga = _Card.parent.parent as CardGroupAdd;

            return mga;
        }

        private bool CardIsAbove(Card _Card)
        {
            CardGroup       CG  = _Card.parent as CardGroup;

            if (!(CG is CardGroupMult))
                return true;

            return (CG.CardIsPositiv(_Card) == true);
        }

        private List<Card> ParentAddContainsSameCard(Card _Card)
        {
            List<Card>      LC      = new List<Card>();

            // Sums that LevelFunc.CardIsLeftOrRightBoard accepts are refused, as is a card with no
            // enclosing sum.
            m_ParentAdd   = FindParentAdd(_Card);

            if (m_ParentAdd == null || LevelFunc.CardIsLeftOrRightBoard(m_ParentAdd))      { return null; }

            m_IsAbove   = CardIsAbove(_Card);

            
            // Every term must supply one match, or the whole result is null. A lone term, or a
            // product without the card on the same side, rules the sum out. For example, a·b + a·c
            // + a·d gives three a cards, while a·b + c gives null. The dragged card's own product
            // is included, so its own card is in the list.
            foreach (CardGroup.EqtGroupElt CGE in m_ParentAdd.m_LEqtGroupElt)
            {
                Card        CardTmp     = CGE.m_Value;
                bool        ValidTmp    = false;

                if (CardTmp is CardGroupMult)
                {
                    foreach (CardGroup.EqtGroupElt CGE2 in (CardTmp as CardGroupMult).m_LEqtGroupElt)
                    {
                        Card      CC  = CGE2.m_Value;

                        // Takes only the first match per product, so a product such as a·a still
                        // adds one card.
                        if (_Card.IsSameValue(CC) == true && m_IsAbove == CGE2.m_Positiv)
                        {
                            LC.Add(CC);
                            ValidTmp = true;
                            break;
                        }
                    }
                }

                if (ValidTmp == false)
                    return null;
            }

            return LC;
        }

        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.Waiting                  : return CanExecuteWaiting(_Evt, _Card);
                case State.AddToRound               : return CanExecuteAddToRound(_Evt, _Card);
                case State.JoinFactors              : return CanExecuteJoinFactors(_Evt, _Card);
            }

            return false;
        }

        public bool CanExecuteWaiting(MouseController.Evt _Evt, Card _Card)
        {
            m_IsNonAutoFinished = false;

            m_CardStart = _Card;

            if (_Card == null)              { return false; }

            m_ListFactorTmp = ParentAddContainsSameCard(_Card);

            if (m_ListFactorTmp == null)    { return false; }

            // Full copy so m_ListFactor keeps every factor after m_ListFactorTmp has been emptied.
            m_ListFactor    = m_ListFactorTmp.GetRange(0, m_ListFactorTmp.Count);

            // At least two terms are needed. An empty sum gives an empty list and is refused here.
            return (m_ListFactorTmp.Count > 1);
        }
    
        public bool CanExecuteAddToRound(MouseController.Evt _Evt, Card _Card)
        {
            if (_Evt.m_Type != MouseController.Type.DragStart)		{ return false; }
             
            // Only a drag that starts on a card still waiting to be collected is accepted.
            return (m_ListFactorTmp.Contains(_Card));
        }
        public bool CanExecuteJoinFactors(MouseController.Evt _Evt, Card _Card)
        {
            if (_Evt.m_Type != MouseController.Type.ButtonClic)		{ return false; }

            if (m_RectRound.Contains(_Evt.m_StartPos) == false)		{ return false; }

            return (true);
        }







        /// <summary>
        /// Places the round at the top centre of the sum. For example, WG2 x=100, width=200, y=50
        /// with a 64×64 texture gives m_PosRound (200,50) and m_RectRound (168,18,64,64).
        /// </summary>
        private void CreateRoundAppearsAnim()
        {
            m_ParentAdd.m_Bracket.m_ForceArmoredStyle = true;

            m_PosRound.x = m_ParentAdd.m_WG2.x + m_ParentAdd.m_WG2.width/2f;
            m_PosRound.y = m_ParentAdd.m_WG2.y;

            ActionParallel      AP    = new ActionParallel();

            AP.AddAction(new ActionPlaySound("Sons/SndEff_ParticleWizz", 1f, 0f));
            
            m_ActionShowRound = new ActionShowTexture(m_PosRound, Vector2.zero, m_TexRound, 1000f);

            List<PosTarget>     LPT = new List<PosTarget>();

            // Waiting
            m_RectRound                 = new Rect(m_PosRound.x - m_TexRound.width/2f, m_PosRound.y - m_TexRound.height/2f, m_TexRound.width, m_TexRound.height);

            // The first target holds the texture at the centre with scale zero. The second moves
            // it to the rect corner at full scale, so the round grows out of its centre.
            PosTarget       PT          = new PosTarget(m_PosRound, Vector2.zero, 0f, 1f, 0f, false);
            LPT.Add(PT);
            
            // Move to the top
            PT          = new PosTarget(new Vector2(m_RectRound.x, m_RectRound.y), Vector2.one, 0.5f, 1f, 0f, false);
            LPT.Add(PT);
            
            m_ActionShowRound.m_LPosTarget  = LPT;

            AP.AddAction(m_ActionShowRound);

            StartAction(AP);
        }

        /// <summary>
        /// Order matters here. DoFactorizeStep1 clones from m_ListFactor and reads positions from
        /// the collected copies before their draw actions and the round are ended. DoFactorizeStep2
        /// then takes the original cards out of their terms.
        /// </summary>
        private void AnimAndDoFactorize()
        {
            ActionSerie         AS  = new ActionSerie();
            ActionParallel      AP  = new ActionParallel();

            foreach (Card C in m_ListFactor)
            {
                // The original matching cards slide out to the right together.
                ActionAnimKill1     A1      = new ActionAnimKill1(C, ActionAnimKill1.Direction.Right, 0.25f);
                AP.AddAction(A1);
            }

            AS.AddAction(AP);
            
            StartAction(AS);
                       
            ActionPlaySound     PSSnap      = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");
            StartAction(PSSnap);

            DoFactorizeStep1();
            
            // Ends and removes the clones' draw actions so the copies stop being drawn at the
            // round.
            if (m_LActionDrawFactor.Count > 0)
            {
                foreach (ActionDrawCard A in m_LActionDrawFactor)
                {
                    A.EndAction();
                    RemoveAction(A);
                }

                m_LActionDrawFactor.Clear();
            }

            if (m_ActionShowRound != null)
            {
                m_ActionShowRound.EndAction();
                RemoveAction(m_ActionShowRound);
                m_ActionShowRound   = null;
            }
      
            DoFactorizeStep2();
        }
        
        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.Waiting:
                    ExecuteClicWaiting(_Evt, _Card);
                    break;
                    
                case State.JoinFactors:
                    ExecuteClicJoinFactors(_Evt, _Card);
                    break;
            }
        }

        private void ExecuteClicWaiting(MouseController.Evt _Evt, Card _Card)
        {
            // Starts collecting only if the match found by CanExecuteWaiting had at least two
            // terms.
            if (m_ListFactorTmp.Count > 1)
            {
                RlRuleMgr.m_Inst.SetNonAutoMode(this);

                m_State         = State.AddToRound;

                CreateRoundAppearsAnim();

                m_ListCollected.Clear();

                // Registers the round rect as the single snap target. Every factor must be dropped
                // there.
                RegisterSnapTarget(new RlSnapTarget(m_RectRound, this, _Card, RlSnapTarget.Orientation.Complete));
            }
        }

        private void ExecuteClicJoinFactors(MouseController.Evt _Evt, Card _Card)
        {
            AnimAndDoFactorize();

            // When every factor has been collected, this counts one move and returns the rule to
            // Waiting through Abort.
            if (m_ListFactorTmp.Count == 0)
            {
                m_State = State.Waiting;
                LevelController.AddAMove();
                Abort();
            }

            m_ListCollected.Clear();

            // To be sure it's called in every condition
            m_IsNonAutoFinished = true;
        }

        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            switch (m_State)
            {
                case State.AddToRound:
                    // In AddToRound the dragged card becomes m_CardStart and is shown as a phantom
                    // while dragged.
                    m_CardStart                             = _Card;                // Use m_CardStart so the call will be executed with this card when finishing.
                    m_CardStart.m_IsPhantom                 = true;
                    break;

                case State.JoinFactors:
                    // Drags the first collected copy and tells the rule manager it is the dragged
                    // card.
                    m_CardStart                             = m_ListCollected[0];
                    RlRuleMgr.m_Inst.m_CardDrag             = m_CardStart;
                    m_CardStart.m_IsPhantom                 = true;
                    break;
            }
        }
        
        public override bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_State == State.AddToRound)
                return ExecuteNonAutoSnappingDragEnd_AddToRound(_Evt, _Card);

            return false;
        }

        public bool ExecuteNonAutoSnappingDragEnd_AddToRound(MouseController.Evt _Evt, Card _Card)
        {
            if (m_RSTFound == null) 							{ return false; }

            // Ignores drops of cards that are not pending, including ones already collected.
            if (m_ListFactorTmp.Contains(m_CardStart) == false)     { return false; }

            m_ListFactorTmp.Remove(m_CardStart);

            Card        CopyTarget  = m_CardStart.Clone();
            
            m_ListCollected.Add(CopyTarget);

            ActionParallel      APDraw      = new ActionParallel();

            Vector2             AnimPos     = Vector2.zero;
            // Centres the clone on the round by offsetting half its width and height from
            // m_PosRound.
            AnimPos.x = m_PosRound.x - CopyTarget.m_WG2.width/2f;
            AnimPos.y = m_PosRound.y - CopyTarget.m_WG2.height/2f;

            ActionDrawCard      ADCAnimTarget   = new ActionDrawCard(CopyTarget, AnimPos, Vector2.one, 1000f);

            m_LActionDrawFactor.Add(ADCAnimTarget);
            APDraw.AddAction(ADCAnimTarget);

            ActionPlaySound     PSSnap      = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");
            APDraw.AddAction(PSSnap);

            StartAction(APDraw);

            // The last drop triggers the join at once. Otherwise the rule manager keeps phantom
            // cards for the next drag.
            if (m_ListFactorTmp.Count == 0)
                ExecuteClicJoinFactors(_Evt, _Card);
            else
                RlRuleMgr.m_Inst.m_KeepPhantomCards = true;

            return true;
        }
        
        /// <summary>
        /// Zeroes the m_WL2 offset so a card moved into a new group carries no offset from its old
        /// place.
        /// </summary>
        public void         SetCardPosToNull(Card _mcb)
		{
			_mcb.m_WL2.x = 0f;
			_mcb.m_WL2.y = 0f;
		}
		
		public void         SetChildPosToNull(CardGroup _mcgb)
		{
			foreach (CardGroup.EqtGroupElt C in _mcgb.m_LEqtGroupElt)
			{
				SetCardPosToNull(C.m_Value);
			}
		}

        private void DoFactorizeStep1()
        {
            // The product is placed at the sum's position. The sum then moves inside it, so for a
            // moment the tree reads factor × (original sum). The cast assumes the sum's parent is
            // a CardGroup.
            m_ResultMult = new CardGroupMult();
            m_ResultMult.m_WL2.x = m_ParentAdd.m_WG2.x;
            m_ResultMult.m_WL2.y = m_ParentAdd.m_WG2.y;

            // Target point at the left edge of the sum, vertically centred for a card of the first
            // copy's height. The collected copies slide there while the new factor appears.
            Vector2 AnimPos  = new Vector2(m_ParentAdd.m_WG2.x, m_ParentAdd.m_WG2.y + m_ParentAdd.m_WG2.height/2f - m_ListCollected[0].m_WG2.height/2f);

            Card        CardUsed    = m_ListFactor[0].Clone();

            m_ResultMult.Add(CardUsed, m_IsAbove, false);
            // The cloned factor is on the side given by m_IsAbove, the side shared by all matches.
            CardUsed.m_PercentMvtBehindX      = 1f;
            (m_ParentAdd.parent as CardGroup).ReplaceChild(m_ParentAdd, m_ResultMult);
            m_ResultMult.Add(m_ParentAdd);

            ActionParallel  AP  = new ActionParallel();

            ActionAnimAppears1      AP1     = new ActionAnimAppears1(CardUsed, ActionAnimAppears1.Direction.Left, 0.25f, false, true);
            AP.AddAction(AP1);

            foreach (Card C in m_ListCollected)
            {
                Vector2     AnimPos2        = new Vector2(C.m_WG2.x, C.m_WG2.y);
                ActionDrawCard      ADC     = new ActionDrawCard(C, AnimPos2, AnimPos, C.m_ZG2, 0.25f);
                AP.AddAction(ADC);
            }

            StartAction(AP);
        }

        private void DoFactorizeStep2()
        {
            // Collects each term's leftover: the term's product without the factor, or 1 if the
            // factor was the whole term. m_CanSimplify is cleared on this new sum.
            CardGroupAdd        CGA = new CardGroupAdd();

            CGA.m_CanSimplify   = false;

            for (int i = 0; i < m_ListFactor.Count; i++)
            {
                SetCardPosToNull(m_ListFactor[i]);

                if (m_ListFactor[i].parent is CardGroupMult)
                {
                    CardGroupMult       Tmp = m_ListFactor[i].parent as CardGroupMult;
                    // The term leaves the sum before the factor is removed from it and it is
                    // reused in CGA.
                    m_ParentAdd.RemoveChild(Tmp);   // IMPORTANT
                    Tmp.RemoveChild(m_ListFactor[i]);
				
				    SetChildPosToNull(Tmp);
				    SetCardPosToNull(Tmp);

                    CGA.Add(Tmp);
                }
                else
                {
                    m_ParentAdd.RemoveChild(m_ListFactor[i]);   // IMPORTANT
                    CGA.Add(new CardElementNumber(1f, RlRuleMgr.GetPreferedCardType()));
                }
            }

            // Replaces the old sum inside the product with the sum of cofactors, so a·b + a·c +
            // a·d ends as a·(b + c + d).
            m_ResultMult.ReplaceChild(m_ParentAdd, CGA);
        }

        /// <summary>
        /// While the round is active, its rect is reported as an event area so clicks and drops on
        /// it reach this rule.
        /// </summary>
        public override void GetLEventRect(ref List<UnityEngine.Rect> _LR)
        {
            if (m_State == State.JoinFactors || m_State == State.AddToRound)
                _LR.Add(m_RectRound);
        }

        public override void Abort()
        {
            base.Abort();

            m_State = State.Waiting;
        }

        public enum State
        {
            Waiting,
            AddToRound,
            JoinFactors,
        }
    }
}
