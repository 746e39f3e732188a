/*
 * Plain data that JsonUtility fills from the Apple product-detail JSON in the store, so field
 * names must match the JSON keys. Only numberOfUnits and unit are read there, to work out trial
 * length.
 */
using System;

namespace Ralvania.Family
{
    [Serializable]
    public class IOSProductMetadata
    {
        public enum TimeUnit
        {
            Days,
            Weeks,
            Months,
            Years
        }
        public int subscriptionNumberOfUnits;
        public string localizedPrice;
        public string isoCurrencyCode;
        public string localizedPriceString;
        public string localizedTitle;
        public string localizedDescription;
        public string introductoryPrice;
        public string introductoryPriceLocale;
        public int introductoryPriceNumberOfPeriods;
        public int numberOfUnits;
        public TimeUnit unit;
        public TimeUnit subscriptionPeriodUnit;
    }
}
