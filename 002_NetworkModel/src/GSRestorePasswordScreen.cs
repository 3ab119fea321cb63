/*
 * Drives a password-restore screen with three views that replace one another: the e-mail form, a
 * loading indicator and a success message, switched only through SetState. OnPush clears any old
 * warning and shows the form. The restore button checks the e-mail locally and, if it passes,
 * starts a coroutine that shows loading, calls Championship.Instance.PasswordRestore and polls a
 * flag until the callback fires. A null response or any result other than SUCCESS returns to the
 * form with a warning; success fills the entered address into the message template. Both cancel
 * buttons pop the top screen.
 */
using System.Collections;
using com.cyrevex.dragracing;
using com.cyrevex.dragracing.protocol.championship;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class GSRestorePasswordScreen : IScreen {
    #region Fields
    /// <summary>
    /// Inspector-set texts used for every warning and for the success message; see MessageTamplate
    /// below.
    /// </summary>
    [Header("Warning messages")]
    [SerializeField] private MessageTamplate _messageTemplate;
    /// <summary>
    /// Cleared on each push and written when validation or the request fails; a new attempt does
    /// not clear it, so an earlier warning stays until another overwrites it.
    /// </summary>
    [SerializeField] private UILabel _warningLabel;

    [Header("Message")]
    [SerializeField] private UILabel _successLabel;

    [Header("Buttons")]
    [SerializeField] private UIButton _buttonCancelInRestore;
    /// <summary>
    /// Both cancel buttons get the same handler in Awake, but only the restore-view one is toggled
    /// by SetState.
    /// </summary>
    [SerializeField] private UIButton _buttonCancelInSuccess;
    [SerializeField] private UIButton _buttonRestore;

    [Header("Containers")]
    [SerializeField] private GameObject _restoreContainer;
    [SerializeField] private GameObject _successContainer;
    [SerializeField] private GameObject _loadingContainer;

    [Header("Input")]
    [SerializeField] private UIInput _emailInput;
    #endregion
    #region Unity functions
    /// <summary>
    /// Handlers are attached here rather than in OnPush, so pushing the screen again adds no
    /// duplicate listeners.
    /// </summary>
    private void Awake() {
        _buttonCancelInRestore.AddOnClick(onCancelClick);
        _buttonCancelInSuccess.AddOnClick(onCancelClick);
        _buttonRestore.AddOnClick(onRestoreClick);
    }

    public override void OnPush() {
        base.OnPush();
        _warningLabel.text = string.Empty;
        SetState(State.Restore);
    }
    #endregion
    #region Buttons handler
    /// <summary>
    /// Public entry for the restore button; an invalid e-mail stops here with a warning and no
    /// request is sent.
    /// </summary>
    public void onRestoreClick() {
        if (!checkFieldsValueValid())
            return;
        // StartCoroutine runs the coroutine up to its first yield at once, so SetState(Loading)
        // hides the restore button before this method returns.
        StartCoroutine(TryRestoreAsync());
    }
    #endregion
    #region private functions
    private bool checkFieldsValueValid() {
        // Only the address format is checked here; whether the user exists is decided by the
        // server response.
        if (!_emailInput.value.IsEmail()) {
            _warningLabel.text = _messageTemplate.incorrectEmail;
            return false;
        }
        return true;
    }

    private IEnumerator TryRestoreAsync() {
        SetState(State.Loading);

        // The callback may arrive on a later frame; the lambda captures these locals, and the loop
        // below waits on isLoading.
        bool isLoading = true;
        string email = _emailInput.value;
        PasswordRestoreResponse response = null;
        Championship.Instance.PasswordRestore(email, result => {
            response = result;
            isLoading = false;
        });


        // Polls once per frame; if the callback is never invoked the screen stays in the loading
        // view.
        while (isLoading)
            yield return null;

        // A null response is handled like a generic failure: the form returns with the error text.
        if (response == null) {
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.error;
            yield break;
        }

        // The missing-user result is checked first so it gets its own message; every other
        // non-SUCCESS result falls through to the generic error.
        if (response.Result == PasswordRestoreResult.USER_IS_NOT_EXISTS) {
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.userIsNotExist;
            yield break;
        }
        if (response.Result != PasswordRestoreResult.SUCCESS) {
            SetState(State.Restore);
            _warningLabel.text = _messageTemplate.error;
            yield break;
        }
        SetState(State.Success);
        _successLabel.text = _messageTemplate.successMessageTemplate.Replace("#<e-mail>#", _emailInput.value);
    }

    private void onCancelClick() {
        ScreenController.instance.PopScreen(1);
    }

    private void SetState(State state) {
        switch (state) {
            case State.Restore:
                _buttonCancelInRestore.gameObject.SetActive(true);
                _buttonRestore.gameObject.SetActive(true);
                _restoreContainer.SetActive(true);
                _successContainer.SetActive(false);
                _loadingContainer.SetActive(false);
                break;
            case State.Loading:
                _buttonCancelInRestore.gameObject.SetActive(false);
                _buttonRestore.gameObject.SetActive(false);
                _restoreContainer.SetActive(false);
                _successContainer.SetActive(false);
                _loadingContainer.SetActive(true);
                break;
            case State.Success:
                _buttonCancelInRestore.gameObject.SetActive(false);
                _buttonRestore.gameObject.SetActive(false);
                _restoreContainer.SetActive(false);
                _successContainer.SetActive(true);
                _loadingContainer.SetActive(false);
                break;
            default:
                throw new System.NotImplementedException("Haven't implementation for state: " + state);
        }
    }
    #endregion
    #region private classes
    private enum State {
        Restore,
        Loading,
        Success
    }

    /// <summary>
    /// Serializable so Unity stores these strings on the component; successMessageTemplate needs
    /// the #&lt;e-mail&gt;# token for the address to appear.
    /// </summary>
    [System.Serializable]
    private struct MessageTamplate {
        [Header("Add #<e-mail># to replace user e-mail")]
        public string successMessageTemplate;
        public string incorrectEmail;
        public string userIsNotExist;
        public string error;
    }
    #endregion
}
