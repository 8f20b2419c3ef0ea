// Stands in for Unity IAP (UnityEngine.Purchasing) with the store on this machine: the products
// are those of the catalog (Resources/IAPProductCatalog.json) with its prices, and no one pays:
// a purchase fails as declined unless a test has paid for that product (UnityPurchasing.PaidByTest),
// and the store holds no earlier purchases, so a restore finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }

	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; private set; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	/// <summary>Store-specific ids of a product, by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance;
		public static StandardPurchasingModule Instance() { return instance ?? (instance = new StandardPurchasingModule()); }
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
	}

	public class ConfigurationBuilder
	{
		class GooglePlay : IGooglePlayConfiguration
		{
			public string key;
			public void SetPublicKey(string key) { this.key = key; }
		}

		readonly GooglePlay googlePlay = new GooglePlay();
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		/// <summary>
		/// Only IGooglePlayConfiguration works here; asking for any other store's configuration
		/// throws an InvalidCastException, where Unity IAP returns that store's configuration.
		/// </summary>
		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)googlePlay; }

		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string specific = storeIDs != null ? storeIDs.Where(s => s.Key == "GooglePlay").Select(s => s.Value).FirstOrDefault() : null;
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = specific ?? id });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Products a test has paid for: the next purchase of each succeeds.</summary>
		public static readonly HashSet<string> PaidByTest = new HashSet<string>();

		class Controller : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product, string payload)
			{
				if (product == null) return;
				if (!PaidByTest.Remove(product.definition.id))
				{
					Debug.Log("[Store] Purchase of " + product.definition.id + " declined: no payment");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string order = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20);
				string json = new JObject { { "orderId", order }, { "productId", product.definition.storeSpecificId }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseToken", Guid.NewGuid().ToString("N") } }.ToString(Formatting.None);
				// The Payload carries an empty signature, unlike a Google Play receipt, which
				// carries the store's signature.
				product.receipt = new JObject { { "Store", "GooglePlay" }, { "TransactionID", order }, { "Payload", new JObject { { "json", json }, { "signature", string.Empty } }.ToString(Formatting.None) } }.ToString(Formatting.None);
				Debug.Log("[Store] Purchase of " + product.definition.id + " paid: " + order);
				// The listener is called before InitiatePurchase returns and its result is
				// ignored, so a purchase left Pending is never delivered again, where Unity IAP
				// reports it later and redelivers pending purchases on the next initialization
				// until they are confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product != null && product.definition.type == ProductType.Consumable) product.receipt = null;
			}
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var catalog = ProductCatalog.LoadDefaultCatalog().allProducts.ToDictionary(p => p.id);
			var products = builder.products.Where(d => catalog.ContainsKey(d.id)).Select(d => new Product { definition = d, metadata = catalog[d.id].Metadata() }).ToArray();
			if (products.Length == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var controller = new Controller { listener = listener, products = new ProductCollection(products) };
			// OnInitialized is called before Initialize returns, where Unity IAP calls it later,
			// once the store has answered.
			listener.OnInitialized(controller, controller);
		}
	}

	public class StoreID
	{
		public string store;
		public string id;
	}

	public class ProductCatalogItem
	{
		public string id;
		public ProductType type;
		public List<StoreID> storeIDs = new List<StoreID>();
		public string title, description, currency;
		public decimal price;

		public ICollection<StoreID> allStoreIDs { get { return storeIDs; } }

		internal ProductMetadata Metadata()
		{
			// Prices are formatted from the catalog rather than localized by the store: a USD
			// price of 0.99 reads "$0.99", and a EUR price of 1.5 reads "1.50 EUR".
			return new ProductMetadata { localizedTitle = title, localizedDescription = description, isoCurrencyCode = currency, localizedPrice = price, localizedPriceString = currency == "USD" ? "$" + Amount() : Amount() + " " + currency };
		}

		string Amount()
		{
			return price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The store's real-money items, read from Resources/IAPProductCatalog.json.</summary>
	public class ProductCatalog
	{
		public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

		public ICollection<ProductCatalogItem> allProducts { get { return products; } }

		public static ProductCatalog LoadDefaultCatalog()
		{
			TextAsset file = Resources.Load<TextAsset>("IAPProductCatalog");
			return file != null && !string.IsNullOrEmpty(file.text) ? JsonConvert.DeserializeObject<ProductCatalog>(file.text) : new ProductCatalog();
		}
	}

	public class SubscriptionInfo
	{
		/// <summary>
		/// Holds only the product id and exposes nothing, where Unity IAP's SubscriptionInfo
		/// reports state such as whether the product is subscribed and when it expires.
		/// </summary>
		internal SubscriptionInfo(string productId) { this.productId = productId; }
		readonly string productId;
	}

	/// <summary>Reads a subscription's state from its receipt; the catalog sells none.</summary>
	public class SubscriptionManager
	{
		readonly Product product;
		public SubscriptionManager(Product product, string introductoryPriceInfo) { this.product = product; }
		public SubscriptionInfo getSubscriptionInfo() { return product.hasReceipt ? new SubscriptionInfo(product.definition.storeSpecificId) : null; }
	}
}
