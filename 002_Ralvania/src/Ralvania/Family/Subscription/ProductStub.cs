/*
 * Serializable product fields that ToProduct turns into a Unity Purchasing Product, with the plan
 * code prefixed the same way as elsewhere.
 */
using System;
using System.Reflection;
using UnityEngine.Purchasing;

namespace Ralvania.Family.Subscription
{
    [Serializable]
    public class ProductStub
    {
        public bool enabled;
        public string title;
        public string description;
        public string planCode;
        public float localizedPrice;
        public string priceString;
        public string isoCurrencyCode;
        public ProductType productType;

        public Product ToProduct()
        {
            return CreateInstance<Product>(new ProductDefinition(SubscriptionUtility.PrependPrefixToPlanName(planCode), productType), 
                new ProductMetadata(priceString, title, description, isoCurrencyCode, (decimal) localizedPrice));
        }

        static T CreateInstance<T>(params object[] args)
        {
            var type = typeof(T);
            // Reflection calls the non-public instance constructor whose parameters match args,
            // here ProductDefinition and ProductMetadata, so a changed signature only fails at
            // runtime.
            return (T)type.Assembly.CreateInstance(type.FullName, false,
                    BindingFlags.Instance | BindingFlags.NonPublic, null, args, null, null);
        }
    }
}
