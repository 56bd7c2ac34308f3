// Stands in for the in-app purchasing API (UnityEngine.Purchasing): a billing stand-in that answers unpaid. Initialize
// hands the configured products back with a price and no receipt; a purchase fails as declined. Only a test's own call
// to UnityPurchasing.TestPayNextPurchase() makes the next purchase go through with a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

	public interface IExtensionProvider { }

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The storeIDs argument is ignored, so every product's store-specific ID equals its own
		/// ID; Unity's builder takes the store-specific IDs from it.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			products.Add(new Product(new ProductDefinition(id, id, type)));
			return this;
		}
	}

	public class ProductDefinition {
		public readonly string id, storeSpecificId;
		public readonly ProductType type;

		public ProductDefinition(string id, string storeSpecificId, ProductType type) {
			this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
		}
	}

	public class ProductMetadata {
		public readonly decimal localizedPrice;
		public readonly string localizedPriceString;

		public ProductMetadata(decimal price) {
			localizedPrice = price;
			localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}

	public class Product {
		public readonly ProductDefinition definition;
		/// <summary>
		/// Every product gets the same fixed price of 1.99, shown as "$1.99"; Unity fills the
		/// metadata from the store's localized data.
		/// </summary>
		public readonly ProductMetadata metadata = new ProductMetadata(1.99m);
		public bool availableToPurchase = true;
		public string receipt;

		public Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection {
		public readonly Product[] all;

		public ProductCollection(Product[] all) { this.all = all; }
	}

	public class PurchaseEventArgs {
		public readonly Product purchasedProduct;

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing {
		static bool paysNext;

		// For tests only: the next purchase is paid and ends in ProcessPurchase with a receipt.
		public static void TestPayNextPurchase() { paysNext = true; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			// Initialization succeeds at once inside this call, and OnInitializeFailed is never
			// raised; Unity initializes asynchronously and can fail.
			listener.OnInitialized(new Store(listener, builder.products.ToArray()), new Extensions());
		}

		class Extensions : IExtensionProvider { }

		class Store : IStoreController {
			readonly IStoreListener listener;
			public ProductCollection products { get; }

			public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }

			public void InitiatePurchase(string productId) {
				Product p = Array.Find(products.all, x => x.definition.id == productId);
				bool pays = paysNext;
				paysNext = false;
				if (p == null) p = new Product(new ProductDefinition(productId, productId, ProductType.Consumable)) { availableToPurchase = false };
				if (!p.availableToPurchase) { listener.OnPurchaseFailed(p, PurchaseFailureReason.ProductUnavailable); return; }
				if (!pays) { Debug.Log("Purchasing: payment for " + productId + " declined"); listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined); return; }
				p.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + p.definition.storeSpecificId + "\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(p));
			}
		}
	}
}
