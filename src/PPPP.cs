/*
 * Runs in-app purchasing for gem packs and sale promotions through Unity IAP. Start picks the
 * store and a numeric platform code, registers every entry of coins as a consumable, and
 * initializes purchasing, going through the Unity Channel service first when the Xiaomi store is
 * selected. Once initialized, SetupPackages passes prices to the HUD and BuyProductID starts
 * purchases. ProcessPurchase routes each purchase by store: the server-checked coroutines grant
 * gems only after the reply's hashes match and return Pending until ConfirmPendingPurchase, while
 * other stores validate receipts locally. The coins and coinsValue arrays are parallel, so one
 * index from CheckIfProductIdIsGood selects both the product ID and the gem amount.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using MiniJSON;
using System.Collections;
using System.Collections.Generic; 
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Analytics;
using UnityEngine.Store;
using SoftwareMonkey;


/// <summary>
/// Implements IStoreListener, so Unity IAP calls OnInitialized, OnInitializeFailed, ProcessPurchase
/// and OnPurchaseFailed on this instance once it is passed to UnityPurchasing.Initialize.
/// </summary>
public class PPPP : MonoBehaviour , IStoreListener
{

    [SerializeField]
    private GameObject restoreButton;

    // Unity IAP objects 
    private IStoreController m_StoreController;
    /// <summary>
    /// Set only in OnInitialized; together with m_StoreController it decides IsInitialized, so
    /// every purchase and restore path is refused until both arrive.
    /// </summary>
    private IExtensionProvider m_StoreExtensionProvider;
    private ISamsungAppsExtensions m_SamsungExtensions;
    private IUnityChannelExtensions m_UnityChannelExtensions;
    /// <summary>
    /// Both store flags are set in StartIAPLoad from module.androidStore and can be true only on
    /// Android; at most one of them holds, since androidStore has a single value.
    /// </summary>
    private bool m_IsUnityChannelSelected = false;
    private bool m_IsSamsungAppsStoreSelected = false;
    private UnityChannelLoginHandler unityChannelLoginHandler;
    /// <summary>
    /// Set by the Unity Channel login callbacks; BuyProductID reads it on the Xiaomi store to
    /// decide whether to log in instead of buying.
    /// </summary>
    private bool m_IsLoggedIn;
    private UserInfo userInfo;
    /// <summary>
    /// Filled in OnInitialized from the Amazon extension and sent as the "aid" field by _Validate.
    /// </summary>
    private ObscuredString amazonUserId;
    /// <summary>
    /// Filled on Unity Channel login and sent as "aid" when ProcessPurchase starts _ValidateXiaoMi.
    /// </summary>
    private ObscuredString xiaoMiUserId;

    // Product identifiers for the gem packages and sale promotions.
    public static string kCoins2000         = "gg_2000";    
    public static string kCoins10000        = "gg_10000";    
    public static string kCoins50000        = "gg_50000";    
    public static string kCoins100000       = "gg_100000";    
    public static string kCoins500000       = "gg_500000";    
    public static string kPromo             = "gg_promo";
    public static string kPromo2            = "gg_holiday";
    public static string kPromo3            = "gg_holiday_300";

    /// <summary>
    /// platform is only passed to transaction analytics; platformID is posted as "plat" by _LogIt
    /// and picks the receipt-parsing branch there: 1 Android, 2 iPhone, 3 any other runtime, 4
    /// Xiaomi, 5 Samsung.
    /// </summary>
    private string platform;
    private int platformID;
    // Gem amount granted for each entry of the coins array
    private static ObscuredInt[] coinsValue = new ObscuredInt[] { 10, 50, 250, 500, 2000, 150, 650 };

    /// <summary>
    /// The position of each ID here is the index returned by CheckIfProductIdIsGood and passed to
    /// UnlockItem and uiIap.InitIAP.
    /// </summary>
    private string[] coins = new string[] { kCoins2000, kCoins10000, kCoins50000, kCoins100000, kCoins500000, kPromo, kPromo2 };

    private enum IAPTYPE
    {
        Gems       
    }

    /// <summary>
    /// Starts store setup as soon as the component is active; nothing can be bought before
    /// OnInitialized runs later.
    /// </summary>
    void Start()
    {
        StartIAPLoad();
    }

    /// <summary>
    /// Kept in a field so that InitializePurchasing and the later UnityChannelSuccess callback use
    /// the same configuration with the products already added.
    /// </summary>
    private ConfigurationBuilder builder;

    private void StartIAPLoad()
    {
        var module = StandardPurchasingModule.Instance();

        // Created only once, so the Samsung production mode is set a single time even if
        // StartIAPLoad runs again.
        if (builder == null)
        {
            builder = ConfigurationBuilder.Instance(module);
            builder.Configure<ISamsungAppsConfiguration>().SetMode(SamsungAppsMode.Production);
        }

        // The Xiaomi flag switches initialization to the Unity Channel login flow and purchase
        // handling to the _ValidateXiaoMi server check.
        m_IsUnityChannelSelected = Application.platform == RuntimePlatform.Android
            && module.androidStore == AndroidStore.XiaomiMiPay;

        m_IsSamsungAppsStoreSelected = Application.platform == RuntimePlatform.Android
            && module.androidStore == AndroidStore.SamsungApps;

        
        // The Android code starts at 1 and is replaced when a special store is active; for
        // example, the SamsungApps store gives 1 and then 5.
        if (Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
            platformID = 1;
            if (m_IsUnityChannelSelected)
            {
                platformID = 4;
            }
            else if (m_IsSamsungAppsStoreSelected)
            {
                platformID = 5;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "Apple";
            platformID = 2;
        }
        else
        {
            // Every runtime that is neither Android nor iPhone, the editor included, is reported
            // as "Windows" with code 3.
            platform = "Windows";
            platformID = 3;
        }

        

        // Check if our purchasing system is initialized or not
        if (m_StoreController == null)
        {
            // Skipped once a controller exists, so a repeat call only refreshes the platform
            // fields.
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Guards against registering products and initializing a second time after OnInitialized
        // has already run.
        if (IsInitialized())
        {
            return;
        }

        // Each ID is registered as Consumable, so the same pack can be bought again once its
        // earlier transaction has been confirmed.
        for (int i = 0; i < coins.Length; i++)
        {
            var product = builder.AddProduct(coins[i], ProductType.Consumable);
        }

        // Outside the Xiaomi store, IAP initializes at once; on Xiaomi, UnityPurchasing.Initialize
        // waits until StoreService reports success through UnityChannelSuccess.
        if (!m_IsUnityChannelSelected)
        {
            UnityPurchasing.Initialize(this, builder);
        }
        else
        {
            #region UnityChannel
            var appInfo = new AppInfo();

            appInfo.appId = "YOUR_APP_ID";
            appInfo.appKey = "YOUR_APP_KEY";
            appInfo.clientId = "YOUR_CLIENT_ID";
            appInfo.clientKey = "YOUR_CLIENT_KEY";
            appInfo.debug = false;

            // The handler calls these delegates without null checks, so all four are assigned
            // before StoreService.Initialize can fire a callback.
            unityChannelLoginHandler = new UnityChannelLoginHandler();
            unityChannelLoginHandler.initializeFailedAction = UnityChannelFailed;
            unityChannelLoginHandler.initializeSucceededAction = UnityChannelSuccess;
            unityChannelLoginHandler.loginSucceededAction = UnityChannelLoginSuccess;
            unityChannelLoginHandler.loginFailedAction = UnityChannelLoginFail;

            StoreService.Initialize(appInfo, unityChannelLoginHandler);
            #endregion    
        }
    }

    #region UnityChannel
    /// <summary>
    /// Called from BuyProductID when no user is logged in on the Xiaomi store; the purchase is not
    /// resumed after login, so the player has to press buy again.
    /// </summary>
    private void LoginUnityChannel()
    {
        StoreService.Login(unityChannelLoginHandler);
    }

    void UnityChannelLoginFail(string message)
    {
        m_IsLoggedIn = false;
        MyAnalytics.LogFail("UnityChannelLoginFail", "Fail");
    }

    /// <summary>
    /// Keeps the user's ID as xiaoMiUserId so later validation requests can name the buyer.
    /// </summary>
    void UnityChannelLoginSuccess(UserInfo userInfo)
    {
        m_IsLoggedIn = true;
        this.userInfo = userInfo;   
        xiaoMiUserId = userInfo.userId;
    }

    /// <summary>
    /// If channel initialization fails, UnityPurchasing.Initialize is never called, so
    /// IsInitialized stays false and every purchase attempt is refused.
    /// </summary>
    void UnityChannelFailed(string message)
    {
        MyAnalytics.LogFail("UnityChannelInitFail", "Fail");
    }

    void UnityChannelSuccess()
    {
        // initialize Unity IAP
        UnityPurchasing.Initialize(this, builder);
    }
    #endregion

    /// <summary>
    /// Both references come from OnInitialized, so this turns true only after the store has
    /// finished initializing.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Only starts a purchase; the outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed. All failures, exceptions included, are logged to analytics and never reach
    /// the caller.
    /// </summary>
    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                // On Xiaomi, the first buy while logged out only starts the login and returns
                // without purchasing.
                if (m_IsUnityChannelSelected && !m_IsLoggedIn)
                {
                    LoginUnityChannel();
                    return;
                }

                Product product = m_StoreController.products.WithID(productId);

                // An ID that was never registered, or a product the store reports as unavailable,
                // is logged and not bought.
                if (product != null && product.availableToPurchase)
                {

                     string prodString = string.Format("Purchasing product asychronously: '{0}'", product.definition.id);
                     MyAnalytics.LogClick(prodString, "Purchase");

                    if (m_IsUnityChannelSelected)
                    {
                        m_StoreController.InitiatePurchase(product);
                    }
                    else
                    {
                        m_StoreController.InitiatePurchase(product);
                    }
       
                }
                else
                {
                        MyAnalytics.LogFail("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase", "IAP");
                }
            }
            else
            {
                MyAnalytics.LogFail("BuyProductID FAIL. Not initialized.", "IAP");
            }
        }
        catch (Exception e)
        {
            MyAnalytics.LogFail("BuyProductID: FAIL. Exception during purchase. " + e, "IAP");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // Restoring needs the store controller and extensions set in OnInitialized.
        if (!IsInitialized())
        {
            MyAnalytics.LogFail("RestorePurchases FAIL. Not initialized.", "IAP");
            return;
        }

        // Only Apple players call RestoreTransactions; the callback leaves its result unused, and
        // Unity IAP passes restored items back through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
            });

        }
        else
        {
            MyAnalytics.LogFail("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform, "IAP");
        }
    }

        // Packages
        void SetupPackages()
        {
            // Called once from OnInitialized. The two promo IDs send their gem amount and
            // localized price to salePromo, so Init is called first for kPromo and then for
            // kPromo2; every other ID goes to uiIap with its index in coins.
            for (int i = 0; i < coins.Length; i++)
            {
                Product product = m_StoreController.products.WithID(coins[i]);
                if (coins[i] == kPromo)
                {
                    GameController.instance.hud.salePromo.Init((int)coinsValue[i], product.metadata.localizedPriceString, coins[i]);
                }
                else if (coins[i] == kPromo2)
                {
                    GameController.instance.hud.salePromo.Init((int)coinsValue[i], product.metadata.localizedPriceString, coins[i]);
                }
                else
                {
                    GameController.instance.hud.uiIap.InitIAP(product, coins[i], i);
                }
            }
        }

    // -------------------------------------------- IAP ----------------------------------------------------------
    #region IAP CODE

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // The Unity Channel and Samsung extensions are also stored here, because the Xiaomi
        // validation path needs m_UnityChannelExtensions after initialization.
        amazonUserId = extensions.GetExtension<IAmazonExtensions>().amazonUserId;

        m_UnityChannelExtensions = extensions.GetExtension<IUnityChannelExtensions>();

        m_SamsungExtensions = extensions.GetExtension<ISamsungAppsExtensions>();

        // Must run after m_StoreController is assigned above, because SetupPackages reads products
        // from it.
        SetupPackages();
    }

    private static Action<bool> aem;


    /// <summary>
    /// Purchasing stays uninitialized after this, so BuyProductID and RestorePurchases keep logging
    /// "Not initialized".
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        MyAnalytics.LogFail("OnInitializeFailed InitializationFailureReason:" + error, "IAP");
    }

    /// <summary>
    /// Reports a purchase to the validation server, with success 1 or 0, and grants nothing itself.
    /// The product ID must be one of coins, because aaa[1] indexes coinsValue directly; a receipt
    /// whose top level is not a JSON object raises InvalidReceiptDataException.
    /// </summary>
    IEnumerator _LogIt(Product product, int success)
    {
        string transId = product.transactionID;
        var receipt = product.receipt;
        Dictionary<string, object> wrapper = Json.Deserialize(receipt) as Dictionary<string, object>;
        if (null == wrapper)
        {
            throw new InvalidReceiptDataException();
        }

        // Unity IAP receipts are JSON with a "Payload" field; the payload is parsed again as JSON
        // to reach store-specific details.
        string payload = (string)wrapper["Payload"]; // For Apple this will be the base64 encoded ASN.1 receipt
        Dictionary<string, object> details = Json.Deserialize(payload) as Dictionary<string, object>;    
        int[] aaa = CheckIfProductIdIsGood(product.definition.id);
        string url = "https://store.example/app/validation.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", GameController.instance.uid);
        form.AddField("val", (int)coinsValue[aaa[1]]);
        form.AddField("plat", platformID);
        form.AddField("succ", success);
        // "ss" is an MD5 of the uid joined with a fixed suffix, so the server can check that the
        // uid field matches.
        form.AddField("ss", Helpers.Md5Sum(GameController.instance.uid + "VALIDATION_SALT_PLACEHOLDER"));
        form.AddField("pack", product.definition.id);

        // For platformID 1 the payload's "json" string is parsed a third time; when it holds
        // "orderId", the purchase token replaces transactionID as "trans" and the order ID is sent
        // as "oid".
        if (platformID == 1)//GooglePlay
        {
            string json = (string)details["json"];
            Dictionary<string, object> jsonPayload = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonPayload.ContainsKey("orderId"))
            {
                transId = (string)jsonPayload["purchaseToken"];
                form.AddField("oid", (string)jsonPayload["orderId"]);
            }
        }
        else if (platformID == 2)//Apple
        {
            form.AddField("payload", payload);
        }


        form.AddField("trans", transId);

        // Passing a form makes this a POST; the yield suspends the coroutine until the response or
        // error is in.
        WWW hs_get = new WWW(url, form);
        yield return hs_get;

        if (hs_get.error != null)
        {
            MyAnalytics.LogFail(hs_get.error, "IAP");
            yield break;
        }
    }

    
    /// <summary>
    /// Amazon path: posts the purchase with plat 0 and grants gems only if the reply proves the
    /// server saw the same uid and product. ConfirmPendingPurchase runs whenever the reply body is
    /// non-empty, even when a check fails; after a network error or an empty body the purchase
    /// stays pending, and Unity IAP delivers it to ProcessPurchase again on a later start.
    /// </summary>
    IEnumerator _Validate(Product product)
    {
        int[] aaa = CheckIfProductIdIsGood(product.definition.id);
        string url = "https://store.example/app/validation.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", GameController.instance.uid);
        form.AddField("aid", amazonUserId);
        form.AddField("val", (int)coinsValue[aaa[1]]);
        form.AddField("plat", 0);//amazon
        form.AddField("succ", 1);
        form.AddField("ss", Helpers.Md5Sum(GameController.instance.uid + "VALIDATION_SALT_PLACEHOLDER"));
        form.AddField("pack", product.definition.id);
        form.AddField("trans", product.transactionID);

        WWW hs_get = new WWW(url, form);
        yield return hs_get;

        if (hs_get.error != null)
        {
            yield break;
        }

        if (hs_get.text.Length > 0 && hs_get.text != string.Empty)
        {
            // The reply is expected as "packageHash,uidHash"; for example "x,y" gives two rows,
            // while a reply with no comma or with two commas is logged as an invalid receipt.
            string[] rows = hs_get.text.Split(","[0]);
            if (rows.Length != 2)
            {
                MyAnalytics.LogFail("Invalid AMAZON Receipt:" + product.definition.id, "IAP");
            }
            else
            {
                string _package = rows[0];
                string _uid = rows[1];
                // Each row must equal the MD5 of a fixed prefix joined with the local uid or
                // product ID; a mismatch is logged and no gems are granted.
                if (Helpers.Md5Sum("STORE_SALT_PLACEHOLDER" + GameController.instance.uid) != _uid)
                {
                    MyAnalytics.LogFail("Invalid AMAZON UID Receipt:" + GameController.instance.uid, "IAP");
                }
                else if (Helpers.Md5Sum("STORE_SALT_PLACEHOLDER" + product.definition.id) != _package)
                {
                    MyAnalytics.LogFail("Invalid AMAZON PACKAGE Receipt:" + GameController.instance.uid, "IAP");
                }
                else
                {
                    if (aaa[0] > -1)
                    {
                        UnlockItem(aaa[0], aaa[1]);
                    }
                    else
                    {
                        MyAnalytics.LogFail("Invalid Receipt:" + product.definition.id, "IAP");
                    }
                }
            }
            // Reached after any non-empty reply, valid or not, so the store closes the transaction
            // either way.
            m_StoreController.ConfirmPendingPurchase(product);
        }
        else
        {
            yield break;
        }
    }


    /// <summary>
    /// Waits four seconds, asks the Unity Channel extension to validate the order, and then hands
    /// the result to _ValidateXiaoMi; on a failed validation both signature values become "fail",
    /// so the server receives result "0".
    /// </summary>
    IEnumerator _VerifyXiaoMi(Product product, string userId, string productCode, string orderId, string token)
    {
            yield return new WaitForSeconds(4f);
            m_UnityChannelExtensions.ValidateReceipt(orderId, (result, signData, signature) =>
            {
                if (!result)
                {
                    signData = "fail";
                    signature = "fail";
                }
                StartCoroutine(_ValidateXiaoMi(product, userId, productCode, orderId, token, result, signData, signature));
            });
    }

    /// <summary>
    /// Xiaomi server check with the same reply format and hash rules as _Validate. With the default
    /// retries of 4, a failing request is repeated up to four times, five seconds apart, in a new
    /// coroutine each time (five requests in all); after the last failure the purchase is confirmed
    /// without gems.
    /// </summary>
    IEnumerator _ValidateXiaoMi(Product product, string userId, string productCode, string orderId, string token, bool result, string signData, string signature, int retries = 4)
    {

        int[] aaa = CheckIfProductIdIsGood(product.definition.id);
        string url = "https://store.example/app/xiaomivalidation.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", GameController.instance.uid);
        form.AddField("aid", userId);
        form.AddField("val", (int)coinsValue[aaa[1]]);
        form.AddField("plat", 4);//Xiaomi MiPay
        form.AddField("succ", 1);
        form.AddField("pack", product.definition.id);
        form.AddField("trans", product.transactionID);
        form.AddField("productCode", productCode);
        form.AddField("orderId", orderId);
        form.AddField("token", token);
        // The channel's validation outcome is sent as "1" or "0" beside the signature fields.
        form.AddField("result", result?"1":"0");
        form.AddField("signData", signData);
        form.AddField("signature", signature);

        WWW hs_get = new WWW(url, form);
        yield return hs_get;

        if (hs_get.error != null)
        {
            if (retries > 0)
            {
                retries--;
                yield return new WaitForSeconds(5f);
                // The retry runs as a new coroutine with the decremented count, and the yield
                // break below ends this one.
                StartCoroutine(_ValidateXiaoMi(product, userId, productCode, orderId, token, result, signData, signature, retries));
            }
            else
            {
                m_StoreController.ConfirmPendingPurchase(product);
            }
            yield break;
        }


        if (hs_get.text.Length > 0 && hs_get.text != string.Empty)
        {
            string[] rows = hs_get.text.Split(","[0]);
            if (rows.Length != 2)
            {
                MyAnalytics.LogFail("Invalid XIAOMI Receipt:" + product.definition.id, "IAP");
            }
            else
            {
                string _package = rows[0];
                string _uid = rows[1];
                if (Helpers.Md5Sum("XIAOMI_SALT_PLACEHOLDER" + GameController.instance.uid) != _uid)
                {
                    MyAnalytics.LogFail("Invalid XIAOMI UID Receipt:" + GameController.instance.uid, "IAP");
                }
                else if (Helpers.Md5Sum("XIAOMI_SALT_PLACEHOLDER" + product.definition.id) != _package)
                {
                    MyAnalytics.LogFail("Invalid XIAOMI PACKAGE Receipt:" + GameController.instance.uid, "IAP");
                }
                else
                {
                    if (aaa[0] > -1)
                    {
                        UnlockItem(aaa[0], aaa[1]);

                    }
                    else
                    {
                        MyAnalytics.LogFail("Invalid Receipt:" + product.definition.id, "IAP");
                    }
                }
            }

            // Confirmed for every non-empty reply, whether or not gems were granted.
            m_StoreController.ConfirmPendingPurchase(product);
        }
        else
        {
            if (retries > 0)
            {
                retries--;
                yield return new WaitForSeconds(5f);
                StartCoroutine(_ValidateXiaoMi(product, userId, productCode, orderId, token, result, signData, signature, retries));
            }
            else
            {
                m_StoreController.ConfirmPendingPurchase(product);
            }
            yield break;
        }
    }


    /// <summary>
    /// Samsung server check with the same reply format as _Validate and the full receipt attached.
    /// A failed or empty reply restarts at once, with no delay, for up to three retries by default;
    /// once they run out the coroutine ends without confirming, so the purchase stays pending.
    /// </summary>
    IEnumerator _ValidateSamsung(Product product, int retries = 3)
    {
        int[] aaa = CheckIfProductIdIsGood(product.definition.id);
        string url = "https://store.example/app/validation.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", GameController.instance.uid);
        form.AddField("aid", "samsung");
        form.AddField("val", (int)coinsValue[aaa[1]]);
        form.AddField("plat", 5);//samsung
        form.AddField("succ", 1);
        form.AddField("ss", Helpers.Md5Sum(GameController.instance.uid + "VALIDATION_SALT_PLACEHOLDER"));
        form.AddField("pack", product.definition.id);
        form.AddField("trans", product.transactionID);
        form.AddField("receipt", product.receipt);

        WWW hs_get = new WWW(url, form);
        yield return hs_get;

        if (hs_get.error != null)
        {
            if (retries > 0)
            {
                retries--;
                StartCoroutine(_ValidateSamsung(product, retries));
            }
            yield break;
        }
        if (hs_get.text.Length > 0 && hs_get.text != string.Empty)
        {
            string[] rows = hs_get.text.Split(","[0]);
            if (rows.Length != 2)
            {
                MyAnalytics.LogFail("Invalid SAMSUNG Receipt:" + product.definition.id, "IAP");
            }
            else
            {
                string _package = rows[0];
                string _uid = rows[1];
                if (Helpers.Md5Sum("STORE_SALT_PLACEHOLDER" + GameController.instance.uid) != _uid)
                {
                    MyAnalytics.LogFail("Invalid SAMSUNG UID Receipt:" + GameController.instance.uid, "IAP");
                }
                else if (Helpers.Md5Sum("STORE_SALT_PLACEHOLDER" + product.definition.id) != _package)
                {
                    MyAnalytics.LogFail("Invalid SAMSUNG PACKAGE Receipt:" + GameController.instance.uid, "IAP");
                }
                else
                {
                    if (aaa[0] > -1)
                    {
                        UnlockItem(aaa[0], aaa[1]);
                    }
                    else
                    {
                        MyAnalytics.LogFail("Invalid Receipt:" + product.definition.id, "IAP");
                    }
                }
            }

            m_StoreController.ConfirmPendingPurchase(product);
        }
        else
        {
            if (retries > 0)
            {
                retries--;
                StartCoroutine(_ValidateSamsung(product, retries));
            }
            yield break;
        }
    }

    /// <summary>
    /// Routing order matters: the Definitions.AMAZON build flag wins over every store check, then
    /// the Xiaomi flag, and only then does local receipt validation run. Returning Pending tells
    /// Unity IAP to wait for ConfirmPendingPurchase; Complete closes the transaction at once.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
            // The purchased product is the one that just entered the ProcessPurchase method.
            // Determine which product it is. 

            if (Definitions.AMAZON)
            {
                StartCoroutine(_Validate(args.purchasedProduct)); //skip the local validation (not designed for amazon)
                // _Validate confirms the purchase later, after the server replies.
                return PurchaseProcessingResult.Pending;
            }

            if (m_IsUnityChannelSelected)
            {
                // The unified receipt's Payload holds the channel's order data; its gameOrderId is
                // validated through the Unity Channel extension before the server is asked.
                var unityChannelReceipt = JsonUtility.FromJson<UnifiedReceipt>(args.purchasedProduct.receipt);

                if (unityChannelReceipt != null && !string.IsNullOrEmpty(unityChannelReceipt.Payload))
                {
                    var purchaseReceipt = JsonUtility.FromJson<UnityChannelPurchaseReceipt>(unityChannelReceipt.Payload);
                    var token = purchaseReceipt.orderQueryToken;
                    m_UnityChannelExtensions.ValidateReceipt(purchaseReceipt.gameOrderId, (result, signData, signature) =>
                    {
                        if (!result)
                        {
                            signData = "fail";
                            signature = "fail";
                        }
                        StartCoroutine(_ValidateXiaoMi(args.purchasedProduct, xiaoMiUserId, purchaseReceipt.productCode, purchaseReceipt.gameOrderId, purchaseReceipt.orderQueryToken, result, signData, signature));
                    });
                    return PurchaseProcessingResult.Pending;
                }

                // A Xiaomi receipt with no payload is closed without granting anything.
                return PurchaseProcessingResult.Complete;
            }

        // Validate throws IAPSecurityException for receipts that fail signature checks, and those
        // fall into the catch below.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
            string productId = string.Empty;

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);
            
                // One purchase can yield several receipts, and gems are granted inside the loop
                // for each one that passes.
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    productId = productReceipt.productID;
                    int[] aaa = CheckIfProductIdIsGood(productId);
                    if (aaa[0] > -1)
                    {

                        // Only GooglePlayReceipt entries can grant gems; any other receipt type
                        // reaches the else branch below and is rejected.
                        GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                        if (null != google)
                        {
                            // The receipt's package name must equal this app's bundle identifier
                            // exactly (ordinal), or the purchase is treated as fake.
                            if (!String.Equals(google.packageName, Application.bundleIdentifier, StringComparison.Ordinal))
                            {
                                MyAnalytics.LogFail("FAKE PURCHASE:" + google.packageName, "IAP");
                                StartCoroutine(_LogIt(args.purchasedProduct, 0));
                                throw new IAPSecurityException();
                            }

                            int[] _aaa = CheckIfProductIdIsGood(google.productID);
                            if (_aaa[0] > -1)
                            {
                                // Gems are granted before the server report starts, so the player
                                // is credited even if _LogIt fails.
                                UnlockItem(_aaa[0], _aaa[1]);
                                StartCoroutine(_LogIt(args.purchasedProduct, 1));

                            }
                            else
                            {
                                StartCoroutine(_LogIt(args.purchasedProduct, 0));
                                MyAnalytics.LogFail("Invalid Receipt:" + google.productID, "IAP");
                                throw new IAPSecurityException();
                            }
                        }
                        else
                        {
                            StartCoroutine(_LogIt(args.purchasedProduct, 0));
                            MyAnalytics.LogFail("FAKE PURCHASE:" + productId, "IAP");
                            throw new IAPSecurityException();
                        }
                    }
                    else
                    {
                        MyAnalytics.LogFail("FAKE PURCHASE:" + productId, "IAP");
                        throw new IAPSecurityException();
                    }

                    // Runs only after a successful grant, because every failing branch above
                    // throws first.
                    Product product = m_StoreController.products.WithID(productId);
                    MyAnalytics.LogTransaction(product.metadata.isoCurrencyCode, product.metadata.localizedPriceString, productId, platform);

                }

        }
        catch (IAPSecurityException)
        {
            // Every rejection ends here: the transaction is closed with Complete and no further
            // gems, although gems granted earlier in the loop stay.
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            MyAnalytics.LogFail("Invalid Receipt:" + args.purchasedProduct.definition.id, "IAP");
            return PurchaseProcessingResult.Complete;
        }
        catch (Exception e)
        {
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            MyAnalytics.LogFail("Invalid Validation: " + e + " ID:" + args.purchasedProduct.transactionID, "IAP");
            // Any other error during validation is also closed as Complete and flagged to
            // GameController as a possible hack.
            GameController.instance.PotentialPurchaseHack();
            return PurchaseProcessingResult.Complete;
        }
        return PurchaseProcessingResult.Complete;
        
    }


    /// <summary>
    /// Grants gems directly for any ID found in coins and does nothing for an unknown ID.
    /// </summary>
    public void RestorePurchase(string productId)
    {
        int[] aaa = CheckIfProductIdIsGood(productId);
        if(aaa[0] > -1)
        {
            UnlockItem(aaa[0], aaa[1]);
            MyAnalytics.LogSuccess("RestorePurchase");
        }
    }

        /// <summary>
        /// category comes from CheckIfProductIdIsGood, where 0 is the only value besides -1; for
        /// example, id 6 adds 650 gems, updates the UI, saves to the cloud and then hides the sale
        /// promo.
        /// </summary>
        void UnlockItem(int category, int id)
        {
            switch (category)
            {
                case 0: // Gem Packages
                    // Unlock the appropriate content and Gems
                    GameController.instance.goods.AddGem((int)coinsValue[id]);
                    GameController.instance.sound.PlaySfx(Sfx.combineSuccess);
                    GameController.instance.hud.characterCreate.UpdateGemText();
                    GameController.instance.goods.HasPurchased();
                    GameController.instance.social.LoadAndSaveToCloud();
                    break;
                default:
                    break;
            }
            // Runs for every category, so id must be a valid index into coins.
            if (coins[id] == kPromo || coins[id] == kPromo2)
                GameController.instance.hud.salePromo.Hide();
    }

    
    /// <summary>
    /// Returns {category, index}: for example, "gg_50000" gives {0, 2}, while any ID not in coins,
    /// such as "gg_holiday_300", gives {-1, -1}. Matching is exact and case-sensitive.
    /// </summary>
    int[] CheckIfProductIdIsGood(string productId)
    {
        int[] _return = new int[2];
        _return[0] = -1;
        _return[1] = -1;

        if (_return[0] == -1)
        {

            for (int i = 0; i < coins.Length; i++)
            {
                if (String.Equals(productId, coins[i], StringComparison.Ordinal))
                {
                    _return[0] = 0;
                    _return[1] = i;
                    break;
                }
            }
        }
        return _return;
    }

    /// <summary>
    /// Only logs the failure; no gems are granted or taken away.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.

        MyAnalytics.LogFail("OnPurchaseFailed " + product.definition.id + " FailReason: " + failureReason, "IAP");
        
    }

    /// <summary>
    /// Adapts the Unity Channel ILoginListener callbacks to the delegates that InitializePurchasing
    /// assigns; a callback whose delegate was never set would throw.
    /// </summary>
    private class UnityChannelLoginHandler : ILoginListener
    {
        public void OnInitialized()
        {
            initializeSucceededAction();
        }

        public void OnInitializeFailed(string message)
        {
            initializeFailedAction(message);
        }

        public void OnLogin(UserInfo userInfo)
        {
            loginSucceededAction(userInfo);
        }

        public void OnLoginFailed(string message)
        {
            loginFailedAction(message);
        }

        internal Action initializeSucceededAction;

        internal Action<string> initializeFailedAction;

        internal Action<UserInfo> loginSucceededAction;

        internal Action<string> loginFailedAction;
    }
#endregion
}
