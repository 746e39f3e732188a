/*
 * Picks which non-consumable products to offer from the currency of the store's products. Products
 * whose plan code the settings list for that currency are returned. If the settings list none,
 * only the product matching the prefixed default product id is kept. Settings ids get
 * SubscriptionUtility.PrependPrefixToPlanName before they are compared with planCode.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.Family.Service;

namespace Ralvania.Family.Subscription
{
	public class IAPLocalizationFilter
	{
		NonConsumablesSettings _nonConsumablesSettings;

		public IAPLocalizationFilter(NonConsumablesSettings nonConsumablesSettings)
		{
			_nonConsumablesSettings = nonConsumablesSettings;
		}

		public IEnumerable<IapProduct> ExtractLocalizedNonConsumableOrFallbackToDefault(IEnumerable<IapProduct> plans)
		{
			var defaultProductId = _nonConsumablesSettings.DefaultProductId;
			var localizedIaps = _nonConsumablesSettings.LocalizedIaps;
			var productType = IAPProductType.NonConsumable;
			return ExtractLocalizedIAPOrFallbackToDefault(plans, localizedIaps, defaultProductId, productType);
		}

		IEnumerable<IapProduct> ExtractLocalizedIAPOrFallbackToDefault(IEnumerable<IapProduct> plans, List<LocalizedIap> localizedIaps, string defaultProductId, IAPProductType productType)
		{
			// The first plan's currency is used for all plans, so plans must not be empty, or
			// First() throws.
			var isoCurrencyCode = plans.First().isoCurrencyCode;
    
			var plansMatchingProductType = plans.Where(x => x.productType == productType);
			var localizedIAPsMatchingIsoCurrencyCode = ExtractProductIds(localizedIaps, productType, isoCurrencyCode);
    
			if (localizedIAPsMatchingIsoCurrencyCode.Any())
			{
				// Example: the settings list product A for USD and B for EUR; with USD plans, only
				// the prefixed A survives.
				return plansMatchingProductType.Where(x => localizedIAPsMatchingIsoCurrencyCode.Contains(x.planCode));
			}
			return plansMatchingProductType.Where(x => x.planCode == SubscriptionUtility.PrependPrefixToPlanName(defaultProductId));
		}

		List<string> ExtractProductIds(List<LocalizedIap> localizedIaps, IAPProductType productType, string isoCurrencyCode)
		{
			return localizedIaps
				.Where(x => x.ProductType == productType && x.IsoCurrencyCodes.Contains(isoCurrencyCode))
				.Select(y => SubscriptionUtility.PrependPrefixToPlanName(y.ProductId))
				.ToList();
		}
	}
}
