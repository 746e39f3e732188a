/*
 * Describes one store product of the app's catalogue, copies it into the view data of the
 * subscription or the one-time purchase screens, and holds the settings for which one-time product
 * is sold for which currencies. The catalogue gives each product's code and type. The store fills
 * in its price, currency and trial when purchasing starts up. Only then do the view copies carry
 * prices.
 */
using System;
using System.Collections.Generic;
using Ralvania.Family.PurchaseMenu;
using Ralvania.Family.Subscription;

namespace Ralvania.Family.Service
{
    /// <summary>
    /// A product of this app's catalogue; planCode is the store id. Price and currency come from the store.
    /// </summary>
    [Serializable]
    public class IapProduct
    {
        public string planCode;
        public IAPProductType productType;
        public string planIntervalUnit;
        public int planIntervalLength;
        /// <summary>
        /// When the store starts up, this is set to "DAYS" and the length below to the store's
        /// trial length in days, even for products with no trial.
        /// </summary>
        public string trialIntervalUnit;
        public int trialIntervalLength;
        /// <summary>
        /// Filled from the store's metadata price, cast to float, so its precision may differ from
        /// the price string below.
        /// </summary>
        public float localizedPrice;
        public string localizedPriceString;
        public string isoCurrencyCode;
    }

    // Names must match UnityEngine.Purchasing.ProductType's, which the store converts to by name.
    public enum IAPProductType
    {
        NonConsumable,
        Subscription
    }

    public static class IapProductExtensions
    {
        /// <summary>
        /// Copies every field but productType, so the subscription screen gets the interval and
        /// trial as well as the price.
        /// </summary>
        public static SubscriptionPlanViewData ToSubscriptionPlanViewData(this IapProduct product)
        {
            return new SubscriptionPlanViewData
            {
                planCode = product.planCode,
                planIntervalUnit = product.planIntervalUnit,
                planIntervalLength = product.planIntervalLength,
                trialIntervalUnit = product.trialIntervalUnit,
                trialIntervalLength = product.trialIntervalLength,
                localizedPriceString = product.localizedPriceString,
                localizedPrice = product.localizedPrice,
                isoCurrencyCode = product.isoCurrencyCode
            };
        }

        /// <summary>
        /// Copies only the code and the price fields; interval and trial are not carried over.
        /// </summary>
        public static NonConsumableIAPViewData ToNonConsumableIAPViewData(this IapProduct product)
        {
            return new NonConsumableIAPViewData
            {
                planCode = product.planCode,
                localizedPriceString = product.localizedPriceString,
                localizedPrice = product.localizedPrice,
                isoCurrencyCode = product.isoCurrencyCode
            };
        }
    }

    /// <summary>
    /// Which one-time product is sold for which currencies, and the one sold elsewhere.
    /// </summary>
    [Serializable]
    public class NonConsumablesSettings
    {
        public string DefaultProductId;
        public List<LocalizedIap> LocalizedIaps = new List<LocalizedIap>();
    }

    [Serializable]
    public class LocalizedIap
    {
        public IAPProductType ProductType;
        public List<string> IsoCurrencyCodes = new List<string>();
        public string ProductId;
    }
}
