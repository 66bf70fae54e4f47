// Stand-in for the OpenIAB billing plug-in: namespace OnePF and the global OpenIABEventManager.
// The store answers at once: billing is supported, the inventory lists no SKU details (no prices),
// every purchase fails as unpaid, and only SKUs that a test marked owned (TestMarkOwned) show
// as purchases or get restored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public SearchStrategy storeSearchStrategy;
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Price { get; internal set; }

        public override string ToString() { return "SkuDetails: " + Sku; }
    }

    public class Purchase
    {
        public string Sku { get; internal set; }

        public override string ToString() { return "Purchase: " + Sku; }
    }

    public class Inventory
    {
        private readonly List<SkuDetails> skus;
        private readonly List<Purchase> purchases;

        internal Inventory(List<SkuDetails> skus, List<Purchase> purchases)
        {
            this.skus = skus;
            this.purchases = purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus() { return skus; }
        public List<Purchase> GetAllPurchases() { return purchases; }

        public override string ToString()
        {
            return "Inventory: skus [" + string.Join(", ", skus.Select(s => s.Sku)) + "], purchases ["
                + string.Join(", ", purchases.Select(p => p.Sku)) + "]";
        }
    }

    public class OpenIAB
    {
        private static readonly Dictionary<string, string> storeSkuToSku = new Dictionary<string, string>();
        private static readonly HashSet<string> owned = new HashSet<string>();

        /// <summary>
        /// The options, store keys and verify mode included, are ignored here and billing is always
        /// reported supported, while the real plug-in uses them to pick and check a store and can
        /// raise billingNotSupportedEvent instead.
        /// </summary>
        public static void init(Options options) { OpenIABEventManager.RaiseBillingSupported(); }

        /// <summary>
        /// The store name is ignored in this stub, so one table serves every store, while OpenIAB
        /// keeps the mapping per store.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { storeSkuToSku[storeSku] = sku; }

        /// <summary>
        /// The requested SKUs are ignored in this stub, while the real plug-in asks the store about
        /// exactly those SKUs.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            // The stand-in store holds no listings, so it reports no details and the game keeps its own prices.
            List<SkuDetails> details = new List<SkuDetails>();
            List<Purchase> purchases = owned.Select(s => new Purchase { Sku = s }).ToList();
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(details, purchases));
        }

        /// <summary>
        /// The SKU and developer payload are ignored and no purchase flow opens, while the real
        /// plug-in starts the store's purchase dialog and can raise purchaseSucceededEvent.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            OpenIABEventManager.RaisePurchaseFailed(6, "unpaid: the store stand-in takes no payment");
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (purchase != null && owned.Remove(AppSku(purchase.Sku)))
                OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
            else
                OpenIABEventManager.RaiseConsumePurchaseFailed("not owned: " + (purchase == null ? "null" : purchase.Sku));
        }

        public static void restoreTransactions()
        {
            foreach (string sku in owned.ToList())
                OpenIABEventManager.RaiseTransactionRestored(sku);
        }

        /// <summary>Test hook: marks a product (its SKU or store SKU) as owned by the player.</summary>
        public static void TestMarkOwned(string sku) { owned.Add(AppSku(sku)); }
        /// <summary>Test hook: forgets what TestMarkOwned marked.</summary>
        public static void TestClearOwned() { owned.Clear(); }

        private static string AppSku(string sku)
        {
            string mapped;
            return sku != null && storeSkuToSku.TryGetValue(sku, out mapped) ? mapped : sku;
        }
    }
}

/// <summary>The store's answers, raised at once on the calling thread.</summary>
public class OpenIABEventManager
{
#pragma warning disable 0067 // the stand-in store never answers these
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;
#pragma warning restore 0067

    internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void RaiseQueryInventorySucceeded(OnePF.Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
    internal static void RaisePurchaseFailed(int code, string message) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, message); }
    internal static void RaiseConsumePurchaseSucceeded(OnePF.Purchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
    internal static void RaiseConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
    internal static void RaiseTransactionRestored(string sku) { if (transactionRestoredEvent != null) transactionRestoredEvent(sku); }
}
