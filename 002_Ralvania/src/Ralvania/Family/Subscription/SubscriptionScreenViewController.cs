/*
 * Runs the paywall screen. On launch it loads store products and skips to the game if a valid
 * receipt already exists; otherwise it fills the screen with subscription and one-time offers. A
 * purchase passes a parent gate and then the purchasing manager. Each buy or restore step rebuilds
 * the analyticsIapProductInformations payload, and its completion and failure handlers read that
 * payload, so it must be set first. Successful purchases and restores are saved to the session and
 * end the screen toward login or signup. Failures log analytics and re-enable the buttons,
 * sometimes after an alert.
 */
using Ralvania.Family.Service;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Ralvania.Family.UserDialogSystem;

namespace Ralvania.Family.Subscription
{
    public class SubscriptionScreenViewController : ScreenController<SubscriptionScreenView>
    {
        /// <summary>
        /// Analytics payload for the current purchase attempt. BuySubscription, BuyNonConsumableIAP
        /// and OnPurchaseSuccessfullyRestored rebuild it, and the failure handlers add error_msg to
        /// it.
        /// </summary>
        Dictionary<string, object> analyticsIapProductInformations;

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Launch runs again when the user retries after an initialization failure, so the
            // handlers are removed before they are added, which prevents double subscription.
            RemoveEventListeners();
            AddEventListeners();

            if (Manager.IsInternetReachable)
            {
                Screen.ShowSpinner();
                // Initialization is retried on error before OnIapProductsInitializationFailed sees
                // the failure. AddTo ties the subscription to this controller's lifetime.
                Manager.PurchasingManager.Initialize().Retry(2)
                       .Subscribe(OnIapProductsInitialized, OnIapProductsInitializationFailed)
                       .AddTo(this);
            }
            else
            {
                // Offline, no products are requested and only the no-connection popup is shown.
                Manager.InternetGate.ShowNoConnectionPopup(null)
                       .AddTo(this);
            }
        }

        /// <summary>
        /// Each screen event maps to one handler here; RemoveEventListeners must list the same
        /// pairs.
        /// </summary>
        void AddEventListeners()
        {
            Screen.OnPlanSelected += OnSubscriptionPlanSelected;
            Screen.OnNonConsumableIAPSelected += OnNonConsumableIAPSelected;
            Screen.OnLoginSelected += OnLoginSelected;
            Screen.OnAlreadyPurchasedSelected += OnAlreadyPurchasedSelected;
            Screen.OnSkipPayment += OnSkipPayment;
            Screen.OnNoAccessSelected += OnNoAccessSelected;
        }

        void RemoveEventListeners()
        {
            // Removing a C# event handler that was never added does nothing, so this is safe to
            // run on the first launch.
            Screen.OnPlanSelected -= OnSubscriptionPlanSelected;
            Screen.OnNonConsumableIAPSelected -= OnNonConsumableIAPSelected;
            Screen.OnLoginSelected -= OnLoginSelected;
            Screen.OnAlreadyPurchasedSelected -= OnAlreadyPurchasedSelected;
            Screen.OnSkipPayment -= OnSkipPayment;
            Screen.OnNoAccessSelected -= OnNoAccessSelected;
        }

        void OnAlreadyPurchasedSelected()
        {
            Analytics.LogEvent("Restore Purchase");

            // Both restore result handlers hide this spinner again.
            Screen.ShowSpinner();
            Manager.PurchasingManager.RestorePurchases()
                   .Subscribe(OnPurchaseSuccessfullyRestored, OnRestorePurchasesFailed)
                   .AddTo(this);
        }

