/*
 * Moves a character vertically at moveSpeed while the game runs, reverses it on gate triggers and
 * raises OnCharDead on shark contact. Direction lives in _movingDirection, where +1 is up and -1
 * is down. ChangeDirection flips it, plays a sound and picks the matching run animation through
 * SwitchToCharAction, which also starts or stops the bubble particles. DieAndHideChar hides the
 * sprite and shadow and keeps the last action for SwitchToLastCharAction. Revive and
 * ShowCharAtStart reset the direction to up and fire the animator's Reset trigger. Awake fetches
 * the state persister that Update reads each frame.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CharController : MonoBehaviour
{
    public GameObject shadow;
    public ParticleSystem bubbles;

    [Space] public Transform startPosition;

    /// <summary>
    /// Written only by SwitchToCharAction; DieAndHideChar copies it into _lastCharAction before
    /// switching to Idle.
    /// </summary>
    [HideInInspector] public Constants.CharAction currentCharAction;
    /// <summary>
    /// When true, Update skips movement for exactly one frame and then clears it.
    /// </summary>
    public bool firstStart;

    [SerializeField] private Animator _anim;
    [SerializeField] private SpriteRenderer _spr;

    private static readonly int reset = Animator.StringToHash("Reset");
    /// <summary>
    /// Local position captured in Start after snapping to startPosition; ShowCharAtStart puts the
    /// character back here.
    /// </summary>
    private Vector3 _defLocalPos;

    private SoundManager _sm;
    /// <summary>
    /// Counts direction changes since the last personal sound; it restarts at 1, not 0.
    /// </summary>
    private int _charSoundCounter;
    private StatePersister _sp;
    private Constants.CharAction _lastCharAction;
    private bool _isDead;

    public float moveSpeed = 3f;
    public float deathTime = 1f;
    public float personalSoundFactor = 0.25f;
    public int charPersonalSoundMaxCounter = 3;

    /// <summary>
    /// Works as the sign of each movement step and is compared against the gate tags: +1 moves
    /// toward "GatesUp", -1 toward "GatesDown".
    /// </summary>
    private int _movingDirection = 1;


    public event Action OnCharDead;

    private void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
    }

    private void Start()
    {
        // The world position is set first so that the local position read on the next line matches
        // startPosition.
        transform.position = startPosition.position;
        _defLocalPos = transform.localPosition;

        _sm = Toolbox.Instance.soundManager;
        _charSoundCounter = 1;
    }

    protected void Update()
    {
        if (_sp.gameState == Constants.GameState.GameRunning && !firstStart) MoveCharacter();

        firstStart = false;
    }

    public void ChangeDirection()
    {
        // The flip happens in every game state, but the sound and animation change only while the
        // game is running or paused.
        _movingDirection *= -1;

        if (_sp.gameState == Constants.GameState.GameRunning || _sp.gameState == Constants.GameState.GamePaused)
        {
            PlayChangeDirectionSound();

            switch (_movingDirection)
            {
                case 1:
                    SwitchToCharAction(Constants.CharAction.RunUp);
                    break;
                case -1:
                    SwitchToCharAction(Constants.CharAction.RunDown);
                    break;
            }
        }
    }

    public void SwitchToCharType(int charType)
    {
        _anim.SetInteger("CharNumber", charType);
    }

    public void SwitchToLastCharAction()
    {
        SwitchToCharAction(_lastCharAction);
    }

    public void SwitchToCharAction(Constants.CharAction charAction)
    {
        currentCharAction = charAction;
        _anim.SetInteger("CharAction", (int) charAction);

        // Idle stops the bubbles; the run actions start them only when stopped, so an emission
        // already in progress is not restarted.
        if (charAction == Constants.CharAction.Idle)
            bubbles.Stop();

        if (charAction == Constants.CharAction.RunDown || charAction == Constants.CharAction.RunUp)
        {
            if (bubbles.isStopped)
                bubbles.Play();
        }
    }

    public void ShowCharAtStart()
    {
        _isDead = false;
        _spr.enabled = true;
        shadow.SetActive(true);
        transform.localPosition = _defLocalPos;
        _movingDirection = 1;

        // Unlike Revive, this also restores the start position before going idle.
        SwitchToCharAction(Constants.CharAction.Idle);
        _anim.SetTrigger(reset);

        Toolbox.Instance.soundManager.PlayReviveSound();
    }

    public void DieAndHideChar()
    {
        _isDead = true;
        _spr.enabled = false;
        shadow.SetActive(false);
        bubbles.Stop();

        // Must be stored before switching to Idle, or the saved action would always be Idle.
        _lastCharAction = currentCharAction;
        SwitchToCharAction(Constants.CharAction.Idle);
    }

    public void Revive()
    {
        _movingDirection = 1;
        _isDead = false;

        _spr.enabled = true;
        shadow.SetActive(true);
        SwitchToCharAction(Constants.CharAction.Idle);
        _anim.SetTrigger(reset);

        Toolbox.Instance.soundManager.PlayReviveSound();
    }

    private void MoveCharacter()
    {
        // Example: moveSpeed 3, deltaTime 0.02 and direction -1 give a step of -0.06 units down.
        float step = moveSpeed * Time.deltaTime * _movingDirection;

        transform.Translate(0f, step, 0f);
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        // Only a gate the character is moving toward reverses it; after the flip the same overlap
        // no longer matches, so the character does not flip back every frame.
        if ((coll.CompareTag("GatesUp") && _movingDirection > 0) ||
            (coll.CompareTag("GatesDown") && _movingDirection < 0))
        {
            ChangeDirection();

            PlayBounceSound();
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // A dead character ignores gates and sharks until Revive or ShowCharAtStart clears the
        // flag.
        if (_isDead) return;

        if ((coll.CompareTag("GatesUp") && _movingDirection > 0) ||
            (coll.CompareTag("GatesDown") && _movingDirection < 0))
        {
            ChangeDirection();

            PlayBounceSound();
        }
        else if (coll.CompareTag("Coin"))
        {
        }
        else if (coll.CompareTag("Shark"))
        {
            // Only the event is raised here; hiding the character is left to DieAndHideChar.
            OnCharDead?.Invoke();
        }
    }

    private void PlayBounceSound()
    {
        _sm.PlayBounceSound();
    }


    private void PlayChangeDirectionSound()
    {
        _charSoundCounter++;

        // The integer Range gives 0..99, so with personalSoundFactor 0.25 values 0..24 pass, a 25%
        // chance.
        int randomValue = UnityEngine.Random.Range(0, 100);

        // The counter starts at 1 and is incremented first, so with a max of 3 the earliest
        // personal sound is on the second direction change; failed rolls keep the counter growing.
        if (randomValue < personalSoundFactor * 100 && _charSoundCounter >= charPersonalSoundMaxCounter)
        {
            _sm.PlayCharSound(Toolbox.Instance.statePersister.currentCharType);
            _charSoundCounter = 1;
        }
        else
        {
            _sm.PlayChangeDirSound();
        }
    }
}
