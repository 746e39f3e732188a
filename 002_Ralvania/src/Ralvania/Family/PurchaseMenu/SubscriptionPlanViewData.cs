/*
 * Serializable view data for one plan: billing and trial intervals, localized price, currency code
 * and discount percentage.
 */
namespace Ralvania.Family.PurchaseMenu
{
    [System.Serializable]
    public class SubscriptionPlanViewData
    {
        public string planCode;
        public string planIntervalUnit;
        public int planIntervalLength;
        public string trialIntervalUnit;
        public int trialIntervalLength;
        public string localizedPriceString;
        public float localizedPrice;

        public string isoCurrencyCode;
        public int discountPercent;
    }
}
