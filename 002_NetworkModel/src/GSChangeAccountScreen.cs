/*
 * Runs a screen that logs the player into another account, creates a new account, or ties an email
 * and password to the current account. Which of these it does depends on the static mode that
 * Setup stores before the screen is shown. OnEnable calls Init, which records whether a connection
 * exists, resets the inputs, and picks labels, containers and tab order for the mode. The done
 * button validates the fields in order and then starts one of three coroutines that call the login
 * helper and the championship service, turning failures into warnings through the SetWarningText
 * overloads. Cancel either pops the screen or, after a change attempt made while connected, logs
 * back in and checks the last save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using UnityEngine;

public class GSChangeAccountScreen : IScreen
{
    /// <summary>
    /// Shared by every validation and server message. SetWarningText hides it for null or empty
    /// text and does nothing at all if it is unassigned.
    /// </summary>
    [SerializeField] private UILabel WarningLabel;
    [SerializeField] private UILabel SuccessLabel;
    [SerializeField] private UnityEngine.GameObject ConfirmEmailContainer;
    [SerializeField] private UILabel HeaderLabel;

    [Header("TopPanel")]
    [SerializeField] private UnityEngine.GameObject TopPanel;
    [SerializeField] private UnityEngine.GameObject TopLabel;

    [Header("nick name")]
    [SerializeField] private UIInput NickNameInputField;
    [SerializeField] private UnityEngine.GameObject NickNameContainer;

    [Header("email")]
    [SerializeField] private UIInput EmailInputField;

    [Header("password")]
    [SerializeField] private UIInput PasswordInputField;
    [SerializeField] private UIInput PasswordConfirmInputField;
    [SerializeField] private UIButton ButtonPasswordRestore;

    [Header("Submit")]
    [SerializeField] private UIButton ButtonDone;
    [SerializeField] private UIButton ButtonCancel;
    [SerializeField] private UnityEngine.GameObject LoadingContainer;
    [SerializeField] private UILabel ButtonDoneText;
    [SerializeField] private UIButton ButtonEnter;
    /// <summary>
    /// SetHeader uses the first entry whose Mode equals the current mode. With no match, the header
    /// keeps whatever text it already had.
    /// </summary>
    [SerializeField] private List<TextByGSChngeAccountScreenMode> headerByMode = new List<TextByGSChngeAccountScreenMode>();

    [Header("Help texts")]
    [SerializeField] private string TextNotCorrectEmail = "NOT CORRECT EMAIL";

    [SerializeField] private string TextNotCorrecrUserNameOrPasswor = "INCORRECT EMAIL ADDRESS OR PASSWORD";
    [SerializeField] private string TextUnexpectedError = "AN UNEXPECTED ERROR HAS OCCURRED";
    [SerializeField] private string TextPasswordIsDifferent = "PASSWORD IS DIFFERENT";
    [SerializeField] private string TextPasswordDescription = "PASSWORD MUST CONTAIN AT LEAST ONE LETTER, AT LEAST ONE NUMBER, AND BE LONGER THAN SIX CHARATERS";
    [SerializeField] private string TextConnectionError = "CONNECTION ERROR";
    [SerializeField] private string TextDuplicationUserNameError = "CURRENT EMAIL ALLREADY IN USE";
    [SerializeField] private string TextNotCorrectNickName = "NICK NAME IS NOT ALLOW TO START FROM DIGIT. LENGTH MUST BE FROM 3 TO 20 CHARACTERS";
    [SerializeField] private string TextPleaseEnterEmail = "Please enter email";
    
    [Header("create button texts")]
    [SerializeField] private List<TextByGSChngeAccountScreenMode> createButtonByMode = new List<TextByGSChngeAccountScreenMode>();

    /// <summary>
    /// The static flags are written by Setup and read by Init on each enable. They outlive the
    /// instance, so a later showing without a new Setup call reuses them. Only this flag is reset,
    /// in OnDisable.
    /// </summary>
    private static bool _isShowTopPanel;
    /// <summary>
    /// Set in Init from IsConnected. OnCancelClick uses it to decide whether Cancel may simply pop
    /// the screen.
    /// </summary>
    private bool _isConnectedBeforeShowScreen;
    /// <summary>
    /// Set true when a registration succeeds or as soon as a change of account is attempted.
    /// Together with a prior connection, it makes Cancel log back in instead of just popping.
    /// </summary>
    private bool _isHaveAttempToChangeAccount;
    private static bool _isShowCancelButton = true;
    private static bool _isShowToplabel = true;
    private static GSChangeAccountScreenMode _currentMode = GSChangeAccountScreenMode.CreateNewAccount;


    public static GSChangeAccountScreenMode currentMode
    {
        get
        {
            return _currentMode;
        }
    }

    /// <summary>
    /// Enter and Done share OnDoneClick. Init shows Enter only when the cancel button is hidden and
    /// Done only when it is shown, so one of the two is visible at a time.
    /// </summary>
    void Awake()
    {
        EmailInputField.onChange.Add(new EventDelegate(OnEmailInputFieldChange));
        PasswordConfirmInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        PasswordInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        ButtonDone.AddOnClick(new EventDelegate(OnDoneClick));
        ButtonCancel.AddOnClick(new EventDelegate(OnCancelClick));
        ButtonEnter.AddOnClick(new EventDelegate(OnDoneClick));
        ButtonPasswordRestore.AddOnClick(new EventDelegate(OnPasswordRestoreClick));
    }

    void OnPasswordRestoreClick()
    {
        ScreenController.instance.PushScreen<GSRestorePasswordScreen>();
    }

    /// <summary>
    /// The screen is popped unless it was opened while connected and a change attempt has since
    /// been made. Only in that case does LoginLastAccount run.
    /// </summary>
    void OnCancelClick()
    {
        if (!_isConnectedBeforeShowScreen)
        {
            ScreenController.instance.PopScreen();
            return;
        }

        if (_isConnectedBeforeShowScreen && !_isHaveAttempToChangeAccount)
        {
            ScreenController.instance.PopScreen();
            return;
        }

        StartCoroutine(LoginLastAccount());
    }

    /// <summary>
    /// The loading overlay is shown and disconnect tracking stopped before the relogin. Here Login
    /// gets no email or password, unlike in TryChangeAccountAsync. A successful login goes on to
    /// compare the server save, and any other result falls back to a full reconnect.
    /// </summary>
    IEnumerator LoginLastAccount()
    {
        ShowLoading();

        GSServerConnectionSceneManager.StopTrackDisconnect();

        yield return JcConnectionHelper.Login((result) =>
        {
            if (result == LoginServiceResult.Success)
            {
                StartCoroutine(CheckLastSave());
            }
            else
            {
                GSServerConnectionSceneManager.Recconect();
            }
        });
    }

    /// <summary>
    /// Pops the screen only when the call succeeds and the server's last-save MD5 equals
    /// GSGroupSaveUploader.SubmitedMD5Cache. A null response, a failed result or a different hash
    /// triggers Recconect instead.
    /// </summary>
    IEnumerator CheckLastSave()
    {
        GetMD5Response md5Response = null;
        yield return JcSaveServiceWorker.GetMD5lastSave(JcLoginServiceWorker.GetAccessToken(), (getMd5Result) => md5Response = getMd5Result);

        if ((md5Response != null) && (md5Response.Result == SaveServiceResult.Success) && (GSGroupSaveUploader.SubmitedMD5Cache == md5Response.MD5))
        {
            ScreenController.instance.PopScreen();
        }
        else
        {
            GSServerConnectionSceneManager.Recconect();
        }
    }

    public void OnSubmit()
    {

    }

    /// <summary>
    /// Checks run in a fixed order and return at the first failure, so only one warning is shown.
    /// The email check applies in every mode. The nickname, password-rule and confirmation checks
    /// apply only when IsCreateMode is true, so ChangeAccount sends whatever password was typed.
    /// </summary>
    public void OnDoneClick()
    {
        // An address containing "@fake.nns" is refused even when IsEmail accepts it.
        if (!EmailInputField.value.IsEmail() || EmailInputField.value.Contains("@fake.nns"))
        {
            SetWarningText(TextNotCorrectEmail);
            return;
        }

        if (IsCreateMode() && !NickNameInputField.value.IsNickName())
        {
            SetWarningText(TextNotCorrectNickName);
            return;
        }

        if (IsCreateMode() && !PasswordInputField.value.IsPassword())
        {
            SetWarningText(TextPasswordDescription);
            return;
        }

        if (IsCreateMode() && (PasswordInputField.value != PasswordConfirmInputField.value))
        {
            SetWarningText(TextPasswordIsDifferent);
            return;
        }

        // Each mode starts its coroutine through CoroutineStarter rather than this component. An
        // unknown mode throws, as it does in IsCreateMode and SetState.
        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                CoroutineStarter.StartCoroutine(TryChangeAccountAsync());
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                CoroutineStarter.StartCoroutine(TryTiedAccountAsync());
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                CoroutineStarter.StartCoroutine(TryCreateNewAccountAsync());
                break;
            default:
                throw new NotImplementedException("Haven't implementation for " + _currentMode);
        }
    }

    /// <summary>
    /// TiedAccount counts as a create mode here, so it gets the same nickname and password checks
    /// as CreateNewAccount.
    /// </summary>
    private bool IsCreateMode()
    {
        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                return false;
            case GSChangeAccountScreenMode.TiedAccount:
            case GSChangeAccountScreenMode.CreateNewAccount:
                return true;
            default:
                throw new NotImplementedException("Haven't implementation for " + _currentMode);
        }
    }

    /// <summary>
    /// Runs three server steps in order. First it reserves the entered email and password. Next it
    /// registers a new account under the default login and password with the chosen nickname.
    /// Finally it asks the championship service to link the email to that default login. Each step
    /// waits on a completed flag set by its callback. A failure in either of the first two steps
    /// shows a warning, hides loading and stops.
    /// </summary>
    IEnumerator TryCreateNewAccountAsync()
    {
        ShowLoading();

        bool completed = false;

        // loginToConfirm and loginToConfirmPass are what the player typed. tempLogin and tempPass
        // are the defaults the new account is first registered under.
        string loginToConfirm = EmailInputField.value;
        string loginToConfirmPass = PasswordInputField.value;
        string tempLogin = JcConnectionHelper.GetDefaultLogin();
        string tempPass = JcConnectionHelper.GetDefaultPass();
        string userName = NickNameInputField.value;

        completed = false;

        LoginServiceResult reservResult = LoginServiceResult.Fail;
        yield return JcConnectionHelper.ReserveUserName(loginToConfirm, loginToConfirmPass, (result) =>
        {
            reservResult = result;
            completed = true;
        });

        while (!completed) yield return null;

        if (reservResult == LoginServiceResult.Success)
        {
            SetWarningText(null);
        }
        else
        {
            SetWarningText(reservResult);
            HideLoading();
            yield break;
        }

        completed = false;

        LoginServiceResult registrationResult = LoginServiceResult.Fail;

        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Registration(tempLogin, tempPass, NickNameInputField.value, (result) =>
        {
            registrationResult = result;
            completed = true;
        });

        while (!completed) yield return null;

        if (registrationResult == LoginServiceResult.Success)
        {
            // The attempt flag is set and the local profile cleared right after registration,
            // before the email link is tried. A later link failure does not undo either change.
            _isHaveAttempToChangeAccount = true;
            Settings.Instance.ClearProfile();
            SetWarningText(null);
        }
        else
        {
            SetWarningText(registrationResult);
            HideLoading();
            yield break;
        }


        SendLoginToConfirmResponse response = null;

        completed = false;
        // The password goes out hashed, together with the default login the account was registered
        // under and the nickname copy taken at the start.
        Championship.Instance.SendLoginToConfirm(tempLogin, loginToConfirm, JcConnectionHelper.ComputeHash(loginToConfirmPass), userName, (result) =>
        {
            response = result;
            completed = true;
        });

        while (!completed) yield return null;
        // On a failed link only the warning is shown. The registration and the cleared profile
        // remain in place, and loading is hidden at the end.
        if (response.Result != SendLoginToConfirmResult.SUCCESS)
        {
            SetWarningText(response.Result);
        }
        else
        {
            completed = false;
            // The reservation from the first step is released only after a successful link, and
            // the code waits for its callback before going on.
            yield return JcConnectionHelper.ReleaseUserName((result) =>
            {
                completed = true;
            });
            while (!completed) yield return null;

            SetWarningText(null);
            // Earlier pending confirmations are cleared first, so the email just entered is the
            // only one added to the waiting list.
            JcConnectionHelper.JcLogin.ClearLoginToCofirm();
            JcConnectionHelper.JcLogin.AddLoginToWaitConfirm(loginToConfirm, loginToConfirmPass);

            // The saved current login is the default account, not the entered email. The email and
            // password are kept only in the list of logins waiting for confirmation.
            JcConnectionHelper.JcLogin.Login = tempLogin;
            JcConnectionHelper.JcLogin.Password = tempPass;
            JcConnectionHelper.JcLogin.Save();

            GSServerConnectionSceneManager.StopTrackDisconnect();
            GSServerConnectionSceneManager.RecconectWithShowingCofirmEmailScreen();
        }

        HideLoading();
    }

    /// <summary>
    /// Links the entered email to the account already in use, with its current login as the temp
    /// login; there is no reserve or registration step. The outcome is logged as an AccountCreate
    /// event. On success this screen is swapped for GSConfirmMailScreen. In either case the
    /// championship service is then told to connect, and the coroutine waits until Connecting is
    /// false.
    /// </summary>
    IEnumerator TryTiedAccountAsync()
    {
        ShowLoading();

        bool completed = false;

        string loginToConfirm = EmailInputField.value;
        string loginToConfirmPass = PasswordInputField.value;
        string tempLogin = JcConnectionHelper.JcLogin.Login;
        string userName = NickNameInputField.value;

        SendLoginToConfirmResponse response = null;

        Championship.Instance.SendLoginToConfirm(tempLogin, loginToConfirm, JcConnectionHelper.ComputeHash(loginToConfirmPass), userName, (result) => 
            {
                response = result;
                completed = true;
            });

        while (!completed) yield return null;
        // Loading is hidden as soon as the reply arrives, before the result is handled.
        HideLoading();

        GSGroupGameEvents.LogEvent(GameEvents.Event.AccountCreate, response.Result == SendLoginToConfirmResult.SUCCESS);

        if (response.Result != SendLoginToConfirmResult.SUCCESS)
        {
            SetWarningText(response.Result);
        }
        else
        {
            SetWarningText(null);
            JcConnectionHelper.JcLogin.AddLoginToWaitConfirm(loginToConfirm, loginToConfirmPass);
            ScreenController.instance.PopScreen();
            ScreenController.instance.PushScreen<GSConfirmMailScreen>();
        }

        if (Championship.Instance)
        {
            Championship.Instance.Connect();
            while (Championship.Instance.Connecting) yield return null;
        }
    }

    /// <summary>
    /// Logs in with the entered email and password. On success the helper's stored credentials are
    /// replaced, the connection is dropped and rebuilt, and the championship service is asked to
    /// connect. On failure the result is mapped to a warning. The attempt flag is set before the
    /// request, so even a failed try makes Cancel log back in when the screen was opened while
    /// connected.
    /// </summary>
    IEnumerator TryChangeAccountAsync()
    {
        ShowLoading();

        _isHaveAttempToChangeAccount = true;

        GSServerConnectionSceneManager.StopTrackDisconnect();

        bool completed = false;
        yield return JcConnectionHelper.Login((result) =>
        {
            if (result == LoginServiceResult.Success)
            {
                JcConnectionHelper.ChangeLoginAndPassword(EmailInputField.value, PasswordInputField.value);
                SetWarningText(null);
                JcConnectionHelper.Disconnect();
                GSServerConnectionSceneManager.Recconect();

                if (Championship.Instance)
                {
                    Championship.Instance.Connect();
                }
            }
            else
            {
                SetWarningText(result);
            }

            completed = true;
            HideLoading();

        }, EmailInputField.value, PasswordInputField.value);

        while(!completed) yield return null;

        // After the callback the championship service is asked to connect again, and the coroutine
        // waits while Connecting stays true.
        if (Championship.Instance)
        {
            Championship.Instance.Connect();
            while (Championship.Instance.Connecting) yield return null;
        }
    }

    void ShowLoading()
    {
        LoadingContainer.SetActive(true);
    }

    void HideLoading()
    {
        LoadingContainer.SetActive(false);
    }

    /// <summary>
    /// Gives live feedback only in TiedAccount; every other mode just clears the warning. While the
    /// confirmation is shorter than the password, only its typed prefix is compared, so a mismatch
    /// is not reported too early. For example, with a valid password abc1234, the confirmation abc
    /// shows nothing, while abd shows TextPasswordIsDifferent.
    /// </summary>
    void OnPasswordValueChange()
    {
        if (_currentMode != GSChangeAccountScreenMode.TiedAccount)
        {
            SetWarningText(null);
            return;
        }

        // With both fields empty, there is nothing to report yet.
        if ((PasswordInputField.value.Length == 0) && (PasswordConfirmInputField.value.Length == 0))
        {
            SetWarningText(null);
            return;
        }

        if (!PasswordInputField.value.IsPassword())
        {
            SetWarningText(TextPasswordDescription);
            return;
        }

        if (PasswordConfirmInputField.value.Length == 0)
        {
            SetWarningText(null);
        }
        else if (PasswordConfirmInputField.value.Length < PasswordInputField.value.Length)
        {
            SetWarningText(PasswordInputField.value.Substring(0, PasswordConfirmInputField.value.Length) != PasswordConfirmInputField.value
                ? TextPasswordIsDifferent 
                : null);
        }
        else
        {
            SetWarningText(PasswordConfirmInputField.value != PasswordInputField.value 
                ? TextPasswordIsDifferent 
                : null);
        }
    }

    /// <summary>
    /// Warns only when IsEmailCondidate accepts the text and IsEmail rejects it. Any other text
    /// clears the warning, including one left by a password check.
    /// </summary>
    void OnEmailInputFieldChange()
    {
        if (EmailInputField.value.IsEmailCondidate())
        {
            if (EmailInputField.value.IsEmail())
            {
                SetWarningText(null);
            }
            else
            {
                SetWarningText(TextNotCorrectEmail);
            }
        }
        else
        {
            SetWarningText(null);
        }
    }

    /// <summary>
    /// Static, so callers can set the mode before the screen is pushed. The values take effect on
    /// the next OnEnable, or at once through the instance method Set.
    /// </summary>
    public static void Setup(GSChangeAccountScreenMode mode, bool isShowTopPanel = false, bool isShowCancelButton = true, bool isShowToplabel = true)
    {
        _currentMode = mode;
        _isShowTopPanel = isShowTopPanel;
        _isShowCancelButton = isShowCancelButton;
        _isShowToplabel = isShowToplabel;
    }

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// Runs on every enable, so reopening the screen empties both password fields and resets the
    /// email field for the mode. The nickname is refilled in the create and tied modes. When the
    /// cancel button is hidden, Done is hidden too and Enter takes its place.
    /// </summary>
    private void Init()
    {
        _isConnectedBeforeShowScreen = JcConnectionHelper.IsConnected();
        _isHaveAttempToChangeAccount = false;
        SetWarningText(null);
        SuccessLabel.gameObject.SetActive(false);
        PasswordConfirmInputField.value = string.Empty;

        PasswordInputField.value = string.Empty;
        SetState(_currentMode);

        SetHeader();
        SetCreteButtonText();

        LoadingContainer.gameObject.SetActive(false);
        TopLabel.SetActive(_isShowToplabel);

        ButtonEnter.gameObject.SetActive(!_isShowCancelButton);
        ButtonDone.gameObject.SetActive(_isShowCancelButton);
        ButtonCancel.gameObject.SetActive(_isShowCancelButton);
    }

    public void Set(GSChangeAccountScreenMode mode, bool isShowTopPanel = false, bool isShowCancelButton = true, bool isShowToplabel = true)
    {
        Setup(mode, isShowTopPanel, isShowCancelButton, isShowToplabel);
        Init();
    }

    private void SetHeader()
    {
        var info = headerByMode.FirstOrDefault(info1 => info1.Mode == _currentMode);

        if (info == null)
        {
            return;
        }

        HeaderLabel.text = info.Text;
    }

    private void SetCreteButtonText()
    {
        var info = createButtonByMode.FirstOrDefault(info1 => info1.Mode == _currentMode);

        if (info == null)
        {
            return;
        }

        ButtonDoneText.text = info.Text;
    }

    /// <summary>
    /// Besides field values and visible containers, each mode sets a tab order. In ChangeAccount it
    /// runs password, restore button, done. The other two modes run password, confirm, done. Cancel
    /// tabs back to the first visible field.
    /// </summary>
    private void SetState(GSChangeAccountScreenMode state)
    {
        switch (state)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                // For a temporary login the field is filled with the prompt text rather than the
                // stored login.
                EmailInputField.value = JcConnectionHelper.JcLogin.IsTempLogin() ? TextPleaseEnterEmail : JcConnectionHelper.JcLogin.Login;
                ConfirmEmailContainer.SetActive(false);
                NickNameContainer.SetActive(false);
                ButtonPasswordRestore.gameObject.SetActive(true);
                PasswordInputField.selectOnTab = ButtonPasswordRestore.gameObject;
                ButtonPasswordRestore.selectOnTab = ButtonDone.gameObject;
                ButtonCancel.selectOnTab = EmailInputField.gameObject;
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                NickNameContainer.SetActive(true);
                ConfirmEmailContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                NickNameInputField.value = GetPlayerNickName();
                ButtonPasswordRestore.gameObject.SetActive(false);
                PasswordInputField.selectOnTab = PasswordConfirmInputField.gameObject;
                PasswordConfirmInputField.selectOnTab = ButtonDone.gameObject;
                ButtonCancel.selectOnTab = NickNameInputField.gameObject;
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                ConfirmEmailContainer.SetActive(true);
                NickNameContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                ButtonPasswordRestore.gameObject.SetActive(false);
                NickNameInputField.value = GetPlayerNickName();
                PasswordInputField.selectOnTab = PasswordConfirmInputField.gameObject;
                PasswordConfirmInputField.selectOnTab = ButtonDone.gameObject;
                ButtonCancel.selectOnTab = NickNameInputField.gameObject;
                break;
            default:
                throw new NotImplementedException("Haven't implementation for " + state.ToString());
        }
    }

    /// <summary>
    /// Falls back to the default nickname when the helper has none. It also writes the result into
    /// the nickname field itself.
    /// </summary>
    string GetPlayerNickName()
    {
        string nickName = JcConnectionHelper.NickName;

        if (string.IsNullOrEmpty(nickName))
        {
            nickName = JcConnectionHelper.GetDefaultNickName();
        }

        NickNameInputField.value = nickName;
        return nickName;
    }

    void SetWarningText(string value = null)
    {
        if (WarningLabel == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(value))
        {
            WarningLabel.gameObject.SetActive(false);
        }
        else
        {
            WarningLabel.gameObject.SetActive(true);
            WarningLabel.text = value;
        }
    }

    /// <summary>
    /// SUCCESS falls through to the unexpected-error text, so callers pass only failed results.
    /// ALREADY_REGISTERED and WAIT_CONFIRM both show the email-in-use text.
    /// </summary>
    void SetWarningText(SendLoginToConfirmResult result)
    {
        switch (result)
        {
            case SendLoginToConfirmResult.ALREADY_REGISTERED:
            case SendLoginToConfirmResult.WAIT_CONFIRM:
                SetWarningText(TextDuplicationUserNameError);
                break;
            case SendLoginToConfirmResult.ERROR:
            case SendLoginToConfirmResult.SUCCESS:
            default:
                SetWarningText(TextUnexpectedError);
                break;

        }
    }

    /// <summary>
    /// Results without their own text, Success included, are logged as errors before the generic
    /// text is shown. That is why callers pass only failures.
    /// </summary>
    void SetWarningText(LoginServiceResult loginResult)
    {
        switch (loginResult)
        {
            case LoginServiceResult.DublicateUserName:
                SetWarningText(TextDuplicationUserNameError);
                break;
            case LoginServiceResult.NotCorrectUserNameOrPassword:
                SetWarningText(TextNotCorrecrUserNameOrPasswor);
                break;
            case LoginServiceResult.ConnectionError:
                SetWarningText(TextConnectionError);
                break;
            default:
                Debug.LogError("Cannot login to server: " + loginResult);
                SetWarningText(TextUnexpectedError);
                break;
        }
    }

	/// <summary>
	/// Only the top-panel flag is reset here. Mode, cancel and top-label flags keep their last
	/// Setup values for the next showing.
	/// </summary>
	private void OnDisable()
	{
        _isShowTopPanel = false;
    }
}
