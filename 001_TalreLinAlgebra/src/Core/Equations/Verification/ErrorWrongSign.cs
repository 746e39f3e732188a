/*
 * Recognises a player equation that differs from the source by exactly one sign. When only one
 * side is wrong, CheckError needs both versions of that side to hold the same number of terms,
 * then flags player terms whose match has the opposite sign. When both sides are wrong, the
 * CardLine overload compares each source side with the opposite player side. There, a moved term
 * is expected to flip its sign, and flags are kept only for terms that GetMissingCards shows left
 * their side. CheckError succeeds only when exactly one card is flagged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations.Verification
{
    public class ErrorWrongSign : CommonErrorBase
    {
        public CardLine m_EquationSource;
        public CardLine m_PlayerEquation;

        public Card m_WrongSide;
        public Card m_RightSide;
        public List<Card> m_LCardWrongSign;
        public ErrorWrongSign()
        {
            m_LCardWrongSign = new List<Card>();
        }

        public override void GetErrorResult(ref List<Rect> _LRect, ref List<Rect> _LRectHist)
        {
            foreach (Card cardTemp in m_LCardWrongSign)
            {
                _LRect.Add(cardTemp.GetVisibleCardRect());
            }
        }

        public override bool CheckError(CardLine _eqt, CardLine _PlayerEqt)
        {
            m_EquationSource = _eqt;
            m_PlayerEquation = _PlayerEqt;

            VerificationManager.SideResult result = VerificationManager.CompareSides(_eqt, _PlayerEqt);
            if (result == VerificationManager.SideResult.LeftIsWrong)
            {
                // A different term count means a term was added or dropped, not just that a sign
                // changed.
                if (((CardGroupAdd)m_EquationSource.m_LeftSide).m_LEqtGroupElt.Count != ((CardGroupAdd)m_PlayerEquation.m_LeftSide).m_LEqtGroupElt.Count)
                    return false;
                m_LCardWrongSign = CompareSign(m_EquationSource.m_LeftSide as CardGroupAdd, m_PlayerEquation.m_LeftSide as CardGroupAdd, true);
                if (m_LCardWrongSign.Count > 1 )
                    return false;
            }
            else if (result == VerificationManager.SideResult.RightIsWrong)
            {
                if (((CardGroupAdd)m_EquationSource.m_RightSide).m_LEqtGroupElt.Count != ((CardGroupAdd)m_PlayerEquation.m_RightSide).m_LEqtGroupElt.Count)
                    return false;
                // This branch has no early exit on several flags, but the shared count check below
                // rejects them.
                m_LCardWrongSign = CompareSign(m_EquationSource.m_RightSide as CardGroupAdd, m_PlayerEquation.m_RightSide as CardGroupAdd, true);
            }
            else if (result == VerificationManager.SideResult.BothWrong)
            {
                // Term counts are not compared here, because terms may have moved between sides.
                m_LCardWrongSign = CompareSign(_eqt,_PlayerEqt);
            }
            // For results other than the three above the list is not reassigned, so it keeps what
            // the constructor or the previous call left in it.
            if (m_LCardWrongSign.Count == 0)
                return false;
            if (m_LCardWrongSign.Count > 1)
                return false;
            if (VerificationManager.m_ShowDebugInfo)
                Debug.Log("CardWrongSign");
            return true;
            
        }

        /// <summary>
        /// Pairs each player term with a free source term of equal absolute value. On the same side
        /// an Equal term is a match and an OppositeSign term is flagged. Across the equals sign the
        /// roles swap, because moving a term should flip its sign. Example on one side: source x +
        /// 3, player x - 3. Here x matches x, then -3 meets 3 as OppositeSign and is flagged,
        /// giving [-3].
        /// </summary>
        public List<Card> CompareSign(CardGroupAdd _SideSource, CardGroupAdd _SidetoCompare, bool _SameSide)
        {
            bool[] lBoolSource = new bool[_SideSource.m_LEqtGroupElt.Count];
            bool[] lBoolToCompare = new bool[_SidetoCompare.m_LEqtGroupElt.Count];
            List<Card> lErrorCard = new List<Card>();
            for (int i = 0; i < _SidetoCompare.m_LEqtGroupElt.Count; i++)
            {
                for (int j = 0; j < _SideSource.m_LEqtGroupElt.Count; j++)
                {
                    if (!lBoolSource[j])
                    {
                        // test si le card sont identique
                        if (_SidetoCompare.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_SideSource.m_LEqtGroupElt[j].m_Value) == Card.ComparedAbsoluteValue.Equal)
                        {
                            // card identique dans le meme cote
                            if (_SameSide)
                            {
                                lBoolSource[j] = true;
                                lBoolToCompare[i] = true;
                                break;
                            }
                            // card identique dans des cote differents
                            else
                            {
                                lErrorCard.Add(_SidetoCompare.m_LEqtGroupElt[i].m_Value);
                            }
                        }
                        // test si les card on des case differente
                        else if (_SidetoCompare.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_SideSource.m_LEqtGroupElt[j].m_Value) == Card.ComparedAbsoluteValue.OppositeSign)
                        {
                            // card dans le meme cote mais char different : erreur
                            if(_SameSide)
                            {
                                // Flagging neither breaks nor marks the source term as used, so
                                // the search goes on. A player card can therefore be added once
                                // per clashing source term, and it can still match a later one.
                                lErrorCard.Add(_SidetoCompare.m_LEqtGroupElt[i].m_Value);
                            }
                            // card dans des cote different et char different : juste
                            else
                            {
                                lBoolSource[j] = true;
                                lBoolToCompare[i] = true;
                                break;
                            }

                        }
                    }
                }
            }
           return lErrorCard;
        }

        /// <summary>
        /// Example: source 2x + 3 = 7, player 2x = 7 + 3. The player's right-side 3 is Equal to the
        /// source's left-side 3, so it is flagged. GetMissingCards on the left sides returns [3],
        /// which matches, so the flag is kept. The second pass finds nothing, and the result is
        /// [3].
        /// </summary>
        public List<Card>CompareSign(CardLine _EqtSource, CardLine _EqtPlayer)
        {
            List<Card> lErrorCardSameSide = new List<Card>();
            List<Card> lErrorCardDifferentSide = new List<Card>();
            CardGroupAdd LeftSideSource = _EqtSource.m_LeftSide as CardGroupAdd;
            CardGroupAdd RightSideSource = _EqtSource.m_RightSide as CardGroupAdd;
            CardGroupAdd LeftSidePlayer = _EqtPlayer.m_LeftSide as CardGroupAdd;
            CardGroupAdd RightSidePlayer = _EqtPlayer.m_RightSide as CardGroupAdd;

            // Compare les card qui semble avoir changer de cote
            lErrorCardSameSide.AddRange(CompareSign(LeftSideSource, RightSidePlayer, false));
            // Collects flags to discard, meaning those equal to no term missing from the player's
            // version of that source side.
            List<Card> LTrueChange = new List<Card>();
            // verifie les erreur qui judge des erreur de signe sur les card manquante
            // si tel est le cas, il ne peut alors pas y avoir d'erreur de changement de cote sur meme cas
            foreach (Card CardTemp1 in lErrorCardSameSide)
            {
                bool bmisse = false;
                // A fresh instance serves only to call GetMissingCards, which depends on its
                // arguments alone.
                ErrorMissedElement er = new ErrorMissedElement();
                foreach (Card CardTemp2 in er.GetMissingCards(LeftSideSource, LeftSidePlayer))
                {
                    if (CardTemp1.CompareAbsoluteValue(CardTemp2) == Card.ComparedAbsoluteValue.Equal)
                        bmisse = true;
                }
                // A flagged card equal to no dropped left-side term did not leave the left side,
                // so it is marked for removal.
                if(!bmisse)
                    LTrueChange.Add(CardTemp1);

            }
            // on suprime l'erreur sur la mauvaise valeur 
            foreach (Card CardTemp3 in LTrueChange)
            {
                lErrorCardSameSide.Remove(CardTemp3);
            }
            // Cleared so the second pass starts with an empty removal list.
            LTrueChange.Clear();


            // comparaison du second cote
            lErrorCardDifferentSide.AddRange(CompareSign(RightSideSource, LeftSidePlayer, false));

            // Applies the same filter to right-side source terms that the player put on the left,
            // checked against terms missing from the player's right side.
            foreach (Card CardTemp1 in lErrorCardDifferentSide)
            {
                bool bmisse = false;
                ErrorMissedElement er = new ErrorMissedElement();
                foreach (Card CardTemp2 in er.GetMissingCards(RightSideSource, RightSidePlayer))
                {
                    if (CardTemp1.CompareAbsoluteValue(CardTemp2) == Card.ComparedAbsoluteValue.Equal)
                        bmisse = true;
                }
                // When a flag does match a dropped right-side term, every flag kept from the first
                // pass is discarded.
                if (!bmisse)
                    LTrueChange.Add(CardTemp1);
                else
                    lErrorCardSameSide.Clear();

            }
            foreach(Card CardTemp1 in LTrueChange)
            {
                lErrorCardDifferentSide.Remove(CardTemp1);
            }
            // CheckError counts this combined list, and only a single remaining flag makes it
            // succeed.
            lErrorCardSameSide.AddRange(lErrorCardDifferentSide);
            return lErrorCardSameSide;
        }
    }
}
