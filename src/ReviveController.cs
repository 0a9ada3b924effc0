/*
 * Drives the revive popup through Unity Invoke timers and flags on the shared StatePersister.
 * OnEnable resets the countdown, hides the skip option for three seconds and subscribes to the
 * coin shop closing. OnDisable removes that subscription and stops the repeating timer. Every exit
 * sets canContinueAfterRevive, while reviveSuccessful tells a paid or watched revive from a skip,
 * and the successful paths also call ShowBackCounter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Offer shown after a crash: the player revives by paying coins or watching a video, or skips; a
/// circular timer counts down and declines for them when it runs out.
/// </summary>
public class ReviveController : MonoBehaviour
{
    private const float kWaitTime = 5f;
    private const float kWaitNoThanxTime = 3f;
    /// <summary>
    /// With the 5 s wait, the timer ticks 100 times before declining.
    /// </summary>
    private const float kAnimationUpdatePeriod = 0.05f;

    [SerializeField]
    private StartUIController _uiController;
    [SerializeField]
    private GameObject _videoContinueButton;
    [SerializeField]
    private GameObject _noThanxText;
    [SerializeField]
    private Button _noThanxButton;
    [SerializeField]
    private Image _circleImage;
    [SerializeField]
    private TextMeshProUGUI _coinsText;

    private float _timeLeft;
    private StatePersister _sp;
    /// <summary>
    /// Cleared while a video or the coin shop is open. The repeating timer keeps firing but skips
    /// its tick, so the countdown pauses instead of restarting.
    /// </summary>
    private bool _canAnimate = true;

    void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
    }


    void OnEnable()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();
        _uiController.OnCoinsShopClosed += OnCoinsShopClosed;
        _coinsText.text = _sp.CoinsForRevive.ToString();

        _canAnimate = true;
        NoThanxOff();
        Invoke("NoThanxOn", kWaitNoThanxTime);
        StartCircleAnimation();
    }


    void OnDisable()
    {
        _uiController.OnCoinsShopClosed -= OnCoinsShopClosed;
        CancelInvoke("UpdateCircleAnimation");
    }


    private void StartCircleAnimation()
    {
        _circleImage.fillAmount = 1.0f;
        _timeLeft = kWaitTime;
        if(IsInvoking("UpdateCircleAnimation"))
        {
            CancelInvoke("UpdateCircleAnimation");
        }
        InvokeRepeating("UpdateCircleAnimation", 0.0f, kAnimationUpdatePeriod);
    }


    private void UpdateCircleAnimation()
    {
        if(!_canAnimate)
        {
            return;
        }
        _timeLeft -= kAnimationUpdatePeriod;
        // Fill falls linearly: after 2 s the circle is 3 / 5 = 0.6 full.
        _circleImage.fillAmount = _timeLeft / kWaitTime;
        if(_timeLeft <= 0f)
        {
            // Deactivating the object here runs OnDisable, which cancels this repeating call.
            NoThanxPressed();
        }
    }


    private void NoThanxOff()
    {
        _noThanxButton.interactable = false;
        _noThanxText.SetActive(false);
    }


    private void NoThanxOn()
    {
        _noThanxButton.interactable = true;
        _noThanxText.SetActive(true);
    }


    private void OnVideoEnd(bool result)
    {
        MyDebug.Log("RC: Video ended");
        if (result)
        {
            MyDebug.Log("RC: Video viewed successfully");
            _sp.canContinueAfterRevive = true;
            _sp.reviveSuccessful = true;
            _uiController.ShowBackCounter();
            gameObject.SetActive(false);
        }
        else
        {
            // A failed video resumes the countdown where it paused.
            _canAnimate = true;
        }
    }


    private void OnCoinsShopClosed()
    {
        // The balance is checked again because the shop may close without a purchase. If the
        // player is still short, the countdown resumes.
        if(_sp.TotalCoins >= _sp.CoinsForRevive)
        {
            SpendCoinsToReviveAndClose();
        }
        else
        {
            _canAnimate = true;
        }
    }


    private void SpendCoinsToReviveAndClose()
    {
        // Both callers check the balance first, so the total cannot drop below zero here.
        _sp.TotalCoins -= _sp.CoinsForRevive;
        _sp.canContinueAfterRevive = true;
        _sp.reviveSuccessful = true;
        _uiController.ShowBackCounter();
        gameObject.SetActive(false);
    }


    public void ContinueVideoPressed()
    {
        _canAnimate = false;
        Toolbox.Instance.soundManager.PlayButtonSound();
        ELBELIA.AdsManager.Instance.StartRewardedAd((placement, viewed) => OnVideoEnd(viewed));
    }


    public void ContinueCoinsPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        if (_sp.TotalCoins >= _sp.CoinsForRevive)
        {
            SpendCoinsToReviveAndClose();
        }
        else
        {
            _canAnimate = false;
            // The shop's close event, subscribed in OnEnable, brings control back to
            // OnCoinsShopClosed.
            _uiController.OpenCoins();
        }
    }


    public void NoThanxPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        gameObject.SetActive(false);
        _sp.canContinueAfterRevive = true;
        _sp.reviveSuccessful = false;
    }
}
