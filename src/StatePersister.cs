/*
 * Keeps the player's state in SecurePlayerPrefs, exposes remotely tunable settings read from Unity
 * RemoteSettings with built-in fallbacks, and drives character unlocking, daily video limits and
 * local notifications. Awake registers the instance in Toolbox and keeps it across scene loads.
 * Start then initializes the ads and time managers, opens default characters, signs in through the
 * game center manager when enabled, and counts the session. Persisted properties read through
 * HasKey with a per-property default. Only some setters flush to disk, so values written by the
 * others stay pending until SaveSettings or the SessionCounter setter runs. Characters are
 * identified in storage by their name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HM;
using ELBELIA;
using SecPlayerPrefs;
public class StatePersister : MonoBehaviour {
    // ----------------------------
    //
    // Public Members

    public StartUIController uiController;
    /// <summary>
    /// These HideInInspector fields are runtime flags that other components read and set through
    /// this instance; nothing in this class writes them to SecurePlayerPrefs.
    /// </summary>
    [HideInInspector]
    public int sessionInDay;
    [HideInInspector]
    public int currentCharType;

  [HideInInspector]
  public bool diamondShowing;

    
    [HideInInspector]
    public bool firstStartDontShowUI;
    

    [Header("BG")]
    public Color[] waterColors;
    public Color[] waveColors;

    [Header("Chars")]
    public CharInfo[] chars;
    public enum HowToGet { ForCoins, ForVideo, FromChest, Subscription }
    public enum CharAbility { None, DoubleCoins, RandomChar }
    public enum PriceTier { HighPrice, LowPrice }
    [Serializable]
    public class CharInfo {
        /// <summary>
        /// Used verbatim as the key of the opened flag, and with the suffixes Videos and Tapped as
        /// the keys of the remaining-video count and the chest tap flag; names must be unique and
        /// must differ from the keys in the Consts region, or entries would share storage.
        /// </summary>
        public string name;
        public CharAbility ability;
        public InAudioNode soundNode;
        /// <summary>
        /// Applied by OpenDefaultOpenedChars only when no entry for the name exists yet.
        /// </summary>
        public bool openedFromStart;
        /// <summary>
        /// Subscription characters count as opened while SubscriptionActive is true, without any
        /// stored flag; FromChest characters feed GetChestClosedCharIndexes.
        /// </summary>
        public HowToGet howToGet;
        public PriceTier priceTier;
        public Sprite shopSprite;
        public Sprite bigShopSprite;
    }


    [HideInInspector]
    public bool canContinueAfterRevive;
    [HideInInspector]
    public bool reviveSuccessful;

    private static Action<bool,string> hw;


    public Constants.GameState gameState = Constants.GameState.GameStartScreen;
    [HideInInspector]
    public bool canContinueShowEndGameScreen = true;

    [HideInInspector]
    public bool canContinueStart = true;

    [HideInInspector]
    public bool canContinueStartFirstStart = true;

    [Header("Service inits")]
    public bool initGameCenterAtStart = true;

    private float _timeFromBGEnter = -1f;
  // ----------------------------
  // PlayerPrefs Members


    public bool StartSubsPopupShowd
    {
        // Each persisted property reads the same way: a missing key yields a fixed default,
        // otherwise the stored value is returned. The default is false unless noted, true for
        // sound, music, notifications and FirstStart, and 0 for counters.
        get
        {
            if (SecurePlayerPrefs.HasKey(kStartPopupShowdPrefsKey))
                return SecurePlayerPrefs.GetBool(kStartPopupShowdPrefsKey);
            else
                return false;
        }
        set
        {
            // This setter does not call SaveSettings, so the value reaches disk only with the next
            // flush from another setter, from SaveSettings or from SessionCounter.
            SecurePlayerPrefs.SetBool(kStartPopupShowdPrefsKey, value);
        }
    }

    
    public bool SoundEnabled
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kSoundEnabledPrefsKey))
                return SecurePlayerPrefs.GetBool(kSoundEnabledPrefsKey);
            else
                return true;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kSoundEnabledPrefsKey, value);
        }
    }

    public bool MusicEnabled
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kMusicEnabledPrefsKey))
                return SecurePlayerPrefs.GetBool(kMusicEnabledPrefsKey);
            else
                return true;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kMusicEnabledPrefsKey, value);
        }
    }

    public int TotalCoins
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kTotalScorePrefsKey))
                return SecurePlayerPrefs.GetInt(kTotalScorePrefsKey);
            else
                return 0;
        }
        set
        {
            SecurePlayerPrefs.SetInt(kTotalScorePrefsKey, value);
        }
    }

    public int BestScore
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kBestScorePrefsKey))
                return SecurePlayerPrefs.GetInt(kBestScorePrefsKey);
            else
                return 0;
        }
        set
        {
            // Every assignment reports the value to the leaderboard and flushes, even when it
            // equals the stored best.
            SecurePlayerPrefs.SetInt(kBestScorePrefsKey, value);
            ReportScoreToLeaderboard(value);
            SaveSettings();
        }
    }

    public int CurrentCharIndex
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kCurrentCharIndexPrefsKey))
                return SecurePlayerPrefs.GetInt(kCurrentCharIndexPrefsKey);
            else
                return 0;
        }
        set
        {
            SecurePlayerPrefs.SetInt(kCurrentCharIndexPrefsKey, value);
            SaveSettings();
        }
    }

    public bool DoubleCoinsEnabled
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kDoubleCoinsPrefsKey))
                return SecurePlayerPrefs.GetBool(kDoubleCoinsPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kDoubleCoinsPrefsKey, value);
            SaveSettings();
        }
    }

    public bool NotificationsEnabledByUser
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kNotificationsEnabledPrefsKey))
                return SecurePlayerPrefs.GetBool(kNotificationsEnabledPrefsKey);
            else
                return true;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kNotificationsEnabledPrefsKey, value);
            SaveSettings();
        }
    }

    public bool AllCharsUnlocked
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kAllCharsUnlockedPrefsKey))
                return SecurePlayerPrefs.GetBool(kAllCharsUnlockedPrefsKey);
            else
                return false;
        }
        set
        {
            // True also opens every character; false only stores the flag and leaves characters
            // that are already opened as they are. Start assigns the stored value back to itself
            // to replay this.
            SecurePlayerPrefs.SetBool(kAllCharsUnlockedPrefsKey, value);
            if (value)
                OpenAllChars();
            SaveSettings();
        }
    }

    public bool NoAdsPurchased
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kNoAdsPurchasedPrefsKey))
                return SecurePlayerPrefs.GetBool(kNoAdsPurchasedPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kNoAdsPurchasedPrefsKey, value);
            SaveSettings();
        }
    }

    public bool NotificationsAsked
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kNotificationsAskedPrefsKey))
                return SecurePlayerPrefs.GetBool(kNotificationsAskedPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kNotificationsAskedPrefsKey, value);
        }
    }
    public bool TapticEnabled
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kVibroEnabledPrefsKey))
                return SecurePlayerPrefs.GetBool(kVibroEnabledPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kVibroEnabledPrefsKey, value);
        }
    }

    public bool KlichnikShowedForCoins
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kKlichnikShowedForCoinsPrefsKey))
                return SecurePlayerPrefs.GetBool(kKlichnikShowedForCoinsPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kKlichnikShowedForCoinsPrefsKey, value);
        }
    }

    public bool MustShowKlichnikForChar
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kMustShowKlichnikForCharPrefsKey))
                return SecurePlayerPrefs.GetBool(kMustShowKlichnikForCharPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kMustShowKlichnikForCharPrefsKey, value);
        }
    }

    public int VideosShowedToday
    {
        get
        {
            // Maintained together with LastDayVideoShowed by IncreaseTodayVideosCounter; it is
            // only meaningful for the day stored there.
            if (SecurePlayerPrefs.HasKey(kVideosShowedTodayPrefsKey))
                return SecurePlayerPrefs.GetInt(kVideosShowedTodayPrefsKey);
            else
                return 0;
        }
        set
        {
            SecurePlayerPrefs.SetInt(kVideosShowedTodayPrefsKey, value);
        }
    }

    public int LastDayVideoShowed
    {
        get
        {
            // Holds DateTime.Today.Day, a day of the month from 1 to 31, so the default 0 never
            // equals today and the first video always starts a new count.
            if (SecurePlayerPrefs.HasKey(kLastDayVideoShowedPrefsKey))
                return SecurePlayerPrefs.GetInt(kLastDayVideoShowedPrefsKey);
            else
                return 0;
        }
        set
        {
            SecurePlayerPrefs.SetInt(kLastDayVideoShowedPrefsKey, value);
        }

    }

    public bool WasFirstStart
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kWasFirstStartPrefsKey))
                return SecurePlayerPrefs.GetBool(kWasFirstStartPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kWasFirstStartPrefsKey, value);
        }
    }

  public bool FirstStart
  {
    get
    {
      // A missing key counts as a first start, which covers a fresh install and any run after
      // ClearAllSave.
      if (SecurePlayerPrefs.HasKey(kFirstStartPrefsKey))
        return SecurePlayerPrefs.GetBool(kFirstStartPrefsKey);
      else
        return true;
    }
    set
    {
      SecurePlayerPrefs.SetBool(kFirstStartPrefsKey, value);
      SaveSettings();
    }
  }

    public int DeathsCounter
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kDeathsCounterPrefsKey))
            {
                return SecurePlayerPrefs.GetInt(kDeathsCounterPrefsKey);
            }
            else
                return 0;
        }
        set
        {
            SecurePlayerPrefs.SetInt(kDeathsCounterPrefsKey, value);
        }
    }

    public bool TrialSubscriptionUsed
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kTrialSubscriptionUsedPrefsKey))
                return SecurePlayerPrefs.GetBool(kTrialSubscriptionUsedPrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kTrialSubscriptionUsedPrefsKey, value);
            SaveSettings();
        }
    }

    public bool SubscriptionActive
    {
        get
        {
            // While true, IfCharOpened reports every Subscription character as opened; clearing it
            // hides those that were opened only through this path, because that path writes no
            // per-character flag.
            if (SecurePlayerPrefs.HasKey(kSubscriptionActivePrefsKey))
                return SecurePlayerPrefs.GetBool(kSubscriptionActivePrefsKey);
            else
                return false;
        }
        set
        {
            SecurePlayerPrefs.SetBool(kSubscriptionActivePrefsKey, value);
            SaveSettings();
        }
    }

    public DateTime SubscriptionExpirationUTCTime
    {
        get
        {
            // Stored with DateTime.ToString and read back with DateTime.Parse, both using the
            // current culture; a missing key yields DateTime.MinValue, which is earlier than any
            // real expiry.
            if (SecurePlayerPrefs.HasKey(kSubscriptionExpirationTimePrefsKey))
                return DateTime.Parse(SecurePlayerPrefs.GetString(kSubscriptionExpirationTimePrefsKey));
            else
                return DateTime.MinValue;
        }
        set
        {
            SecurePlayerPrefs.SetString(kSubscriptionExpirationTimePrefsKey, value.ToString());
        }
    }

    public int SessionCounter
    {
        get
        {
            if (SecurePlayerPrefs.HasKey(kSessionCounterPrefsKey))
                return SecurePlayerPrefs.GetInt(kSessionCounterPrefsKey);
            else
                return 0;
        }
        set
        {
            // Flushes straight through SecurePlayerPrefs.Save without the SaveSettings log, which
            // also persists anything pending from the setters that do not save.
            SecurePlayerPrefs.SetInt(kSessionCounterPrefsKey, value);
            SecurePlayerPrefs.Save();
        }
    }


    // USING REMOTE CONFIGS HERE.

    public string SubscrURL
    {
        get
        {
            // Each remote setting returns the value delivered for its key, or the built-in
            // fallback passed here when the key is absent.
            return RemoteSettings.GetString("URL2", "https://www.valvirel.com/tmp/ssp/subscription.html");
        }
    }

    public string PrivacyURL
    {
        get
        {
            return RemoteSettings.GetString("PrivacyURL", "https://valvirel.com/tmp/privacy_and_terms/privacy.html");
        }

    }

    public string TermsURL
    {
        get
        {
            return RemoteSettings.GetString("TermsURL", "https://valvirel.com/tmp/privacy_and_terms/terms.html");
        }

    }


    public float ConnectTimeout
    {
        get
        {
            return RemoteSettings.GetFloat("ConnectTimeout", 8.0f);
        }
    }

    public int IAPCheckStrength
    {
        get
        {
            return RemoteSettings.GetInt("IAPCheckStrength", 1);
        }
    }

    public int[] ShopValues
    {
        get
        {
            int[] values;
            // The remote value is a JSON array string parsed with SimpleJSON; for example
            // "[100,250]" becomes a new int[] {100, 250}. Without the key, the shared Constants
            // array itself is returned, so callers that modify the result change that array.
            if (RemoteSettings.HasKey("ShopValues"))
            {
                string jsonArrayString = RemoteSettings.GetString("ShopValues");
                SimpleJSON.JSONArray jsonArray = SimpleJSON.JSON.Parse(jsonArrayString).AsArray;
                values = new int[jsonArray.Count];
                for (int i = 0; i < jsonArray.Count; i++)
                    values[i] = jsonArray[i].AsInt;
            }
            else
                values = Constants.kShopValuesDefaultValue;
            return values;
        }
    }

    public int[] GiftValues
    {
        get
        {
            int[] values;
            if (RemoteSettings.HasKey("GiftValues"))
            {
                string jsonArrayString = RemoteSettings.GetString("GiftValues");
                SimpleJSON.JSONArray jsonArray = SimpleJSON.JSON.Parse(jsonArrayString).AsArray;
                values = new int[jsonArray.Count];
                for (int i = 0; i < jsonArray.Count; i++)
                    values[i] = jsonArray[i].AsInt;
            }
            else
                values = Constants.kGiftValuesDefaultValue;

            return values;
        }
    }

    public int[] NotificationHours
    {
        get
        {
            int[] values;
            if (RemoteSettings.HasKey("NotificationHours"))
            {
                string jsonArrayString = RemoteSettings.GetString("NotificationHours");
                SimpleJSON.JSONArray jsonArray = SimpleJSON.JSON.Parse(jsonArrayString).AsArray;
                values = new int[jsonArray.Count];
                for (int i = 0; i < jsonArray.Count; i++)
                    values[i] = jsonArray[i].AsInt;
            }
            else
                values = Constants.kNotificationHoursDefaultValue;

            return values;
        }
    }

    public string ShareString
    {
        get
        {
            // The fallback contains a {0} format placeholder.
            return RemoteSettings.GetString("ShareString", "I've got {0} score in Splish Splash Pong, can you beat it? #splishsplashpong");
        }
    }

    public string ShareURL
    {
        get
        {
            // Returns an empty string when no remote value exists.
            return RemoteSettings.GetString("ShareURLAndroid", string.Empty);
        }
    }


    // -------------------------------
    // PRICE DEALER

    public int LowPriceTier
    {
        get
        {
            return RemoteSettings.GetInt("LowPriceTier", 50);
        }
    }

    public int HighPriceTier
    {
        get
        {
            return RemoteSettings.GetInt("HighPriceTier", 500);
        }
    }

    public int TimeToGift
    {
        get
        {
            return RemoteSettings.GetInt("TimeToGift", 14400);
        }
    }

    public int VideosForOpenChar
    {
        get
        {
            // Serves both as the starting count and as the upper bound for a character's remaining
            // videos in GetVideosForCharIndex.
            return RemoteSettings.GetInt("VideosForOpenChar", 20);
        }
    }

    public int CoinsForVideo
    {
        get
        {
            return RemoteSettings.GetInt("CoinsForVideo", 50);
        }
    }

    public int SessionToShowEndGameChest
    {
        get
        {
            return RemoteSettings.GetInt("SessionToShowEndGameChest", 3);
        }
    }


    public int MaxVideosPerDay
    {
        get
        {
            // This is the limit CanShowVideoToday checks against VideosShowedToday.
            return RemoteSettings.GetInt("MaxVideosPerDay", 30000);
        }
    }

    public int CoinsForRevive
    {
        get
        {
            return RemoteSettings.GetInt("CoinsForRevive", 100);
        }
    }

    public int SubscriptionCoins
    {
        get
        {
            return RemoteSettings.GetInt("SubscriptionCoins", 500);
        }
    }

    public int PeriodToShowDiamondPopup
    {
        get
        {
            return RemoteSettings.GetInt("PeriodToShowDiamondPopup", 3000);
        }
    }

    private void Awake()
    {
        // Keeps this object alive across scene loads and publishes it in the statePersister slot
        // of Toolbox.Instance.
        DontDestroyOnLoad(gameObject);
        Toolbox.Instance.statePersister = this;
    }

    private void OnEnable()
    {
        // Subscribed and unsubscribed in matching enable and disable callbacks, so the static
        // event never holds a handler for a disabled or destroyed instance.
        TimeManager.OnTimeManagerUpdated += OnTimeManagerUpdated;
    }

    private void OnDisable()
    {
        TimeManager.OnTimeManagerUpdated -= OnTimeManagerUpdated;
    }

    private void Start()
    {
        // Initializing necessary managers.
        
        AdsManager.Instance.Initialize();
        TimeManager.Instance.Initialize();


        // Runs before the AllCharsUnlocked line so that default characters exist even when the
        // unlock flag is false; both paths end in CheckForAbilities.
        OpenDefaultOpenedChars();
        // The self-assignment runs the setter: a stored true reopens every character, and either
        // way the settings are flushed.
        AllCharsUnlocked = AllCharsUnlocked; // To open all chars if needed.
        if(initGameCenterAtStart)
            InitGameService();
        // Drops the return and chest notifications scheduled during the last pause.
        ClearNotifications();

        // FirstStart is cleared and saved at once, so firstStartDontShowUI is set only during the
        // first launch's session.
        if (FirstStart)
        {
            MyDebug.LogWhite("SP: First start detected");
            firstStartDontShowUI = true;
            FirstStart = false;
        }

        // Reads, increments and writes the counter, which also flushes; the first launch ends with
        // 1.
        SessionCounter++;
    }


    // Save settings for multiple rapid set things (to not spam save func)
    public void SaveSettings()
    {
        // Flushes all pending SecurePlayerPrefs writes to disk; setters that skip this rely on a
        // later call.
        Debug.Log("SM: Saving settings");
        SecurePlayerPrefs.Save();
    }

    public void ClearAllSave()
    {
        // Removes every stored key, including character flags and counters; afterwards the getters
        // return their defaults and FirstStart reads true again.
        SecurePlayerPrefs.DeleteAll();
    }

    public int GetVideosForCharIndex(int charIndex)
    {
        string videoKeyString = chars[charIndex].name + "Videos";
        // A missing key means no video has been watched yet, which gives the full
        // VideosForOpenChar. A stored count above the current cap is clamped, so a stored 25 with
        // a cap of 20 gives 20.
        return SecurePlayerPrefs.HasKey(videoKeyString) ? Mathf.Min(SecurePlayerPrefs.GetInt(videoKeyString), VideosForOpenChar) : VideosForOpenChar;
    }

    public bool IfChestCharTapped(int charIndex)
    {
        string tappedKeyString = chars[charIndex].name + "Tapped";
        // Reads the flag that TapChestChar sets under the name plus Tapped.
        return SecurePlayerPrefs.GetBool(tappedKeyString);
    }

    public void TapChestChar(int charIndex)
    {
        string tappedKeyString = chars[charIndex].name + "Tapped";
        SecurePlayerPrefs.SetBool(tappedKeyString, true);
    }

    public int GetRandomCharNumber()
    {
        // Collects opened characters other than RandomChar ones, so the random pick never lands on
        // a random slot itself; with no such character the list is empty and indexing it throws.
        List<int> openedChars = new List<int>();
        for (int i = 0; i < chars.Length; i++)
        {
            if (IfCharOpened(chars[i].name) && chars[i].ability != CharAbility.RandomChar)
            {
                openedChars.Add(i);
            }
        }
        // Integer Random.Range excludes the maximum, so the index always falls within the list.
        return openedChars[UnityEngine.Random.Range(0, openedChars.Count)];
    }

    // returns true if char is opened.
    public bool VideoViewedForChar(int charIndex)
    {
        // Takes the clamped remaining count, stores it minus one and opens the character when that
        // reaches zero; for example, 1 left becomes 0 and the method returns true. Nothing is
        // flushed here.
        string videoKeyString = chars[charIndex].name + "Videos";
        int videoLeft = GetVideosForCharIndex(charIndex);
        SecurePlayerPrefs.SetInt(videoKeyString, videoLeft - 1);
        if (videoLeft - 1 <= 0)
        {
            OpenChar(chars[charIndex].name);

            return true;
        }
        return false;
    }

    public void IncreaseTodayVideosCounter()
    {
        // Resets the count to 1 when the stored day differs from today, so this video counts as
        // the first of the day; otherwise it adds one. Neither setter flushes.
        int todayDay = DateTime.Today.Day;

        if (LastDayVideoShowed != todayDay)
        {
            LastDayVideoShowed = todayDay;
            VideosShowedToday = 1;
        }
        else
        {
            VideosShowedToday++;
        }
    }

    public bool CanShowVideoToday()
    {
        // A new day allows a video regardless of the old count, which matches the reset in
        // IncreaseTodayVideosCounter. On the same day with the default limit of 30000, the 30000th
        // video is the last one allowed.
        int todayDay = DateTime.Today.Day;

        if (LastDayVideoShowed != todayDay)
            return true;
        else
            return VideosShowedToday < MaxVideosPerDay;
    }

    public void OpenChar(string charName)
    {
        // The character name is the key; the value is not flushed here.
        SecurePlayerPrefs.SetBool(charName, true);
    }

    public bool IfCharOpened(string charName)
    {
        // A stored true opens any character; otherwise only a Subscription entry with this name
        // counts, and only while SubscriptionActive is true.
        if (SecurePlayerPrefs.HasKey(charName) && SecurePlayerPrefs.GetBool(charName) == true)
            return true;
        if (SubscriptionActive)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i].name == charName && chars[i].howToGet == HowToGet.Subscription)
                    return true;
            }
        }
        return false;
    }

    public void OpenDefaultOpenedChars()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].openedFromStart == true)
            {
                // The HasKey check keeps any existing entry for the name instead of overwriting
                // it.
                if (!SecurePlayerPrefs.HasKey(chars[i].name))
                    OpenChar(chars[i].name);
            }
        }
        // Abilities are rechecked because an opened DoubleCoins character enables
        // DoubleCoinsEnabled.
        CheckForAbilities();
    }

    public void OpenAllChars()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            OpenChar(chars[i].name);
        }
        CheckForAbilities();
    }

    public List<int> GetChestClosedCharIndexes()
    {
        List<int> returnValue = new List<int>();
        for (int i = 0; i < chars.Length; i++)
        {
            // Returns indexes into chars of FromChest characters not yet opened; the list is empty
            // when all of them are opened.
            if (chars[i].howToGet == HowToGet.FromChest && !IfCharOpened(chars[i].name))
            {
                returnValue.Add(i);
            }
        }
        return returnValue;
    }

    public void SetReturnNotifications()
    {
        int[] notificationHours = NotificationHours;

        for (int i = 0; i < notificationHours.Length; i++)
        {
            // The difference of the two DateTime.Now calls reduces to the offset in seconds, so 24
            // hours gives about 86400. Each configured hour schedules one notification with a
            // random phrase.
            double fireTime = (DateTime.Now.AddHours(notificationHours[i]) - DateTime.Now).TotalSeconds;
            ScheduleLocalNotification(Constants.kReturnPhrases[UnityEngine.Random.Range(0, Constants.kReturnPhrases.Length)], fireTime);
        }
    }

    public void SetChestNotification(int timeLeft)
    {
        // timeLeft is passed as the delay in seconds.
        ScheduleLocalNotification(Constants.kChestPhrases[UnityEngine.Random.Range(0, Constants.kChestPhrases.Length)], timeLeft);
    }

    public void AskForNotifications()
    {
    }

    public void ClearNotifications()
    {
        // Cancels every notification scheduled through the Android notification plugin.
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    public bool NotificationEnabledInSystem()
    {
        return true;
    }

    public void ScheduleLocalNotification(string text, double timeInSeconds)
    {
        // Only the user's in-game setting gates scheduling; the notification title is
        // Application.productName.
        if (NotificationsEnabledByUser)
        {
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(timeInSeconds), Application.productName, text, Color.cyan, Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background schedules return notifications; coming back cancels all of them,
        // including any chest notification.
        if (pauseStatus)
        {
            SetReturnNotifications();
        }
        else
        {
            ClearNotifications();
        }
    }

    private void OnTimeManagerUpdated(MonoBehaviour timeManager)
    {
        // Refreshes the ad settings whenever TimeManager raises its update event.
        AdsManager.Instance.UpdateSettings();
    }

    private void CheckForAbilities()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            // Only ever sets the flag to true, and each assignment also flushes through the
            // setter.
            if (chars[i].ability == CharAbility.DoubleCoins && IfCharOpened(chars[i].name))
                DoubleCoinsEnabled = true;

        }
    }

    // ------------------------------
    // GAME CENTER 

    private void InitGameService()
    {
        // Platform init comes first, then Authenticate runs only when the user is not already
        // signed in; the callback only logs the outcome.
        Toolbox.Instance.gameCenterManager.InitPlatform();

        bool isAuthenticated = Toolbox.Instance.gameCenterManager.IsAuthenticated;
        if (!isAuthenticated)
        {
            Toolbox.Instance.gameCenterManager.Authenticate((bool success, string error) =>
            {
                if (success)
                {
                    MyDebug.Log("GC: Sign-In Successfully");
                    MyDebug.Log("GC: Local User Details : " + Toolbox.Instance.gameCenterManager.Username);
                }
                else
                {
                    MyDebug.Log("GC: Sign-In Failed with error " + error);
                }
            });
        }
    }

    private void ReportScoreToLeaderboard(int scoreToReport)
    {
        // Reports to the fixed SCORE_LEADERBOARD ID; called from the BestScore setter.
        Toolbox.Instance.gameCenterManager.ReportScore(
                  "SCORE_LEADERBOARD",
                  scoreToReport);
    }
    #region Consts

    /// <summary>
    /// These strings are the storage keys; changing one orphans the values already saved under it.
    /// </summary>
    private const string kSoundEnabledPrefsKey = "SoundEnabled";
    private const string kMusicEnabledPrefsKey = "MusicEnabled";

    private const string kTotalScorePrefsKey = "TotalScore";

    private const string kBestScorePrefsKey = "BestScore";


    private const string kCurrentCharIndexPrefsKey = "CurrentCharIndex";

    /// <summary>
    /// This stored key differs from the DoubleCoinsEnabled property name, and existing saves depend
    /// on this exact string.
    /// </summary>
    private const string kDoubleCoinsPrefsKey = "DoubleLettersEnabled";

    private const string kAllCharsUnlockedPrefsKey = "AllCharsUnlocked";

    private const string kNotificationsEnabledPrefsKey = "NotificationsEnabled";

    public const string kCoinsLeaderboardID = "COINS_LEADERBOARD";

    private const string kNoAdsPurchasedPrefsKey = "NoAdsPurchased";

    private const string kVibroEnabledPrefsKey = "VibroEnabled";

    private const string kNotificationsAskedPrefsKey = "NotificationsAsked";

    private const string kKlichnikShowedForCoinsPrefsKey = "KlichnikShowedForCoins";

    private const string kMustShowKlichnikForCharPrefsKey = "MustShowKlichnikForChar";

    private const string kWasFirstStartPrefsKey = "WasFirstStart";

    private const string kFirstStartPrefsKey = "FirstStart";

    private const string kStartPopupShowdPrefsKey = "StartPopupShowd";

    private const string kTrialSubscriptionUsedPrefsKey = "TrialSubscriptionUsed";

    private const string kSubscriptionActivePrefsKey = "SubscriptionActive";

    private const string kDeathsCounterPrefsKey = "DeathsCounter";

    private const string kSessionCounterPrefsKey = "SessionCounter";

    private const string kLastDayVideoShowedPrefsKey = "LastDayVideoShowed";

    private const string kVideosShowedTodayPrefsKey = "VideosShowedToday";

    private const string kSubscriptionExpirationTimePrefsKey = "SubscriptionExpirationTime";

    #endregion

}
