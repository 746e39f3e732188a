/*
 * Recognises a player equation that dropped exactly one term on the side that CompareSides reports
 * as wrong. CheckError stores both equations and calls GetMissingCards on the source and player
 * versions of that side. GetMissingCards pairs terms of equal absolute value, whatever their sign,
 * uses each source term once and returns the source terms that no player term took. Only a single
 * missing term that is not the string card "0" counts as this error. ErrorWrongSign also calls
 * GetMissingCards on a fresh instance, which works because the method reads only its arguments.
 */
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations.Verification
{
    public class ErrorMissedElement : CommonErrorBase
    {
        public CardLine m_EquationSource;
        public CardLine m_PlayerEquation;

        public Card m_WrongSide;
        public Card m_RightSide;
        /// <summary>
        /// Holds the source cards left unpaired by the last CheckError. It starts empty, so
        /// GetErrorResult adds nothing before a check.
        /// </summary>
        public List<Card> m_LMissingCard;

        public ErrorMissedElement()
        {
            m_LMissingCard = new List<Card>();
        }

        public override void GetErrorResult(ref List<Rect> _LRect, ref List<Rect> _LRectHist)
        {
            foreach(Card cardtemp in m_LMissingCard)
            {
                // Missing cards go into _LRectHist, unlike extra or wrong-sign cards, which go
                // into _LRect.
                _LRectHist.Add(cardtemp.GetVisibleCardRect());
            }
        }

        public override bool CheckError(CardLine _eqt, CardLine _PlayerEqt)
        {
            m_EquationSource = _eqt;
            m_PlayerEquation = _PlayerEqt;

            VerificationManager.SideResult result = VerificationManager.CompareSides(_eqt, _PlayerEqt);
            if (result == VerificationManager.SideResult.LeftIsWrong || result == VerificationManager.SideResult.RightIsWrong)
            {
                if (result == VerificationManager.SideResult.LeftIsWrong)
                    m_LMissingCard = GetMissingCards(m_EquationSource.m_LeftSide as CardGroupAdd, m_PlayerEquation.m_LeftSide as CardGroupAdd);
                else if (result == VerificationManager.SideResult.RightIsWrong)
                    m_LMissingCard = GetMissingCards(m_EquationSource.m_RightSide as CardGroupAdd, m_PlayerEquation.m_RightSide as CardGroupAdd);

                // No missing term means the side differs in some other way. More than one means
                // several changes at once.
                if(m_LMissingCard.Count == 0)
                    return false;
                if (m_LMissingCard.Count > 1)
                    return false;
                else
                {
                    // Dropping a "0" term leaves the sum unchanged, so it is not treated as an
                    // error.
                    if (IsSubclassUtility.IsSubclassOf(m_LMissingCard[0].GetType(), typeof(CardElementString)))
                    {
                        if(((CardElementString)m_LMissingCard[0]).m_StrValue == "0")
                            return false;
                    }
                    if (VerificationManager.m_ShowDebugInfo)
                        Debug.Log("Il manque un element: -> " + m_LMissingCard[0].Print());
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the same pairing as ErrorElementAddition.GetCardEntrop but returns the unused
        /// source terms. Example: source 2x + 3 + 5, player 2x - 3. Here 2x and 3 are paired, so
        /// the result is [5].
        /// </summary>
        public List<Card> GetMissingCards(CardGroupAdd _SideSource, CardGroupAdd _SidetoCompare)
        {
            bool[] lBoolSource = new bool[_SideSource.m_LEqtGroupElt.Count];
            bool[] lBoolToCompare = new bool[_SidetoCompare.m_LEqtGroupElt.Count];
            for (int i = 0; i < _SidetoCompare.m_LEqtGroupElt.Count; i++)
            {
                for (int j = 0; j < _SideSource.m_LEqtGroupElt.Count; j++)
                {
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
            // Results keep the source order and are the source's own card objects, so their
            // rectangles point into the source equation.
            for (int i = 0; i < _SideSource.m_LEqtGroupElt.Count; i++)
            {
                if (!lBoolSource[i])
                {
                    lcard.Add(_SideSource.m_LEqtGroupElt[i].m_Value);
                }
            }
            return lcard;
        }
    }
}
