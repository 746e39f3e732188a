/*
 * Implements a card that holds an ordered list of signed child cards and forms a tree of nested
 * groups. Most Card overrides pass the call down to each child: visibility, alpha, drawing,
 * layout, simplification passes and counting. The Add overloads and ReplaceChild set the child's
 * parent link to this group. ComputeParenthood rebuilds those links for a whole subtree, for
 * example after Clone. IsIdentic compares two groups without regard to element order. Kill
 * releases the subtree recursively.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using Zenject;



namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroup : Card
    {
        /// <summary>
        /// Pairs a child card with a sign flag. Matching and identity checks compare this flag
        /// together with the value.
        /// </summary>
        public class EqtGroupElt
        {
            public bool m_Positiv;
            public Card m_Value;

            public EqtGroupElt()
            {
                m_Positiv = true;
                m_Value = null;
            }

            /// <summary>
            /// Deep copy through Card.Clone, so m_Value must not be null.
            /// </summary>
            public EqtGroupElt Clone()
            {
                EqtGroupElt  mgbge = new EqtGroupElt();
                mgbge.m_Positiv = m_Positiv;
                mgbge.m_Value = m_Value.Clone();
                return mgbge;
            }

            public EqtGroupElt CloneToCardDrag()
            {
                EqtGroupElt mgbge = new EqtGroupElt();
                mgbge.m_Positiv = m_Positiv;
                mgbge.m_Value = m_Value.CloneToCardDrag();
                return mgbge;
            }
            public EqtGroupElt CloneFromCardDrag()
            {
                EqtGroupElt mgbge = new EqtGroupElt();
                mgbge.m_Positiv = m_Positiv;
                mgbge.m_Value = m_Value.CloneFromCardDrag();
                return mgbge;
            }


            public EqtGroupElt(bool b, Card mgb)
            {
                m_Positiv = b;
                m_Value = mgb;
            }
            public override string ToString()
            {
                return string.Format("{0}: Positiv {1} Value:{2}", GetType(), m_Positiv, m_Value);
            }
        }

        /// <summary>
        /// List order is meaningful: Get, IsPositiv and the index-based Add work by position, and
        /// the GetLast* methods return the last match in this order.
        /// </summary>
        public List<EqtGroupElt> m_LEqtGroupElt = new List<EqtGroupElt>();

        public float m_ZoomSignFactor = 1;

        public Color m_SignColor = Color.black;

        public CardGroup()
        {
            m_DecalCardX = 0;
            m_DecalCardY = 0;
        }

        /// <summary>
        /// Sets the flag on this group and then on every child, so the whole subtree is blocked or
        /// unblocked together.
        /// </summary>
        public override void BlockCardInput(bool _value)
        {
            m_InputCardBlocked = _value;
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                m_LEqtGroupElt[i].m_Value.BlockCardInput(_value);
        }

        //nt write into the list(client create list)
        public void GetLCardInGroup(ref List<Card> _LCard)
        {
            // Copies direct children only; their signs are dropped.
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                _LCard.Add(mgbge.m_Value);
        }

        /// <summary>
        /// Unlike the other forwarding methods, this one skips null children and does not call the
        /// base implementation.
        /// </summary>
        public override void SetPhantom(bool _b)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                if (mgbge.m_Value!=null)
                mgbge.m_Value.SetPhantom(_b);
        }
        /// <summary>
        /// Applies the base card first, then every child, in list order.
        /// </summary>
        public override void SetAlpha(float _a)
        {
            base.SetAlpha(_a);
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.SetAlpha(_a);
        }
        public override void ShowCard(bool _b)
        {
            base.ShowCard(_b);
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.ShowCard(_b);
        }
        /// <summary>
        /// Only the children reload; the group itself has no base call here.
        /// </summary>
        public override void ReloadTex()
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.ReloadTex();
        }
        /// <summary>
        /// The group draws nothing itself. A hidden group hides its whole subtree, even children
        /// whose own show flag is set.
        /// </summary>
        public override void DrawCard()
        {
            if (!m_ShowCard) return;

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.DrawCard();
        }

        //ajoute toujours positivement
        public virtual void Add(Card _Card)
        {
            // Resolves to the three-argument overload with _OnLeft defaulting to false, so the
            // card is appended at the end.
            Add(_Card, true);
            return;
        }

        //with specific index 
        public virtual void Add(Card _Card, bool _Positiv, int index)
        {
            // A negative index is ignored silently. An index above Count makes List.Insert throw
            // ArgumentOutOfRangeException.
            if (index >= 0)
            {
                EqtGroupElt eqtgrpelt = new EqtGroupElt(_Positiv, _Card);
                m_LEqtGroupElt.Insert(index, eqtgrpelt);
                // The parent link is set only after the element is in the list.
                eqtgrpelt.m_Value.parent = this;
            }
        }

        /// <summary>
        /// _OnLeft true puts the card at position 0, shifting every existing index up by one.
        /// </summary>
        public virtual void Add(Card _Card, bool _Positiv, bool _OnLeft = false)
        {
            EqtGroupElt eqtgrpelt = new EqtGroupElt(_Positiv, _Card);
            if (_OnLeft)
                m_LEqtGroupElt.Insert(0, eqtgrpelt);
            else
                m_LEqtGroupElt.Add(eqtgrpelt);
            eqtgrpelt.m_Value.parent = this;
            return;
           
           
        }

        /// <summary>
        /// Only empties the list: children keep their parent link and are not killed.
        /// </summary>
        public virtual void Clear()
        {
            m_LEqtGroupElt.Clear();
        }

        public virtual int Count()
        {
            return m_LEqtGroupElt.Count;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when _which is outside 0..Count()-1.
        /// </summary>
        public virtual Card Get(int _which)
        {
            return m_LEqtGroupElt[_which].m_Value;
        }
        public virtual bool IsPositiv(int _which)
        {
            return m_LEqtGroupElt[_which].m_Positiv;
        }

        //look if card is in the group
        public virtual bool CardIsInGroup(Card _Card)
        {
            // Uses reference equality, so an identical but separate card is not found.
            foreach (EqtGroupElt eqtgrpeltFind in m_LEqtGroupElt)
            {
                if (eqtgrpeltFind.m_Value == _Card)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first element holding this exact reference, or -1.
        /// </summary>
        public virtual int FindPositionOfCardInGroup(Card _Card)
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (m_LEqtGroupElt[i].m_Value == _Card)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns false both when the card is absent and when every occurrence is negative. If the
        /// same reference appears twice, one positive occurrence is enough.
        /// </summary>
        public virtual bool CardIsPositiv(Card _Card)
        {
            foreach (EqtGroupElt eqtgrpeltFind in m_LEqtGroupElt)
            {
                if (eqtgrpeltFind.m_Value == _Card)
                    if (eqtgrpeltFind.m_Positiv)
                    {
                        return true;
                    }
            }
            return false;
        }



        public virtual int CountPositiv()
        {
            int nbpos = 0;
            foreach (EqtGroupElt eqtgrpelt in m_LEqtGroupElt)
            {
                if (eqtgrpelt.m_Positiv)
                    nbpos++;
            }
            return nbpos;
        }
        public virtual int CountNegativ()
        {
            // Example: 5 elements with 3 positive gives 2.
            return Count() - CountPositiv();
        }

        /// <summary>
        /// Scans the whole list so that the last negative element wins; returns null when there is
        /// none.
        /// </summary>
        public virtual Card GetLastNegativ()
        {
            Card mcb = null;
            foreach (EqtGroupElt eqtgrpelt in m_LEqtGroupElt)
            {
                if (!eqtgrpelt.m_Positiv)
                {
                    mcb = eqtgrpelt.m_Value;
                }
            }
            return mcb;
        }

        public virtual Card GetLastPositiv()
        {
            Card mcb = null;
            foreach (EqtGroupElt eqtgrpelt in m_LEqtGroupElt)
            {
                if (eqtgrpelt.m_Positiv)
                {
                    mcb = eqtgrpelt.m_Value;
                }
            }
            return mcb;
        }


        /// <summary>
        /// Always builds a base CardGroup, copies the graphic info and deep-clones every element in
        /// order. The clones' parent links are not set here.
        /// </summary>
        public override Card Clone()
        {
            CardGroup clone = new CardGroup();
            clone.CopyGraphicInfo(this);
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                clone.m_LEqtGroupElt.Add(mgbge.Clone());
            }
            return (Card)clone;
        }


        /// <summary>
        /// Sets this group's parent through the base call, then makes this group the parent of each
        /// child recursively.
        /// </summary>
        public override void ComputeParenthood(Card _parent)
        {
            base.ComputeParenthood(_parent);
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                mgbge.m_Value.ComputeParenthood(this);
            }
        }

        public override bool IsAGroup()
        {
            return true;
        }

        /// <summary>
        /// Removes only the first element that holds this exact reference. Returning right after
        /// Remove also keeps the foreach from continuing over the changed list, which would throw
        /// InvalidOperationException.
        /// </summary>
        public override void RemoveChild(Card _Card)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value == _Card)
                {
                    m_LEqtGroupElt.Remove(mgbge);                    
                    return;
                }
            }
        }


        /// <summary>
        /// Keeps the element's position and sign and swaps only the card; only the first matching
        /// reference is replaced.
        /// </summary>
        public override void ReplaceChild(Card _OldOne, Card _NewOne)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value == _OldOne)
                {
                    mgbge.m_Value = _NewOne;
                    _NewOne.parent = this;
                    return;
                }
            }
        }

        /// <summary>
        /// Compares the two groups as unordered collections. The runtime types must match exactly
        /// and the counts must be equal, and every element of _src must claim a different, not yet
        /// claimed element here with the same sign and an IsIdentic value. Example: (a + b - c)
        /// against (-c + a + b) is true. Source (a + a) against (a + b) is false, because the
        /// second a finds only b left unclaimed.
        /// </summary>
        public override bool IsIdentic(Card _src)
        {
            if (_src == null)
                return false;
            if (!TypeEqualsUtility.Equals(_src.GetType(), GetType()))
                return false;

            CardGroup src = (CardGroup)_src;
            if (src.m_LEqtGroupElt.Count != m_LEqtGroupElt.Count)
                return false;



            List<bool> LFound = new List<bool>();
            for (int iMcb = 0; iMcb < m_LEqtGroupElt.Count; iMcb++)
                LFound.Add(false);

            foreach (EqtGroupElt mgbge in src.m_LEqtGroupElt)
            {
                bool found = false;

                for (int iMcb = 0; iMcb < m_LEqtGroupElt.Count; iMcb++)
                {
                    if (!LFound[iMcb])
                    {

                        EqtGroupElt _mgbge = m_LEqtGroupElt[iMcb];


                        if (mgbge.m_Positiv == _mgbge.m_Positiv)
                            if (mgbge.m_Value.IsIdentic(_mgbge.m_Value))
                            {
                                LFound[iMcb] = true;
                                found = true;
                                break;
                            }

                    }
                }
                if (!found)
                    return false;
            }



            return true;
        }

        /// <summary>
        /// Same matching as IsIdentic, but children are compared through IsIdentic_Undo.
        /// </summary>
        public override bool IsIdentic_Undo(Card _src)
        {
            if (_src == null)
                return false;
            if (!TypeEqualsUtility.Equals(_src.GetType(), GetType()))
                return false;

            CardGroup src = (CardGroup)_src;
            if (src.m_LEqtGroupElt.Count != m_LEqtGroupElt.Count)
                return false;



            List<bool> LFound = new List<bool>();
            for (int iMcb = 0; iMcb < m_LEqtGroupElt.Count; iMcb++)
                LFound.Add(false);

            foreach (EqtGroupElt mgbge in src.m_LEqtGroupElt)
            {
                bool found = false;

                for (int iMcb = 0; iMcb < m_LEqtGroupElt.Count; iMcb++)
                {
                    if (!LFound[iMcb])
                    {

                        EqtGroupElt _mgbge = m_LEqtGroupElt[iMcb];


                        if (mgbge.m_Positiv == _mgbge.m_Positiv)
                            if (mgbge.m_Value.IsIdentic_Undo(_mgbge.m_Value))
                            {
                                LFound[iMcb] = true;
                                found = true;
                                break;
                            }

                    }
                }
                if (!found)
                    return false;
            }



            return true;
        }




        /// <summary>
        /// m_ZG2 and m_WG2 are read after the base call, so children are placed using the zoom and
        /// origin that call leaves on this group.
        /// </summary>
        public override void ComputeGlobal(Vector2 _Zoom, Vector2 _Pos)
        {
            base.ComputeGlobal(_Zoom, _Pos);
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.ComputeGlobal(m_ZG2, new Vector2(m_WG2.x, m_WG2.y));
        }


        /// <summary>
        /// The group itself is never returned, only a descendant. When several children report a
        /// hit, the last one in list order wins; null means no hit.
        /// </summary>
        public override Card FindCardAtPos(Vector2 _Where,float _Zoom)
        {
            Card mcbFound = null;

            Card mcbChildFind = null;

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {                
                mcbChildFind = mgbge.m_Value.FindCardAtPos(_Where, _Zoom);
                if (mcbChildFind != null)
                    mcbFound = mcbChildFind;
            }

            if (mcbFound != null) 
                return mcbFound;

            return null;
        }

        /// <summary>
        /// Descends only when the base test picks this group. _DistMin is shared by reference, so
        /// each child is compared against the best distance found so far. A child returning
        /// non-null replaces the result, otherwise the group itself is returned.
        /// </summary>
        public override Card FindNearestCardAtPos(ref float _DistMin, Vector2 _Where)
        {
            Card mcbFound = base.FindNearestCardAtPos(ref _DistMin,  _Where);
            if (mcbFound == this)
            {
                Card mcbChildFind = null;
                foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                {
                    mcbChildFind = mgbge.m_Value.FindNearestCardAtPos(ref _DistMin, _Where);
                    if (mcbChildFind != null)
                        mcbFound = mcbChildFind;
                }
            }
            return mcbFound;
        }




        /// <summary>
        /// Direct children only, one rectangle per child, in list order.
        /// </summary>
        public List<Rect> GetLRectVisible()
        {
            List<Rect> rl = new List<Rect>();
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                rl.Add(mgbge.m_Value.GetVisibleCardRect());
            }
            return rl;
        }
        /// <summary>
        /// Recursive. A nested group's descendants are added before the nested group's own
        /// rectangle, and m_WG2 is used instead of GetVisibleCardRect.
        /// </summary>
        public void GetLRectVisible2(ref List<Rect> _LRect)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value.IsAGroup())
                {
                    ((CardGroup)mgbge.m_Value).GetLRectVisible2(ref _LRect);
                }
                _LRect.Add(mgbge.m_Value.m_WG2);
            }
        }


        /// <summary>
        /// Counts the elements with the given sign; CountPositiv(false) gives the same number as
        /// CountNegativ.
        /// </summary>
        private int CountPositiv(bool _IsPositiv)
        {
            int nb = 0;
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Positiv == _IsPositiv)
                    nb++;
            }
            return nb;
        }


        public override void AddRemoveZero()
        {
            // When simplification is disabled, the whole subtree is skipped, not only this level.
            if (!m_CanSimplify)
                return;

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                mgbge.m_Value.AddRemoveZero();
            }
        }


        /// <summary>
        /// Unlike AddRemoveZero, there is no m_CanSimplify check here.
        /// </summary>
        public override void MultRemoveOne()
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                mgbge.m_Value.MultRemoveOne();
            }
        }


        //virtual in all case , to avoid user modified mult/add
        public virtual bool SimplifyOneIdenticNumberInAdd() { return false; }
        /// <summary>
        /// Both methods return false here, so the while loops below stop after one call. An
        /// override must eventually return false, or the loop never ends.
        /// </summary>
        public virtual bool SimplifyOneIdenticNumberInMult() { return false; }

        /// <summary>
        /// Bottom-up: children are simplified first, then this level repeats single steps until no
        /// more apply.
        /// </summary>
        public override void SimplifyIdenticNumbersInAdd()
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                mgbge.m_Value.SimplifyIdenticNumbersInAdd();
            }
            while (SimplifyOneIdenticNumberInAdd()) ;
        }





        public override void SimplifyIdenticNumbersInMult()
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.SimplifyIdenticNumbersInMult();
            while (SimplifyOneIdenticNumberInMult()) ;
        }


        


        //brackets with 1 CardElementAll may disappear
        public override void CheckBrackets()
        {
            // Only forwards to the children; this level itself keeps its brackets.
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.CheckBrackets();         
        }

        //return true if any card in group is moving
        public override bool IsMoving()
        {
           // Stops at the first moving child; an empty group is never moving.
           foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                if (mgbge.m_Value.IsMoving())
                    return true;
            return false;
        }




        /// <summary>
        /// Sums the children's counts; the group contributes nothing itself, so an empty group
        /// gives 0.
        /// </summary>
        public override int CountElt()
        {
            int nb=0;
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                nb+=mgbge.m_Value.CountElt();
            return nb;
        }

        public override void CountCard(ref int _NbFound, CardElementString _mces, bool _LookInCardCpxValue = false)
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                m_LEqtGroupElt[i].m_Value.CountCard(ref _NbFound, _mces, _LookInCardCpxValue);
        }
        public override void CountCard(List<Card> _LMcb, CardElementString _mces, bool _LookInCardCpxValue = false)
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                m_LEqtGroupElt[i].m_Value.CountCard(_LMcb, _mces, _LookInCardCpxValue);
        }

        /// <summary>
        /// Pre-order: a bracketed group is added before any bracketed descendant.
        /// </summary>
        public override void CountCardWithBracket(List<Card> _LMcb)
        {
            if (m_ShowBracket)
                _LMcb.Add(this);
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                m_LEqtGroupElt[i].m_Value.CountCardWithBracket(_LMcb);
        }

        /// <summary>
        /// Pre-order, as in CountCardWithBracket, but selected by LevelFunc.IsCardBubbleBracket.
        /// </summary>
        public override void CountCardWithBubbleBracket(List<Card> _LMcb)
        {
            if (LevelFunc.IsCardBubbleBracket(this))
                _LMcb.Add(this);

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
                mgbge.m_Value.CountCardWithBubbleBracket(_LMcb);
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses. Nested groups are searched first and
        /// then counted themselves if their type matches. The group the call starts from is never
        /// counted.
        /// </summary>
        public void CountCard(ref int _NbFound, Type _Type)
        {

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value.IsAGroup())
                {

                    ((CardGroup)mgbge.m_Value).CountCard(ref _NbFound, _Type);
                }
                if (TypeEqualsUtility.Equals(mgbge.m_Value.GetType(), _Type))
                    _NbFound++;

            }
        }



        /// <summary>
        /// Direct children only. The check relies on each child's parent link, so a card added
        /// without one is skipped.
        /// </summary>
        public virtual void GetLNumCard(ref List<Card> _List)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if ((mgbge.m_Value is CardElementNumber)&&(mgbge.m_Value.parent is CardGroupAdd))
                    _List.Add(mgbge.m_Value);
            }
        }

        /// <summary>
        /// Accepts CardElementString and its subclasses, and only those whose parent is a
        /// CardGroupAdd; direct children only.
        /// </summary>
        public virtual void GetLNumOrStrCard(ref List<Card> _List)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if ((mgbge.m_Value is CardElementString) ||
                    IsSubclassUtility.IsSubclassOf(mgbge.m_Value.GetType(), typeof(CardElementString)))
                {
                    if (mgbge.m_Value.parent is CardGroupAdd)
                        _List.Add(mgbge.m_Value);
                }
            }
        }


        /// <summary>
        /// Pre-order over every nested group. An Add group is listed before the Add groups inside
        /// it, and Add groups under Mult or other groups are also reached.
        /// </summary>
        public virtual void GetLGpAddRecursiv(ref List<CardGroupAdd> _LGpAdd)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value is CardGroupAdd)
                {
                    _LGpAdd.Add((CardGroupAdd)mgbge.m_Value);
                    ((CardGroup)mgbge.m_Value).GetLGpAddRecursiv(ref _LGpAdd);
                }
                else
                    if (mgbge.m_Value.IsAGroup())
                    {
                        ((CardGroup)mgbge.m_Value).GetLGpAddRecursiv(ref _LGpAdd);
                    }
            }


        }

        /// <summary>
        /// Same walk as GetLGpAddRecursiv, collecting Mult groups instead.
        /// </summary>
        public virtual void GetLGpMultRecursiv(ref List<CardGroupMult> _LGpMult)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value is CardGroupMult)
                {
                    _LGpMult.Add((CardGroupMult)(mgbge.m_Value));
                    ((CardGroup)mgbge.m_Value).GetLGpMultRecursiv(ref _LGpMult);
                }
                else
                    if (mgbge.m_Value.IsAGroup())
                    {
                        ((CardGroup)mgbge.m_Value).GetLGpMultRecursiv(ref _LGpMult);
                    }
            }


        }


        /// <summary>
        /// Descends only through Add groups. A Mult group found is listed but not searched, so Mult
        /// groups nested inside Mult groups are not collected.
        /// </summary>
        public virtual void GetLGpMult(ref List<CardGroupMult> _LGpMult)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if ((mgbge.m_Value is CardGroupMult))
                {
                    _LGpMult.Add((CardGroupMult)(mgbge.m_Value));
                }
                else
                    if ((mgbge.m_Value is CardGroupAdd))
                    {
                        ((CardGroupAdd)(mgbge.m_Value)).GetLGpMult(ref _LGpMult);
                    }
            }
        }

        
        /// <summary>
        /// Descends through Add and Mult groups; complex elements are listed but not searched
        /// inside.
        /// </summary>
        public virtual void GetLGpCpx(ref List<CardElementComplex> _LGpCpx)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if ((mgbge.m_Value is CardElementComplex))
                {
                    _LGpCpx.Add((CardElementComplex)(mgbge.m_Value));
                }
                else
                    if ((mgbge.m_Value is CardGroupAdd))
                    {
                        ((CardGroupAdd)(mgbge.m_Value)).GetLGpCpx(ref _LGpCpx);
                    }
                    else
                        if ((mgbge.m_Value is CardGroupMult))
                        {
                            ((CardGroupMult)(mgbge.m_Value)).GetLGpCpx(ref _LGpCpx);
                        }
            }
        }



        //get _LGpAdd with only card element
        public virtual void GetLGpBracket(ref List<CardGroupAdd> _List)
        {
            // Direct children only; an Add group qualifies when its m_CanSimplify is false.
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                if (mgbge.m_Value is CardGroupAdd)
                {
                    CardGroupAdd mgbga = (CardGroupAdd)mgbge.m_Value;
                    if (!mgbga.m_CanSimplify)
                        _List.Add(mgbga);
                }
            }
        }


        /// <summary>
        /// No-op here; the base group ignores both ApplyDiv and ApplyMult.
        /// </summary>
        public virtual void ApplyDiv(Card _Card)
        {
        }
        public virtual void ApplyMult(Card _Card)
        {
        }




        /// <summary>
        /// Collects leaves only in depth-first order; groups themselves are never added.
        /// </summary>
        public void GetAllChildRecus(ref List<Card> _ListMcb)
        {
            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {

                if (mgbge.m_Value.IsAGroup())
                    ((CardGroup)mgbge.m_Value).GetAllChildRecus(ref _ListMcb);
                else
                    _ListMcb.Add(mgbge.m_Value);
            }

        }




        public override string ToString()
        {
            // Base text followed by each element's sign and value.
            StringBuilder sr = new StringBuilder();
            sr.Append(base.ToString());

            foreach (EqtGroupElt mgbge in m_LEqtGroupElt)
            {
                sr.Append(" ").Append(mgbge);
            }
            return sr.ToString();
        }

        /// <summary>
        /// The base group never reports a denominator.
        /// </summary>
        public virtual bool ContainDeno()
        {
            return false;
        }

        //by reference look only for same element except sign !
        public bool ContainCard(Card _card)
        {
            // Direct children only, by reference.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (_card == m_LEqtGroupElt[i].m_Value)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Depth-first by reference: each child is checked first, then searched if it is a group.
        /// </summary>
        public bool ContainCardRecurs(Card _card)
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (_card == m_LEqtGroupElt[i].m_Value)
                    return true;

                if (m_LEqtGroupElt[i].m_Value.IsAGroup())
                {
                    if (((CardGroup)m_LEqtGroupElt[i].m_Value).ContainCardRecurs(_card))
                        return true;

                }
            }
            return false;
        }


        /// <summary>
        /// At this level it only recurses into child groups. Work done at each level comes from
        /// overrides reached through this virtual call.
        /// </summary>
        protected virtual void FreezeBubbleAnimRecursive(bool _DoFreeze)
        {
            foreach(EqtGroupElt elt in m_LEqtGroupElt)
            {
                CardGroup grp = elt.m_Value as CardGroup;
                if (grp!=null)
                {                    
                        grp.FreezeBubbleAnimRecursive(_DoFreeze);                    
                }
            }
        }

        //remove reference counting
        //to avoid memory leaks
        public override void Kill()
        {
            // Kills each child recursively and nulls the reference, but the entries stay in the
            // list. Count() is unchanged afterwards, and any method that dereferences children
            // would hit null.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
                if (m_LEqtGroupElt[i].m_Value != null)
                {
                    m_LEqtGroupElt[i].m_Value.Kill();
                    m_LEqtGroupElt[i].m_Value = null;

                }
            m_Tex = null;
        }

    }
}
