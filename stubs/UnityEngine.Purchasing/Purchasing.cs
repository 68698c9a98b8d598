// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the products the code configures;
// every purchase answers unpaid (OnPurchaseFailed) and no product has a receipt. Only a test may make
// the store pay, through StandardPurchasingModule.TestPays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable,
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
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
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule
    {
        // Test-only switch: while true, purchases are paid. Cleared on every EngineHost.Reset.
        public static bool TestPays;

        static StandardPurchasingModule()
        {
            EngineHost.Resetting += () => TestPays = false;
        }

        StandardPurchasingModule()
        {
        }

        /// <summary>
        /// Creates a new module on every call here, while Unity IAP keeps one shared instance and
        /// returns it.
        /// </summary>
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    // Store-specific ids of one product: { { id, storeName }, ... }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            m_Ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_Ids.GetEnumerator();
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

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // The Google Play id is the store-specific one here, as on an Android device.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = id;
            if (storeIDs != null)
            {
                foreach (KeyValuePair<string, string> pair in storeIDs)
                {
                    if (pair.Key == GooglePlay.Name)
                        storeId = pair.Value;
                }
            }
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    // Prices as Unity's fake store in the editor gives them.
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("$0.01", "Fake title for " + definition.id, "Fake description", "USD", 0.01m);
        }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products)
        {
            m_Products = products;
        }

        public Product[] all { get { return m_Products.ToArray(); } }

        public Product WithID(string id)
        {
            return m_Products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls the listener before it returns, with OnInitializeFailed or OnInitialized; Unity
        /// IAP answers asynchronously, after Initialize has returned, so init callbacks run earlier
        /// here than in the real library.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> products = builder.products.Select(d => new Product(d)).ToList();
            Store store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            int m_Transactions;

            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            /// <summary>
            /// Answers before it returns, with OnPurchaseFailed or ProcessPurchase; Unity IAP
            /// answers later, once the store has replied.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Debug.Log("Unity IAP: unknown product " + productId);
                    m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!StandardPurchasingModule.TestPays)
                {
                    Debug.Log("Unity IAP: purchase of " + productId + " not paid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                m_Transactions++;
                product.transactionID = "test-transaction-" + m_Transactions;
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID
                    + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            // Nothing was ever paid outside this run, so there is nothing to restore; the process succeeds.
            public void RestoreTransactions(Action<bool> callback)
            {
                // Calls back at once, inside the call, while Unity IAP calls back only after the
                // App Store has replied.
                callback(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Imported by IAPManager; its validator is compiled only on device platforms.
}
