/*
 * Builds and flattens expression trees of cards. Add and Sub wrap operands in an addition group,
 * and Mult and Div wrap them in a multiplication group. Each element carries a sign flag: true for
 * add or multiply, false for subtract or divide. When the left operand is already a group of the
 * matching kind, a clone of it is extended, so chained calls give one flat list instead of nested
 * groups. SimplifyStructure rewrites a tree bottom-up, collapsing groups that hold a single
 * element. CheckNull turns an empty addition group into a zero number card of the shared static
 * card type.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
public class CardGroupTool
{

  /// <summary>
  /// Card type given to the zero number that CheckNull creates; being static, one setting applies
  /// to every call.
  /// </summary>
  public static CardPrototype.CardType m_CheckNullGiveLetter;

  static public Card Add(Card mgb1,Card mgb2)
  {
	return AddOrSub(mgb1,mgb2, true);
  }
	
  static public Card Sub(Card mgb1,Card mgb2)
  {
	return AddOrSub(mgb1,mgb2, false);
  }
	
  static public Card Mult(Card mgb1,Card mgb2)
  {
	return MultOrDiv(mgb1,mgb2, true);
  }
	
  static public Card Div(Card mgb1,Card mgb2)
  {
	return MultOrDiv(mgb1,mgb2, false);
  }


    protected static Card AddOrSub(Card mgb1, Card mgb2,bool m_IsPositive)
    {
        CardGroupAdd mgbr;
        // Holds when a fresh CardGroupAdd is an instance of mgb1's runtime type; in that branch
        // mgb1's elements are reused through its clone, so a+b then -c yields [+a, +b, -c].
        if (mgb1.GetType().IsInstanceOfType(new CardGroupAdd()))
        {
            mgbr = (CardGroupAdd)mgb1.Clone();
			
        }
        else
        {
			// Otherwise a new group is started with mgb1 as its first, positive element.
			mgbr = new CardGroupAdd();
            CardGroup.EqtGroupElt eep = new CardGroup.EqtGroupElt();
            eep.m_Positiv = true;
            eep.m_Value = mgb1.Clone();
            mgbr.m_LEqtGroupElt.Add(eep);
        }
        // Both operands are cloned, so the inputs are left untouched; Sub(a, b) with a plain a
        // gives the group [+a, -b].
        CardGroup.EqtGroupElt ees = new CardGroup.EqtGroupElt();
        ees.m_Positiv = m_IsPositive;
        ees.m_Value = mgb2.Clone();
        mgbr.m_LEqtGroupElt.Add(ees);

        return mgbr;
    }

    public static Card MultOrDiv(Card mgb1, Card mgb2, bool m_IsPositive)
    {
        CardGroupMult mgbr;

        // Same flattening rule as AddOrSub, but for multiplication groups, where a false sign flag
        // marks a divisor.
        if (mgb1.GetType().IsInstanceOfType(new CardGroupMult()))
        {
            mgbr = (CardGroupMult)mgb1.Clone();
        }
        else
        {
			mgbr = new CardGroupMult();
            CardGroup.EqtGroupElt eep = new CardGroup.EqtGroupElt();
            eep.m_Positiv = true;
            eep.m_Value = mgb1.Clone();
            mgbr.m_LEqtGroupElt.Add(eep);
        }
        CardGroup.EqtGroupElt ees = new CardGroup.EqtGroupElt();
        ees.m_Positiv = m_IsPositive;
        ees.m_Value = mgb2.Clone();
        mgbr.m_LEqtGroupElt.Add(ees);

        return mgbr;
    }


  protected static Card SimplifyStructure_OneLevel(Card meb)
  {
	if(IsCardGroup(meb))
	{
	  CardGroup mcg=(CardGroup)meb;
	  // Only single-element groups collapse; a positive element simply replaces its group.
	  if(mcg.m_LEqtGroupElt.Count==1)
	  {
		if(mcg.m_LEqtGroupElt[0].m_Positiv)
		{
		  return mcg.m_LEqtGroupElt[0].m_Value;
		}
		else if((meb as CardGroupAdd)!=null)
		{
		  if(mcg.m_LEqtGroupElt[0].m_Value is CardElementNumber)
		  {
			// The negated number is also written back into the group before being returned.
			mcg.m_LEqtGroupElt[0].m_Value=mcg.m_LEqtGroupElt[0].m_Value.Negate();
			return mcg.m_LEqtGroupElt[0].m_Value;
		  }
		}
	  }
	}
	return meb;
  }


  static bool IsCardGroup(Card mcb)	
  {
	return TalreLin.Algebra.Utilities.IsSubclassUtility.IsSubclassOf(mcb.GetType(), typeof(CardGroup));
  }


  static public Card SimplifyStructure(Card meb)
  {
	if(IsCardGroup(meb))
	{
	  // Children are simplified first and written back in place, so the tree passed in is modified
	  // and the one-level collapse sees already simplified children.
	  foreach(CardGroup.EqtGroupElt iegpe in ((CardGroup)meb).m_LEqtGroupElt)
	  {
		iegpe.m_Value=SimplifyStructure(iegpe.m_Value);
	  }

	  return SimplifyStructure_OneLevel(meb);
	}
	else
	{
	  return meb;
	}
  }

    static public Card CheckNull(Card meeb)
    {
        // Only an empty addition group is replaced, by a new number 0; any other card, including
        // an empty multiplication group, is returned as is.
        if (meeb is CardGroupAdd && ((CardGroupAdd)meeb).m_LEqtGroupElt.Count == 0)
        {
            return new CardElementNumber(0.0f, Equations.CardGroupTool.m_CheckNullGiveLetter);
        }
        return meeb;
    }
}//end CardGroupTool
}
