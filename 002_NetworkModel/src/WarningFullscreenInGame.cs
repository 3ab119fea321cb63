/*
 * Fullscreen warning shown in game. Pressing the button requests fullscreen and releasing it
 * closes the screen. The screen also closes itself on any frame where fullscreen is on.
 */
using UnityEngine;


public class WarningFullscreenInGame : WarningFullscreen
{
    [SerializeField] GameObject fullscreenBtn;

    void Awake()
    {
        UIEventListener.Get(fullscreenBtn).onPress += onFullscreenPressed;
    }

    void onFullscreenPressed(GameObject go, bool state)
    {
        if (state) {
            Screen.fullScreen = true;
        } else {
            ScreenController.instance.PopScreen();
        }
    }

    void Update()
    {
        // Checked every frame, so fullscreen turned on by any means pops this screen.
        if (Screen.fullScreen) {
            ScreenController.instance.PopScreen();
        }
    }
}
