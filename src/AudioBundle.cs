/*
 * Carries music and sound definitions into the AudioManager. On Awake it registers each non-null
 * entry and then destroys its own object. OnMusicLoaded swaps the music table for the one a loaded
 * object brings.
 */
using UnityEngine;

public class AudioBundle : AssetBundleBase
{
  public const string kMusicLight = "AudioBundleMusicMenu";
  public const string kMusicDark = "AudioBundleMusicDark";
  public const string kMusicMenu = "AudioBundleMusicMenu";

  public AudioManager.Music[] music;
  public AudioManager.Sound[] sounds;

  public static void OnMusicLoaded (Object obj)
  {
    GameObject go = obj as GameObject;
    if (go == null)
    {
      Debug.LogWarning("Music bundle failed to load music asset.");
      return;
    }

    // The table is emptied before instantiating, so the new object's Awake fills a clean music
    // table.
    AudioManager.ClearMusic();

    GameObject.Instantiate(obj);
  }

  void Awake ()
  {
    foreach (AudioManager.Music m in this.music)
    {
      if (m != null)
      {
        AudioManager.AddMusic(m);
      }
    }

    foreach (AudioManager.Sound s in this.sounds)
    {
      if (s != null)
      {
        AudioManager.AddSound(s);
      }
    }

    Destroy(this.gameObject);
  }
}
