/*
 * Plays the game's sounds and music, and lasts across scene loads by registering itself in the
 * Toolbox singleton. Each sound method plays its node through InAudio only when no fullscreen ad
 * is showing and the persisted sound setting is on. The ad flag is set and cleared by AdsManager
 * events. Start caches the StatePersister, which Update and every Play method then read. Music
 * goes through one InMusicGroup.
 */
using ELBELIA;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    public bool playMusicOnStart;
    public bool advActive;

    [Header("Sounds")]
    public InAudioNode roarSoundNode;
    public InAudioNode footstepSoundNode;
    public InAudioNode changeDirSoundNode;
    public InAudioNode bounceSoundNode;
    public InAudioNode buttonSoundNode;
    public InAudioNode splishSoundNode;
    public InAudioNode popupSoundNode;
    public InAudioNode sliderSoundNode;
    public InAudioNode logoSoundNode;
    public InAudioNode coinSoundNode;
    public InAudioNode chestSoundNode;
    public InAudioNode scoresSoundNode;
    public InAudioNode newRecordNode;
    public InAudioNode victoryNode;
    public InAudioNode defeatNode;
    public InAudioNode finishNode;
    public InAudioNode reviveNode;
    public InAudioNode counterNode;

    [Header("Music")]
    public InMusicGroup musicGroup;

    StatePersister _statePersister;

    /// <summary>
    /// Seconds left until the next start-screen roar. It begins at 0, so the first start-screen
    /// frame with a positive deltaTime drives it below zero and plays a roar at once.
    /// </summary>
    float _timeToEvilSound;
    /// <summary>
    /// Bounds for the random roar interval. With 7 and 15, each new wait is a float from 7 to 15
    /// seconds.
    /// </summary>
    public float minTimeEvilSound = 7;
    public float maxTimeEvilSound = 15;

    /// <summary>
    /// DontDestroyOnLoad keeps this object through scene changes. Registering in Awake lets other
    /// objects in the same scene reach it from their Start.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        Singleton<Toolbox>.Instance.soundManager = this;
    }

    void Start() {
        _statePersister = Singleton<Toolbox>.Instance.statePersister;

        // Invoke looks up PlayMusic by its string name and calls it after one second, so renaming
        // that method stops startup music without any compile error.
        if (playMusicOnStart) Invoke("PlayMusic",1);
    }

    void Update() {
        // Outside the start screen the countdown pauses and keeps its remaining time.
        if (_statePersister.gameState == Constants.GameState.GameStartScreen) {
            _timeToEvilSound -= Time.deltaTime;
            if (_timeToEvilSound < 0) {
                // The roar still obeys the ad and sound gates. The timer resets even when the roar
                // is not played.
                PlayRoarSound();
                _timeToEvilSound = Random.Range(minTimeEvilSound, maxTimeEvilSound);
            }
        }
    }

    /// <summary>
    /// These are static events, so unsubscribing in OnDisable keeps them from calling back into a
    /// disabled or destroyed manager.
    /// </summary>
    void OnEnable() {
        AdsManager.OnFullscreenStarted += AdvStarted;
        AdsManager.OnFullscreenFinished += AdvEnded;
    }

    void OnDisable() {
        AdsManager.OnFullscreenStarted -= AdvStarted;
        AdsManager.OnFullscreenFinished -= AdvEnded;
    }

    void AdvStarted() {
        advActive = true;
    }

    void AdvEnded() {
        advActive = false;
    }

    public void PlayNewRecordSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, newRecordNode);
    }

    public void PlayChestSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, chestSoundNode);
    }

    public void PlayLogoSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, logoSoundNode);
    }

    public void PlayFootstepSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, footstepSoundNode);
    }

    public void PlayChangeDirSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, changeDirSoundNode);
    }

    public void PlayBounceSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, bounceSoundNode);
    }

    /// <summary>
    /// charIndex selects a node from the persisted chars collection, so it must be a valid index
    /// there.
    /// </summary>
    public void PlayCharSound(int charIndex) {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, _statePersister.chars[charIndex].soundNode);
    }

    public void PlayButtonSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, buttonSoundNode);
    }

    public void PlaySplishSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, splishSoundNode);
    }

    public void PlayPopupSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, popupSoundNode);
    }

    public void PlaySliderSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, sliderSoundNode);
    }

    public void PlayRoarSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, roarSoundNode);
    }

    public void PlayScoresSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, scoresSoundNode);
    }

    public void PlayVictorySound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, victoryNode);
    }

    public void PlayDefeatSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, defeatNode);
    }

    public void PlayFinishSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, finishNode);
    }

    public void PlayReviveSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, reviveNode);
    }

    /// <summary>
    /// Pitch scales playback through AudioParameters. The default of 1 leaves it unchanged.
    /// </summary>
    public void PlayCoinSound(float pitch = 1) {
        AudioParameters parameters = new AudioParameters {
            Pitch = pitch
        };
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, coinSoundNode, parameters);
    }

    public void PlayCounterSound() {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, counterNode);
    }

    public void PlaySoundNode(InAudioNode node) {
        if (!advActive && _statePersister.SoundEnabled) InAudio.Play(gameObject, node);
    }

    /// <summary>
    /// Of the music methods, only this one checks MusicEnabled. None of them checks advActive.
    /// </summary>
    public void PlayMusic() {
        if (_statePersister.MusicEnabled) InAudio.Music.Play(musicGroup);
    }

    /// <summary>
    /// Stops every music group, not only musicGroup.
    /// </summary>
    public void StopMusic() {
        InAudio.Music.StopAll();
    }

    public void PauseMusic() {
        InAudio.Music.Pause(musicGroup);
    }

    /// <summary>
    /// Plays the group again without checking MusicEnabled, so it can start music that PlayMusic
    /// would not.
    /// </summary>
    public void ResumeMusic() {
        InAudio.Music.Play(musicGroup);
    }
}
