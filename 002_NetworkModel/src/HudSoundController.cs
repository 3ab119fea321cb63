/*
 * Connects the sound and music toggle buttons to Settings. Start loads the saved values into the
 * buttons, and each click writes the new value back, saves the profile and applies it. The panel
 * is shown only if isTutor was set before Start, and the flag is cleared right after.
 */
using UnityEngine;


public class HudSoundController : MonoBehaviour
{
  [SerializeField]
  private HUDSoundButton sound;
  [SerializeField]
  private HUDSoundButton music;
  public static bool isTutor = false;

  void Start()
  {
    gameObject.SetActive(isTutor);
    isTutor = false;
    sound.OnBtnClick += UpdateSound;
    music.OnBtnClick += UpdateMusic;

    sound.value = Settings.Instance.soundEnabled;
    music.value = Settings.Instance.MusicEnabled;
  }

  protected void UpdateSound()
  {
    var lastValue = Settings.Instance.soundEnabled;
    Settings.Instance.soundEnabled = sound.value;
    Settings.Instance.SaveProfile();
    Settings.Instance.Apply();
    // The press sound plays only when sound goes from off to on.
    if (sound.value && !lastValue)
    {
      sound.GetComponent<PlaySound2>().OnPress(true);
    }
  }

  protected void UpdateMusic()
  {
    if (!ExternalMusicPlayer.isPlaying)
    {
      Settings.Instance.musicEnabled = music.value;
    }

    Settings.Instance.SaveProfile();
    Settings.Instance.Apply();
  }
}
