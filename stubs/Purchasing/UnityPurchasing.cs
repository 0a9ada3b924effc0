// Stand-in for Unity IAP's entry points and the device's billing service: a store that answers
// unpaid. Every purchase is declined unless a test has set StandardPurchasingModule.TestPaysPurchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        static StandardPurchasingModule()
        {
            EngineHost.OnReset += () => TestPaysPurchases = false;
        }

        // Test hook, set only by a test's own call (and cleared by EngineHost.Reset): while true,
        // the store takes payment and hands the game a receipt. Nothing else sets it: it is visible
        // to the Tests assembly alone.
        internal static bool TestPaysPurchases { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        internal IEnumerable<ProductDefinition> Products => _products;

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Receipts of the non-consumables and subscriptions paid for, by data folder (the device's
        // account): the store hands them back at every start, as an owned item keeps its receipt.
        internal static readonly Dictionary<string, Product> Owned = new Dictionary<string, Product>();

        // Prices are fixed plain values: there is no store account to fetch them from.
        public const decimal FixedPrice = 0.99m;
        public const string FixedCurrency = "USD";

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StubStore(listener, builder.Products.Select(d =>
            {
                var product = new Product(d, new ProductMetadata(FixedPrice, FixedCurrency));
                if (Owned.TryGetValue(Application.persistentDataPath + "|" + d.id, out Product owned))
                {
                    (product.receipt, product.transactionID) = (owned.receipt, owned.transactionID);
                }
                return product;
            }));
            Debug.Log("Store: initialized with " + builder.Products.Count() + " products");
            listener.OnInitialized(store, store);
        }
    }

    internal class StubStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly IStoreListener _listener;
        private int _orderCounter;

        public StubStore(IStoreListener listener, IEnumerable<Product> all)
        {
            _listener = listener;
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!StandardPurchasingModule.TestPaysPurchases)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " declined (no payment)");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            _orderCounter++;
            string orderId = "GPA.0000-0000-0000-" + _orderCounter.ToString("D5");
            string purchaseData = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", orderId },
                { "packageName", Application.identifier },
                { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", "token." + orderId }
            }, _json);
            // No store key exists, so the signature is a placeholder that no check accepts.
            string payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "json", purchaseData },
                { "signature", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("unsigned")) }
            }, _json);
            product.transactionID = orderId;
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", orderId },
                { "Payload", payload }
            }, _json);
            if (product.definition.type != ProductType.Consumable)
            {
                UnityPurchasing.Owned[Application.persistentDataPath + "|" + product.definition.id] = product;
            }
            Debug.Log("Store: purchase of " + product.definition.id + " paid, order " + orderId);
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("Store: purchase of " + product.definition.id + " confirmed");
        }

        public T GetExtension<T>() where T : class
        {
            return this as T;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store: restore found no purchases");
            callback(true);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}
