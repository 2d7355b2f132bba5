// Stand-in for Unity IAP (UnityEngine.Purchasing). No billing service.
// UnityPurchasing.Initialize calls the listener's OnInitialized at once with a store controller that
// has one Product per AddProduct call, in that order (OnInitializeFailed(NoProductsAvailable) if none).
// Product metadata are placeholders made from the id: title "<id>", description "<id> description",
// price "<id> price". The store answers every purchase unpaid: InitiatePurchase calls OnPurchaseFailed.
// Only a test that calls StandardPurchasingModule.SetAnswerPaidForTests(true) makes it answer paid:
// then the product gets an unsigned receipt (Product.receipt) and ProcessPurchase is called with it; that
// receipt is not signed by any store, so CrossPlatformValidator refuses it.
// Host: StandardPurchasingModule.PurchaseRequests lists the product ids asked for.
// EngineHost.ResetWorld turns the paid answer off and clears PurchaseRequests.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        public string id { get; }
        internal ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }

        internal ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>The last purchase's receipt, or null.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition; this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }

        /// <summary>The products in AddProduct order.</summary>
        public Product[] all => (Product[])products.Clone();
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IPurchasingModule { }

    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly List<string> requests = new List<string>();

        static StandardPurchasingModule() { EngineHost.ResetHooks += Reset; }

        static void Reset()
        {
            AnswersPaid = false;
            requests.Clear();
        }

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();

        /// <summary>Tests only: true makes the store answer purchases paid (ProcessPurchase with a receipt),
        /// false (the default) unpaid (OnPurchaseFailed). The receipt is still checked by the game.</summary>
        public static void SetAnswerPaidForTests(bool paid) { AnswersPaid = paid; }

        internal static bool AnswersPaid { get; private set; }

        /// <summary>Host: product ids passed to InitiatePurchase, in order.</summary>
        public static IReadOnlyList<string> PurchaseRequests => requests;

        internal static void RecordRequest(string productId) { requests.Add(productId); }
    }

    public class ConfigurationBuilder
    {
        sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { }
        }

        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) =>
            new ConfigurationBuilder();

        /// <summary>Only IGooglePlayConfiguration is available.</summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            if (googlePlay is T t) return t;
            throw new ArgumentException("No store configuration of type " + typeof(T).Name + " in this stand-in");
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        sealed class StoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly Product[] list;
            int transactions;

            public StoreController(IStoreListener listener, Product[] list)
            {
                this.listener = listener; this.list = list;
                products = new ProductCollection(list);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                StandardPurchasingModule.RecordRequest(productId);
                Product p = Array.Find(list, x => x.definition.id == productId);
                if (p == null)
                {
                    Debug.Log("Purchasing: unknown product " + productId);
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StandardPurchasingModule.AnswersPaid)
                {
                    Debug.Log("Purchasing: " + productId + " not paid (no billing service)");
                    listener.OnPurchaseFailed(p, PurchaseFailureReason.PurchasingUnavailable);
                }
                else
                {
                    transactions++;
                    p.receipt = FakeReceiptFor(productId, "test-" + transactions);
                    Debug.Log("Purchasing: " + productId + " answered paid (test setting)");
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
            }
        }

        // The unsigned receipt the paid test answer carries.
        static string FakeReceiptFor(string productId, string transactionId) =>
            "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"ProductID\":\"" + productId + "\",\"Payload\":\"\"}";

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var list = new Product[builder.definitions.Count];
            for (int i = 0; i < list.Length; i++)
            {
                ProductDefinition d = builder.definitions[i];
                list[i] = new Product(d, new ProductMetadata(d.id + " price", d.id, d.id + " description"));
            }
            var store = new StoreController(listener, list);
            listener.OnInitialized(store, store);
        }
    }
}
