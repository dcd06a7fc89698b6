/*
 * Handles the single premium in-app purchase through OpenIAB, kept as one persistent instance.
 * Start initialises OpenIAB for the Google store only when the stored premium flag is "0". When
 * billing support is reported, the inventory is queried. Either an owned premium SKU or a
 * successful purchase switches BuildManager to PREMIUM and stores "1". PurchaseItem goes to the
 * store only after the billing-supported event has arrived, and otherwise shows an error dialog.
 */
using UnityEngine;
using OnePF;

public class PurchasesManager : MonoBehaviour
{
    public const string SKU_PREMIUM_VERSION = "premium_version";

    private static PurchasesManager _instance;

    private bool _iabInited = false;

    public static PurchasesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("PurchasesManager").AddComponent<PurchasesManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// A duplicate returns before subscribing, so only the kept instance handles OpenIAB events.
    /// </summary>
    void OnEnable()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        OpenIAB.enableDebugLogging(true);

        OpenIABEventManager.billingSupportedEvent +=
            OnBillingSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += 
            OnQueryInventorySucceededEvent;
        OpenIABEventManager.purchaseSucceededEvent +=
            OnPurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent +=
            OnPurchaseFailedEvent;
    }

    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -=
            OnBillingSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -=
            OnQueryInventorySucceededEvent;
        OpenIABEventManager.purchaseSucceededEvent -=
            OnPurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -=
            OnPurchaseFailedEvent;
    }

    void Start()
    {
        // A missing key reads as "0", meaning not premium. Any other stored value skips init, so
        // _iabInited stays false.
        string premium = SecurePlayerPrefs.GetString("Premium", "0", Global.WSKey);
        if (premium.Equals("0"))
        {  
            var options = new Options();
            // The inventory is not checked during setup and is instead queried from
            // OnBillingSupportedEvent.
            options.checkInventory = false;
            options.prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE};
            options.availableStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE};
            options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
            options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE ,
                "YOUR_GOOGLE_PLAY_LICENSE_KEY"
                );

            OpenIAB.init(options);
        }
    }

    void OnBillingSupportedEvent()
    {
        _iabInited = true;

        OpenIAB.queryInventory();
    }

    void OnQueryInventorySucceededEvent(Inventory inventory)
    {
        if (inventory != null)
        {
            // A null inventory, or one without the premium SKU, leaves the current build type and
            // stored flag unchanged.
            if (inventory.GetAllOwnedSkus().Contains(SKU_PREMIUM_VERSION))
            {
                BuildManager.Instance.BuildVersion = BuildManager.BuildType.PREMIUM;
                SecurePlayerPrefs.SetString("Premium", "1", Global.WSKey);
            }
        }
    }

    void OnPurchaseSucceededEvent(Purchase purchase)
    {
        // Only the premium SKU has an effect, and other SKUs are ignored.
        switch (purchase.Sku)
        {
            case SKU_PREMIUM_VERSION:
                BuildManager.Instance.BuildVersion = BuildManager.BuildType.PREMIUM;
                SecurePlayerPrefs.SetString("Premium", "1", Global.WSKey);
                break;
        }
    }

    void OnPurchaseFailedEvent(int errorCode, string errorMessage)
    {
        DialogFactory.PurchaseError(errorMessage);
    }

    public void PurchaseItem(string sku)
    {
        // Before the billing-supported event, or when init was skipped, the error dialog appears
        // instead.
        if (_iabInited)
        {
            OpenIAB.purchaseProduct(sku);
        }
        else
        {
            DialogFactory.PurchaseError("Your purchase has failed because Flydasher can't reach the store. If you're connected to the Internet, try restarting the game");
        }
    }
}
