// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt. It
// initialises at once with the products configured, each offered at the same neutral price
// (0.99 USD) since no store supplies prices. Every purchase answers unpaid (PaymentDeclined),
// unless a test's own call to StandIn.Billing.DeliverNextPurchase made the next one be delivered:
// then the listener's ProcessPurchase gets the product with a stand-in receipt (see
// PurchasingSecurity.cs: no receipt ever validates). The start never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum PurchaseFailureReason { PaymentDeclined = 5 }

    /// <summary>The stand-in never fails to initialise.</summary>
    public enum InitializationFailureReason { }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    /// <summary>A product's id in each store, written as a collection initializer.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_storeIds[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_storeIds.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> m_products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_products.Add(new Product(id));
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
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id };
            metadata = new ProductMetadata { localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" };
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>The receipt of the purchase delivered, in Unity IAP's form; null before.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            foreach (Product p in all)
                if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController store = new StoreController(listener, new ProductCollection(builder.m_products.ToArray()));
            Debug.Log("UnityPurchasing: " + builder.m_products.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    sealed class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener m_listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            m_listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (!StandIn.Billing.s_deliverNext)
            {
                Debug.Log("UnityPurchasing: " + product.definition.id + " not paid");
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            StandIn.Billing.s_deliverNext = false;
            string transactionId = Guid.NewGuid().ToString("N");
            string json = JsonSerializer.Serialize(new Dictionary<string, string> { { "orderId", transactionId }, { "productId", product.definition.id } });
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "" } });
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "StandIn" }, { "TransactionID", transactionId }, { "Payload", payload } });
            StandIn.Billing.LastDelivered = new PurchaseEventArgs(product);
            Debug.Log("UnityPurchasing: " + product.definition.id + " delivered, " + m_listener.ProcessPurchase(StandIn.Billing.LastDelivered));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("UnityPurchasing: " + product.definition.id + " confirmed");
        }
    }
}

namespace UnityEngine.Purchasing.StandIn
{
    /// <summary>Part of the stand-in, not of Unity IAP: what a test calls to be paid.</summary>
    public static class Billing
    {
        internal static bool s_deliverNext;

        /// <summary>The next purchase is delivered (ProcessPurchase) instead of answered unpaid.</summary>
        public static void DeliverNextPurchase() { s_deliverNext = true; }

        /// <summary>The purchase delivered last, as ProcessPurchase got it; null before.</summary>
        public static PurchaseEventArgs LastDelivered { get; internal set; }
    }
}
