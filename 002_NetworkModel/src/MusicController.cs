/*
 * Describes one music context. The ScriptableObject holds a clip list, and the component carries
 * the fade, volume, priority and id settings that MusicPlayer copies. Enabling a controller pushes
 * it onto MusicPlayer's stack and disabling pops it, so the music follows which controllers are
 * enabled. The clip asset is loaded by name on first access and unloaded on disable.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "MusicController")]
public class MusicControllerAsset : ScriptableObject
{
    public List<AudioClip> musicClips = null;
}

public class MusicController : MonoBehaviour
{
    public string                       assetName = null;
    public bool                         loopSingle = false;

    public float                        fadeOut = 0.05f;
    public float                        fadeIn = 0.05f;
    public float                        longCarFadeOut = 0.40f;
    public float                        carFadeIn = 0.05f;
    public float                        pitchFade = -48.0f;
    public float                        volume = 1.0f;
    public float                        musicSwitchTime = 1.0f;

    public int                          priority = 100;
    public int                          id = -1;

    private MusicControllerAsset        _asset = null;

    private string                      assetNameForPlatform
    {
        get
        {
            // The first value is overwritten, so the path is always Tricolor/ followed by
            // assetName.
            string platformName = "FettyWap";
            platformName = "Tricolor";
            return string.Format("{0}/{1}", platformName, assetName);
        }
    }

    public List<AudioClip>              clips
    {
        get
        {
            // Loads on first access. If the load returns null, reading musicClips on the next line
            // throws.
            if (_asset == null)
            {
                _asset = ResourcesLoader.Load<MusicControllerAsset>(assetNameForPlatform);
            }
            return _asset.musicClips;
        }
    }

    void                                OnEnable()
    {
        MusicPlayer.Push(this);
    }

    void                                OnDisable()
    {
        MusicPlayer.Pop(this);

        // Unloads only when clips were accessed while enabled.
        if (_asset != null)
            ResourcesLoader.UnloadAsset(_asset);
    }
}
