/*
 * Recognises a player equation that has exactly one extra term on the side that CompareSides
 * reports as wrong. CheckError stores both equations and takes that side from each. GetCardEntrop
 * then pairs each player term with an unused source term of equal absolute value, whatever its
 * sign. Player terms left unpaired are the extra ones. The error counts only when there is one
 * such term and it is not the string card "0", and GetErrorResult reads the result of the last
 * CheckError.
 */
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations.Verification
{
    public class ErrorElementAddition : CommonErrorBase
    {
        public CardLine m_EquationSource;
        public CardLine m_PlayerEquation;

        public Card m_WrongSide;
        public Card m_RightSide;
        /// <summary>
        /// Holds the player cards left unpaired by the last CheckError. It starts empty, so calling
        /// GetErrorResult before any check adds no rectangles.
        /// </summary>
        public List<Card> m_LCardEnTrop;
        public ErrorElementAddition()
        {
            m_LCardEnTrop = new List<Card>();
        }

        public override void GetErrorResult(ref List<Rect> _LRect, ref List<Rect> _LRectHist)
        {
            foreach(Card cardTemp in m_LCardEnTrop)
            {
                // Extra cards go into _LRect, while ErrorMissedElement puts its cards into
                // _LRectHist.
                _LRect.Add(cardTemp.GetVisibleCardRect());
            }
        }

        public override bool CheckError(CardLine _eqt, CardLine _PlayerEqt)
        {
            m_EquationSource = _eqt;
            m_PlayerEquation = _PlayerEqt;

            VerificationManager.SideResult result = VerificationManager.CompareSides(_eqt, _PlayerEqt);
            // BothWrong and every other result fall to the final else and return false.
            if (result == VerificationManager.SideResult.LeftIsWrong || result == VerificationManager.SideResult.RightIsWrong)
            {
                if (result == VerificationManager.SideResult.LeftIsWrong)
                    m_LCardEnTrop = GetCardEntrop(m_EquationSource.m_LeftSide as CardGroupAdd, m_PlayerEquation.m_LeftSide as CardGroupAdd);
                else if (result == VerificationManager.SideResult.RightIsWrong)
                    m_LCardEnTrop = GetCardEntrop(m_EquationSource.m_RightSide as CardGroupAdd, m_PlayerEquation.m_RightSide as CardGroupAdd);


                // No leftover term means the side differs in some other way. Two or more leftovers
                // mean several changes, which this error does not describe.
                if (m_LCardEnTrop.Count == 0)
                    return false;
                if (m_LCardEnTrop.Count > 1)
                    return false;
                else
                {
                    // An extra "0" term leaves the side's sum unchanged, so it is not reported.
                    if(IsSubclassUtility.IsSubclassOf(m_LCardEnTrop[0].GetType(), typeof(CardElementString)))
                    {
                        if(((CardElementString)m_LCardEnTrop[0]).m_StrValue == "0")
                            return false;
                    }
                    if (VerificationManager.m_ShowDebugInfo)
                        Debug.Log("Element en trop : -> " + m_LCardEnTrop[0].Print());
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Example: source 2x + 3, player 2x - 3 + 5. The 2x pairs with 2x, -3 pairs with 3 through
        /// OppositeSign, and 5 stays unpaired, so the result is [5].
        /// </summary>
        public List<Card> GetCardEntrop(CardGroupAdd _SideSource, CardGroupAdd _SidetoCompare)
        {
            bool[] lBoolSource = new bool[_SideSource.m_LEqtGroupElt.Count];
            bool[] lBoolToCompare = new bool[_SidetoCompare.m_LEqtGroupElt.Count];
            for (int i = 0; i < _SidetoCompare.m_LEqtGroupElt.Count; i++)
            {
                for (int j = 0; j < _SideSource.m_LEqtGroupElt.Count; j++)
                {
                    // Each source term is used at most once, so source x against player x + x
                    // leaves the second x extra. The break stops a player term from claiming a
                    // second source term.
                    if (!lBoolSource[j])
                    {
                        if (_SidetoCompare.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_SideSource.m_LEqtGroupElt[j].m_Value) == Card.ComparedAbsoluteValue.Equal ||
                            _SidetoCompare.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_SideSource.m_LEqtGroupElt[j].m_Value) == Card.ComparedAbsoluteValue.OppositeSign)
                        {
                            lBoolSource[j] = true;
                            lBoolToCompare[i] = true;
                            break;
                        }
                    }
                }
            }
            List<Card> lcard = new List<Card>();
            for (int i = 0; i < _SidetoCompare.m_LEqtGroupElt.Count; i++)
            {
                if (!lBoolToCompare[i])
                {
                    lcard.Add(_SidetoCompare.m_LEqtGroupElt[i].m_Value);
                }
            }
            return lcard;
        }
    }
}
