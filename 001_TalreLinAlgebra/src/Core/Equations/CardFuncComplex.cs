/*
 * Finds where the cards of a complex element's group occur inside a card tree.
 * FindCpxCard_recursiv visits the given group and every nested group. At each one, FindCpxCard_L0
 * compares like with like: an Add group with an Add group, a Mult group with a Mult group.
 * FindInGroup then counts the separate occurrences, calling FindInGroup_LL repeatedly with one
 * shared LFound list so that no group element is matched twice. Each match appends its matched
 * cards to LLCard and an inversion flag to LInvertMult, and both lists are only ever added to.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardFuncComplex
    {
        /// <summary>
        /// Each element of _src must claim a distinct, not yet claimed element of _grp with an
        /// identical value. With _SameSign true the signs must be equal; with _SameSign false they
        /// must differ. Matching is first-fit in _grp order. Elements claimed before a failure stay
        /// marked in LFound even when false is returned. On success the claimed _grp cards are
        /// appended to LLCard in _src order, and the inversion flag is appended to LInvertMult.
        /// </summary>
        public static bool FindInGroup_LL(ref List<List<Card>> LLCard, ref List<bool> LInvertMult, ref List<bool> LFound, CardGroup _grp, CardGroup _src, bool _SameSign)
        {
            List<Card> Lsrc = new List<Card>();


            foreach (CardGroup.EqtGroupElt fmpgeSrc in _src.m_LEqtGroupElt)
            {
                bool found = false;

                for (int iMcb2 = 0; iMcb2 < _grp.m_LEqtGroupElt.Count; iMcb2++)
                {
                    if (!LFound[iMcb2])
                    {

                        CardGroup.EqtGroupElt fmpgeGrp = _grp.m_LEqtGroupElt[iMcb2];


                        if ( (fmpgeSrc.m_Positiv == fmpgeGrp.m_Positiv) == _SameSign )
                            if (fmpgeSrc.m_Value.IsIdentic(fmpgeGrp.m_Value))
                            {
                                LFound[iMcb2] = true;
                                Lsrc.Add(fmpgeGrp.m_Value);
                                found = true;
                                break;
                            }
                    }
                }
                //not found
                if (!found)
                    return false;
            }
            
            //all the cards have been found

            LLCard.Add(Lsrc);
            // A match made with opposite signs is recorded as inverted.
            LInvertMult.Add(!_SameSign);
         
            return true;
        }

        //return the number of time card _src where found
        public static int FindInGroup(ref List<List<Card> > LLCard, ref List<bool> LInvertMult, CardGroup _grp, CardGroup _src)
        {
            // LFound has one flag per _grp element and survives across every FindInGroup_LL call
            // below, so each element is consumed by at most one match.
            List<bool> LFound = new List<bool>();
            for (int iMcb = 0; iMcb < _grp.m_LEqtGroupElt.Count; iMcb++)
                LFound.Add(false);

            bool fnd = true;
            
            int nbFound = 0;
            // Example: _grp = a+b+a+b and _src = a+b. The first pass claims indices 0 and 1 and
            // the second claims 2 and 3. The third pass fails, so the method returns 2.
            while (fnd)
            {
                fnd = FindInGroup_LL(ref LLCard, ref LInvertMult, ref LFound, _grp, _src, true);
                if (fnd) 
                    nbFound++;

                // Only multiplication groups also look for opposite-sign matches, and each pass
                // tries both sign modes. The loop continues while either mode still finds a match.
                if (_grp is CardGroupMult)
                {
                    bool fndInv = FindInGroup_LL(ref LLCard, ref LInvertMult, ref LFound, _grp, _src, false);
                    if (fndInv)
                        nbFound++;
                    fnd = fnd || fndInv;
                }

            }
            return nbFound;
            
        }


        //find card , create the corresponding group
        private static void FindCpxCard_L0(ref List<List<Card>> LLCard, ref List<bool> LInvertMult, CardGroup _mcgb, CardElementComplex _src)
        {

            // Only a complex element whose value is a group can be searched for. Any other value
            // leaves the lists untouched.
            CardGroup mcgbSrc = _src.m_CardValue as CardGroup;
            if (mcgbSrc == null)
                return;

            // An Add source is only compared when _mcgb is also an Add group. The count returned
            // by FindInGroup is dropped, because the results are carried in LLCard and
            // LInvertMult.
            if (mcgbSrc is CardGroupAdd)
            {
                CardGroupAdd mcgaSrc = _mcgb as CardGroupAdd;
                if (mcgaSrc == null)
                    return;
                else
                    FindInGroup(ref LLCard, ref LInvertMult, mcgaSrc, mcgbSrc);
            }

            if (mcgbSrc is CardGroupMult)
            {
                CardGroupMult mcgmSrc = _mcgb as CardGroupMult;
                if (mcgmSrc == null)
                    return;
                else
                    FindInGroup(ref LLCard, ref LInvertMult, mcgmSrc, mcgbSrc);
            }
        }

        /// <summary>
        /// The search is depth-first and pre-order: the current group first, then each child group
        /// in list order. All levels append to the same two lists, but each level starts with a
        /// fresh LFound.
        /// </summary>
        public static void FindCpxCard_recursiv(ref List<List<Card>> LLCard, ref List<bool> LInvertMult, CardGroup _mcgb, CardElementComplex _src)
        {
            FindCpxCard_L0(ref LLCard, ref LInvertMult, _mcgb, _src);

            for (int iMCB = 0; iMCB < _mcgb.m_LEqtGroupElt.Count; iMCB++)
            {
                CardGroup mcgbChild = _mcgb.m_LEqtGroupElt[iMCB].m_Value as CardGroup;
                if (mcgbChild != null)
                {
                    FindCpxCard_recursiv(ref LLCard, ref LInvertMult, mcgbChild, _src);
                }
            }

        }
    }
}
