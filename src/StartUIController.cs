/*
 * Drives the main menu around each round: start-up UI, the end-of-round score screen, the coin and
 * skin shops, settings, the timed free gift and ad or purchase rewards, all read from and written
 * to the shared state persister. Awake caches the persister and purchase manager from Toolbox, and
 * Start registers this controller with the persister before building the first screen. OnEnable
 * and OnDisable attach handlers to static purchase and time events, which refresh the coin label,
 * the no-ads buttons and the gift timer. Coin changes are written to the persister first; the
 * label then counts from the old total to the new one while coin icons fly to the counter.
 */
using System;
using System.Collections;
using System.IO;
using DG.Tweening;
using HM;
using ELBELIA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component for the main menu; expects Toolbox singletons to exist before Awake and every
/// serialized reference to be set in the inspector.
/// </summary>
public class StartUIController : MonoBehaviour
{
    private InAppManager _inAppManager;
    private StatePersister _sp;

    [Space] public bool debugOpenAllChars = false;

    #region Compomemtes

    [Space] [SerializeField] private MainGameManager _mainGameManager;
    [SerializeField] private GameObject _coinsIconPrefab;
    [SerializeField] private GameObject _flyingCharPrefab;
    [SerializeField] private Animator _anim;
    [SerializeField] private GameObject _backCounter;

    [Header("Buttons")] [SerializeField] private GameObject _giftButton;
    [SerializeField] private GameObject _settingsButton;
    [SerializeField] private GameObject _gcButton;
    [SerializeField] private GameObject _coinsButton;

    [SerializeField] private Button _playButton;

    [Header("NODES")] [SerializeField] private GameObject _mainNode;
    [SerializeField] private GameObject _skinsShopNode;
    [SerializeField] private GameObject _settingsPopupNode;
    [SerializeField] private GameObject _inAppShopNode;
    [SerializeField] private ChestNodeController _chestNodeController;
    [SerializeField] private GameObject _connectingNode;
    [SerializeField] private GameObject _diamodMembershipPopup;

    [Header("MAIN")] [SerializeField] private Animator _logoAnim;
    [SerializeField] private GameObject _endGameNode;
    [SerializeField] private GameObject _scorePongNode;
    [SerializeField] private GameObject _vectoryStoryNode;
    [SerializeField] private GameObject _defeatStoryNode;
    [SerializeField] private TextMeshProUGUI _victoryText;
    [SerializeField] private TextMeshProUGUI _defeatText;
    [SerializeField] private GameObject scoreBackBestLabel;
    [SerializeField] private TextMeshProUGUI scoreBestBackText;
    [SerializeField] private TextMeshProUGUI scoreCurBackText;

    [SerializeField] private TextMeshProUGUI _playText;
    [SerializeField] private TextMeshProUGUI _levelText;
    [SerializeField] private GameObject buyAdsNodeOn;
    [SerializeField] private GameObject buyAdsNodeOff;
    [SerializeField] private GameObject skinNotifNode;
    [SerializeField] private Image skinBtnIcon;
    [SerializeField] private Transform skinBtnTr;
    [SerializeField] private Transform _screenCenter;
    [SerializeField] private Texture2D _imageToShare;
    [SerializeField] private TextMeshProUGUI _GDPRText;

    [Header("COINS")] [SerializeField] private GameObject allCoinsImg;
    [SerializeField] private GameObject _coinsUiCenter;
    [SerializeField] private TextMeshProUGUI allCoinsText;

    [Header("GIFT")] [SerializeField] private TextMeshProUGUI _giftButtonTimeText;
    [SerializeField] private GameObject _giftButtonReadyNode;
    [SerializeField] private GameObject _giftButtonWaitNode;
    [SerializeField] private Image _giftButtonBgImage;

    [Header("SHOP")] [SerializeField] private TextMeshProUGUI videoAmmountText;
    [SerializeField] private TextMeshProUGUI[] shopAmmountText;
    [SerializeField] private TextMeshProUGUI[] shopCostText;
    [SerializeField] private Transform[] shopCoinsBtnTR;
    [SerializeField] private Transform watchVideoBtnTR;
    [SerializeField] private GameObject _removeAdsBtn;
    [SerializeField] private TextMeshProUGUI _removeAdsText;
    [SerializeField] private Button _watchVideoButton;
    [SerializeField] private GameObject _coinsBtnCopy;
    [SerializeField] private TextMeshProUGUI _coinsNumberBtnCopy;

    [Header("SETTINGS")] [SerializeField] private Image soundIcon;
    [SerializeField] private Image musicIcon;
    [SerializeField] private Image notifIcon;
    [SerializeField] private Image tapticIcon;
    [SerializeField] private GameObject _tapticButton;
    [SerializeField] private Sprite[] settingsIcons;
    [SerializeField] private RectTransform _settingsBG;
    [SerializeField] private RectTransform _settingsButContainer;


    [Header("SKINS")]
    [SerializeField]
    private Image mainSkinImg;

    [SerializeField] private SkinsShopController _skinsShopController;

    #endregion

    /// <summary>
    /// True from ShowLogoAtStart until the first HideUI; it picks which hide animation HideUI
    /// plays.
    /// </summary>
    private bool _showingLogo;

