/*
 * Placeholder card drawn as a transparent, shadowless "Hole" with zero card offsets. SetCard
 * stores a card and queues a 2.0 turn-around action between that card and the hole on the current
 * scene's action manager. DrawCard draws the stored card before the hole itself. Clone copies only
 * graphic info, so the stored card is not carried over.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations
{
public class CardHole : CardElementString
{

  public Card m_CardSimplified;


  //======================================================
  public CardHole() : base("Hole", CardPrototype.CardType.Transparent)
  {
	// Offsets are zeroed on both the shared prototype and this instance.
	prototype.m_DecalCardX=m_DecalCardX=0;
	prototype.m_DecalCardY=m_DecalCardY=0;

	m_ShowShadow=false;
  }//end CardHole


  //=========================================================
  public override Card Clone ()
  {
	CardHole mgb=new CardHole();
	mgb.CopyGraphicInfo(this);
	return mgb;
  }



  //==========================================================
  public void SetCard(Card _card)
  {
	this.m_CardSimplified=_card;
	ScPlayBase.m_CurrentScene.actionManager.Add(new ActionCardTurnAround(m_CardSimplified,this,2.0f));
  }



  //==========================================================
  public override void DrawCard()
  {
	// Nothing but the hole is drawn until SetCard has been called.
	if(m_CardSimplified!=null)
	{
	  m_CardSimplified.DrawCard();
	}

	base.DrawCard();
  }



}//end CardHole
}
