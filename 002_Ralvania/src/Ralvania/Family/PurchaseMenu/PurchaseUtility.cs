using UnityEngine.Purchasing;

namespace Ralvania.Family.PurchaseMenu
{
    public static class PurchaseUtility
    {
        /// <summary>
        /// Reads the subscription's state from its store receipt; a product without a receipt is not subscribed.
        /// </summary>
        public static bool IsSubscribed(Product product)
        {
            if (product.receipt == null)
            {
                return false;
            }
            return new SubscriptionManager(product, null).getSubscriptionInfo().isSubscribed() == Result.True;
        }
    }
}
