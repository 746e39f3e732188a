/*
 * Combines like terms of a sum, such as 2x and 3x into 5x, both when a term is dragged onto
 * another and during automatic simplification. GetRoot splits a term into a numeric coefficient
 * and a cloned remainder. CanExecute compares the dragged term's remainder with the other terms of
 * the same sum and registers a snap target for each match, saving their roots.
 * ExecuteSnappingDragEnd looks the drop target up among those roots and writes the summed
 * coefficient times the shared remainder in its place. TrySimplify merges single-letter terms of
 * each side through SimplifySide and NXAddNX.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using static TalreLin.Algebra.Utilities.MouseController;
using System.Collections.Generic;
using UnityEngine;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNXAddNX : RlRuleSnapTargetBase
    {
        /// <summary>
        /// A term split into m_Scalar, the product of its numerator numbers, m_mcgm, clones of
        /// everything else, and m_mcb, the original card, which is later used to find the drop
        /// target's root.
        /// </summary>
        public class RootScalar
        {
            public float m_Scalar;
            public CardGroupMult m_mcgm;
            public Card m_mcb;
            public RootScalar()
            {
                m_Scalar = 1;
                m_mcgm = new CardGroupMult();
            }
        };
        protected Logger m_Logger = LogManager.getLogger(typeof(RlRuleNXAddNX), Level.Error);
        List<RootScalar> m_LRootScalar = new List<RootScalar>();
        /// <summary>
        /// Root of the dragged term, set by CanExecute and read by ExecuteSnappingDragEnd, which
        /// reuses its m_mcgm in the new term.
        /// </summary>
        private RootScalar m_RootToCompare;
        /// <summary>
        /// Two factors match only when they sit on the same side of the fraction bar and
        /// IsSameValue accepts their values.
        /// </summary>
        bool MemberAreEquivalent(CardGroup.EqtGroupElt ege1, CardGroup.EqtGroupElt ege2)
        {
            if (ege1.m_Positiv != ege2.m_Positiv)
                return false;
            if (ege1.m_Value.IsSameValue(ege2.m_Value))
                return true;
            return false;
        }
        /// <summary>
        /// Order does not matter here. Each factor of the first root must pair with a not yet used
        /// factor of the second, so x·y matches y·x but x·x does not match x·y. Roots of different
        /// size never match, and neither do empty roots, such as that of a product of positive
        /// numbers. Pairing is greedy and takes the first free match.
        /// </summary>
        bool RootAreEquivalent(CardGroupMult _mcgm1, CardGroupMult _mcgm2)
        {
            if (_mcgm1.m_LEqtGroupElt.Count != _mcgm2.m_LEqtGroupElt.Count || _mcgm1.m_LEqtGroupElt.Count == 0)
                return false;
            bool[] bMapping = new bool[_mcgm1.m_LEqtGroupElt.Count];
            for (int _i = 0; _i < bMapping.Length; ++_i)
                bMapping[_i] = false;
            for (int _i1 = 0; _i1 < _mcgm1.m_LEqtGroupElt.Count; ++_i1)
            {
                int _i2;
                bool bErr = false;
                for (_i2 = 0; _i2 < _mcgm2.m_LEqtGroupElt.Count; ++_i2)
                {
                    if (!bMapping[_i2] &&
                         MemberAreEquivalent(_mcgm1.m_LEqtGroupElt[_i1], _mcgm2.m_LEqtGroupElt[_i2]))
                    {
                        // bErr marks a found partner; leaving the inner loop without one rejects
                        // the whole comparison.
                        bErr = true;
                        bMapping[_i2] = true;
                        break;
                    }

                }
                if (!bErr)
                    return false;
            }

            return true;
        }
        RootScalar GetRoot(Card _src)
        {
            RootScalar rs = new RootScalar();
            rs.m_mcb = _src;
            // Positive numbers are multiplied into the scalar, while denominator factors and
            // non-number factors are cloned into the root. So 3·x·2 gives scalar 6 and root x, and
            // 3·x/2 gives scalar 3 and root x/2.
            if (_src is CardGroupMult)
            {
                CardGroupMult mcg = (CardGroupMult)_src;
                for (int _i = 0; _i < mcg.m_LEqtGroupElt.Count; ++_i)
                {
                    if (mcg.m_LEqtGroupElt[_i].m_Positiv == false || (!(mcg.m_LEqtGroupElt[_i].m_Value is CardElementNumber)))
                        rs.m_mcgm.Add(mcg.m_LEqtGroupElt[_i].m_Value.Clone(), mcg.m_LEqtGroupElt[_i].m_Positiv, false);
                    else
                        rs.m_Scalar *= ((CardElementNumber)mcg.m_LEqtGroupElt[_i].m_Value).m_Value;
                }
                return rs;
            }

            // Any other card becomes a one-factor root with scalar 1, so a bare x counts as 1·x.
            Card mcb = _src.Clone();
            rs.m_mcgm.Add(mcb.Clone());
            return rs;
        }
        /// <summary>
        /// True for a product with more numerator than denominator factors whose first numerator
        /// factor is a number, as in 2·x.
        /// </summary>
        bool CardIsMultStartingByNum(Card _Card)
        {
            if (_Card is CardGroupMult)
            {
                CardGroupMult cgm = (CardGroupMult)_Card;
                if (cgm.CountPositiv() > cgm.CountNegativ())
                {
                    foreach (CardGroup.EqtGroupElt e in cgm.m_LEqtGroupElt)
                    {
                        if (e.m_Positiv == true)
                            return e.m_Value is CardElementNumber;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The rectangle starts as the target's m_WG2 and moves by one card width scaled by the
        /// target's m_ZG2.x. If neither term or both terms lead with a number, x is unchanged. If
        /// only the target does, the rectangle moves right. If only the dragged term does, it moves
        /// left and widens by the same amount.
        /// </summary>
        Rect DetectTargetPosition(Card _CardMoved, Card _CardTarget)
        {
            Rect rTmp = new Rect();
            rTmp.x = _CardTarget.m_WG2.x;
            rTmp.y = _CardTarget.m_WG2.y;
            rTmp.width = _CardTarget.m_WG2.width;
            rTmp.height = _CardTarget.m_WG2.height;
            bool b1 = CardIsMultStartingByNum(_CardMoved);
            bool b2 = CardIsMultStartingByNum(_CardTarget);
            if (!b1)
            {
                rTmp.x += AppStatusManager.CardSize * _CardTarget.m_ZG2.x;
            }
            if (!b2)
            {
                rTmp.x -= AppStatusManager.CardSize * _CardTarget.m_ZG2.x;
                if (b1)
                    rTmp.width += AppStatusManager.CardSize * _CardTarget.m_ZG2.x;
            }
            return rTmp;
        }
        /// <summary>
        /// A product of more than two factors may take part only with at most one number above the
        /// bar and one below it: 2·x·y passes, 2·3·x does not. Anything that isn't a product, null
        /// included, passes.
        /// </summary>
        private bool GroupMultCanBeAdded(Card _card)
        {
            if (_card is CardGroupMult && ((CardGroupMult)_card).m_LEqtGroupElt.Count > 2)
            {
                int counterPositiv = 0;
                int counterNegative = 0;
                foreach (CardGroup.EqtGroupElt eltGroup in ((CardGroupMult)_card).m_LEqtGroupElt)
                {
                    CardElementNumber cardElementNumber = eltGroup.m_Value as CardElementNumber;
                    if ((cardElementNumber != null) && (!eltGroup.m_Positiv))
                    {
                        counterNegative++;
                    }
                    if ((cardElementNumber != null) && (eltGroup.m_Positiv))
                    {
                        counterPositiv++;
                    }
                }

                if (counterPositiv <= 1 && counterNegative <= 1)
                {
                    return true;
                }

                return false;
            }
            else
            {
                return true;
            }
        }
        public override bool CanExecute(Evt _Evt, Card _Card)
        {
            bool canExecute = false;
            m_CardStart = null;
            StartSnapTarget();

            if (_Card == null)
                return false;
            if (LevelFunc.CardIsOnDeck(_Card))
                return false;

            // The nearest enclosing sum holds the candidate like terms.
            Card startGroup = _Card.GetParent(typeof(CardGroupAdd));

            if (startGroup == null)
                return false;
            CardGroupAdd cga = (CardGroupAdd)startGroup;


            int nbStageStartGroup = startGroup.CountLevel();

            int nbStageCardStart = _Card.CountLevel();
            // Climbs one level fewer than the depth gap, so m_CardStart is the term directly under
            // that sum; a card two levels below the sum climbs one level to its product.
            int stageForStart = nbStageCardStart - nbStageStartGroup - 1;
            m_CardStart = _Card.GetParent(stageForStart);

            CardGroupMult cgm2test = m_CardStart as CardGroupMult;
            // m_CardStart may not be a product; the cast then yields null, which
            // GroupMultCanBeAdded lets through.
            if (!GroupMultCanBeAdded(cgm2test))
                return false;


            m_RootToCompare = GetRoot(m_CardStart);

            foreach (CardGroup.EqtGroupElt _ege in cga.m_LEqtGroupElt)
            {

                if (_ege.m_Value != m_CardStart)
                {
                    RootScalar temp = GetRoot(_ege.m_Value);
                    if (RootAreEquivalent(m_RootToCompare.m_mcgm, temp.m_mcgm))
                    {
                        Rect rstaTmp = DetectTargetPosition(m_CardStart, _ege.m_Value);
                        if (GroupMultCanBeAdded(_ege.m_Value))
                        {

                            // The target goes into the rule's own list and the snap manager, and
                            // its root is saved so the drop can read back its coefficient.
                            RlSnapTarget snapTarget = new RlSnapTarget(rstaTmp, this, _ege.m_Value, RlSnapTarget.Orientation.Complete);
                            m_LSnapTarget.Add(snapTarget);
                            RlSnapMgr.AddSnapTarget(snapTarget);
                            m_LRootScalar.Add(temp);
                            canExecute = true;
                        }

                    }
                }
            }
            return canExecute;
        }

        public override void ExecuteDragStart(Evt _Evt, Card _Card)
        {
            m_CardStart.SetPhantom(true);
        }
        public override bool ExecuteSnappingDragEnd(Evt _Evt, Card _Card)
        {
            LevelController.AddAMove();
            m_CardStart.SetPhantom(false);
            // The drop target stands in for the passed card for the rest of the method.
            _Card = m_RSTFound.m_AssociatedCard;
            RootScalar rs2 = null;
            for (int i = 0; i < m_LRootScalar.Count; ++i)
            {
                // Roots are matched by reference to the original card; when several match, the
                // last one wins.
                if (m_LRootScalar[i].m_mcb == m_RSTFound.m_AssociatedCard)
                {
                    rs2 = m_LRootScalar[i];
                }
            }
            if (rs2 == null)
            {
                m_Logger.Debug("Target Non trouvée dans Rule NAaddNAtoNA");
                return false;
            }
            float scalarOfX = m_RootToCompare.m_Scalar;
            Card CornerValue;
            float thatScCard = rs2.m_Scalar;
            // Coefficients add as floats. Dragging 2·x onto 3·x gives the number 5 followed by the
            // root group x.
            CornerValue = new CardElementNumber(scalarOfX + thatScCard, RlRuleMgr.GetPreferedCardType());
            CardGroupMult newGroup = new CardGroupMult();
            newGroup.Add(CornerValue);
            newGroup.Add(m_RootToCompare.m_mcgm);

            // When the target is nested in a product deeper than the board level, that whole
            // product is replaced.
            if ((_Card.parent is CardGroupMult) &&
                (_Card.parent.CountLevel() > Card.m_BoardLevel))
            {
                _Card = _Card.parent;
            }

            // The new term takes the target's place before the dragged term is removed, and then
            // inherits the target's geometry.
            _Card.parent.ReplaceChild(_Card, newGroup);

            m_CardStart.parent.RemoveChild(m_CardStart);

            newGroup.m_WG2 = _Card.m_WG2;
            newGroup.m_WL2 = _Card.m_WG2;
            newGroup.m_ZG2 = _Card.m_ZG2;
            newGroup.m_ZL2 = _Card.m_ZL2;
            LevelController.instance.ActivateDplMgr(false);
            StartAction(new ActionRefreshBoard());
            return true;
        }

        public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
        {

            bool found = false;

            CardGroupAdd leftSide = _Eqt.m_LeftSide as CardGroupAdd;
            CardGroupAdd rightSide = _Eqt.m_RightSide as CardGroupAdd;
            bool b1 = false;
            bool b2 = false;
            // Each SimplifySide call merges at most one pair, so it repeats until a pass changes
            // nothing.
            do { b1 = SimplifySide(ref leftSide); if (b1) found = true; } while (b1);
            do { b2 = SimplifySide(ref rightSide); if (b2) found = true; } while (b2);
            return found;
        }

        private bool SimplifySide(ref CardGroupAdd _Gp)
        {
            List<CardGroupMult> lgm = new List<CardGroupMult>();
            _Gp.GetLGpMultRecursiv(ref lgm);
            string nx = "";
            List<string> addedNX = new List<string>();
            for (int i = 0; i < lgm.Count; ++i)
            {
                // Products for which IsNX returns an empty string are dropped, and the index steps
                // back so the next one isn't skipped.
                if (lgm[i].IsNX() == "")
                {
                    lgm.Remove(lgm[i]);
                    --i;
                }
            }
            for (int i = 0; i < lgm.Count; ++i)
            {
                // The letter is read before SimplifyMult folds the numbers, and addedNX[i] stays
                // aligned with lgm[i].
                nx = lgm[i].IsNX();
                addedNX.Add(nx);
                SimplifyMult(lgm[i]);
            }

            for (int i = 0; i < addedNX.Count; ++i)
            {
                for (int j = i + 1; j < addedNX.Count; ++j)
                {
                    // Two products with the same letter are merged at once and the pass ends,
                    // since the sum has changed.
                    if (addedNX[i] == addedNX[j])
                    {
                        if (NXAddNX(lgm[i], lgm[j]))
                            return true;
                    }
                }
            }

            // Next, a bare letter card in the sum is merged with a product of the same letter.
            for (int i = 0; i < addedNX.Count; ++i)
            {
                for (int j = 0; j < _Gp.m_LEqtGroupElt.Count; ++j)
                {
                    if (!_Gp.m_LEqtGroupElt[j].m_Value.IsAGroup())
                    {
                        if (_Gp.m_LEqtGroupElt[j].m_Value is CardElementString)
                        {
                            CardElementString _cacurr = _Gp.m_LEqtGroupElt[j].m_Value as CardElementString;

                            string s2 = "";
                            int sca = 1;
                            // A recto card counts as +1 with its string as the letter; otherwise
                            // the second character of its string is the letter and it counts as
                            // -1.
                            if (_cacurr.m_IsRecto)
                            {
                                s2 = _cacurr.m_StrValue;
                            }
                            else
                            {
                                s2 = _cacurr.m_StrValue[1].ToString();
                                sca = -1;
                            }

                            if (addedNX[i] == s2)
                            {
                                // The bare letter is wrapped in a temporary letter·coefficient
                                // product so NXAddNX can read it. That product has no parent, so
                                // NXAddNX uses the other term's sum, and on success the bare card
                                // is removed here.
                                CardGroupMult cgm = new CardGroupMult();
                                cgm.Add(new CardElementString(s2, CardPrototype.CardType.Transparent));
                                cgm.Add(new CardElementNumber(sca, CardPrototype.CardType.Transparent));
                                if (NXAddNX(lgm[i], cgm))
                                {
                                    _Gp.RemoveChild(_cacurr);
                                    return true;
                                }
                            }
                        }
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Replaces all numerator numbers of the product with one card holding their integer
        /// product, added at the end. So 2·x·3 becomes x·6, and 1·x becomes x, because a product of
        /// 1 is not re-added.
        /// </summary>
        void SimplifyMult(CardGroupMult _Gp)
        {
            int scalar = 1;
            List<Card> removeList = new List<Card>();
            foreach (CardGroup.EqtGroupElt e in _Gp.m_LEqtGroupElt)
            {
                if (e.m_Value is CardElementNumber && e.m_Positiv)
                {
                    scalar = scalar * ((CardElementNumber)e.m_Value).m_ValueAsInt;
                    removeList.Add(e.m_Value);
                }
            }
            foreach (Card c in removeList)
            {
                _Gp.RemoveChild(c);
            }
            if (scalar != 1)
                _Gp.Add(new CardElementNumber(scalar, CardPrototype.CardType.Transparent));

        }

        /// <summary>
        /// Each product's coefficient is the product of its integer numbers, negated once per verso
        /// letter; any denominator factor cancels the merge. For example, 3·x with a verso x·2
        /// gives 3 + (-2) = 1 and the term x·1.
        /// </summary>
        public bool NXAddNX(CardGroupMult _Gp1, CardGroupMult _Gp2)
        {
            int part1 = 1;
            foreach (CardGroup.EqtGroupElt e in _Gp1.m_LEqtGroupElt)
            {
                if (e.m_Positiv == false)
                    return false;
                if (e.m_Value is CardElementNumber)
                {
                    part1 = part1 * ((CardElementNumber)e.m_Value).m_ValueAsInt;
                }
                if (e.m_Value is CardElementString && e.m_Value.m_IsRecto == false)
                    part1 = part1 * -1;
            }
            int part2 = 1;
            foreach (CardGroup.EqtGroupElt e in _Gp2.m_LEqtGroupElt)
            {
                if (e.m_Positiv == false)
                    return false;
                if (e.m_Value is CardElementNumber)
                {
                    part2 = part2 * ((CardElementNumber)e.m_Value).m_ValueAsInt;
                }
                if (e.m_Value is CardElementString && e.m_Value.m_IsRecto == false)
                    part2 = part2 * -1;
            }
            int sum = part1 + part2;


            CardGroupAdd parent = (_Gp1.parent) as CardGroupAdd;
            if (parent == null)
                parent = (_Gp2.parent) as CardGroupAdd;
            // Only two terms of this one sum are merged; a term of another sum, nested in a
            // bracket or a product, is left alone.
            if (parent == null || (_Gp1.parent != null && _Gp1.parent != parent) || (_Gp2.parent != null && _Gp2.parent != parent))
                return false;
            if (parent != null)
            {
                // Opposite terms cancel into a clone of the zero card.
                if (sum == 0)
                {
                    parent.RemoveChild(_Gp1);
                    parent.RemoveChild(_Gp2);
                    parent.Add(CardPrototypeBank.m_CardZero.Clone());
                }
                else
                {
                    CardGroupMult cgm = new CardGroupMult();
                    // The merged term reuses the first product's letter with the summed
                    // coefficient and is appended to the sum.
                    cgm.Add(new CardElementString(_Gp1.IsNX(), CardPrototype.CardType.Transparent));
                    cgm.Add(new CardElementNumber(sum, CardPrototype.CardType.Transparent));
                    parent.RemoveChild(_Gp1);
                    parent.RemoveChild(_Gp2);
                    parent.Add(cgm);
                }

            }
            return true;
        }
    }
}
