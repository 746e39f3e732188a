/*
 * Flips a card with two zooms that each take half of _HowLong. The first squeezes the card to 0.1
 * of its width. At the midpoint, Card.Turn is called and m_IsCardTurned is set. The second zoom
 * widens the card back to full size. A card whose parent is a CardGroup is wrapped in a
 * CardCapsule for the animation; the capsule is destroyed when the flip ends or when CancelAction
 * is called.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardTurn : ActionCardBase
    {
        public int m_CurrentZoom = 1;
        public bool m_IsActionFinished;
        public bool m_IsCardTurned;
        public Equations.CardCapsule m_Capsule;
        public ActionCardZoom m_Zoom1;
        public ActionCardZoom m_Zoom2;
        public float m_TimeStart;
        public float m_TimeLength;

        public ActionCardTurn(Equations.Card _Card, float _HowLong)
        {
            SetCard(_Card);
            m_TimeLength = _HowLong;
        }

        void Update()
        {
        }

        /// <summary>
        /// The zoom actions are built here rather than in the constructor, so they use the card's
        /// rect and m_DecalCardX as they are when the action starts.
        /// </summary>
        public override void StartAction()
        {
            // CardCapsule
            if (m_Card.parent != null && m_Card.parent is Equations.CardGroup)
            {
                m_Capsule = new Equations.CardCapsule(m_Card);
            }

            // Action 1 : diminution
            Vector2 zoom1;
            zoom1 = Vector2.one;
            zoom1.x = 0.1f;
            Vector2 wherePos;
            // The squeeze target's x is half the card's local width minus half of m_DecalCardX,
            // and its y is zero.
            wherePos.x = m_Card.m_WL2.width / 2 - m_Card.m_DecalCardX / 2;
            wherePos.y = 0.0f;
            m_Zoom1 = new ActionCardZoom(m_Card, wherePos, zoom1, m_TimeLength / 2);

            // Action 2 : agrandissement
            Vector2 zoom2;
            wherePos.x = 0.0f;
            wherePos.y = 0.0f;
            zoom2 = Vector2.one;
            m_Zoom2 = new ActionCardZoom(m_Card, wherePos, zoom2, m_TimeLength / 2);

            // Lancement de l'action 1
            m_CurrentZoom = 1;
            m_Zoom1.StartAction();

            m_TimeStart = Time.time;
        }

        /// <summary>
        /// Cancelling partway through makes later DoAction calls return false at once. The card may
        /// be left unturned, with its zoom wherever the animation stopped.
        /// </summary>
        public void CancelAction()
        {
            if (m_Capsule != null)
                m_Capsule.Destroy();
            m_IsActionFinished = true;
        }

        public override bool DoAction()
        {
            if (m_IsActionFinished)
                return false;

            if (m_CurrentZoom == 1)
            {
                if (m_Zoom1.DoAction() == false)
                {
                    m_Card.Turn();
                    m_IsCardTurned = true;
                    m_CurrentZoom = 2;
                    // ActionCardZoom.StartAction records the card's current zoom as its start
                    // value, so x is pinned to 0.1 first and the widening half starts from the
                    // squeezed width.
                    m_Card.m_ZL2.x = 0.1f;
                    m_Zoom2.StartAction();
                }
            }
            else
            {
                if (m_Zoom2.DoAction() == false)
                {
                    // on destroy la capsule
                    if (m_Capsule != null)
                        m_Capsule.Destroy();

                    m_IsActionFinished = true;
                    return false;
                }
            }
            return true;
        }
    };
}
