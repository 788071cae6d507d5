// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that knows the products it was
// configured with and answers every purchase as UNPAID (PaymentDeclined). Only a test's own call to
// StoreStandIn.ApproveNextPurchaseForTest() lets the next purchase succeed. All calls are synchronous.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		private StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ProductDefinition
	{
		public readonly string id;
		public readonly ProductType type;
		internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		/// <summary>
		/// Always true in this stub, unlike Unity IAP, where the store decides whether a product
		/// can be bought.
		/// </summary>
		public readonly bool availableToPurchase = true;
		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
		internal ProductCollection(List<ProductDefinition> defs) { defs.ForEach(d => byId[d.id] = new Product(d)); }
		internal int Count { get { return byId.Count; } }
		public Product WithID(string id) { return id != null && byId.ContainsKey(id) ? byId[id] : null; }
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		private ConfigurationBuilder() { }

		/// <summary>
		/// The module is ignored here; in Unity IAP it picks the store that the products are
		/// configured for.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		// Empty ids are ignored; a repeated id keeps its first type.
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!string.IsNullOrEmpty(id) && !definitions.Exists(d => d.id == id))
				definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			ProductCollection products = new ProductCollection(builder.definitions);
			if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else
			{
				StoreStandIn store = new StoreStandIn(listener, products);
				listener.OnInitialized(store, store);
			}
		}
	}

	/// <summary>The stand-in store (not part of Unity IAP). Purchases are declined unless a test approved one.</summary>
	public sealed class StoreStandIn : IStoreController, IExtensionProvider
	{
		private static bool approveNext;
		private readonly IStoreListener listener;

		internal StoreStandIn(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		// For tests only: the next purchase of a known product succeeds (ProcessPurchase).
		public static void ApproveNextPurchaseForTest() { approveNext = true; }

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			bool known = product != null && products.WithID(product.definition.id) == product;
			bool approved = known && approveNext;
			if (known) approveNext = false;
			// The result that ProcessPurchase returns is ignored in this stub; in Unity IAP a
			// Pending result leaves the purchase open until ConfirmPendingPurchase is called.
			if (approved) listener.ProcessPurchase(new PurchaseEventArgs(product));
			else listener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
		}
	}
}
