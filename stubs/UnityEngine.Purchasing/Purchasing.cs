// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security). The store answers
// unpaid: Initialize succeeds (each product priced 0.99 USD), every InitiatePurchase fails as
// UserCancelled, unless a test's own call to StandInStore.MarkPaid paid for that product first; then
// ProcessPurchase gets a receipt this store issued. The validator accepts only such receipts; the
// tangles hold no key. A paid non-consumable or subscription stays owned by the device's store
// account (kept in memory per Application.persistentDataPath): at the next Initialize it carries its
// receipt, and RestoreTransactions delivers it again through ProcessPurchase. Callbacks come on the
// next frame.
// Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled, DuplicateTransaction }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum Result { True, False }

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

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; private set; }
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get { return 0.99m; } }
        public string isoCurrencyCode { get { return "USD"; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products.Select(d => StandInStore.Owned(new Product(d))).ToArray());
            StandInStore.Later(() => listener.OnInitialized(store, store));
        }
    }

    public class SubscriptionManager
    {
        readonly Product product;

        public SubscriptionManager(Product product, string introPriceJson) { this.product = product; }

        public SubscriptionInfo getSubscriptionInfo()
        {
            DateTime? bought = product.definition.type == ProductType.Subscription ? StandInStore.IssuedAt(product.receipt) : null;
            return new SubscriptionInfo(product.definition.storeSpecificId, bought);
        }
    }

    /// <summary>A subscription is subscribed from the purchase of a receipt this store issued, for one period of 30 days; otherwise not subscribed.</summary>
    public class SubscriptionInfo
    {
        readonly string productId;
        readonly DateTime purchased;
        readonly DateTime expires;
        readonly bool subscribed;

        internal SubscriptionInfo(string productId, DateTime? bought)
        {
            this.productId = productId;
            if (bought == null) return;
            purchased = bought.Value;
            expires = purchased.AddDays(30);
            subscribed = true;
        }

        bool Active { get { return subscribed && DateTime.UtcNow < expires; } }

        public string getProductId() { return productId; }
        public DateTime getPurchaseDate() { return purchased; }
        public DateTime getCancelDate() { return default(DateTime); }
        public DateTime getExpireDate() { return expires; }
        public TimeSpan getFreeTrialPeriod() { return TimeSpan.Zero; }
        public string getFreeTrialPeriodString() { return ""; }
        public Result isSubscribed() { return Active ? Result.True : Result.False; }
        public Result isExpired() { return Active ? Result.False : Result.True; }
        public Result isCancelled() { return Result.False; }
        public Result isFreeTrial() { return Result.False; }
        public Result isAutoRenewing() { return Active ? Result.True : Result.False; }
        public TimeSpan getRemainingTime() { return Active ? expires - DateTime.UtcNow : TimeSpan.Zero; }
        public Result isIntroductoryPricePeriod() { return Result.False; }
        public string getIntroductoryPrice() { return ""; }
        public TimeSpan getIntroductoryPricePeriod() { return TimeSpan.Zero; }
        public long getIntroductoryPricePeriodCycles() { return 0; }
        public string getSkuDetails() { return ""; }
        public TimeSpan getSubscriptionPeriod() { return TimeSpan.FromDays(30); }
    }

    /// <summary>Not a Unity IAP type: the store behind the stand-in. Tests pay with MarkPaid; nothing else calls it.</summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        static readonly Dictionary<string, DateTime> issued = new Dictionary<string, DateTime>();
        static readonly Dictionary<string, Dictionary<string, string>> accounts = new Dictionary<string, Dictionary<string, string>>();

        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        /// <summary>Test-only: the next purchase of this product is paid.</summary>
        public static void MarkPaid(string productId) { paid.Add(productId); }

        /// <summary>A new engine: payments marked and not yet spent are forgotten.</summary>
        internal static void Reset() { paid.Clear(); }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.all.FirstOrDefault(p => p.definition.id == productId);
            if (product == null)
            {
                Debug.LogError("Unknown product " + productId);
                Later(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!paid.Remove(productId))
            {
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                return;
            }
            string transaction = Guid.NewGuid().ToString("N");
            issued[transaction] = DateTime.UtcNow;
            product.transactionID = transaction;
            product.receipt = new JObject { ["Store"] = "StandInStore", ["TransactionID"] = transaction, ["Payload"] = productId }.ToString(Formatting.None);
            if (product.definition.type != ProductType.Consumable) Account()[productId] = product.receipt;
            Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        /// <summary>The receipts of the products this device's store account owns, by product id.</summary>
        static Dictionary<string, string> Account()
        {
            Dictionary<string, string> account;
            if (!accounts.TryGetValue(Application.persistentDataPath, out account))
                accounts[Application.persistentDataPath] = account = new Dictionary<string, string>();
            return account;
        }

        /// <summary>A product as Initialize or a restore gives it: an owned one carries its receipt.</summary>
        internal static Product Owned(Product product)
        {
            string receipt;
            if (Account().TryGetValue(product.definition.id, out receipt))
            {
                product.receipt = receipt;
                product.transactionID = TransactionOf(receipt);
            }
            return product;
        }

        public T GetExtension<T>() { return this is T ? (T)(object)this : default(T); }

        public Dictionary<string, string> GetIntroductoryPriceDictionary() { return new Dictionary<string, string>(); }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product product in products.all.Where(p => Account().ContainsKey(p.definition.id)))
                Later(() => listener.ProcessPurchase(new PurchaseEventArgs(Owned(product))));
            Later(() => callback(true));
        }

        static string TransactionOf(string receipt)
        {
            try { return (string)JObject.Parse(receipt)["TransactionID"]; }
            catch (Exception) { return null; }
        }

        /// <summary>The product id of a receipt this store issued, else null.</summary>
        internal static string IssuedProduct(string receipt)
        {
            if (string.IsNullOrEmpty(receipt)) return null;
            string transaction = TransactionOf(receipt);
            return transaction != null && issued.ContainsKey(transaction) ? (string)JObject.Parse(receipt)["Payload"] : null;
        }

        internal static DateTime? IssuedAt(string receipt)
        {
            DateTime at;
            string transaction = string.IsNullOrEmpty(receipt) ? null : TransactionOf(receipt);
            return transaction != null && issued.TryGetValue(transaction, out at) ? at : (DateTime?)null;
        }

        // ---- callbacks on the next frame; a callback's exception is logged

        internal static void Later(Action action) { Engine.NextFrame(action); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>Accepts only receipts the stand-in store issued; any other throws IAPSecurityException.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string product = StandInStore.IssuedProduct(unityIAPReceipt);
            if (product == null) throw new IAPSecurityException("Receipt not issued by this store");
            return new IPurchaseReceipt[] { new IssuedReceipt(product) };
        }

        class IssuedReceipt : IPurchaseReceipt
        {
            public IssuedReceipt(string productID) { this.productID = productID; }
            public string productID { get; private set; }
        }
    }

    /// <summary>Holds the obfuscated store key in a build; none is made here.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Holds the obfuscated Apple root certificate in a build; none is made here.</summary>
    public class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
