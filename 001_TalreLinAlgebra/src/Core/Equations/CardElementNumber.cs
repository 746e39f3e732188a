/*
 * Holds a card whose value is a float, kept in step with the base class's string value and
 * prototype through the m_Value setter. The constructor splits the rounded-up magnitude into a
 * tens digit and a units digit. UpdateDigitsSign then puts the sign on the leading nonzero digit,
 * and it runs again after every negation. Drawing first delegates to the base card. For magnitudes
 * of 9.5 or more it then overlays the two digit textures, and wraps negative values in parentheses
 * except on Pokemon cards.
 */
using System;

using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;

using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations {
    public class CardElementNumber : CardElementString {

        protected float m_PValue ;
        public float m_Value {
            get {
                return m_PValue;
            }
            set {
                // Every assignment rewrites m_StrValue through SetValue, so the prototype lookup
                // and the side always follow the number's sign. For example, −3 gives "-3", which
                // makes the card verso.
                m_PValue = value;
                SetValue(m_PValue.ToString());
            }
        }

        public int m_ValueAsInt {
            get {
                // Parses the string form, so the value must be a whole number. int.Parse throws
                // FormatException on text such as "2.5".
                return int.Parse(m_StrValue);
            }
        }

        /// <summary>
        /// Digits used only by the two-digit overlay in DrawCardOnly_LL. The sign sits on
        /// m_TensDigit when it is nonzero, and on m_UnitsDigit otherwise.
        /// </summary>
        public int m_TensDigit;
        public int m_UnitsDigit;

        public bool Is0() {
            return m_Value == 0;
        }

        public CardElementNumber(float _value, CardPrototype.CardType _CardType) {
            // The type is set before m_Value because the setter's SetValue looks up the prototype
            // by both string and type.
            m_CardType = _CardType;
            m_Value = _value ;
            
            int tcbint = Mathf.CeilToInt(Mathf.Abs(m_Value));
            // Example: −23 gives tcbint = 23, tens 2 and units 3, and UpdateDigitsSign then makes
            // the tens digit −2. A value of −5 gives tens 0, so the units digit becomes −5.
            m_TensDigit = Mathf.CeilToInt(tcbint / 10);
            m_UnitsDigit = tcbint % 10;
            UpdateDigitsSign();
        }

        public override Card Clone() { 
            // The constructor recomputes the digits and string from m_Value, and the explicit
            // m_StrValue copy then keeps the source's exact text.
            CardElementNumber result = new CardElementNumber(m_Value, m_CardType) { m_StrValue = m_StrValue };
            result.CopyGraphicInfo(this);
            result.m_ShowCard = m_ShowCard;
            result.m_InputCardBlocked = m_InputCardBlocked;        
            return result; 
        }



        /////////////////////////////////////////////////////////////
        #region ACTION
        public override Card Negate()
        {
            // Unlike the base class, which returns a new product group, this changes the card
            // itself and returns it.
            m_Value = -m_Value;
            UpdateDigitsSign();
            return this;
        }        
        public override void Turn()
        {
            // Flipping the side of a number negates it, so the string, the side and the digit
            // signs all change together.
            m_Value = -m_Value;
            UpdateDigitsSign();
        }
        #endregion


        /////////////////////////////////////////////////////////////
        #region LOGIQUE
        protected void UpdateDigitsSign() {
            // Only the leading nonzero digit carries the sign. Abs strips the sign first, so
            // repeated calls do not stack it.
            if (m_TensDigit != 0) {
                m_TensDigit = Mathf.CeilToInt(Mathf.Abs(m_TensDigit) * Mathf.Sign(m_Value));
            } else {
                m_UnitsDigit = Mathf.CeilToInt(Mathf.Abs(m_UnitsDigit) * Mathf.Sign(m_Value));
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region CALC
        // Local beginnig / des fils vers les parents
        public override void DrawCardOnly_LL(Rect _rdraw) {
            base.DrawCardOnly_LL(_rdraw);
            // Values from 9.5 upward in magnitude get a two-digit overlay drawn on top of the base
            // texture.
            if (Mathf.Abs(m_Value) >= 9.5f) {
                Rect g = GUIUtility.AdaptToScreenRect(GetVisibleCardRect());
                // Negative numbers get brackets on all types except Pokemon.
                bool hasBraces = m_Value < 0 && m_CardType != CardPrototype.CardType.Pokemon;
                _rdraw.width *= 0.5f;
                _rdraw.height *= 0.5f;
                // The overlay uses a half-size rect moved down by a quarter of the visible card
                // height, which places it in the lower half of the card.
                _rdraw.center = new Vector2(_rdraw.center.x, _rdraw.center.y + g.height / 4);

                float alpha = 0.15f;
                // Source rect that trims 15% from each edge of the digit texture.
                Rect rforScaleImage = new Rect(alpha, alpha,
                                                    1.0f - alpha * 2, 1.0f - alpha * 2);
                int rBorderWidth = 0;
                // Example: a 128-wide draw rect becomes 64 wide after halving, so the border is
                // floor(0.15·64) = 9.
                rBorderWidth = Mathf.FloorToInt(alpha * _rdraw.width);

                if (hasBraces) {
                    Rect rBrClose = new Rect(_rdraw);
                    rBrClose.center = new Vector2(g.center.x - 0.42f * g.width, _rdraw.center.y);
                    // Graphics.DrawTexture is only called during Repaint events so the digits are
                    // not drawn on layout or input passes.
                    if (Event.current.type.Equals(EventType.Repaint)) {
                        Graphics.DrawTexture(rBrClose, CardPrototypeBank.m_TexNumCharsDict["("]);
                    }
                }

                Rect rTens = new Rect(_rdraw);
                if (m_CardType != CardPrototype.CardType.Pokemon) {              
                    // The horizontal offsets differ for Pokemon cards. When brackets are drawn,
                    // the digit positions are set from the visible card centre instead.
                    rTens.center = new Vector2(_rdraw.center.x + 0.1f * g.width, _rdraw.center.y);
                } else {
                    rTens.center = new Vector2(_rdraw.center.x + 0.05f * g.width, _rdraw.center.y);
                }                
                if (hasBraces) {
                    rTens.center = new Vector2(g.center.x - 0.12f * g.width, _rdraw.center.y);
                }

                if (Event.current.type.Equals(EventType.Repaint)) {
                    Graphics.DrawTexture(
                        rTens, 
                        prototype.GetNumericTexture(m_TensDigit),
                        rforScaleImage,
                        rBorderWidth,
                        rBorderWidth,
                        rBorderWidth,
                        rBorderWidth
                    );
                }

                Rect rUnits = new Rect(_rdraw);
                if (m_CardType != CardPrototype.CardType.Pokemon) {              
                    rUnits.center = new Vector2(_rdraw.center.x + 0.4f * g.width, _rdraw.center.y);
                } else {
                    rUnits.center = new Vector2(_rdraw.center.x + 0.45f * g.width, _rdraw.center.y);
                }                
                if (hasBraces) {
                    rUnits.center = new Vector2(g.center.x + 0.2f * g.width, _rdraw.center.y);
                }

                if (Event.current.type.Equals(EventType.Repaint)) {
                    Graphics.DrawTexture(
                        rUnits, 
                        prototype.GetNumericTexture(m_UnitsDigit),
                        rforScaleImage,
                        rBorderWidth,
                        rBorderWidth,
                        rBorderWidth,
                        rBorderWidth
                    );
                }

                if (hasBraces) {
                    Rect rBrOpen = new Rect(_rdraw);
                    // The ")" texture sits at the mirror position of the "(" texture, 0.42 of the
                    // visible width from the centre.
                    rBrOpen.center = new Vector2(g.center.x + 0.42f * g.width, _rdraw.center.y);
                    if (Event.current.type.Equals(EventType.Repaint)) {
                        Graphics.DrawTexture(rBrOpen, CardPrototypeBank.m_TexNumCharsDict[")"]);
                    }
                }
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region DEBUG
        public override string ToString() {
            // Reports the raw float rather than the string form.
            return string.Format("{0}, Value: {1}", base.ToString(), m_PValue);
        }
        #endregion
    }
}
