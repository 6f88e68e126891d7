// Stand-in for Unity IAP (UnityEngine.Purchasing, .Security): a billing service that answers unpaid.
// No purchase succeeds and the receipt validator refuses, unless a test sets StoreStandIn.PurchasesSucceed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    // The test switch.
    public static class StoreStandIn
    {
        // Only tests set this: while true, InitiatePurchase completes the purchase and the validator accepts its receipt.
        public static bool PurchasesSucceed;
    }

    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; }
        public string storeSpecificId => id;
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string price) { localizedPriceString = price; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        // Prices the store quotes (localizedPriceString); products not listed show "n/a".
        private static readonly IReadOnlyDictionary<string, string> prices = new Dictionary<string, string>
        {
            { "80gold", "$0.99" }, { "500gold", "$4.99" }, { "1200gold", "$9.99" }, { "2500gold", "$19.99" }, { "6500gold", "$49.99" },
        };

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(prices.TryGetValue(definition.id, out string p) ? p : "n/a");
        }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Every product reports itself purchasable, whatever the store would say.
        /// </summary>
        public bool availableToPurchase => true;
        // The store's receipt of the last purchase; null while never bought.
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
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

    internal class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = new ProductCollection(builder.products.Select(d => new Product(d)).ToList());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!StoreStandIn.PurchasesSucceed)
            {
                Debug.Log("[store] purchase of " + product.definition.id + " not paid");
                // OnPurchaseFailed runs inside InitiatePurchase, so the caller's failure handling
                // finishes before InitiatePurchase returns.
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "StandInStore" }, { "TransactionID", Guid.NewGuid().ToString() }, { "Payload", product.definition.id },
            });
            Debug.Log("[store] purchase of " + product.definition.id + " paid");
            // The PurchaseProcessingResult that ProcessPurchase returns is discarded, and the
            // receipt stays set on the product either way.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreController(listener, builder);
            // OnInitialized runs inside this call, before Initialize returns, and
            // OnInitializeFailed is never called; Unity IAP answers through these callbacks only
            // after the store has responded.
            listener.OnInitialized(store, store);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    internal class StandInReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
    }

    // Obfuscated store keys: the stand-in store has none.
    public class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public class AppleTangle { public static byte[] Data() => new byte[0]; }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// All three arguments are ignored; Unity's validator uses them to check receipt
        /// signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // Refuses unless the test switch is set; then reads the product out of a receipt the stand-in store issued.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (!StoreStandIn.PurchasesSucceed)
                throw new IAPSecurityException("receipt refused: unpaid");
            try
            {
                var fields = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
                if (fields["Store"] == "StandInStore")
                    return new IPurchaseReceipt[] { new StandInReceipt { productID = fields["Payload"] } };
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is ArgumentNullException) { }
            throw new IAPSecurityException("receipt refused: not issued by the store");
        }
    }
}
