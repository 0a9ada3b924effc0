/*
 * Runs a chest reward popup whose layout switches between a post-game offer, a countdown with an
 * optional rewarded video, a ready chest and the revealed gift. Each SwitchTo method calls
 * SwitchOffAll first and then enables only its own elements. Whether the video icon is visible
 * later decides if Continue starts a rewarded ad or opens the chest directly. Opening fires the
 * animator's "Boom" trigger. SwitchToShowGift draws a random gift, either coins or a closed
 * character, which ClaimButtonPressed grants through the state persister and UI controller. Timer
 * and gift-ready events are subscribed only while the popup is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELBELIA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestNodeController : MonoBehaviour
{
    [SerializeField] private StartUIController _uiController;


    [Header("Objects")] [SerializeField] private GameObject _chestImage;

    [SerializeField] private GameObject _coinsBlock;
    [SerializeField] private TextMeshProUGUI _coinsNumber;
    [SerializeField] private Image _charIconImage;
    [SerializeField] private ParticleSystem _boomParticle;

    [Space] [SerializeField] private GameObject _continueButton;
    [SerializeField] private GameObject _claimButton;
    [SerializeField] private GameObject _closeButton;
    [SerializeField] private GameObject _noVideoButton;
    [SerializeField] private GameObject _panelSmall;
    [SerializeField] private GameObject _panelBig;

    [SerializeField] private GameObject _timerObject;
    [SerializeField] private TextMeshProUGUI _timerText;

    [SerializeField] private GameObject _videoIcon;
    [SerializeField] private Animator _anim;

    [SerializeField] private Button _bgCloseButton;

    /// <summary>
    /// A positive value is a coin amount; any other value means a character gift, whose index is
    /// stored in _currentCharGiftIndex.
    /// </summary>
    private int _currentGift;
    private int _currentCharGiftIndex;
    private StatePersister _sp;

    [Header("Options")] [SerializeField] private float _timeToDelayCloseButton = 2f;
    /// <summary>
    /// These are the Continue button's anchored y values without and with the timer; SwitchOffAll
    /// restores the no-timer value so every layout starts from it.
    /// </summary>
    [SerializeField] private float _continueButtonOffsetWoTimer = -408f;
    [SerializeField] private float _continueButtonOffsetWTimer = -454f;

    private void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
    }

    private void OnEnable()
    {
        // These are paired with the removals in OnDisable, so a hidden popup gets no timer or
        // ready callbacks.
        _uiController.OnGiftReady += OnGiftReady;
        _uiController.OnGiftTimerUpdate += OnTimerUpdate;

        // ContinueButtonPressed disables this button while an ad runs; reopening the popup makes
        // it pressable again.
        _continueButton.GetComponent<Button>().interactable = true;
    }

    private void OnDisable()
    {
        _uiController.OnGiftReady -= OnGiftReady;
        _uiController.OnGiftTimerUpdate -= OnTimerUpdate;
    }

    public void OnTimerUpdate(int time)
    {
        SetTimerTo(time);
    }

    public void OnGiftReady()
    {
        SwitchToGiftAvailable();
    }

    private void OnVideoEnded(string id, bool videoViewed)
    {
        MyDebug.Log("Chest: Video ended");

        // Only a fully viewed ad counts toward today's videos and opens the chest; otherwise
        // Continue is re-enabled so the user can try again.
        if (videoViewed)
        {
            MyDebug.Log("Chest: Video viewed");
            _sp.IncreaseTodayVideosCounter();
            ShowGift();
        }
        else
        {
            MyDebug.Log("Chest: Video not viewed");
            _continueButton.GetComponent<Button>().interactable = true;
        }
    }

    private void ShowGift()
    {
        _anim.SetTrigger("Boom");

        Toolbox.Instance.soundManager.PlayChestSound();
    }

    private void SwitchOffAll()
    {
        _closeButton.SetActive(false);
        _videoIcon.SetActive(false);
        _continueButton.SetActive(false);
        _claimButton.SetActive(false);
        _panelBig.SetActive(false);
        _panelSmall.SetActive(false);
        _chestImage.SetActive(false);
        _coinsBlock.SetActive(false);
        _charIconImage.gameObject.SetActive(false);
        _timerObject.SetActive(false);
        _noVideoButton.SetActive(false);

        // anchoredPosition is a Vector2 struct, so it is copied, its y is edited, and it is
        // written back.
        Vector2 rtOffsetMax = _continueButton.GetComponent<RectTransform>().anchoredPosition;
        rtOffsetMax.y = _continueButtonOffsetWoTimer;
        _continueButton.GetComponent<RectTransform>().anchoredPosition = rtOffsetMax;
    }

    private void SetTimerTo(int time)
    {
        int timeCopy;
        // Negative times display as 00:00:00.
        timeCopy = time < 0 ? 0 : time;

        // Example: 3725 s gives hours 1, remainder 125, then minutes 2 and seconds 5, shown as
        // "01:02:05"; 100 hours or more print three hour digits.
        int hours = timeCopy / (60 * 60);
        timeCopy %= (60 * 60);
        int minutes = timeCopy / 60;
        timeCopy %= 60;
        int seconds = timeCopy;

        _timerText.text = (hours >= 10 ? string.Empty : "0") + hours +
                          ":" + (minutes >= 10 ? string.Empty : "0") + minutes + ":" +
                          (seconds >= 10 ? string.Empty : "0") + seconds;
    }

    #region ButtonsCallbaks

    public void ContinueButtonPressed()
    {
        // The video icon marks the layouts where opening the chest requires an ad; with no ad
        // available the press only logs.
        if (_videoIcon.activeSelf)
        {
            if (AdsManager.Instance.IsRewardedAdAvailable(null))
            {
                // Disabled before the ad starts so repeated taps cannot start a second ad;
                // OnVideoEnded or OnEnable re-enables it.
                _continueButton.GetComponent<Button>().interactable = false;

                MyDebug.Log("Chest: Starting video");

                AdsManager.Instance.StartRewardedAd(OnVideoEnded);
            }
            else
            {
                MyDebug.Log("Chest: No video available");
            }
        }
        else
        {
            ShowGift();
        }
    }

    public void ClaimButtonPressed()
    {
        if (_currentGift > 0)
        {
            MyDebug.Log("Chest: Coins from gift " + _currentGift);

            // The second argument is the inverse of canContinueShowEndGameScreen.
            if (_sp.canContinueShowEndGameScreen)
                _uiController.GetCoinsFromGift(_currentGift, false);
            else
                _uiController.GetCoinsFromGift(_currentGift, true);
        }
        else
        {
            MyDebug.Log("Chest: Char from gift " + _sp.chars[_currentCharGiftIndex].name);

            // A character gift unlocks the character by name, animates it flying from the chest,
            // and sets MustShowKlichnikForChar.
            _sp.OpenChar(_sp.chars[_currentCharGiftIndex].name);
            _uiController.MakeFlyingChar(_chestImage.transform.position, _currentCharGiftIndex);

            _sp.MustShowKlichnikForChar = true;
        }

        // Both gift kinds end here; closing sets canContinueShowEndGameScreen and makes the
        // background close button interactable again.
        _uiController.GiftClaimed(true);
        _boomParticle.gameObject.SetActive(false);

        CloseChestNodeButtonPressed();
    }

    public void CloseChestNodeButtonPressed()
    {
        _sp.canContinueShowEndGameScreen = true;
        _bgCloseButton.interactable = true;
        _boomParticle.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    #endregion

    #region Switchings

    public void SwitchToContinueAfterGame()
    {
        // The background close is blocked, then both it and the close button become available
        // after _timeToDelayCloseButton seconds (2 by default) through a DOTween delayed call.
        _bgCloseButton.interactable = false;

        MyDebug.Log("Chest: At the level end");
        SwitchOffAll();
        DOVirtual.DelayedCall(_timeToDelayCloseButton, () =>
        {
            _bgCloseButton.interactable = true;
            _closeButton.SetActive(true);
        });
        _chestImage.SetActive(true);
        _continueButton.SetActive(true);
        _panelSmall.SetActive(true);
        _videoIcon.SetActive(true);
    }

    public void SwitchToGiftOnTimerAndOnlyVideo(int time)
    {
        MyDebug.Log("Chest: Gift with timer and video");

        SwitchOffAll();

        _closeButton.SetActive(true);
        _chestImage.SetActive(true);

        // Continue appears only when an ad is ready and today's video limit allows it; otherwise
        // the no-video button is shown instead.
        if (AdsManager.Instance.IsRewardedAdAvailable(null) && _sp.CanShowVideoToday())
            _continueButton.SetActive(true);
        else
            _noVideoButton.SetActive(true);

        _videoIcon.SetActive(true);

        _timerObject.SetActive(true);
        _panelBig.SetActive(true);

        Vector2 rtOffsetMax = _continueButton.GetComponent<RectTransform>().anchoredPosition;
        rtOffsetMax.y = _continueButtonOffsetWTimer;
        _continueButton.GetComponent<RectTransform>().anchoredPosition = rtOffsetMax;

        SetTimerTo(time);
    }

    public void SwitchToGiftAvailable()
    {
        MyDebug.Log("Chest: Gift available");

        SwitchOffAll();

        _closeButton.SetActive(true);
        _chestImage.SetActive(true);
        _continueButton.SetActive(true);
        _panelSmall.SetActive(true);
    }

    public void SwitchToShowGift()
    {
        SwitchOffAll();

        _claimButton.SetActive(true);
        _panelBig.SetActive(true);

        // Stays disabled while the gift is shown; only CloseChestNodeButtonPressed re-enables it.
        _bgCloseButton.interactable = false;

        int start = 0;
        List<int> charIndexes = _sp.GetChestClosedCharIndexes();

        // The character branch below draws from charIndexes, which must then be non-empty; with no
        // closed characters, index 0 of GiftValues is excluded from the draw.
        if (charIndexes.Count == 0)
        {
            start = 1;
        }

        // The integer Range excludes its upper bound, so the index runs from start to
        // GiftValues.Length - 1.
        int randomValue = UnityEngine.Random.Range(start, Toolbox.Instance.statePersister.GiftValues.Length);

        _currentGift = _sp.GiftValues[randomValue];

        if (_currentGift > 0)
        {
            _coinsNumber.text = _currentGift.ToString();
            _coinsBlock.SetActive(true);

            _boomParticle.gameObject.SetActive(true);
        }
        else
        {
            int charIndex = charIndexes[UnityEngine.Random.Range(0, charIndexes.Count)];

            _charIconImage.overrideSprite = _sp.chars[charIndex].bigShopSprite;
            _currentCharGiftIndex = charIndex;
            _charIconImage.gameObject.SetActive(true);
        }
    }

    #endregion
}
