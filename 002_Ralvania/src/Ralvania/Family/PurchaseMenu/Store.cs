/*
 * Wraps Unity IAP behind IStore: Initialize registers the plan products and starts
 * UnityPurchasing, which calls back OnInitialized or OnInitializeFailed on this object.
 * OnInitialized stores the controller and extensions and caches per-platform product metadata used
 * for trial lengths. Purchases flow through ProcessPurchase, which either finishes them after
 * local receipt validation or, for subscriptions under server validation, leaves them pending
 * until ConfirmPendingPurchase. Results reach callers through the public events, and the receipt
 * queries log and return null or false while the controller is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Family.DeepLink;
using Ralvania.Family.Service;
using Ralvania.Family.Subscription;
using TalreLin.Analytics;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace Ralvania.Family.PurchaseMenu
{
    public class Store : IStoreListener, IStore
    {
        private IStoreController controller;

        private IExtensionProvider extensions; // The store-specific Purchasing subsystems.

        // Store-specific extensions
        private ITransactionHistoryExtensions transactionHistoryExtensions;
        private IAppleExtensions appleExtensions;
        private IGooglePlayStoreExtensions googlePlayStoreExtensions;

        /// <summary>
        /// Local receipt validator; left null in the editor, where IsReceiptValid never reaches it
        /// because editor platforms fall outside its store branch.
        /// </summary>
        private CrossPlatformValidator validator;

        private StandardPurchasingModule module;

        public bool Initialized { get; private set; }

        public event Action onInitialized;

        public event Action<InitializationFailureReason, string> onInitializationFailed;

        public event Action<PurchaseData> onProcessPendingPurchase;

        public event Action<PurchaseData> onPurchaseComplete;

        public event Action<PurchaseData> onProcessPurchase;

        public event Action<Product, PurchaseFailureReason> onPurchaseFailed;

        public event Action<bool> onPurchasesRestored;

        public event Action onInvalidReceipt;

        /// <summary>
        /// When true, subscription purchases are left pending in ProcessPurchase for an outside
        /// check instead of being validated locally.
        /// </summary>
        private bool useServerValidation;

        public bool UseServerValidation
        {
            get => useServerValidation;
            set => useServerValidation = value;
        }

        /// <summary>
        /// Set from a launch parameter; on Android it makes non-consumables register as consumables
        /// and get consumed at startup so they can be bought again.
        /// </summary>
        private bool debugConsumeNonConsumables;

        public void Initialize(IEnumerable<IapProduct> plans)
        {
            // Must run before the products are added, since ConvertProductType reads the flag it
            // sets.
            CheckDebugConsumeParameterPresent();

            module = StandardPurchasingModule.Instance();

            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

            var builder = ConfigurationBuilder.Instance(module);
            foreach (var plan in plans)
            {
                builder.AddProduct(plan.planCode, ConvertProductType(plan.productType));
            }

            if (Application.isEditor)
            {
                validator = null;
            }
            else
            {
                validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
                    Application.identifier);
            }
            // Initialization is asynchronous; the result arrives through OnInitialized or
            // OnInitializeFailed, and Initialized stays false until then.
            UnityPurchasing.Initialize(this, builder);
        }

        private void CheckDebugConsumeParameterPresent()
        {
            if (!AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.ConsumeNonConsumables))
            {
                return;
            }
            Debug.Log("debugConsumeNonConsumables parameter detected");
            debugConsumeNonConsumables = true;
        }

        private ProductType ConvertProductType(IAPProductType productType)
        {
            // Maps by enum member name, so each IAPProductType name has to match a ProductType
            // name; on no match the result stays the enum default.
            Enum.TryParse(productType.ToString(), out ProductType result);

            if (debugConsumeNonConsumables && Application.platform == RuntimePlatform.Android &&
                result == ProductType.NonConsumable)
            {
                Debug.Log("debug: turn non-consumable into consumables");
                result = ProductType.Consumable;
            }
            return result;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // All three extensions are cached here for the restore, failure-reporting and
            // deferred-purchase paths.
            Initialized = true;
            this.controller = controller;
            this.extensions = extensions;
            transactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions>();
            googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
            appleExtensions = extensions.GetExtension<IAppleExtensions>();

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

                Dictionary<string, string> productDetails = new Dictionary<string, string>();
                productDetails = appleExtensions.GetProductDetails();

                foreach (var item in controller.products.all)
                {
                    if (item.availableToPurchase)
                    {
                        // Only products available to purchase are parsed, so
                        // GetProductTrialLengthInDays returns 0 for the rest; each detail string
                        // is JSON keyed by product id.
                        IOSProductMetadata md = JsonUtility.FromJson<IOSProductMetadata>(productDetails[item.definition.id]);
                        iosProductDetails.Add(item.definition.id, md);
                    }
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                foreach (var item in controller.products.all)
                {
                    if (item.availableToPurchase)
                    {
                        // Same filter as on iOS: only available products get Google metadata
                        // stored.
                        androidProductDetails.Add(item.definition.id, item.metadata.GetGoogleProductMetadata());
                    }
                }
            }

            if (debugConsumeNonConsumables)
            {
                foreach (var item in controller.products.all)
                {
                    // In debug mode the former non-consumables are consumables, and any still
                    // holding a valid receipt is confirmed so the store releases it for another
                    // test purchase.
                    if (item.definition.type == ProductType.Consumable && IsReceiptValid(item))
                    {
                        Debug.Log("Consume non-consumable to be able to test again. id:" + item.definition.id +
                                  ",  receipt:" + item.receipt);
                        ConfirmPendingPurchase(new PurchaseData(item.definition.id, item.receipt,
                            ProductType.NonConsumable));
                    }
                }
            }

            // Raised last, after the metadata caches are filled, so listeners can query trial
            // lengths right away.
            onInitialized?.Invoke();
        }

        private Dictionary<string, IOSProductMetadata> iosProductDetails = new Dictionary<string, IOSProductMetadata>();
        private Dictionary<string, GoogleProductMetadata> androidProductDetails = new Dictionary<string, GoogleProductMetadata>();

        /// <summary>
        /// Trial length comes from the cached platform metadata, so it is 0 before OnInitialized,
        /// for unknown or unavailable products, and on other platforms. On iOS only day and week
        /// units count, e.g. 2 weeks gives 2 * 7 = 14; any other unit yields 0.
        /// </summary>
        public int GetProductTrialLengthInDays(string productID)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {

                if (!iosProductDetails.ContainsKey(productID))
                {
                    // no trial duration in product details
                    return 0;
                }

                var unit = iosProductDetails[productID].unit;
                switch (unit)
                {
                    case IOSProductMetadata.TimeUnit.Days:
                        return iosProductDetails[productID].numberOfUnits;

                    case IOSProductMetadata.TimeUnit.Weeks:
                        return iosProductDetails[productID].numberOfUnits * 7;

                    default:
                        return 0;
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {

                if (!androidProductDetails.ContainsKey(productID))
                {
                    // no trial duration in product details
                    return 0;
                }
                return Iso8601ToTimeSpanToDays(androidProductDetails[productID].freeTrialPeriod);
            }

            return 0;
        }

        /// <summary>
        /// Handles only a single-unit duration: the last character is the unit and the text between
        /// the leading character and the unit must parse as an int. For P1W, unit W and duration 1
        /// give 7 days; P3M gives 90, using 30-day months and 365-day years. Empty or null input
        /// gives 0.
        /// </summary>
        private static int Iso8601ToTimeSpanToDays(string iso8601Duration)
        {
            if (string.IsNullOrEmpty(iso8601Duration)) return 0;

            string unit = "" + iso8601Duration[iso8601Duration.Length - 1];

            int duration = int.Parse(iso8601Duration.Substring(1, iso8601Duration.Length - 2));

            switch (unit)
            {

                case "D":
                    return duration;

                case "W":
                    return duration * 7;

                case "M":
                    return duration * 30;

                case "Y":
                    return duration * 365;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Subscriptions are checked first; the non-consumable check only runs when no valid
        /// subscription receipt is found.
        /// </summary>
        public bool HasValidReceiptsForAnyProduct()
        {
            return HasValidReceiptsForAnySubscription() || HasValidReceiptsForAnyNonConsumable();
        }

        public bool HasValidReceiptsForAnyNonConsumable()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception("HasValidReceiptsForAnyNonConsumable called but store not initialized"));
                return false; // avoid error spam, it's not a functional call anyway
            }
            return GetNonConsumableReceipt() != null;
        }

        public bool HasValidReceiptsForAnySubscription()
        {
            return GetSubscriptionReceipt() != null;
        }

        /// <summary>
        /// Prefers a valid subscription receipt and falls back to a one-time purchase receipt;
        /// returns null when neither exists or the store is not initialized.
        /// </summary>
        public PurchaseData GetActiveReceipt()
        {
            PurchaseData nonConsumableReceipt = GetSubscriptionReceipt();
            {
                if (nonConsumableReceipt != null)
                {
                    return nonConsumableReceipt;
                }
            }

            nonConsumableReceipt = GetNonConsumableReceipt();

            return nonConsumableReceipt;
        }

        /// <summary>
        /// Only non-consumables whose id contains one_time_app_purchase count, and the first one
        /// with a receipt that passes IsReceiptValid is returned.
        /// </summary>
        private PurchaseData GetNonConsumableReceipt()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception("GetNonConsumableReceipt called but store not initialized"));
                return null; // avoid error spam, it's not a functional call anyway
            }

            foreach(var product in controller.products.all)
            {
                if(product.receipt != null && product.definition.type == ProductType.NonConsumable && product.definition.id.Contains("one_time_app_purchase") && IsReceiptValid(product))
                {
                    return new PurchaseData(product.definition.id, product.receipt, ProductType.NonConsumable);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first subscription with a receipt that IsReceiptValid accepts, which for
        /// subscriptions also requires it to be currently active.
        /// </summary>
        private PurchaseData GetSubscriptionReceipt()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception("GetSubscriptionReceipt called but store not initialized"));
                return null; // avoid error spam, it's not a functional call anyway
            }

            foreach(var product in controller.products.all)
            {
                if (product.receipt != null && product.definition.type == ProductType.Subscription && IsReceiptValid(product))
                {
                    return new PurchaseData(product.definition.id, product.receipt, ProductType.Subscription);
                }
            }
            return null;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("Purchasing failed to initialize. Reason: " + error.ToString());
            // This overload reports an empty message so both overloads raise the same event shape.
            onInitializationFailed?.Invoke(error, string.Empty);
        }

        public void OnInitializeFailed(InitializationFailureReason error, string message)
        {
            Debug.LogError("Purchasing failed to initialize. Reason: " + error + " Message: " + message);
            onInitializationFailed?.Invoke(error, message);
        }

        private void OnDeferred(Product item)
        {
            // Registered on iOS in OnInitialized; a deferred purchase is only logged here.
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// Throws before initialization; otherwise the outcome arrives later through
        /// ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void InitiatePurchase(string planCode)
        {
            if (controller == null)
            {
                throw new InvalidOperationException("Not properly initialized yet");
            }

            controller.InitiatePurchase(planCode);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var purchaseData = new PurchaseData(e.purchasedProduct.definition.id, e.purchasedProduct.receipt,
                e.purchasedProduct.definition.type);

            // Raised for every purchase before any validation, so listeners see attempts even when
            // the receipt later proves invalid.
            onProcessPurchase?.Invoke(purchaseData);

            if (e.purchasedProduct.definition.type == ProductType.Subscription && useServerValidation)
            {
                // Wait for server side validation before finishing purchase process
                onProcessPendingPurchase?.Invoke(purchaseData);
                // Pending keeps the transaction open in Unity IAP; it is closed when
                // ConfirmPendingPurchase is called with data for the same product id.
                return PurchaseProcessingResult.Pending;
            }
            else if (IsReceiptValid(e.purchasedProduct))
            {
                onPurchaseComplete?.Invoke(purchaseData);
            }
            else
            {
                Debug.LogException(new Exception("Invalid receipt, not unlocking content. Receipt might have expired or was faked."));
                onInvalidReceipt?.Invoke();
            }

            // Complete is returned for both valid and invalid receipts, so an invalid transaction
            // is closed without unlocking content.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Returns true only when a validated receipt matches the product: on Google Play the
        /// product id and purchase token must match, on Apple the product id must match and
        /// subscriptions must not be expired. Subscriptions must also pass
        /// PurchaseUtility.IsSubscribed first. Platforms outside the store branch count as valid
        /// only in the editor, and any exception yields false.
        /// </summary>
        private bool IsReceiptValid(Product product)
        {
            try
            {
                // Local validation covers Google Play on Android and the Apple platforms; other
                // Android stores and all other platforms skip it.
                if ((Application.platform == RuntimePlatform.Android &&
                     module.appStore == AppStore.GooglePlay) ||
                    Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.OSXPlayer ||
                    Application.platform == RuntimePlatform.tvOS)
                {
                    if (product.definition.type == ProductType.Subscription && !PurchaseUtility.IsSubscribed(product))
                    {
                        return false;
                    }

                    try
                    {
                        // Validate can return several receipts; the loop accepts the first one
                        // that matches and returns false if none does.
                        foreach (IPurchaseReceipt receipt in validator.Validate(product.receipt))
                        {
                            // Purchase receipt validated, item can be unlocked
                            GooglePlayReceipt google = receipt as GooglePlayReceipt;
                            if (google != null)
                            {
                                // For Google receipts the product's transaction id must equal the
                                // purchase token, tying the receipt to this very transaction.
                                if (product.definition.id == google.productID &&
                                    product.transactionID == google.purchaseToken)
                                {
                                    return true;
                                }
                            }

                            AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
                            if (apple != null)
                            {
                                if (product.definition.type == ProductType.NonConsumable ||
                                    product.definition.type == ProductType.Consumable)
                                {
                                    if (product.definition.id == apple.productID)
                                    {
                                        return true;
                                    }
                                }
                                // if subscription, check expiration date
                                else if (product.definition.id == apple.productID &&
                                         apple.subscriptionExpirationDate > DateTime.UtcNow)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                    catch (IAPSecurityException ex)
                    {
                        // Invalid receipt, not unlocking content
                        Debug.LogException(new Exception("Invalid receipt, not unlocking content. " + ex));
                        return false;
                    }
                }

                // Reached in the editor, on Android stores other than Google Play and on other
                // platforms; only the editor accepts the receipt.
                return Application.isEditor;
            }
            catch(Exception ex)
            {
                Debug.LogException(new Exception("Something went wrong while validating receipt" + ex));
                return false;
            }
        }

        /// <summary>
        /// Logs the store-specific error code and description, then forwards the product and reason
        /// to listeners.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.LogError("Failed purchase for product " + product.definition.id + " because " + reason.ToString());

            Debug.Log("Store specific error code: " +
                      transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode());
            if (transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
            {
                Debug.Log("Purchase failure description message: " +
                          transactionHistoryExtensions.GetLastPurchaseFailureDescription().message);
            }

            onPurchaseFailed?.Invoke(product, reason);
        }

        /// <summary>
        /// Combines the last store error code with the failure description when one exists, joining
        /// code and message with a dash.
        /// </summary>
        public string GetLastStoreSpecificPurchaseError()
        {
            string lastStoreSpecificPurchaseErrorCode = transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode().ToString();
            if(transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
            {
                return lastStoreSpecificPurchaseErrorCode + " - " + transactionHistoryExtensions.GetLastPurchaseFailureDescription().message;
            }
            else
            {
                return lastStoreSpecificPurchaseErrorCode;
            }
        }

        /// <summary>
        /// Closes a purchase left pending by ProcessPurchase and raises onPurchaseComplete with the
        /// same data, so listeners get a completion event on both purchase paths.
        /// </summary>
        public void ConfirmPendingPurchase(PurchaseData data)
        {
            Debug.Log("ConfirmPendingPurchase : " + data.iapProductID);

            controller.ConfirmPendingPurchase(GetProduct(data.iapProductID));
            onPurchaseComplete?.Invoke(data);
        }

        /// <summary>
        /// Returns null before initialization, for unknown plan codes, and for products the store
        /// reports as unavailable.
        /// </summary>
        public Product GetStoreProduct(string planCode)
        {
            if (controller == null)
            {
                return null;
            }

            var candidate = controller.products.all.FirstOrDefault(x => x.definition.id == planCode);
            if (candidate == null || !candidate.availableToPurchase)
            {
                return null;
            }

            return candidate;
        }

        /// <summary>
        /// Unlike GetStoreProduct, this does not filter on availability, and it logs an error when
        /// the controller or id is missing.
        /// </summary>
        public Product GetProduct(string productID)
        {
            if (controller?.products != null && !string.IsNullOrEmpty(productID))
            {
                return controller.products.WithID(productID);
            }

            Debug.LogError("Attempted to get unknown product " + productID);
            return null;
        }

        /// <summary>
        /// The editor reports a successful restore at once without contacting a store; on other
        /// Android stores and other platforms no restore is started and no event is raised.
        /// </summary>
        public void RestorePurchases()
        {
            if (Application.isEditor)
            {
                OnTransactionsRestored(true);
                return;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                appleExtensions.RestoreTransactions(OnTransactionsRestored);
            }
            else if (Application.platform == RuntimePlatform.Android &&
                     module.appStore == AppStore.GooglePlay)
            {
                googlePlayStoreExtensions.RestoreTransactions(OnTransactionsRestored);
            }
        }

        private void OnTransactionsRestored(bool success)
        {
            Debug.Log("RestorePurchases result:" + success);
            onPurchasesRestored.Invoke(success);
        }
    }
}
