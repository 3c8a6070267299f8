/*
 * Central audio hub: a static instance, set in Start, lets the static helpers switch music tracks
 * and play one-shot sounds, and most of these helpers do nothing until that instance exists.
 * Switching tracks fades the current music out over 1 second with DOTween, then PlayNow loads the
 * new clip from Resources and fades it in over 2 seconds. Volumes map a 0..1 value onto -50..0 dB
 * on exposed mixer parameters. Mute and unmute only record a fade's start, end and length; Update
 * then advances both fades each frame through the tick methods.
 */
using UnityEngine;
using DG.Tweening;

namespace Abandoned.Audio {

  public class AudioManager : MonoBehaviour {

    /// <summary>
    /// Stays null until Start runs, so the static helpers that check it silently skip calls made
    /// before then.
    /// </summary>
    private static AudioManager _instance;

    public static AudioManager Instance {
      get {
        return _instance;
      }
    }

    [SerializeField]
    private AudioSource _music;

    [SerializeField]
    private AudioSource _sounds;

    [SerializeField]
    private string _musicPath = "Music/";

    /// <summary>
    /// _next is the requested track, _current the track PlayNow last started, and prev the track
    /// that was current when the last switch began; Start resets all three to empty.
    /// </summary>
    private static string _current, _next, prev;

    void Start() {
      _instance = this;
      prev = _next = _current = string.Empty;
    }

    void PlayNow() {
      // The track name is appended to the folder path, so "Music/" plus "Theme" loads Resources
      // "Music/Theme".
      _music.clip = Resources.Load<AudioClip>(_musicPath + _next);
      _music.Play();
      _music.DOFade(1, 2);
      _current = _next;
    }

    void PlayMusic(string name) {
      // While music is muted, requests are dropped rather than queued, so nothing plays after
      // unmuting until Music is called again.
      if (IsMusicMuted)
        return;
      // Ignoring a name equal to _next stops repeated calls during the fade-out from starting a
      // second fade.
      if (!string.IsNullOrEmpty(name) && _next != name) {
        prev = _current;
        _next = name;
        // With nothing playing yet the track starts at once; otherwise PlayNow only runs once the
        // 1-second fade-out completes.
        if (string.IsNullOrEmpty(_current)) {
          PlayNow();
        } else {
          _music.DOFade(0, 1).OnComplete(PlayNow);
        }
      }
    }

    public static void Music(string name) {
      if (_instance != null) _instance.PlayMusic(name);
    }

    public static void Play(AudioClip clip) {
      if (_instance != null) _instance._sounds.PlayOneShot(clip);
    }

    public static bool IsPlaying() {
      if (_instance != null) return _instance._sounds.isPlaying;
      return false;
    }

    public static void MusicPrev() {
      // Replays the track recorded in prev through the same switching path, so it is ignored while
      // music is muted.
      if (prev != string.Empty) _instance.PlayMusic(prev);
    }
    public UnityEngine.Audio.AudioMixer mixer;
    public AudioSource clickSound;
    public AudioSource errorSound;

    // Sound.
    const float soundVolumeMin = -50.0f;
    const float soundVolumeMax = 0.0f;
    float volumeDelta = 0;
    float volumeFadeDuration = 1.0f;

    bool isVolumeMuted = false;
    float volumeBeforeMuteVolume = 0.0f;
    float volumeFadeFrom = 0.0f;
    float volumeFadeTo = 0.0f;
    float volumeFadeCurrentDuration = 0.0f;

    // Music.
    const float soundMusicMin = -50.0f;
    const float soundMusicMax = 0.0f;
    float musicDelta = 0;
    float musicFadeDuration = 1.0f;

    bool isMusicMutedGlobally = false;
    bool isMusicMuted = false;
    float musicFadeFrom = 0.0f;
    float musicFadeTo = 0.0f;
    float musicFadeCurrentDuration = 0.0f;

    public void ClickSound() {
      clickSound.Play();
    }

    public void ErrorSound() {
      errorSound.Play();
    }

    void Update() {
      VolumeFadeTick();
      MusicFadeTick();
    }

    #region Sound Methods
    public float GetSoundVolume() {
      float value;
      mixer.GetFloat("UIVolume", out value);
      // Inverts the Lerp used by SetSoundVolume: -25 dB gives (-25 + 50) / 50 = 0.5; readings
      // outside -50..0 are clamped to 0..1.
      float lerpValue = (value - soundVolumeMin) / (soundVolumeMax - soundVolumeMin);
      return Mathf.Clamp(lerpValue, 0.0f, 1.0f);
    }