    /// <summary>
    /// Set by UpdateSkinsNotif when the skin badge is lit because some character can be bought with
    /// the current coins; OpenSkins consumes it.
    /// </summary>
    private bool _showingKlichnikForCoins;

    /// <summary>
    /// Raised with the whole seconds left each time the displayed countdown value changes, so at
    /// most once per second.
    /// </summary>
    public event Action<int> OnGiftTimerUpdate;

    public event Action OnGiftReady;

    public event Action OnCoinsShopClosed;

    /// <summary>
    /// Animator trigger IDs are hashed once here so that SetTrigger calls pass an int instead of a
    /// string.
    /// </summary>
    private static readonly int appear = Animator.StringToHash("Appear");
    private static readonly int showUi = Animator.StringToHash("ShowUI");
    private static readonly int hideUi = Animator.StringToHash("HideUI");
    private static readonly int disappear = Animator.StringToHash("Disappear");
    private static readonly int hide = Animator.StringToHash("Hide");

    /// <summary>
    /// Seconds left until the free gift; Update counts it down, and zero means no countdown is
    /// running.
    /// </summary>
    private bool _giftReady = false;
    private float _timeToGift = 0;
    /// <summary>
    /// Last whole-second value written to the gift timer text; -1 until the countdown has shown a
    /// value.
    /// </summary>
    private int _timeToGiftInt = -1;

    private bool _subscriptionChecked = false;

    /// <summary>
    /// Guards PlayButtonPressed against a second press before ShowUI's delayed call re-enables the
    /// button.
    /// </summary>
    private bool _playButtonDisabled = false;

    public bool tapticSupported = true;

    /// <summary>
    /// References are taken in Awake so they are set before any Start, including this one.
    /// </summary>
    private void Awake()
    {
        _inAppManager = Toolbox.Instance.inAppManager;
        _sp = Toolbox.Instance.statePersister;
    }

    void Start()
    {
        // Registers this controller with the persister before anything else runs so that later
        // code can reach the menu.
        _sp.uiController = this;
        PrepareVariables();
        ShowLogoAtStart();
        ShowUI();
        UpdateNoAdsButton();
        // On the very first launch, every menu button except Play is hidden and the consent text
        // fades in; ShowEndGameNode brings the buttons back after the first round.
        if (_sp.firstStartDontShowUI)
        {
            _GDPRText.gameObject.SetActive(true);
            _GDPRText.DOFade(0, 0.5f).From();
            _giftButton.SetActive(false);
            skinBtnTr.gameObject.SetActive(false);
            buyAdsNodeOn.SetActive(false);
            buyAdsNodeOff.SetActive(false);
            _coinsButton.SetActive(false);
            _gcButton.SetActive(false);
            _settingsButton.SetActive(false);
        }

        _levelText.gameObject.SetActive(false);
        // Cleared only after UpdateNoAdsButton above has run, so on the first launch both no-ads
        // nodes stay hidden.
        _sp.firstStartDontShowUI = false;
        CheckSubscription();
    }

    private void OnEnable()
    {
        // Handlers on static events must be removed in OnDisable; otherwise the events keep this
        // object referenced and call into it after it is destroyed.
        InAppManager.OnCoinsAddedFromInApp += BuyCoinsFromShop;
        InAppManager.OnBoughtSubscr += SubscriptionBought;
        InAppManager.OnNoAdsPurchased += UpdateNoAdsButton;
        InAppManager.OnNeedToHideScreen += OnNeedToHideScreen;
        InAppManager.OnNeedToUnHideScreen += OnNeedToShowScreen;
        // TimeManager passes a MonoBehaviour argument, so this binds to the one-parameter
        // CheckFreeGift overload that only forwards the call.
        TimeManager.OnTimeManagerUpdated += CheckFreeGift;
    }

    private void OnDisable()
    {
        InAppManager.OnCoinsAddedFromInApp -= BuyCoinsFromShop;
        InAppManager.OnBoughtSubscr -= SubscriptionBought;
        InAppManager.OnNoAdsPurchased -= UpdateNoAdsButton;
        InAppManager.OnNeedToHideScreen -= OnNeedToHideScreen;
        InAppManager.OnNeedToUnHideScreen -= OnNeedToShowScreen;
        TimeManager.OnTimeManagerUpdated -= CheckFreeGift;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // On resume, the remaining time is recomputed from the stored timestamp, because Update
        // does not run while the app is paused.
        if (!pauseStatus)
        {
            CheckFreeGift();
        }

        // When pausing with the gift still on its timer, the persister receives the whole seconds
        // left and that value plus one full gift interval.
        if (pauseStatus && !_giftReady)
        {
            _sp.SetChestNotification(_timeToGiftInt);
            _sp.SetChestNotification(_timeToGiftInt + _sp.TimeToGift);
        }
    }

