/*
 * Models a product of cards laid out as a fraction. Each entry of m_LEqtGroupElt sits in the
 * numerator when m_Positiv is true and in the denominator otherwise, and index 0 of every two-slot
 * array here means numerator while index 1 means denominator. Layout runs ComputeLocal first,
 * which sizes the rows and places the children, and then ComputeGlobal, which builds the screen
 * rectangles of both rows. DrawCard paints the children, refills the visible card rects, then
 * draws the multiply buttons and the division bar; ComputeLRectInter and FindRectInter read those
 * refilled rects, so they rely on a prior DrawCard. The remaining methods compare, simplify,
 * flatten, test and print the group by walking the element list and reading each element's side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Equations
{
    /// <summary>
    /// a CardGroup is a case which can contain multiple CardCoupleBrackets
    /// </summary>
    public class CardGroupMult : CardGroup
    {
        public static string m_MultSign = "x";
        public static string m_DivSign = "_";
        /// <summary>
        /// Shared by every instance; when true, ComputeLocal keeps the plain stacked height instead
        /// of making the fraction vertically symmetric around the bar.
        /// </summary>
        public static bool m_PatchAnimFactoDev = false;
        /// <summary>
        /// Scale given to every child as its local zoom in ComputeLocal; it also multiplies child
        /// sizes and the bar gap used for the row rectangles.
        /// </summary>
        public float m_ZoomChildren = 1.0f;
        /// <summary>
        /// Global rectangles of the numerator row and the denominator row, rebuilt in ComputeGlobal
        /// and used as the two ends of the division bar in DrawCard.
        /// </summary>
        public Rect m_RNum;
        public Rect m_RDen;
        /// <summary>
        /// Children split by side in list order; refreshed only by ComputeLNumDen, so
        /// CardIsOnTheLeft and ToString see whatever the last call left there.
        /// </summary>
        public List<Card>[] m_LNumDen = new List<Card>[2];

        CardMultiplicationDivisionUtility m_MultDivResources = new CardMultiplicationDivisionUtility();
        /// <summary>
        /// Visible rectangle of each child per side, in element order; cleared and refilled on
        /// every DrawCard, even when the card itself is hidden.
        /// </summary>
        List<Rect>[] m_LRect = new List<Rect>[2];
        /// <summary>
        /// Per-side flags parallel to m_LRect, telling DrawButtons whether a multiply button may be
        /// drawn before each card.
        /// </summary>
        List<bool>[] m_LShowButton = new List<bool>[2];
        /// <summary>
        /// Insertion slots per side built by ComputeLRectInter: one before each card plus one after
        /// the last card of the row.
        /// </summary>
        public List<Rect>[] m_LRInter = new List<Rect>[2];
        /// <summary>
        /// During ComputeLocal these first hold row widths and are then reused as running x
        /// positions, so afterwards they hold each row's right edge, which ComputeGlobal passes on.
        /// </summary>
        float[] m_larg = new float[2];
        /// <summary>
        /// Height of the tallest child of each row, after the shrink for movement behind another
        /// card.
        /// </summary>
        float[] m_ymax = new float[2];
        float[] m_yborder = new float[2];//the accumulation of the y position for each fraction
        /// <summary>
        /// Only y is set, in ComputeLocal: the bottom of the numerator row in local units.
        /// </summary>
        public Vector2 m_InterBarPos = Vector2.zero;

        /// <summary>
        /// Loaded by the first constructor that finds it null and shared by all instances
        /// afterwards.
        /// </summary>
        public static Texture2D m_TexGauffre = null;

        /// <summary>
        /// DrawCard draws the bar only when this is true and the denominator holds at least one
        /// card.
        /// </summary>
        public bool m_ShowDivisionBar = true;

        public CardGroupMult()
            : base()
        {
            m_Tex = CardPrototypeBank.FindTexture("mult");

            // Each per-side list is created here so the layout and drawing methods can Clear and
            // index them without null checks.
            m_LNumDen[0] = new List<Card>();
            m_LNumDen[1] = new List<Card>();

            m_LRect[0] = new List<Rect>();
            m_LRect[1] = new List<Rect>();

            m_LShowButton[0] = new List<bool>();
            m_LShowButton[1] = new List<bool>();

            m_LRInter[0] = new List<Rect>();
            m_LRInter[1] = new List<Rect>();

            if (m_TexGauffre == null)
                m_TexGauffre = (Texture2D)Resources.Load("Images/Fx/gauffre");
        }

        /// <summary>
        /// Copies the graphic info, then clones each element and points its value's parent at the
        /// new group; the layout arrays of the clone start empty and are rebuilt by its next
        /// ComputeLocal and DrawCard.
        /// </summary>
        override public Card Clone()
        {
            CardGroupMult clone = new CardGroupMult();

            clone.CopyGraphicInfo(this);

            foreach (EqtGroupElt G in m_LEqtGroupElt)
            {
                EqtGroupElt tmp = G.Clone();
                // The cloned value must belong to the new group, not to this one, or parent-based
                // operations would act on the source.
                tmp.m_Value.parent = clone;
                clone.m_LEqtGroupElt.Add(tmp);
            }

            return clone;
        }

        /// <summary>
        /// Same steps as Clone, but each element is copied through CloneToCardDrag.
        /// </summary>
        override public Card CloneToCardDrag()
        {
            CardGroupMult clone = new CardGroupMult();

            clone.CopyGraphicInfo(this);

            foreach (EqtGroupElt G in m_LEqtGroupElt)
            {
                EqtGroupElt tmp = G.CloneToCardDrag();
                tmp.m_Value.parent = clone;
                clone.m_LEqtGroupElt.Add(tmp);
            }

            return clone;
        }

        /// <summary>
        /// Turns only the first element: the break leaves the loop after one pass, and an empty
        /// group is left unchanged.
        /// </summary>
        public override void Turn()
        {
            foreach (EqtGroupElt G in m_LEqtGroupElt)
            {
                G.m_Value.Turn();
                break;
            }
        }

        /// <summary>
        /// Looks only at direct children that are string elements; nested groups are not searched.
        /// </summary>
        public bool HasGauffre()
        {
            foreach (EqtGroupElt G in m_LEqtGroupElt)
            {
                if (G.m_Value is CardElementString && ((CardElementString)G.m_Value).IsGauffre())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds insertion slots from m_LRect, so it must run after DrawCard has filled those
        /// rects. For a side with n cards it adds n+1 slots: one centred on the left edge of the
        /// first card, one on the left edge of each later card and one on the right edge of the
        /// last card. Each slot is at most CardSize wide and covers the middle quarter of the
        /// card's height.
        /// </summary>
        public void ComputeLRectInter()
        {
            for (int whichSide = 0; whichSide < 2; whichSide++)
            {
                m_LRInter[whichSide].Clear();

                int count = m_LRect[whichSide].Count;

                if (count > 0)
                {
                    // Example: a first card at x=100, width 40, height 80 with CardSize 60 keeps
                    // width 40 and moves to x=80; in line mode it becomes x=90, width 20; then y
                    // moves down 30 and height becomes 20.
                    Rect R = new Rect(m_LRect[whichSide][0]);

                    float tmpW = R.width > AppStatusManager.CardSize ? AppStatusManager.CardSize : R.width;
                    R.x -= tmpW / 2;
                    R.width = tmpW;

                    if (Board.m_Instance.m_IsInLine)
                    {
                        R.x += tmpW / 4;
                        R.width = R.width / 2;
                    }

                    R.y += R.height * 3 / 8;
                    R.height /= 4;

                    m_LRInter[whichSide].Add(R);

                    // Inner slots are always halved in width, while the first and last slots are
                    // halved only in line mode.
                    for (int i = 1; i < count; i++)
                    {
                        R = new Rect(m_LRect[whichSide][i]);

                        tmpW = R.width > AppStatusManager.CardSize ? AppStatusManager.CardSize : R.width;
                        R.x -= tmpW / 2;
                        R.width = tmpW;
                        R.x += R.width / 4;
                        R.width = R.width / 2;

                        R.y += R.height * 3 / 8;
                        R.height /= 4;

                        m_LRInter[whichSide].Add(R);
                    }

                    // The last slot is centred on the right edge of the last card, at x + width -
                    // tmpW/2, using the card's own width before it is capped.
                    R = new Rect(m_LRect[whichSide][count - 1]);

                    tmpW = R.width > AppStatusManager.CardSize ? AppStatusManager.CardSize : R.width;
                    R.x += R.width - tmpW / 2;
                    R.width = tmpW;
                    if (Board.m_Instance.m_IsInLine)
                    {
                        R.x += R.width / 4;
                        R.width = R.width / 2;
                    }

                    R.y += R.height * 3 / 8;
                    R.height /= 4;

                    m_LRInter[whichSide].Add(R);
                }
                else
                {
                    // An empty denominator gets one slot below the visible card, spanning the
                    // numerator row; it reads m_LRect[0][0], so the numerator must hold at least
                    // one rect here.
                    if (whichSide == 1)
                    {
                        Rect R = m_LRect[0][0];//same height and hspot
                        Rect VisibleR = GetVisibleCardRect();
                        R.y = VisibleR.y + VisibleR.height;
                        int count_ = m_LRect[0].Count;
                        // Width runs from the first numerator card's left edge to the last
                        // numerator card's right edge.
                        R.width = m_LRect[0][count_ - 1].x - R.x + m_LRect[0][count_ - 1].width;
                        R.height = AppStatusManager.CardSize; ;

                        // This slot starts 3/8 of CardSize below the card's bottom and is half of
                        // CardSize tall, twice the height of a per-card slot of the same card
                        // size.
                        R.y += R.height * 3 / 8;
                        R.height /= 2;

                        m_LRInter[whichSide].Add(R);
                    }
                }
            }
        }

        /// <summary>
        /// this board rectangles are ^used to add  faction at the right place behind the 
        /// </summary>
        ///<param name="_whichSide">
        /// 0 => NUMERATEUR, 1 =>DEBOMINATEUR 
        /// </param>
        public int FindRectInter(int _whichSide, Rect _R)
        {
            // Matches by exact Rect equality, so _R must come from m_LRInter itself. Numerator
            // slots are numbered from 0; denominator slot i gets m_LRInter[0].Count - 1 + i, e.g.
            // with 3 numerator slots the first denominator slot is numbered 2. Returns -1 when
            // nothing matches.
            int c = m_LRInter[_whichSide].Count;
            for (int i = 0; i < c; i++)
            {
                if (_R == m_LRInter[_whichSide][i])
                {
                    if (_whichSide == 0)
                        return i;
                    else
                        return m_LRInter[0].Count - 1 + i;
                }
            }

            return -1;
        }

        public int FindRectInter(int _whichSide, Vector2 _Center)
        {
            // Same numbering as the Rect overload, but matching the slot centre by Vector2
            // equality.
            int c = m_LRInter[_whichSide].Count;
            for (int i = 0; i < c; i++)
            {
                if (_Center == m_LRInter[_whichSide][i].center)
                {
                    if (_whichSide == 0)
                        return i;
                    else
                        return m_LRInter[0].Count - 1 + i;
                }
            }

            return -1;
        }

        public void ComputeLNumDen()
        {
            // Rebuilds both lists from the element list, keeping order within each side;
            // CardIsOnTheLeft and ToString depend on this being current.
            m_LNumDen[0].Clear();
            m_LNumDen[1].Clear();

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                int colonne = m_LEqtGroupElt[i].m_Positiv ? 0 : 1;

                m_LNumDen[colonne].Add(m_LEqtGroupElt[i].m_Value);
            }
        }

        public bool CardIsOnTheLeft(Card _mcb)
        {
            // Compares by reference with the first card of each row as last recorded by
            // ComputeLNumDen.
            if(m_LNumDen[0].Count>0 && _mcb==m_LNumDen[0][0])
            {
                return true;
            }
            if(m_LNumDen[1].Count>0 && _mcb==m_LNumDen[1][0])
            {
                return true;
            }

            return false;
        }

        bool IsCardAtEqLineExtremity(Card _Card, bool _RightSide)
        {
            // Decides by layout x (m_WL2.x), not by list order, so ComputeLocal must have placed
            // the children.
            float x = _Card.m_WL2.x;

            EqtGroupElt eqtEltGp = null;
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value == _Card)
                {
                    eqtEltGp = elt;
                    break;
                }
            }

            // A card that is not a direct element of this group is never an extremity.
            if (eqtEltGp == null)
                return false;

            bool positiveValue = eqtEltGp.m_Positiv;

            // A card alone on its side is both leftmost and rightmost.
            if (positiveValue && CountPositiv() == 1 || (!positiveValue && CountNegativ() == 1))
            {
                return true;
            }

            foreach (EqtGroupElt GPelt in m_LEqtGroupElt)
            {
                if (GPelt != eqtEltGp && GPelt.m_Positiv == positiveValue)
                {
                    // Only strictly further cards on the same side disqualify, so two cards at the
                    // same x both count as extremities.
                    if ((_RightSide && GPelt.m_Value.m_WL2.x > x) || (!_RightSide && GPelt.m_Value.m_WL2.x < x))
                        return false;
                }
            }

            return true;
        }

        public bool IsCardTheLeftMostElt(Card _Card)
        {
            return IsCardAtEqLineExtremity(_Card, false);
        }

        public bool IsCardTheRightMostElt(Card _Card)
        {
            return  IsCardAtEqLineExtremity(_Card, true);
        }

        /// <summary>
        /// compute the rectangle of the groups for the numerator and denominator
        /// </summary>
        void ComputeCenteredRectNumDen(float[] larg, float[] ymax, float[] yborder, float interBarre)
        {
            float offsetNum = 0.0f;
            float offsetDen = 0.0f;
            // The narrower row is shifted right by half the difference so both rows share a
            // centre; e.g. larg values 100 and 80 give the denominator an offset of 10.
            if (larg[0] > larg[1])
                offsetDen = (larg[0] - larg[1]) / 2;
            else
                offsetNum = (larg[1] - larg[0]) / 2;

            float offsetY = 0;
            // Offsets and sizes are local and are scaled by m_ZG2 from the group's global origin
            // m_WG2.
            m_RNum.x = m_WG2.x + offsetNum * m_ZG2.x;
            m_RNum.y = m_WG2.y + offsetY * m_ZG2.y;
            m_RNum.width = larg[0] * m_ZG2.x;
            m_RNum.height = (yborder[0] + ymax[0]) * m_ZG2.y;

            m_RDen.x = m_WG2.x + offsetDen * m_ZG2.x;
            // The denominator top is the numerator's border offset plus half of (numerator height
            // + CardSize) plus the bar gap, all scaled by the global zoom.
            m_RDen.y = m_WG2.y + (yborder[0] + (ymax[0] + AppStatusManager.CardSize) / 2 + interBarre + offsetY) * m_ZG2.y;
            m_RDen.width = larg[1] * m_ZG2.x;
            m_RDen.height = ymax[1] * m_ZG2.y;
        }

        void DrawButtons()
        {
            // Flags are rebuilt in element order per side, matching the order DrawCard used to
            // fill m_LRect, so flag i and rect i refer to the same card.
            m_LShowButton[0].Clear();
            m_LShowButton[1].Clear();
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                int b = m_LEqtGroupElt[i].m_Positiv ? 0 : 1;
                bool showButton = true;

                // A card sliding behind another hides the button in front of it.
                if (m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindX != 0)
                {
                    showButton = false;
                }

                // Index 1 is a global element index: when element 0 is sliding, element 1's button
                // is hidden too, whichever side each one is on.
                if (i == 1 && m_LEqtGroupElt[0].m_Value.m_PercentMvtBehindX != 0)
                {
                    showButton = false;
                }
                m_LShowButton[b].Add(showButton);
            }

            if (m_MultDivResources.CanDrawMultiplyBouton())
            {
                for (int j = 0; j < 2; j++)
                {
                    for (int i = 0; i < m_LRect[j].Count - 1; i++)
                    {
                        // A button between cards i and i+1 is drawn only when the right-hand
                        // card's flag allows it.
                        if (m_LShowButton[j][i + 1])
                        {
                            Vector2 zoomX = m_ZG2 * m_ZoomSignFactor;
                            m_MultDivResources.DrawMultiplyBoutonBetween(m_LRect[j][i], m_LRect[j][i + 1], zoomX, true);
                        }
                    }
                }
            }
        }

        public void DrawCardMovingBehind()
        {
            // First painting pass: cards currently moving behind, so everything drawn after covers
            // them.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                Card childCard = m_LEqtGroupElt[i].m_Value;
                if (childCard.m_IsBehind)
                {
                    childCard.DrawCard();
                }
            }
        }

        public void DrawCardShadow()
        {
            // Second pass: shadows of the cards in front, drawn before those cards so the cards
            // cover their own shadows.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                Card childCard = m_LEqtGroupElt[i].m_Value;
                if (!childCard.m_IsBehind)
                {
                    childCard.DrawShadow();
                }
            }
        }

        public void DrawCardInFront()
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                Card childCard = m_LEqtGroupElt[i].m_Value;
                if (!childCard.m_IsBehind)
                {
                    childCard.DrawCard();
                }
            }
        }

        public override void DrawCard()
        {
            // Painting order is behind-moving cards, then shadows of the others, then the others
            // themselves.
            if (m_ShowCard)
            {
                DrawCardMovingBehind();
                DrawCardShadow();
                DrawCardInFront();
            }
            
            // The rects are rebuilt even when m_ShowCard is false, so ComputeLRectInter still
            // works on a hidden group.
            m_LRect[0].Clear();
            m_LRect[1].Clear();
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                int whichSide = m_LEqtGroupElt[i].m_Positiv ? 0 : 1;
                m_LRect[whichSide].Add(m_LEqtGroupElt[i].m_Value.GetVisibleCardRect());      
            }

            if (m_ShowCard)
            {
                Vector2 zoomX = m_ZG2 * m_ZoomSignFactor;

                // A non-black sign colour tints the buttons and the bar; the previous GUI.color is
                // restored afterwards so later GUI drawing is unaffected.
                Color saveC = GUI.color;
                if (this.m_SignColor != Color.black)
                {
                    GUI.color = this.m_SignColor;
                }

                DrawButtons();

                // The bar spans m_RNum to m_RDen as computed by the last ComputeGlobal, so it is
                // stale if layout has not run since the children changed.
                if (m_LRect[1].Count > 0 && m_ShowDivisionBar)
                {
                    if (m_MultDivResources.CanDrawDivisionBar())
                        m_MultDivResources.DrawDivisionBarBetween(m_RNum, m_RDen, zoomX);
                }

                if (this.m_SignColor != Color.black)
                {
                    GUI.color = saveC;
                }
            }
        }

        /// <summary>
        /// count how many card mcb there is in the group(in its eqt)
        /// </summary>
        public int CountCard(Card _mcb)
        {
            // Counts direct children identical to _mcb and recurses only into nested products;
            // addition groups are not searched.
            int num = 0;

            foreach (EqtGroupElt GPelt in m_LEqtGroupElt)
            {
                if (GPelt.m_Value.IsIdentic(_mcb))
                    ++num;

                // A nested product that is itself identical to _mcb is counted once and then
                // searched as well.
                if (GPelt.m_Value is CardGroupMult)
                    num += ((CardGroupMult)GPelt.m_Value).CountCard(_mcb);
            }
            return num;
        }

        ////////////////////////////////////////////////////////////////////////////////
        public override bool IsSameValue(Card _src)
        {
            // Only an identical card yields true; a product with a different numerator count
            // returns false early, and every other path also ends in false.
            if (IsIdentic(_src))
                return true;

            if (!(_src is CardGroupMult))
                return false;

            CardGroupMult src = (CardGroupMult)_src;
            int nP1 = src.CountPositiv();
            int nP2 = CountPositiv();

            if (nP1 != nP2)
                return false;

            int nN1 = src.CountNegativ();
            int nN2 = CountNegativ();
        
            return false;
        }

        public Card.ComparedAbsoluteValue CompareAbsoluteValue_LL(CardElementString _src)
        {
            // Treats the group as one element: ignoring factors 1 and -1, it must hold exactly one
            // other factor, in the numerator, whose absolute value matches _src. Each -1 and each
            // opposite-sign match adds one to numOppSigns and its parity picks the sign. Example:
            // (-1)*x against x counts the -1 once and x as same sign, giving 1, so OppositeSign.
            int numOppSigns = 0;
            bool matchingOperator = false;

            // compare with neg values
            foreach (EqtGroupElt GPelt1 in m_LEqtGroupElt)
            {
                // Factors 1 and -1 are skipped before the side check, so they may sit in either
                // row.
                if (GPelt1.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)GPelt1.m_Value).m_Value == 1.0f)
                    {
                        // ignore number 1
                        continue;
                    }

                    if (((CardElementNumber)GPelt1.m_Value).m_Value == -1.0f)
                    {
                        // open comment about "negateNumber"
                        numOppSigns++;
                        continue;
                    }
                }

                // cannot match any more cases, exit loop
                if (!GPelt1.m_Positiv)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }

                // check for more matching operators.
                if (matchingOperator)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }

                Card.ComparedAbsoluteValue cmpCAV = GPelt1.m_Value.CompareAbsoluteValue(_src);
                if (cmpCAV == Card.ComparedAbsoluteValue.DifferentValue)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }

                matchingOperator = true;

                if (cmpCAV == Card.ComparedAbsoluteValue.OppositeSign)
                {
                    numOppSigns++;
                }
            }

            // if all SUB has neg values, then _CardB is positive
            if (!matchingOperator)
                return Card.ComparedAbsoluteValue.DifferentValue;

            // calculate the correct operators
            if (numOppSigns % 2 == 0)
            {
                return Card.ComparedAbsoluteValue.SameSign;
            }

            return Card.ComparedAbsoluteValue.OppositeSign;
        }

        public Card.ComparedAbsoluteValue CompareAbsoluteValue_LL(CardGroupMult _src)
        {
            // Checks that every factor of _src other than 1 and -1 pairs with a distinct, still
            // unused factor of this group on the same side; unmatched factors of this group are
            // not examined, which is why CompareAbsoluteValue runs this in both directions. Each
            // -1 in either group counts as a sign flip. Example: this=(-1)*a*b, src=a*b gives one
            // flip and two same-sign matches, so OppositeSign.
            int numOppSigns = 0;
            // Marks which of this group's factors are already paired, so one factor cannot absorb
            // two factors of _src.
            List<bool> comparedMults = new List<bool>();

            // add all the values to false
            for (int i = 0; i < m_LEqtGroupElt.Count; ++i)
            {
                comparedMults.Add(false);
            }

            bool haveMatches = false;

            // compare with neg values
            foreach (EqtGroupElt mult2 in m_LEqtGroupElt)
            {
                if (mult2.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)mult2.m_Value).m_Value == -1.0f)
                    {
                        // open comment about "negateNumber"
                        numOppSigns++;
                    }
                }
            }

            // compare with positive values
            foreach (EqtGroupElt mult1 in _src.m_LEqtGroupElt)
            {
                if (mult1.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)mult1.m_Value).m_Value == 1.0f)
                    {
                        // ignore number 1
                        continue;
                    }

                    if (((CardElementNumber)mult1.m_Value).m_Value == -1.0f)
                    {
                        // "negateNumber"
                        numOppSigns++;
                        continue;
                    }
                }

                // Reset per factor of _src; it decides whether that factor found any partner.
                haveMatches = false;
                for (int i = 0; i < m_LEqtGroupElt.Count; ++i)
                {
                    if (comparedMults[i])
                    {
                        continue;
                    }

                    EqtGroupElt mult2 = m_LEqtGroupElt[i];
                    if (mult1.m_Positiv != mult2.m_Positiv)
                    {
                        continue;
                    }
                    Card.ComparedAbsoluteValue cmpValue = mult1.m_Value.CompareAbsoluteValue(mult2.m_Value);

                    // check for no Match
                    if (cmpValue != Card.ComparedAbsoluteValue.DifferentValue)
                    {
                        haveMatches = true;

                        // if we have an opposite sign then we will need to add it to our counter
                        if (cmpValue == Card.ComparedAbsoluteValue.OppositeSign)
                        {
                            numOppSigns++;
                        }

                        // we don't want to compare this same operator again.
                        comparedMults[i] = true;
                        // Only the first available partner is taken for each factor of _src.
                        break;
                    }
                }

                // we cannot pair to anything, exit the loop and return different value.
                if (!haveMatches)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }
            }

            if (numOppSigns % 2 == 0)
            {
                return Card.ComparedAbsoluteValue.SameSign;
            }

            return Card.ComparedAbsoluteValue.OppositeSign;
        }

        public override Card.ComparedAbsoluteValue CompareAbsoluteValue(Card _src)
        {
            // Single elements go to the string overload, complex elements are unwrapped to their
            // inner value, and any other non-product card differs.
            if (_src is CardElementString || _src is CardElementNumber)
            {
                // check to see if we match the neg values inside of our group
                return CompareAbsoluteValue_LL((CardElementString)_src);
            }
            else if (_src is CardElementComplex)
            {
                return CompareAbsoluteValue(((CardElementComplex)_src).m_CardValue);
            }

            if (!(_src is CardGroupMult))
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }

            CardGroupMult src = (CardGroupMult)_src;

            float value = GetValue();
            float srcValue = src.GetValue();

            // GetValue returns negative infinity for any group that is not fully numeric, so this
            // shortcut applies only when both groups are numbers with the same value, e.g. 6/2 and
            // 3.
            if (value == srcValue && value != float.NegativeInfinity)
            {
                return Card.ComparedAbsoluteValue.SameSign;
            }
            
            Card.ComparedAbsoluteValue c = CompareAbsoluteValue_LL(src);
            if (c == Card.ComparedAbsoluteValue.DifferentValue)
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }

            // The reverse call catches factors of this group left unpaired: this a*b*c against a*b
            // passes the first call, since c is never examined, but fails here; both results must
            // also agree on sign.
            Card.ComparedAbsoluteValue c2 = src.CompareAbsoluteValue_LL(this);

            if (c2 == Card.ComparedAbsoluteValue.DifferentValue || c != c2)
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }
            
            return c;

        }
        ////////////////////////////////////////////////////////////////////////////////

        // used to verify if the solution is the simplified one (with no useless -1s)
        private int CountCardMinusOneNotNecessary()
        {
            // Counts -1 cards in this group and nested products; when the group is exactly a -1
            // numerator with one denominator card, in either order, one of those -1s is not
            // counted as unnecessary.
            CardElementNumber minus = new CardElementNumber(-1, CardPrototype.CardType.Letter);

            int RetValAll = CountCard(minus);

            if (RetValAll > 0 && m_LEqtGroupElt.Count == 2)
            {
                // Example: [-1 on top, x below] holding one -1 returns 0.
                if (m_LEqtGroupElt[0].m_Value.IsSameValue(minus) && m_LEqtGroupElt[0].m_Positiv == true && m_LEqtGroupElt[1].m_Positiv == false)
                    return RetValAll - 1;
                else if (m_LEqtGroupElt[1].m_Value.IsSameValue(minus) && m_LEqtGroupElt[1].m_Positiv == true && m_LEqtGroupElt[0].m_Positiv == false)
                    return RetValAll - 1;
            }

            return RetValAll;
        }

        public bool VerifyGoodSolution(Card _BestSolution)
        {
            // verify the number of cards are the same
            if (_BestSolution is CardGroupMult)
            {
                // Element counts are compared after discounting unnecessary -1s, so -1*a*b and a*b
                // both give 2 as long as the -1 is not required by the -1/x form.
                int num = m_LEqtGroupElt.Count - CountCardMinusOneNotNecessary();
                int numOther = ((CardGroupMult)_BestSolution).m_LEqtGroupElt.Count - ((CardGroupMult)_BestSolution).CountCardMinusOneNotNecessary();
                if (num == numOther)
                {
                    // Equal counts are decided by SameSimplifiedDegree alone, without the
                    // two-element test below.
                    return SameSimplifiedDegree((CardGroupMult)_BestSolution);
                }
            }

            // Fallback for a two-element group: it passes when the best solution is not recto and
            // this group holds exactly one CardMinusOne.
            if (m_LEqtGroupElt.Count == 2 && _BestSolution.m_IsRecto == false && CountCard(CardPrototypeBank.m_CardMinusOne) == 1)
            {
                return true;
            }
            
            return false;
        }

        private bool SameSimplifiedDegree(CardGroupMult _GpMlt)
        {
            CardElementNumber minusOne = new CardElementNumber(-1, CardPrototype.CardType.Letter);
            List<int> alreadyFind = new List<int>();

            int nbrOfMatch = 0;
            int nbrOfMatchTransf = 0;
            int nbrOfMinusToTransform = 0;
            
            bool hasAdditionWithMinus = false;
            
            // Counts factors of this group that carry a sign to transform: cards that are not
            // recto and additions that are completely negative.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (!m_LEqtGroupElt[i].m_Value.m_IsRecto)
                {
                    ++nbrOfMinusToTransform;
                    continue;
                }
                if (m_LEqtGroupElt[i].m_Value is CardGroupAdd)
                {
                    if (m_LEqtGroupElt[i].m_Value.IsCompletelyNegativ())
                    {
                        ++nbrOfMinusToTransform;
                    }
                    else
                    {
                        // An addition that is not completely negative sets this flag, which waives
                        // the count check below.
                        hasAdditionWithMinus = true;
                    }
                }
            }
            for (int i = 0; i < _GpMlt.m_LEqtGroupElt.Count; i++)
            {
                if (!_GpMlt.m_LEqtGroupElt[i].m_Value.m_IsRecto)
                {
                    ++nbrOfMatchTransf;
                    continue;
                }

                if (_GpMlt.m_LEqtGroupElt[i].m_Value is CardGroupAdd && _GpMlt.m_LEqtGroupElt[i].m_Value.IsCompletelyNegativ())
                {
                    ++nbrOfMatchTransf;
                }
            }

            // Without such an addition, this group may not carry more of these sign factors than
            // _GpMlt does.
            if (!hasAdditionWithMinus && nbrOfMinusToTransform > nbrOfMatchTransf)
            {
                return false;
            }

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                // Factors equal to 1 or -1 in absolute value are skipped; every other factor must
                // find a partner.
                if (m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(minusOne) != Card.ComparedAbsoluteValue.DifferentValue)
                    continue;

                ++nbrOfMatch;

                for (int j = 0; j < _GpMlt.m_LEqtGroupElt.Count; j++)
                {
                    if (alreadyFind.Contains(j))
                        continue;

                    // Matching ignores sign and takes the first unused factor of _GpMlt; surplus
                    // factors of _GpMlt are allowed.
                    if (m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_GpMlt.m_LEqtGroupElt[j].m_Value) != Card.ComparedAbsoluteValue.DifferentValue)
                    {
                        alreadyFind.Add(j);
                        break;
                    }
                }
            }

            // alreadyFind grows by at most one per counted factor, so equality means every counted
            // factor was paired.
            if (nbrOfMatch == alreadyFind.Count)
                return true;
            else
                return false;
        }

        public override bool IsCompletelyNegativ()
        {
            // Parity of negative children: each completely negative child toggles the result, so
            // two give false, three give true and an empty group gives false.
            bool RetVal = false;

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (m_LEqtGroupElt[i].m_Value.IsCompletelyNegativ())
                    RetVal = !RetVal;
            }

            return RetVal;
        }


        public override void ComputeNumbers()
        {
            // Folds every number element into a single factor: numerator values multiply,
            // denominator values divide. Example: 2 and 3 on top with 4 below give 1.5, appended
            // at the end of the numerator.
            List<int> lToDelete = new List<int>();
            float number = 1;

            CardPrototype.CardType colorOfTheNumbers = CardPrototype.CardType.Pokemon;

            int cnt = m_LEqtGroupElt.Count;
            for (int i = 0; i < cnt; i++)
            {
                EqtGroupElt eltGp = m_LEqtGroupElt[i];
                if (eltGp.m_Value is CardElementNumber)
                {
                    // The merged number takes the card type of the last number seen.
                    colorOfTheNumbers = ((CardElementNumber)eltGp.m_Value).m_CardType;
                    lToDelete.Add(i);
                    float value = ((CardElementNumber)eltGp.m_Value).m_Value;

                    if (eltGp.m_Positiv == false)
                        number /= value;
                    else
                        number *= value;
                }
            }

            // Removing from the highest index down keeps the stored indices valid.
            for (int i = lToDelete.Count - 1; i >= 0; i--)
            {
                m_LEqtGroupElt.RemoveAt(lToDelete[i]);
            }

            // A product of exactly 1 adds nothing, so the numbers simply disappear from the group.
            if (number != 1)
            {
                EqtGroupElt tmp = new EqtGroupElt();
                tmp.m_Value = new CardElementNumber(number, colorOfTheNumbers);
                // The signed product is stored in the numerator, so a negative product stays a
                // negated numerator.
                tmp.m_Positiv = true;

                m_LEqtGroupElt.Add(tmp);
            }
        }

        /// <summary>
        /// Invert the group
        /// </summary>
        public override Card Invert()
        {
            // Swaps every element between numerator and denominator in place, so a/b becomes b/a;
            // the group itself is returned, not a copy.
            foreach (EqtGroupElt GPelt in m_LEqtGroupElt)
            {
                GPelt.m_Positiv = !GPelt.m_Positiv;
            }

            return this;
        }

        public override Card Negate()
        {
            // Only the first element is negated, which is enough to flip the sign of the whole
            // product; its value is replaced by whatever that element's Negate returns. An empty
            // group is unchanged.
            if (m_LEqtGroupElt.Count > 0)
            {
                EqtGroupElt GPelt = m_LEqtGroupElt[0];
                GPelt.m_Value = GPelt.m_Value.Negate();
            }

            return this;
        }

        public override void CheckBrackets()
        {
            // After the base pass, an addition child gets brackets when it has several terms or a
            // single term whose m_Positiv is false; this only sets m_ShowBracket and never clears
            // it.
            base.CheckBrackets();
            foreach (EqtGroupElt GPelt in m_LEqtGroupElt)
            {
                CardGroupAdd tmp = GPelt.m_Value as CardGroupAdd;
                if (tmp != null)
                {
                    ///add brackets CardGroupAdd inside a CardGroupMult
                    if (tmp.m_LEqtGroupElt.Count > 1 || (tmp.m_LEqtGroupElt.Count == 1 && tmp.m_LEqtGroupElt[0].m_Positiv == false))
                    {
                        GPelt.m_Value.m_ShowBracket = true;
                    }
                }
            }
        }
        //-------------------------------------
        //	Several Simplification rules
        //-------------------------------------

        //(-1)*(-a)=(a)
        public bool SimplifyMultNumMultX()
        {
            // Applies only to exactly two elements whose string values are "-1" and "-a", in that
            // order; both values must be CardElementString and the parent a CardGroupAdd, since
            // they are cast directly. The second value becomes "a", moves into the parent
            // addition, and this group is removed from the parent. The method returns false in
            // every case.
            if (m_LEqtGroupElt.Count == 2 && ((CardElementString)m_LEqtGroupElt[0].m_Value).m_StrValue == "-1" && ((CardElementString)m_LEqtGroupElt[1].m_Value).m_StrValue == "-a")
            {
                ((CardElementString)m_LEqtGroupElt[1].m_Value).m_StrValue = "a";
                m_LEqtGroupElt[1].m_Value.parent = parent;
                ((CardGroupAdd)parent).Add(m_LEqtGroupElt[1].m_Value);
                parent.RemoveChild(this);

                m_LEqtGroupElt.Remove(m_LEqtGroupElt[0]);
            }
            return false;

        }

        public override bool SimplifyOneIdenticNumberInMult()
        {
            // Cancels the first pair of equal numbers on opposite sides, e.g. 3 over 3: the second
            // is removed and the first becomes 1 in the numerator. Returning right after one
            // change also keeps the cached count from running past the shortened list.
            int cnt = m_LEqtGroupElt.Count;
            for (int i = 0; i < cnt; i++)
            {
                EqtGroupElt first = m_LEqtGroupElt[i];
                for (int j = i + 1; j < cnt; j++)
                {
                    EqtGroupElt second = m_LEqtGroupElt[j];
                    if (first.m_Value is CardElementNumber && second.m_Value is CardElementNumber)
                    {
                        if (((CardElementNumber)first.m_Value).m_Value == ((CardElementNumber)second.m_Value).m_Value &&
                            first.m_Positiv != second.m_Positiv)
                        {
                            m_LEqtGroupElt.Remove(second);
                            ((CardElementNumber)first.m_Value).m_Value = 1;
                            first.m_Positiv = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        override public void MultRemoveOne()
        {
            // After the base pass, drops every number element equal to 1 from either row; deleting
            // from the highest index keeps earlier indices valid, and a group made only of 1s ends
            // up empty.
            base.MultRemoveOne();
            List<int> lToDelete = new List<int>();

            int cnt = m_LEqtGroupElt.Count;
            for (int i = 0; i < cnt; i++)
            {
                EqtGroupElt eltGp = m_LEqtGroupElt[i];
                if (eltGp.m_Value is CardElementNumber)
                {
                    if (((CardElementNumber)eltGp.m_Value).m_Value == 1.0f)
                    {
                        lToDelete.Add(i);
                    }
                }
            }

            for (int i = lToDelete.Count - 1; i >= 0; i--)
            {
                m_LEqtGroupElt.RemoveAt(lToDelete[i]);
            }
        }

        private void RemoveMultChild(int ChildNumber)
        {
            // Flattens the nested product at ChildNumber into this one: its elements, the same
            // objects rather than clones, are inserted right after it, then the nested group is
            // removed. If the nested group sat in the denominator each moved element switches
            // side. Example: x over (b/c) becomes x and c on top with b below, i.e. x*c/b.
            EqtGroupElt GPelt = m_LEqtGroupElt[ChildNumber];

            // change the MultGroup en groupe si Mult et avec addition et Mult, le reste est null
            CardGroupMult gmTmp = (CardGroupMult)GPelt.m_Value;

            bool nbrPositiv = GPelt.m_Positiv;
            // Iterating backwards while always inserting at ChildNumber + 1 keeps the moved
            // elements in their original order.
            for (int j = gmTmp.m_LEqtGroupElt.Count - 1; j >= 0; j--)
            {
                EqtGroupElt tmp2 = gmTmp.m_LEqtGroupElt[j];
                if (nbrPositiv == false)
                    tmp2.m_Positiv = !tmp2.m_Positiv;

                m_LEqtGroupElt.Insert(ChildNumber + 1, tmp2);
            }

            // remove child - MultGroup (gmTmp)
            m_LEqtGroupElt.RemoveAt(ChildNumber);
        }

        public void MultRemoveChildMult()
        {
            // pour chaque element de la MultGroup
            bool mustRestart = true;
            while (mustRestart)
            {
                // Flattens one nested product per pass and restarts the scan because the list has
                // just changed; products brought up from deeper levels are caught by later passes,
                // so none remain at any depth.
                mustRestart = false;
                for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                {
                    // verifier que l'element i est un groupe
                    if (m_LEqtGroupElt[i].m_Value is CardGroupMult)
                    {
                        RemoveMultChild(i);
                        mustRestart = true;
                        break;
                    }
                }
            }
        }

        public override string ToString()
        {
            // Lists numerator and denominator from m_LNumDen, so ComputeLNumDen must run first or
            // the lists may be stale.
            StringBuilder builder = new StringBuilder("CardGroup: ");
            builder.Append(base.ToString());

            ToStringNumDem(builder, "Num:", m_LNumDen[0]);
            ToStringNumDem(builder, "Den:", m_LNumDen[1]);

            return builder.ToString();
        }

        private void ToStringNumDem(StringBuilder _Builder, string _Text, List<Card> _Expression)
        {
            // Cards are joined with ", "; a null list prints only the label.
            _Builder.Append(" ").Append(_Text).Append(" ");

            bool first = true;

            if (_Expression != null)
            {
                foreach (Card card in _Expression)
                {
                    if (!first)
                        _Builder.Append(", ");

                    first = false;

                    _Builder.Append(card);
                }
            }
        }

        //-------------------------------------
        //	several rules test,
        //		used in level determination...
        //-------------------------------------
        public bool IsFullNum()
        {
            // True only when every element is a plain number; groups and letters fail, and an
            // empty group passes.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value.IsAGroup())
                {
                    return false;
                }
                if (!(elt.m_Value is CardElementNumber))
                {
                    return false;
                }
            }
            return true;
        }

        //return "" if it's not a good format
        public string IsNX()
        {
            // Accepts at most one string element, which must sit in the numerator, and returns its
            // name; elements that are not string elements are skipped. An all-number group, a
            // string element below the bar or a second string element gives an empty result.
            if (IsFullNum())
                return "";

            string transStr = "";
            bool hasX = false;
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value is CardElementString)
                {
                    if (!elt.m_Positiv)
                        return "";

                    if (hasX)
                        return "";

                    if (!hasX)
                    {
                        hasX = true;
                        // A card that is not recto contributes the second character of m_StrValue
                        // instead of the whole value.
                        if (elt.m_Value.m_IsRecto)
                        {
                            transStr = ((CardElementString)elt.m_Value).m_StrValue;
                        }
                        else
                        {
                            transStr = ((CardElementString)elt.m_Value).m_StrValue[1].ToString();
                        }
                    }
                }
            }
            return transStr;
        }

        //return "" if it's not a good format
        public string IsNXN()
        {
            if (IsFullNum())
                return "";

            // Concatenates the names of every string element that is not a number, in list order
            // and from both rows, with no side or count check; a card that is not recto
            // contributes the second character of m_StrValue.
            string transStr = "";
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value is CardElementString && elt.m_Value is CardElementString && !(elt.m_Value is CardElementNumber))
                {
                    if (elt.m_Value.m_IsRecto)
                    {
                        transStr += ((CardElementString)elt.m_Value).m_StrValue;
                    }
                    else
                    {
                        transStr += ((CardElementString)elt.m_Value).m_StrValue[1].ToString();
                    }
                }
            }
            return transStr;
        }

        public bool IsFullMult()
        {
            // True when no element, at any depth of nested products, sits in a denominator; other
            // group kinds are not searched.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value is CardGroupMult)
                {
                    if (!((CardGroupMult)elt.m_Value).IsFullMult())
                        return false;
                }
                if (!elt.m_Positiv)
                    return false;
            }
            return true;
        }

        public override void ApplyDiv(Card _Card)
        {
            // A clone of _Card, not the card itself, is added to the denominator, only when
            // IsAGroup reports true.
            if (IsAGroup() == true)
            {
                Card card = _Card.Clone();
                Add(card, false, false);
            }
        }

        public override void ApplyMult(Card _Card)
        {
			// A clone of _Card is added to the numerator, only when IsAGroup reports true.
			if (IsAGroup() == true)
	        {
                Card card = _Card.Clone();
	            Add(card, true, false);
	        }
        }

        public float GetValue()
        {
            // Multiplies numerator values and divides by the product of denominator values, e.g. 6
            // and 2 over 4 give 3; an empty group gives 1. Groups that are not fully numeric
            // return negative infinity, which CompareAbsoluteValue uses to skip its numeric
            // shortcut.
            if (!IsFullNum())
            {
                return Single.NegativeInfinity;
                //for now, this func is used only to know the way
                //to solve an equation like 2x=4 => this could not be one of these cases...
            }

            float num = 1, den = 1;

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (m_LEqtGroupElt[i].m_Value == null)
                    return Single.NegativeInfinity;


                if (m_LEqtGroupElt[i].m_Positiv)
                {
                    num *= ((CardElementNumber)m_LEqtGroupElt[i].m_Value).m_Value;
                }
                else
                {
                    den *= ((CardElementNumber)m_LEqtGroupElt[i].m_Value).m_Value;
                }
            }

            return num / den;
        }

        public int IsAnyXPuissanceN(Card card)
        {
            // Adds one for each numerator factor matching card in absolute value and subtracts one
            // for each denominator match.
            int retVal = 0;

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Value.CompareAbsoluteValue(card) != Card.ComparedAbsoluteValue.DifferentValue)
                {
                    if (elt.m_Positiv && true)
                    {
                        retVal++;
                    }
                    else if (!elt.m_Positiv)
                    {
                        retVal--;
                    }
                }
            }
            // Only a net count beyond one counts as a power: x*x gives 1, a lone x gives 0,
            // 1/(x*x) gives -1.
            if (retVal > 1) return 1;
            if (retVal < -1) return -1;
            return 0;
        }



        //---
        public override Vector2 ComputeLocal()
        {
            // Two passes over the children. The first sizes each row: widths add up and the
            // tallest child sets the row height, both scaled by m_ZoomChildren and shrunk by the
            // fraction a child has moved behind another. The second places the children left to
            // right from each row's centring offset.
            m_larg[0] = m_larg[1] = m_ymax[0] = m_ymax[1] = 0.0f;
            m_yborder[0] = m_yborder[1] = 0.0f;

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                // Children are laid out first so their m_OrigineSize is current before it is read
                // here.
                m_LEqtGroupElt[i].m_Value.ComputeLocal();
                int col = m_LEqtGroupElt[i].m_Positiv ? 0 : 1;
                float xxxx = m_LEqtGroupElt[i].m_Value.m_OrigineSize.x * m_ZoomChildren;
                xxxx = xxxx * (1 - Math.Abs(m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindX));

                float yyyyy = m_LEqtGroupElt[i].m_Value.m_OrigineSize.y * m_ZoomChildren;
                yyyyy = yyyyy * (1 - Math.Abs(m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindY));

                m_larg[col] += xxxx;

                if (m_ymax[col] < m_LEqtGroupElt[i].m_Value.m_OrigineSize.y * m_ZoomChildren)
                {
                    m_ymax[col] = yyyyy;
                }
            }

            // The group is as wide as its wider row and as tall as both rows stacked.
            m_OrigineSize.x = Mathf.Max(m_larg[0], m_larg[1]);
            m_OrigineSize.y = m_ymax[0] + m_ymax[1];

            // With a denominator the bar gap is added; unless m_PatchAnimFactoDev is set, the
            // height then becomes twice the taller row, and a shorter numerator is pushed down by
            // the difference so the bar stays at mid-height.
            if (m_ymax[1] > 0)
            {
                m_OrigineSize.y += CardMultiplicationDivisionUtility.InterBarre;
                m_yborder[0] = 0.0f;

                if (!m_PatchAnimFactoDev) // patch au problême de l'ancienne fraction non symétrique suite à la nouvelle version du dev...
                {
                    if (m_ymax[1] < m_ymax[0])
                        m_OrigineSize.y = 2 * (m_ymax[0]);
                    if (m_ymax[1] > m_ymax[0])
                    {
                        m_OrigineSize.y = 2 * (m_ymax[1]);
                        m_yborder[0] = m_ymax[1] - m_ymax[0];
                    }
                }

                // The denominator row starts under the numerator plus the bar gap, e.g. numerator
                // height 60 with gap 10 and no push gives 70.
                m_yborder[1] = m_yborder[0] + m_ymax[0] + CardMultiplicationDivisionUtility.InterBarre;
            }

            m_WL2.width = m_OrigineSize.x;
            m_WL2.height = m_OrigineSize.y;

            float offsetNum = 0.0f;
            float offsetDen = 0.0f;
            // Example: rows 100 and 60 wide give the denominator an offset of 20, centring it
            // under the numerator.
            if (m_larg[0] > m_larg[1])
                offsetDen = (m_larg[0] - m_larg[1]) / 2;
            else
                offsetNum = (m_larg[1] - m_larg[0]) / 2;

            // From here m_larg holds the running x of each row rather than its width.
            m_larg[0] = offsetNum;
            m_larg[1] = offsetDen;

            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                int col = m_LEqtGroupElt[i].m_Positiv ? 0 : 1;

                float offsetX = 0;
                // A child sliding behind to the left is shifted left by that fraction of its own
                // width.
                if (m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindX < 0)
                {
                    offsetX = m_LEqtGroupElt[i].m_Value.m_OrigineSize.x;
                    offsetX = offsetX * (m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindX);
                }

                float offsetY = m_LEqtGroupElt[i].m_Value.m_OrigineSize.y;
                offsetY = offsetY * m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindY;

                m_LEqtGroupElt[i].m_Value.m_WL2.x = m_larg[col] + offsetX;
                // Vertical placement: row top, plus any behind movement in y, plus half the spare
                // row height so smaller cards are centred in their row.
                m_LEqtGroupElt[i].m_Value.m_WL2.y = m_yborder[col] + offsetY + (m_ymax[col] - m_LEqtGroupElt[i].m_Value.m_OrigineSize.y) / 2;

                m_LEqtGroupElt[i].m_Value.m_ZL2.x = m_ZoomChildren;
                m_LEqtGroupElt[i].m_Value.m_ZL2.y = m_ZoomChildren;

                // Advances by the same shrunk width used when sizing the row, so the positions add
                // up to the computed row width.
                m_larg[col] += m_LEqtGroupElt[i].m_Value.m_OrigineSize.x * m_ZoomChildren
                    * (1 - Math.Abs( m_LEqtGroupElt[i].m_Value.m_PercentMvtBehindX));
            }

            m_InterBarPos.y = m_yborder[0] + m_ymax[0] * m_ZoomChildren;

            return m_OrigineSize;
        }

        public override void ComputeGlobal(Vector2 _Zoom, Vector2 _Pos)
        {
            // Base positions come first because the row rectangles are built from m_WG2 and m_ZG2;
            // the bar gap is scaled by m_ZoomChildren to match the children.
            base.ComputeGlobal(_Zoom, _Pos);
            ComputeCenteredRectNumDen(m_larg, this.m_ymax, m_yborder, CardMultiplicationDivisionUtility.InterBarre * m_ZoomChildren);
        }

        public override string PrintAsJSON()
        {
            // Writes the numerator, wrapped in mult(...) when it has several factors, and when a
            // denominator exists wraps both in div(num;den), the denominator likewise wrapped when
            // it has several factors. Example: a and b over c gives div(mult(a;b);c).
            string RetVal = "";
            int countDen = 0;
            int countNum = 0;
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (!elt.m_Positiv)
                    countDen++;
                else
                    countNum++;
            }

            if (countDen > 0)
                RetVal += "div(";
            if (countNum > 1)
                RetVal += "mult(";
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (elt.m_Positiv)
                {
                    RetVal += elt.m_Value.PrintAsJSON();
                    RetVal += ";";
                }
            }
            if (countNum > 1)
            {
                // Factors are joined with ';', and the trailing separator is trimmed before each
                // closing parenthesis.
                RetVal = RetVal.TrimEnd(';');
                RetVal += ")";
            }
            if (countDen > 0)
            {
                RetVal = RetVal.TrimEnd(';');
                RetVal += ";";
            }
            if (countDen > 1)
                RetVal += "mult(";
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (!m_LEqtGroupElt[i].m_Positiv)
                {
                    RetVal += m_LEqtGroupElt[i].m_Value.PrintAsJSON();
                    RetVal += ";";
                }
            }

            if (countDen > 1)
            {
                RetVal = RetVal.TrimEnd(';');
                RetVal += ")";
            }
            if (countDen > 0)
            {
                RetVal = RetVal.TrimEnd(';');
                RetVal += ")"; //LAST ;
            }
            return RetVal;
        }
        public override string Print()
        {
            // Infix form: numerator factors joined with '*' and bracketed when there are several,
            // then '/' and the denominator, bracketed when several, with the whole wrapped in
            // brackets when a denominator exists. Example: a and b over c gives ((a*b)/c), while a
            // lone a gives a.
            string RetVal = "";
            int countDen = 0;
            int countNum = 0;
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (!elt.m_Positiv)
                    countDen++;
                else
                    countNum++;
            }

            if (countDen > 0)
                RetVal += "(";
            if (countNum > 1)
                RetVal += "(";
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (m_LEqtGroupElt[i].m_Positiv)
                {
                    RetVal += m_LEqtGroupElt[i].m_Value.Print();
                    RetVal += "*";
                }
            }
            RetVal = RetVal.TrimEnd('*');
            if (countNum > 1)
            {
                RetVal += ")";
            }
            if (countDen > 0)
            {
                RetVal += "/";
            }
            if (countDen > 1)
                RetVal += "(";
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (!m_LEqtGroupElt[i].m_Positiv)
                {
                    RetVal += m_LEqtGroupElt[i].m_Value.Print();
                    RetVal += "*";
                }
            }
            if (countDen > 0)
            {
                RetVal = RetVal.TrimEnd('*');
            }
            if (countDen > 1)
            {
                RetVal += ")";
            }
            if (countDen > 0)
            {
                RetVal += ")";
            }

            return RetVal;
        }

        /// <summary>
        /// return a newMult with the same number x
        /// </summary>
        public CardGroupMult ReOrderNumLeft()
        {
            // A fully numeric group is simply cloned. Otherwise the cards from GetLCardInGroup are
            // cloned into a new product, numbers first and then the rest, each placed on top
            // unless IsDeno reports it as a denominator card.
            if (IsFullNum())
            {
                return (CardGroupMult)Clone();
            }

            // from MCBG => copy My ListOfMCBGs into two different list (Numerator and denominator)
            List<Card> ListOfMCBGs = new List<Card>();
            GetLCardInGroup(ref ListOfMCBGs);
            
            // from ListOfMCBGs	=>	Copy in a CardGroup only the Numerical Value 
            CardGroupMult clone_ReOrderNumLeft = new CardGroupMult();

            // fill the xGroup with the Number values
            for (int i = 0; i < ListOfMCBGs.Count; i++)
            {
                if (ListOfMCBGs[i] is CardElementNumber)
                {
                    clone_ReOrderNumLeft.Add((Card)(ListOfMCBGs[i].Clone()), !ListOfMCBGs[i].IsDeno(), false);
                }
            }

            // fill the gpMlt with the non-number values
            for (int i = 0; i < ListOfMCBGs.Count; i++)
            {
                if (!(ListOfMCBGs[i] is CardElementNumber))
                {
                    clone_ReOrderNumLeft.Add((Card)(ListOfMCBGs[i].Clone()), !ListOfMCBGs[i].IsDeno(), false);
                }
            }
            
            //refresh the wl2 stuff
            clone_ReOrderNumLeft.ComputeLocal();
            // Layout runs once at unit zoom, then again after the new group takes over this
            // group's position and zoom fields, so its children are placed for those values.
            clone_ReOrderNumLeft.ComputeGlobal(Vector2.one, Vector2.zero);

            clone_ReOrderNumLeft.m_WG2 = this.m_WG2;
            clone_ReOrderNumLeft.m_WL2 = this.m_WL2;
            clone_ReOrderNumLeft.m_ZG2 = this.m_ZG2;
            clone_ReOrderNumLeft.m_ZL2 = this.m_ZL2;
            clone_ReOrderNumLeft.ComputeLocal();
            clone_ReOrderNumLeft.ComputeGlobal(Vector2.one, Vector2.zero);

            return clone_ReOrderNumLeft;
        }

        public override bool ContainDeno()
        {
            // True as soon as any element sits in a denominator, or any nested group of any kind
            // reports one, searched depth-first.
            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                if (!elt.m_Positiv)
                    return true;

                if (elt.m_Value.IsAGroup() && ((CardGroup)elt.m_Value).ContainDeno() == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
