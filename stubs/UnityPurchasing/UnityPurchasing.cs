// Stand-in for Unity IAP (UnityEngine.Purchasing, the pre-4.6 IStoreListener API), as this game calls it: no store behind it, so every purchase fails unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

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

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    // Unity's own editor fake store lists products at "$0.01"; this stand-in does the same.
    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is always true here, whereas in Unity IAP it depends on whether the store returned
        /// the product as purchasable.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        readonly Product[] all;
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unlike Unity IAP, which contacts the store and calls OnInitialized or
            // OnInitializeFailed later, this stub calls OnInitialized at once, before Initialize
            // returns, with every product added to the builder.
            var controller = new StoreController(listener, builder.products.Select(d => new Product(d, new ProductMetadata("$0.01"))));
            BillingTestHook.current = controller;
            listener.OnInitialized(controller, controller);
        }
    }

    internal sealed class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal readonly IStoreListener listener;
        internal StoreController(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }
        public ProductCollection products { get; }

        // No store and no payment: the purchase is declined.
        public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ext ? ext : default; }
        /// <summary>
        /// This reports success at once without restoring anything, so ProcessPurchase is never
        /// called for earlier purchases, unlike a real Apple restore.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }
    }

    // For tests only: the one way a purchase succeeds is a test calling this, which delivers ProcessPurchase
    // for the product to the listener that initialised purchasing, as a store does after a payment.
    public static class BillingTestHook
    {
        internal static volatile StoreController current;

        public static PurchaseProcessingResult CompletePurchase(string productId)
        {
            StoreController c = current ?? throw new InvalidOperationException("UnityPurchasing.Initialize has not been called.");
            Product p = c.products.WithID(productId) ?? throw new ArgumentException("No product with id " + productId, nameof(productId));
            return c.listener.ProcessPurchase(new PurchaseEventArgs(p));
        }
    }
}