    void PrepareVariables()
    {
        // The current character's shop sprite becomes the skins button icon; SetNativeSize resizes
        // the image to that sprite.
        skinBtnIcon.sprite = _sp.chars[_sp.CurrentCharIndex].shopSprite;
        skinBtnIcon.SetNativeSize();
        allCoinsText.text = _sp.TotalCoins.ToString();

        CheckFreeGift();
        UpdateSkinsNotif();

        // Without haptics support, the haptics button is hidden and the settings panel and its
        // button column are shrunk to fixed heights to close the gap.
        if (!TapticManager.IsSupport())
        {
            _tapticButton.SetActive(false);
            tapticSupported = false;
            Vector2 temp = _settingsBG.sizeDelta;
            temp.y = 859;
            _settingsBG.sizeDelta = temp;

            temp = _settingsButContainer.sizeDelta;
            temp.y = 657;
            _settingsButContainer.sizeDelta = temp;
        }
    }

    public void CheckSubscription()
    {
        // Asks the purchase manager to validate the subscription only once per controller; the
        // daily coin grant below still runs on every call.
        if (!_subscriptionChecked)
        {
            _subscriptionChecked = true;
            Toolbox.Instance.inAppManager.CheckSubscriptionValidity();
        }

        // Active subscriptions earn coins once per whole day since the stored timestamp. Example:
        // 190000 seconds elapsed gives 190000 / 86400 = 2 days, so twice SubscriptionCoins is
        // granted and 17200 seconds remain toward the next day.
        if (_sp.SubscriptionActive)
        {
            // The first check with no stored timestamp starts the clock now, so no coins are
            // granted on that call.
            if (!TimeManager.Instance.HasKey("CheckSubcriptionLastTime"))
            {
                TimeManager.Instance.ResetTimeStampForKey("CheckSubcriptionLastTime");
            }

            int fullSeconds = TimeManager.Instance.ElapsedTimeForKey("CheckSubcriptionLastTime");
            int dailacPeriods = fullSeconds / (60 * 60 * 24);
            int leftSeconds = fullSeconds - dailacPeriods * 60 * 60 * 24;
            MyDebug.LogRed("SP: " + dailacPeriods + " subscription periods passed");
            MyDebug.LogRed("SP: " + leftSeconds + " seconds from last period and " + (60 * 60 * 24 - leftSeconds) +
                           " to next");
            if (dailacPeriods > 0)
            {
                GiveCoinsForSubscription(_sp.SubscriptionCoins * dailacPeriods);
            }
        }
    }

    void GiveCoinsForSubscription(int coins)
    {
        _sp.TotalCoins += coins;
        AnimateCoinsForSubscription(coins);
        // The timestamp restarts at this call, so the next grant counts whole days from now.
        TimeManager.Instance.ResetTimeStampForKey("CheckSubcriptionLastTime");
    }

    /// <summary>
    /// Only animates the label, counting up from TotalCoins minus one grant; no coins are added
    /// here.
    /// </summary>
    private void SubscriptionBought(InAppManager.SubscriptionType type)
    {
        AnimateCoinsForSubscription(_sp.SubscriptionCoins);
    }

    void AnimateCoinsForSubscription(int coins)
    {
        // TotalCoins must already include the coins, because the label counts up from the total
        // before they were added.
        int from = _sp.TotalCoins - coins;
        StartCoroutine(TextLabelUpdate(allCoinsText, from, _sp.TotalCoins, 1.0f));
    }

    /// <summary>
    /// Counts the gift timer down every frame and updates the label only when the rounded
    /// whole-second value changes.
    /// </summary>
    private void Update()
    {
        if (_timeToGift > 0)
        {
            _timeToGift -= Time.deltaTime;
            // Hitting zero clamps the timer and marks the gift ready; the check on _timeToGift > 0
            // below then skips the label update for that frame.
            if (_timeToGift <= 0)
            {
                _timeToGift = 0;
                GiftReady();
            }

            // Adding 0.5 before rounding makes the display round up for most fractions. Example:
            // 3.2 s becomes RoundToInt(3.7) = 4.
            int timeToGift = Mathf.RoundToInt(_timeToGift + 0.5f);
            if (_timeToGiftInt != timeToGift && _timeToGift > 0)
            {
                UpdateGiftTimer(timeToGift);
                OnGiftTimerUpdate?.Invoke(_timeToGiftInt);
            }
        }
    }

    #region ButtonActions

    /// <summary>
    /// Starts a round once: the button is disabled, the consent text is removed and the menu plays
    /// its hide animation before the game manager starts the mode.
    /// </summary>
    public void PlayButtonPressed()
    {
        if (_playButtonDisabled)
        {
            return;
        }

        _GDPRText.gameObject.SetActive(false);
        _playButton.interactable = false;
        _playButtonDisabled = true;
        MyDebug.Log("UI: Play button pressed");
        HideUI();
        _mainGameManager.StartPongMode();
    }

    #endregion

    public void ShowLogoAtStart()
    {
        _logoAnim.SetTrigger(appear);
        _showingLogo = true;
    }

