/*
 * Turns a card that sits inside a product and also turns a second member of that product, or adds
 * a -1 when no partner fits. CanExecute accepts only children of a CardGroupMult and caches that
 * parent in m_mcgm. FindTargetToNegate and ExecuteClic read that cache, so CanExecute must run for
 * the same card first. ExecuteClic turns the partner found by FindTargetToNegate, turning every
 * term when the partner is a bracketed sum. It then queues the clicked card's own turn with input
 * blocking and a board refresh.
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
public class RlRuleTurnInMult : RlRuleBase
{
    /// <summary>
    /// Product group holding the card that CanExecute last accepted.
    /// </summary>
    private CardGroupMult m_mcgm;




    public override bool        CanExecute(MouseController.Evt _Evt, Card _Card)
    {
        if (_Card == null)
        {
            return false;
        }

        // Empty bubbles and bracket bubbles themselves are not turned here.
        if (LevelFunc.IsCardEmptyBubble(_Card) ||
            LevelFunc.IsCardBubbleBracket(_Card))
        {
            return false;
        }

        // Just allow non fixed card to be turn
        Card Parent = _Card.parent;
        if (Parent != null)
        {
            if (Parent is CardGroupMult)
            {
                m_mcgm = (CardGroupMult)Parent;
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Picks the sibling element to flip along with _Card, or returns null. For a ±1 number it
    /// looks only at string cards: first any non-recto one, then any positive one, otherwise null.
    /// For any other card it takes the first non-recto sibling, then falls back to the first
    /// element whose number value is 1. E.g. in 1 × x with x non-recto, clicking the 1 returns x's
    /// element.
    /// </summary>
    public CardGroup.EqtGroupElt    FindTargetToNegate(Card _Card)
    {
        CardGroup.EqtGroupElt CgmeTarget = null;

        // When negate a 1 or -1 thing particular can occurs
        if (  _Card is CardElementNumber &&
            (Mathf.Abs(((CardElementNumber) _Card).m_Value) == 1f))
        {
            // search first for the other string of same sign, then opposit sign :
            // - 23 + x -> +23 - x
            for (int i=0; i<m_mcgm.m_LEqtGroupElt.Count; i++)
            {
                if (m_mcgm.m_LEqtGroupElt[i].m_Value == _Card)
                {
                    continue;
                }

                if (m_mcgm.m_LEqtGroupElt[i].m_Value is CardElementString &&
                m_mcgm.m_LEqtGroupElt[i].m_Value.m_IsRecto == false
                    )
                {
                    return m_mcgm.m_LEqtGroupElt[i];
                }
            }
            // search now for the opposit sign
            for (int i=0; i<m_mcgm.m_LEqtGroupElt.Count; i++)
            {
                if (m_mcgm.m_LEqtGroupElt[i].m_Value == _Card)
                {
                    continue;
                }

                if (m_mcgm.m_LEqtGroupElt[i].m_Value is CardElementString &&
                    m_mcgm.m_LEqtGroupElt[i].m_Positiv == true
                    )
                {
                    return m_mcgm.m_LEqtGroupElt[i];
                }
            }
            return null;
        }

        foreach (CardGroup.EqtGroupElt cgme in m_mcgm.m_LEqtGroupElt)
        {
            if (cgme.m_Value == _Card)
            {
                continue;
            }

            if (!cgme.m_Value.m_IsRecto)
            {
                // search for a non recto number
                // if two one, we get difference of sign
                // - 23 + x -> +23 - x
                CgmeTarget = cgme;
                break;
            }
        }

        if ((CgmeTarget == null) && (_Card is CardElementNumber))
        {
            // no way to turn the number : other number is 1 or another card, so we can change the sign instead
            if ((((CardElementNumber) _Card).m_Value == 1) ||
                (((CardElementNumber) _Card).m_Value ==-1))
            {
                // search for the nearest number
                foreach (CardGroup.EqtGroupElt cgme in m_mcgm.m_LEqtGroupElt)
                {
                    if (cgme.m_Value == _Card)
                    {
                        continue;
                    }

                    CgmeTarget = cgme;
                    break;
                }
            }
        }

        if (CgmeTarget == null)
        {
            // this make (1 ×-1) ×2 to (1×2) ×-1
            // when else all groups ×(+1) are stucked
            foreach (CardGroup.EqtGroupElt cgme in m_mcgm.m_LEqtGroupElt)
            {
                if (cgme.m_Value is CardElementNumber &&
                    ((CardElementNumber) cgme.m_Value).m_Value == 1)
                {
                    CgmeTarget = cgme;
                    break;
                }
            }
        }

        return CgmeTarget;
    }

    /// <summary>
    /// Adds a turn for every leaf of a sum, descending into nested sums and products, so all terms
    /// flip together in ap.
    /// </summary>
    private void TurnGroupAdd(CardGroupAdd mcga, ref ActionParallel ap)
    {
        foreach(CardGroup.EqtGroupElt eqtgroupelt in mcga.m_LEqtGroupElt)
        {
            CardGroupMult mcgm = eqtgroupelt.m_Value as CardGroupMult;
            if (mcgm != null)
            {
                TurnGroupMult(mcgm, ref ap);
                continue;
            }
            CardGroupAdd sub_mcga = eqtgroupelt.m_Value as CardGroupAdd;
            if (sub_mcga != null)
            {
                TurnGroupAdd(sub_mcga, ref ap);
                continue;
            }

            ActionCardTurn ActionCardTurn = new ActionCardTurn(eqtgroupelt.m_Value, 0.5f);
            ap.AddAction(ActionCardTurn);
        }
    }

    /// <summary>
    /// Adds a turn for a single leaf only. The loop returns on its first element, recursing when
    /// that element is a group. E.g. for 2 × 3 only the 2 is turned.
    /// </summary>
    private void TurnGroupMult(CardGroupMult mcgm, ref ActionParallel ap)
    {
        foreach(CardGroup.EqtGroupElt eqtgroupelt in mcgm.m_LEqtGroupElt)
        {
            CardGroupAdd mcga = eqtgroupelt.m_Value as CardGroupAdd;
            if (mcga != null)
            {
                TurnGroupAdd(mcga, ref ap);
                return;
            }

            CardGroupMult sub_mcgm = eqtgroupelt.m_Value as CardGroupMult;
            if (sub_mcgm != null)
            {
                TurnGroupMult(sub_mcgm, ref ap);
                return;
            }

            ActionCardTurn ActionCardTurn = new ActionCardTurn(eqtgroupelt.m_Value, 0.5f);
            ap.AddAction(ActionCardTurn);
            return;
        }
    }

    public override void        ExecuteClic(MouseController.Evt _Evt, Card _Card)
    {

        LevelController.AddAMove();

        StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInMult"));


        // -1 is the smarter way to negate, we first search for possible 1 in the group
        // the group should be reduced at its min expression before (in tutorial)
        CardGroup.EqtGroupElt Target = FindTargetToNegate(_Card);
        if (Target != null)
        {
            // A bracketed-sum partner has all of its terms turned in parallel instead of the
            // bracket card.
            if (LevelFunc.IsCardBubbleBracket(Target.m_Value))
            {
                CardGroupAdd mcga = Target.m_Value as CardGroupAdd;
                ActionParallel ap = new ActionParallel();
                TurnGroupAdd(mcga, ref ap);

                StartAction(ap);
            }
            else
            {
            StartAction(new ActionCardTurn(Target.m_Value, 0.5f));
            }
        }
        else
        {
            // only one occurence : egenrate a -1
            CardElementNumber cen = new CardElementNumber(-1, RlRuleMgr.GetPreferedCardType());


            // With no partner, a positive-flagged -1 goes to the front of the product.
            m_mcgm.m_LEqtGroupElt.Insert(0, new CardGroup.EqtGroupElt(true, cen));
            cen.parent = m_mcgm;

            // freeze the target position, while growing the group at its left
            m_mcgm.m_WL2.x -= AppStatusManager.CardSize * m_mcgm.m_ZG2.x;
        }

        ActionSerie Action = new ActionSerie();


        // The clicked card, or every term of it when it is a bracketed sum, is turned at the head
        // of the series.
        if (LevelFunc.IsCardBubbleBracket(_Card))
        {
            CardGroupAdd mcga = _Card as CardGroupAdd;
            ActionParallel ap = new ActionParallel();
            TurnGroupAdd(mcga, ref ap);

            Action.AddAction(ap);
        }
        else
        {
            Action.AddAction(new ActionCardTurn(_Card, 0.5f));
        }


        ActionBlockInput abu = new ActionBlockInput(m_Name);
        Action.AddAction(abu);


        ActionRefreshBoard arb = new ActionRefreshBoard();
        Action.AddAction(arb);

        StartAction(Action);
    }


}
}
