// Stand-in for Unity IAP (UnityEngine.Purchasing): the products, the listener and controller
// interfaces, and the enums the game's store code uses.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    /// <summary>
    /// Only Pending exists in this stub; Unity IAP also has Complete, which finishes the purchase
    /// at once.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Pending
    }

    public enum PurchaseFailureReason
    {
        UserCancelled,
        DuplicateTransaction
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    /// <summary>
    /// Only the id and type are kept; Unity IAP's definition also has a store-specific id, which is
    /// absent here.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    /// <summary>
    /// Only the price and currency code are kept; Unity IAP's metadata also carries the localized
    /// price string, title and description.
    /// </summary>
    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> _byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product product in products)
            {
                _byId[product.definition.id] = product;
            }
            all = new List<Product>(_byId.Values).ToArray();
        }

        public Product[] all { get; }

        // Null for an id the store was not configured with, as in Unity IAP.
        public Product WithID(string id)
        {
            Product product;
            return id != null && _byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }
}
