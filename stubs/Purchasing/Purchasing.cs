// Stand-in for the app-store purchasing service (UnityEngine.Purchasing): it lists the products it is
// given and never takes payment. A purchase fails with PurchasingUnavailable unless a test has called
// FakeStore.CompleteNextPurchase for that product first.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public static class MacAppStore
	{
		public const string Name = "MacAppStore";
	}

	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	// Store-specific ids of a product, written { storeSpecificId, storeName }.
	public class IDs : Dictionary<string, string>
	{
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new Product(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }

		internal Product(string id)
		{
			definition = new ProductDefinition { id = id, storeSpecificId = id };
			metadata = new ProductMetadata { localizedPrice = 0m, isoCurrencyCode = "USD", localizedPriceString = "$0.00" };
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) => System.Array.Find(all, p => p.definition.id == id);
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			FakeStore store = new FakeStore(listener, new ProductCollection(builder.products.ToArray()));
			listener.OnInitialized(store, store);
		}
	}

	// The store itself. Only a test's own CompleteNextPurchase call makes a purchase go through.
	public class FakeStore : IStoreController, IExtensionProvider
	{
		static readonly List<string> paidNext = new List<string>();

		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal FakeStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		// Test hook: the next purchase of productId completes (ProcessPurchase) instead of failing.
		public static void CompleteNextPurchase(string productId)
		{
			lock (paidNext) paidNext.Add(productId);
		}

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			bool paid;
			lock (paidNext) paid = product != null && paidNext.Remove(productId);
			if (paid)
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			else
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
		}
	}
}
