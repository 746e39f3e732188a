/*
 * Pokemon-type element card labelled "CreateCard" with zero card offsets on itself and its
 * prototype; Clone copies graphic data into a fresh one.
 */
using UnityEngine;


namespace TalreLin.Algebra.Core.Equations
{
	public class CardCreateCard : CardElementString
	{

		public CardCreateCard()
			: base("CreateCard", CardPrototype.CardType.Pokemon)
		{
			prototype.m_DecalCardX = m_DecalCardX = 0;
			prototype.m_DecalCardY = m_DecalCardY = 0;
		}
		 
		public override Card Clone()
		 {
			 CardCreateCard mc = new CardCreateCard();
			 mc.CopyGraphicInfo(this);
			 return(mc);
		 }
	}
}
