/*
 * Shows a subscription offer popup and pauses a running game while it is open. On enable it marks
 * diamondShowing, cancels the banner, subscribes to the static purchase events, lays out one or
 * three buttons and fills their price texts. OnDisable undoes each of these: it unsubscribes,
 * shows the banner again unless ads are removed or a subscription is active, and resumes the game
 * only if this popup paused it. A buy button disables all buttons until the purchase succeeds,
 * which closes the popup, or fails, which re-enables them.
 */
using ELBELIA;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DiamondMembershipController : MonoBehaviour
{
    [SerializeField] private GameObject _closeButton;

    [SerializeField] private GameObject _weekButton;
    [SerializeField] private GameObject _monthButton;
    [SerializeField] private GameObject _yearButton;

    [SerializeField] private TextMeshProUGUI _weekButtonText;
    [SerializeField] private TextMeshProUGUI _weekButtonSubText;
    [SerializeField] private TextMeshProUGUI _monthButtonText;
    [SerializeField] private TextMeshProUGUI _yearButtonText;
    [SerializeField] private TextMeshProUGUI _coinsBonusText;

    [Space] [SerializeField] private RectTransform _privacyTextRT;
    [SerializeField] private RectTransform _bonusConatainerRT;
    [SerializeField] private RectTransform _buttonsContainer;

    public bool oneButtonMode;

    private StatePersister _sp;
    private InAppManager _inAppManager;

    /// <summary>
    /// Lets OnDisable resume only a game this popup paused, and leave a game paused elsewhere
    /// untouched.
    /// </summary>
    bool _gameWasRunnigWhenOpenThis;

    private void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
        _inAppManager = Toolbox.Instance.inAppManager;
    }

    private void OnEnable()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();

        _sp.diamondShowing = true;

        // This is cleared only before the first start, but OnDisable sets it true in every case.
        if (!_sp.WasFirstStart)
        {
            _sp.canContinueStartFirstStart = false;
        }
        
        AdsManager.Instance.CancelBanner();
        
        // These events are static, so they must be removed in OnDisable or the disabled popup
        // would stay referenced and keep handling purchases.
        InAppManager.OnBoughtSubscr += InAppManagerOnBoughtSubscr;
        InAppManager.OnPurchaseFailedAction += EnableButtons;

        _closeButton.SetActive(true);
        _monthButton.SetActive(!oneButtonMode);
        _yearButton.SetActive(!oneButtonMode);
        // The trial subtext is hidden once the trial has been used.
        _weekButtonSubText.gameObject.SetActive(!_sp.TrialSubscriptionUsed);

        UpdateOffset();
        UpdateButtonsTexts();

        if (_sp.gameState == Constants.GameState.GameRunning)
        {
            _gameWasRunnigWhenOpenThis = true;
            _sp.gameState = Constants.GameState.GamePaused;
        }
    }

    private void OnDisable()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();

        _sp.canContinueStartFirstStart = true;
        _sp.diamondShowing = false;

        InAppManager.OnBoughtSubscr -= InAppManagerOnBoughtSubscr;
        InAppManager.OnPurchaseFailedAction -= EnableButtons;

        if (!Toolbox.Instance.statePersister.NoAdsPurchased && !Toolbox.Instance.statePersister.SubscriptionActive)
            AdsManager.Instance.ShowBanner();

        if (_gameWasRunnigWhenOpenThis)
        {
            _gameWasRunnigWhenOpenThis = false;
            _sp.gameState = Constants.GameState.GameRunning;
        }
    }

    private void UpdateOffset()
    {
        // In one-button mode the bonus block moves to y -116 and the privacy text to 268. Setting
        // both buttons-container offsets to the same y of 100 moves the container without resizing
        // it. Three-button mode resets all of these to 0.
        if (oneButtonMode)
        {
            _bonusConatainerRT.anchoredPosition = new Vector2(_bonusConatainerRT.anchoredPosition.x, -116f);
            _privacyTextRT.anchoredPosition = new Vector2(_privacyTextRT.anchoredPosition.x, 268f);

            _buttonsContainer.offsetMax = new Vector2(0f, 100f);
            _buttonsContainer.offsetMin = new Vector2(0f, 100f);
        }
        else
        {
            _bonusConatainerRT.anchoredPosition = new Vector2(_bonusConatainerRT.anchoredPosition.x, 0f);
            _privacyTextRT.anchoredPosition = new Vector2(_privacyTextRT.anchoredPosition.x, 0f);

            _buttonsContainer.offsetMax = new Vector2(0f, 0f);
            _buttonsContainer.offsetMin = new Vector2(0f, 0f);
        }
    }

    private void UpdateButtonsTexts()
    {
        _coinsBonusText.text = "+" + _sp.SubscriptionCoins;

        // Prices are whatever strings InAppManager returns and are concatenated unchanged.
        string weekPriceInApp = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.Week);
        string monthPriceInApp = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.Month);
        string yearPriceInApp = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.Year);

        _weekButtonSubText.text = "3 Days free trial, then " + weekPriceInApp + " per week";
        _monthButtonText.text = "1 MONTH \\ " + monthPriceInApp;
        _yearButtonText.text = "1 YEAR \\ " + yearPriceInApp;
    }

    public void OnLinkSelection(string linkId, string linkText, int linkIndex)
    {
        // Any other link id does nothing.
        switch (linkId)
        {
            case "autosub":
                Application.OpenURL(_sp.SubscrURL);
                break;
            case "policy":
                Application.OpenURL(_sp.PrivacyURL);
                break;
            case "terms":
                Application.OpenURL(_sp.TermsURL);
                break;
        }
    }

    #region ButtonsCallbacks

    private void InAppManagerOnBoughtSubscr(InAppManager.SubscriptionType type)
    {
        // Every subscription type closes the popup in the same way as the close button.
        CloseButtonPressed();
    }

    public void CloseButtonPressed()
    {
        // Closing also sets StartSubsPopupShowd and canContinueStart, and re-enables the buttons
        // so the next opening starts interactable.
        _sp.StartSubsPopupShowd = true;
        _sp.canContinueStart = true;

        Toolbox.Instance.soundManager.PlayButtonSound();
        EnableButtons();

        gameObject.SetActive(false);
    }

    private void EnableButtons()
    {
        _weekButton.GetComponent<Button>().interactable = true;
        _monthButton.GetComponent<Button>().interactable = true;
        _yearButton.GetComponent<Button>().interactable = true;
        _closeButton.GetComponent<Button>().interactable = true;
    }

    public void BuyWeeekPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();

        // Offline, the press only plays the sound and the buttons stay enabled; online, all four
        // buttons lock so a pending purchase cannot be started twice.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _weekButton.GetComponent<Button>().interactable = false;
            _monthButton.GetComponent<Button>().interactable = false;
            _yearButton.GetComponent<Button>().interactable = false;
            _closeButton.GetComponent<Button>().interactable = false;

            _inAppManager.BuySubscr(InAppManager.SubscriptionType.Week);
        }
    }

    public void BuyMonthPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _weekButton.GetComponent<Button>().interactable = false;
            _monthButton.GetComponent<Button>().interactable = false;
            _yearButton.GetComponent<Button>().interactable = false;
            _closeButton.GetComponent<Button>().interactable = false;
            
            _inAppManager.BuySubscr(InAppManager.SubscriptionType.Month);
        }
    }

    public void BuyYearPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _weekButton.GetComponent<Button>().interactable = false;
            _monthButton.GetComponent<Button>().interactable = false;
            _yearButton.GetComponent<Button>().interactable = false;
            _closeButton.GetComponent<Button>().interactable = false;

            _inAppManager.BuySubscr(InAppManager.SubscriptionType.Year);
        }
    }

    #endregion
}
