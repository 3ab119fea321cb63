// Stand-in for the Immersion TouchSense haptics SDK (global TouchSense): a built-in effect plays on the device's
// vibrator (the engine stand-in's Handheld), as the SDK's effects play on the phone's motor.
using UnityEngine;

public class TouchSense : MonoBehaviour
{
    static TouchSense _instance;

    /// <summary>The one TouchSense component, created on first use.</summary>
    public static TouchSense instance =>
        _instance != null ? _instance : (_instance = new GameObject("TouchSense").AddComponent<TouchSense>());

    /// <summary>Wakes the haptics engine so the first effect starts without delay.</summary>
    public void Void() { }

    public void playBuiltinEffect(int effectId) => Handheld.Vibrate();

    public void stopPlayingBuiltinEffect() { }
}
