/*
 * Represents one equation as two addition groups, each parented to the line. Most operations fan
 * out to both sides in turn: printing, counting, blocking input, applying a multiplier or divisor,
 * cloning, parenthood and phantom state. Search helpers look at the top-level elements of one side
 * for multiplication groups, zeros or powers. ComputeEqtPosZoom lays the line out: local
 * positions, then global positions of each top-level element, then the equal-sign rectangle.
 * DrawLine then draws the elements, and draws signs and the equal sign only in in-line mode.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations
{
[System.Serializable]
public class CardLine : Card
{
	/// <summary>
	/// Both sides are addition groups; the constructor sets the line as their parent, and Clone
	/// repeats this for the copies.
	/// </summary>
	public CardGroupAdd m_LeftSide=new CardGroupAdd();
	public CardGroupAdd m_RightSide=new CardGroupAdd();
	public string m_EqualSign=" = ";
	public Rect m_REqualSign;
	public bool m_IsInLine=true;

	//======================================================
	public CardLine()
	{
	  m_LeftSide.parent=this;
	  m_RightSide.parent=this;
	}//end CardLine
	
	//========================================================
	public override string Print()
	{
	  // Each side's Print is expected to be wrapped in one character at each end, which is
	  // stripped: "(x+1)" and "(3)" give "x+1=3".
	  string e1 = TrimFirstAndLastParentheses(m_LeftSide.Print());
	  string e2 = TrimFirstAndLastParentheses(m_RightSide.Print());
	  return e1 + "=" + e2;
	}

	public override void BlockCardInput(bool _value)
	{
	  m_LeftSide.BlockCardInput(_value);
	  m_RightSide.BlockCardInput(_value);
	}
	
	string TrimFirstAndLastParentheses(string Eq)
	{
	  int m_LenEq=Eq.Length;
	  // Drops the first and last characters; a string shorter than two characters makes Substring
	  // throw ArgumentOutOfRangeException.
	  Eq=Eq.Substring(1, m_LenEq - 2);
	  return Eq;
	}
		
    public void CountCard(ref int _NbFound, System.Type _Type)
    {
        int nb1 = 0;
        int nb2 = 0;
        ((CardGroup)m_LeftSide).CountCard(ref nb1, _Type);
        ((CardGroup)m_RightSide).CountCard(ref nb2, _Type);
        // The caller's value is overwritten with the sum of both sides, not added to.
        _NbFound = nb1 + nb2;
    }

    public override bool IsMoving()
    {
        return LeftSideGroupAdd().IsMoving() || RightSideGroupAdd().IsMoving();
    }

    public virtual void ApplyDiv(Card _Card)
    {
        this.LeftSideGroupAdd().ApplyDiv(_Card);
        this.RightSideGroupAdd().ApplyDiv(_Card);
    }

    CardGroupAdd LeftSideGroupAdd()
    {
        return m_LeftSide as CardGroupAdd;
    }

    CardGroupAdd RightSideGroupAdd()
    {
        return m_RightSide as CardGroupAdd;
    }

    public virtual void ApplyMult(Card _Card)
    {
        this.LeftSideGroupAdd().ApplyMult(_Card);
        this.RightSideGroupAdd().ApplyMult(_Card);
    }

    public bool AllXAreDeno()
    {
        // A side with no matching cards passes, so a line without any such card returns true.
        return this.AllXAreDeno(this.LeftSideGroupAdd()) && this.AllXAreDeno(this.RightSideGroupAdd());
    }

    bool AllXAreDeno(CardGroupAdd Side)
    {
        List<Card> all = new List<Card>();
        // Collects the cards matching CardPrototypeBank.m_CardKey, without looking into complex
        // values, and fails on the first one that is not in a denominator.
        Side.CountCard(all, CardPrototypeBank.m_CardKey, false);
        for (int i = 0; i < all.Count; i++)
        {
            if (!all[i].IsDeno())
            {
                return false;
            }
        }
        return true;
    }

    //========================================================
    public override Card Clone()
	{
	  CardLine meql=new CardLine();
	  // Only the two sides are copied; the clone keeps default values for the other fields, such
	  // as m_IsInLine true and the " = " sign.
	  meql.m_LeftSide=(CardGroupAdd)this.m_LeftSide.Clone();
	  meql.m_LeftSide.parent=meql;
	  meql.m_RightSide=(CardGroupAdd)this.m_RightSide.Clone();
	  meql.m_RightSide.parent=meql;

	  return meql;
	}//end Clone


	//========================================================
	public override void ComputeParenthood(Card _parent)
	{
	  base.ComputeParenthood(_parent);
	  m_LeftSide.ComputeParenthood(this);
	  m_RightSide.ComputeParenthood(this);
	}//end ComputeParenthood



	//=========================================================
	public void DrawLine()
	{	  
	  CardGroupAdd CGAL=LeftSideGroupAdd();
	  CardGroupAdd CGAR=RightSideGroupAdd();

	  DrawSide(CGAL);
	  DrawSide(CGAR);

	  if(m_IsInLine)
	  {
		CGAL.DrawAllSign();
		CGAR.DrawAllSign();
		if(CardLineList.m_ShowEqual)
		{
		  GUI.DrawTexture(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(m_REqualSign, false),CardPrototypeBank.m_TexButtonEqual);
		}
	  }
	}//end DrawLine

	void DrawSide(CardGroupAdd Side)
	{	  	
	  foreach(CardGroup.EqtGroupElt egpe in Side.m_LEqtGroupElt)
	  {
		egpe.m_Value.DrawCard();
	  }
	}

	//========================================================
	public override void SetPhantom(bool _b)
	{
	  base.SetPhantom(_b);
	  m_LeftSide.SetPhantom(_b);
	  m_RightSide.SetPhantom(_b);
	}//end SetPhantom
		
	//========================================================
	public override void CheckBrackets()
	{
	  // A whole line never shows brackets; the flag is only ever cleared here.
	  if(m_ShowBracket) {m_ShowBracket=false;}
	}//end CheckBrackets
		
	//========================================================
	/* renvoie vrai si les deux equation sont identiques sinon faux */
	public override bool IsIdentic(Card _src)
	{
	  if(!(_src is CardLine))
	  {
		return(false);
	  }

	  CardLine mel=(CardLine)_src;

	  bool mb=true;
	  
	  // The right sides are compared first and the method returns as soon as one side differs.
	  mb=mel.m_RightSide.IsIdentic(m_RightSide);
	  if(mb==false) {return(false);}

	  mb=mel.m_LeftSide.IsIdentic(m_LeftSide);
	  if(mb==false) {return(false);}

	  return(true);
	}//end IsIdentic
	

	//========================================================
	/* renvoie vrai si les deux equation sont identiques sinon faux */
	public override bool IsIdentic_Undo(Card _src)
	{
	  if(!(_src is CardLine))
	  {
		return(false);
	  }

	  CardLine mel=(CardLine)_src;
	  bool mb=true;
	  // Same order as IsIdentic, but using the sides' undo comparison.
	  mb=mel.m_RightSide.IsIdentic_Undo(m_RightSide);
	  if(mb==false) { return false; }
      mb = mel.m_LeftSide.IsIdentic_Undo(m_LeftSide);
	  if(mb==false) { return false; }
	  return true;
	}//end IsIdentic_Undo


	//========================================================
    public bool HasGroupOnLeftSideOneUnder()
    {
        // True when the left side has at least one divisor, meaning a negative-flagged element
        // inside a top-level multiplication group.
        return this.CountNbOverUnderInGroupOnLeftSide(false) > 0;
    }


    //========================================================
    public int CountNbOverUnderInGroupOnLeftSide(bool _Positiv)
    {
        CardGroupAdd left = this.LeftSideGroupAdd();

        int count = 0;
        // Only top-level elements of the left side and the direct elements of each multiplication
        // group are counted: for 3 + x/2, with the group [+x, -2], _Positiv false gives 1.
        foreach (CardGroup.EqtGroupElt e1 in left.m_LEqtGroupElt)
        {
            if (e1.m_Value is CardGroupMult)
            {
                foreach (CardGroup.EqtGroupElt e2 in ((CardGroupMult)e1.m_Value).m_LEqtGroupElt)
                {
                    if (e2.m_Positiv == _Positiv)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }


    //========================================================
    public CardGroupMult FindGroupMultOnLeftSide()
    {
        // Returns the first top-level multiplication group on the left side, or null when there is
        // none.
        foreach (CardGroup.EqtGroupElt e in this.LeftSideGroupAdd().m_LEqtGroupElt)
        {
            if (e.m_Value is CardGroupMult)
            {
                return (CardGroupMult)e.m_Value;
            }
        }
        return null;
    }

    //========================================================
    public List<CardElementNumber> FindZeroesOnLeftSide()
    {
        List<CardElementNumber> zeroes = new List<CardElementNumber>();
        foreach (CardGroup.EqtGroupElt e in this.LeftSideGroupAdd().m_LEqtGroupElt)
        {
            if (e.m_Value is CardElementNumber)
            {
                CardElementNumber ten = (CardElementNumber)e.m_Value;
                // Nested zeros are not found; only top-level number elements of the left side are
                // checked.
                if (ten.Is0())
                {
                    zeroes.Add(ten);
                }
            }
        }
        return zeroes;
    }

    //========================================================
    public int CountGroupMultOnRightSide()
    {
        CardGroupAdd right = this.RightSideGroupAdd();
        int count = 0;
        // The count is whatever the right side's CountCard reports for the multiplication-group
        // type, starting from 0.
        right.CountCard(ref count, typeof(CardGroupMult));
        return count;
    }


    //========================================================
    public int CountGroupMultWithGauffreOnRightSide()
    {
        CardGroupAdd right = this.RightSideGroupAdd();
        int count=0;
        // Counts only top-level multiplication groups on the right side for which HasGauffre is
        // true.
        foreach (CardGroup.EqtGroupElt e in right.m_LEqtGroupElt)
        {
            if (e.m_Value is CardGroupMult && ((CardGroupMult)e.m_Value).HasGauffre())
            {
                count++;
            }
        }
        return count;
    }

    //========================================================
    public List<Card> GetEqCard()
    {
        List<Card> cs = new List<Card>();
        // Both sides append into the same list, left-side cards first.
        this.LeftSideGroupAdd().GetAllChildRecus(ref cs);
        this.RightSideGroupAdd().GetAllChildRecus(ref cs);
        return cs;
    }

    //========================================================
    public int IsQuadratic(Card _card)
    {
        // The left side's result wins; the right side is searched only when the left one gives 0.
        int nbLeft = this.IsQuadratic(this.LeftSideGroupAdd(),_card);

        if (nbLeft == 0)
        {
            return this.IsQuadratic(this.RightSideGroupAdd(), _card);
        }
        return nbLeft;
    }

    int IsQuadratic(CardGroupAdd Side, Card _card)
    {
        List<CardGroupMult> mults = new List<CardGroupMult>();
        Side.GetLGpMultRecursiv(ref mults);

        foreach (CardGroupMult m in mults)
        {
            int n = 0;
            // Returns the first nonzero value found among the side's multiplication groups, in the
            // order GetLGpMultRecursiv lists them.
            if ((n = m.IsAnyXPuissanceN(_card)) != 0)
            {
                return n;
            }
        }

        return 0;
    }
    //========================================================
    public override string ToString()
    {
        return string.Format("MthCardLine: Left: {0} Right {1}", this.m_LeftSide, this.m_RightSide);
    }

    public override Vector2 ComputeLocal()
    {
        this.ComputeLocal(this.LeftSideGroupAdd());
        this.ComputeLocal(this.RightSideGroupAdd());
        // The result is always Vector2.one and carries no size; callers get layout only through
        // the side effects.
        return Vector2.one;
    }

    void ComputeLocal(CardGroupAdd Side)
    {
        foreach (CardGroup.EqtGroupElt egpe in Side.m_LEqtGroupElt)
        {
            egpe.m_Value.ComputeLocal();
        }
    }

    public Rect GetVisibleSizePos()
	{
	  Rect r=new Rect(0.0f,0.0f,0.0f,0.0f); 
	  Vector2 minLeft=Vector2.zero;
	  Vector2 minRight=Vector2.zero;
	  Vector2 dimLeft=Vector2.zero;
	  Vector2 dimRight=Vector2.zero;
	  
	  List<Rect> mldrr=((CardGroup)m_RightSide).GetLRectVisible();
	  List<Rect> mldrl=((CardGroup)m_LeftSide).GetLRectVisible();
	  float localY = 0f;
	  
	  // Left side: a zero vector means no rectangle has been taken yet; after that, the smallest x
	  // (leftmost start) and smallest y are kept, along with the tallest height.
	  foreach (Rect iRect in mldrl)
	  {
		if (minLeft.magnitude != 0f)
		{
		  if (iRect.x < minLeft.x)
		  {
			minLeft = new Vector2(iRect.x, minLeft.y);
		  }
		  if (iRect.height > localY)
		  {
			localY = iRect.height;
		  }
		}
		else
		{
		  minLeft = new Vector2(iRect.x, iRect.y);
		  localY = iRect.height;
		}

		if (iRect.y < minLeft.y)
		{
		  minLeft.y = iRect.y;
		}
	  }
	  
	  // Right side: the largest right edge (x + width) and smallest y are kept, and the tallest
	  // height keeps growing across both sides.
	  foreach (Rect iRect in mldrr)
	  {
		if (minRight.magnitude!=0.0f)
		{
		  if(iRect.x+iRect.width>minRight.x)
		  {
			minRight=new Vector2(iRect.x+iRect.width,minRight.y);
		  }
		  if(iRect.height>localY) {localY=iRect.height;}
		}
		else
		{
		  minRight=new Vector2(iRect.x+iRect.width,iRect.y);
		  if(iRect.height>localY) {localY=iRect.height;}
		}

		if(iRect.y<minRight.y) {minRight.y=iRect.y;}
	  }
	  
	  // The top of the result is the higher of the two sides.
	  if(minRight.y<minLeft.y) {minLeft.y=minRight.y;}
	  
	  float localLengthX=minRight.x-minLeft.x;
	  
	  dimLeft=new Vector2(minLeft.x,minLeft.y+localY);
	  dimRight=dimLeft;
	  dimRight.x+=localLengthX;
	  
	  // Example: a left rect (100, 50) of height 40 and a right rect ending at x 400 with y 60 and
	  // height 30 give (100, 50, 300, 40).
	  return new Rect(minLeft.x,minLeft.y,minRight.x-minLeft.x,dimLeft.y-minLeft.y);
	}




	//========================================================
	public override void CountCard(ref int _NbFound,CardElementString mces,bool _LookInCardCpxValue=false)
	{
	  int nb1=0;int nb2=0;
	  LeftSideGroupAdd().CountCard(ref nb1,mces,_LookInCardCpxValue);
	  RightSideGroupAdd().CountCard(ref nb2,mces,_LookInCardCpxValue);
	  // As in the type overload, the caller's count is replaced by the total of both sides.
	  _NbFound=nb1+nb2;
	}



  //=========================================================
  public void ComputeEqtPosZoom(Vector2 _Zoom,Vector2 _Pos)
  {
    // Local layout must run before the global pass, because each element's global position is
    // derived from it with the same zoom and offset.
    this.ComputeLocal();
    CardGroupAdd GpAdLeft = this.LeftSideGroupAdd();
    CardGroupAdd GpAdRight = this.RightSideGroupAdd();


    for(int i = 0; i < GpAdLeft.m_LEqtGroupElt.Count; i++)
    {
      GpAdLeft.m_LEqtGroupElt[i].m_Value.ComputeGlobal(_Zoom,_Pos);
    }

    for (int i = 0; i < GpAdRight.m_LEqtGroupElt.Count; i++)
    {
      GpAdRight.m_LEqtGroupElt[i].m_Value.ComputeGlobal(_Zoom,_Pos);
	}

    // The zoom is stored so later drawing uses the same scale as this layout.
    m_ZG2=_Zoom;
    this.m_REqualSign = this.GetEqualRect(_Zoom,_Pos);
  }


  //===========================================================
  public Rect GetEqualRect(Vector2 _Zoom,Vector2 _Pos)
  {
    Rect r=new Rect(0.0f,0.0f,0.0f,0.0f);
    // Centers the equal-sign texture on the board's m_EqualSignPos after scaling: a position x of
    // 500, zoom 0.5, offset 100 and a texture 64 wide give x 334 and width 32.
    r.x = Board.m_Instance.m_EqualSignPos.x * _Zoom.x + _Pos.x;
    r.y = Board.m_Instance.m_EqualSignPos.y * _Zoom.y + _Pos.y;
    r.x -= (CardPrototypeBank.m_TexButtonEqual.width / 2.0f) * _Zoom.x;
    r.y -= (CardPrototypeBank.m_TexButtonEqual.height / 2.0f) * _Zoom.y;
    r.width = CardPrototypeBank.m_TexButtonEqual.width * _Zoom.x;
    r.height  = CardPrototypeBank.m_TexButtonEqual.height * _Zoom.y;
    return r;
  }

  public override string PrintAsJSON()
  {
    // Joins the two sides' JSON text with " = " between them.
    return this.m_LeftSide.PrintAsJSON() + " = " + this.m_RightSide.PrintAsJSON();
  }

    public override void CountCard(List<Card> _LMcb, CardElementString mces, bool _LookInCardCpxValue = false)
    {
        List<Card> l1 = new List<Card>();
        List<Card> l2 = new List<Card>();
        ((CardGroup)m_LeftSide).CountCard(l1, mces, _LookInCardCpxValue);
        ((CardGroup)m_RightSide).CountCard(l2, mces, _LookInCardCpxValue);
        // Unlike the int overload, this adds to the caller's list, left-side cards first.
        _LMcb.AddRange(l1);
        _LMcb.AddRange(l2);
    }

    public bool ContainCardRecurs(Card _card)
    {
        return ((CardGroup)m_LeftSide).ContainCardRecurs(_card) || ((CardGroup)m_RightSide).ContainCardRecurs(_card);
    }

    public List<CardGroup> GtAllGpInEqt()
    {
        List<CardGroup> lRslt = new List<CardGroup>();
        this.GetAllGpRecursiv((CardGroup)this.m_LeftSide, ref lRslt);
        this.GetAllGpRecursiv((CardGroup)this.m_RightSide, ref lRslt);

        return lRslt;
    }

    void GetAllGpRecursiv(CardGroup _gp, ref List<CardGroup> _LRslt)
    {
        // Depth-first and pre-order: each group is added before the groups nested in it; the two
        // sides themselves are not added.
        for (int i = 0; i < _gp.m_LEqtGroupElt.Count; i++)
        {
            if (_gp.m_LEqtGroupElt[i].m_Value is CardGroup)
            {
                _LRslt.Add((CardGroup)_gp.m_LEqtGroupElt[i].m_Value);
                this.GetAllGpRecursiv((CardGroup)_gp.m_LEqtGroupElt[i].m_Value, ref _LRslt);
            }
        }
    }

}//end CardLine
}
