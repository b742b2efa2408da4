/*
 * Plays named sound effects and one music track through a single AudioManager object that persists
 * across scenes. Sounds are registered by name with a clip set and an instance cap. Each play
 * picks a random clip, adds an AudioSource and counts it against the cap in a static table keyed
 * by sound name, while a second static table maps the clip name back to the sound. Managed plays
 * get an AudioCallback that calls OnClipCompleted when the clip ends, which lowers the count and
 * destroys the source. Music is kept in its own table by clip name and is switched or crossfaded
 * on musicSource with AudioFade.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
  /// <summary>
  /// Set by the first Awake and cleared on quit; while it is null, the static wrappers other than
  /// OnClipCompleted do nothing or return null or false.
  /// </summary>
  private static AudioManager sInstance = null;

  public AudioSource ambienceSource;
  public AudioSource musicSource;
  /// <summary>
  /// Registered sounds keyed by soundName; the first registration of a name wins.
  /// </summary>
  private Dictionary<string, Sound> clipTable;
  /// <summary>
  /// Music keyed by clip name; the first registration wins until clearMusic empties the table.
  /// </summary>
  private Dictionary<string, Music> musicClips;
  public List<Music> builtinMusicClips;

  private bool bEnabled = true;
  private bool bSFXEnabled = true;
  private bool bMusicEnabled = true;

  public static AudioManager Instance
  {
    get { return sInstance; }
  }

  /// <summary>
  /// The static overloads default to managed playback and pass -1 so the sound's own volume and
  /// pitch are used.
  /// </summary>
  public static AudioSource Play (string name)
  {
    return sInstance ? sInstance.PlayClip(name, -1, -1, 0, true) : null;
  }

  public static AudioSource Play (string name, float delay)
  {
    return sInstance ? sInstance.PlayClip(name, -1, -1, delay, true) : null;
  }

  public static AudioSource Play (string name, float delay, bool managed)
  {
    return sInstance ? sInstance.PlayClip(name, -1, -1, delay, managed) : null;
  }

  public static AudioSource Play (string name, float delay, float volume, bool managed)
  {
    return sInstance ? sInstance.PlayClip(name, volume, -1, delay, managed) : null;
  }

  /// <summary>
  /// Per-play overrides for the AudioPlayable PlayClip overload. A volume or pitch of -1 falls back
  /// to the Sound's value, and a non-zero audioLoops sets the source looping and delays the end
  /// callback by that many clip lengths.
  /// </summary>
  public class AudioPlayable
  {
    public string audioName;
    public float audioDelay;
    public ushort audioLoops;
    public float audioVolume = -1;
    public float audioPitch = -1;
  }

  [System.Serializable]
  public class Sound
  {
    public string soundName;
    public AudioClip[] clips;
    public float volume = 1.0f;
    public float pitch = 1.0f;
    /// <summary>
    /// Cap on simultaneous sources counted in sourceTable; a play at the cap returns null.
    /// </summary>
    public int maxInstances = 1;
    public bool playOnAwake = true;
  }

  [System.Serializable]
  public class Music
  {
    public AudioClip clip;
    public float volume = 1.0f;

    public string Name
    {
      get
      {
        return clip == null ? null : clip.name;
      }
    }
  }

  /// <summary>
  /// With no manager instance this is ignored, so an AudioBundle that wakes before the manager
  /// registers nothing.
  /// </summary>
  public static void AddSound (Sound sound)
  {
    if (sInstance)
    {
      sInstance.addSound(sound);
    }
  }

  public static void AddMusic (Music clip)
  {
    if (sInstance)
    {
      sInstance.addMusic(clip);
    }
  }

  public static void ClearMusic ()
  {
    if (sInstance)
    {
      sInstance.clearMusic();
    }
  }

  /// <summary>
  /// Returns whether the sound is registered and writes its live source count, or zero when there
  /// is no instance.
  /// </summary>
  public static bool GetNumClipsPlayingForSound (string sound, ref int numPlaying)
  {
    if (sInstance)
    {
      return sInstance.NumClipsPlayingForSound(sound, ref numPlaying);
    }
    numPlaying = 0;
    return false;
  }

  public static void OnClipCompleted (AudioSource source)
  {
    // The clip name leads back to the sound whose count this source was holding, as PlayClip
    // recorded it in clipMap.
    string soundName = clipMap[source.clip.name];

    sourceTable[soundName]--;
    // A source PlayAt made has an object of its own, which goes with it.
    if (source.gameObject.GetComponent<AudioManager>() == null)
    {
      Destroy(source.gameObject);
    }
    else
    {
      Destroy(source);
    }
  }

  public static bool IsEnabled
  {
    get { return sInstance != null ? sInstance.bEnabled : false; }
  }

  public static void Enable (bool bEnable)
  {
    if (sInstance == null)
    {
      return;
    }

    sInstance.bEnabled = bEnable;
    // Turns SFX on or off together with music, overriding the preferences read in Awake.
    sInstance.EnableMusic(bEnable);
    sInstance.EnableSFX(bEnable);
  }

  public void OnApplicationQuit ()
  {
    sInstance = null;
  }

  void Awake()
  {
    // The first AudioManager to wake stays the instance and survives scene loads; one that a later
    // scene brings goes.
    if (sInstance != null && sInstance != this)
    {
      Destroy(this.gameObject);
      return;
    }
    sInstance = this;
    GameObject.DontDestroyOnLoad(this.gameObject);

    // The tables are built here, so sounds and music can only be added once this Awake has run.
    clipTable = new Dictionary<string, Sound>();
    musicClips = new Dictionary<string, Music>();

    foreach (Music m in builtinMusicClips)
    {
      addMusic(m);
    }

    // The main user's preferences set SFX and music at start; the music flag also sets the mute of
    // a source that SetMusic creates.
    this.bSFXEnabled = User.MainUser().SFXEnabled();
    this.bMusicEnabled = User.MainUser().MusicEnabled();
  }

  /// <summary>
  /// Replaces the looping ambience with the named sound unless that sound already has a live
  /// instance. The old source is released through OnClipCompleted so its count drops, and the new
  /// one is played unmanaged, so no callback ends it. Its playing state follows the old source:
  /// with none before, bWasPlaying stays false and PlayAmbience(false) stops the new source at
  /// once.
  /// </summary>
  public void SetAmbience (string name)
  {
    bool bWasPlaying = false;

    if (ambienceSource != null)
    {
      int numPlaying = 0;
      GetNumClipsPlayingForSound(name, ref numPlaying);

      if (numPlaying > 0)
      {
        return;
      }

      bWasPlaying = ambienceSource.isPlaying;
      OnClipCompleted(ambienceSource);
      ambienceSource = null;
    }
    ambienceSource = Play(name, 0, false);
    if (ambienceSource != null)
    {
      ambienceSource.loop = true;
    }
    PlayAmbience(bWasPlaying);
  }

  /// <summary>
  /// Null sounds, null names and duplicate names are dropped without a warning.
  /// </summary>
  private void addSound (Sound sound)
  {
    if (clipTable != null && sound != null && sound.soundName != null)
    {
      if (!clipTable.ContainsKey(sound.soundName))
      {
        clipTable.Add(sound.soundName, sound);
      }
    }
  }

  private void addMusic (Music clip)
  {
    if (musicClips != null && clip != null && clip.Name != null)
    {
      if (!musicClips.ContainsKey(clip.Name))
      {
        musicClips.Add(clip.Name, clip);
      }
    }
  }

  private void clearMusic()
  {
    if (musicClips != null)
    {
      musicClips.Clear();
    }
  }


  public static bool IsSFXEnabled
  {
    get { return sInstance != null ? sInstance.bSFXEnabled : false; }
  }

  public void EnableSFX(bool bEnable)
  {
    if (sInstance == null)
    {
      return;
    }

    sInstance.bSFXEnabled = bEnable;
    sInstance.EnableAmbience(bEnable);
  }

  public void PauseMusic (bool bPause)
  {
    if (Instance.musicSource == null)
    {
      return;
    }
  }

  public bool IsFadeActive()
  {
    // Unity's object-to-bool conversion makes this true only when musicSource exists and has an
    // AudioFade attached.
    return musicSource && musicSource.GetComponent<AudioFade>();
  }

  private AudioFade ActiveFade
  {
    get { return musicSource.GetComponent<AudioFade>(); }
  }

  public void FadeOutMusic ()
  {
    FadeOutMusic(0.7f);
  }

  /// <summary>
  /// Does nothing unless audio is enabled and music is playing; a fade time of zero stops the music
  /// at once instead of adding a fade.
  /// </summary>
  public void FadeOutMusic (float fadeTime)
  {
    if (!bEnabled)
    {
      return;
    }

    if (musicSource == null)
    {
      return;
    }
    if (musicSource.clip == null)
    {
      return;
    }
    if (!musicSource.isPlaying)
    {
      return;
    }
    if (fadeTime == 0)
    {
      musicSource.Stop();
    }
    else
    {
      AudioFade.CreateFadeOut(musicSource, fadeTime);
    }
  }

  public void FadeInMusic ()
  {
    if (!bEnabled)
    {
      return;
    }

    if (musicSource == null)
    {
      return;
    }
    if (musicSource.isPlaying)
    {
      return;
    }
    if (musicSource.clip == null)
    {
      return;
    }

    if (!musicClips.ContainsKey(musicSource.clip.name))
    {
      return;
    }

    // AudioFade takes the source's current volume as the fade-in target, so the registered volume
    // is set first; e.g. a Music with volume 0.8 rises from 0 to 0.8 over 0.6 s.
    musicSource.volume = musicClips[musicSource.clip.name].volume;

    AudioFade.CreateFadeIn(musicSource, 0.6f);
  }

  // Will fade out the current audio and fade in the new one.
  public void FadeInMusic (string audioName)
  {
    // With no source yet, SetMusic creates one and loads the clip; then, if audio is enabled and
    // the name is registered, the not-playing branch below starts it.
    if (musicSource == null)
    {
      SetMusic(audioName);
    }

    if (!bEnabled)
    {
      return;
    }

    if (!musicClips.ContainsKey(audioName))
    {
      return;
    }

    Music musicToFadeIn = musicClips[audioName];

    if (musicToFadeIn == null)
    {
      FadeOutMusic();
      return;
    }

    // in the case we are playing the correct music but a fade out is occuring,
    // fade back in.
    else if (musicSource.isPlaying)
    {
      // Already playing or fading in the wanted clip, so it is not restarted.
      if (musicSource.clip == musicToFadeIn.clip &&
          (!IsFadeActive() || ActiveFade.IsFadingIn()))
      {
        return;
      }

      // Crossfades over 0.3 s each way: the current clip fades out, then the new clip and its
      // volume are loaded and faded in on the same source.
      AudioFade.CreateFadeOutIn(musicSource, musicToFadeIn, 0.3f);
    }
    else
    {
      SetMusic(audioName);
      FadeInMusic();
    }
  }


  public static bool IsMusicEnabled
  {
    get { return sInstance != null ? sInstance.bMusicEnabled : false; }
  }

  /// <summary>
  /// Mutes rather than stops, so the playback position is kept; PlayMusic does not check this flag.
  /// </summary>
  public void EnableMusic(bool bEnable)
  {
    bMusicEnabled = bEnable;

    if (musicSource != null)
    {
      musicSource.mute = !bEnable;
    }
  }

  private void EnableAmbience(bool bEnable)
  {
    if (ambienceSource != null)
    {
      ambienceSource.mute = !bEnable;
    }
  }

  /// <summary>
  /// Sets every AudioSource on the manager's object to full volume or to silence, not to each
  /// sound's own volume.
  /// </summary>
  private void TurnOnOffAudioSources(bool bOnOff)
  {
    AudioSource[] audios = GetComponents<AudioSource>();

    if (audios == null)
    {
      return;
    }

    float volume = (bOnOff == true) ? 1 : 0;

    for (int i = 0; i < audios.Length; i++)
    {
      audios[i].volume = volume;
    }
  }

  /// <summary>
  /// Creates the looping music source on first use. A clip whose name matches the current one,
  /// ignoring case, leaves the source as it is, and an unregistered name changes nothing. Otherwise
  /// the source is stopped and loaded but not started, which is left to PlayMusic or FadeInMusic.
  /// </summary>
  private void SetMusic(string clipName)
  {
    if (musicSource == null)
    {
      musicSource = gameObject.AddComponent<AudioSource>();
      musicSource.playOnAwake = false;
      musicSource.loop = true;
      musicSource.mute = !bMusicEnabled;
    }
    if (musicSource.clip != null && clipName.ToLower() == musicSource.clip.name.ToLower())
    {
      return;
    }

    if (!musicClips.ContainsKey(clipName))
    {
      return;
    }

    if (musicSource.isPlaying)
    {
      musicSource.Stop();
    }

    musicSource.clip = musicClips[clipName].clip;
    musicSource.volume = musicClips[clipName].volume;
  }

  /// <summary>
  /// Starts or stops the loaded music; a start request while it is already playing is ignored, so
  /// the track does not restart.
  /// </summary>
  public void PlayMusic (bool bPlay)
  {
    if (!bEnabled)
    {
      return;
    }

    if (musicSource != null && musicSource.clip != null)
    {
      if (!bPlay)
      {
        musicSource.Stop();
      }
      else if (!musicSource.isPlaying)
      {
        musicSource.Play();
      }
    }
  }

  /// <summary>
  /// Also gated by the SFX flag, since ambience is played as a sound.
  /// </summary>
  public void PlayAmbience (bool bPlay)
  {
    if (!bEnabled || !bSFXEnabled)
    {
      return;
    }

    if (ambienceSource != null)
    {
      if (!bPlay)
      {
        ambienceSource.Stop();
      }
      else if (!ambienceSource.isPlaying)
      {
        ambienceSource.Play();
      }
    }
  }

  /// <summary>
  /// Static and shared by every play: clipMap maps a played clip's name to its sound name, and
  /// sourceTable counts live sources per sound name.
  /// </summary>
  private static Dictionary<string, string> clipMap = new Dictionary<string, string>();
  private static Dictionary<string, int> sourceTable = new Dictionary<string, int>();

  private AudioSource PlayClip(AudioPlayable playable)
  {
    return PlayClip(playable, true);
  }

  private AudioSource PlayClip (AudioPlayable playable, bool managed)
  {
    if (!bEnabled || !bSFXEnabled)
    {
      return null;
    }

    if (playable == null)
    {
      return null;
    }

    int count = 0;
    Sound sound = null;

    // Does the clip exist
    if (!clipTable.TryGetValue(playable.audioName, out sound))
    {
      Debug.LogWarning("AudioManager.Play: clip named " + playable.audioName + " not found.");
      return null;
    }

    // Has the maximum number of acceptable instance been reached
    if (sourceTable.TryGetValue(sound.soundName, out count))
    {
      // E.g. with maxInstances 1 and one source still counted, count is 1 >= 1, so nothing plays.
      if (count >= sound.maxInstances)
        return null;
    }

    // The count is taken before the source exists and is given back only through OnClipCompleted.
    sourceTable[sound.soundName] = count + 1;

    // Take a random clip from the set
    int n = Random.Range(0, sound.clips.Length);
    // Random.Range with ints excludes the upper bound, so with 3 clips n is 0, 1 or 2.
    AudioClip clip = sound.clips[n];

    clipMap[clip.name] = sound.soundName;

    // Add the audio source
    AudioSource audioSource = gameObject.AddComponent<AudioSource>();
    audioSource.playOnAwake = sound.playOnAwake;
    audioSource.clip = clip;

    if (playable.audioLoops != 0)
    {
      audioSource.loop = true;
    }

    if (playable.audioVolume == -1)
    {
      audioSource.volume = sound.volume;
    }
    else
    {
      audioSource.volume = playable.audioVolume;
    }

    if (playable.audioPitch == -1)
    {
      audioSource.pitch = sound.pitch;
    }
    else
    {
      audioSource.pitch = playable.audioPitch;
    }

    if (managed)
    {
      if (playable.audioDelay > 0)
      {
        // Play(ulong) takes the delay in samples at 44100 Hz whatever the clip's rate, e.g. 0.5 s
        // gives 22050.
        audioSource.Play((ulong)(44100 * playable.audioDelay));
      }
      else
      {
        audioSource.Play();
      }

      AudioCallback.Schedule(audioSource, playable.audioDelay, playable.audioLoops);
    }
    else if (playable.audioDelay > 0)
    {
      // Unmanaged plays reach Play only with a positive delay; with no delay the source is
      // returned unstarted, and no callback will lower its count.
      audioSource.Play((ulong)(44100 * playable.audioDelay));
    }


    return audioSource;
  }

  private AudioSource PlayClip (string name, float volume, float pitch, float delay, bool managed, GameObject host = null)
  {
    if (!bEnabled || !bSFXEnabled)
    {
      return null;
    }

    // Does the requested clip exist?
    if (!clipTable.ContainsKey(name))
    {
      Debug.LogWarning("AudioManager.Play: clip named " + name + " not found.");
      return null;
    }

    Sound sound = clipTable[name];
    int count = 0;

    // Has the maximum number of acceptable instance been reached?
    if (sourceTable.ContainsKey(sound.soundName))
    {
      count = sourceTable[sound.soundName];
      if (count >= sound.maxInstances)
        return null;
    }

    sourceTable[sound.soundName] = count + 1;

    // Take a random clip from the set
    int n = Random.Range(0, sound.clips.Length);
    AudioClip clip = sound.clips[n];

    clipMap[clip.name] = sound.soundName;


    // Add the audio source
    AudioSource audioSource = (host != null ? host : gameObject).AddComponent<AudioSource>();
    audioSource.playOnAwake = sound.playOnAwake;
    audioSource.clip = clip;

    // -1 is the marker for the sound's own volume, as the static Play overloads pass it.
    if (volume == -1)
    {
      audioSource.volume = sound.volume;
    }
    else
    {
      audioSource.volume = volume;
    }

    if (pitch == -1)
    {
      audioSource.pitch = sound.pitch;
    }
    else
    {
      audioSource.pitch = pitch;
    }

    if (managed)
    {
      if (delay > 0)
      {
        audioSource.Play((ulong)(44100 * delay));
      }
      else
      {
        audioSource.Play();
      }

      AudioCallback.Schedule(audioSource, delay);
    }
    else if (delay >= 0)
    {
      // Here an unmanaged play with zero delay still starts, since Play(0) means no delay. Its
      // count is held until the caller passes the source to OnClipCompleted, as SetAmbience does.
      audioSource.Play((ulong)(44100 * delay));
    }

    return audioSource;
  }

  public AudioSource PlayAt (string name, Vector3 point)
  {
    // The source goes on its own object at the point, so the manager's object and its other
    // sources stay put; as a child it survives scene loads with the manager.
    GameObject holder = new GameObject(name);
    holder.transform.parent = transform;
    holder.transform.position = point;
    AudioSource source = PlayClip(name, -1, -1, 0, true, holder);
    // PlayClip returned null because audio is off, the name is unknown or the cap is reached, so
    // the empty holder is removed.
    if (source == null)
    {
      Destroy(holder);
    }
    return source;
  }

  /// <summary>
  /// Reads the count even for an unregistered name, but returns true only for a registered one.
  /// </summary>
  public bool NumClipsPlayingForSound (string sound, ref int numPlaying)
  {
    numPlaying = 0;
    if (sourceTable.ContainsKey(sound))
    {
      numPlaying = sourceTable[sound];
    }

    return clipTable.ContainsKey(sound);
  }
}
