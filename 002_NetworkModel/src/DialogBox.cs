/*
 * A yes/no dialog reused as a single screen instance. The static Show gets it from
 * ScreenController, fills the header, body and button texts, stores the callback and question
 * type, and pushes it. Either button first pops the top screen and then invokes the callback, with
 * true for done and false for cancel. DialogBoxText bundles the same texts as a serializable value
 * for the inspector.
 */
using System;
using UnityEngine;

public class DialogBox : IScreen
{
    [SerializeField]
    [Header("Buttons")]
    private UIButton _doneButton;

    [SerializeField]
    private UIButton _cancelButton;

    [SerializeField]
    [Header("Labels")]
    private UILabel _headerLabel;

    [SerializeField]
    private UILabel _mainLabel;

    [SerializeField]
    private UILabel _doneButtonLabel;

    [SerializeField]
    private UILabel _cancelButtonLabel;

    [SerializeField]
    [Header("Default texts")]
    private string _doneButtonTextDefault;

    [SerializeField]
    private string _cancelButtonTextDefault;

    /// <summary>
    /// Replaced on every Show. NonSerialized keeps Unity from serializing the delegate.
    /// </summary>
    [NonSerialized]
    private Action<bool> _callBack;

    /// <summary>
    /// Set by Show so other code can read which kind of question the open dialog asks; it defaults
    /// to Any.
    /// </summary>
    public QuestionType questionType { get; private set; }

    public enum QuestionType
    {
        Any,
        ChangeAccount
    }

    private void Start()
    {
        _doneButton.AddOnClick(new EventDelegate(OnDoneClick));
        _cancelButton.AddOnClick(new EventDelegate(OnCancelClick));
    }

    private void OnDoneClick()
    {
        Release(true);
    }

    private void OnCancelClick()
    {
        Release(false);
    }

    private void Release(bool result)
    {
        ScreenController.instance.PopScreen(1);
        _callBack.SafetyInvoke(result);
    }

    public static IScreen Show(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null, Action<bool> callBack = null, QuestionType questionType = QuestionType.Any)
    {
        // Returns null without showing anything when no ScreenController exists, so callers must
        // handle a null result.
        if (ScreenController.instance == null)
        {
            Debug.LogError("Can't create DialogBox. ScreenController is NULL");
            return null;
        }

        var dialog = ScreenController.instance.GetScreen<DialogBox>(checkLazy: true);
        dialog.SetTexts(headerText, mainText, doneButtonText, cancelButtonText);
        dialog._callBack = callBack;
        dialog.questionType = questionType;

        return ScreenController.instance.PushScreen(dialog.name, false, true);
    }

    public static IScreen Show(DialogBoxText dialogBoxText, Action<bool> callBack = null, QuestionType questionType = QuestionType.Any)
    {
        return Show(dialogBoxText.Header, dialogBoxText.MainText, dialogBoxText.DoneText, dialogBoxText.CancelText, callBack, questionType);
    }

    private void SetTexts(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null)
    {
        _headerLabel.text = headerText;
        _mainLabel.text = mainText;
        // A null or empty button text falls back to the inspector default, so passing null keeps
        // the standard wording.
        _doneButtonLabel.text = doneButtonText.IsNullOrEmpty()
            ? _doneButtonTextDefault
            : doneButtonText;

        _cancelButtonLabel.text = cancelButtonText.IsNullOrEmpty()
            ? _cancelButtonTextDefault
            : cancelButtonText;
    }
}

[Serializable]
public class DialogBoxText
{
    public string Header;

    public string MainText;

    [Tooltip("stay empty for use default value")]
    public string DoneText;

    [Tooltip("stay empty for use default value")]
    public string CancelText;
}
