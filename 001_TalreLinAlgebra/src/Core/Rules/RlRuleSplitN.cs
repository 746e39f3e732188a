/*
 * Splits a positive whole-number card on click into two factors: the smallest factor from a fixed
 * table of primes, and the quotient. CanExecute rejects cards in the deck, non-numbers, values at
 * or below zero and values with no factor found. ExecuteClic then rebuilds the card as a product,
 * either inside its existing multiplication group or in a new one, and queues the animation and
 * sound.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Rules {
public class RlRuleSplitN : RlRuleBase
{
    /// <summary>
    /// Only these primes are tried, so a value such as 13 gets no split.
    /// </summary>
    private int[] m_APrimaryNumber = {2,3,5,7,11};

    /// <summary>
    /// Returns the first table prime that divides N. It returns -1 for 0, when N equals a table
    /// prime before any divisor is met, or when none divides. E.g. 12 gives 2, 15 gives 3, and 7
    /// and 1 give -1.
    /// </summary>
    public int  FindFirstFactor(int N)
    {

        if (N == 0)
        {
            return -1;
        }

        // find first : lower than sqrt(N) or itself for the last
        for(int i=0; i<m_APrimaryNumber.Length; i++)
        {
            int NDiv = m_APrimaryNumber[i];
            if (N == NDiv)
            {
                break;
            }
            if ((N % NDiv) == 0)
            {
                return NDiv;
            }
        }

        // is a prime number
        return -1;
    }

    public override bool    CanExecute(MouseController.Evt _Evt, Card _Card)
    {
        if (_Card == null)
        {
            return false;
        }


        if (LevelFunc.CardIsOnDeck(_Card))
        {
            return false;
        }


        if (_Card is CardElementNumber)
        {
            CardElementNumber cen = (CardElementNumber) _Card;

            if (cen.m_Value <= 0)
            {
                // value zero can be split indefinetely
                // value negative would not make any interest due to ten+.ten- bar rule.
                return false;
            }


            // check if we have something to split
            if (FindFirstFactor(Mathf.RoundToInt(cen.m_Value)) == -1)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    public override void    ExecuteClic(MouseController.Evt _Evt, Card _Card)
                            {
        if (!CanExecute(_Evt, _Card))
        {
            return;
        }

        // double check, (CanExecute does not have the same test than TestAny (deck))
        int NAll = Mathf.RoundToInt(((CardElementNumber)_Card).m_Value);
        int NDiv = FindFirstFactor(NAll);
        // E.g. 12 gives NDiv 2 and NRem 6, so the card becomes 2 × 6.
        int NRem = NAll / NDiv;



        LevelController.AddAMove();

        CardElementNumber Cdiv = new CardElementNumber(NDiv, RlRuleMgr.GetPreferedCardType());
        CardElementNumber Crem = new CardElementNumber(NRem, RlRuleMgr.GetPreferedCardType());

        CardGroupMult cgm = _Card.parent as CardGroupMult;
        if (cgm != null)
        {
            // not just a card but a member of a group
            int position = cgm.FindPositionOfCardInGroup(_Card);

            // The new divisor keeps the sign flag of the element being split.
            bool Positiv = cgm.m_LEqtGroupElt[position].m_Positiv == true;

            // The card's slot now holds the quotient, and the divisor is inserted at the same
            // index just before it.
            cgm.ReplaceChild(_Card, Crem);

            cgm.m_LEqtGroupElt.Insert(position, new CardGroup.EqtGroupElt(Positiv, Cdiv));

            // Set here because the divisor entered m_LEqtGroupElt by direct insertion.
            Cdiv.parent = cgm;
        }
        else
        {
            // A card outside any product becomes a new product at its local position and depth.
            CardGroupMult cgmNew = new CardGroupMult();

            cgmNew.m_WL2 = _Card.m_WL2;
            cgmNew.m_ZL2 = _Card.m_ZL2;

            cgmNew.Add(Cdiv);
            cgmNew.Add(Crem);

            _Card.parent.ReplaceChild(_Card, cgmNew);
        }

        // animation
        ActionSerie Action = new ActionSerie();
        // Only the quotient gets the appear-from-right animation; input blocking and a board
        // refresh are queued after it in the series.
        ActionAnimAppears1.Direction Dir = ActionAnimAppears1.Direction.Right;
        ActionAnimAppears1 aca;

        aca = new ActionAnimAppears1(Crem, Dir, 0.25f, false, true);
        Action.AddAction(aca);


        ActionBlockInput abi = new ActionBlockInput(m_Name);
        Action.AddAction(abi);

        ActionRefreshBoard arb = new ActionRefreshBoard();
        Action.AddAction(arb);


        StartAction(Action);



        StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_Kill1"));
    }
}
}
