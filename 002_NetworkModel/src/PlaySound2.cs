/*
 * Plays UI sounds for a widget. It plays a random show clip on enable, a press clip on press (or
 * on click for the TV version), a hide clip on disable, and a looping background clip through its
 * own AudioSource. Per-clip volume and pitch come from a dictionary keyed by clip name. Unity
 * can't serialize that dictionary, so the serialization callbacks mirror it into two parallel
 * hidden lists. The static disableSound flag silences every instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaySound2 : MonoBehaviour, ISerializationCallbackReceiver
{
    [System.Serializable]
    public class SoundSettings
    {
        public float volume = 1.0f;
        public float pitch = 1.0f;
    }

    private AudioSource                         _audioSource;
    public static bool                          disableSound = false;

    public List<AudioClip>                      showSound = new List<AudioClip>();
    public List<AudioClip>                      pressSound = new List<AudioClip>();
    public List<AudioClip>                      hideSound = new List<AudioClip>();
    public List<AudioClip>                      background = new List<AudioClip>();

    [HideInInspector]
    [SerializeField]
    private List<string>                        settingsKeys = new List<string>();
    [HideInInspector]
    [SerializeField]
    private List<SoundSettings>                 settingsValues = new List<SoundSettings>();

    /// <summary>
    /// Adds an AudioSource on first use. OnDisable's Stop adds one even when there is no background
    /// clip.
    /// </summary>
    AudioSource                                 audioSource
    {
        get
        {
            if (!_audioSource)
            {
                _audioSource = gameObject.AddComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    public Dictionary<string, SoundSettings>    settings = new Dictionary<string, SoundSettings>();

    public void                                 OnEnable()
    {
        if (disableSound)
            return;
        PlayRandomSound(showSound);
        if (background.Count > 0)
        {
            var bgClip = background.Random();
            audioSource.clip = bgClip;
            audioSource.loop = true;
            // Stored settings apply only when the chosen clip's name has an entry; otherwise the
            // source keeps its current volume and pitch.
            if (settings.ContainsKey(bgClip.name))
            {
                audioSource.volume = settings[bgClip.name].volume;
                audioSource.pitch = settings[bgClip.name].pitch;
            }

            // The background follows the sound setting at enable time; nothing in this component
            // reacts to later changes.
            if (Settings.Instance.soundEnabled)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }

    public void                                 OnPress(bool pressed)
    {
        if (disableSound)
            return;
        if (pressed)
        {
            PlayRandomSound(pressSound);
        }
    }

    public void                                 OnClick()
    {
        // On the TV version, a click counts as a press.
        if (Settings.TvVersion)
        {
            OnPress(true);
        }
    }

    public void                                 OnDisable()
    {
        if (disableSound)
            return;
        PlayRandomSound(hideSound);
        audioSource.Stop();
    }

    public void                                 PlayRandomSound(List<AudioClip> sounds)
    {
        if (disableSound)
            return;
        // A null pick plays nothing. Clips without a settings entry use PlaySound's defaults.
        AudioClip clip = sounds.Random();
        if (clip != null)
        {
            if (settings.ContainsKey(clip.name))
            {
                NGUITools.PlaySound(clip, settings[clip.name].volume, settings[clip.name].pitch);
            }
            else
            {
                NGUITools.PlaySound(clip);
            }
        }
    }


    /// <summary>
    /// Rebuilds both lists from the dictionary in the same pass, keeping keys and values
    /// index-aligned.
    /// </summary>
    public void                                 OnBeforeSerialize()
    {
        settingsKeys.Clear();
        settingsValues.Clear();
        foreach (var def in settings)
        {
            settingsKeys.Add(def.Key);
            settingsValues.Add(def.Value);
        }
    }

    public void                                 OnAfterDeserialize()
    {
        settings.Clear();
        // Pairs entries by index. A duplicate key makes Add throw, and a values list shorter than
        // the keys list makes the indexer throw.
        for (int i = 0; i < settingsKeys.Count; ++i)
        {
            settings.Add(settingsKeys[i], settingsValues[i]);
        }
    }
}
