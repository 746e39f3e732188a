/*
 * Runs the two-card cancelling rule click by click, without automatic pairing. A first click is
 * accepted when a partner exists: the opposite of a letter on the same side of the equation, or an
 * identical term on the other side. A second click is accepted only for a term of opposite sign on
 * the same side, or of the same sign on the other side. ExecuteClic then applies DestroyOrRespawn
 * to both cards. Without a second card, the first click switches the rule manager to non-automatic
 * mode so the pair can be finished by dragging.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using static TalreLin.Algebra.Utilities.MouseController;
using UnityEngine;
using static TalreLin.Algebra.Core.Rules.RlSnapTarget;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNinja2Sides : RlRuleNinja
    {
        public RlRuleNinja2Sides() : base()
        {
            // The partner comes from a second card, not from an automatic search.
            m_IsAutomatic = false;
        }
        private Card m_OtherCard;
        /// <summary>
        /// Side of the first card, which decides the sign the second card must have.
        /// </summary>
        private bool m_FirstCardIsLeftSide;
        /// <summary>
        /// Static, so all instances share it; set while the first card waits for its partner and
        /// cleared when the rule runs.
        /// </summary>
        public static bool m_IsFirstCardSwiped;
        /// <summary>
        /// Only letter cards have an opposite here. A letter inside a product uses an inverted
        /// clone of the whole product, and a lone letter uses GetOpposite. Other cards return null.
        /// </summary>
        Card FindOppositeCardInSameSide(bool _IsLeftSide, Card _Card)
        {
            Card oppositdecard = null;
            if (_Card is CardElementString)
            {
                if (_Card.parent is CardGroupMult)
                {
                    oppositdecard = (((CardGroupMult)_Card.parent).Clone() as CardGroupMult).Invert();
                }
                else
                {
                    oppositdecard = (_Card as CardElementString).GetOpposite();
                }
            }
            if (oppositdecard != null)
            {

                return FindIdenticCardInEqtSide(_IsLeftSide, oppositdecard);
            }
            return null;
        }

        Card FindIdenticCardInOtherSide(bool _IsLeftSide, Card _Card)
        {
            // A card inside a product is searched for as that whole product.
            if (_Card.parent is CardGroupMult)
            {
                return FindIdenticCardInEqtSide(!_IsLeftSide, _Card.parent);
            }
            return FindIdenticCardInEqtSide(!_IsLeftSide, _Card);
        }

        /// <summary>
        /// Looks only at the top-level terms of the chosen side, skips the card itself, and returns
        /// the first whose absolute value compares Same. A side that is not a sum yields null.
        /// </summary>
        Card FindIdenticCardInEqtSide(bool _IsLeftSide, Card _Card)
        {
            CardLine eqt = LevelController.instance.GetEqtLine();
            CardGroupAdd side = (_IsLeftSide ? eqt.m_LeftSide : eqt.m_RightSide) as CardGroupAdd;
            if (side == null)
                return null;
            foreach (CardGroup.EqtGroupElt e in side.m_LEqtGroupElt)
            {
                if (e.m_Value != _Card)
                {
                    if (e.m_Value.CompareAbsoluteValue(_Card) == Card.ComparedAbsoluteValue.Same)
                    {
                        return e.m_Value;
                    }
                }
            }
            return null;
        }
        public override bool CanExecute(Evt _Evt, Card _Card)
        {
            bool leftSide = LevelFunc.CardIsOnLeftBoard(_Card);
            bool rightSide = LevelFunc.CardIsOnRightBoard(_Card);
            if (leftSide || rightSide)
            {
                if (m_Card == null)
                {
                    // The same-side opposite is preferred; the other side is searched only when
                    // there is none.
                    Card oppositCard = FindOppositeCardInSameSide(leftSide, _Card);
                    if (oppositCard == null)
                        oppositCard = FindIdenticCardInOtherSide(leftSide, _Card);

                    if (oppositCard != null)
                    {
                        m_FirstCardIsLeftSide = leftSide;
                        // The first card is stored as its enclosing product when it has one,
                        // matching how partners are compared.
                        m_Card = _Card.parent is CardGroupMult ? _Card.parent : _Card;
                        m_OtherCard = null;
                        if (m_IsAutomatic)
                            m_OtherCard = oppositCard.parent is CardGroupMult ? oppositCard.parent : oppositCard;
                        return true;
                    }
                }
                else
                {
                    // In manual mode a second, different card is checked against the first by
                    // sign.
                    if (!m_IsAutomatic)
                        if (_Card != m_Card)
                        {
                            Card card = _Card;
                            if (_Card.parent is CardGroupMult)
                                card = _Card.parent;


                            // On the same side the terms must cancel, so their signs must be
                            // opposite; across sides they must be equal with the same sign.
                            if (m_FirstCardIsLeftSide && leftSide || !m_FirstCardIsLeftSide && !leftSide)
                            {
                                if (m_Card.CompareAbsoluteValue(card) == Card.ComparedAbsoluteValue.OppositeSign)
                                {

                                    m_OtherCard = card;
                                    return true;
                                }
                            }
                            else if (m_FirstCardIsLeftSide && !leftSide || !m_FirstCardIsLeftSide && leftSide)
                            {
                                if (m_Card.CompareAbsoluteValue(card) == Card.ComparedAbsoluteValue.SameSign)
                                {

                                    m_OtherCard = card;
                                    return true;
                                }
                            }
                        }
                    return false;
                }
            }
            return false;
        }
        public override void ExecuteClic(Evt _Evt, Card _Card)
        {
            if (m_Card != null)
            {
                // With a partner already picked the rule runs at once; otherwise the first card
                // stays selected and the manager waits for the second.
                if (m_IsAutomatic || m_OtherCard != null)
                {
                    ExecuteRule();
                    return;
                }
                else
                {
                    m_IsFirstCardSwiped = true;
                    RlRuleMgr.m_Inst.SetNonAutoMode(this);
                }
            }
        }


        public override void GUIDrawGauffre()
        {
            if (m_Card != null)
            {
                // Highlights the first card with a texture over its rectangle enlarged 1.5 times.
                GUI.DrawTexture(m_Card.m_WG2.ZoomRect(1.5f).AdaptToScreenRect(), CardElementString.m_TexSnapSelected);
            }
        }

        public override bool ExecuteNonAutoDragEnd(Evt _Evt, Card _Card)
        {
            // Marks the manual step finished before handing over to the regular drag end.
            m_IsNonAutoFinished = true;
            return ExecuteDragEnd(_Evt, _Card);
        }
        public override void Abort()
        {
            // Both cards are cleared after the base reset, so the next click starts a new pair.
            base.Abort();
            m_Card = null;
            m_OtherCard = null;
        }

        private void ExecuteRule()
        {
            m_IsFirstCardSwiped = false;
            DestroyOrRespawn(m_Card);
            DestroyOrRespawn(m_OtherCard);
        }
    }
}
