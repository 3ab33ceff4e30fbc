// Stand-in for Unity IAP (UnityEngine.Purchasing), the in-app billing used by src/Purchaser.cs.
// Initialize answers OnInitialized with the products that were added. Every purchase fails unpaid
// (OnPurchaseFailed with PaymentDeclined): no setting or start makes it pay. Restoring finds nothing.
// Callbacks run synchronously, inside the call that asked for them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has NonConsumable.
    /// </summary>
    public enum ProductType { Consumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    /// <summary>
    /// Empty here; Unity IAP names reasons such as PurchasingUnavailable and NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason { }

    /// <summary>
    /// Unity IAP also has reasons such as UserCancelled and ProductUnavailable.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined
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
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    // Store-specific ids of a product: { id, store names... }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> storeToId = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                storeToId[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeToId.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>
        /// Never set here, so always null; Unity IAP fills them in once the product is bought.
        /// </summary>
        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Every product is purchasable here; in Unity IAP this follows the store's answer at
            // initialization.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> products = new List<Product>();

        internal void Add(Product p)
        {
            products.Add(p);
        }

        public Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id)
                {
                    return p;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored; Unity IAP builds its store from them.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        // The stand-in is no particular store, so a product keeps its general id as its store id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener);
            foreach (ProductDefinition d in builder.products)
            {
                controller.products.Add(new Product(d));
            }
            listener.OnInitialized(controller, new ExtensionProvider());
        }
    }

    class StoreController : IStoreController
    {
        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();

        public StoreController(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products { get { return collection; } }

        // No payment is ever taken here: every purchase is declined.
        public void InitiatePurchase(Product product)
        {
            Debug.Log("Purchasing stand-in: purchase of " + (product == null ? "null" : product.definition.id) + " declined");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    class AppleExtensions : IAppleExtensions
    {
        // Nothing was ever bought, so nothing is restored: the callback reports success and no
        // ProcessPurchase follows.
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    class ExtensionProvider : IExtensionProvider
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            if (typeof(T) == typeof(IAppleExtensions))
            {
                return (T)(object)new AppleExtensions();
            }
            return default(T);
        }
    }
}
