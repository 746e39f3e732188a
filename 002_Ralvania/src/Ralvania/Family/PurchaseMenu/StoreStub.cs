/*
 * Stands in for the real store behind IStore, answering from a fixed product list and using UniRx
 * timers to mimic store latency. Initialize only sets Initialized after the delay, and
 * GetStoreProduct returns null until then, so callers must wait for onInitialized. The last
 * purchased or restored product is kept in purchasedProduct and decides what the receipt queries
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.Family.DeepLink;
using Ralvania.Family.Service;
using Ralvania.Family.Subscription;
using TalreLin.Analytics;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Ralvania.Family.PurchaseMenu
{
    /// <summary>
    /// This stub can be used to test store flows without the need for a real device and or store connection
    /// </summary>
    public class StoreStub : IStore
    {
        /// <summary>
        /// Seconds between a request and the simulated store response; 0.25 by default.
        /// </summary>
        private float delay;

        private Product purchasedProduct;

        public bool Initialized { get; private set; }

        public event Action onInitialized;

        public event Action<InitializationFailureReason, string> onInitializationFailed;

        public event Action<PurchaseData> onProcessPendingPurchase;

        public event Action<PurchaseData> onProcessPurchase;
        public event Action<PurchaseData> onPurchaseComplete;
        public event Action<Product, PurchaseFailureReason> onPurchaseFailed;
        public event Action<bool> onPurchasesRestored;

        public event Action onInvalidReceipt;


        public TimeSpan DelayTimeSpan => TimeSpan.FromSeconds(delay);

        /// <summary>
        /// Scenarios for RestorePurchases; the switch there decides which events are raised.
        /// </summary>
        enum RestoreTestCase
        {
            SuccessfullyRestoreNonConsumable,
            FailToRestoreNonConsumable,
            NothingToRestore,
        }

        private bool useServerValidation;

        public bool UseServerValidation
        {
            get => useServerValidation;
            set => useServerValidation = value;
        }


        private readonly List<Product> products = new List<Product>();

        /// <summary>
        /// Please do not ever never include any failed products. Failing products is not part of testing process
        /// </summary>
        /// <param name="products">Used to return products with matching IDs</param>
        public StoreStub(IEnumerable<Product> products, float delay = 0.25f)
        {
            // Products are copied into the stub's own list, which every product lookup reads.
            this.products.AddRange(products);
            this.delay = delay;
        }

        public void Initialize(IEnumerable<IapProduct> plans)
        {
            // Kept for GetProductTrialLengthInDays, which reads these plans.
            this.plans = plans;
            Observable.Timer(DelayTimeSpan).Subscribe(_ =>
            {
                Initialized = true;
                onInitialized?.Invoke();
            });
        }

        public Product GetStoreProduct(string productID)
        {
            var p = products.FirstOrDefault(p => p.definition.id == productID);
            if (p != null)
            {
                Debug.Log("candidate product Found in stub store: " + productID);
            }
            else
            {
                Debug.Log("candidate product Not Available to sell in stub store: " + productID + ". Will not try to sell this product");
            }
            // The lookup is logged either way, but the product is only returned once Initialized
            // is true.
            if (Initialized)
            {
                return p;
            }
            else
            {
                return (null);
            }
        }
        IEnumerable<IapProduct> plans;
        /// <summary>
        /// Computes the trial from the plan data rather than store metadata: DAYS as is, WEEKS
        /// times 7, MONTHS times 30, YEARS times 365, e.g. 2 MONTHS gives 60. Unknown plans or
        /// units give 0.
        /// </summary>
        public int GetProductTrialLengthInDays(string productID)
        {
            var plan = plans.FirstOrDefault(p => p.planCode == productID);
            if(plan != null)
            {
                if (plan.trialIntervalUnit == "DAYS")  return plan.trialIntervalLength;
                else if (plan.trialIntervalUnit == "WEEKS") return plan.trialIntervalLength * 7;
                else if (plan.trialIntervalUnit == "MONTHS") return plan.trialIntervalLength * 30;
                else if (plan.trialIntervalUnit == "YEARS") return plan.trialIntervalLength * 365;
            }
            return (0);
        }

        public void InitiatePurchase(string productID)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Not properly initialized");
            }

            // Every stub purchase is described as a subscription with a fixed receipt text,
            // whatever the product's real type.
            PurchaseData data = new PurchaseData(productID, "stub receipt", ProductType.Subscription);
            onProcessPurchase?.Invoke(data);
            var product = products.FirstOrDefault(p => p.definition.id == productID);

            // Recording the product here is what makes the receipt queries and GetActiveReceipt
            // report it afterwards.
            purchasedProduct = product;

            Debug.Log($"StoreStub InitiatePurchase productID:{productID}   useServerValidation:{useServerValidation}    product.definition.type:{product.definition.type}");

            // Mirrors Store.ProcessPurchase: subscriptions under server validation raise
            // onProcessPendingPurchase after the delay and wait for ConfirmPendingPurchase, while
            // everything else completes at once.
            if (product.definition.type == ProductType.Subscription && useServerValidation)
            {
                // Wait for server side validation before finishing purchase process
                Observable.Timer(DelayTimeSpan).Subscribe(_ =>
                {
                    onProcessPendingPurchase?.Invoke(data);
                });
            }
            else
            {
                onPurchaseComplete?.Invoke(data);
            }
        }

        /// <summary>
        /// Completes a pending stub purchase immediately; there is no transaction to close.
        /// </summary>
        public void ConfirmPendingPurchase(PurchaseData subscriptionPurchaseData)
        {
            onPurchaseComplete?.Invoke(subscriptionPurchaseData);
        }

        public bool HasValidReceiptsForAnyProduct()
        {
            return HasValidReceiptsForAnySubscription() || HasValidReceiptsForAnyNonConsumable();
        }

        public bool HasValidReceiptsForAnySubscription()
        {
            // Any recorded product whose id lacks one_time_app_purchase counts as a subscription.
            if (purchasedProduct != null && !purchasedProduct.definition.id.Contains("one_time_app_purchase"))
            {
                return true;
            }
            return false;
        }
        public bool HasValidReceiptsForAnyNonConsumable()
        {
            if (purchasedProduct != null && purchasedProduct.definition.id.Contains("one_time_app_purchase"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the product's receipt if present, otherwise the fixed stub receipt, and always
        /// reports the type as Subscription.
        /// </summary>
        public PurchaseData GetActiveReceipt()
        {
            if (purchasedProduct != null)
            {
                // just return subsicription for all stub cases
                return new PurchaseData(purchasedProduct.definition.id, purchasedProduct.receipt != null ? purchasedProduct.receipt : "stub receipt", ProductType.Subscription);
            }

            return null;
        }

        public string GetLastStoreSpecificPurchaseError()
        {
            return string.Empty;
        }

        public void RestorePurchases()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Not properly initialized");
            }

            // The scenario is fixed to a successful non-consumable restore.
            RestoreTestCase testCase = RestoreTestCase.SuccessfullyRestoreNonConsumable;

            // Expects the product list to contain an id with one_time_app_purchase.
            var product = products.FirstOrDefault(x => x.definition.id.Contains("one_time_app_purchase"));
            PurchaseData data = new PurchaseData(product.definition.id, "stub receipt", ProductType.NonConsumable);

            switch (testCase)
            {
                case RestoreTestCase.SuccessfullyRestoreNonConsumable:
                    // A restore is simulated as a purchase: onProcessPurchase now, then
                    // onPurchaseComplete after the delay, with the restored product recorded for
                    // the receipt queries.
                    onProcessPurchase?.Invoke(data);
                    purchasedProduct = product;
                    Observable.Timer(DelayTimeSpan).Subscribe(_ => onPurchaseComplete?.Invoke(data));
                    break;
                case RestoreTestCase.FailToRestoreNonConsumable:
                    onProcessPurchase?.Invoke(data);
                    Observable.Timer(DelayTimeSpan).Subscribe(_ => onPurchaseFailed?.Invoke(products[0], PurchaseFailureReason.Unknown));
                    break;
                case RestoreTestCase.NothingToRestore:
                    onPurchasesRestored?.Invoke(true);
                    break;
            }

        }
    }
}
