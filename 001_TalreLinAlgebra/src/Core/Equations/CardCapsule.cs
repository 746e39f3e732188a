/*
 * Wraps a card so that the capsule takes its place in the tree and alone carries its position and
 * zoom. The constructor copies the card's graphic and position data onto the capsule, then resets
 * the inner card to local position 0 and zoom 1. Destroy copies the values back and swaps the card
 * in again. Drawing is forwarded only while m_ShowCard is true, and ComputeGlobal passes the
 * capsule's global zoom and position down to the inner card.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardCapsule : Card
    {
        public Card m_Card;

        public CardCapsule(Card _Card)
        {
            // The card's parent must be a CardGroup or null; any other parent type makes this cast
            // throw.
            CardGroup cg = (CardGroup)_Card.parent;

            if (cg != null)
            {
                cg.ReplaceChild(_Card, this);
            }
            else
            {
                _Card.parent = this;
            }
            m_Card = _Card;
            m_Card.parent = this;
            CopyGraphicInfo(m_Card);
            m_Card.m_WL2.x = 0;
            m_Card.m_WL2.y = 0;
            m_Card.m_ZL2.x = 1;
            m_Card.m_ZL2.y = 1;
        }
        public void Destroy()
        {
            // Restore position
            m_Card.m_WL2.x = m_WL2.x;
            m_Card.m_WL2.y = m_WL2.y;
            m_Card.m_ZL2.x = m_ZL2.x;
            m_Card.m_ZL2.y = m_ZL2.y;


            if (parent != null)
                parent.ReplaceChild(this, m_Card);
        }

        public override void DrawShadow()
        {
            if (m_ShowCard)
            {
                m_Card.DrawShadow();
            }
        }
        public override void DrawCardOnly()
        {
            if (m_ShowCard)
            {
                m_Card.DrawCardOnly();
            }
        }
        public override void DrawCard()
        {
            if (m_ShowCard)
            {
                m_Card.DrawCard();
            }
        }
        public override Vector2 ComputeLocal()
        {
            m_Card.ComputeLocal();
            return new Vector2(m_WL2.width, m_WL2.height);
        }
        public override void ComputeGlobal(Vector2 _Zoom, Vector2 _Pos)
        {
            base.ComputeGlobal(_Zoom, _Pos);
            m_Card.ComputeGlobal(m_ZG2, new Vector2(m_WG2.x, m_WG2.y));
        }
    }
}
