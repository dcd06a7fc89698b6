// Stand-in for the OpenIAB billing library (OnePF): no store is reached and nothing is paid. init
// raises billingSupportedEvent; queryInventory answers an inventory that owns nothing; a purchase
// fails with a message. Only a test's own call to OwnForTest makes the store own a SKU: then the
// inventory lists it and a purchase of it succeeds.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public bool checkInventory;
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
    }

    public class Inventory
    {
        private readonly List<string> _owned;
        internal Inventory(IEnumerable<string> owned) { _owned = new List<string>(owned); }
        public List<string> GetAllOwnedSkus() { return new List<string>(_owned); }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void InventoryQueried(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
        internal static void PurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(int code, string message) { purchaseFailedEvent?.Invoke(code, message); }
    }

    public static class OpenIAB
    {
        private static readonly HashSet<string> Owned = new HashSet<string>();

        /// <summary>For tests only: the store owns this SKU from now on, or no longer.</summary>
        public static void OwnForTest(string sku, bool owned = true)
        {
            if (owned) Owned.Add(sku);
            else Owned.Remove(sku);
        }

        public static void enableDebugLogging(bool enabled) { }

        public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

        public static void queryInventory() { OpenIABEventManager.InventoryQueried(new Inventory(Owned)); }

        public static void purchaseProduct(string sku)
        {
            if (Owned.Contains(sku)) OpenIABEventManager.PurchaseSucceeded(new Purchase { Sku = sku });
            else OpenIABEventManager.PurchaseFailed(6, "The purchase of " + sku + " was not paid.");
        }
    }
}
