/*
 * Tutorial fullscreen warning: pressing the button requests fullscreen, and releasing it swaps the
 * fullscreen prompt for the escape panel instead of closing the screen.
 */
using UnityEngine;


public class WarningFullscreenTutor : WarningFullscreen
{
    [SerializeField] GameObject fullscreenRoot;
    [SerializeField] GameObject fullscreenBtn;
    [SerializeField] GameObject escapeRoot;

    void Awake()
    {
        UIEventListener.Get(fullscreenBtn).onPress += onFullscreenPressed;
    }

    void onFullscreenPressed(GameObject go, bool state)
    {
        if (state) {
            // Unlike the in-game variant, nothing here pops the screen once fullscreen turns on.
            Screen.fullScreen = true;
        } else {
            fullscreenRoot.SetActive(false);
            escapeRoot.SetActive(true);
        }
    }
}
