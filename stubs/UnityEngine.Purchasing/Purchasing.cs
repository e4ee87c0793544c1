// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that never takes payment. Initialize lists the
// configured products; a purchase fails with PaymentDeclined and a restore reports false, each on the next frame.
// Only a test's call to UnityPurchasing.SimulatePurchaseForTest reports a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		UserCancelled,
		Unknown,
	}

	/// <summary>
	/// No members here, so this stub never calls OnInitializeFailed, unlike Unity IAP, which
	/// reports reasons such as purchasing being unavailable.
	/// </summary>
	public enum InitializationFailureReason
	{
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IGooglePlayConfiguration
	{
		void SetPublicKey(string key);
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; }
		internal ProductType type { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }

		public ProductDefinition definition { get; }
		/// <summary>
		/// Always true in this stub, unlike Unity IAP, where availability comes from the store's
		/// product metadata.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products) { all = products; }

		public Product[] all { get; }

		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; }
	}

	public class IDs
	{
		internal readonly Dictionary<string, string> StoreIds = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) StoreIds[store] = id;
		}
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return s_instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
		internal readonly Store Store = new Store();

		/// <summary>
		/// The module argument is ignored in this stub; in Unity IAP the module supplies the store
		/// implementation.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public T Configure<T>() { return (T)(object)Store; }

		/// <summary>
		/// storeIDs is ignored here, unlike Unity IAP, which uses it to map the id to each store's
		/// own product id.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			if (Products.All(p => p.id != id)) Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
	{
		internal IStoreListener Listener;
		internal string PublicKey;
		int m_transactions;

		public ProductCollection products { get; internal set; }

		public void InitiatePurchase(Product product) { InitiatePurchase(product, null); }

		public void InitiatePurchase(Product product, string payload)
		{
			Host.Later(() => Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}

		/// <summary>
		/// Empty in this stub; in Unity IAP this completes a purchase that ProcessPurchase left
		/// Pending.
		/// </summary>
		public void ConfirmPendingPurchase(Product product) { }

		public T GetExtension<T>() { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback)
		{
			Host.Later(() => callback(false));
		}

		public void SetPublicKey(string key) { PublicKey = key; }

		internal PurchaseProcessingResult Purchase(string productId, string receipt)
		{
			Product product = products.WithID(productId);
			if (product == null) throw new ArgumentException("No configured product " + productId);
			product.receipt = receipt;
			product.transactionID = "TEST-" + ++m_transactions;
			return Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}

	public static class UnityPurchasing
	{
		static Store s_store;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = builder.Store;
			store.Listener = listener;
			store.products = new ProductCollection(builder.Products.Select(d => new Product(d)).ToArray());
			s_store = store;
			Host.Later(() => listener.OnInitialized(store, store));
		}

		// Test hook only: reports a purchase of a configured product to the listener, as a store would after payment.
		public static PurchaseProcessingResult SimulatePurchaseForTest(string productId, string receipt)
		{
			if (s_store == null) throw new InvalidOperationException("UnityPurchasing.Initialize has not been called.");
			return s_store.Purchase(productId, receipt);
		}
	}
}