        void OnSkipPayment(string clickLocation)
        {
            // The Shown event is logged before the access-type check, so it is logged even when
            // the popup is skipped.
            Analytics.LogEvent("Free Play Info Popup", new Dictionary<string, object>
            {
                { "Shown" , true }
            });

            // Only users not yet in intro-flow free play see the info popup; those already in it go
            // straight to the game.
            if (Manager.Session.Data.accessType != SessionData.AccessType.FreePlayAfterIntroFlow)
            {
                // Both popup callbacks pass clickLocation on into their analytics events.
                Manager.ShowFreeplayInfoPopup(
                    onClickBuyNow: () => OnFreeplayInfoPopupResultBuyNow(clickLocation),
                    onClickPlayForFree: () => OnFreeplayInfoPopupResultPlayForFree(clickLocation)
                );
            }
            else
            {
                CompleteAndGoToGame();
            }
        }

        void OnFreeplayInfoPopupResultBuyNow(string clickLocation)
        {
            Analytics.LogEvent("Free Play Info Popup", new Dictionary<string, object>
            {
                { "Click Dismiss" , true },
                { "Location", clickLocation }
            });
            // Buy now only closes the popup and re-enables the buttons; the user still picks a
            // purchase on the screen.
            Screen.ReEnablePaymentScreenButtons();
        }

        void OnFreeplayInfoPopupResultPlayForFree(string clickLocation)
        {
            Analytics.LogEvent("Free Play Info Popup", new Dictionary<string, object>
            {
                { "Click Free Play" , true },
                { "Location", clickLocation }
            });
            // Saving intro-flow free play in the session means later skips bypass the info popup
            // and go straight to the game.
            Manager.Session.Data.accessType = SessionData.AccessType.FreePlayAfterIntroFlow;
            Manager.Session.Save();
            CompleteAndGoToLoginOrSignup();
        }

        void OnIapProductsInitializationFailed(System.Exception e)
        {
            Debug.LogException(e);
            Analytics.LogEvent("Subscription Error Initialization failed");
            var exceptionMessage = Manager.LocalizeText("generic_error_unexpected_message") + "\n[OnIapProductsInitializationFailed: " + e.Message + "]";
            // Closing the alert calls Launch with null launch data, which checks connectivity and
            // initializes again.
            Manager.UserDialogManager.RequestAlert(exceptionMessage, Manager.LocalizeText("retry"))
                   .Subscribe(_ => Launch(null));
        }

        void OnIapProductsInitialized(IEnumerable<IapProduct> products)
        {
            // An existing valid receipt takes priority over showing offers, even when products
            // loaded.
            if (Manager.PurchasingManager.HasValidReceiptsForAnyProduct())
            {
                Analytics.LogEvent("Skip to game due to existing access receipt");
                CompleteAndGoToGame();
            }
            else if (products.Any())
            {
                Screen.HideSpinner();

                // Products are split by type into the two offer lists. These LINQ queries are
                // lazy, so they run each time the screen enumerates them.
                Screen.SubscriptionPlans = products
                    .Where(t => t.productType == IAPProductType.Subscription)
                    .Select(p => p.ToSubscriptionPlanViewData());

                Screen.NonConsumables = products
                    .Where(t => t.productType == IAPProductType.NonConsumable)
                    .Select(p => p.ToNonConsumableIAPViewData());

                Screen.Initialize(Manager.Settings.LegacyAppsInstallInstructions, Manager.Settings.FreeplayType, new LoggedInStatusProvider(Manager));

                // The email button is filled only for a real logged-in account, not a stub user,
                // and the email arrives asynchronously.
                if (Manager.IsUserLoggedIn && !Manager.Session.Data.IsStubUser)
                {
                    Manager.Service.GetEmail().Subscribe(email =>
                    {
                        Screen.InitializeButtonWithEmail(email);
                    }).AddTo(this);
                }
            }
            else
            {
                // When no products come back at all, the case is only logged.
                Debug.LogException(new System.Exception("No products found."));
            }
        }

        void OnSubscriptionPlanSelected(string productID)
        {
            Screen.ShowSpinner();

            // The purchase runs only after the parent gate passes. On failure, the product id is
            // logged and the buttons are re-enabled.
            Manager.GoTroughParentGate(() => BuySubscription(productID),
                                       failure: () =>
                                       {
                                           Analytics.LogEvent("Failed Age Verification Buying Subscriptions", new Dictionary<string, object>
                                           {
                                                   { "productID", productID }
                                           });
                                           Screen.ReEnablePaymentScreenButtons();
                                       },
                                       sendAgeGateAnalytics: true);
        }

