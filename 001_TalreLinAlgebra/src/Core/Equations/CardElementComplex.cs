/*
 * Wraps a detached copy of another card inside a card face, so that the card can be flipped,
 * compared, printed and drawn as one unit. The constructor copies and possibly unwraps the source
 * card. It loads the shared background textures on first use and picks a background index in
 * rotation. The card's side carries the sign: recto shows the wrapped card as it is, and verso
 * stands for its negation. Comparisons and Print swap the same and opposite tests according to
 * that side. Layout fits the wrapped card inside the frame in ComputeLocal, then passes this
 * card's global zoom and position down in ComputeGlobal.
 */
using System;
using System.Collections.Generic ;

using UnityEngine ;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;

using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardElementComplex : CardElementString
    {
        ////////////////////////////////////////////////////////
        #region DATA
        private static List<Texture2D>  m_LTexRecto     = new List<Texture2D>();
        private static List<Texture2D>  m_LTexVerso     = new List<Texture2D>();

        /// <summary>
        /// Background pair used instead of the numbered ones when the card type is Transparent. It
        /// is loaded once and shared by all instances.
        /// </summary>
        private static Texture2D        m_TexRectoT     = null;
        private static Texture2D        m_TexVersoT     = null;

        /// <summary>
        /// Inset in pixels kept free on every side when the wrapped card is scaled to fit in
        /// ComputeLocal.
        /// </summary>
        private static float            m_Border        = 5;
        /// <summary>
        /// Extra strip kept empty on the left on the verso side, which pushes the wrapped card to
        /// the right. It is not reserved on the recto side.
        /// </summary>
        public  static float            m_BorderSign    = 15;

        /// <summary>
        /// Number of numbered backgrounds. Both the load loop and the rotation in GetNewBgId depend
        /// on it.
        /// </summary>
        private static int              m_NbBgRand      = 4;
        /// <summary>
        /// Last background index handed out, shared across all instances.
        /// </summary>
        private static int              m_CurBgId       = 0;

        /// <summary>
        /// Copy of the card shown inside this one. Comparisons, printing, counting and layout all
        /// go through it.
        /// </summary>
        public Card m_CardValue ;
        /// <summary>
        /// Index into m_LTexRecto and m_LTexVerso, used when the card type is not Transparent.
        /// </summary>
        public int m_TexBgId;
        #endregion

        ///////////////////////////////////////////////////////////
        #region CREATE
        public CardElementComplex(Card _Card, CardPrototype.CardType _CardType, bool _getNewBgId = true)
        {
            // CardValue
            m_CardType = _CardType;
            // The source is cloned and the copy's parent is cleared, so the copy stands as its own
            // root inside this card.
            m_CardValue = _Card.Clone();
            m_CardValue.parent = null;
            // Runs before layout or comparison ever reads m_CardValue, so they see the unwrapped
            // card.
            SimplifyOnlyAddCardValue();
            
            // Sets the outer card's own string value. SetValue also looks up its prototype and
            // texture, and marks the card recto because "z" has no leading minus.
            SetValue("z");

            // Load Text if necessary
            if (m_LTexRecto.Count == 0)
            {
                // Resource names are numbered from 1, so i runs from 1 to m_NbBgRand while the
                // lists are indexed from 0.
                for (int i=1;i<m_NbBgRand+1;++i)
                {
                    m_LTexRecto.Add((Texture2D) Resources.Load(string.Format("Images/CartesCreees/CC{0}", i.ToString())));
                    m_LTexVerso.Add((Texture2D) Resources.Load(string.Format("Images/CartesCreees/CC{0}b", i.ToString())));
                }            
            }
            // A new card takes the next index in rotation. Clone passes false and gets the current
            // index, which it then overwrites with the source card's index.
            m_TexBgId = _getNewBgId ? GetNewBgId() : m_CurBgId;  // Calculate Tex Bg id

            // Load Transparent Texture
            if (m_TexRectoT == null)
            {
                m_TexRectoT = (Texture2D) Resources.Load("Images/CartesT/N_Bg");
                m_TexVersoT = (Texture2D) Resources.Load("Images/CartesT/NNeg_Bg");
            }

            // Marks the addition groups found inside the wrapped card so that their bubble
            // animation is frozen while they are shown in this card.
            FreezeAllBubblesAnim(true);
        }

        /// <summary>
        /// Advances before returning, so starting from 0 with four backgrounds, successive calls
        /// give 1, 2, 3, 0, 1.
        /// </summary>
        private int GetNewBgId()
        {
            m_CurBgId = (m_CurBgId + 1) % m_NbBgRand;
            return m_CurBgId;
        }

        private void FreezeAllBubblesAnim(bool _doFreeze)
        {
            // Only a group can hold bubble brackets, so any other wrapped card is left as it is.
            CardGroup cg = m_CardValue as CardGroup;
            if (cg != null)
            {
                List<Card> LcgcbAdd = new List<Card>();
                // Collects the cards reported by CountCardWithBubbleBracket. Each of them is
                // treated as a CardGroupAdd below.
                cg.CountCardWithBubbleBracket(LcgcbAdd);

                foreach (Card addd in LcgcbAdd)
                {
                    CardGroupAdd cgd = addd as CardGroupAdd;
                    cgd.m_FreezeBubbleAnim = true;

                    if (cgd.m_Bracket != null)
                    {
                        cgd.m_Bracket.m_FreezeBubbleAnim = _doFreeze;
                    }
                }
            }
        }

        /// <summary>
        /// Unwraps a sum that holds a single positive term: a CardGroupAdd containing only +(a·b)
        /// becomes a·b. A single negative term stays wrapped so that its sign is kept.
        /// </summary>
        private void SimplifyOnlyAddCardValue()
        {
            if (m_CardValue is CardGroupAdd)
            {
                CardGroupAdd cg = (CardGroupAdd)m_CardValue;
                if (1 == cg.m_LEqtGroupElt.Count)
                {
                    CardGroup.EqtGroupElt EqtGroupElt = cg.m_LEqtGroupElt[0];
                    if (EqtGroupElt.m_Positiv)
                    {
                        m_CardValue = EqtGroupElt.m_Value;
                        // The unwrapped term is detached from the group it came from.
                        m_CardValue.parent = null;
                    }
                }
            }
        }

        public override Card Clone() 
        { 
            // Passing false keeps the background rotation from advancing for a copy. The string
            // value is copied as well.
            CardElementComplex result = new CardElementComplex(m_CardValue, m_CardType, false) { m_StrValue = m_StrValue };
            result.CopyGraphicInfo(this);
            // The side is copied after construction because the constructor always leaves the card
            // recto through SetValue("z").
            result.m_IsRecto = m_IsRecto;
            result.m_TexBgId = m_TexBgId;
            return result; 
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region Action
        public override void Turn()
        {
            // Only the side flips and the wrapped card is untouched. Comparisons and Print read
            // m_IsRecto to decide the sign.
            m_IsRecto = (!m_IsRecto);
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region CALC
        // Local beginnig / des fils vers les parents
        public override void DrawCardOnly_LL(Rect _rdraw)    
        {
            Texture2D TexInBg;
            // The background depends on the card type and the side. _rdraw is not used: the card
            // is drawn at its global rect shifted by m_GraphicDecalage.
            if (m_CardType == CardPrototype.CardType.Transparent)
            {
                if (m_IsRecto)
                {
                    TexInBg = m_TexRectoT;
                }
                else
                {
                    TexInBg = m_TexVersoT;
                }
            }
            else
            {
                if (m_IsRecto)
                {
                    TexInBg = m_LTexRecto[m_TexBgId];
                }
                else
                {
                    TexInBg = m_LTexVerso[m_TexBgId];
                }
            }
            Rect rGuiDecalage = m_WG2;
            rGuiDecalage.x += m_GraphicDecalage.x;
            rGuiDecalage.y += m_GraphicDecalage.y;

            rGuiDecalage = GUIUtility.AdaptToScreenRect(rGuiDecalage);
            GUI.DrawTexture(rGuiDecalage, TexInBg);

            // The wrapped card is drawn after the background so that it appears on top.
            m_CardValue.DrawCard();
        }

        // Local beginnig / des fils vers les parents
        public override Vector2 ComputeLocal()  
        {
            // Base
            Vector2 OrigineSize = base.ComputeLocal() ;  // on calcule notre taille

            // Child
            m_CardValue.ComputeLocal();

            // Recalc Local Coordinate
            float lbdx = m_BorderSign;
            // On recto no sign strip is reserved, so the wrapped card is centred across the full
            // width.
            if (m_IsRecto)
            {
                lbdx = 0;
            }
            float ox = m_WL2.width - m_Border * 2 - lbdx;
            float oy = m_WL2.height - m_Border * 2;
            float Zx = ox / m_CardValue.m_WL2.width;
            float Zy = oy / m_CardValue.m_WL2.height;
            // The smaller ratio fits both dimensions while keeping the aspect. Example: a 128×128
            // verso card gives ox = 128−10−15 = 103 and oy = 118. A 200×100 wrapped card then
            // gives Zx = 0.515 and Zy = 1.18, so zoom = 0.515.
            float zoom = Mathf.Min(Zx, Zy);
            // Centres the scaled card in the area to the right of the sign strip. Continuing the
            // example, x = 143/2 − 0.515·200/2 = 20 and y = 64 − 25.75 = 38.25.
            m_CardValue.m_WL2.x = (float)(m_WL2.width+lbdx) / 2.0f - zoom * m_CardValue.m_WL2.width / 2;
            m_CardValue.m_WL2.y = (float)m_WL2.height / 2.0f - zoom * m_CardValue.m_WL2.height / 2;
            m_CardValue.m_ZL2.x = m_CardValue.m_ZL2.y = zoom;            

            return OrigineSize ;   // Principalement Utiliser par DotDot
        }

        // global beginnig / des parents vers les fils
        public override void ComputeGlobal(Vector2 _Zoom, Vector2 _Pos)
        {
            base.ComputeGlobal(_Zoom, _Pos);  // on calcule notre position global
            Vector2 nPos = new Vector2();
            nPos.x = m_WG2.x;
            nPos.y = m_WG2.y;
            // The wrapped card's local rect was set relative to this card in ComputeLocal. It
            // therefore receives this card's global zoom and top-left as its origin, so
            // ComputeLocal must run before this method.
            m_CardValue.ComputeGlobal(m_ZG2, nPos);
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region LOGIQUE
        public override bool IsIdentic(Card _src)
        {
            // Identity here means equal value, so a complex card counts as identic to any card
            // with the same value, whether complex or not. IsIdentic_Undo additionally requires
            // the other card to be complex.
            return IsSameValue(_src);
        }
        public override bool IsIdentic_Undo(Card _src)
        {
            if (IsSameValue(_src)==false)
                return false;
            if ((_src is CardElementComplex) == false)
                return false;            
            return true;
        }

        public override bool IsSameValue(Card _src) 
        {
            if (_src is CardElementComplex)
            {
                // A verso card stands for the negation of its wrapped card. When both cards are on
                // the same side, the inner cards are compared directly. When the sides differ,
                // equality means the inner cards are opposites, so recto(a) equals verso(−a).
                if (m_IsRecto == _src.m_IsRecto)
                    return m_CardValue.IsSameValue(((CardElementComplex)_src).m_CardValue);  
                else
                    return m_CardValue.IsOppositeValue(((CardElementComplex)_src).m_CardValue);  
            }
            else
            {
                // Against a plain card, a recto card compares its inner card as is. A verso card
                // asks whether its inner card is the opposite of the plain card.
                if (m_IsRecto)
                    return m_CardValue.IsSameValue(_src);
                else
                    return m_CardValue.IsOppositeValue(_src);
            }
        }

        public override bool IsOppositeValue(Card _src) 
        {
            // Mirror of IsSameValue with the same and opposite tests swapped in every branch.
            if (_src is CardElementComplex)
            {
                if (m_IsRecto == _src.m_IsRecto)
                    return m_CardValue.IsOppositeValue(((CardElementComplex)_src).m_CardValue);  
                else
                    return m_CardValue.IsSameValue(((CardElementComplex)_src).m_CardValue);
            }
            else
            {
                if (m_IsRecto)
                    return m_CardValue.IsOppositeValue(_src);
                else
                    return m_CardValue.IsSameValue(_src);
            }
        }

        public override TalreLin.Algebra.Core.Equations.Card.ComparedAbsoluteValue CompareAbsoluteValue(Card _src)
        {
            // Same value is tested first, so a card that passes both tests reports SameSign.
            if (IsSameValue(_src))
                return ComparedAbsoluteValue.SameSign;
            if (IsOppositeValue(_src))
                return ComparedAbsoluteValue.OppositeSign;            
            return ComparedAbsoluteValue.DifferentValue;
        }

        // Print Calc
        public override string Print()
        {
            // A verso card prints the inner card's text with a leading minus.
            string lbRes = m_CardValue.Print();
            if (m_IsRecto)
                return lbRes;
            return "-" + lbRes;
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region DETAILS
        public void Explose()
        {
            // Replaces this card in its parent group with a copy of the wrapped card, placed at
            // the same rects and laid out at unit zoom. Nothing happens when there is no parent. A
            // parent that is not a CardGroup makes this cast throw InvalidCastException.
            CardGroup cg = (CardGroup) parent;
            if (cg != null)
            {
                Card cChild = m_CardValue.Clone();
                cChild.m_WG2 = m_WG2;
                cChild.m_WL2 = m_WL2;

                cChild.ComputeLocal();
                cChild.ComputeGlobal(Vector2.one, Vector2.zero);

                cg.ReplaceChild(this, cChild);
            }
        }            
        #endregion

        /////////////////////////////////////////////////////////////
        #region COUNT
        public override void CountCard(ref int _NbFound, CardElementString mces, bool _LookInCardCpxValue = false)
        {
            // The outer card's own "z" value is never counted. The wrapped card is searched only
            // when the flag asks for it.
            if (_LookInCardCpxValue)
                m_CardValue.CountCard(ref _NbFound, mces, _LookInCardCpxValue);
        }

        public override void CountCard(List<Card> _LMcb, CardElementString mces, bool _LookInCardCpxValue = false)
        {
            // Same rule as the counting overload above, but matches are collected into _LMcb
            // instead of counted.
            if (_LookInCardCpxValue)
                m_CardValue.CountCard(_LMcb, mces, _LookInCardCpxValue);
        }
        #endregion
    }
}
