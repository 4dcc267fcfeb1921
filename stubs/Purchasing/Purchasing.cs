// Stand-in for the store billing plug-in: the store knows the configured products but no prices,
// and answers every purchase unpaid unless a test's own call pays the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing;

public enum ProductType { Consumable, NonConsumable }
public enum PurchaseProcessingResult { Complete, Pending }
public enum PurchaseFailureReason { PaymentDeclined }
public enum InitializationFailureReason { PurchasingUnavailable }

public interface IStoreListener {
	void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	void OnInitializeFailed(InitializationFailureReason error);
	PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
	void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
}

public interface IStoreController {
	ProductCollection products { get; }
	void InitiatePurchase(Product product);
}

public interface IStoreExtension { }
public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

public class ProductDefinition { public string id, storeSpecificId; public ProductType type; }
public class ProductMetadata { public string localizedPriceString = ""; }

public class Product {
	public ProductDefinition definition;
	public ProductMetadata metadata = new ProductMetadata();
	public bool availableToPurchase = true;
}

public class ProductCollection {
	public readonly List<Product> all = new List<Product>();
	public Product WithID(string id) => all.Find(p => p.definition.id == id);
}

public class PurchaseEventArgs { public Product purchasedProduct; }

public class StandardPurchasingModule {
	public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
}

public class ConfigurationBuilder {
	public readonly List<ProductDefinition> products = new List<ProductDefinition>();
	public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
	public ConfigurationBuilder AddProduct(string id, ProductType type) {
		products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
		return this;
	}
}

public static class UnityPurchasing {
	public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
		StandInStore store = new StandInStore(listener);
		foreach (ProductDefinition d in builder.products) {
			store.products.all.Add(new Product { definition = d });
		}
		// The listener hears back at once, inside Initialize, and never through
		// OnInitializeFailed, whereas Unity IAP initializes asynchronously and may fail.
		listener.OnInitialized(store, store);
	}
}

public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
	static bool payNext;
	readonly IStoreListener listener;

	static StandInStore() { Engine.onReset += () => payNext = false; }
	public StandInStore(IStoreListener listener) { this.listener = listener; }

	// Only a test calls this: the next purchase is paid.
	public static void PayNextPurchase() { payNext = true; }

	public ProductCollection products { get; } = new ProductCollection();

	public void InitiatePurchase(Product product) {
		if (payNext) {
			payNext = false;
			// The Complete or Pending that comes back is ignored. Nothing is kept to be confirmed
			// later, unlike Unity IAP, which holds a pending purchase until it is confirmed.
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		} else {
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}
	}

	public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

	// No earlier purchases to restore.
	public void RestoreTransactions(Action<bool> callback) { callback(true); }
}
