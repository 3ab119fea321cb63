/*
 * Static helpers read settings from the most recently awakened holder: updateEngine swaps in the
 * holder's engine AudioSource transform when one is set, and GearSound returns true when no holder
 * exists.
 */
using UnityEngine;

public class SoundsSettingsHolder : MonoBehaviour
{
    static SoundsSettingsHolder _instance;
    public static Transform updateEngine(Transform engineSounds)
    {
        return (_instance && _instance.engineSettings) ? _instance.engineSettings.transform : engineSounds;
    }

    public AudioSource engineSettings;
    static public SoundsSettingsHolder Instance { get { return _instance; } }
    
    public bool gearSound = false;
    void Awake()
    {
        _instance = this;
    }
    void Destroy()
    {
        if (_instance == this)
            _instance = null;
    }
    public static bool GearSound() { return _instance ? _instance.gearSound : true; }
	// Update is called once per frame
	void Update () {
	}
}