        void BuySubscription(string productID)
        {
            // productID must match the planCode of a loaded product, because its fields are read
            // just below.
            var purchasedPlan = Manager.PurchasingManager.IapProducts.FirstOrDefault(p => p.planCode == productID);

            // Example: planIntervalLength 12 and planIntervalUnit "month" give subscription_length
            // "12 month".
            analyticsIapProductInformations = new Dictionary<string, object>
            {
                {"payment_type", "subscription"},
                {"subscription_plan_code", purchasedPlan.planCode},
                {"subscription_price", purchasedPlan.localizedPrice},
                {"subscription_currency", purchasedPlan.isoCurrencyCode},
                {"subscription_length", string.Format("{0} {1}", purchasedPlan.planIntervalLength, purchasedPlan.planIntervalUnit)}
            };

            Manager.PurchasingManager.Purchase(purchasedPlan)
                   .Subscribe(OnSubscriptionPurchaseComplete, OnSubscriptionPurchaseFailed)
                   .AddTo(this);
        }

        void OnNonConsumableIAPSelected(string productID)
        {
            Screen.ShowSpinner();

            // Same gate flow as for subscriptions, with its own analytics event name.
            Manager.GoTroughParentGate(() => BuyNonConsumableIAP(productID),
                                       failure: () =>
                                       {
                                           Analytics.LogEvent("Failed Age Verification Buying NonConsumable", new Dictionary<string, object>
                                           {
                                                   { "productID", productID }
                                           });
                                           Screen.ReEnablePaymentScreenButtons();
                                       },
                                       sendAgeGateAnalytics: true);
        }

        void BuyNonConsumableIAP(string productID)
        {
            // Here too, productID must match a loaded product's planCode, because its fields are
            // read right away.
            var purchasedPlan = Manager.PurchasingManager.IapProducts.FirstOrDefault(p => p.planCode == productID);

            analyticsIapProductInformations = new Dictionary<string, object>
            {
                {"payment_type", "one-time purchase"},
                {"non_consumable_product_code", purchasedPlan.planCode},
                {"non_consumable_price", purchasedPlan.localizedPrice},
                {"non_consumable_currency", purchasedPlan.isoCurrencyCode}
            };

            Screen.ShowSpinner();
            Manager.PurchasingManager.Purchase(purchasedPlan)
                   .Subscribe(OnNonConsumablePurchaseComplete, OnNonConsumablePurchaseFailed)
                   .AddTo(this);
        }

        void OnNonConsumablePurchaseComplete(IapProduct iapProduct)
        {
            // The type-specific event and the generic payment event share the payload built in
            // BuyNonConsumableIAP.
            Analytics.LogEvent("New One Time Purchase", analyticsIapProductInformations);
            Analytics.LogEvent("New Payment", analyticsIapProductInformations);
            Debug.Log("NonConsumablePurchaseComplete : " + iapProduct.planCode);

            SavePurchase(iapProduct);
            CompleteAndGoToLoginOrSignup();
        }

        /// <summary>
        /// Mirrors the one-time purchase path, with subscription event names.
        /// </summary>
        void OnSubscriptionPurchaseComplete(IapProduct iapProduct)
        {
            Analytics.LogEvent("New Subscription", analyticsIapProductInformations);
            Analytics.LogEvent("New Payment", analyticsIapProductInformations);
            Debug.Log("PlanPurchaseComplete : " + iapProduct.planCode);

            SavePurchase(iapProduct);
            CompleteAndGoToLoginOrSignup();
        }

        /// <summary>
        /// Each of the three helpers passes a SubscriptionScreenCompletion with its destination to
        /// the base Complete.
        /// </summary>
        void CompleteAndGoToGame()
        {
            Complete(new SubscriptionScreenCompletion(SubscriptionScreenCompletion.Destinations.Game));
        }

