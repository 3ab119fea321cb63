// Stand-in for the Immersion TouchSense haptics SDK (global TouchSense): there is no haptic device here,
// so effects do nothing.
using UnityEngine;

public class TouchSense : MonoBehaviour
{
    static TouchSense _instance;

    /// <summary>The one TouchSense component, created on first use.</summary>
    public static TouchSense instance =>
        _instance != null ? _instance : (_instance = new GameObject("TouchSense").AddComponent<TouchSense>());

    /// <summary>Wakes the haptics engine so the first effect starts without delay.</summary>
    public void Void() { }

    public void playBuiltinEffect(int effectId) { }

    public void stopPlayingBuiltinEffect() { }
}
