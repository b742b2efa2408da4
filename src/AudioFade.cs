/*
 * Ramps an AudioSource's volume linearly over real time, and can swap in another music clip
 * between a fade-out and a fade-in. The static Create methods store their settings on one
 * component per GameObject, reusing an existing one, so a new fade replaces a running one. Update
 * drives the ramp each frame until it stops the source or restores its volume, then removes itself
 * or chains into the fade-in.
 */
using UnityEngine;

public class AudioFade : MonoBehaviour
{
  enum FadeState
  {
    eFadeIn,
    eFadeOut,
  }

  float mFadeLength = 0.5f;
  FadeState mFadeState;
  AudioSource mFadeSource;
  float mFadeStartTime;
  float mFadeVolume = 1;
  AudioManager.Music mFadeToMusic;

  public bool IsFadingIn ()
  {
    return mFadeState == FadeState.eFadeIn;
  }

  public static void CreateFadeOut(AudioSource audio, float length = 0.5f)
  {
    CreateFade(audio, FadeState.eFadeOut, length);
  }

  public static void CreateFadeIn(AudioSource audio, float length = 0.5f)
  {
    CreateFade(audio, FadeState.eFadeIn, length);
  }

  public static void CreateFadeOutIn(AudioSource audioFrom, AudioManager.Music audioTo, float length = 0.5f)
  {
    CreateFade(audioFrom, FadeState.eFadeOut, length, audioTo);
  }

  static void CreateFade (AudioSource audio, FadeState state, float length, AudioManager.Music fadeToMusic = null)
  {
    if (audio == null)
    {
      return;
    }

    // Fading out a silent source would leave a component that stops nothing, so it is skipped
    // unless new music is to fade in after it.
    if (state == FadeState.eFadeOut && !audio.isPlaying && fadeToMusic == null)
    {
      return;
    }

    AudioFade fade = audio.gameObject.GetComponent<AudioFade>();
    if (fade == null)
    {
      fade = audio.gameObject.AddComponent<AudioFade>();
    }

    fade.mFadeSource = audio;
    fade.mFadeStartTime = Time.realtimeSinceStartup;
    fade.mFadeLength = length;
    fade.mFadeState = state;
    // The source's current volume becomes the target, so callers set it before a fade-in, which
    // then drops the volume to zero.
    fade.mFadeVolume = audio.volume;
    fade.mFadeToMusic = fadeToMusic;

    if (state == FadeState.eFadeIn)
    {
      fade.mFadeSource.volume = 0;
      fade.mFadeSource.Play();
    }
  }

  void Update()
  {
    bool bComplete = true;

    float progress = 1f;

    if (mFadeLength > 0)
    {
      // Real time makes the fade ignore Time.timeScale; e.g. 0.25 s into a 0.5 s fade-out gives
      // progress 0.5 and half the target volume. A length of zero or less finishes on the first
      // Update.
      progress = (Time.realtimeSinceStartup - mFadeStartTime)/mFadeLength;
      bComplete = progress > 1;
    }

    if (!bComplete)
    {
      float fraction = mFadeState == FadeState.eFadeIn ? progress : 1.0f-progress;
      mFadeSource.volume = fraction*mFadeVolume;
    }
    else
    {
      if (mFadeState == FadeState.eFadeOut)
      {
        mFadeSource.Stop();
      }
      else
      {
        mFadeSource.volume = mFadeVolume;
      }

      if (mFadeToMusic != null)
      {
        mFadeSource.clip = mFadeToMusic.clip;
        mFadeSource.volume = mFadeToMusic.volume;
        // The same component is reused with mFadeToMusic reset to null, so the chained fade-in
        // ends by destroying it.
        CreateFade(mFadeSource, FadeState.eFadeIn, mFadeLength);
      }
      else
      {
        DestroyImmediate(this);
      }
    }
  }
}
