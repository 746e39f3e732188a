/*
 * Reports every store outcome through events. A caller subscribes to them before calling
 * Initialize, InitiatePurchase or RestorePurchases, and learns the result only from the event
 * raised afterwards.
 */
using System;
using System.Collections.Generic;
using Ralvania.Family.Subscription;
using UnityEngine.Purchasing;

namespace Ralvania.Family.Service
{
    /// <summary>
    /// An app store as the purchasing manager uses it (Store for the real stores, StoreStub for tests).
    /// </summary>
    public interface IStore
    {
        bool Initialized { get; }

        event Action onInitialized;
        event Action<InitializationFailureReason, string> onInitializationFailed;
        /// <summary>
        /// Raised for a bought product and, during a restore, for each restored one;
        /// PurchasingManager tells them apart by product id.
        /// </summary>
        event Action<PurchaseData> onPurchaseComplete;
        event Action<Product, PurchaseFailureReason> onPurchaseFailed;
        event Action<bool> onPurchasesRestored;
        event Action onInvalidReceipt;

        void Initialize(IEnumerable<IapProduct> plans);
        /// <summary>
        /// Null for a plan this store does not sell.
        /// </summary>
        Product GetStoreProduct(string planCode);
        int GetProductTrialLengthInDays(string productID);
        void InitiatePurchase(string planCode);
        string GetLastStoreSpecificPurchaseError();
        void RestorePurchases();
        bool HasValidReceiptsForAnyProduct();
        PurchaseData GetActiveReceipt();
    }
}
