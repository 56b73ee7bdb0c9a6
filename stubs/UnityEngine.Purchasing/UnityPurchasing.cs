// Stand-in for UnityEngine.Purchasing (Unity IAP): an in-process store that answers on the next frame, with the prices
// of the price list the host sets, and unpaid: every purchase fails unless a test called UnityPurchasing.MarkPaid(productId) for it first.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    /// <summary>Never raised: the stand-in store always initializes.</summary>
    public enum InitializationFailureReason { }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> m_Products;

        public ProductCollection(List<Product> products) { m_Products = products; }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            return m_Products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary>Store-specific ids of a product: { storeSpecificId, storeName }. Not kept: the stand-in store sells under the plain id.</summary>
    public class IDs : IEnumerable
    {
        public void Add(string id, params string[] stores) { }

        IEnumerator IEnumerable.GetEnumerator() { yield break; }
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ProductIds = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>The stand-in store is neither Apple's nor Google's, so like Unity's fake store it sells under the plain id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!ProductIds.Contains(id))
                ProductIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store's price list: the localized price string per product id (set by the host); "" when absent.</summary>
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        private static readonly List<string> s_Paid = new List<string>();

        static UnityPurchasing()
        {
            Host.Resetting += () => { Prices.Clear(); s_Paid.Clear(); };
        }

        /// <summary>Test side: the next purchase of this product is paid (once per call).</summary>
        public static void MarkPaid(string productId)
        {
            s_Paid.Add(productId);
        }

        /// <summary>Answers on the next frame with OnInitialized and the products the builder added.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var id in builder.ProductIds)
            {
                string price;
                Prices.TryGetValue(id, out price);
                products.Add(new Product(new ProductDefinition(id, id), new ProductMetadata(price ?? string.Empty), true));
            }
            Host.NextFrame(() => listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider()));
        }

        private class ExtensionProvider : IExtensionProvider { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener m_Listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            /// <summary>On the next frame: ProcessPurchase when MarkPaid was called for the product, else OnPurchaseFailed (PaymentDeclined).</summary>
            public void InitiatePurchase(Product product)
            {
                if (s_Paid.Remove(product.definition.id))
                    Host.NextFrame(() => m_Listener.ProcessPurchase(new PurchaseEventArgs(product)));
                else
                    Host.NextFrame(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
