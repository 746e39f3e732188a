/*
 * Serializable record of one purchase: the store product id, its receipt and its product type, all
 * set once through the constructor.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

namespace Ralvania.Family.Subscription
{
    [Serializable]
    public class PurchaseData
    {
        public string iapProductID;
        public string receipt;
        public ProductType productType;

        public PurchaseData(string iapProductID, string receipt, ProductType productType)
        {
            this.iapProductID = iapProductID;
            this.receipt = receipt;
            this.productType = productType;
        }
    }
}
