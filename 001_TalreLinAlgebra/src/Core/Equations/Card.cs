using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using System;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Equations
{
    /// <summary>
    /// Base of the card hierarchy: position, zoom and drawing state, with virtual hooks that groups
    /// and values override.
    /// </summary>
    public class Card
    {
        public enum ComparedAbsoluteValue
        {
            SameSign,
            OppositeSign,
            DifferentValue,
            // Other names for SameSign: the same absolute value with the same sign, so the same value.
            SameValue = SameSign, Equal = SameSign, Same = SameSign
        }
        // if we want to display a circle around a board subex
        public bool m_ShowBracket;

        public Rect m_WG2;           // Where To display Global / position in pixel


        public Rect m_WL2;           // Where to display Local / position like the GameLogic                    


        public Vector2 m_ZL2 = new Vector2(1, 1);        // Zoom of the card / local


        public Vector2 m_ZG2 = new Vector2(1, 1);        // Zoom of the card / Global


        public Texture2D m_Tex;           // texture of the card
        public Vector2 m_OrigineSize = new Vector2(1, 1);        // Origine size  / ç maybe usefull if the change texture

        public Vector2 m_GraphicDecalage = new Vector2(0, 0);        // decalage for the searach graph


        // Compute the size of the card
        // the card HAS to be unzoomed and in Global
        public Rect m_DplMgrComputedRect = new Rect(0, 0, 0, 0);
        public Vector2 m_DplMgrComputedZoom = Vector2.zero;

        public Color m_Color = Color.white;
        public bool m_IsRecto = true;
        public bool m_ShowCard = true;

        // Phantom is the card displayed when you drag an equation around - in the future...
        // or when we render the anim of card
        // We display the sprite when we have to move it, even if it's not visible by convention, like in Method panel
        // so we have to display a grey card to show that THIS is the card we are going to move
        public bool m_IsPhantom;
        public bool m_IsSnapPossible;
        public bool m_IsSnapSelected;

        public bool m_IsBehind;

        // Is behind to hide the card with the one it is
        public float m_PercentMvtBehindX;
        public float m_PercentMvtBehindY;

        public bool m_ShowShadow = true;
        public int m_DecalCardX = 56;
        public int m_DecalCardY = 56;

        static Texture2D m_LineTexture;
        /// <summary>
        /// Every card registers itself in LevelController.m_LTxtToKill, so LevelController must be
        /// usable before any card is built.
        /// </summary>
        public Card()
        {
            LogManager.getLogger(GetType(), Level.Error);
            LevelController.m_LTxtToKill.Add(this);
        }


        public static Texture2D GetLineTexture()
        {
            if (m_LineTexture == null)
            {
                m_LineTexture = (Texture2D)Resources.Load("Vide");
            }
            return m_LineTexture;
        }
        public bool m_CanSimplify = true;

        public CardPrototype.CardType m_CardType;

        public virtual String Print()
        {
            return ("");
        }

        public float m_RotationAngleDegree;

        public bool m_InputCardBlocked;
        public virtual void BlockCardInput(bool _value)
        {
            m_InputCardBlocked = _value;
        }


        public virtual void DrawShadow()
        {

        }

        public virtual void DrawCardOnly()
        {
        }

        public virtual void DrawCard()
        {
            // The matrix is saved so the rotation below only affects this card's drawing.
            Matrix4x4 tmpGUIMatrix = GUI.matrix;

            // Rotation pivots on the on-screen centre of m_WG2, so m_WG2 must be computed before
            // drawing.
            UnityEngine.GUIUtility.RotateAroundPivot(m_RotationAngleDegree, TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_WG2, false).center);

            DrawShadow();
            DrawCardOnly();

            GUI.matrix = tmpGUIMatrix;
        }

        public virtual Card Clone()
        {
            // The clone is built with new Card, which already adds it to m_LTxtToKill, and it is
            // added again below.
            Card mc = new Card();
            mc.CopyGraphicInfo(this);
            mc.m_ShowBracket = m_ShowBracket;
            mc.m_CardType = m_CardType;
            mc.m_ShowCard = m_ShowCard;
            mc.m_InputCardBlocked = m_InputCardBlocked;
            LevelController.m_LTxtToKill.Add(mc);
            return mc;
        }

        // Clone card, only used to be drag properly
        // if it is overwritten, 
        // We do not store in m_LCLone in cardDrag
        public virtual Card CloneFromCardDrag()
        {
            return Clone();
        }

        public virtual Card CloneToCardDrag()
        {
            return Clone();
        }

        public void CopyPosInfo(Card _MEEB)
        {
            m_WG2.x = _MEEB.m_WG2.x;
            m_WG2.y = _MEEB.m_WG2.y;
            m_WG2.width = _MEEB.m_WG2.width;
            m_WG2.height = _MEEB.m_WG2.height;


            m_WL2.x = _MEEB.m_WL2.x;
            m_WL2.y = _MEEB.m_WL2.y;
            m_WL2.width = _MEEB.m_WL2.width;
            m_WL2.height = _MEEB.m_WL2.height;



            m_ZL2 = _MEEB.m_ZL2;
            m_ZG2 = _MEEB.m_ZG2;

            m_OrigineSize = _MEEB.m_OrigineSize;
        }

        public void CopyGraphicInfo(Card _MEEB)
        {
            m_Tex = _MEEB.m_Tex;
            m_IsRecto = _MEEB.m_IsRecto;
            m_DecalCardX = _MEEB.m_DecalCardX;
            m_DecalCardY = _MEEB.m_DecalCardY;
            m_CardType = _MEEB.m_CardType;
            CopyPosInfo(_MEEB);
            m_CanSimplify = _MEEB.m_CanSimplify;
        }


        public virtual void SetPhantom(bool _b)
        {
            m_IsPhantom = _b;
        }

        public virtual void SetAlpha(float _a)
        {
            m_Color.a = _a;
        }

        public virtual void ShowCard(bool _b)
        {
            m_ShowCard = _b;
        }

        public virtual void ReloadTex()
        {
        }


        public virtual void ComputeZoomGlobal(Vector2 _zoom)
        {
        }

        public virtual void ComputeZoomAndWhereGlobal(Vector2 _where, Vector2 _zoom)
        {
            m_WG2 = m_WL2;
        }

        // a card(everywhere it is contained) may have a parent. 
        //For example in memory a board has a card that contains the equation;
        //When ComputeZoomAndWhereGlobal we need to u dateit with its parent, but we can have nested cards. 
        //so we update the cards in the ojrigine parent and go down without caring about parenthood, 
        //while keeping track of the current parent
        // this variable is used to make sur the parenthood is only updated ONCE.
        public Card parent;
        /// <summary>
        /// Only sets the link; descendants are not touched here.
        /// </summary>
        public virtual void ComputeParenthood(Card _parent)
        {
            parent = _parent;
        }
        // count the level/deph of the nested card.
        // Just add one each call
        private int CountLevel_LL(ref int _res)
        {
            _res++;
            // Counts this card and every ancestor, so a card without a parent gives 1.
            if (parent == null)
                return _res;
            return parent.CountLevel_LL(ref _res);

        }


        // Get the parent, or denominator , whatever can be between this and its parent
        public virtual Card GetParent(int _NumberOfLevel)
        {
            // Climbs _NumberOfLevel steps, stopping at the root; a negative count never reaches 0
            // and so always returns the root.
            if (parent == null)
            {
                return this;
            }
            if (_NumberOfLevel == 0)
            {
                return this;
            }
            if (_NumberOfLevel > 0)
            {
                _NumberOfLevel--;
            }
            return parent.GetParent(_NumberOfLevel);
        }

        public virtual Card GetParent(Type _Type)
        {
            if (parent == null)
            {
                return null;
            }

            // Checks ancestors only, never this card; null if no ancestor matches _Type.
            if (TypeEqualsUtility.Equals(parent.GetType(), _Type))
            {
                return parent;
            }
            return parent.GetParent(_Type);
        }
        public virtual int CountLevel()
        {
            int res = 0;
            return CountLevel_LL(ref res);
        }

        public virtual bool IsAGroup()
        {
            return false;
        }

        public virtual void RemoveChild(Card _Card)
        {
        }
        public virtual void ReplaceChild(Card _OldOne, Card _NewOne)
        {

        }

        public virtual Vector2 GetGlobalPos()
        {
            return new Vector2(m_WG2.x, m_WG2.y);
        }

        public virtual Vector2 GetGlobalSize()
        {
            return new Vector2(m_WG2.width, m_WG2.height);
        }

        public virtual float GetLocalWidth()
        {
            // Local size minus the shadow offset, scaled by local zoom, e.g. width 156, offset 56,
            // zoom 0.5 gives 50.
            return (m_WL2.width - m_DecalCardX) * m_ZL2.x;
        }

        public virtual float GetLocalHeight()
        {
            return (m_WL2.height - m_DecalCardY) * m_ZL2.y;
        }


        public virtual Rect GetVisibleCardRect()
        {
            return m_WG2;
        }

        public void MoveToCoordinates(Vector2 _Pos)
        {
            Rect WCardVisible = GetVisibleCardRect();
            // Uses the global visible size to centre a local position, so it is exact only when
            // the global zoom is 1.
            m_WL2.x = _Pos.x - WCardVisible.width * 0.5f;
            m_WL2.y = _Pos.y - WCardVisible.height * 0.5f;
        }

        public virtual Card FindCardAtPos(Vector2 _Where, float _Zoom)
        {
            Rect CRect = GetVisibleCardRect();
            // The hit rectangle is scaled about its centre, e.g. width 100 at zoom 0.8 shrinks by
            // 10 on each side.
            if (_Zoom != 1.0)
            {
                float rtmpdec = CRect.width * _Zoom;
                CRect.x += CRect.width / 2f - rtmpdec / 2f;
                CRect.width = rtmpdec;
                rtmpdec = CRect.height * _Zoom;
                CRect.y += CRect.height / 2f - rtmpdec / 2f;
                CRect.height = rtmpdec;
            }
            if (CRect.Contains(_Where))
            {
                return (this);
            }
            else
            {
                return (null);
            }
        }

        // to find teh nearest card, used for snapping in EquationEditor
        public virtual Card FindNearestCardAtPos(ref float _DistMin, Vector2 _Where)
        {
            Rect CRect = GetVisibleCardRect();
            float DistX = 0;
            // nearer than dist : visible in current setup
            if (_Where.x < CRect.x)
            {
                DistX += CRect.x - _Where.x;
            }
            if (_Where.x > CRect.x + CRect.width)
            {
                DistX += (_Where.x - (CRect.x + CRect.width));
            }
            float DistY = 0;
            if (_Where.y < CRect.y)
            {
                DistY += CRect.y - _Where.y;
            }
            if (_Where.y > CRect.y + CRect.height)
            {
                DistY += (_Where.y - (CRect.y + CRect.height));
            }
            // Chebyshev distance to the rectangle, 0 when inside; on equal distance the new card
            // replaces the earlier best.
            float dist = Mathf.Max(DistX, DistY);
            if (dist > _DistMin)
                return (null);
            _DistMin = dist;
            return (this);
        }

        /// <summary>
        /// Depth used by GetBoardParent; a card at or below this depth counts as its own board
        /// parent.
        /// </summary>
        public static int m_BoardLevel = 2;


        public virtual void Turn()
        {
            m_IsRecto = !m_IsRecto;
        }

        // comp without paying attention of the zoom/pos
        public virtual bool IsIdentic(Card _src)
        {
            return (false);
        }

        // If _src is the InverseOperation of this
        public virtual bool IsIdentic_Undo(Card _src)
        {
            return (false);
        }

        public virtual bool IsSameValue(Card _src)
        {
            return (false);
        }

        public virtual bool IsOppositeValue(Card _src)
        {
            return (false);
        }

        public virtual ComparedAbsoluteValue CompareAbsoluteValue(Card _src)
        {
            return ComparedAbsoluteValue.DifferentValue;
        }
        // 3x + 3x => 6x
        // real simplification
        public virtual void SimplifyIdenticNumbersInAdd()
        {

        }
        // real simplification
        public virtual void SimplifyIdenticNumbersInMult()
        {

        }


        public virtual void ComputeNumbers()
        {

        }
        // x+0 => x
        // real simplification
        public virtual void AddRemoveZero()
        {

        }

        // x => -x
        // CAUTION void remove
        public virtual Card Negate()
        {
            return this;
        }


        // x * 1 => x
        // real simplification
        public virtual void MultRemoveOne()
        {

        }

        // x => 1/x
        // CAUTION void remove
        public virtual Card Invert()
        {
            return this;
        }

        // Fin all numbre in the card
        public virtual void FindNumbers(ref List<float> _LNum)
        {
        }

        public virtual void CheckBrackets()
        {
        }

        public virtual int CountElt()
        {
            return (0);
        }

        // How long to count number of card. 
        // Used in levelController to count number of card in innerboard
        // for summuary in stars level
        // count number of element card
        public virtual void CountCard(ref int _NbFound, CardElementString mces, bool _LookInCardCpxValue = false)
        {
        }

        public virtual void CountCard(List<Card> _LMcb, CardElementString mces, bool _LookInCardCpxValue = false)
        {
        }

        // count number of bracket card
        public virtual void CountCardWithBracket(List<Card> _LMcb)
        {
            if (m_ShowBracket)
            {
                _LMcb.Add(this);
            }
        }

        // count number of bubble card (means : bracket displayed that has no show bracket card.... )
        public virtual void CountCardWithBubbleBracket(List<Card> _LMcb)
        {
            if (LevelFunc.IsCardBubbleBracket(this))
                _LMcb.Add(this);
        }
        public override string ToString()
        {
            return string.Format("{7}: WG: {0} WL {1} recto:{2} show: {3} phantom: {4} snap: {6}/{5} ZG:{8} ZL:{9}",
                m_WG2, m_WL2, m_IsRecto, m_ShowCard, m_IsPhantom, m_IsSnapPossible, m_IsSnapSelected, GetType().Name, m_ZG2, m_ZL2);
        }

        // set list and/or copy in _Ldst thelist in _Lsrc
        public static void CopyList(ref List<Card> _Ldst, List<Card> _Lsrc)
        {
            _Ldst.Clear();
            foreach (Card mc in _Lsrc)
            {
                _Ldst.Add(mc);
            }
        }

        public virtual Vector2 ComputeLocal()
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Global zoom is local zoom times parent zoom, and global position is local position
        /// scaled and offset by the parent origin.
        /// </summary>
        public virtual void ComputeGlobal(Vector2 _Zoom, Vector2 _Pos)
        {
            m_ZG2.x = m_ZL2.x * _Zoom.x;
            m_ZG2.y = m_ZL2.y * _Zoom.y;

            m_WG2.x = m_WL2.x * _Zoom.x + _Pos.x;
            m_WG2.y = m_WL2.y * _Zoom.y + _Pos.y;
            // Might be good idea to resize the width and height, cause of the previous implementation
            m_WG2.width = m_WL2.width * m_ZG2.x;
            m_WG2.height = m_WL2.height * m_ZG2.y;
        }


        public virtual bool IsMoving()
        {
            List<ActionCardBase> lac = ScPlayBase.m_CurrentScene.actionManager.GetLActionCBFromCard(this);
            foreach (ActionCardBase ac in lac)
            {
                if (ac is ActionCardZoom)
                    return true;
            }
            return false;
        }

        public virtual LevelPrototype.StringPos ToStrPos()
        {
            LevelPrototype.StringPos sp = new LevelPrototype.StringPos();
            sp.m_Meeb = this;
            sp.m_IsPositiv = m_IsRecto;
            sp.m_Txt = PrintAsJSON();// ONLY USED BY THE FORM TO STRING MANAGER
            sp.m_Pos = new Vector2(m_WG2.x, m_WG2.y);
            return sp;
        }


        /// <summary>
        /// Print it as String only used by FormToString Manager
        /// </summary>
        /// <returns></returns>
        public virtual String PrintAsJSON()
        {
            return "";
        }


        /// <summary>
        /// Climbs until the depth is at most m_BoardLevel, so this card itself is returned if it is
        /// shallow enough.
        /// </summary>
        public Card GetBoardParent()
        {
            Card res = this;
            // the cards can't be hide inside a bubble...
            while (res.CountLevel() > m_BoardLevel)
                res = res.parent;
            return res;
        }
        public bool IsDeno()
        {
            bool IsDeno = false;
            if (parent != null)
                if (parent is CardGroup)
                {
                    CardGroup cg = (CardGroup)parent;
                    if (cg == null)
                        return false;
                    foreach (CardGroup.EqtGroupElt ege in cg.m_LEqtGroupElt)
                    {
                        if (ege.m_Value == this)
                            if (ege.m_Positiv == false)
                                IsDeno = true;
                    }
                    // Cards listed in m_LCardInde are never treated as denominators, even when
                    // stored as a negative entry.
                    if (LevelController.instance != null && LevelController.instance.m_LCardInde != null)
                        if (LevelController.instance.m_LCardInde.Contains(this) == true)
                            return false;
                    if (IsDeno == false && GetBoardParent() is CardGroup)
                    {
                        CardGroup cgParentBoard = (CardGroup)GetBoardParent();
                        cg = (CardGroup)parent;
                        // An ancestor group that is itself a denominator makes this card one too,
                        // searched up to the board parent.
                        while (cg != cgParentBoard && cg != null)
                        {
                            if (cg.IsDeno())
                            {
                                return true;
                            }
                            cg = (CardGroup)cg.parent;
                        }
                    }
                }
            return IsDeno;
        }

        public virtual bool IsCompletelyNegativ()
        {
            return (m_IsRecto == false);
        }


        public int GetIndexInParent()
        {
            if (parent != null)
                if (parent is CardGroup)
                {
                    CardGroup cg = (CardGroup)parent;
                    for (int i = 0; i < cg.m_LEqtGroupElt.Count; i++)
                    {
                        CardGroup.EqtGroupElt ege = cg.m_LEqtGroupElt[i];
                        if (ege.m_Value == this)
                        {
                            return i;
                        }
                    }
                }
            return -1;
        }

        // Returns index of card in his parents group
        // use in the trace
        private void ComputeCardAddress_LL(ref List<int> Address)
        {
            // Index of myself in my group
            int index = GetIndexInParent();
            // Top-level cards and cards not found in their CardGroup end the address, so the root
            // contributes no index.
            if (GetIndexInParent() == -1)
                return;

            // Add index in parent in address
            Address.Insert(0, index);

            parent.ComputeCardAddress_LL(ref Address);
        }

        public List<int> ComputeCardAddress()
        {
            List<int> Address = new List<int>();

            ComputeCardAddress_LL(ref Address);

            return Address;

        }

        // Get card from Address, start from this and search in address, 
        //     level is the member of packet address we use to reconstruct the new index
        private Card GetCardFromAddress_LL(List<int> Address, int level)
        {
            // Only a CardGroup or a CardLine can be walked; any other card yields null, and the
            // loop in GetCardFromAddress then fails on that null.
            CardGroup cg = this as CardGroup;
            if (cg != null)
            {
                int indexCardInParent = Address[level];
                return cg.m_LEqtGroupElt[indexCardInParent].m_Value;
            }
            CardLine cl = this as CardLine;
            if (cl != null)
            {
                // A CardLine address step must be 0 for the left side or 1 for the right side.
                int indexCardInParent = Address[level];
                if (indexCardInParent == 0)
                    return cl.m_LeftSide;
                else if (indexCardInParent == 1)
                    return cl.m_RightSide;
                else
                {
                    Debug.Log("Value is not 0 or 1 in Address : " + indexCardInParent);
                    return null;
                }
            }

            return null;
        }

        // Start from Root to find the card we have to start to read the address.
        public Card GetCardFromAddress(List<int> Address)
        {
            if (Address == null || Address.Count == 0)
                return null;

            // 1000 levels climbs to the root of any realistic tree before the address is read from
            // the top.
            Card cParent = GetParent(1000);
            if (cParent != null)
                for (int i = 0; i < Address.Count; i++)
                    cParent = cParent.GetCardFromAddress_LL(Address, i);
            return cParent;
        }
        /// <summary>
        /// Parses "2;0;1" into [2, 0, 1]; "-1" is the empty address, and any non-numeric piece
        /// makes int.Parse throw.
        /// </summary>
        public static List<int> StringToAddress(String _str)
        {
            List<int> res = new List<int>();
            if (_str == "-1")
                return res;
            int strcount = 0;
            int nextPos = -1;
            int len = _str.Length;
            while (nextPos < len)
            {
                nextPos = _str.IndexOf(';', strcount);
                if (nextPos == -1)
                    nextPos = len;
                String numtxt = _str.Substring(strcount, nextPos - strcount);
                res.Add(int.Parse(numtxt));
                strcount = nextPos + 1;
            }
            return res;
        }

        /// <summary>
        /// Inverse of StringToAddress: null and empty lists both become "-1".
        /// </summary>
        public static String AddressToString(List<int> _Address)
        {
            String res = "";
            if (_Address == null)
                res = "-1";
            else if (_Address.Count == 0)
                res = "-1";
            else
            {
                res += _Address[0];
                for (int i = 1; i < _Address.Count; i++)
                {
                    res += ";";
                    res += (_Address[i]);
                }
            }
            return res;
        }


        // usually means the session is finished, and we stay on the level 
        //by pressing stay , so we need to kill sprites
        public virtual void Kill()
        {
            m_Tex = null;
        }

    }
}
