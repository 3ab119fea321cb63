/*
 * On TV builds, clicking the input opens GSOnScreenKeyboard prefilled with its current value.
 * Confirmed text is then written back and onChange fired.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIInput))]
public class GSInputGamepad : MonoBehaviour {

    private UIInput _uiInput;

    private void Start () {
        enabled = Settings.TvVersion;
        if (!enabled)
            return;
        _uiInput = GetComponent<UIInput>();
    }

    private void OnClick()
    {
        // _uiInput is only fetched when Start leaves the component enabled.
        if (!enabled)
            return;

        Action<string> callback = (value) =>
        {
            if (value == null)
                return;
            _uiInput.value = value;
            EventDelegate.Execute(_uiInput.onChange);
        };

        var initialText = _uiInput.value;
        GSOnScreenKeyboard.Show(callback, _uiInput.inputType == UIInput.InputType.Password, initialText);
    }
}
