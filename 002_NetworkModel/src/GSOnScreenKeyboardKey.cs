/*
 * One key of the on-screen keyboard. Its Code decides the action, and FromLabel keys cache their
 * child label text in Awake. Clicks go to GSOnScreenKeyboard.OnButtonPressed, and Select hands the
 * key's TvOSNavigation to a TV input controller.
 */
using UnityEngine;

public class GSOnScreenKeyboardKey : MonoBehaviour {
    public enum Code {
        FromLabel,
        Shift,
        Backspace,
        Space,
        SwitchToAlphabet,
        SwitchToSymbols,
        ArrowLeft,
        ArrowRight,
        Enter
    }

    [SerializeField] private Code _code;

    private string _text = string.Empty;

    public Code code {
        get {
            return _code;
        }
    }

    public string text {
        get {
            return _text;
        }
    }

    private void Awake() {
        // Only FromLabel keys read a label, and the search includes inactive children. Other keys,
        // and keys without a label, keep an empty text.
        if (_code == Code.FromLabel) {
            UILabel label = GetComponentInChildren<UILabel>(true);
            if (label != null)
                _text = label.text;
        }
    }

    public void OnClick() {
        GSOnScreenKeyboard.OnButtonPressed(this);
    }

    public void Select(TvOSInputController inputController)
    {
        TvOSNavigation navigation = GetComponentInChildren<TvOSNavigation>(true);
        if(navigation != null)
        {
            inputController.Select(navigation);
        }
    }
}
