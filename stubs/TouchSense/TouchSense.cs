// Stand-in for the Immersion TouchSense haptics SDK (global TouchSense): there is no haptic device here;
// the component keeps which built-in effect is playing.
using UnityEngine;

public class TouchSense : MonoBehaviour
{
    static TouchSense _instance;

    /// <summary>The one TouchSense component, created on first use.</summary>
    public static TouchSense instance =>
        _instance != null ? _instance : (_instance = new GameObject("TouchSense").AddComponent<TouchSense>());

    /// <summary>Id of the built-in effect playing now, -1 when none.</summary>
    internal int playingEffect { get; private set; } = -1;
    internal bool initialized { get; private set; }

    /// <summary>Wakes the haptics engine so the first effect starts without delay.</summary>
    public void Void() => initialized = true;

    public void playBuiltinEffect(int effectId)
    {
        initialized = true;
        playingEffect = effectId;
    }

    public void stopPlayingBuiltinEffect() => playingEffect = -1;
}