    public void SetSoundVolume(float volume) {
      // UI and SFX always get the same level, and the getter reads only UIVolume; 0.5 maps to -25
      // dB.
      mixer.SetFloat("UIVolume", Mathf.Lerp(soundVolumeMin, soundVolumeMax, volume));
      mixer.SetFloat("SfxVolume", Mathf.Lerp(soundVolumeMin, soundVolumeMax, volume));
    }

    public float GetMusicVolume() {
      float value;
      mixer.GetFloat("MusicVolume", out value);
      // Uses the same -50..0 dB range as the sound volume.
      float lerpValue = (value - soundVolumeMin) / (soundVolumeMax - soundVolumeMin);
      return Mathf.Clamp(lerpValue, 0.0f, 1.0f);
    }

    public void SetMusicVolume(float volume) {
      mixer.SetFloat("MusicVolume", Mathf.Lerp(soundVolumeMin, soundVolumeMax, volume));
    }

    public bool IsVolumeMuted {
      get { return isVolumeMuted; }
    }

    public void MuteVolume() {
      isVolumeMuted = true;

      // Recorded so unmuting fades back to it; a second call while already muted overwrites it
      // with the current, possibly faded, level.
      volumeBeforeMuteVolume = GetSoundVolume();

      volumeFadeCurrentDuration = volumeFadeDuration;
      volumeFadeFrom = volumeBeforeMuteVolume;
      volumeFadeTo = 0;
    }

    public void UnmuteVolume() {
      if (!isVolumeMuted)
        return;

      isVolumeMuted = false;
      volumeFadeCurrentDuration = volumeFadeDuration;
      volumeFadeFrom = 0.0f;
      volumeFadeTo = volumeBeforeMuteVolume;
    }

    void VolumeFadeTick() {
      if (volumeFadeCurrentDuration > 0.0f) {
        volumeFadeCurrentDuration -= Time.deltaTime;
        if (volumeFadeCurrentDuration <= 0.0f) {
          volumeFadeCurrentDuration = 0.0f;
        }

        // Progress is 1 minus remaining over total: with a 1-second fade and 0.25 s left the level
        // is 75% of the way to the target, and the final tick, clamped to 0, writes the target
        // exactly.
        SetSoundVolume(Mathf.Lerp(volumeFadeFrom, volumeFadeTo, 1.0f - (volumeFadeCurrentDuration / volumeFadeDuration)));
      }
    }
    #endregion
    #region Music Methods
    public bool IsMusicMutedGlobally {
      get { return isMusicMutedGlobally; }
    }

    public bool IsMusicMuted {
      get { return isMusicMuted; }
    }

    /// <summary>
    /// A global mute is sticky: a later UnmuteMusic without globally returns early and leaves it in
    /// place.
    /// </summary>
    public void MuteMusic(bool globally = false) {
      if (globally)
        isMusicMutedGlobally = true;

      isMusicMuted = true;

      musicFadeCurrentDuration = musicFadeDuration;
      // The music fade always runs from full to silent, not from the current mixer level.
      musicFadeFrom = 1.0f;
      musicFadeTo = 0.0f;
    }

    public void UnmuteMusic(bool globally = false) {
      // Only a global unmute can lift a global mute; it clears the flag and then falls through to
      // the normal unmute.
      if (isMusicMutedGlobally && !globally)
        return;

      isMusicMutedGlobally = false;

      if (!isMusicMuted)
        return;

      isMusicMuted = false;

      musicFadeCurrentDuration = musicFadeDuration;
      musicFadeFrom = 0.0f;
      musicFadeTo = 1.0f;
    }

    void MusicFadeTick() {
      if (musicFadeCurrentDuration > 0.0f) {
        musicFadeCurrentDuration -= Time.deltaTime;
        if (musicFadeCurrentDuration <= 0.0f) {
          musicFadeCurrentDuration = 0.0f;
        }

        // Drives the MusicVolume mixer parameter, separate from the AudioSource volume that DOFade
        // changes during track switches.
        SetMusicVolume(Mathf.Lerp(musicFadeFrom, musicFadeTo, 1.0f - (musicFadeCurrentDuration / musicFadeDuration)));
      }
    }
    #endregion
  }
}
