/*
 * Carries the choice a user made on the already-purchased screen back to the screen flow as a
 * NextAction value, logging that value when the completion is created.
 */
using TalreLin.Views;

using UnityEngine;

namespace Ralvania.Family.PurchaseMenu
{

    public class AlreadyPurchasedViewScreenCompletion : ScreenCompletionDefault
    {

        public enum NextAction
        {
            Close,
            GoToLogin,
            CompleteAndGoToLoginOrSignup,
            Back,
        }

        private NextAction next;

        public NextAction Next
        {
            get { return next; }
        }

        public AlreadyPurchasedViewScreenCompletion(NextAction next)
        {
            Debug.Log(string.Format("{0} complete with: {1}", nameof(ChoosePlanView), next));
            this.next = next;
        }

    }

}
