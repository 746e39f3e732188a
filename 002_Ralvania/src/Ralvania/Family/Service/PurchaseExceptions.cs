using System;
using UnityEngine.Purchasing;

namespace Ralvania.Family.Service
{
    /// <summary>
    /// The store turned the purchase down; the player may try again.
    /// </summary>
    public class RecoverablePurchaseException : Exception
    {
        public PurchaseFailureReason Reason { get; }

        public RecoverablePurchaseException(PurchaseFailureReason reason, string storeError) : base(reason + " " + storeError)
        {
            Reason = reason;
        }
    }

    public class NoPurchasesToRestoreException : Exception
    {
        public NoPurchasesToRestoreException() : base("The store has no purchase of this app to restore")
        {
        }
    }
}
