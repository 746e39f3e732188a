using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Family.Subscription;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Ralvania.Family.Service
{
    /// <summary>
    /// Sells this app's plans through the store: the catalogue says what the app offers, the store what can be
    /// bought here and at what price. A purchase or restore succeeds only when the store confirms it with a valid
    /// receipt.
    /// </summary>
    public class PurchasingManager
    {
        readonly IStore store;
        readonly IEnumerable<IapProduct> catalogue;

        public IEnumerable<IapProduct> IapProducts { get; private set; } = Enumerable.Empty<IapProduct>();

        public PurchasingManager(IStore store, IEnumerable<IapProduct> catalogue)
        {
            this.store = store;
            this.catalogue = catalogue;
        }

        /// <summary>
        /// Gives the catalogue products the store sells, with the store's price, currency and trial length.
        /// </summary>
        public IObservable<IEnumerable<IapProduct>> Initialize()
        {
            return Observable.Create<IEnumerable<IapProduct>>(observer =>
            {
                Action onInitialized = () =>
                {
                    IapProducts = catalogue.Where(p => store.GetStoreProduct(p.planCode) != null).Select(Localize).ToList();
                    observer.OnNext(IapProducts);
                    observer.OnCompleted();
                };
                Action<InitializationFailureReason, string> onFailed = (reason, message) => observer.OnError(new Exception("Store initialization failed: " + reason + " " + message));
                store.onInitialized += onInitialized;
                store.onInitializationFailed += onFailed;
                Run(observer, () =>
                {
                    if (store.Initialized)
                        onInitialized();
                    else
                        store.Initialize(catalogue);
                });
                return Disposable.Create(() =>
                {
                    store.onInitialized -= onInitialized;
                    store.onInitializationFailed -= onFailed;
                });
            });
        }

        IapProduct Localize(IapProduct plan)
        {
            var metadata = store.GetStoreProduct(plan.planCode).metadata;
            plan.localizedPrice = (float)metadata.localizedPrice;
            plan.localizedPriceString = metadata.localizedPriceString;
            plan.isoCurrencyCode = metadata.isoCurrencyCode;
            plan.trialIntervalUnit = "DAYS";
            plan.trialIntervalLength = store.GetProductTrialLengthInDays(plan.planCode);
            return plan;
        }

        /// <summary>
        /// Gives the plan once the store completes its purchase; a failed purchase or an invalid receipt ends in an
        /// error.
        /// </summary>
        public IObservable<IapProduct> Purchase(IapProduct plan)
        {
            return Observable.Create<IapProduct>(observer =>
            {
                Action<PurchaseData> onComplete = data =>
                {
                    if (data.iapProductID != plan.planCode)
                        return;
                    observer.OnNext(plan);
                    observer.OnCompleted();
                };
                Action<Product, PurchaseFailureReason> onFailed = (product, reason) => observer.OnError(new RecoverablePurchaseException(reason, store.GetLastStoreSpecificPurchaseError()));
                Action onInvalidReceipt = () => observer.OnError(new Exception("The store's receipt for " + plan.planCode + " is not valid"));
                store.onPurchaseComplete += onComplete;
                store.onPurchaseFailed += onFailed;
                store.onInvalidReceipt += onInvalidReceipt;
                Run(observer, () => store.InitiatePurchase(plan.planCode));
                return Disposable.Create(() =>
                {
                    store.onPurchaseComplete -= onComplete;
                    store.onPurchaseFailed -= onFailed;
                    store.onInvalidReceipt -= onInvalidReceipt;
                });
            });
        }

        /// <summary>
        /// Gives the first product the store restores with a valid receipt, or NoPurchasesToRestoreException.
        /// </summary>
        public IObservable<IapProduct> RestorePurchases()
        {
            return Observable.Create<IapProduct>(observer =>
            {
                IapProduct restored = null;
                Action<PurchaseData> onComplete = data => restored = restored ?? IapProducts.FirstOrDefault(p => p.planCode == data.iapProductID);
                Action<bool> onRestored = success =>
                {
                    if (!success)
                        observer.OnError(new Exception("The store could not restore purchases"));
                    else if (restored == null)
                        observer.OnError(new NoPurchasesToRestoreException());
                    else
                    {
                        observer.OnNext(restored);
                        observer.OnCompleted();
                    }
                };
                store.onPurchaseComplete += onComplete;
                store.onPurchasesRestored += onRestored;
                Run(observer, store.RestorePurchases);
                return Disposable.Create(() =>
                {
                    store.onPurchaseComplete -= onComplete;
                    store.onPurchasesRestored -= onRestored;
                });
            });
        }

        public bool HasValidReceiptsForAnyProduct()
        {
            return store.Initialized && store.HasValidReceiptsForAnyProduct();
        }

        /// <summary>
        /// The family back end (which would keep the receipt with the account) is not part of this build, so the
        /// receipt stays with the store.
        /// </summary>
        public void SaveReceiptToBackend()
        {
            Debug.Log("SaveReceiptToBackend: no family back end here; receipt for " + store.GetActiveReceipt()?.iapProductID + " not sent");
        }

        static void Run<T>(IObserver<T> observer, Action storeCall)
        {
            try
            {
                storeCall();
            }
            catch (Exception e)
            {
                observer.OnError(e);
            }
        }
    }
}
