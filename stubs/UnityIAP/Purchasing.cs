// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension; Unity In-App Purchasing, not
// served here): no app store is reachable. UnityPurchasing.Initialize reports the configured products, unpaid (no
// receipts, no prices); every purchase fails (PurchasingUnavailable) and a restore finds nothing, unless a test's own
// call sets UnityPurchasing.TestReceipt first (test hook, not Unity's). SubscriptionManager reads no receipt, and
// receipts are only ever checked by the refusing CrossPlatformValidator (Security.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum AppStore { NotSpecified, GooglePlay, AppleAppStore }
	public enum FakeStoreUIMode { Default, StandardUser }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined, Unknown }
	public enum StoreSpecificPurchaseErrorCode { Unknown }

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
			isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
	}

	public class GoogleProductMetadata : ProductMetadata
	{
		public string freeTrialPeriod { get; internal set; }
		public GoogleProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
			: base(priceString, title, description, currencyCode, localizedPrice) { }
	}

	public static class ProductMetadataExtension
	{
		public static GoogleProductMetadata GetGoogleProductMetadata(this ProductMetadata metadata) => metadata as GoogleProductMetadata;
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; internal set; } = true;
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface ITransactionHistoryExtensions : IStoreExtension
	{
		PurchaseFailureDescription GetLastPurchaseFailureDescription();
		StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode();
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		Dictionary<string, string> GetProductDetails();
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IGooglePlayStoreExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }

		// The store a real build talks to on this platform.
		public AppStore appStore => Application.platform == RuntimePlatform.Android ? AppStore.GooglePlay
			: Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.tvOS ? AppStore.AppleAppStore
			: AppStore.NotSpecified;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public enum Result { True, False, Unsupported }

	public class StoreSubscriptionInfoNotSupportedException : Exception
	{
		public StoreSubscriptionInfoNotSupportedException(string message) : base(message) { }
	}

	public class SubscriptionInfo
	{
		readonly Result subscribed;
		internal SubscriptionInfo(Result subscribed) { this.subscribed = subscribed; }
		public Result isSubscribed() => subscribed;
	}

	// Would read the subscription's state from the store's receipt; no store receipt format can be read here.
	public class SubscriptionManager
	{
		readonly Product product;
		public SubscriptionManager(Product product, string introJson) { this.product = product; }
		public SubscriptionInfo getSubscriptionInfo() =>
			throw new StoreSubscriptionInfoNotSupportedException("Cannot read the receipt of " + product.definition.id + ": no store here");
	}

	public static class UnityPurchasing
	{
		/// <summary>Test hook (not Unity's): the receipt the next purchase hands over; null (the default) fails it.</summary>
		public static string TestReceipt;

		/// <summary>
		/// OnInitialized runs before Initialize returns, where Unity IAP reports initialization
		/// later, once the store answers.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new UnreachableStore(listener, builder.products);
			listener.OnInitialized(store, store);
		}
	}

	// Products carry no price (no store to ask); the Google store's products carry its metadata type.
	class UnreachableStore : IStoreController, IExtensionProvider, ITransactionHistoryExtensions, IAppleExtensions, IGooglePlayStoreExtensions
	{
		readonly IStoreListener listener;
		PurchaseFailureDescription lastFailure;
		public ProductCollection products { get; }

		public UnreachableStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			this.listener = listener;
			// Each product's title is its own id, and its price string, description and currency
			// code are empty, where Unity IAP fills them in from the store.
			products = new ProductCollection(definitions.Select(d => new Product(d, Application.platform == RuntimePlatform.Android
				? new GoogleProductMetadata("", d.id, "", "", 0m) : new ProductMetadata("", d.id, "", "", 0m))).ToArray());
		}

		public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

		/// <summary>
		/// OnPurchaseFailed or ProcessPurchase runs inside this call, where Unity IAP calls the
		/// listener back asynchronously once the store answers.
		/// </summary>
		public void InitiatePurchase(string productId)
		{
			var product = products.WithID(productId);
			if (product == null)
			{
				Debug.LogError("Unable to purchase unknown product with id: " + productId);
				return;
			}
			var receipt = UnityPurchasing.TestReceipt;
			UnityPurchasing.TestReceipt = null;
			if (receipt == null)
			{
				lastFailure = new PurchaseFailureDescription(productId, PurchaseFailureReason.PurchasingUnavailable, "No app store is reachable");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
				return;
			}
			product.receipt = receipt;
			product.transactionID = Guid.NewGuid().ToString();
			// The returned PurchaseProcessingResult is ignored, so a Pending result keeps nothing
			// open here, whereas Unity IAP delivers a pending purchase again until
			// ConfirmPendingPurchase is called for it.
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void ConfirmPendingPurchase(Product product) => Debug.Log("ConfirmPendingPurchase (stand-in store): " + product?.definition.id);

		public PurchaseFailureDescription GetLastPurchaseFailureDescription() => lastFailure;
		public StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode() => StoreSpecificPurchaseErrorCode.Unknown;

		/// <summary>
		/// The callback is dropped and never called, whereas Unity IAP calls it for purchases the
		/// Apple store defers.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		/// <summary>
		/// Every product maps to the empty JSON object "{}" rather than to details from the store.
		/// </summary>
		public Dictionary<string, string> GetProductDetails() => products.all.ToDictionary(p => p.definition.id, p => "{}");

		// Only purchases this store handed over (test receipts) are delivered again.
		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (var product in products.all.Where(p => p.receipt != null))
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			callback(true);
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public class PurchaseFailureDescription
	{
		public string productId { get; }
		public PurchaseFailureReason reason { get; }
		public string message { get; }
		public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
		{
			this.productId = productId; this.reason = reason; this.message = message;
		}
	}
}
