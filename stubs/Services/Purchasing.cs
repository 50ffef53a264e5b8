// Stands in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test approves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    // Store-specific ids of a product: { id, storeName }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedTitle, localizedPriceString;
        public ProductMetadata(string title, string price) { localizedTitle = title; localizedPriceString = price; }
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        /// <summary>
        /// Always true here, whereas in Unity IAP the store sets it from its product data.
        /// </summary>
        public bool availableToPurchase = true;
        public string receipt;
        public bool hasReceipt { get { return receipt != null; } }
        internal Product(ProductDefinition d)
        {
            definition = d;
            // No real store here: the title is the id in words ("pakoforever_remove_ads" -> "Remove Ads"), the price a fixed placeholder.
            var words = d.id.Replace("pakoforever_", "").Split('_').Where(w => w.Length > 0).Select(w => char.ToUpper(w[0]) + w.Substring(1));
            metadata = new ProductMetadata(string.Join(" ", words), "$0.99");
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // storeIDs is ignored, so the store-specific id is always the plain id; Unity IAP
            // would use the id given for the current store.
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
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

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class UnityPurchasing
    {
        internal static Store current;
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            current = new Store(listener);
            foreach (var d in builder.products)
            {
                var p = new Product(d);
                if (TestStore.receipts.Contains(d.id)) p.receipt = "test-receipt:" + d.id;
                current.products.list.Add(p);
            }
            Debug.Log("UnityPurchasing: initialised with " + current.products.list.Count + " products");
            // OnInitialized runs at once, before Initialize returns, and OnInitializeFailed never
            // runs; Unity IAP initialises asynchronously and reports later through either
            // callback.
            listener.OnInitialized(current, current);
        }
    }

    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();
        public Store(IStoreListener l) { listener = l; }

        public void InitiatePurchase(Product product)
        {
            if (product == null) return;
            string id = product.definition.id;
            if (TestStore.approved.Remove(id))
            {
                product.receipt = "test-receipt:" + id;
                TestStore.receipts.Add(id);
                // The returned Pending or Complete is ignored, so a Pending purchase counts as
                // finished; Unity IAP keeps it pending until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
            foreach (var p in products.list.Where(p => p.hasReceipt).ToList()) listener.ProcessPurchase(new PurchaseEventArgs(p));
        }
    }

    // Test seam: only tests call it (never the game or play/). Without it every purchase is declined and no product has a receipt.
    public static class TestStore
    {
        internal static readonly HashSet<string> approved = new HashSet<string>(), receipts = new HashSet<string>();
        // The next InitiatePurchase of this id is paid: ProcessPurchase, and the product has a receipt.
        public static void Approve(string productId) { approved.Add(productId); }
        // The product has a receipt (a purchase made earlier): from the next Initialize, and at once on an initialised store.
        public static void GiveReceipt(string productId)
        {
            receipts.Add(productId);
            var p = UnityPurchasing.current?.products.WithID(productId);
            if (p != null) p.receipt = "test-receipt:" + productId;
        }
        // Forget approvals and receipts (also on the initialised store's products).
        public static void Clear()
        {
            approved.Clear(); receipts.Clear();
            if (UnityPurchasing.current != null) foreach (var p in UnityPurchasing.current.products.list) p.receipt = null;
        }
    }
}
