/*
 * Screen whose optional button opens the privacy policy page in the system browser.
 */
using UnityEngine;

public class PolicyUpdate : IScreen {
    public UIButton urlButton;

    private void Start() {
        if (urlButton) {
            urlButton.onClick.Add(new EventDelegate(OpenUrl));
        }
    }

    private void OpenUrl() {
        Application.OpenURL("http://studio.example/about-us/privacy-policy/");
    }
}
