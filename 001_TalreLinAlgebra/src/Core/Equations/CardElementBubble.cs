/*
 * Pokemon-type element card labelled "Bubble" with zero card offsets on both the instance and its
 * prototype; Clone builds a new bubble and copies the graphic data onto it.
 */
using UnityEngine;


namespace TalreLin.Algebra.Core.Equations
{
    public class CardElementBubble : CardElementString
    {
        public CardElementBubble()
            : base("Bubble", CardPrototype.CardType.Pokemon)
        {
            prototype.m_DecalCardX = m_DecalCardX = 0;
            prototype.m_DecalCardY = m_DecalCardY = 0;
        }
        public override Card Clone()
        {
            CardElementBubble mc = new CardElementBubble();
            mc.CopyGraphicInfo(this);
            return (mc);
        }
    }
}
