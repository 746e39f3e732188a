/*
 * Sets up demo cards for deck tutorials: cards a and b shifted 100 left and right of their default
 * spot, a deck card c offset by 200 on y, and a phantom clone of c. DrawCards paints the phantom
 * before the real deck card, so the real card is drawn over it.
 */
namespace TalreLin.Algebra.Core.Tutorials
{
    using Equations;
    using UnityEngine;
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using TalreLin.Algebra.Utilities;
    using TalreLin.Algebra.Core.Levels;
    using TalreLin.Algebra.App;
    using TalreLin.Algebra.Core.Actions.ActionCard;
    using TalreLin.Algebra.Core.Rules;

    public class MthTutoDeckBase : MthTutoBase
    {
        public Card m_Card;
        public Card m_Card2;
        public Card m_CardDeck;
        public Card m_CardDeck2;
        public ActionCardGoTo m_agt;
        public Vector2 m_CenterLeft;

        public float m_Speed = 70.0f;

        public MthTutoDeckBase()
        {
            // Half a card width to the left of m_Center.
            m_CenterLeft = m_Center - new Vector2(AppStatusManager.CardSize / 2.0f, 0);
        }

        public override void StartAction()
        {
            base.StartAction();
            m_Card = new CardElementString("a", CardPrototype.CardType.Pokemon);
            m_Card2 = new CardElementString("b", CardPrototype.CardType.Pokemon);
            m_CardDeck = new CardElementString("c", CardPrototype.CardType.Pokemon);
            m_Card.m_WL2.x -= 100;
            m_Card2.m_WL2.x += 100;
            m_Card2.m_WL2.y += 10;
            m_CardDeck.m_WL2.y += 200;

            // The clone is made after the y offset, so the phantom starts at the deck card's
            // position.
            m_CardDeck2 = m_CardDeck.Clone();
            m_CardDeck2.m_IsPhantom = true;
        }

        public void DrawCards()
        {
            m_Card.DrawCard();
            m_Card2.DrawCard();
            m_CardDeck2.DrawCard();
            m_CardDeck.DrawCard();
        }
    }
}
