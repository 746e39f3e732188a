/*
 * Animates the merge of a dragged term with the term it was dropped on into a result
 * multiplication group, then puts that result into the card tree in the snap target's slot and
 * removes the original card. The constructor wraps cards in multiplication groups through
 * TransformToMult and records the snap target's parent and index, which later stages use to find
 * whatever card sits in that slot. LevelController's m_LCardInde holds the cards drawn during the
 * animation: first the drag card, later clones of the first children of the two operands. DoAction
 * walks three stages kept in Step and forces input to stay blocked until EndAction releases it.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionanimNXAddNX : ActionCardBase
    {
        private Actions.ActionStandard.ActionSerie m_ActSerie = new Actions.ActionStandard.ActionSerie();
        private Actions.ActionStandard.ActionSerie m_ActSerie2 = new Actions.ActionStandard.ActionSerie();
        private Actions.ActionStandard.ActionSerie m_ActSerie3 = new Actions.ActionStandard.ActionSerie();
        private bool m_DoAction = false;
        private Card m_CardSnap = null;
        private Card m_CardDrag = null;
        private Card m_OriginalCard = null;
        private Card m_CardSnapClone = null;
        private CardGroupMult m_Result;
        private int m_CardSnapIndex;
        private Card m_CardSnapParent;

        public ActionanimNXAddNX(Card _originalCard, Card _cardDrag, Card _cardSnap, Card _result)
        {
            // Both cards are wrapped so later steps can read them as groups; a plain string card
            // is replaced in its parent by the new group.
            _originalCard = TransformToMult(_originalCard);
            _cardDrag = TransformToMult(_cardDrag);

            // When the snap card already sits in a multiplication group, that parent is the one
            // adjusted and the snap card itself is kept.
            if (_cardSnap.parent is CardGroupMult)
            {
                _cardSnap.parent = TransformToMult(_cardSnap.parent);
            }
            else
            {
                _cardSnap = TransformToMult(_cardSnap);
            }

            SetCard(_originalCard);
            // A multiplication parent deeper than the board level becomes the snap target as a
            // whole; otherwise the snap card itself is the target.
            if (_cardSnap.parent is CardGroupMult && _cardSnap.parent.CountLevel() > Card.m_BoardLevel)
            {
                m_CardSnap = _cardSnap.parent;
            }
            else
            {
                m_CardSnap = _cardSnap;
            }

            m_OriginalCard = _originalCard;
            m_CardSnapClone = _cardSnap.Clone();
            m_CardSnapClone.m_WL2 = m_CardSnap.m_WG2;
            m_CardSnapClone.m_ZL2 = m_CardSnap.m_ZG2;
            
            m_CardDrag = _cardDrag;
            m_CardSnapParent = m_CardSnap.parent;
            // The slot is tracked by parent and index because later stages read the card found
            // there and finally replace it with m_Result by that index.
            m_CardSnapIndex = (m_CardSnapParent as CardGroup).FindPositionOfCardInGroup(m_CardSnap);
            // A result that is not a CardGroupMult makes this cast throw InvalidCastException.
            m_Result = (CardGroupMult)_result;
        }

        /// <summary>
        /// Returns a multiplication group for a group or string card and null for any other type. A
        /// CardGroupMult is returned as the same object, but gets a hidden number 1 appended when
        /// it has a denominator and no positive CardElementNumber element, or, without a
        /// denominator, when IsNXN returns one entry per element.
        /// </summary>
        private Card TransformToMult(Card _card)
        {
            if (_card is CardGroupMult)
            {
                CardGroupMult cgm = _card as CardGroupMult;
                bool apply = false;
                if (cgm.ContainDeno())
                {
                    bool SumPositiv = false;
                    foreach (CardGroup.EqtGroupElt elt in cgm.m_LEqtGroupElt)
                    {
                        if (elt.m_Positiv && elt.m_Value is CardElementNumber)
                        {
                            SumPositiv = true;
                        }
                    }

                    if (SumPositiv == false)
                    {
                        apply = true;
                    }
                }
                else
                {
                    if (cgm.m_LEqtGroupElt.Count == cgm.IsNXN().Length)
                    {
                        apply = true;
                    }
                }

                if (apply)
                {
                    //1*2x   ==>  (1.2x)*1
                    Card num = new CardElementNumber(1.0f, RlRuleMgr.PreferedCardType);
                    cgm.Add(num);
                    // The added 1 is hidden, so the group looks unchanged on screen while gaining
                    // a number factor.
                    num.ShowCard(false);
                    return _card;
                }

                return _card;
            }
            if (_card is CardElementString)
            {
                Card parent = _card.parent;
                // A string card becomes a new group of its clone and a hidden 1, so x becomes x*1
                // with the 1 not shown.
                CardGroupMult cgmult = new CardGroupMult();
                cgmult.Add(_card.Clone());
                cgmult.Add(new CardElementNumber(1.0f, RlRuleMgr.PreferedCardType));
                cgmult.m_LEqtGroupElt[cgmult.m_LEqtGroupElt.Count-1].m_Value.ShowCard(false);
                cgmult.ComputeLocal();
                cgmult.ComputeGlobal(Vector2.one, Vector2.zero);

                // With a parent, the new group takes the card's place and copies its local and
                // global geometry; without one, the global rect and zoom are used as the local
                // ones too.
                if (parent != null)
                {
                    parent.ReplaceChild(_card, cgmult);
                    cgmult.m_WG2 = _card.m_WG2;
                    cgmult.m_WL2 = _card.m_WL2;
                    cgmult.m_ZG2 = _card.m_ZG2;
                    cgmult.m_ZL2 = _card.m_ZL2;
                }
                else
                {
                    cgmult.m_WG2 = _card.m_WG2;
                    cgmult.m_WL2 = _card.m_WG2;
                    cgmult.m_ZG2 = _card.m_ZG2;
                    cgmult.m_ZL2 = _card.m_ZG2;
                }
                // Layout is computed again after the geometry copy so the children follow the new
                // position.
                cgmult.ComputeLocal();
                cgmult.ComputeGlobal(Vector2.one, Vector2.zero);
                return cgmult;
            }
            return null;
        }

        public override void StartAction()
        {
            m_DoAction = true;

            // Step 0 later reads entry 0 of the shared list, which is this drag card when the list
            // held nothing before.
            LevelController.instance.m_LCardInde.Add(m_CardDrag);

            // Numbers are moved to the front of the result, which is then laid out and placed on
            // the snap target's rect and zoom, so the animations below aim at where the result
            // will sit.
            m_Result = m_Result.ReOrderNumLeft();
            m_Result.ComputeLocal();
            m_Result.ComputeGlobal(Vector2.one, Vector2.zero);

            m_Result.m_WG2 = m_CardSnap.m_WG2;
            m_Result.m_WL2 = m_CardSnap.m_WL2;
            m_Result.m_ZG2 = m_CardSnap.m_ZG2;
            m_Result.m_ZL2 = m_CardSnap.m_ZL2;

            m_Result.ComputeLocal();
            m_Result.ComputeGlobal(Vector2.one, Vector2.zero);

			Actions.ActionStandard.ActionParallel actPara = new Actions.ActionStandard.ActionParallel();
            actPara.AddAction(new ActionAnimReOrder(m_CardSnap, m_Result, 0.35f, 0.0f, 0.0f));

			Vector2 newPosLocalSnap = Vector2.zero;
            // Example with snap global x 100, result height 50 and drag local x 20: x is 100 - 10
            // - 20 = 70; with snap local y 200, snap height 60 and drag global y 30: y is 200 -
            // (60 - 10) - 30 = 120.
            newPosLocalSnap.x = m_CardSnap.m_WG2.x - (m_Result.m_WG2.height/5.0f) - m_CardDrag.m_WL2.x;
			newPosLocalSnap.y = m_CardSnap.m_WL2.y - (m_CardSnap.m_WG2.height - (m_Result.m_WG2.height/5.0f)) - m_CardDrag.m_WG2.y;

            actPara.AddAction(new ActionAnimReOrder(m_CardDrag, m_Result, 0.35f, newPosLocalSnap.x, newPosLocalSnap.y));


            m_ActSerie.AddAction(actPara);
            // The wait holds the reordered layout on screen for half a second before Step 0 ends.
            m_ActSerie.AddAction(new Actions.ActionStandard.ActionWait(0.5f));

            m_ActSerie.StartAction();

            // The original card is hidden now but stays in the tree until EndAction removes it.
            m_OriginalCard.ShowCard(false);
        }

        /// <summary>
        /// Stage of DoAction: 0 runs the reorder series, 1 the move into the snap slot, 2 the final
        /// fades; each stage builds and starts the next series when its own one ends.
        /// </summary>
        int Step = 0;

        public override bool DoAction()
        {
            // Called every frame, so input stays blocked for the whole animation until EndAction.
            Actions.ActionMisc.ActionBlockInput.ForceBlockInput();

            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }

            if (Step == 0)
            {
                if (!m_ActSerie.DoAction())
                {
                    Step = 1;
                    Vector2 posLocal = new Vector2(m_CardSnap.m_WG2.x, m_CardSnap.m_WG2.y);
                    Vector2 factor = m_CardSnap.m_ZG2;
                    // Moves the first entry of the shared list onto the snap target's global
                    // position and zoom in 0.2 s.
                    m_ActSerie2.AddAction(new ActionCardZoom(LevelController.instance.m_LCardInde[0], posLocal, factor, 0.2f));
                    Actions.ActionStandard.ActionDelegate act = new Actions.ActionStandard.ActionDelegate();
                    // When that move ends, the first children of the moved card and of the card in
                    // the snap slot are cloned, given that slot card's local rect and zoom, and
                    // made the only entries of the shared list; the real first child in the slot
                    // is hidden so only the clones show.
                    act.StartActionEvent += () =>
                    {
                        Card c = LevelController.instance.m_LCardInde[0];
                        Card cSnap = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value;
                        c = (c as CardGroup).m_LEqtGroupElt[0].m_Value.Clone();
                        cSnap = (cSnap as CardGroup).m_LEqtGroupElt[0].m_Value.Clone();

						cSnap.m_WL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_WL2;
						cSnap.m_ZL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_ZL2;
						cSnap.m_WL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_WL2;
						cSnap.m_ZL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_ZL2;

                        c.m_WL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_WL2;
                        c.m_ZL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_ZL2;
                        c.m_WL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_WL2;
                        c.m_ZL2 = (m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value.m_ZL2;

                        LevelController.instance.m_LCardInde.Clear();
                        LevelController.instance.m_LCardInde.Add(c);
                        LevelController.instance.m_LCardInde.Add(cSnap);
                        
                        (((CardGroup)m_CardSnapParent).m_LEqtGroupElt[m_CardSnapIndex].m_Value as CardGroup).m_LEqtGroupElt[0].m_Value.ShowCard(false);

                        
                    };
                    m_ActSerie2.AddAction(act);
                    m_ActSerie2.StartAction();
                }
            }

            else if (Step == 1)
            {
                if (!m_ActSerie2.DoAction())
                {
                    Step = 2;

                    (m_CardSnapParent as CardGroup).ReplaceChild((m_CardSnapParent as CardGroup).m_LEqtGroupElt[m_CardSnapIndex].m_Value, m_Result);

                    m_Result.m_LEqtGroupElt[0].m_Value.m_Color.a = 0.0f;


                    // These are the two clones placed in the shared list at the end of Step 0: c1
                    // from the moved card and c2 from the snap slot.
                    Card c1 = LevelController.instance.m_LCardInde[0];
                    Card c2 = LevelController.instance.m_LCardInde[1];

                    Actions.ActionStandard.ActionParallel actPara = new Actions.ActionStandard.ActionParallel();

                    Vector2 posLocal = new Vector2(c1.m_WL2.x, c1.m_WL2.y);
                    // The clones first part along y, c1 by plus half of c2's height and c2 by
                    // minus the same, over 0.25 s; after a 0.5 s wait, actPara2 brings both back
                    // to posLocal.
                    actPara.AddAction(new ActionCardZoom(c1, posLocal + new Vector2(0.0f, c2.m_WL2.height/2.0f), c1.m_ZL2, 0.25f));
                    actPara.AddAction(new ActionCardZoom(c2, posLocal - new Vector2(0.0f, c2.m_WL2.height / 2.0f), c2.m_ZL2, 0.25f));
                    Actions.ActionStandard.ActionParallel actPara2 = new Actions.ActionStandard.ActionParallel();

                    actPara2.AddAction(new ActionCardZoom(c1, posLocal, c1.m_ZL2, 0.25f));
                    actPara2.AddAction(new ActionCardZoom(c2, posLocal, c2.m_ZL2, 0.25f));

                    ActionCardDelegate CustomCardAction = new ActionCardDelegate(LevelController.instance.m_LCardInde[1]);

                    // Each clone loses 2 alpha per second, so a fully opaque clone is gone in
                    // about 0.5 s, and the action ends once alpha reaches 0.
                    CustomCardAction.DoActionEvent += () =>
                    {
                        CustomCardAction.m_Card.m_Color.a = CustomCardAction.m_Card.m_Color.a - Time.deltaTime*2.0f;
                        if (CustomCardAction.m_Card.m_Color.a <= 0.0f)
                            return false;
                        return true;
                    };
                    actPara2.AddAction(CustomCardAction);

                    ActionCardDelegate CustomCardAction2 = new ActionCardDelegate(LevelController.instance.m_LCardInde[0]);

                    CustomCardAction2.DoActionEvent += () =>
                    {
                        CustomCardAction2.m_Card.m_Color.a = CustomCardAction2.m_Card.m_Color.a - Time.deltaTime * 2.0f;
                        if (CustomCardAction2.m_Card.m_Color.a <= 0.0f)
                            return false;
                        return true;
                    };
                    actPara2.AddAction(CustomCardAction2);

                    Actions.ActionStandard.ActionDelegate actF = new Actions.ActionStandard.ActionDelegate();

                    actF.StartActionEvent += () =>
                    {
                        m_Result.m_LEqtGroupElt[0].m_Value.m_Color.a = 0.0f;
                    };
                    // The result's first element gains 1 alpha per second from 0, so it takes
                    // about 1 s to appear fully, longer than the clone fades.
                    actF.DoActionEvent += () =>
                    {
                        m_Result.m_LEqtGroupElt[0].m_Value.m_Color.a = m_Result.m_LEqtGroupElt[0].m_Value.m_Color.a + Time.deltaTime;
                        if (m_Result.m_LEqtGroupElt[0].m_Value.m_Color.a >= 1.0f)
                            return false;
                        return true;
                    };


                    actPara2.AddAction(actF);

                    m_ActSerie3.AddAction(actPara);
                    m_ActSerie3.AddAction(new Actions.ActionStandard.ActionWait(0.5f));
                    m_ActSerie3.AddAction(actPara2);
                    m_ActSerie3.StartAction();
                }
            }

            else if (Step == 2)
            {
                if (!m_ActSerie3.DoAction())
                {
                    // The finishing frame still returns true; EndAction runs on the next call,
                    // which returns false.
                    m_DoAction = false;
                }
            }
            return true;
        }

        public override void EndAction()
        {
            // Clears every entry of the shared list, then drops the hidden original card from its
            // parent and releases the input block.
            LevelController.instance.m_LCardInde.Clear();
            m_OriginalCard.parent.RemoveChild(m_OriginalCard);
            Actions.ActionMisc.ActionBlockInput.ForceUnblockInput();
        }

    }
}
