/*
 * Slides a card into place from one side, optionally fading its alpha from 0 to 1 and blending its
 * zoom. StartAction works either on the card or on a CardCapsule around it, marks it as behind,
 * and sets the starting offset to +1 or -1 along the chosen axis. DoAction shrinks that offset in
 * a straight line to 0 over m_HowLong seconds. At the end it zeroes the offset, sets alpha to 1
 * and destroys the capsule if one was made.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Rules ;
using TalreLin.Algebra.Utilities ;


namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimAppears1 : ActionCardBase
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
        /// <summary>
        /// The constructor does not set this, so unless a caller sets it first, the card itself is
        /// moved and no capsule is made.
        /// </summary>
        public bool m_BlockMovement;
        public float m_TimeStart ;
        public float m_HowLong = 0.125f ;
        public Direction m_Direction = Direction.Left;
        /// <summary>
        /// The field defaults to true, but the constructor's default argument is false, so the card
        /// is shown only when asked.
        /// </summary>
        public bool m_ForceShowCard = true ;

        public bool m_doAnimAlpha = true ;
        /// <summary>
        /// Both ends are set to the card's current zoom in the constructor, so the zoom stays the
        /// same unless a caller changes one of them before the run.
        /// </summary>
        public Vector2                                m_ZoomStart = Vector2.one ;
        public Vector2                                m_ZoomEnd = Vector2.one ;

        public ActionAnimAppears1( Card _Card, Direction _direction, float _animDuration = 0.25f, bool _forceShowCard = false, bool _doAnimAlpha = true)
        {
            SetCard( _Card) ;
            m_Direction = _direction;
            m_ForceShowCard = _forceShowCard;
            m_doAnimAlpha = _doAnimAlpha;
            m_HowLong = _animDuration;
            m_ZoomStart = m_ZoomEnd = m_Card.m_ZL2;
        }


        public override void StartAction()
        {
            // A capsule is made only when the card has a parent.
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
            if ( m_ForceShowCard )
            {
                m_ManipulatedCard.ShowCard (true);
            }

            if ( m_doAnimAlpha == true ) 
            {
                m_ManipulatedCard.SetAlpha (0);
            }
            m_ManipulatedCard.m_PercentMvtBehindX = 0;
            m_ManipulatedCard.m_PercentMvtBehindY = 0;
			// Starting offsets: Left gives X = 1, Right gives X = -1, Up gives Y = 1, Down gives Y
			// = -1. The other axis was zeroed above.
			switch (m_Direction) {
			case Direction.Left:
				m_ManipulatedCard.m_PercentMvtBehindX = 1;
				break;
			case Direction.Right:
				m_ManipulatedCard.m_PercentMvtBehindX = -1;
				break;
			case Direction.Up:
				m_ManipulatedCard.m_PercentMvtBehindY = 1;
				break;
			case Direction.Down:
				m_ManipulatedCard.m_PercentMvtBehindY = -1;
				break;
			}

        }


        public override bool DoAction()
        {
            float TimeSinceStart = Time.time - m_TimeStart ;
            if ( TimeSinceStart >= m_HowLong )
            {
				switch (m_Direction) {
				case Direction.Left:
				case Direction.Right:
					m_ManipulatedCard.m_PercentMvtBehindX = 0;
					break;
				case Direction.Up:
				case Direction.Down:
					m_ManipulatedCard.m_PercentMvtBehindY = 0;
					break;

				}

				if (m_doAnimAlpha) {
					m_Card.SetAlpha (1);
				}
                // The capsule is destroyed only when it was the object moved.
                if (m_ManipulatedCard == m_Capsule) {
                    m_Capsule.Destroy();
                }
				return false ;
            }
            switch (m_Direction) {
            case Direction.Left:
                // With m_HowLong 0.25, at t = 0.1 the Left offset is 1 - 0.4 = 0.6 and the alpha
                // is 0.4.
                m_ManipulatedCard.m_PercentMvtBehindX = 1f - TimeSinceStart / m_HowLong;
                break;
            case Direction.Right:
                m_ManipulatedCard.m_PercentMvtBehindX = -(1f - TimeSinceStart / m_HowLong);
                break;
            case Direction.Up:
                m_ManipulatedCard.m_PercentMvtBehindY = 1f - TimeSinceStart / m_HowLong;
                break;
            case Direction.Down:
                m_ManipulatedCard.m_PercentMvtBehindY = -(1f - TimeSinceStart / m_HowLong);
                break;
            }
			if (m_doAnimAlpha) {
				m_Card.SetAlpha (TimeSinceStart / m_HowLong);
			}
            m_Card.m_ZL2 = m_ZoomStart + (m_ZoomEnd - m_ZoomStart) * TimeSinceStart / m_HowLong;
            return true ;
        }
    }
}
