/*
 * Card whose value is a string such as "x" or "-x". SetValue finds the CardPrototype for that
 * string and card type, takes the side from a leading minus and sizes the card from the
 * prototype's texture. Comparisons work on these strings and treat a value and its minus-prefixed
 * form as opposites. Comparisons against groups and complex cards are left to those cards.
 * DrawCardOnly refreshes the texture for the current side, applies colour and offsets, then calls
 * the virtual DrawCardOnly_LL, which subclasses replace, and finally draws snap halos. The shadow
 * and snap textures are static, loaded lazily and cleared by Kill.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;

using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Equations {
    public class CardElementString : Card {

        /// <summary>
        /// Prototype found by SetValue, and again by ReloadTex, for the current string and card
        /// type. It supplies the textures, size offsets and card name.
        /// </summary>
        public CardPrototype prototype = null;       // Proto Card

        /// <summary>
        /// Value text. A leading '-' marks the verso (negative) side throughout this class.
        /// </summary>
        public string m_StrValue;

        /// <summary>
        /// When true, DrawCardOnly_LL draws m_LockTex centred over the card.
        /// </summary>
        public bool m_Locked = false;

        public float m_TimeStart = 0.0f;

        public List<Texture2D> m_LTex = null;

        /// <summary>
        /// Extra drawing step run by DrawCardOnly_LL on each call until its OnGUI returns false.
        /// </summary>
        public ActionStandard.ActionBase m_ActionDraw = null;

        public static Texture2D m_TexShadow = null;
        public static Texture2D m_TexShadow2 = null;
        public static Texture2D m_TexSnap = null;
        public static Texture2D m_TexSnapSelected = null;
        /// <summary>
        /// Loaded when the type is first initialised rather than lazily, and Kill does not clear
        /// it.
        /// </summary>
        public static Texture2D m_LockTex = (Texture2D) Resources.Load("Images/Fx/zeroSeul");

        public CardElementString() {
            m_WL2 = new Rect(0.0f, 0.0f, 128, 128);                    // By Default Card Size in Console
            m_WG2 = new Rect(0.0f, 0.0f, 128, 128);                    // By Default Card Size in Console
            // Starts at 128×128 until SetValue resizes the card from a texture.
            m_ZL2 = AppStatusManager.GetCardZoomVector();
        }

        public CardElementString(string _value, CardPrototype.CardType _CardType) {
            m_CardType = _CardType;

            m_WL2 = new Rect(0.0f, 0.0f, 128, 128);                    // By Default Card Size in Console
            m_WG2 = new Rect(0.0f, 0.0f, 128, 128);                    // By Default Card Size in Console
            m_ZL2 = AppStatusManager.GetCardZoomVector();
            SetValue(_value);
        }

        public bool IsGauffre() {
            return (m_StrValue == "Gauffre");
        }
        /////////////////////////////////////////////////////////////
        #region DATASET
        public void SetValue(string _value) {
            // _value must be non-empty, because the sign test below reads its first character.
            m_StrValue = _value;

            // recherche de la CardPrototype
            prototype = CardPrototypeBank.FindCardPto(_value, m_CardType);

            // Valeur Recto/Verso
            if (m_StrValue[0] == '-') {
                m_IsRecto = false;
            } else {
                m_IsRecto = true;
            }

            // A texture that is already set is kept here. DrawCardOnly reloads m_Tex from the
            // prototype for the current side on every draw.
            if (m_Tex == null) {
                m_Tex = prototype.GetTexture(m_IsRecto);
            }

            // A missing texture is logged unless the value is "0", which is drawn without a
            // texture of its own.
            if (m_Tex == null && !("0".Equals(_value))) {
                UnityEngine.Debug.Log("Texture in Proto of Card (" + _value + ") not found");
            }

            // Decalage Ok
            m_DecalCardX = prototype.m_DecalCardX;
            m_DecalCardY = prototype.m_DecalCardY;

            if (m_Tex != null) {
                // Local and global sizes both take the texture's pixel size. ComputeLocal later
                // rescales this size.
                m_WG2.width = m_WL2.width = ((float) m_Tex.width);
                m_WG2.height = m_WL2.height = ((float) m_Tex.height);            
            }
        }
        #endregion


        /////////////////////////////////////////////////////////////
        #region ACTION
        public override void ReloadTex() {
            // Only the prototype is looked up again. m_Tex is refreshed on the next DrawCardOnly.
            prototype = CardPrototypeBank.FindCardPto(m_StrValue, m_CardType);            
        }
        public override void Turn()
        {
            if (m_StrValue==null)
                return;
            // Toggles the leading minus, so "x" becomes "-x" and "-x" becomes "x". SetValue then
            // recomputes the side and the prototype.
            if (m_StrValue[0]=='-')
            {// Valeur de la Carte passe en Positif
                SetValue(m_StrValue.Substring(1));
            }
            else
            {// Valeur de la Carte Passe en Negatif
                SetValue("-" + m_StrValue);
            }
        }        
        #endregion

        /////////////////////////////////////////////////////////////
        #region LOGIQUE

        public override bool IsIdentic (Card _src) {
            if (_src is CardElementString) {
                CardElementString src = (CardElementString)_src;
                // Identity is plain string equality, so "x" and "-x" are different. Non-string
                // cards are never identic.
                return m_StrValue == src.m_StrValue;
            }
            return false;
        }

        public override bool IsIdentic_Undo (Card _src)
        {
            return IsIdentic(_src);
        }
        public override bool IsSameValue(Card _src) {
            // Compatibilite
            if (CardElementString.AreCompatibleTypeForSimplification(this, _src) == false)
                return false;

            // Cards of incompatible types, such as a Pokemon card and a Letter card, are never
            // equal even when their strings match.
            return IsIdentic(_src);
        }

        private bool IsSameCardType(CardElementString _Other) {
            return this.m_CardType == _Other.m_CardType;
        }

        private bool IsOppositeValue_LL(CardElementString _Other) {
            // True when the strings differ only by a leading minus, so "x" against "-x" is true in
            // either order.
            return "-" + m_StrValue == _Other.m_StrValue || m_StrValue == "-" + _Other.m_StrValue;
        }

        public override bool IsOppositeValue(Card _src) {            
            // Compatibilite
            if (CardElementString.AreCompatibleTypeForSimplification(this, _src) == false)
                return false;

            if (_src is CardElementString) {
                CardElementString src = (CardElementString)_src;
                return IsOppositeValue_LL(src);
            } else if (_src is CardGroupMult) {
                // The product group decides for itself, so for example −1·x against x can be
                // reported as opposite.
                return (_src.CompareAbsoluteValue(this) == ComparedAbsoluteValue.OppositeSign);
            }
            return false;
        }  
      
         
        /// <summary>
        /// Compares the absolute value.
        /// </summary>
        /// <returns>The absolute value.</returns>
        /// <param name="_src">Source.</param>
        public override TalreLin.Algebra.Core.Equations.Card.ComparedAbsoluteValue CompareAbsoluteValue(Card _src)
        {
            if (_src is CardGroupMult || _src is CardGroupAdd)
            {// L'autre est le multiplicatif
                // Groups and complex cards know their own structure, so the comparison is handed
                // to them with this card as the argument.
                return _src.CompareAbsoluteValue(this);                
            }
            else
            if (_src is CardElementComplex)
            {// L'autre est le multiplicatif
                return ((CardElementComplex) _src).CompareAbsoluteValue(this);                
            }
            else
            {
                // Same value is tested before opposite, so SameSign wins if both tests pass.
                if (IsSameValue(_src))
                    return ComparedAbsoluteValue.SameSign;
                if (IsOppositeValue(_src))
                    return ComparedAbsoluteValue.OppositeSign;
                return ComparedAbsoluteValue.DifferentValue;
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region SNAP
        public override void DrawShadow()
        {
            if (!m_ShowCard) {
                return;
            }
            // No shadow is drawn for hidden, phantom, translucent or transparent-prototype cards.
            if (m_IsPhantom || m_Color.a < 1.0f) {
                return;
            }
            if (prototype.m_IsTransparent == true) {
                return;
            }
            if (m_TexShadow == null) {
                m_TexShadow = (Texture2D) Resources.Load("Images/Cartes/carteOmbr1");
            }
            if (m_TexShadow2 == null) {
                m_TexShadow2 = (Texture2D) Resources.Load("Images/Cartes/carteOmbr2");
            }

            Rect rGui = m_WG2;

            // Ombre
            if (m_ShowShadow == true && !(this is CardElementBubble)) {
                // The shadow is always 128×128 scaled by the global zoom and anchored at the
                // card's top-left, whatever the texture size. Bubble cards get no shadow.
                rGui.width = 128 * m_ZG2.x;
                rGui.height = 128 * m_ZG2.y;

                rGui = GUIUtility.AdaptToScreenRect(rGui);
                GUI.DrawTexture(rGui, m_TexShadow);
            }
        }
        #endregion


        /////////////////////////////////////////////////////////////
        #region CALC
        // Local beginnig / des fils vers les parents
        public virtual void DrawCardOnly_LL(Rect _rdraw)   // Juste la forme la case avec sa texture dedans. (Virtual only CE and CG)
        {
            // A "0" card with no texture draws nothing here, which is the case the logging in
            // SetValue also skips.
            if ((m_Tex == null) && ("0".Equals(this.m_StrValue))) {
                return;  //zero deja dessiné
            }

            // Draw Texture               
            GUI.DrawTexture(_rdraw, m_Tex);

            //fond zero
            Rect rLockTex = new Rect(
                 m_WG2.x,
                 m_WG2.y,
                 m_LockTex.width * m_ZG2.x,
                 m_LockTex.height * m_ZG2.y);
            // The lock overlay is sized by the global zoom and then centred on the card rect.
            rLockTex = GeometryUtility.SyncRectCenter(rLockTex, m_WG2);
            if (m_Locked) {
                GUI.DrawTexture(GUIUtility.AdaptToScreenRect(rLockTex), m_LockTex);
            }

            // Action Element
            if (m_ActionDraw != null) {
                // A false return from OnGUI means the action has finished, so it is dropped and
                // not run again.
                if (m_ActionDraw.OnGUI() == false) {
                    m_ActionDraw = null;
                }
            }
        }

        public override void DrawCardOnly() {
            // The texture is refreshed for the current side on every draw, so Turn shows without
            // another SetValue call.
            m_Tex = prototype.GetTexture(m_IsRecto);

            // Default Standard no Bg
            if (m_TexSnap == null)
                m_TexSnap = (Texture2D) Resources.Load("Images/Fx/halo");
            if (m_TexSnapSelected == null)
                m_TexSnapSelected = (Texture2D) Resources.Load("Images/Fx/halo4");

            if(!m_ShowCard)
                return;

            GUI.color = m_Color;
            if(m_IsPhantom) {
                Color c=m_Color;
                // Phantom cards draw at half of the card's own alpha.
                c.a = 0.5f*m_Color.a;
                GUI.color=c;
            }
            
            if (m_Tex == null && !("0".Equals(m_StrValue))) {
                UnityEngine.Debug.Log("Texture in Proto of Card (" + m_StrValue + ") not found");
            }

            // Draw Texture               
            Rect rGuiDecalage = m_WG2;
            rGuiDecalage.x += m_GraphicDecalage.x;
            rGuiDecalage.y += m_GraphicDecalage.y;

            // The prototype's size offsets grow the drawn rect, scaled by the global zoom.
            rGuiDecalage.width += m_DecalCardX * m_ZG2.x;
            rGuiDecalage.height += m_DecalCardY * m_ZG2.y;

            rGuiDecalage = GUIUtility.AdaptToScreenRect(rGuiDecalage);

            // Begin Virtual==============================
            DrawCardOnly_LL(rGuiDecalage);
            // End Of Virtual============================

            GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            // Sout Images
            Rect rVisiblePort = GetVisibleCardRect();
            // The selected halo takes precedence over the possible-snap halo.
            if(m_IsSnapSelected) {
                GUI.DrawTexture(GUIUtility.AdaptToScreenRect(rVisiblePort), m_TexSnapSelected);
            } else if(m_IsSnapPossible) {
                GUI.DrawTexture(GUIUtility.AdaptToScreenRect(rVisiblePort), m_TexSnap);
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region Querry

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Card Clone() { 
            // Built through the string constructor, so the prototype lookup and texture sizing run
            // again for the copy.
            CardElementString result = new CardElementString(m_StrValue, m_CardType);
            result.CopyGraphicInfo(this);
            result.m_ShowCard = m_ShowCard;
            result.m_InputCardBlocked = m_InputCardBlocked;

            return result; 
        }

        /// <summary>
        /// Negares this instance.
        /// </summary>
        public override Card Negate() {
            // Leaves this card untouched and returns a new product group. For example, "x" becomes
            // [−1, x], built from a fresh card with the same string.
            CardGroupMult cgm = new CardGroupMult();
            cgm.CopyGraphicInfo(this);
            cgm.m_LEqtGroupElt.Add(new CardGroup.EqtGroupElt(true, new CardElementNumber(-1, m_CardType)));
            cgm.m_LEqtGroupElt.Add(new CardGroup.EqtGroupElt(true, new CardElementString(m_StrValue,m_CardType)));
            return cgm;
        }

        public override int CountElt() {
            return 1;
        }

        /// <summary>
        /// Counts the card.
        /// </summary>
        /// <param name="_NbFound">Number found.</param>
        /// <param name="_mces">_mces.</param>
        public override void CountCard(ref int _NbFound, CardElementString _mces, bool _LookInCardCpxValue=false) {
            // Matches both the searched value and its minus-prefixed form. Searching for "x"
            // counts both "x" and "-x". Searching for "-x" does not count "x".
            if (_mces.m_StrValue == m_StrValue) {
                _NbFound++;
            }

            if ("-" + _mces.m_StrValue == m_StrValue) {
                _NbFound++;
            }
        }

        /// <summary>
        /// Counts the card.
        /// </summary>
        /// <param name="_LMcb">_mcb list.</param>
        /// <param name="_mces">_mces.</param>
        public override void CountCard(List<Card> _LMcb, CardElementString _mces, bool _LookInCardCpxValue=false) {
            // Same matching as the counting overload, but each matching card is added to _LMcb
            // instead of counted.
            if (_mces.m_StrValue == m_StrValue) {
                _LMcb.Add(this);
            } 

            if ("-" + _mces.m_StrValue == m_StrValue) {
                _LMcb.Add(this);
            }
        }

        /// <summary>
        /// Gets the opposite.
        /// </summary>
        /// <returns>The opposite.</returns>
        public CardElementString GetOpposite() {
            CardElementString ces = (this.Clone() as CardElementString);
            // "0" is returned unflipped, so there is never a "-0" card.
            if (m_StrValue == "0")
                return ces;
            ces.Turn();
            return ces;
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region  CALC
        public override Vector2 ComputeLocal() {
            if (m_Tex != null) {
                // Example: a 128-pixel texture with a decal of 8 at zoom factor 0.5 gives 60.
                // Without a texture, the previous m_OrigineSize is kept.
                m_OrigineSize.x = (m_Tex.width - m_DecalCardX) * AppStatusManager.CardZoomFactor;
                m_OrigineSize.y = (m_Tex.height - m_DecalCardY) * AppStatusManager.CardZoomFactor;
            }

            m_WL2.width = m_OrigineSize.x;
            m_WL2.height = m_OrigineSize.y;
            return m_OrigineSize ;   // Principalement Utiliser par DotDot
        }
        #endregion


        /////////////////////////////////////////////////////////////
        #region AS JSON
        public override string PrintAsJSON() {
            string cbs = "";
            if (!m_IsRecto)
                cbs += "-";
            // Uses the prototype's card name rather than m_StrValue, and adds a minus for verso
            // cards.
            cbs += prototype.m_CardName;
            return cbs;
        }

        public override string Print() {
            return m_StrValue;
        }
        #endregion

        #region UNGROUND
        public override string ToString() {
            return string.Format("{0}, StrValue: {1}", base.ToString(), m_StrValue);
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region OTHER
        public void Lock(bool _value) {
            m_Locked = _value;
        }

        #endregion

        //////////////////////////////////////////////////////////////
        #region STATIC
        /// <summary>
        /// Determines if is compatible type for simplification the specified mcb1 mcb2.
        /// </summary>
        /// <returns><c>true</c> if is compatible type for simplification the specified mcb1 mcb2; otherwise, <c>false</c>.</returns>
        /// <param name="mcb1">Mcb1.</param>
        /// <param name="mcb2">Mcb2.</param>
        public static bool AreCompatibleTypeForSimplification(Card mcb1, Card mcb2) {
            // Anything that is not a plain string card, and any number, is compatible. Only the
            // pairs checked below are rejected.
            if (!(mcb1 is CardElementString)) {
                return true;

            }
            if (!(mcb2 is CardElementString)) {
                return true;
            }
            if ((mcb1 is CardElementNumber)) {
                return true;
            }
            if ((mcb2 is CardElementNumber)) {
                return true;
            }
            // Lettre et Transparent Different Level 3
            // Lettre et Transparent et Compatible Level 4
            if (mcb1.m_CardType == CardPrototype.CardType.Pokemon) {
                if (mcb2.m_CardType == CardPrototype.CardType.Letter || mcb2.m_CardType == CardPrototype.CardType.Transparent) {
                    return false;
                }
            }
            if (mcb2.m_CardType == CardPrototype.CardType.Pokemon) {
                if (mcb1.m_CardType == CardPrototype.CardType.Letter || mcb1.m_CardType == CardPrototype.CardType.Transparent) {
                    return false;
                }
            }
            return true;
        }

        #endregion

        //////////////////////////////////////////////////////////////
        #region KILL
        public override void Kill() {
            // Cards "x" and "-x" keep their textures and prototype.
            if (m_StrValue != "x" && m_StrValue != "-x") {
                m_Tex       = null;
                // These fields are static, so clearing them affects every card. DrawShadow and
                // DrawCardOnly load them again when they are next needed.
                m_TexShadow = null;
                m_TexShadow2 = null;


                m_TexSnap   = null;
                m_TexSnapSelected = null;

                if (m_LTex != null) {
                    for (int i = 0; i < m_LTex.Count; ++i)
                        m_LTex[i] = null;

                    m_LTex.Clear();
                }
                m_LTex = null;

                m_ActionDraw = null;

                if (prototype != null) {
                    // Clears the image fields on the prototype object this card refers to, then
                    // drops the reference to it.
                    prototype.m_Image = null;
                    prototype.m_ImInv = null;
                    prototype.m_AnimLastImage = null;

                    prototype.m_TexIma = null;
                    prototype.m_TexInv = null;
                    prototype = null;
                }
            }
        }
        #endregion
    }
}
