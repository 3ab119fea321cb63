/*
 * Shared base for car showers. It holds the 3D logo root and the appear sounds, and remembers the
 * screen of the last appearance so the sound plays once per screen, or every time when there is no
 * ScreenController.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarShowerBase:MonoBehaviour
{
    public GameObject logo3D;
    public List<AudioClip> appearSounds = new List<AudioClip>();

    protected string lastScreen = string.Empty;

    protected bool needFadeOutSound
    {
        get
        {
            return ScreenController.instance == null || ScreenController.instance.currentScreen != lastScreen;
        }
    }

    protected void UpdateLastScreen()
    {
        lastScreen = ScreenController.instance ? ScreenController.instance.currentScreen : string.Empty;
    }
}
