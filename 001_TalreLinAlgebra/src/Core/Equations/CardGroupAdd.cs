/*
 * Represents a sum as a list of signed terms, where each EqtGroupElt pairs a child Card with an
 * m_Positiv flag, and provides drawing, layout, comparison and simplification for it. DrawCard
 * first prepares a bracket in ComputeBubbleBracket, lets the base class draw, then draws that
 * bracket and the plus or minus textures between neighbouring terms at the places ComputeLocal
 * laid them out. CompareAbsoluteValue chooses a path by the other card's type; for two sums it
 * matches terms in both directions. The simplification and rewrite methods change m_LEqtGroupElt
 * in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Equations
{
    // Card function. A CardGroupAdd is a +/- list of Card.
    public class CardGroupAdd : CardGroup
    {
        public static string m_AddSign = " + ";
        public static string m_SubSign = " - ";

        /// <summary>
        /// Created lazily by ComputeBubbleBracket, and only while the group cannot be simplified;
        /// HasBracket reports whether one exists yet.
        /// </summary>
        public CardFuncBracket.Bracket m_Bracket = null;
        /// <summary>
        /// Scale given to every child in ComputeLocal; it also multiplies the borders, so 0.9 draws
        /// children and gaps at 90 percent.
        /// </summary>
        public float m_ZoomChildren = 0.9f;
        /// <summary>
        /// Unscaled padding put before the first child, between children, and above and below the
        /// tallest child.
        /// </summary>
        public float m_Border = 40;
        /// <summary>
        /// Copied onto the bracket on each ComputeBubbleBracket; drag clones set it through
        /// FreezeBubbleAnimRecursive.
        /// </summary>
        public bool m_FreezeBubbleAnim = false;

        /// <summary>
        /// Group a drag copy was made from; set by CloneToCardDrag and cleared by
        /// CloneFromCardDrag.
        /// </summary>
        public CardGroupAdd m_SrcMcga = null;

        public CardGroupAdd()
            : base()
        {
        }

        public bool BubbleBracketHasArmorConfig()
        {
            // Armored only when the sum sits directly inside a product and holds at least two
            // terms, so a*(x+y) qualifies but a*(x) does not.
            return parent != null && parent is CardGroupMult && m_LEqtGroupElt.Count > 1;
        }

        /// <summary>
        /// Runs on each draw of a shown card: makes the bracket on first use, then pushes the
        /// freeze flag, the global rect, the colour and the armored state into it and registers it
        /// with the shared CardFuncBracket instance. When the group can be simplified it returns at
        /// once, so m_Bracket stays as it was.
        /// </summary>
        void ComputeBubbleBracket()
        {
            if (m_CanSimplify)
                return;

            bool armoredConfig = BubbleBracketHasArmorConfig();
            if (m_Bracket == null && !m_CanSimplify)
            {
                m_Bracket = new CardFuncBracket.Bracket(this);
                m_Bracket.SetArmoredStyle(armoredConfig);
            }
            m_Bracket.m_FreezeBubbleAnim = m_FreezeBubbleAnim;

            // Tells DrawCard to draw the bracket after the base drawing.
            m_Bracket.m_DoUpdateDisplay = true;

            CardFuncBracket mainCardFunction = CardFuncBracket.GetInstance();
            mainCardFunction.CheckAddBracket(m_Bracket);

            // Color extend
            Color color = m_Color;

            // Change color when card icon not visible.
            if (!m_ShowCard)
            {
                color.a = 0f;
            }

            m_Bracket.SetParams(m_WG2, color);
            // Fading starts from the current armored flag; the style is then brought in line in
            // case the group moved into or out of a product after the bracket was made.
            mainCardFunction.StartTextureFading(m_Bracket, armoredConfig, false);

            if (m_Bracket.IsArmored() != armoredConfig)
            {
                m_Bracket.SetArmoredStyle(armoredConfig);
            }
        }

        /// <summary>
        /// Builds a new group with copied graphic info and a clone of each element in order, and
        /// points each cloned value's parent at the new group. The bracket, freeze flag and source
        /// link are not carried over, so the clone starts with no bracket.
        /// </summary>
        public override Card Clone()
        {
            CardGroupAdd mcga = new CardGroupAdd();
            mcga.CopyGraphicInfo(this);

            {
                for (int i = 0, c = m_LEqtGroupElt.Count; i < c; i++)
                {
                    EqtGroupElt e = m_LEqtGroupElt[i].Clone();
                    e.m_Value.parent = mcga;
                    mcga.m_LEqtGroupElt.Add(e);
                }
            }

            return mcga;
        }

        protected override void FreezeBubbleAnimRecursive(bool _DoFreeze)
        {
            m_FreezeBubbleAnim = _DoFreeze;
            base.FreezeBubbleAnimRecursive(_DoFreeze);
        }

        public override Card CloneToCardDrag()
        {
            // The drag copy gets a new bracket forced armored if the source's was armored or
            // forced, so it keeps that look while detached from its product; bubble animation is
            // frozen through the copied subtree.
            CardGroupAdd mcga = Clone() as CardGroupAdd;
            if (m_Bracket != null)
            {
                mcga.m_Bracket = new CardFuncBracket.Bracket(mcga);
                mcga.m_Bracket.m_ForceArmoredStyle = m_Bracket.m_ForceArmoredStyle || m_Bracket.IsArmored();
            }
            mcga.m_SrcMcga = this;
            mcga.FreezeBubbleAnimRecursive(true);
            return mcga;
        }
        public override Card CloneFromCardDrag()
        {
            // Reverse of CloneToCardDrag: the forced style is dropped, the animation is unfrozen
            // and the source link is cleared.
            CardGroupAdd mcga = Clone() as CardGroupAdd;
            if (m_Bracket != null)
            {
                mcga.m_Bracket = new CardFuncBracket.Bracket(mcga);
                mcga.m_Bracket.m_ForceArmoredStyle = false;
            }
            mcga.m_SrcMcga = null;
            mcga.FreezeBubbleAnimRecursive(false);
            return mcga;
        }

        public override void Turn()
        {
            // Each child turns itself; the element signs stay as they are.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                elt.m_Value.Turn();
            }
        }

        public bool HasBracket()
        {
            return (m_Bracket != null);
        }

        public override void DrawCardOnly()
        {
            DrawCard();
        }

        public override void DrawCard()
        {
            if (!m_ShowCard)
                return;

            // Bracket state is refreshed before the base drawing, and the signs are drawn last so
            // they sit over the children.
            ComputeBubbleBracket();
            base.DrawCard();

            if (m_Bracket != null && m_Bracket.m_DoUpdateDisplay)
                CardFuncBracket.GetInstance().DrawBracket(m_Bracket);

            DrawAllSign();
        }

        /// <summary>
        /// The sign between terms i and i+1 comes from term i+1's flag and is scaled by that term's
        /// zoom times m_ZoomSignFactor. It is centred in the horizontal gap and on the right term's
        /// vertical middle. For example, with the left term ending at x=100, the right term
        /// starting at 140 and a sign 20 wide, x = (140+100)/2 - 10 = 110.
        /// </summary>
        void DrawOneSign(int i)
        {
            Rect tgRect = new Rect();

            Card left = m_LEqtGroupElt[i].m_Value;
            Card right = m_LEqtGroupElt[i + 1].m_Value;

            Texture2D signTex = CardPrototypeBank.m_TexButtonPlus;
            if (!m_LEqtGroupElt[i + 1].m_Positiv)
                signTex = CardPrototypeBank.m_TexButtonMinus;

            Vector2 zoom = right.m_ZG2 * m_ZoomSignFactor;
            tgRect.width = signTex.width * zoom.x;
            tgRect.height = signTex.height * zoom.y;

            tgRect.x = (right.m_WG2.x + ((left.m_WG2.x + left.m_WG2.width))) / 2f - tgRect.width / 2f;
            tgRect.y = right.m_WG2.y + right.m_WG2.height / 2.0f - tgRect.height / 2f;

            GUI.DrawTexture(Utilities.GUIUtility.AdaptToScreenRect(tgRect, false), signTex);
        }

        public void DrawAllSign()
        {
            // Only the gaps get signs (Count-1 of them), so an empty or one-term sum draws none
            // and the first term's own sign is never drawn. GUI.color is replaced only for a
            // non-black m_SignColor and is restored afterwards, so later GUI drawing keeps its
            // colour.
            Color color_same = GUI.color;

            if (m_SignColor != Color.black)
                GUI.color = m_SignColor;

            for (int i = 0; i < m_LEqtGroupElt.Count - 1; i++)
                DrawOneSign(i);

            if (m_SignColor != Color.black)
                GUI.color = color_same;
        }

        public override bool IsSameValue(Card _src)
        {
            return CompareAbsoluteValue(_src) == ComparedAbsoluteValue.SameSign;
        }

        public override bool IsOppositeValue(Card _src)
        {
            return CompareAbsoluteValue(_src) == ComparedAbsoluteValue.OppositeSign;
        }

        public ComparedAbsoluteValue CompareAbsoluteValue_LL(CardElementString _src)
        {
            // The sum equals a single card only if exactly one term is not a zero number; a second
            // such term gives DifferentValue. The count is raised once when that term's value is
            // the opposite of _src and once when its element is negative. For example, a negative
            // element holding the opposite of _src counts 2 and gives SameSign. A sum of only zero
            // numbers gives SameSign.
            int oppositeSign = 0;
            bool oneValue = false;

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)elt.m_Value).Is0())
                        continue;
                }

                if (oneValue)
                    return ComparedAbsoluteValue.DifferentValue;

                oneValue = true;

                ComparedAbsoluteValue ct = elt.m_Value.CompareAbsoluteValue(_src);

                if (ct == ComparedAbsoluteValue.DifferentValue)
                    return ComparedAbsoluteValue.DifferentValue;
                else if (ct == ComparedAbsoluteValue.OppositeSign)
                    ++oppositeSign;

                if (!elt.m_Positiv)
                    ++oppositeSign;
            }

            if (oppositeSign % 2 == 0)
                return ComparedAbsoluteValue.SameSign;

            return ComparedAbsoluteValue.OppositeSign;
        }

        public ComparedAbsoluteValue CompareAbsoluteValue_LL(CardGroupAdd _src, ComparedAbsoluteValue _SearchSameSign)
        {
            // Marks terms of this group already claimed, so that each term of _src must be matched
            // by a different term here.
            List<bool> lValidate = new List<bool>();
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                lValidate.Add(false);

            bool GotToIt = false;
            // Greedy matching from one side: each non-zero term of _src takes the first unclaimed
            // term here that fits, and any unmatched term returns DifferentValue. Terms left
            // unclaimed here do not fail, which is why CompareAbsoluteValue also runs the call the
            // other way.
            foreach (EqtGroupElt s in _src.m_LEqtGroupElt)
            {
                if (s.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)s.m_Value).Is0())
                        continue;
                }

                GotToIt = false;
                for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                {
                    if (lValidate[i])
                        continue;

                    EqtGroupElt d = m_LEqtGroupElt[i];

                    ComparedAbsoluteValue ct = s.m_Value.CompareAbsoluteValue(d.m_Value);
                    if (ct == ComparedAbsoluteValue.DifferentValue)
                        continue;

                    if (_SearchSameSign == ComparedAbsoluteValue.SameSign)
                    {
                        // The value relation and the element signs combine. Same values with equal
                        // flags, or opposite values with different flags, make an equal term; the
                        // other two pairings make an opposite term. SameSign mode accepts only
                        // equal terms and the other mode only opposite ones.
                        if ((ct != ComparedAbsoluteValue.OppositeSign || s.m_Positiv == d.m_Positiv)
                          && (ct != ComparedAbsoluteValue.SameSign || s.m_Positiv != d.m_Positiv))
                            continue;

                        GotToIt = true;
                        lValidate[i] = true;
                        break;
                    }
                    else if ((ct == ComparedAbsoluteValue.OppositeSign && s.m_Positiv == d.m_Positiv)
                           || (ct == ComparedAbsoluteValue.SameSign && s.m_Positiv != d.m_Positiv))
                    {
                        GotToIt = true;
                        lValidate[i] = true;
                        break;
                    }
                }

                if (!GotToIt)
                    return ComparedAbsoluteValue.DifferentValue;
            }
            return _SearchSameSign;
        }

        public override ComparedAbsoluteValue CompareAbsoluteValue(Card _src)
        {
            if (_src is CardElementString || _src is CardElementNumber)
                return CompareAbsoluteValue_LL((CardElementString)_src);

            // A complex card is compared through the card value it wraps.
            if (_src is CardElementComplex)
                return CompareAbsoluteValue(((CardElementComplex)_src).m_CardValue);

            if (!(_src is CardGroupAdd))
                return ComparedAbsoluteValue.DifferentValue;

            CardGroupAdd mc = (CardGroupAdd)_src;
            // Both directions must succeed in the same mode. For example, (a+b) against (b+a)
            // gives SameSign, and (a-b) against (b-a) gives OppositeSign, since each term then
            // pairs with a different flag.
            ComparedAbsoluteValue ct = CompareAbsoluteValue_LL(mc, ComparedAbsoluteValue.SameSign);
            ComparedAbsoluteValue ct2 = mc.CompareAbsoluteValue_LL((CardGroupAdd)this, ComparedAbsoluteValue.SameSign);
            if (ct == ComparedAbsoluteValue.SameSign && ct2 == ComparedAbsoluteValue.SameSign)
                return ComparedAbsoluteValue.SameSign;

            ct = CompareAbsoluteValue_LL(mc, ComparedAbsoluteValue.OppositeSign);
            ct2 = mc.CompareAbsoluteValue_LL((CardGroupAdd)this, ComparedAbsoluteValue.OppositeSign);
            if (ct == ComparedAbsoluteValue.OppositeSign && ct2 == ComparedAbsoluteValue.OppositeSign)
                return ComparedAbsoluteValue.OppositeSign;
            return ComparedAbsoluteValue.DifferentValue;
        }

        public override void ComputeNumbers()
        {
            // Children fold their own constants first, so nested sums are reduced before this
            // level.
            for (int i = m_LEqtGroupElt.Count, j = 0; j < i; ++j)
                m_LEqtGroupElt[j].m_Value.ComputeNumbers();
            ComputeNumbers_NoRecursion();
        }

        public void ComputeNumbers_NoRecursion()
        {
            // Indices of the number terms, gathered in ascending order so removal from the back
            // keeps earlier indices valid.
            List<int> groupIndice = new List<int>();

            float fValue = 0;
            // Only a default: the card type of the last number term seen replaces it, and the
            // value is used only when at least one number is found.
            CardPrototype.CardType currentCardType = CardPrototype.CardType.Pokemon;

            for (int i = m_LEqtGroupElt.Count, j = 0; j < i; ++j)
            {
                EqtGroupElt elt = m_LEqtGroupElt[j];
                if (elt.m_Value is CardElementNumber)
                {
                    currentCardType = ((CardElementNumber)elt.m_Value).m_CardType;
                    groupIndice.Add(j);
                    float val = ((CardElementNumber)elt.m_Value).m_Value;
                    if (!elt.m_Positiv)
                    {
                        val = -val;
                    }
                    // The signed total of the number terms; for example, 3 - 5 + x gives -2.
                    fValue += val;
                }
            }

            // Delete numbers
            for (int j = groupIndice.Count - 1; j >= 0; --j)
                m_LEqtGroupElt.RemoveAt(groupIndice[j]);

            // Insert number
            if (fValue != 0)
            {
                EqtGroupElt elt = new EqtGroupElt();
                elt.m_Value = new CardElementNumber(Math.Abs(fValue), currentCardType);
                elt.m_Positiv = (fValue > 0);
                m_LEqtGroupElt.Add(elt);
            }
        }

        public override Card Negate()
        {
            // Each child is replaced by its own Negate result while the element flags are kept;
            // the same group is returned, changed in place.
            for (int i = m_LEqtGroupElt.Count, j = 0; j < i; ++j)
            {
                EqtGroupElt elt = m_LEqtGroupElt[j];
                elt.m_Value = elt.m_Value.Negate();
            }
            return (this);
        }

        /// <summary>
        /// Finds the first pair of number terms that cancel: equal values with different flags, or
        /// opposite values with the same flags. It drops the later term, sets the earlier one to 0
        /// so AddRemoveZero can remove it, and returns true after a single pair so the caller can
        /// repeat. Returning right after Remove keeps the loop bound i valid. It returns false when
        /// no pair cancels.
        /// </summary>
        public override bool SimplifyOneIdenticNumberInAdd()
        {
            for (int i = m_LEqtGroupElt.Count, j = 0; j < i; ++j)
            {
                EqtGroupElt elt = m_LEqtGroupElt[j];
                for (int k = j + 1; k < i; ++k)
                {
                    EqtGroupElt ing = m_LEqtGroupElt[k];

                    bool condition0 = elt.m_Value is CardElementNumber;
                    bool condition1 = ing.m_Value is CardElementNumber;
                    if (condition0 && condition1)
                    {
                        float val0 = ((CardElementNumber)elt.m_Value).m_Value;
                        float val1 = ((CardElementNumber)ing.m_Value).m_Value;

                        if (!(val0 == val1 && elt.m_Positiv != ing.m_Positiv ||
                             val0 == -val1 && elt.m_Positiv == ing.m_Positiv))
                            continue;
                    }
                    else
                        continue;

                    m_LEqtGroupElt.Remove(ing);
                    ((CardElementNumber)elt.m_Value).m_Value = 0;
                    return true;
                }
            }
            return false;
        }

        public override void AddRemoveZero()
        {
            // Does nothing unless the group can be simplified; the base class runs first.
            if (!m_CanSimplify)
                return;

            base.AddRemoveZero();

            List<int> groupIndice = new List<int>();

            for (int i = m_LEqtGroupElt.Count, j = 0; j < i; ++j)
            {
                EqtGroupElt elt = m_LEqtGroupElt[j];
                if (elt.m_Value is CardElementNumber)
                {
                    // A zero number is removed whatever its element flag.
                    if (((CardElementNumber)elt.m_Value).m_Value == 0)
                    {
                        groupIndice.Add(j);
                    }
                }
            }

            // Delete numbers
            for (int j = groupIndice.Count - 1; j >= 0; --j)
                m_LEqtGroupElt.RemoveAt(groupIndice[j]);
        }

        public override void CheckBrackets()
        {
            base.CheckBrackets();

            // A product inside a sum gets a bracket when it has several factors, or a single
            // factor with a false flag, which ApplyDiv uses for a divisor. Flags are only set to
            // true here and never cleared.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value is CardGroupMult)
                {
                    CardGroupMult mcgm = (CardGroupMult)elt.m_Value;
                    if (mcgm.m_LEqtGroupElt.Count > 1)
                        elt.m_Value.m_ShowBracket = true;
                    else if (mcgm.m_LEqtGroupElt.Count == 1)
                    {
                        if (!mcgm.m_LEqtGroupElt[0].m_Positiv)
                            elt.m_Value.m_ShowBracket = true;
                    }
                }
            }
        }

        public override void ApplyDiv(Card _Card)
        {
            // Snapshot of the values, needed because the loop below removes and adds elements of
            // m_LEqtGroupElt.
            List<Card> _lElt = new List<Card>();

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
                _lElt.Add(elt.m_Value);

            foreach (Card card in _lElt)
            {
                // Each term gets its own clone of the divisor and is replaced by a product of the
                // term and that clone, the clone added with a false flag.
                Card c = _Card.Clone();

                RemoveChild(card);

                CardGroupMult mcgm = new CardGroupMult();
                mcgm.Add(card, true, false);
                mcgm.Add(c, false, false); // div
                card.parent = mcgm;
                c.parent = mcgm;

                Add(mcgm);
            }
        }

        public override void ApplyMult(Card _Card)
        {
            List<Card> _lElt = new List<Card>();

            // Nested groups take the multiplication recursively in place; only the remaining terms
            // are wrapped into products with their own clone of _Card.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value.IsAGroup())
                {
                    ((CardGroup)elt.m_Value).ApplyMult(_Card);
                    continue;
                }
                _lElt.Add(elt.m_Value);
            }

            foreach (Card card in _lElt)
            {
                Card c = _Card.Clone();

                RemoveChild(card);

                CardGroupMult mcgm = new CardGroupMult();
                mcgm.Add(card, true, false);
                mcgm.Add(c, true, false);

                Add(mcgm);
            }
        }

        public override Vector2 ComputeLocal()
        {
            // Children go left to right starting at border*zoom, and each one advances x by
            // (width+border)*zoom. With the defaults (zoom 0.9, border 40) and widths 100 and 60,
            // the children start at 36 and 162 and the total width is 252. With heights 50 and 80
            // the group is (80+80)*0.9 = 144 high.
            Vector2 pres = new Vector2(m_Border * m_ZoomChildren, m_Border * m_ZoomChildren);

            float yMax = 0;

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                Card c = elt.m_Value;
                c.ComputeLocal();
                c.m_WL2.x = pres.x;
                c.m_ZL2.x = m_ZoomChildren;
                c.m_ZL2.y = m_ZoomChildren;
                pres.x += (c.m_OrigineSize.x + m_Border) * m_ZoomChildren;

                if (c.m_OrigineSize.y > yMax)
                    yMax = c.m_OrigineSize.y;
            }

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                Card c = elt.m_Value;
                // Centres each child vertically inside the tallest child plus the top and bottom
                // borders, scaled by the zoom.
                c.m_WL2.y = (yMax + m_Border * 2 - c.m_WL2.height) * m_ZoomChildren / 2;
            }

            if (m_LEqtGroupElt.Count == 0)
                pres.x += m_Border * m_ZoomChildren;

            m_OrigineSize.x = pres.x;
            m_OrigineSize.y = (yMax + m_Border * 2) * m_ZoomChildren;

            m_WL2.width = m_OrigineSize.x;
            m_WL2.height = m_OrigineSize.y;

            return (m_OrigineSize);
        }

        public override string PrintAsJSON()
        {
            // Writes add( followed by the children separated by ';' and a closing bracket; the
            // element signs are not written.
            string ret = "";

            ret += "add(";
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                ret += elt.m_Value.PrintAsJSON();
                ret += ";";
            }
            ret = ret.TrimEnd(';');
            ret += ")";

            return (ret);
        }

        public override string Print()
        {
            // Children are joined with '+' whatever their element flags.
            string ret = "";

            ret += "(";
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                ret += elt.m_Value.Print();
                ret += "+";
            }
            ret = ret.TrimEnd('+');
            ret += ")";

            return (ret);
        }

        // Return true if this cardgroup contains at least one division
        public override bool ContainDeno()
        {
            // Only group children are asked, recursively; a plain card never counts as a division.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value.IsAGroup() && ((CardGroup)elt.m_Value).ContainDeno())
                    return true;
            }

            return false;
        }

        public override bool IsCompletelyNegativ()
        {
            // Check if all values are negativ signs

            bool result = true;
            for (int i = 0; i < m_LEqtGroupElt.Count; ++i)
            {
                EqtGroupElt elt = m_LEqtGroupElt[i];
                bool elementSign = elt.m_Positiv;
                bool eltNegativ = elt.m_Value.IsCompletelyNegativ();

                // A term counts as negative when a positive element holds a completely negative
                // value, or a negative element holds a value that is not; every term must pass, so
                // an empty sum gives true.
                if ((elementSign && !eltNegativ) || (!elementSign && eltNegativ))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
