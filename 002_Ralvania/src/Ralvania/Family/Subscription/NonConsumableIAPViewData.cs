/*
 * Serializable display data for one non-consumable product's code and price.
 */
using System;

namespace Ralvania.Family.Subscription
{
	[Serializable]
	public class NonConsumableIAPViewData
	{
		public string planCode;
		public string localizedPriceString;
		public float localizedPrice;
		public string isoCurrencyCode;
	}
}
