using System;
using System.Collections;
using System.Linq;
using ELBELIA;
using HM;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class InAppManager : MonoBehaviour, IStoreListener
{
    private const string kCoinsIAPProductIDCoinsPrefix = "com.ralnolor.ssp.iap.coins";
    private const string kCoinsIAPProductID_S = "com.ralnolor.ssp.iap.coins1";
    private const string kCoinsIAPProductID_M = "com.ralnolor.ssp.iap.coins2";
    private const string kCoinsIAPProductID_L = "com.ralnolor.ssp.iap.coins3";

    private const string kRemoveAdsProductID = "com.ralnolor.ssp.iap.rad";
    public const string kSubscrWEEKIAPProductID = "com.ralnolor.ssp.iap.vip.week";
    public const string kSubscrMONTHIAPProductID = "com.ralnolor.ssp.iap.vip.month";
    public const string kSubscrYEARIAPProductID = "com.ralnolor.ssp.iap.vip.year";
    public const string kSubscrPrefix = "com.ralnolor.ssp.iap.vip";

    private const string kDefaultPriceString = "$";

    [SerializeField]
    private InAppVerifier _verifier;
    [SerializeField]
    // ReSharper disable once NotAccessedField.Local
    private bool _testSubsMode;
    
    public bool InfoRecieved { get; private set; }

    public enum SubscriptionType
    {
        Week,
        Month,
        Year
    }

    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private ConfigurationBuilder _builder;

    private StatePersister _sp;

    private Product _lastProduct;

    private int _lastCheckedReceiptHash;

    public static event Action OnNeedToHideScreen;
    public static event Action OnNeedToUnHideScreen;
    public static event Action OnPurchaseFailedAction;
    public static event Action<int> OnCoinsAddedFromInApp;
    public static event Action OnNoAdsPurchased;
    public static event Action<SubscriptionType> OnBoughtSubscr;

    // ReSharper disable once UnusedMember.Local
    private void Awake()
    {
        Singleton<Toolbox>.Instance.inAppManager = this;
        DontDestroyOnLoad(gameObject);
    }

    // ReSharper disable once UnusedMember.Local
    private void Start()
    {
        _sp = Singleton<Toolbox>.Instance.statePersister;
        BuildConfiguration();
    }

    public string GetPriceForCoinsInAppS()
    {
        return GetNumberPriceForProductID(kCoinsIAPProductID_S) + " " + GetISOForProductID(kCoinsIAPProductID_S);
    }
    public string GetPriceForCoinsInAppM()
    {
        return GetNumberPriceForProductID(kCoinsIAPProductID_M) + " " + GetISOForProductID(kCoinsIAPProductID_S);
    }
    public string GetPriceForCoinsInAppL()
    {
        return GetNumberPriceForProductID(kCoinsIAPProductID_L) + " " + GetISOForProductID(kCoinsIAPProductID_S);
    }

    public string GetPriceForRemoveAdsInApp()
    {
        return GetNumberPriceForProductID(kRemoveAdsProductID) + " " + GetISOForProductID(kCoinsIAPProductID_S);
    }

    public string GetPriceForSubscribeInApp(SubscriptionType type)
    {
        switch (type)
        {
            case SubscriptionType.Week:
                return GetPriceForProductID(kSubscrWEEKIAPProductID);
            case SubscriptionType.Month:
                return GetPriceForProductID(kSubscrMONTHIAPProductID);
            case SubscriptionType.Year:
                return GetPriceForProductID(kSubscrYEARIAPProductID);
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }

    public void RestorePurchases()
    {
        NotifyIAPNeedToHideScreen();
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            if (result)
            {
                MyDebug.Log("InAppManager: Success restoration");
            }
            else
            {
                MyDebug.Log("InAppManager: Failed restoration");
            }
            NotifyIAPNeedToUnHideScreen();
        });

    }

    public void BuyCoinsS()
    {
        if (!InfoRecieved) return;
        StartCoroutine(BuyItem(_controller.products.WithID(kCoinsIAPProductID_S)));
    }
    public void BuyCoinsM()
    {
        if (!InfoRecieved) return;
        StartCoroutine(BuyItem(_controller.products.WithID(kCoinsIAPProductID_M)));
    }
    public void BuyCoinsL()
    {
        if (!InfoRecieved) return;
        StartCoroutine(BuyItem(_controller.products.WithID(kCoinsIAPProductID_L)));
    }

    public void BuyRemoveAds()
    {
        if (!InfoRecieved) return;
        StartCoroutine(BuyItem(_controller.products.WithID(kRemoveAdsProductID)));
    }

    public void BuySubscr(SubscriptionType type)
    {
        if (!InfoRecieved) return;
        switch (type)
        {
            case SubscriptionType.Week:
                StartCoroutine(BuyItem(_controller.products.WithID(kSubscrWEEKIAPProductID)));
                break;
            case SubscriptionType.Month:
                StartCoroutine(BuyItem(_controller.products.WithID(kSubscrMONTHIAPProductID)));
                break;
            case SubscriptionType.Year:
                StartCoroutine(BuyItem(_controller.products.WithID(kSubscrYEARIAPProductID)));
                break;
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }

    public void OnVerifyFail(Product product)
    {
        _controller.ConfirmPendingPurchase(product);
        NotifyIAPNeedToUnHideScreen();
    }

    public void OnVerifySuccess(Product product)
    {
        _controller.ConfirmPendingPurchase(product);
        MyDebug.Log("InAppManager: Purchasing after validate");
        BuyProductAfterPay(product); 
        NotifyIAPNeedToUnHideScreen();
    }

    public void OnVerifyServerError(Product product)
    {
        NotifyIAPNeedToUnHideScreen();
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
        InfoRecieved = true;
        MyDebug.Log("InAppManager: Init OK");
        extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener((product) =>
        {
            Console.WriteLine(product.definition.id);
        });
        _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        MyDebug.Log("InAppManager: Initialization error!");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        MyDebug.Log("InAppManager: Processing incoming purchase");
        var product = e.purchasedProduct;
        MyDebug.Log("InAppManager: Validating purchase, Starting server verifier");
        _verifier.VerifyPurchaseAndroidGoogle(product, OnVerifySuccess, OnVerifyFail, OnVerifyServerError, (InAppVerifier.VerificationStrenght) _sp.IAPCheckStrength);
        MyDebug.Log("InAppManager: Purchase pending for check");
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (p == PurchaseFailureReason.DuplicateTransaction)
        {
            _verifier.VerifyPurchaseAndroidGoogle(i, OnVerifySuccess, OnVerifyFail, OnVerifyServerError, (InAppVerifier.VerificationStrenght) _sp.IAPCheckStrength);
        }
            
        MyDebug.Log("InAppManager: Error purchasing: " + p);
        NotifyIAPNeedToUnHideScreen();

        if (OnPurchaseFailedAction != null) OnPurchaseFailedAction();
    }

    public string CheckSubscriptionValidity(bool afterPurchasing = false)
    {
        MyDebug.Log("InAppManager: Checking subscription validity, it is " + _sp.SubscriptionActive + " now");
#if UNITY_EDITOR
        MyDebug.Log("InAppManager: Editor check, will be " + _testSubsMode);
        _sp.SubscriptionActive = _testSubsMode;
        return null;
#endif

        if (_controller == null) return null;
        if (_extensions == null) return null;

#if UNITY_IOS

        DateTime creationDate;
        string transactionId;
        bool hasTrial;
        
        if (
            IAPiOSReceiptAnalyze.GetSubscriptionInfo(kSubscrPrefix, out creationDate, out transactionId, out hasTrial))
        {
                _sp.SubscriptionTransactionIdForCheckSaved = transactionId;
                MyDebug.Log("InAppManager: Subscription active, stored for validity check");

        }

        return null;
#elif UNITY_ANDROID
        // Only the check after a verified purchase turns the membership on; any check turns it off
        // once no subscription receipt is left.
        _sp.SubscriptionActive = (afterPurchasing || _sp.SubscriptionActive) && _controller.products.all.Any(p => p.definition.id.StartsWith(kSubscrPrefix) && p.hasReceipt);
        return null;
#else
                return null;
#endif
    }

    private void PurchaseSubscription(SubscriptionType type)
    {
        var wasActiveBefore = _sp.SubscriptionActive;
        if (wasActiveBefore)
        {
            MyDebug.Log("InAppManager: Subscription active before processing");
        }
        var newPurchasedID = CheckSubscriptionValidity(true);
        if (_sp.SubscriptionActive && !wasActiveBefore)
        {
            MyDebug.Log("InAppManager: Processing Subscription purchase");
            _sp.TrialSubscriptionUsed = type == SubscriptionType.Week;
            MyDebug.Log("InAppManager: Subscription purchased as new");
            _sp.TotalCoins += _sp.SubscriptionCoins;
            HMSingleton<ELBELIA.TimeManager>.Instance.ResetTimeStampForKey("CheckSubcriptionLastTime", 0);

            if (OnBoughtSubscr != null) OnBoughtSubscr(type);
            if (OnNoAdsPurchased != null) OnNoAdsPurchased();
        }
        else if (_sp.SubscriptionActive && wasActiveBefore)
        {
            MyDebug.LogRed("InAppManager: Subscription didn't get bonus, subscription was active earlyer");
        }
    }
    
    private void BuyProductAfterPay(Product product)
    {
        _lastProduct = product;
        string id = product.definition.id;

        if (id.Contains(kSubscrWEEKIAPProductID) && !_sp.SubscriptionActive)
        {
            MyDebug.Log("InAppManager: Found week subscription in purchase, will check it");
            PurchaseSubscription(SubscriptionType.Week);
        }
        else if (id.Contains(kSubscrMONTHIAPProductID) && !_sp.SubscriptionActive)
        {
            MyDebug.Log("InAppManager: Found month subscription in purchase, will check it");
            PurchaseSubscription(SubscriptionType.Month);
        }
        else if (id.Contains(kSubscrYEARIAPProductID) && !_sp.SubscriptionActive)
        {
            MyDebug.Log("InAppManager: Found year subscription in purchase, will check it");
            PurchaseSubscription(SubscriptionType.Year);
        }

        if (id.Contains(kCoinsIAPProductIDCoinsPrefix))
        {
            int value = 0;
            switch (id)
            {
                case kCoinsIAPProductID_S:
                    value = _sp.ShopValues[0];
                    break;
                case kCoinsIAPProductID_M:
                    value = _sp.ShopValues[1];
                    break;
                case kCoinsIAPProductID_L:
                    value = _sp.ShopValues[2];
                    break;
            }
            _sp.TotalCoins += value;
            if (OnCoinsAddedFromInApp != null) OnCoinsAddedFromInApp(value);
        }
        else if (id.Contains(kRemoveAdsProductID))
        {
            _sp.NoAdsPurchased = true;
            if (OnNoAdsPurchased != null) OnNoAdsPurchased();
        }

        if (!Debug.isDebugBuild) LogPurchase(product);
    }

    private float GetNumberPriceForProductID(string productID)
    {
        if (_controller != null)
        {
            return (float)_controller.products.WithID(productID).metadata.localizedPrice;
        }
        return 0;
    }

    private string GetPriceForProductID(string productID)
    {
        if (_controller != null)
        {
            return _controller.products.WithID(productID).metadata.localizedPrice
                + " "
                + _controller.products.WithID(productID).metadata.isoCurrencyCode;
        }
        return kDefaultPriceString;
    }

    private string GetISOForProductID(string productID)
    {
        if (_controller != null)
        {
            return _controller.products.WithID(productID).metadata.isoCurrencyCode;
        }
        return string.Empty;
    }

    private IEnumerator BuyItem(Product product)
    {
        MyDebug.Log("InAppManager: Trying to buy " + product.definition.id);
        NotifyIAPNeedToHideScreen();
        yield return null;
        _controller.InitiatePurchase(product);
    }

    private void BuildConfiguration()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kCoinsIAPProductID_S, ProductType.Consumable);
        builder.AddProduct(kCoinsIAPProductID_M, ProductType.Consumable);
        builder.AddProduct(kCoinsIAPProductID_L, ProductType.Consumable);

        builder.AddProduct(kRemoveAdsProductID, ProductType.NonConsumable);

        builder.AddProduct(kSubscrWEEKIAPProductID, ProductType.Subscription);
        builder.AddProduct(kSubscrMONTHIAPProductID, ProductType.Subscription);
        builder.AddProduct(kSubscrYEARIAPProductID, ProductType.Subscription);

        UnityPurchasing.Initialize(this, builder);
    }

    private void LogPurchase(Product p)
    {
        HMSingleton<AdsManager>.Instance.TrackPurchase(p.definition.id, (float)p.metadata.localizedPrice, p.metadata.isoCurrencyCode,
            AnalyticsNetwork.ForPurchases);
    }

    private void NotifyIAPNeedToHideScreen()
    {
        MyDebug.Log("InAppManager: Hiding screen");
        if (OnNeedToHideScreen != null) OnNeedToHideScreen();
    }

    private void NotifyIAPNeedToUnHideScreen()
    {
        MyDebug.Log("InAppManager: Unhiding screen");
        if (OnNeedToUnHideScreen != null) OnNeedToUnHideScreen();
    }
}
