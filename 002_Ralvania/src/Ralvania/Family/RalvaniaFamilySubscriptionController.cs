/*
 * Unity component that runs the subscription flow from Start. It takes the shared family manager,
 * waits for a connection if needed, launches the subscription screen and routes the user by the
 * destination the screen reports. Login outcomes are routed again, either to the game or back to
 * the subscription menu, depending on the user's access. All navigation goes through the manager,
 * which is used without a null check, so the flow only works once the intro scene has created it.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using Ralvania.Family.Subscription;
using UniRx;
using UnityEngine;

namespace Ralvania.Family
{
    public class RalvaniaFamilySubscriptionController : MonoBehaviour
    {
        RalvaniaFamilyManager manager;

        [SerializeField] protected ScreenController loadingScreen;
        [SerializeField] protected ScreenController subscriptionScreen;

        protected void Start()
        {
            manager = RalvaniaFamilyManager.Instance;

            if (Application.isEditor && manager == null)
                Debug.LogError("you are probably trying to run the RalvaniaFamilyGameMenu scene directly, which won't work. Run the RalvaniaFamilyIntro scene and get to the game to test this scene");

            // Without a connection, the launch waits for the no-connection popup's callback. AddTo
            // ties the returned subscription to this component, so it is disposed when the
            // component is destroyed.
            if (manager.IsInternetReachable)
                LaunchSubscriptionScreen().Forget();
            else
                manager.InternetGate.ShowNoConnectionPopup(() => { LaunchSubscriptionScreen().Forget(); }).AddTo(this);
        }

        /// <summary>
        /// Logs the analytics event, then awaits the screen. ToUniTask(true) completes on the first
        /// value Launch emits, and that value is cast to SubscriptionScreenCompletion. Any
        /// exception, including a failed cast, is logged and no navigation happens.
        /// </summary>
        async UniTask LaunchSubscriptionScreen()
        {
            manager.Analytics.LogEvent("Reach Subscription Screen");

            Debug.Log("LaunchSubscriptionScreen");
            try { 
                var completion = (SubscriptionScreenCompletion)(await subscriptionScreen.Launch(manager, null).ToUniTask(true));
                OnSubscriptionScreenComplete(completion);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        void OnSubscriptionScreenComplete(SubscriptionScreenCompletion completion)
        {
            Debug.Log($"{nameof(OnSubscriptionScreenComplete)} Destination: {completion.Destination}");

            // Destinations not listed here are ignored and leave the user on the current screen.
            switch (completion.Destination)
            {
                case SubscriptionScreenCompletion.Destinations.Login:
                    manager.GoToRalvaniaFamilyLoginMenu(onSuccess: OnLoginSuccess, onSkip: OnLoginSkipped).Forget();
                    break;
                case SubscriptionScreenCompletion.Destinations.LoginOrSignup:
                    // A logged-in user who is not a stub user goes straight to the game. Anyone
                    // else gets the login menu, opened on sign-up.
                    if (manager.IsUserLoggedIn && !manager.Session.Data.IsStubUser)
                    {
                        manager.GoToGame();
                        break;
                    }

                    manager.GoToRalvaniaFamilyLoginMenu(startWithSignUp: true, signUpAfterLogin: false, showAccessKiosk: false, onSuccess: OnLoginSuccess, onSkip: OnLoginSkipped).Forget();
                    break;
                case SubscriptionScreenCompletion.Destinations.Game:
                    manager.GoToGame();
                    break;
            }
        }

        // returns back to subscription screen to show subscription options
        void OnLoginSuccess()
        {
            Debug.Log($"{nameof(RalvaniaFamilySubscriptionController)} {nameof(OnLoginSuccess)} HasPaidAccessToGame: {manager.AccessService.HasPaidAccessToGame}");

            // Only paid access sends the user to the game after login.
            if (manager.AccessService.HasPaidAccessToGame)
            {
                manager.GoToGame();
                return;
            }

            manager.GoToSubscriptionMenu();
        }

        // returns back to subscription screen to show subscription options if needed
        void OnLoginSkipped()
        {
            Debug.Log($"{nameof(RalvaniaFamilySubscriptionController)}.{nameof(OnLoginSkipped)}");

            // Unlike OnLoginSuccess, this checks HasAccessToGame rather than paid access.
            if (manager.AccessService.HasAccessToGame)
            {
                manager.GoToGame();
            }
            else
            {
                manager.GoToSubscriptionMenu();        
            }
        }
    }
}
