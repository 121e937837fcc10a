// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initializes with the products the code configured,
// and every purchase answers unpaid (OnPurchaseFailed).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public interface IPurchasingModule
	{
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString = string.Empty;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt;
		public string transactionID;

		public bool hasReceipt
		{
			get { return !string.IsNullOrEmpty(receipt); }
		}

		public Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public override string ToString()
		{
			return "Product " + definition.id + " (" + definition.type + ")";
		}
	}

	public class ProductCollection
	{
		public Product[] all;

		public ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product WithID(string id)
		{
			return Array.Find(all, p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	// The catalog the IAP window edits; the game ships none, so the default catalog holds no products.
	public class ProductCatalog
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ProductCatalog LoadDefaultCatalog()
		{
			return new ProductCatalog();
		}
	}

	public static class IAPConfigurationHelper
	{
		public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
		{
			foreach (ProductDefinition p in catalog.products)
			{
				builder.AddProduct(p.id, p.type);
			}
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] products = builder.products.ConvertAll(d => new Product(d)).ToArray();
			StoreController controller = new StoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}

		private class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener _listener;

			public ProductCollection products { get; private set; }

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				_listener = listener;
				this.products = products;
			}

			// Nothing is ever paid: every purchase is declined.
			public void InitiatePurchase(Product product)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>()
			{
				return this is T extension ? extension : default(T);
			}

			// Nothing was ever paid through this store, so there is nothing to restore.
			public void RestoreTransactions(Action<bool> callback)
			{
				callback(false);
			}
		}
	}
}