        void CompleteAndGoToLoginOrSignup()
        {
            Debug.Log("CompleteAndGoToLoginOrSignup");
            Complete(new SubscriptionScreenCompletion(SubscriptionScreenCompletion.Destinations.LoginOrSignup));
        }

        void CompleteAndGoToLogin()
        {
            Debug.Log("CompleteAndGoToLogin");
            Complete(new SubscriptionScreenCompletion(SubscriptionScreenCompletion.Destinations.Login));
        }

        /// <summary>
        /// Sets the session's access from the product type and saves it. The receipt is uploaded
        /// only for a logged-in, non-stub user whose access became paid.
        /// </summary>
        void SavePurchase(IapProduct iapProduct)
        {
            var sessionData = Session.Data;

            sessionData.hadAccessToGameLastTimeOnline = true;
            sessionData.iapProduct = iapProduct.planCode;

            switch (iapProduct.productType)
            {
                case IAPProductType.Subscription:
                    sessionData.accessType = SessionData.AccessType.Subscription;
                    break;
                case IAPProductType.NonConsumable:
                    sessionData.accessType = SessionData.AccessType.OneTimePurchase;
                    break;
                // Any other product type is logged as an error and leaves the session with no
                // access, which also skips the receipt upload below.
                default:
                    Debug.LogException(new System.Exception("unexpected iapProduct.productType:" + iapProduct.productType.ToString()));
                    sessionData.accessType = SessionData.AccessType.None;
                    break;
            }

            // The session is saved whatever the login state; the backend upload below happens only
            // for real logged-in accounts.
            Session.Save();

            if (Manager.LoginAccessController.LoggedIn && !Session.Data.IsStubUser)
            {
                if (Session.Data.accessType == SessionData.AccessType.Subscription || Session.Data.accessType == SessionData.AccessType.OneTimePurchase)
                {
                    Manager.PurchasingManager.SaveReceiptToBackend();
                }
            }
        }

        void OnNonConsumablePurchaseFailed(System.Exception e)
        {
            Screen.HideSpinner();

            var recoverablePurchaseException = e as RecoverablePurchaseException;
            // A cancelled or declined payment counts as an expected outcome: the reason is logged
            // and the buttons return after half a second, with no alert.
            if (recoverablePurchaseException != null && (recoverablePurchaseException.Reason == PurchaseFailureReason.UserCancelled || recoverablePurchaseException.Reason == PurchaseFailureReason.PaymentDeclined))
            {
                // Dictionary.Add throws on a repeated key. Each buy call rebuilds the payload, so
                // error_msg is added once per attempt.
                analyticsIapProductInformations.Add("error_msg", recoverablePurchaseException.Reason);

                Analytics.LogEvent("New OneTime Purchase Error", analyticsIapProductInformations);
                // Invoke calls ReEnablePaymentScreenButtons by name after 0.5 seconds, so renaming
                // that method breaks these calls with no compile error.
                Invoke("ReEnablePaymentScreenButtons", 0.5f);
                return;
            }

            // Any other failure is logged with reason Unknown and shown in an alert; the buttons
            // return half a second after the alert closes.
            analyticsIapProductInformations.Add("error_msg", PurchaseFailureReason.Unknown);
            Analytics.LogEvent("New OneTime Purchase Error", analyticsIapProductInformations);

            var exceptionMessage = Manager.LocalizeText("generic_error_unexpected_message") + "\n[Purchase failed: " + e.Message + "]";
            Manager.UserDialogManager.RequestAlert(exceptionMessage, Manager.LocalizeText("ok"))
                   .Subscribe(_ => Invoke("ReEnablePaymentScreenButtons", 0.5f));
        }

        /// <summary>
        /// This wrapper exists so that Invoke can reach Screen.ReEnablePaymentScreenButtons by
        /// method name.
        /// </summary>
        void ReEnablePaymentScreenButtons()
        {
            Screen.ReEnablePaymentScreenButtons();
        }

