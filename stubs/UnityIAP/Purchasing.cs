// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is here, so products have no prices and every purchase is declined (unpaid).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing.Extension
{
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum AndroidStore
    {
        NotSpecified,
        SamsungApps,
        XiaomiMiPay
    }

    public enum SamsungAppsMode
    {
        Production
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAmazonExtensions
    {
        string amazonUserId { get; }
    }

    public interface IUnityChannelExtensions
    {
        void ValidateReceipt(string transactionId, Action<bool, string, string> callback);
    }

    public interface ISamsungAppsExtensions
    {
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface ISamsungAppsConfiguration
    {
        void SetMode(SamsungAppsMode mode);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    // No store answered, so there is no price to show.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public string isoCurrencyCode { get; } = "";
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        // Listed for sale; buying it is what gets declined.
        public bool availableToPurchase
        {
            get { return true; }
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        // Not an Android build: no Android store is chosen.
        public AndroidStore androidStore
        {
            get { return AndroidStore.NotSpecified; }
        }
    }

    public class ConfigurationBuilder : ISamsungAppsConfiguration
    {
        internal readonly List<string> ids = new List<string>();

        /// <summary>
        /// The module is ignored; every call gives a new builder.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Any T the builder does not implement throws InvalidCastException; Unity returns the
        /// store's own configuration object.
        /// </summary>
        public T Configure<T>()
        {
            return (T)(object)this;
        }

        // There is no Samsung store here to configure.
        void ISamsungAppsConfiguration.SetMode(SamsungAppsMode mode)
        {
        }

        /// <summary>
        /// The product type is not kept, unlike Unity, which records it on the product definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!ids.Contains(id))
            {
                ids.Add(id);
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Off (the default) every purchase is declined; a test turns it on to see a paid purchase reach ProcessPurchase.
        public static bool TestPays;

        static UnityPurchasing()
        {
            Host.Cleared += () => TestPays = false;
        }

        /// <summary>
        /// Calls the listener before returning; Unity calls OnInitialized or OnInitializeFailed
        /// later, once the store has answered.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.ids.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            NoStore store = new NoStore(listener, builder.ids.ConvertAll(id => new Product(id)));
            listener.OnInitialized(store, store);
        }

        class NoStore : IStoreController, IExtensionProvider, IAmazonExtensions, IUnityChannelExtensions, ISamsungAppsExtensions, IAppleExtensions
        {
            readonly IStoreListener listener;

            public NoStore(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// Fixed null; Unity's Amazon store gives the signed-in user's id.
            /// </summary>
            public string amazonUserId
            {
                get { return null; }
            }

            public void InitiatePurchase(Product product)
            {
                if (!TestPays)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "productId", product.definition.id }, { "transactionId", product.transactionID } });
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "StandIn" }, { "TransactionID", product.transactionID }, { "Payload", payload } });
                // Whether ProcessPurchase returns Complete or Pending changes nothing here; in
                // Unity, Pending leaves the purchase open until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            // No store holds a transaction open here, so there is nothing to finish.
            public void ConfirmPendingPurchase(Product product)
            {
            }

            public T GetExtension<T>()
            {
                return (T)(object)this;
            }

            public void ValidateReceipt(string transactionId, Action<bool, string, string> callback)
            {
                // Always fails with no receipt data; Unity Channel checks the receipt with its
                // server first.
                callback(false, null, null);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Always reports failure at once; Unity's Apple store asks the App Store to
                // restore purchases and reports the result.
                callback(false);
            }
        }
    }

    [Serializable]
    public class UnifiedReceipt
    {
        public string Payload;
    }

    [Serializable]
    public class UnityChannelPurchaseReceipt
    {
        public string gameOrderId;
        public string productCode;
        public string orderQueryToken;
    }
}