    public void ShowChest()
    {
        _chestNodeController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the end-of-round score panel and, after the first round ever, restores the buttons
    /// hidden in Start.
    /// </summary>
    public void ShowEndGameNode(int colorIndex, bool storyVictory)
    {
        if (!_sp.WasFirstStart)
        {
            _giftButton.SetActive(true);
            skinBtnTr.gameObject.SetActive(true);
            UpdateNoAdsButton();
            _coinsButton.SetActive(true);
            _gcButton.SetActive(true);
            _settingsButton.SetActive(true);
            _sp.WasFirstStart = true;
        }

        _endGameNode.SetActive(true);
        _scorePongNode.SetActive(true);

        // A new best needs a strictly higher score; a tie hides the best label and reports nothing
        // to the leaderboard.
        if (_sp.BestScore < _mainGameManager.currentScore)
        {
            _sp.BestScore = _mainGameManager.currentScore;
            Toolbox.Instance.soundManager.PlayNewRecordSound();
            scoreBackBestLabel.SetActive(true);
            Toolbox.Instance.gameCenterManager.ReportScore("COINS_LEADERBOARD", _sp.BestScore);
        }
        else
        {
            scoreBackBestLabel.SetActive(false);
        }

        _defeatStoryNode.SetActive(false);
        _vectoryStoryNode.SetActive(false);
        allCoinsText.text = _sp.TotalCoins.ToString();

        // The panel tint starts fully transparent and blends over one second to the water color at
        // colorIndex, which must be a valid index into waterColors.
        Image image = _endGameNode.GetComponent<Image>();
        Color color = image.color;
        color.a = 0.0f;
        image.color = color;
        image.DOBlendableColor(_sp.waterColors[colorIndex], 1);
        scoreBestBackText.text = _sp.BestScore.ToString();
        scoreCurBackText.text = _mainGameManager.currentScore.ToString();
    }

    /// <summary>
    /// The first hide after launch fades the logo and turns the end-game panel off at once; later
    /// hides animate the panel out and turn it off after the 0.5 s fade.
    /// </summary>
    public void HideUI()
    {
        if (_showingLogo)
        {
            _logoAnim.SetTrigger(disappear);
            _showingLogo = false;
            _endGameNode.SetActive(false);
        }
        else
        {
            _endGameNode.GetComponent<Animator>().SetTrigger(hide);
            _endGameNode.GetComponent<Image>().DOFade(0, 0.5f);
            DOVirtual.DelayedCall(0.5f, () => { _endGameNode.SetActive(false); });
        }

        if (!_sp.firstStartDontShowUI)
        {
            _anim.SetTrigger(hideUi);
        }
    }

    public void ShowUI()
    {
        // Play stays disabled for 0.5 s after the show animation is triggered, which keeps a press
        // from landing before the menu has appeared.
        _anim.SetTrigger(showUi);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            _playButton.interactable = true;
            _playButtonDisabled = false;
        });
    }


    #region ShopPopup

    public void UpdateSkinButtonAfterSelect()
    {
        skinBtnIcon.sprite = _sp.chars[_sp.CurrentCharIndex].shopSprite;
        skinBtnIcon.SetNativeSize();
    }

    /// <summary>
    /// Writes the share image to persistent storage once and reuses that file on later shares.
    /// </summary>
    public void ShareButtonPressed()
    {
        string path = Application.persistentDataPath + "/" + "icon.jpg";

        if (!File.Exists(path))
        {
            MyDebug.Log("UIM: Image file not found, writing new one");
            byte[] jpgFile = _imageToShare.EncodeToJPG();
            MyDebug.Log("UIM: Encoded to " + jpgFile.Length + " bytes");
            File.WriteAllBytes(path, jpgFile);
            MyDebug.Log("UIM: file closed");
        }

        MyDebug.Log("UIM: image path " + path);

        _mainGameManager.StopBanner();
        // ShareString is used as a format string, so its {0} placeholder receives the current
        // score.
        string message = String.Format(_sp.ShareString, _mainGameManager.currentScore);
        NativeShare.Share(message, path, _sp.ShareURL, string.Empty, "text/html", false, "Select sharing app");
    }

    #endregion

    #region Chest

    /// <summary>
    /// The continue-after-round chest opens only when a rewarded ad is loaded and today's video
    /// allowance is not used up; otherwise the flag is set that lets the end-game screen go on.
    /// </summary>
    public void ShowChestAfterGame()
    {
        if (HMSingleton<AdsManager>.Instance.IsRewardedAdAvailable() && _sp.CanShowVideoToday())
        {
            _chestNodeController.gameObject.SetActive(true);
            _chestNodeController.SwitchToContinueAfterGame();
        }
        else
        {
            _sp.canContinueShowEndGameScreen = true;
        }
    }

    #endregion

    #region BackCounter

    public void ShowBackCounter()
    {
        _backCounter.SetActive(true);
    }

    #endregion

    #region Subscription

    /// <summary>
    /// The popup's one-button mode is set before the popup is activated.
    /// </summary>
    public void ShowDiamondMembershipPopup(bool oneButton = false)
    {
        _diamodMembershipPopup.GetComponent<DiamondMembershipController>().oneButtonMode = oneButton;
        _diamodMembershipPopup.SetActive(true);
    }

    #endregion

    #region Shop

    /// <summary>
    /// Toggles the coin shop: the first call fills labels and opens it, a call while it is open
    /// closes it through CloseCoins.
    /// </summary>
    public void OpenCoins()
    {
        if (!_inAppShopNode.activeSelf)
        {
            _inAppManager.CheckSubscriptionValidity();
            _coinsNumberBtnCopy.text = _sp.TotalCoins.ToString();
            // The copy of the coin counter inside the shop is hidden while canContinueAfterRevive
            // is set.
            _coinsBtnCopy.SetActive(!_sp.canContinueAfterRevive);
            videoAmmountText.text = _sp.CoinsForVideo.ToString();
            // shopAmmountText needs at least three entries and shopCostText four, matching the
            // small, medium and large packs and remove-ads.
            shopAmmountText[0].text = _sp.ShopValues[0].ToString();
            shopAmmountText[1].text = _sp.ShopValues[1].ToString();
            shopAmmountText[2].text = _sp.ShopValues[2].ToString();

            // Prices are written only once store info has arrived; until then the cost labels keep
            // whatever text they had.
            if (_inAppManager.InfoRecieved)
            {
                shopCostText[0].text = _inAppManager.GetPriceForCoinsInAppS();
                shopCostText[1].text = _inAppManager.GetPriceForCoinsInAppM();
                shopCostText[2].text = _inAppManager.GetPriceForCoinsInAppL();
                shopCostText[3].text = _inAppManager.GetPriceForRemoveAdsInApp();
            }

            if (_sp.NoAdsPurchased || Toolbox.Instance.statePersister.SubscriptionActive)
            {
                _removeAdsBtn.SetActive(false);
                _removeAdsText.text = "REMOVE POPUP ADS PURCHASED";
            }

            Toolbox.Instance.soundManager.PlayPopupSound();
            _inAppShopNode.SetActive(true);
        }
        else
        {
            CloseCoins();
        }
    }

    /// <summary>
    /// Fires OnCoinsShopClosed on every close, including a close through the OpenCoins toggle.
    /// </summary>
    public void CloseCoins()
    {
        _inAppShopNode.SetActive(false);
        OnCoinsShopClosed?.Invoke();
    }

    /// <summary>
    /// Owning either no-ads or a subscription counts as ads removed: the shop button is hidden and
    /// the menu's on/off nodes swap. On the first launch both nodes stay hidden.
    /// </summary>
    void UpdateNoAdsButton()
    {
        bool noAds = _sp.NoAdsPurchased || Toolbox.Instance.statePersister.SubscriptionActive;
        if (noAds)
        {
            _removeAdsBtn.SetActive(false);
            _removeAdsText.text = "REMOVE POPUP ADS PURCHASED";
        }

        buyAdsNodeOn.SetActive(!noAds);
        buyAdsNodeOff.SetActive(noAds);
        if (_sp.firstStartDontShowUI)
        {
            buyAdsNodeOn.SetActive(false);
            buyAdsNodeOff.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after a coin purchase; the labels count up from TotalCoins minus the amount, so the
    /// persisted total is expected to include the coins already.
    /// </summary>
    private void BuyCoinsFromShop(int ammount)
    {
        int from = _sp.TotalCoins - ammount;
        StartCoroutine(TextLabelUpdate(allCoinsText, from, _sp.TotalCoins, 1.0f));
        StartCoroutine(TextLabelUpdate(_coinsNumberBtnCopy, from, _sp.TotalCoins, 1.0f));
        UpdateSkinsNotif();

        // Coins fly from each pack button whose ShopValues entry equals the purchased amount;
        // shopCoinsBtnTR is indexed in step with ShopValues.
        for (int i = 0; i < _sp.ShopValues.Length; i++)
        {
            if (ammount == _sp.ShopValues[i])
            {
                MakeFlyingCoins(shopCoinsBtnTR[i].position);
            }
        }
    }


    /// <summary>
    /// Indexes 0, 1 and 2 buy the small, medium and large packs; any other index, or a call before
    /// store info arrives, does nothing.
    /// </summary>
    public void BuyCoins(int index)
    {
        if (_inAppManager.InfoRecieved)
        {
            switch (index)
            {
                case 0:
                    _inAppManager.BuyCoinsS();
                    break;
                case 1:
                    _inAppManager.BuyCoinsM();
                    break;
                case 2:
                    _inAppManager.BuyCoinsL();
                    break;
            }
        }
    }

    public void BuyAdsRemove()
    {
        if (_inAppManager.InfoRecieved)
        {
            _inAppManager.BuyRemoveAds();
        }
    }

    public void RestorePurcases()
    {
        if (_inAppManager.InfoRecieved)
        {
            _inAppManager.RestorePurchases();
        }
    }

    #endregion

    #region GiftButton

    /// <summary>
    /// Restarts the local countdown at the full gift interval. With resetTimer false, the stored
    /// timestamp is kept, so the next CheckFreeGift measures from the earlier claim.
    /// </summary>
    public void GiftClaimed(bool resetTimer = true)
    {
        _timeToGift = _sp.TimeToGift;
        _giftReady = false;
        if (resetTimer)
        {
            MyDebug.Log("UI: Resetting gift timer");
            TimeManager.Instance.ResetTimeStampForKey("LocalFreeGiftKey");
        }

        UpdateGift();
        UpdateSkinsNotif();

        // The notification permission prompt is shown at most once, on the first claim.
        if (!_sp.NotificationsAsked)
        {
            _sp.AskForNotifications();
            _sp.NotificationsAsked = true;
        }
    }

    void CheckFreeGift(MonoBehaviour tm)
    {
        CheckFreeGift();
    }

    /// <summary>
    /// Reads the time left from the stored gift timestamp; zero or below means ready, and otherwise
    /// Update continues the countdown from this value.
    /// </summary>
    void CheckFreeGift()
    {
        _timeToGift = TimeManager.Instance.FireTimeWithTimeInterval(_sp.TimeToGift, "LocalFreeGiftKey");

        if (_timeToGift <= 0)
        {
            GiftReady();
        }
        else
        {
            UpdateGift();
        }
    }

    void UpdateGift()
    {
        if (_giftReady)
        {
            _giftButtonReadyNode.SetActive(true);
            _giftButtonWaitNode.SetActive(false);

            // The coroutine is started and stopped by its name, so StopCoroutine in the other
            // branch can end it. Calling this again while the gift is ready restarts the one copy.
            StopCoroutine("GiftButtonColorAnimateCorutine");
            StartCoroutine("GiftButtonColorAnimateCorutine");
        }
        else
        {
            _giftButtonReadyNode.SetActive(false);
            _giftButtonWaitNode.SetActive(true);

            StopCoroutine("GiftButtonColorAnimateCorutine");
            _giftButtonBgImage.color = Color.white;
        }
    }

    /// <summary>
    /// Formats whole seconds as zero-padded hours, minutes and seconds. Example: 3725 gives 1 hour,
    /// 125 left, 2 minutes, 5 seconds, so "01:02:05". Negative input shows as zero.
    /// </summary>
    void UpdateGiftTimer(int time)
    {
        _timeToGiftInt = time < 0 ? 0 : time;

        int remaining = _timeToGiftInt;
        int hours = remaining / 3600;

        remaining %= 3600;
        int minuts = remaining / 60;

        remaining %= 60;
        int seconds = remaining;

        _giftButtonTimeText.text = (hours < 10 ? "0" : "") + hours + ":"
                                                            + (minuts < 10 ? "0" : "") + minuts + ":"
                                                            + (seconds < 10 ? "0" : "") + seconds;
    }

    void GiftReady()
    {
        _giftReady = true;
        OnGiftReady?.Invoke();
        UpdateGift();
    }

    /// <summary>
    /// Opens the chest popup either on the claim view or on the timer view with the seconds last
    /// shown, which can offer only the video reward.
    /// </summary>
    public void GiftButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();
        _chestNodeController.gameObject.SetActive(true);
        if (_giftReady)
        {
            _chestNodeController.SwitchToGiftAvailable();
        }
        else
        {
            _chestNodeController.SwitchToGiftOnTimerAndOnlyVideo(_timeToGiftInt);
        }
    }

    /// <summary>
    /// Adds the coins to the persisted total first, then counts the label up after one second while
    /// coins fly from the gift button or the screen center.
    /// </summary>
    public void GetCoinsFromGift(int ammount, bool fromCenter = false)
    {
        int from = _sp.TotalCoins;
        _sp.TotalCoins += ammount;
        StartCoroutine(TextLabelUpdate(allCoinsText, from, _sp.TotalCoins, 1.0f));
        if (!fromCenter)
        {
            MakeFlyingCoins(_giftButtonReadyNode.transform.position);
        }
        else
        {
            MakeFlyingCoins(_screenCenter.position);
        }
    }

    /// <summary>
    /// Flashes the gift background between yellow and white once a second until UpdateGift stops it
    /// by name.
    /// </summary>
    IEnumerator GiftButtonColorAnimateCorutine()
    {
        while (true)
        {
            _giftButtonBgImage.color = Color.yellow;
            yield return new WaitForSeconds(1);
            _giftButtonBgImage.color = Color.white;
            yield return new WaitForSeconds(1);
        }
    }

    #endregion

    #region Settings

    public void OpenSettings()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();
        _settingsPopupNode.SetActive(true);
        UpdateSettings();
    }

    public void CloseSettings()
    {
        _settingsPopupNode.SetActive(false);
    }

    public void SoundPressed()
    {
        _sp.SoundEnabled = !_sp.SoundEnabled;
        UpdateSettings();
    }

    /// <summary>
    /// Music is started or stopped at once after the persisted flag flips; the sound and haptics
    /// toggles only update their icons.
    /// </summary>
    public void MusicPressed()
    {
        _sp.MusicEnabled = !_sp.MusicEnabled;
        UpdateSettings();
        if (!_sp.MusicEnabled)
        {
            Toolbox.Instance.soundManager.StopMusic();
        }
        else
        {
            Toolbox.Instance.soundManager.PlayMusic();
        }
    }

    public void NotifPressed()
    {
        _sp.NotificationsEnabledByUser = !_sp.NotificationsEnabledByUser;
        UpdateSettings();
    }

    public void TapticPressed()
    {
        _sp.TapticEnabled = !_sp.TapticEnabled;
        UpdateSettings();
    }

    /// <summary>
    /// settingsIcons holds on/off pairs: even indexes are the enabled sprites and odd ones the
    /// disabled, for sound, music, notifications and haptics, so it needs eight entries.
    /// </summary>
    void UpdateSettings()
    {
        soundIcon.sprite = _sp.SoundEnabled ? settingsIcons[0] : settingsIcons[1];
        musicIcon.sprite = _sp.MusicEnabled ? settingsIcons[2] : settingsIcons[3];
        notifIcon.sprite = _sp.NotificationsEnabledByUser ? settingsIcons[4] : settingsIcons[5];
        tapticIcon.sprite = _sp.TapticEnabled ? settingsIcons[6] : settingsIcons[7];
    }

    #endregion

    #region SkinsShop

    public void SetupSkins()
    {
        mainSkinImg.sprite = _sp.chars[_sp.CurrentCharIndex].shopSprite;
    }

    /// <summary>
    /// If the badge was lit because of coins, opening the shop records that, so later coin changes
    /// no longer relight it; the flag is passed to the shop and then cleared.
    /// </summary>
    public void OpenSkins()
    {
        if (_showingKlichnikForCoins)
        {
            _sp.KlichnikShowedForCoins = true;
        }
        Toolbox.Instance.soundManager.PlayPopupSound();
        _skinsShopNode.SetActive(true);
        _skinsShopController.UpdateShopUnits(_showingKlichnikForCoins);
        _showingKlichnikForCoins = false;
    }

    public void CloseSkins()
    {
        _skinsShopNode.SetActive(false);
    }

    /// <summary>
    /// Badge rules: a pending character unlock always turns it on; once the coin-based badge has
    /// been seen it only matters while an unlock is pending; otherwise the badge shows when coins
    /// can buy some character.
    /// </summary>
    public void UpdateSkinsNotif()
    {
        if (_sp.MustShowKlichnikForChar)
        {
            skinNotifNode.SetActive(true);
        }

        if (_sp.KlichnikShowedForCoins && !_sp.MustShowKlichnikForChar)
        {
            skinNotifNode.SetActive(false);
            return;
        }

        if (!_sp.KlichnikShowedForCoins)
        {
            bool canBuy = CanBuyCharsForCoins(_sp.TotalCoins);
            if (!_sp.MustShowKlichnikForChar)
            {
                skinNotifNode.SetActive(canBuy);
            }

            _showingKlichnikForCoins = canBuy;
        }
    }

    /// <summary>
    /// Skips index 0 and returns true at the first character that is sold for coins, not yet owned,
    /// not open from the start, and priced at or below the given coins. Example: with 500 coins, a
    /// low-tier price of 400 qualifies.
    /// </summary>
    bool CanBuyCharsForCoins(int coinsNumber)
    {
        bool result = false;
        for (int i = 1; i < _sp.chars.Length; i++)
        {
            int coinsNeded = _sp.chars[i].priceTier == StatePersister.PriceTier.LowPrice
                ? _sp.LowPriceTier
                : _sp.HighPriceTier;
            if (coinsNumber >= coinsNeded
                && !_sp.IfCharOpened(_sp.chars[i].name)
                && _sp.chars[i].howToGet == StatePersister.HowToGet.ForCoins
                && !_sp.chars[i].openedFromStart)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    #endregion

    #region phone connecting

    void OnNeedToHideScreen()
    {
        _connectingNode.SetActive(true);
    }

    void OnNeedToShowScreen()
    {
        _connectingNode.SetActive(false);
    }

    void CloseAllWindows()
    {
        _settingsPopupNode.SetActive(false);
        _skinsShopNode.SetActive(false);
        _inAppShopNode.SetActive(false);
    }

    #endregion

    #region gs

    /// <summary>
    /// The leaderboard opens only for an authenticated player, with the banner stopped first.
    /// </summary>
    public void OpenGC()
    {
        GameCenterManager gcManager = Toolbox.Instance.gameCenterManager;
        if (gcManager.IsAuthenticated)
        {
            _mainGameManager.StopBanner();
            gcManager.ShowLeaderboard();
        }
    }

    #endregion

    #region Animators

    /// <summary>
    /// Creates a copy of the character image that rises 200 units in 0.5 s, then shrinks and flies
    /// to the skins button; on arrival the button kills its tweens and scales back to 1 from 1.1.
    /// </summary>
    public void MakeFlyingChar(Vector3 pos, int charIndex)
    {
        GameObject newCharImage = Instantiate(_flyingCharPrefab);
        newCharImage.transform.parent = transform;

        newCharImage.GetComponent<Image>().overrideSprite = _sp.chars[charIndex].bigShopSprite;

        newCharImage.transform.position = pos;

        Vector3 endScale = new Vector3(1.1f, 1.1f, 1.1f);

        Vector3 dist = Vector3.zero;
        dist.y += 200;

        newCharImage.transform.DOBlendableMoveBy(dist, 0.5f)
            .SetEase(Ease.OutCubic);

        newCharImage.transform.DOScale(0.3f, 0.9f).SetDelay(0.5f);
        newCharImage.transform.DOMove(skinBtnTr.position, 1.0f)
            .SetEase(Ease.InSine).SetDelay(0.5f)
            .OnComplete(() =>
            {
                Destroy(newCharImage);
                skinBtnTr.DOKill();
                skinBtnTr.localScale = endScale;
                skinBtnTr.DOScale(1, 0.2f);
                Toolbox.Instance.soundManager.PlayBounceSound();
            });

        newCharImage.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Launches ten coin icons from pos toward the coin counter, 0.1 s apart, and each arrival
    /// pulses the counter and plays a coin sound.
    /// </summary>
    public void MakeFlyingCoins(Vector3 pos)
    {
        Vector3 endScale = new Vector3(1.1f, 1.1f, 1.1f);

        Vector3 dist = Vector3.zero;

        for (int i = 0; i < 10; i++)
        {
            GameObject newCoins = Instantiate(_coinsIconPrefab, allCoinsImg.transform);

            newCoins.transform.position = pos;

            // The offset accumulates across iterations, so each coin's scatter builds on the
            // previous ones and the spread grows with the coin index.
            dist.x += UnityEngine.Random.Range(-50f, 50f);
            dist.y += UnityEngine.Random.Range(-50f, 50f);

            newCoins.transform.DOBlendableMoveBy(dist, 0.5f)
                .SetEase(Ease.OutSine);

            // A copy of the loop index is captured by the closure, which gives each coin its own
            // pitch; the for variable itself is shared by all closures. Pitch rises from 1.0 for
            // the first coin to 2.8 for the tenth.
            int temp = i;

            newCoins.transform.DOMove(_coinsUiCenter.transform.position, 1.0f)
                .SetEase(Ease.InSine).SetDelay(0.1f * i)
                .OnComplete(() =>
                {
                    Destroy(newCoins);
                    allCoinsImg.transform.DOKill();
                    allCoinsImg.transform.localScale = endScale;
                    allCoinsImg.transform.DOScale(1, 0.2f);

                    float pitch = 1 + 0.2f * temp;

                    Toolbox.Instance.soundManager.PlayCoinSound(pitch);
                });

            newCoins.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Expects the persisted total to be lowered already; the label counts down from total plus the
    /// amount with no start delay.
    /// </summary>
    public void SpendCoins(int ammount)
    {
        int from = _sp.TotalCoins + ammount;
        StartCoroutine(TextLabelUpdate(allCoinsText, from, _sp.TotalCoins));
    }

    /// <summary>
    /// After the delay, the label eases from `from` to `to` over one second with SmoothStep, once
    /// per frame. SmoothStep clamps its factor, so the frame that passes one second shows `to`
    /// exactly.
    /// </summary>
    private IEnumerator TextLabelUpdate(TextMeshProUGUI label, int from, int to, float delay = 0, bool withSound = false)
    {
        yield return new WaitForSeconds(delay);
        float t = 0.0f;
        float time = 1.0f;

        while (t < time)
        {
            t += Time.deltaTime;
            string oldLabel = label.text.ToString();
            // The cast truncates toward zero, so values in the middle of the count drop their
            // fraction.
            label.text = "" + (int) Mathf.SmoothStep(from, to, t / time);
            if (withSound && oldLabel != label.text)
            {
                Toolbox.Instance.soundManager.PlayCoinSound(1f);
            }

            yield return 0;
        }
    }

    #endregion

    #region Video

    /// <summary>
    /// The button stays disabled until the ad callback runs, and the daily video counter rises when
    /// the ad starts, whether or not it is watched to the end.
    /// </summary>
    public void WatchRewardAD()
    {
        if (HMSingleton<AdsManager>.Instance.IsRewardedAdAvailable())
        {
            _watchVideoButton.interactable = false;

            HMSingleton<AdsManager>.Instance.StartRewardedAd(OnVideoEnded);
            _sp.IncreaseTodayVideosCounter();
        }
        else
        {
            MyDebug.Log("CNC: No video available");
        }
    }

    private void OnVideoEnded(string id, bool videoViewed)
    {
        MyDebug.Log("UI: Video ended");
        // The button is re-enabled only if another rewarded ad is already available; coins are
        // granted only for a fully viewed video.
        _watchVideoButton.interactable = HMSingleton<AdsManager>.Instance.IsRewardedAdAvailable();
        if (videoViewed)
        {
            MyDebug.Log("UI: Video viewed");

            GetCoinsFromVideo(_sp.CoinsForVideo);
        }
    }

    /// <summary>
    /// Adds the video reward to the persisted total, counts both coin labels up after one second
    /// and re-checks the skins badge with the new total.
    /// </summary>
    void GetCoinsFromVideo(int ammount)
    {
        int from = _sp.TotalCoins;
        _sp.TotalCoins += ammount;
        MyDebug.Log("UI: Got coins");

        StartCoroutine(TextLabelUpdate(allCoinsText, from, _sp.TotalCoins, 1.0f));
        StartCoroutine(TextLabelUpdate(_coinsNumberBtnCopy, from, _sp.TotalCoins, 1.0f));

        MakeFlyingCoins(watchVideoBtnTR.position);
        UpdateSkinsNotif();
    }

    #endregion

    #region Sounds

    public void PlayBtnSound()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
    }

    public void PlayPopupSound()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();
    }

    #endregion
}
