/*
 * Runs the game loop: from the start screen it starts a run, spawns enemies into random free
 * horizontal lanes on a timer whose interval swings between maxSpawnTime and minSpawnTime,
 * alternates the two coins and counts the score. Taps change the character's direction. On death
 * it plays effects, offers a revive and either resumes or clears the field, shows a chest or a
 * game-over ad, then the end screen. Ad, banner and music control hang off static events
 * subscribed in OnEnable, and StatePersister flags gate the coroutine waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELBELIA;
using SimpleJSON;
using TMPro;
using UnityEngine;

public class MainGameManager : MonoBehaviour 
{
	[Header("Game parameters")]
	public bool enemyesEnabled = true;

	/// <summary>
	/// Objects on scene and prefabs
	/// </summary>
	[Header("Objects")]
    public CoinController coinUpController;
    public CoinController coinDownController;

	public SpriteRenderer coinUpSpriteRend;
	public SpriteRenderer coinDownSpriteRend;

	[Space]
	[SerializeField] private CharController _charController;
	[SerializeField] private StartUIController _uiController;
	[SerializeField] private TextMeshPro _scoreText;
	[SerializeField] private BGController _bgController;
	[SerializeField] private GameObject _revivePopup;
	[SerializeField] private GameObject _tutorialFingerPrefab;
	[SerializeField] private GameObject _flasher;
	[SerializeField] private GameObject _backCounter;

	[Space]
    public GatesController gatesUp;
    public GatesController gatesDown;
	
	[Space]
	public Animator cameraAnimator;

	[Header("Prefabs")]
    public GameObject[] truckPrefabs;
	public GameObject bangPrefab;

	[Header("Spawn points")]
	public Transform upLeftSpawnPoint;
	public Transform downLeftSpawnPoint;
	public Transform upRightSpawnPoint;
	public Transform downRightSpawnPoint;
    
    public float minSpawnTime = 0.4f;
    public float maxSpawnTime = 1f;

    public float minSpeedTime = 1f;
    public float maxSpeedTime = 5f;

    public float spawnTimeChangePhase = 10f;
    /// <summary>
    /// Countdown to the next spawn-interval adjustment; reset to 1 each time, so the interval
    /// changes once per second of running.
    /// </summary>
    private float _timeToChangeCurrentSpawnTime = 1;
    public float bangShowTime = 0.76f;
    public float timeToFallDown = 0.5f;

    public int numberOfLanes = 10;
    private int _prevSharkType = -1;  // remember previous shark to not spawn same two shark types one after another

    [HideInInspector] public int currentScore = 0;
    private float _currentSpawnTime;
    private float _timeToSpawn;

    /// <summary>
    /// Per-second change of _currentSpawnTime; its sign flips to swing the interval between the two
    /// bounds.
    /// </summary>
    private float _speedIncDelta;

    /// <summary>
    /// One entry per lane, true while an enemy spawned there has not reported EnemyGone.
    /// </summary>
    private bool[] _evilLanesBusyStatus;
    private float _evilLaneGridSize;
    private StatePersister _sp;

	private JSONArray _storyLevelData;
    private int _numberOfLanesStory;
	
	private float _sidewallDistance;
    private float _startXRight;
    private float _startXLeft;

	private Vector3 _cameraDefPos;
	private List<Tween> _bumperTweens;
	
	private Camera _mainCamera;
	private float _storyFullPathDist;
	private float _cameraWidth;

	private bool _touchesDisabledByFinish = false;
	private int _deathsCounter = 0;

	private Animator _tutorialLaserShockAnimator;

	void Update ()
    {
	    // Spawning, timers and lane debug lines run only while the run is live; taps are also
	    // accepted while paused.
	    if (_sp.gameState == Constants.GameState.GameRunning)
	    {
		    if (Input.GetMouseButtonDown(0))
			    Touched();

		    _timeToSpawn -= Time.deltaTime;

		    if (_timeToSpawn <= 0)
		    {
			    if (enemyesEnabled)
			    {
				    StartNewEnemyPongMode();
			    }
			    // The countdown restarts even when enemies are disabled, and a new interval only
			    // takes effect at this reset; at most one enemy spawns per frame.
			    _timeToSpawn = _currentSpawnTime;
		    }

		    _timeToChangeCurrentSpawnTime -= Time.deltaTime;
		    if (_timeToChangeCurrentSpawnTime <= 0)
		    {
			    UpdateSharkStartInterval();
			    _timeToChangeCurrentSpawnTime = 1f;
		    }


		    if (Debug.isDebugBuild)
			    DebugDrawLanes();
	    }
	    else if (_sp.gameState == Constants.GameState.GamePaused)
	    {
		    if (Input.GetMouseButtonDown(0))
			    Touched();
	    }
    }

    void Awake ()
    {
        _sp = Toolbox.Instance.statePersister;
        _mainCamera = Camera.main;
        _cameraDefPos = _mainCamera.transform.position;
    }

    IEnumerator Start () 
	{
        _cameraWidth = _mainCamera.orthographicSize * 2 * _mainCamera.aspect;       // in world units
        _sp.gameState = Constants.GameState.GameStartScreen;
        _bgController.ChangeColor();
        ResetSpawnTime();

		// Lanes must be ready before any spawn; spawning can't start yet because the state is
		// still the start screen.
		PrepareEvilLanesArray();

		yield return new WaitForSeconds(0.5f);
		
		// The diamond membership popup appears only online, without a used trial or an active
		// subscription, once in-app info has arrived, and on every PeriodToShowDiamondPopup-th
		// session, e.g. sessions 3, 6 and 9 for a period of 3; session 0 is skipped.
		if (Application.internetReachability != NetworkReachability.NotReachable &&
		    !_sp.TrialSubscriptionUsed &&
		    !_sp.SubscriptionActive &&
		    _sp.SessionCounter != 0 &&
		    _sp.SessionCounter % _sp.PeriodToShowDiamondPopup == 0 &&
		    Toolbox.Instance.inAppManager.InfoRecieved)
		{
			// Cleared before showing the popup so the wait below blocks until the popup is
			// answered; this class never sets it back to true.
			_sp.canContinueStart = false;
			_uiController.ShowDiamondMembershipPopup(true);
		}
		
		yield return new WaitUntil(() => _sp.canContinueStart);
		
		// The alert placement is tried first regardless of purchases; the startup ad is only tried
		// when that did not start and ads are not removed.
		if (!AdsManager.Instance.StartAdAtPlace("p_alert") && !_sp.NoAdsPurchased)
		{
			AdsManager.Instance.StartAdAtPlace("p_startup");
		}
		
		StartBanner();
	}

    /// <summary>
    /// Each subscription here is removed in OnDisable; the AdsManager and InAppManager events are
    /// static, so they would otherwise keep invoking this object after it is disabled.
    /// </summary>
    void OnEnable()
    {
        // listen for events
		coinUpController.OnCoinCatched += CoinCatchedNotif;
		coinDownController.OnCoinCatched += CoinCatchedNotif;
		_charController.OnCharDead += Die;

        AdsManager.OnFullscreenStarted += StopBanner;
        AdsManager.OnFullscreenStarted += StopMusicOnAds;

		AdsManager.OnFullscreenFinished += StartBanner;
		AdsManager.OnFullscreenFinished += StartMusicOnAds;
		// Releases the end-screen wait in AfterDieActions when a fullscreen ad finishes.
		AdsManager.OnFullscreenFinished += ContinueEndGame;
		
		InAppManager.OnNeedToHideScreen += StopBanner;
		InAppManager.OnNeedToUnHideScreen += StartBanner;
	}

    void OnDisable()
    {
        // unregister for events
        coinUpController.OnCoinCatched -= CoinCatchedNotif;
		coinDownController.OnCoinCatched -= CoinCatchedNotif;
		_charController.OnCharDead -= Die;		

        AdsManager.OnFullscreenStarted -= StopBanner;
        AdsManager.OnFullscreenStarted -= StopMusicOnAds;

        AdsManager.OnFullscreenFinished -= StartBanner;
		AdsManager.OnFullscreenFinished -= StartMusicOnAds;
		AdsManager.OnFullscreenFinished -= ContinueEndGame;
		
		InAppManager.OnNeedToHideScreen -= StopBanner;
		InAppManager.OnNeedToUnHideScreen -= StartBanner;
	}

    public void StartPongMode()
    {
        // Only starts from the start screen or after a death; calls while running or paused do
        // nothing.
        if (_sp.gameState == Constants.GameState.GameStartScreen || _sp.gameState == Constants.GameState.GameDead)
        {
            StartBanner();
            // sessionInDay drives the end-of-run chest check in AfterDieActions.
            _sp.sessionInDay++;
            // reset timer to start right away
            ResetSpawnTime();

			_scoreText.gameObject.SetActive(true);

            /// show two gates
            ShowGates();

            /// show coins
			coinUpController.gameObject.SetActive(true);
	        coinDownController.gameObject.SetActive(true);

	        if (_sp.DoubleCoinsEnabled)
	        {
		        coinUpController.doubleCoin = true;
		        coinDownController.doubleCoin = true;
	        }
	        else
	        {
		        coinUpController.doubleCoin = false;
		        coinDownController.doubleCoin = false;
	        }
	        
            // Only the up coin is shown; catching a coin shows the other one, so they alternate.
            coinUpController.Show();

			_sp.gameState = Constants.GameState.GameRunning;
			currentScore = 0;
			UpdateScoreOnGameField();
			UpdateCharAtStart();
			
			_charController.gameObject.SetActive(true);
			
			// The run-up action is issued 0.1 s after the character is activated and set up.
			DOVirtual.DelayedCall(0.1f, () =>
			{
				_charController.SwitchToCharAction(Constants.CharAction.RunUp);
			});
        }
    }

	public void UpdateCharAtStart()
	{
		if (_charController != null)
		{
			_sp.currentCharType = _sp.CurrentCharIndex;
			// A character with the RandomChar ability is swapped for a random type, so
			// currentCharType can differ from CurrentCharIndex.
			if (_sp.chars[_sp.currentCharType].ability == StatePersister.CharAbility.RandomChar)
			{
				_sp.currentCharType = _sp.GetRandomCharNumber();
			}
			
			_charController.SwitchToCharType(_sp.currentCharType);
			_charController.ShowCharAtStart();
		}
	}

	public void EnemyGone(int lane)
    {
        // lane must be a value GetNewEnemyLane handed out; this frees it for new spawns.
        _evilLanesBusyStatus[lane] = false;
    }

    public void OnLinkSelection(string linkId, string linkText, int linkIndex)
    {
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

    private void CoinCatchedNotif(CoinController cc, string playerTag)
    {
        if (cc == coinUpController)
        {
            coinDownController.Show();
        }
        else if (cc == coinDownController)
        {
            coinUpController.Show();
        }

		// Each catch adds 1, or 2 with double coins, to both the run score and the total coin
		// count.
		int addCoin = 1;
	    if (_sp.DoubleCoinsEnabled)
	    {
		    addCoin *= 2;
	    }
	    
	    currentScore += addCoin;
	    _sp.TotalCoins += addCoin;

		UpdateScoreOnGameField();
	}

    private void Die()
    {
        // Setting GameDead first stops Update from spawning and handling taps during the death
        // sequence.
        _sp.gameState = Constants.GameState.GameDead;
        StartCoroutine(AfterDieActions());
        
        _flasher.SetActive(true);
        _mainCamera.DOShakePosition(timeToFallDown, 1, 25, 90, true); 
	    _mainCamera.DOShakeRotation(timeToFallDown, 1, 25, 10, true);
    }
    
    void ContinueEndGame()
    {
	    _sp.canContinueShowEndGameScreen = true;
    }
    
    void StopMusicOnAds()
    {
	    Toolbox.Instance.soundManager.StopMusic();
    }
    
    void StartMusicOnAds()
    {
	    Toolbox.Instance.soundManager.PlayMusic();
    }

	void StartBanner()
    {
		// Both banner methods clear canContinueStartFirstStart; the banner shows only without
		// no-ads, a showing diamond popup or an active subscription.
		_sp.canContinueStartFirstStart = false;
		MyDebug.Log("MGM: Starting banner");
		
	    if (!_sp.NoAdsPurchased && !_sp.diamondShowing && !_sp.SubscriptionActive)
		{
			MyDebug.Log("MGM: Started banner");
			AdsManager.Instance.ShowBanner();
		}
	}

    public void StopBanner()
	{
		_sp.canContinueStartFirstStart = false;
		AdsManager.Instance.CancelBanner();
	}

    void ResetSpawnTime()
    {
        _currentSpawnTime = maxSpawnTime;
        _timeToSpawn = _currentSpawnTime;

        // E.g. max 1, min 0.4 and phase 10 give a step of 0.06, so the interval nears the minimum
        // after about 10 adjustments.
        _speedIncDelta = (maxSpawnTime - minSpawnTime) / spawnTimeChangePhase;
    }

    void ShowGates()
    {
		gatesUp.Appear();
		gatesDown.Appear();
    }

    void HideGates()
    {
		gatesUp.Disappear();
		gatesDown.Disappear();
    }

    void HideCoins()
    {
        coinDownController.Hide();
        coinUpController.Hide();
    }

	void Touched()
    {
		if (_touchesDisabledByFinish == true)
            return;

		// Light haptic only when supported and enabled; each accepted tap reverses the character's
		// direction.
		if (_uiController.tapticSupported && _sp.TapticEnabled)
			TapticManager.Impact (TapticImpact.Light);

        _charController.ChangeDirection();
    }

	void SetEnemyScriptParametersPongMode (GameObject enemy, int lane)
	{
        PongEnemyController ec = enemy.GetComponent<PongEnemyController> ();
		ec.gm = this;
		ec.lane = lane;

		ec.upLeftSpawnPoint = upLeftSpawnPoint;
		ec.upRightSpawnPoint = upRightSpawnPoint;
		ec.downLeftSpawnPoint = downLeftSpawnPoint;
		ec.downRightSpawnPoint = downRightSpawnPoint;

		// Lower lanes draw on top: with 10 lanes, lane 0 gets order 11 and lane 9 gets 2.
		enemy.GetComponent<SpriteRenderer>().sortingOrder = (numberOfLanes - lane + 1);
	}

    void StartNewEnemyPongMode()
    {
        // The lane is reserved before the -1 check below; with no free lane nothing spawns and
        // _prevSharkType is left unchanged.
        int lane = GetNewEnemyLane();
        int sharkType = UnityEngine.Random.Range(0, truckPrefabs.Length);

        /// check that two repeatable sharks don't appear one after another
        while (sharkType == _prevSharkType && truckPrefabs.Length > 1)
            sharkType = UnityEngine.Random.Range(0, truckPrefabs.Length);

        int startRight = UnityEngine.Random.Range(0, 2);
        float moveTime = UnityEngine.Random.Range(minSpeedTime, maxSpeedTime);

        if (lane == -1)
        {
            return;
        }
        
        // Lane 0 sits at the lower spawn point's height; each lane adds one grid step.
        float y = lane  * _evilLaneGridSize + downRightSpawnPoint.position.y;

        _prevSharkType = sharkType;
        GameObject enemyObj = Instantiate(truckPrefabs[sharkType]);
        SetEnemyScriptParametersPongMode(enemyObj, lane);

        Vector3 startPos = startRight == 1 ? new Vector3 (upRightSpawnPoint.position.x, y, 0) : new Vector3 (upLeftSpawnPoint.position.x, y, 0);

        /// invert for left spawn
        if (startRight == 0)
            startRight = -1;

        // Travel spans the gap between spawn points plus one unit, negated for left starts: with x
        // at -3 and 3, a right start goes from 3 to -4 and a left start from -3 to 4.
        float crossDistance = upRightSpawnPoint.position.x - upLeftSpawnPoint.position.x + 1;
        
        crossDistance *= startRight;

        Vector3 endPos = new Vector3(startPos.x - crossDistance
            , startPos.y
            , startPos.z);

        enemyObj.GetComponent<PongEnemyController>().MoveFromTo(startPos, endPos, moveTime
            , true);
    }

    void UpdateSharkStartInterval()
    {
        // The interval steps by the delta each second and the step's sign flips once it passes
        // either bound, so with a step of 0.06 it falls from 1 to around 0.4, overshoots by at
        // most one step, then climbs back toward 1.
        _currentSpawnTime -= _speedIncDelta;
        if (_currentSpawnTime < minSpawnTime || _currentSpawnTime > maxSpawnTime)
        {
            _speedIncDelta = -_speedIncDelta;
        }
    }


    IEnumerator AfterDieActions()
    {
		// Order matters: bang and hide first, the revive offer after bangShowTime (a revive goes
		// back to the run after the back counter), else vehicles fall, the field is cleared after
		// timeToFallDown, then the chest or ad, then the end screen.
		ShowBang(_charController.gameObject.transform.position);

		if (_uiController.tapticSupported && _sp.TapticEnabled)
		    TapticManager.Notification(TapticNotification.Warning);

		_charController.DieAndHideChar();
		
        yield return new WaitForSeconds(bangShowTime);

		// Cleared before the popup so the wait blocks until the popup reports a result.
		_sp.canContinueAfterRevive = false;
		_revivePopup.SetActive(true);
		yield return new WaitUntil(() => _sp.canContinueAfterRevive);

		if (_sp.reviveSuccessful)
		{
			// After a successful revive the run resumes only once the back counter hides; yield
			// break skips the cleanup, so enemies and lane reservations stay as they are.
			yield return new WaitUntil(() => !_backCounter.activeSelf);
			_charController.Revive();
			_charController.SwitchToLastCharAction();
			_sp.gameState = Constants.GameState.GameRunning;
			yield break;
		}

        FallAllEvils();
		
        yield return new WaitForSeconds(timeToFallDown);

		_scoreText.gameObject.SetActive(false);

        HideGates();
        HideCoins();

        // Frees every lane for the next run, whether or not each enemy reported EnemyGone.
        ClearEvilLanesArray();

        // The palette index picked for the next run is passed to the end screen.
        var color = _bgController.ChangeColor();

		// The chest shows whenever sessionInDay is a multiple of SessionToShowEndGameChest, e.g.
		// runs 4, 8 and 12 for 4; the value must be nonzero. The wait ends when
		// canContinueShowEndGameScreen is set, which ContinueEndGame does after a fullscreen ad.
		if (_sp.sessionInDay % _sp.SessionToShowEndGameChest == 0)
		{
			_sp.canContinueShowEndGameScreen = false;
			_uiController.ShowChestAfterGame();
			
			yield return new WaitUntil(() => _sp.canContinueShowEndGameScreen);
		}
		else
		{
			// The conditions short-circuit, so the game-over ad is only requested online without
			// no-ads or a subscription; the end screen follows without waiting for it.
			if (!_sp.NoAdsPurchased &&
			    !Toolbox.Instance.statePersister.SubscriptionActive &&
			    Application.internetReachability != NetworkReachability.NotReachable &&
			    AdsManager.Instance.StartAdAtPlace("p_game_over"))
			{
			}
		}

	    _uiController.ShowEndGameNode(color, false);
		_uiController.ShowUI();
    }

    void FallAllEvils()
    {
        // Every object tagged Shark falls; ones without a PongEnemyController are skipped.
        GameObject[] enemyes = GameObject.FindGameObjectsWithTag("Shark");

        foreach (GameObject go in enemyes)
        {
	        var pec = go.GetComponent<PongEnemyController>();
	        if (pec != null)
	        {
		        pec.FallDown();       
	        }
        }
    }

	void ShowBang(Vector3 pos)
	{
		Toolbox.Instance.soundManager.PlaySplishSound();
		Instantiate(bangPrefab, pos, Quaternion.identity);
    }

    // returns random free lane number, or -1 if there is no free lane
    int GetNewEnemyLane()
    {
        List<int> freeLanes = new List<int>();
        for (int i = 0; i < _evilLanesBusyStatus.Length; i++)
        {
            if (!_evilLanesBusyStatus[i])
            {
                freeLanes.Add(i);
            }
        }

        if (freeLanes.Count == 0)
            return -1;

        // Picks uniformly among free lanes and marks the pick busy, e.g. busy [true, false, true,
        // false] picks 1 or 3.
        int randomNum = UnityEngine.Random.Range(0, freeLanes.Count);
        int result = freeLanes[randomNum];
        _evilLanesBusyStatus[result] = true;

        return result;
    }


    void UpdateScoreOnGameField()
    {
        _scoreText.text = currentScore.ToString();
    }

    void IncreaseNumberOfVideosToday()
    {
        _sp.IncreaseTodayVideosCounter();
    }

    /// <summary>
    /// E.g. spawn points at y 5 and -5 with 10 lanes give a grid of 1, so lanes start at y -5
    /// through 4.
    /// </summary>
    void PrepareEvilLanesArray()
    {
        /// count lane width and prepare lane busy array
        _evilLaneGridSize = (upRightSpawnPoint.position.y - downRightSpawnPoint.position.y) / numberOfLanes;
        _evilLanesBusyStatus = new bool[numberOfLanes];
        ClearEvilLanesArray();
    }

    void ClearEvilLanesArray()
    {
        for (int i = 0; i < numberOfLanes; i++)
        {
            _evilLanesBusyStatus[i] = false;
        }
    }

    void DebugDrawLanes()
    {
        for (int i = 0; i < numberOfLanes; i++ )
        {
            Vector3 start = new Vector3(downLeftSpawnPoint.position.x, downLeftSpawnPoint.position.y + _evilLaneGridSize * i, 0);
            Vector3 end = new Vector3(downRightSpawnPoint.position.x, downRightSpawnPoint.position.y + _evilLaneGridSize * i, 0);
            Debug.DrawLine(start, end);
        }    
    }
}
