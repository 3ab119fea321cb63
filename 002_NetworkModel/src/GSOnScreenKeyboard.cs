/*
 * Runs one on-screen keyboard screen that collects text for a callback. Show pushes the screen and
 * sets password mode, initial text and the callback. OnPush registers the static instance and
 * focuses the key labelled "1" for a TV input controller. Key components forward clicks through
 * the static OnButtonPressed, which inserts text, moves the caret or swaps layouts. Enter delivers
 * the text and Hide delivers null, both through HideImpl, which pops the screen.
 */
using System;
using UnityEngine;

public class GSOnScreenKeyboard : IScreen {
    [SerializeField] private UIInput input;

    [Header("Keyboards")]
    [SerializeField] private GameObject keyboardAlphabetLowerCase;
    [SerializeField] private GameObject keyboardAlphabetUpperCase;
    [SerializeField] private GameObject keyboardSymbols;

    /// <summary>
    /// Set in OnPush and cleared in OnPop. Show refuses while it is non-null, and the static Hide
    /// and OnButtonPressed do nothing while it is null.
    /// </summary>
    private static GSOnScreenKeyboard instance;
    private Action<string> OnInputFinished;
    private PlaySound2 playSoundInstance;

    public static void Show(Action<string> onInputFinished, bool passwordMode = false, string initialText = "") {
        // A second Show while a keyboard is open only logs a warning, and its callback is never
        // called.
        if (instance != null) {
            Debug.LogWarning("Only one on-screen keyboard is allowed");
            return;
        }

        GSOnScreenKeyboard screen = ScreenController.instance.PushScreen<GSOnScreenKeyboard>(false);
        if (screen == null) {
            Debug.LogError("On screen keyboard screen is not created");
            return;
        }

        screen.input.inputType = passwordMode ? UIInput.InputType.Password : UIInput.InputType.Standard;
        screen.input.value = initialText;
        screen.OnInputFinished = onInputFinished;
    }

    public static void Hide() {
        if (instance != null)
            instance.HideImpl(null);
    }
    
    public override void OnPush() {
        instance = this;
        playSoundInstance = GetComponent<PlaySound2>();
        // Opens on the lower-case layout with focus on the FromLabel key whose text is "1".
        SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.FromLabel, "1");
        // OnSelect is sent as a message so the input acts as focused while the keyboard is up.
        // OnPop sends the matching false.
        input.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
    }

    public override void OnPop() {
        input.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        instance = null;
    }

    void SetActiveKeyboard(GameObject keyboard, GSOnScreenKeyboardKey.Code desiredCode, string desiredText = null)
    {
        // Exactly one of the three layouts stays active. This comes before the key search because
        // GetComponentsInChildren without includeInactive skips inactive objects.
        keyboardAlphabetLowerCase.SetActive(keyboard == keyboardAlphabetLowerCase);
        keyboardAlphabetUpperCase.SetActive(keyboard == keyboardAlphabetUpperCase);
        keyboardSymbols.SetActive(keyboard == keyboardSymbols);

        TvOSKeyboardMediator mediator = GetComponent<TvOSKeyboardMediator>();
        // Focus only moves when a TvOSKeyboardMediator with an input controller exists. Otherwise
        // the layout switches and selection is left alone.
        if(mediator != null)
        {
            TvOSInputController controller = mediator.GetInputController();
            if(controller != null)
            {
                GSOnScreenKeyboardKey[] keys = keyboard.GetComponentsInChildren<GSOnScreenKeyboardKey>();
                foreach(GSOnScreenKeyboardKey key in keys)
                {
                    if(key.code == desiredCode)
                    {
                        // Without desiredText, the first key with the wanted code is selected.
                        // With it, the label must also match, as "1" does in OnPush.
                        if(desiredText == null || key.text == desiredText)
                        {
                            key.Select(controller);
                            break;
                        }
                    }
                }
            }
        }
    }

    void HideImpl(string result) {
        input.Cleanup();
        ScreenController.instance.PopScreen();
        // The callback is cleared after its call, so it fires at most once per Show: Hide passes
        // null, Enter passes input.value.
        if (OnInputFinished != null) {
            OnInputFinished(result);
            OnInputFinished = null;
        }
    }

    void OnButtonPressedImpl(GSOnScreenKeyboardKey key) {
        if (playSoundInstance != null)
            playSoundInstance.OnClick();

        // FromLabel keys insert their cached label text. Layout switches focus the key that
        // switches back, and Enter finishes input.
        if (key.code == GSOnScreenKeyboardKey.Code.FromLabel)
            input.Insert(key.text);
        else if (key.code == GSOnScreenKeyboardKey.Code.Shift) {
            // Shift alternates between the two alphabet layouts and keeps focus on the Shift key.
            // Any layout other than lower case leads to lower case.
            if (keyboardAlphabetLowerCase.activeSelf)
                SetActiveKeyboard(keyboardAlphabetUpperCase, GSOnScreenKeyboardKey.Code.Shift);
            else
                SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.Shift);
        } else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToSymbols)
            SetActiveKeyboard(keyboardSymbols, GSOnScreenKeyboardKey.Code.SwitchToAlphabet);
        else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToAlphabet)
            SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.SwitchToSymbols);
        else if (key.code == GSOnScreenKeyboardKey.Code.ArrowLeft)
            input.ProcessLeftArrow();
        else if (key.code == GSOnScreenKeyboardKey.Code.ArrowRight)
            input.ProcessRightArrow();
        else if (key.code == GSOnScreenKeyboardKey.Code.Backspace)
            input.ProcessBackspace();
        else if (key.code == GSOnScreenKeyboardKey.Code.Space)
            input.Insert(" ");
        else if (key.code == GSOnScreenKeyboardKey.Code.Enter)
            HideImpl(input.value);
    }

    /// <summary>
    /// Entry point for GSOnScreenKeyboardKey.OnClick. A press that arrives with no open keyboard is
    /// dropped.
    /// </summary>
    public static void OnButtonPressed(GSOnScreenKeyboardKey key) {
        if (instance != null)
            instance.OnButtonPressedImpl(key);
    }
}
