/*
 * Wraps Unity IAP. Initialize registers the given plans and starts setup, and the library later
 * calls OnInitialized or OnInitializeFailed; these cache the controller, the platform extensions
 * and per-platform product metadata, then raise the matching event. Purchases go from
 * InitiatePurchase to the library's ProcessPurchase or OnPurchaseFailed callbacks. Subscriptions
 * under server validation stay pending until ConfirmPendingPurchase, and every other purchase is
 * checked locally by IsReceiptValid. Before OnInitialized has run, the receipt queries return null
 * or false, the trial lookup returns 0 and InitiatePurchase throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Analytics;
using Ralvania.Family.DeepLink;
using Ralvania.Family.Service;
using Ralvania.Family.Subscription;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;
using Exception = System.Exception;

namespace Ralvania.Family
{
    public class Store : IStoreListener, IStore
    {
        /// <summary>
        /// Both dictionaries are filled only in OnInitialized, only for products available to
        /// purchase on the running platform, and are read by GetProductTrialLengthInDays.
        /// </summary>
        Dictionary<string, IOSProductMetadata> iosProductDetails = new Dictionary<string, IOSProductMetadata>();
        Dictionary<string, GoogleProductMetadata> androidProductDetails = new Dictionary<string, GoogleProductMetadata>();
        IStoreController controller;
        IExtensionProvider extensions;
        ITransactionHistoryExtensions transactionHistoryExtensions;
        IAppleExtensions appleExtensions;
        IGooglePlayStoreExtensions googlePlayStoreExtensions;
        /// <summary>
        /// Stays null in the editor; IsReceiptValid only uses it on device platforms, never in the
        /// editor.
        /// </summary>
        CrossPlatformValidator validator;
        StandardPurchasingModule module;
        /// <summary>
        /// When true, ProcessPurchase leaves subscription purchases pending for outside
        /// confirmation instead of checking them here.
        /// </summary>
        bool useServerValidation;
        /// <summary>
        /// Set from a launch parameter. On Android it registers non-consumables as consumables, and
        /// OnInitialized then confirms the ones with valid receipts so the same purchase can be
        /// bought again.
        /// </summary>
        bool debugConsumeNonConsumables;


        public bool Initialized { get; private set; }

        public bool UseServerValidation { get => useServerValidation;
            set => useServerValidation = value;
        }

        public event Action onInitialized;
        public event Action<InitializationFailureReason> onInitializationFailed;
        public event Action<PurchaseData> onProcessPendingPurchase;
        public event Action<PurchaseData> onPurchaseComplete;
        public event Action<PurchaseData> onProcessPurchase;
        public event Action<Product, PurchaseFailureReason> onPurchaseFailed;
        public event Action<bool> onPurchasesRestored;
        public event Action onInvalidReceipt;

        /// <summary>
        /// Must run before any other member. It returns before the store is ready, so callers wait
        /// for onInitialized or onInitializationFailed. The debug check runs first because
        /// ConvertProductType reads its flag while products are added.
        /// </summary>
        public void Initialize(IEnumerable<IapProduct> plans)
        {
            CheckDebugConsumeParameterPresent();

            module = StandardPurchasingModule.Instance();

            // Sets how Unity IAP's fake store, used where no real store is present, presents
            // purchase prompts.
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

            var builder = ConfigurationBuilder.Instance(module);

            foreach (IapProduct product in plans)
            {
                builder.AddProduct(product.planCode, ConvertProductType(product.productType));
            }

            // CrossPlatformValidator checks receipts against the tangle data and the app
            // identifier, so only receipts issued for this app pass.
            if (Application.isEditor)
                validator = null;
            else
                validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            // Unity IAP reports back on this object through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        void CheckDebugConsumeParameterPresent()
        {
            if (AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.ConsumeNonConsumables))
            {
                Debug.Log("debugConsumeNonConsumables parameter detected");
                debugConsumeNonConsumables = true;
            }
        }

        /// <summary>
        /// Maps by enum member name, so each IAPProductType name must match a ProductType name. In
        /// debug-consume mode an Android NonConsumable becomes Consumable, so it can be consumed
        /// and bought again.
        /// </summary>
        ProductType ConvertProductType(IAPProductType productType)
        {
            Enum.TryParse(productType.ToString(), out ProductType type);
            
            if (debugConsumeNonConsumables && Application.platform == RuntimePlatform.Android && type == ProductType.NonConsumable)
            {
                Debug.Log("debug: turn non-consumable into consumables");
                type = ProductType.Consumable;
            }

            return type;
        }

        /// <summary>
        /// Initialized is set before the extensions are cached. onInitialized is raised only after
        /// the metadata dictionaries and any debug consumption are done, so listeners see a
        /// populated store.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Initialized = true;

            this.controller = controller;
            this.extensions = extensions;
            transactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions>();
            googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
            appleExtensions = extensions.GetExtension<IAppleExtensions>();

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Deferred purchases are only logged.
                appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

                Dictionary < string, string> appleProducts = new Dictionary<string, string>();
                // GetProductDetails maps product id to a JSON string, which JsonUtility parses
                // into IOSProductMetadata by field name.
                appleProducts = appleExtensions.GetProductDetails();

                foreach (Product item in controller.products.all)
                {
                    if (item.availableToPurchase)
                    {
                        var productDetails = JsonUtility.FromJson<IOSProductMetadata>(appleProducts[item.definition.id]);
                        iosProductDetails.Add(item.definition.id, productDetails);
                    }

                }
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                foreach (Product item in controller.products.all)
                { 
                    if(item.availableToPurchase)
                    {
                         
                        // The Google metadata's freeTrialPeriod is later turned into days by
                        // Iso8601ToTimeSpanToDays.
                        androidProductDetails.Add(item.definition.id, item.metadata.GetGoogleProductMetadata());
                    }
                }
            }

            // Confirms every consumable that has a valid receipt, which also raises
            // onPurchaseComplete. The PurchaseData is tagged NonConsumable because these are the
            // converted products.
            if (debugConsumeNonConsumables)
            {
                foreach (var prod in controller.products.all)
                {
                    if(prod.definition.type == ProductType.Consumable && IsReceiptValid(prod))
                    {
                        Debug.Log("Consume non-consumable to be able to test again. id:" + prod.definition.id + ",  receipt:" + prod.receipt);
                        
                        ConfirmPendingPurchase(new PurchaseData(prod.definition.id, prod.receipt, ProductType.NonConsumable));
                    }
                }
            }

            onInitialized?.Invoke();
        }

        /// <summary>
        /// Returns 0 when the product has no cached metadata or the platform is neither iOS nor
        /// Android. On iOS only day and week units count: numberOfUnits 2 with Weeks gives 14,
        /// while months and years give 0. Android parses an ISO 8601 duration instead.
        /// </summary>
        public int GetProductTrialLengthInDays(string productID)
        {

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!iosProductDetails.ContainsKey(productID))
                {
                    return 0;
                }

                switch (iosProductDetails[productID].unit)
                {
                    case IOSProductMetadata.TimeUnit.Days:
                        return iosProductDetails[productID].numberOfUnits;
                    case IOSProductMetadata.TimeUnit.Weeks:
                        return iosProductDetails[productID].numberOfUnits * 7;
                    default:
                        return 0;
                }
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                if (!androidProductDetails.ContainsKey(productID))
                {
                    return 0;
                }

                return Iso8601ToTimeSpanToDays(androidProductDetails[productID].freeTrialPeriod);
                
            }

            return 0;
        }

        /// <summary>
        /// Expects one number and one unit letter after a leading P. For P7D the unit is D and the
        /// number is the text between P and D, so 7; P2W gives 14, P1M gives 30 and P1Y gives 365,
        /// so months and years are approximated. Null or empty input gives 0.
        /// </summary>
        static int Iso8601ToTimeSpanToDays(string iso8601Duration)
        {
            if (string.IsNullOrEmpty(iso8601Duration))
                return 0;


            string unit = iso8601Duration.Substring(iso8601Duration.Length - 1); // "D", "W", "M", "Y"
            int value = int.Parse(iso8601Duration.Substring(1, iso8601Duration.Length - 2)); // -2 because we skip "P" and the unit

            switch (unit)
            {
                case "D": return value;        // Days
                case "W": return value * 7;    // Weeks
                case "M": return value * 30;   // Months 
                case "Y": return value * 365;  // Years 
                default: return 0; // fallback for invalid input
            }
        }

        /// <summary>
        /// Subscriptions are checked first; non-consumables are checked only if no valid
        /// subscription is found.
        /// </summary>
        public bool HasValidReceiptsForAnyProduct() => HasValidReceiptsForAnySubscription() || HasValidReceiptsForAnyNonConsumable();

        public bool HasValidReceiptsForAnyNonConsumable()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception($"{nameof(HasValidReceiptsForAnyNonConsumable)} called but store not initialized"));
                return false;
            }

            var receipt = GetNonConsumableReceipt();
            return receipt != null;
        }

        public bool HasValidReceiptsForAnySubscription()
        {
            var receipt = GetSubscriptionReceipt();
            return receipt != null;
        }

        /// <summary>
        /// Prefers a valid subscription receipt and falls back to a non-consumable one, so a user
        /// who holds both gets the subscription. Returns null when neither exists or the store is
        /// not initialized.
        /// </summary>
        public PurchaseData GetActiveReceipt()
        {
            var receipt = GetSubscriptionReceipt();
            if (receipt != null)
                return receipt;

            receipt = GetNonConsumableReceipt();

            return receipt;
        }

        PurchaseData GetNonConsumableReceipt()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception($"{nameof(GetNonConsumableReceipt)} called but store not initialized"));
                return null;
            }

            foreach (var subscription in controller.products.all)
            {
                // Only non-consumables whose id contains one_time_app_purchase count, and the
                // first valid one in the controller's product order wins.
                if (subscription.receipt != null && subscription.definition.type == ProductType.NonConsumable && subscription.definition.id.Contains("one_time_app_purchase") && IsReceiptValid(subscription))
                    return new PurchaseData(subscription.definition.id, subscription.receipt, ProductType.NonConsumable);
            }

            return null;
        }

        PurchaseData GetSubscriptionReceipt()
        {
            if (controller == null)
            {
                Debug.LogException(new Exception($"{nameof(GetSubscriptionReceipt)} called but store not initialized"));
                return null;
            }

            foreach (var subscription in controller.products.all)
            {
                // The first subscription whose receipt IsReceiptValid accepts wins; expiry is
                // checked there.
                if (subscription.receipt != null && subscription.definition.type == ProductType.Subscription && IsReceiptValid(subscription))
                    return new PurchaseData(subscription.definition.id, subscription.receipt, ProductType.Subscription);
            }

            return null;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("Purchasing failed to initialize. Reason: " + error.ToString());
            onInitializationFailed?.Invoke(error);

        }
        void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not as a return
        /// value.
        /// </summary>
        public void InitiatePurchase(string planCode)
        {
            if (controller == null)
            {
                throw new InvalidOperationException("Not properly initialized yet");
            }

            controller.InitiatePurchase(planCode);
        }

        /// <summary>
        /// onProcessPurchase is raised for every purchase before any check. A subscription under
        /// server validation raises onProcessPendingPurchase and returns Pending, so Unity IAP
        /// keeps the transaction open until ConfirmPendingPurchase. Any other purchase is checked
        /// here and returns Complete whether or not the receipt passed, raising onPurchaseComplete
        /// or onInvalidReceipt.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log($"{nameof(ProcessPurchase)} for product: {e.purchasedProduct.definition.id}    useServerValidation:{useServerValidation}    receipt{e.purchasedProduct.receipt}");

            var data = new PurchaseData(e.purchasedProduct.definition.id, e.purchasedProduct.receipt, e.purchasedProduct.definition.type);

            onProcessPurchase?.Invoke(data);

            if (e.purchasedProduct.definition.type == ProductType.Subscription && useServerValidation)
            {
                onProcessPendingPurchase?.Invoke(data);
                return PurchaseProcessingResult.Pending;
            }

            if (IsReceiptValid(e.purchasedProduct))
            {
                onPurchaseComplete?.Invoke(data);
            }
            else
            {
                Debug.LogException(new Exception("Invalid receipt, not unlocking content. Receipt might have expired or was faked."));
                onInvalidReceipt?.Invoke();
            }

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Real checks run only on Google Play Android and on Apple players. The editor accepts
        /// every product, and other platforms reject every product. A subscription must first pass
        /// SubscriptionUtility.IsSubscribed. A product is then valid if any validator entry matches
        /// it: for Google the id plus a purchase token equal to the product's transaction id; for
        /// Apple the id alone for consumables and non-consumables, or the id plus an expiration
        /// later than the current UTC time for subscriptions.
        /// </summary>
        bool IsReceiptValid(Product product)
        {
            Debug.Log($"{nameof(IsReceiptValid)}     product.definition.id: {product.definition.id}     product.transactionID:{product.transactionID}      item.definition.type:{product.definition.type}");

            if ((Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay) ||   // must verify the receipt to ensure it hasn't been faked
                Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.tvOS)
            {
                if (product.definition.type == ProductType.Subscription)
                {
                    if (!SubscriptionUtility.IsSubscribed(product))
                    {
                        Debug.Log("Not Valid, expired or cancelled subscription product.definition.id: " + product.definition.id);
                        return false;
                    }
                }

                // A receipt the validator rejects throws IAPSecurityException, which becomes
                // false. A receipt with no matching entry also falls through to false.
                try
                {
                    var results = validator.Validate(product.receipt);

                    foreach (var result in results)
                    {
                        Debug.Log($"productID:{result.productID}    purchaseDate:{result.purchaseDate}    transactionID:{result.transactionID}");

                        GooglePlayReceipt google = result as GooglePlayReceipt;
                        if (null != google)
                        {
                            Debug.Log($"google.purchaseState:{google.purchaseState}  google.purchaseToken:{google.purchaseToken}");

                            if (product.definition.id == google.productID && product.transactionID == google.purchaseToken)
                                return true;
                        }

                        AppleInAppPurchaseReceipt apple = result as AppleInAppPurchaseReceipt;

                        if (null != apple)
                        {
                            Debug.Log($"apple.productType: {apple.productType}\t\tapple.subscriptionExpirationDate:{apple.subscriptionExpirationDate}   cancellationDate: {apple.cancellationDate}    originalTransactionIdentifier: {apple.originalTransactionIdentifier}");

                            if (product.definition.type == ProductType.NonConsumable || product.definition.type == ProductType.Consumable)
                            {
                                if (product.definition.id == apple.productID)
                                    return true;
                            }
                            else if (product.definition.id == apple.productID && apple.subscriptionExpirationDate > DateTime.UtcNow)
                                return true;
                        }
                    }
                }
                catch (IAPSecurityException exe)
                {
                    Debug.LogException(new Exception("Invalid receipt, not unlocking content. " + exe));
                    return false;
                }
            }
            else if (Application.isEditor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the store-specific code and description from the transaction history extension, so
        /// it relies on OnInitialized having run, then raises onPurchaseFailed.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.LogError("Failed purchase for product " + product.definition.id + " because " + reason.ToString());

            Debug.Log("Store specific error code: " + transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode());
            if (transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
            {
                Debug.Log("Purchase failure description message: " + transactionHistoryExtensions.GetLastPurchaseFailureDescription().message);
            }
            onPurchaseFailed?.Invoke(product, reason);
        }

        /// <summary>
        /// Completes a purchase that ProcessPurchase left Pending, or one chosen by the debug loop
        /// in OnInitialized, then raises onPurchaseComplete. It needs the controller set by
        /// OnInitialized.
        /// </summary>
        public void ConfirmPendingPurchase(PurchaseData data)
        {
            Debug.Log($"{nameof(ConfirmPendingPurchase)} : {data.iapProductID}");
            controller.ConfirmPendingPurchase(GetProduct(data.iapProductID));
            onPurchaseComplete?.Invoke(data);
        }

        /// <summary>
        /// Returns null before initialization, for unknown ids, and for products that are not
        /// available to purchase.
        /// </summary>
        public Product GetStoreProduct(string planCode)
        {
            if (controller == null)
                return null;

            var product = controller.products.all.FirstOrDefault(x => x.definition.id == planCode);

            if (product != null && product.availableToPurchase)
            {
                return product;
            }

            return null;
        }

        /// <summary>
        /// Unlike GetStoreProduct, this ignores availability. It logs an error and returns null
        /// before initialization or for a null or empty id.
        /// </summary>
        public Product GetProduct(string productID)
        {
            if (controller?.products != null && !string.IsNullOrEmpty(productID))
            {
                return controller.products.WithID(productID);
            }

            Debug.LogError($"Attempted to get unknown product {productID}");
            return null;

        }

        /// <summary>
        /// The editor reports success at once. iOS and Google Play ask their extension and report
        /// through OnTransactionsRestored. Other platforms make no call, so onPurchasesRestored is
        /// never raised.
        /// </summary>
        public void RestorePurchases()
        {
            if (Application.isEditor)
            {
                OnTransactionsRestored(true);
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
                appleExtensions.RestoreTransactions(OnTransactionsRestored);
            else if (Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay)
                googlePlayStoreExtensions.RestoreTransactions(OnTransactionsRestored);
        }

        void OnTransactionsRestored(bool success)
        {
            Debug.Log($"{nameof(RestorePurchases)} result:{success}");
            onPurchasesRestored?.Invoke(success);
        }
    }
}
