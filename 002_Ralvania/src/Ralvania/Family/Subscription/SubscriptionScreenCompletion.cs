/*
 * Result of the subscription screen, telling the flow which of three destinations to open next.
 */
namespace Ralvania.Family.Subscription
{
    public class SubscriptionScreenCompletion : ScreenCompletionDefault
    {
        public enum Destinations
        {
            Login,
            LoginOrSignup,
            Game
        }

        Destinations destination;

        public Destinations Destination => destination;

        public SubscriptionScreenCompletion(Destinations destination)
        {
            this.destination = destination;
        }
    }
}
