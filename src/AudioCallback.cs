/*
 * Reports the end of a clip to AudioManager: Schedule attaches a one-shot component to the
 * source's object, which fires once after the clip's total play time and then removes itself.
 */
using System;
using UnityEngine;


public class AudioCallback : MonoBehaviour
{
  AudioSource source;

  // Default to a single loop with no delay
  public static void Schedule (AudioSource source)
  {
    AudioCallback.Schedule(source, 0);
  }

  // Default to a single loop
  public static void Schedule (AudioSource source, float delay)
  {
    AudioCallback.Schedule(source, delay, 1);
  }

  public static void Schedule (AudioSource source, float delay, ushort audioLoops)
  {
    if (source == null || source.clip == null)
    {
      return;
    }

    AudioCallback cb = source.gameObject.AddComponent<AudioCallback>();
    cb.source = source;

    Action action = cb.OnDone;
    // The wait is clip length times loops plus delay; e.g. a 2 s clip with 3 loops and a 0.5 s
    // delay waits 6.5 s, and zero loops waits only the delay.
    cb.Invoke(action.Method.Name, source.clip.length * audioLoops + delay);
  }

  void OnDone ()
  {
    AudioManager.OnClipCompleted(source);
    Destroy(this);
  }
}