        void OnSubscriptionPurchaseFailed(System.Exception e)
        {
            var recoverablePurchaseException = e as RecoverablePurchaseException;
            // Same expected-outcome check as for non-consumables, but here the buttons are
            // re-enabled at once.
            if (recoverablePurchaseException != null && (recoverablePurchaseException.Reason == PurchaseFailureReason.UserCancelled || recoverablePurchaseException.Reason == PurchaseFailureReason.PaymentDeclined))
            {
                analyticsIapProductInformations.Add("error_msg", recoverablePurchaseException.Reason);

                Analytics.LogEvent("New Subscription Error", analyticsIapProductInformations);
                Screen.ReEnablePaymentScreenButtons();
                return;
            }

            // Unexpected subscription failures are logged with the payload as built, without an
            // error_msg entry.
            Analytics.LogEvent("New Subscription Error", analyticsIapProductInformations);

            var exceptionMessage = Manager.LocalizeText("generic_error_unexpected_message") + "\n[Purchase failed: " + e.Message + "]";
            Manager.UserDialogManager.RequestAlert(exceptionMessage, Manager.LocalizeText("ok"))
                        .Subscribe(_ => Invoke("ReEnablePaymentScreenButtons", 0.5f));
        }

        void OnPurchaseSuccessfullyRestored(IapProduct iapProduct)
        {
            Screen.HideSpinner();

            // Restore builds its own payload with the non-consumable keys, replacing any payload
            // from an earlier buy attempt.
            analyticsIapProductInformations = new Dictionary<string, object>
            {
                {"non_consumable_product_code", iapProduct.planCode},
                {"non_consumable_price", iapProduct.localizedPrice},
                {"non_consumable_currency", iapProduct.isoCurrencyCode}
            };

            Analytics.LogEvent("Restored Purchase Successfully", analyticsIapProductInformations);
            Debug.Log("RestorePurchaseComplete : " + iapProduct.planCode);

            SavePurchase(iapProduct);
            CompleteAndGoToLoginOrSignup();
        }

        void OnRestorePurchasesFailed(System.Exception e)
        {
            Screen.HideSpinner();

            // Having no purchases to restore is an expected outcome and goes straight to the
            // fallback; any other error shows an alert first.
            var noPurchasesToRestoreException = e as NoPurchasesToRestoreException;
            if (noPurchasesToRestoreException != null)
            {
                Analytics.LogEvent("No Purchases to Restore");
                OnNoPurchasesRestored();
            }
            else
            {
                Analytics.LogEvent("Restore Purchase Failure");
                // Whether the alert closes normally or errors, the flow continues into
                // OnNoPurchasesRestored.
                Manager.UserDialogManager.RequestAlert(Manager.LocalizeText("failed_restoring_purchases"), Manager.LocalizeText("cancel"))
                        .Subscribe(OnRestorePurchasesResultAlertClosed, OnRestorePurchasesError)
                        .AddTo(this);
                Debug.LogException(new System.Exception("OnRestorePurchasesFailed:" + e.Message));
            }
        }

        void OnNoPurchasesRestored()
        {
            var legacyAppsInstallInstructions = Manager.Settings.LegacyAppsInstallInstructions;
            // This setting chooses between the already-purchased instructions view and going to
            // login.
            if (legacyAppsInstallInstructions.ShowInstructionsOnRestorePurchases)
            {
                Screen.TransitionToAlreadyPurchasedView();
            }
            else
            {
                OnLoginSelected();
            }
        }

        void OnRestorePurchasesResultAlertClosed(bool popupChoice)
        {
            OnNoPurchasesRestored();
        }

        void OnRestorePurchasesError(System.Exception e)
        {
            Debug.LogException(new System.Exception("RestorePurchasesError:" + e));
            OnNoPurchasesRestored();
        }

        void OnLoginSelected()
        {
            // OnNoPurchasesRestored also lands here, so a failed restore can end the screen at
            // login.
            Screen.Visible = false;
            CompleteAndGoToLogin();
        }

        void OnNoAccessSelected()
        {
            // Unlike OnLoginSelected, this does not hide the screen before completing.
            CompleteAndGoToLogin();
        }
    }
}
