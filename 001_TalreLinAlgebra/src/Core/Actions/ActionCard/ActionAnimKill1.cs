/*
 * Slides a card out to one side while fading its alpha from 1 to 0 and blending its zoom, then
 * removes the card from its parent. The constructor turns on m_BlockMovement, so StartAction wraps
 * the card in a CardCapsule when it has a parent and moves that instead. DoAction raises the
 * offset in a straight line toward -1 or +1 over m_HowLong seconds. At the end it fixes the final
 * offset, alpha and zoom, destroys the capsule if one was used, and detaches the card.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Levels ;

using TalreLin.Algebra.Utilities ;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Rules;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimKill1 : ActionCardBase
    {
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right,
        }

        public CardCapsule m_Capsule;
        public Card m_ManipulatedCard;
        public bool m_BlockMovement;
        public float m_TimeStart ;
        public float m_HowLong = 0.125f ;
        public Direction m_Direction = Direction.Left;

        
        public Vector2                                  m_ZoomStart = Vector2.one ;
        public Vector2                                  m_ZoomEnd = Vector2.one ;

        public ActionAnimKill1( Card _Card, Direction _direction, float _animDuration = 0.25f)
        {
            SetCard( _Card) ;
            m_Direction = _direction;
            m_HowLong = _animDuration;
            m_ZoomStart = m_ZoomEnd = m_Card.m_ZL2;
            // Always on here, so a capsule is made whenever the card has a parent at start.
            m_BlockMovement = true;
        }


        public override void StartAction()
        {
            if (m_BlockMovement && m_Card.parent != null) {
                m_Capsule = new CardCapsule(m_Card);
            }
            if (m_BlockMovement && (m_Capsule != null)) {
                m_ManipulatedCard = m_Capsule;
            } else {
                m_ManipulatedCard = m_Card;
            }

            m_TimeStart = Time.time ;
            m_ManipulatedCard.m_IsBehind = true ;
            
            m_ManipulatedCard.m_PercentMvtBehindX = 0;
            m_ManipulatedCard.m_PercentMvtBehindY = 0;
            // The card starts fully opaque whatever its alpha was before.
            m_ManipulatedCard.SetAlpha (1);
            

        }


        public override bool DoAction()
        {
            float TimeSinceStart = Time.time - m_TimeStart ;
            if ( TimeSinceStart >= m_HowLong )
            {
                // Final offsets: Left gives X = -1, Right gives X = 1, Up gives Y = -1, Down gives
                // Y = 1. These match the values the loop below reaches at t = m_HowLong.
                switch (m_Direction) {
                case Direction.Left:
                    m_ManipulatedCard.m_PercentMvtBehindX = -1;
                    break;
                case Direction.Right:
                    m_ManipulatedCard.m_PercentMvtBehindX = 1;
                    break;
                case Direction.Up:
                    m_ManipulatedCard.m_PercentMvtBehindY = -1;
                    break;
                case Direction.Down:
                    m_ManipulatedCard.m_PercentMvtBehindY = 1;
                    break;
                }
				m_Card.SetAlpha (0);
                m_Card.m_ZL2 = m_ZoomEnd;
                if (m_ManipulatedCard == m_Capsule) {
                    m_Capsule.Destroy();
                }
                // The card must still have a parent when the slide ends, since it is removed
                // through it.
                m_Card.parent.RemoveChild(m_Card);
				return false ;
			}
            switch (m_Direction) {
            case Direction.Left:
                // With m_HowLong 0.25, at t = 0.1 the Left offset is -0.4 and the alpha is 1 - 0.4
                // = 0.6.
                m_ManipulatedCard.m_PercentMvtBehindX = -TimeSinceStart / m_HowLong;
                break;
            case Direction.Right:
                m_ManipulatedCard.m_PercentMvtBehindX = (TimeSinceStart) / m_HowLong;
                break;
            case Direction.Up:
                m_ManipulatedCard.m_PercentMvtBehindY = -TimeSinceStart / m_HowLong;
                break;
            case Direction.Down:
                m_ManipulatedCard.m_PercentMvtBehindY = (TimeSinceStart) / m_HowLong;
                break;
            }
            m_Card.SetAlpha (1 - TimeSinceStart / m_HowLong);
            m_Card.m_ZL2 = m_ZoomStart + (m_ZoomEnd - m_ZoomStart) * TimeSinceStart / m_HowLong;

            return true ;
        }
        



    }
}
