/*
 * Keeps the player's stored login and password and drives login, registration, account change and
 * user-name reservation through JcLoginServiceWorker as Unity coroutines. It also turns server
 * callbacks into popups and a public disconnect event. The worker's callbacks only set flags on a
 * lazily created MonoBehaviour, and its Update does the saving, event raising and screen pushing
 * on the next frame. Init must run before Login, because Login writes a flag on that instance.
 * Credentials are saved only after the server accepts them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using com.selsario.services;

/// <summary>
/// Services using JcLogin and Login helper class
/// </summary>
public class JcConnectionHelper : MonoBehaviour
{
    /// <summary>
    /// Loaded lazily on first access, with a newly generated login and password passed to
    /// JcLogin.Load. Every later read returns the same cached object.
    /// </summary>
    public static JcLogin JcLogin
    {
        get
        {
            if (_jcLogin == null)
            {
                _jcLogin = JcLogin.Load(GetDefaultLogin(), GetDefaultPass());
            }
            return _jcLogin;
        }
    }

    public static BanInfo BanInfo { get; set; }
    public static InGamePopup InGamePopup { get; set; }

    public static string JcUUID
    {
        get
        {
            return JcLoginServiceWorker.GetUUID();
        }
    }
    public static string NickName
    {
        get
        {
            return JcLoginServiceWorker.GetUserNickname();
        }
    }
    static JcLogin _jcLogin;
    bool _needInvokeDisconnect;
    bool _onDisconnectArgs;
    bool _needInvokeConfirmLoginByPing;
    bool _needInvokeBannedByPing;
    bool _isTryToSwitchLoginToConfirmed;
    static string _reservedUserName;
    static string _reservedPassword;
    public static JcDisconnectEvent OnDisconnect = new JcDisconnectEvent();
    public static void AddNickNameChangedListener(Action<string> onChanged) 
    {
        JcLoginServiceWorker.AddNickNameChangedListener(onChanged);
    }
    /// <summary>
    /// Tries the social user name, then the device name, then a generated name, and moves on
    /// whenever the current candidate is empty or fails IsNickName. The generated name is never
    /// checked.
    /// </summary>
    public static string GetDefaultNickName()
    {
        var result = SocialHelper.instance.userName;
        if (string.IsNullOrEmpty(result) || !result.IsNickName())
        {
            result = SystemInfo.deviceName;
        }
        if (string.IsNullOrEmpty(result) || !result.IsNickName())
        {
            result = GetRandomtNickName();
        }
        return result;
    }

    /// <summary>
    /// Produces "NONAME_" followed by the whole number of seconds counted from DateTime's zero
    /// tick. The cast to ulong drops the fractional part, so two calls within the same second give
    /// the same name.
    /// </summary>
    static string GetRandomtNickName()
    {
        return "NONAME_" + (ulong)TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
    }

    /// <summary>
    /// Overwrites the stored credentials and saves them without contacting the server. Contrast
    /// this with ChangeUserNameOrPassword, which saves only after the server accepts the change.
    /// </summary>
    public static void ChangeLoginAndPassword(string login, string password)
    {
        JcLogin.Login = login;
        JcLogin.Password = password;
        JcLogin.Save();
    }

    #region Singleton
    static JcConnectionHelper _instnace { get; set; }
    static JcConnectionHelper Instance
    {
        get
        {
            if (_instnace == null)
            {
                CreateInstance();
            }
            return _instnace;
        }
    }

    /// <summary>
    /// Subscribes to the worker's disconnect, login-confirmed and banned notifications, so it must
    /// run exactly once per instance. CreateInstance is the only caller.
    /// </summary>
    void _Init()
    {
        JcLoginServiceWorker.Init();
        JcLoginServiceWorkerAbstract.OnDisconnect.AddListener(OnDisconnectFromServer);
        JcLoginServiceWorker.OnLoginConfirmedByPing += OnLoginConfirmedByPingFromServer;
        JcLoginServiceWorker.OnBannedByPing += OnBannedByPingFromServer;
    }

    /// <summary>
    /// Parents the helper object under the shared service container, then stores the component
    /// before _Init runs, so _instnace is already set while the listeners are being registered.
    /// </summary>
    static void CreateInstance()
    {
        var go = new GameObject("JcConnectionHelper");
        go.transform.SetParent(JcServiceContainer.GameObject.transform);
        _instnace = go.AddComponent<JcConnectionHelper>();
        _instnace._Init();
    }

    public static void Init()
    {
        if (_instnace == null)
        {
            CreateInstance();
        }
    }
    #endregion

    /// <summary>
    /// These handlers only record that something happened, plus the disconnect argument. The real
    /// work waits for Update, so it always runs inside Unity's frame loop.
    /// </summary>
    void OnDisconnectFromServer(bool onDisconnectArgs)
    {
        _onDisconnectArgs = onDisconnectArgs;
        _needInvokeDisconnect = true;
    }
    void OnLoginConfirmedByPingFromServer()
    {
        _needInvokeConfirmLoginByPing = true;
    }
    void OnBannedByPingFromServer()
    {
        _needInvokeBannedByPing = true;
    }
    /// <summary>
    /// Each flag is handled at most once per frame and cleared after its work is done. If the same
    /// notification arrives twice before a frame, it is acted on only once.
    /// </summary>
    void Update()
    {
        if (_needInvokeDisconnect)
        {
            OnDisconnect.Invoke(_onDisconnectArgs);
            _needInvokeDisconnect = false;
        }
        if (_needInvokeConfirmLoginByPing)
        {
            JcLogin.Save();
            ShowLoginConfirmedPopup();
            _needInvokeConfirmLoginByPing = false;
        }
        // A ban also raises OnDisconnect. It passes whatever _onDisconnectArgs holds, which is the
        // value from the last disconnect, or false if none has happened.
        if (_needInvokeBannedByPing)
        {
            JcLogin.Save();
            OnDisconnect.Invoke(_onDisconnectArgs);
            ShowBannedPopup();
            _needInvokeBannedByPing = false;
        }
    }

    #region Login
    /// <summary>
    /// Logs in with the stored credentials. If the server answers UseConfirmedLogin, it switches to
    /// the login the server names, but only if JcLogin still holds a password waiting for that
    /// login's confirmation. In that case it saves the switched credentials, sets
    /// _isTryToSwitchLoginToConfirmed, and logs in again, handing the caller's callback straight to
    /// the worker.
    /// </summary>
    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult)
    {
        LoginServiceResult result = LoginServiceResult.Fail;
        yield return JcLoginServiceWorker.Login(JcLogin.Login, JcLogin.Password, response => result = response);
        if (result == LoginServiceResult.UseConfirmedLogin)
        {
            var login = JcLoginServiceWorker.ConfirmedLoginForUse;
            var password = JcLogin.TryGetPasswordFromWaitToConfirmLogin(login);
            // If no pending password matches the confirmed login, the caller is told
            // NotCorrectUserNameOrPassword and the credentials are left unchanged.
            if (password == null)
            {
                onLoginResult.SafetyInvoke(LoginServiceResult.NotCorrectUserNameOrPassword);
                yield break;
            }
            JcLogin.Login = login;
            JcLogin.Password = password;
            JcLogin.Save();
            _instnace._isTryToSwitchLoginToConfirmed = true;
            yield return JcLoginServiceWorker.Login(JcLogin.Login, JcLogin.Password, onLoginResult);
        }
        else
        {
            onLoginResult.Invoke(result);
        }
    }
    #endregion

    #region Registration
    //Default Registration with login and password from JcLogin.Login and JcLogin.Password
    public static IEnumerator Registration(string nickName, Action<LoginServiceResult> onLoginResult)
    {
        yield return JcLoginServiceWorker.Registration(JcLogin.Login, JcLogin.Password, nickName, onLoginResult);
    }

    /// <summary>
    /// Puts the new credentials into JcLogin for the duration of the request. It keeps them and
    /// saves only on Success. On any other result it puts the previous login and password back,
    /// unsaved.
    /// </summary>
    public static IEnumerator Registration(string userName, string password, string nickName, Action<LoginServiceResult> onLoginResult)
    {
        bool loading = true;

        var previousLogin = JcLogin.Login;
        var previousPassword = JcLogin.Password;
        JcLogin.Login = userName;
        JcLogin.Password = password;

        LoginServiceResult loginResult = LoginServiceResult.Fail;
        yield return JcLoginServiceWorker.Registration(JcLogin.Login, JcLogin.Password, nickName, result =>
        {
            loginResult = result;
            loading = false;
        });
        // Waits for the callback itself, not just the worker's enumerator. This covers the case
        // where the worker's coroutine finishes before it reports a result.
        while (loading)
        {
            yield return null;
        }
        if (loginResult == LoginServiceResult.Success)
        {
            JcLogin.Save();
        }
        else
        {
            JcLogin.Login = previousLogin;
            JcLogin.Password = previousPassword;
        }
        onLoginResult.SafetyInvoke(loginResult);
    }
    #endregion

    #region Login or create new
    ///use JcLogin - login and password,
    ///if user with login and password found - user has logined.
    ///if user with login and password not found - try to create new and login.
    ///return result LoginServiceResult
    public static IEnumerator LoginOrCreateAccount(Action<LoginServiceResult> onLoginResult)
    {
        LoginServiceResult loginResult = LoginServiceResult.Fail;
        yield return Login(result => loginResult = result);
        // After a successful login that went through the confirmed-login switch, this raises the
        // same flag as a server confirmation. The next Update then saves and shows the
        // registration-complete screen.
        if (loginResult == LoginServiceResult.Success && _instnace._isTryToSwitchLoginToConfirmed)
        {
            _instnace._isTryToSwitchLoginToConfirmed = false;
            _instnace.OnLoginConfirmedByPingFromServer();
        }
        // Only temporary logins are registered automatically when the server rejects them. A
        // rejected real account is reported as is. The nickname falls back to GetDefaultNickName
        // when the worker has none.
        if (loginResult == LoginServiceResult.NotCorrectUserNameOrPassword && JcLogin.IsTempLogin())
        {
            string nickName = NickName;
            if (string.IsNullOrEmpty(nickName))
            {
                nickName = GetDefaultNickName();
            }
            yield return Registration(nickName, result => loginResult = result);
        }
        // The result is delivered one frame end later, even when no request was made after Login.
        yield return new WaitForEndOfFrame();
        onLoginResult(loginResult);
    }

    /// Sing In -email, Sign Up -username
    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword,
                                                        string newNickName, 
                                                        Action<LoginServiceResult> onChangeResult)
    {
        LoginServiceResult changeLoginResult = LoginServiceResult.Fail;
        // The current stored password is sent as the old password. The new login and password are
        // written to JcLogin and saved only when the server returns Success.
        yield return JcLoginServiceWorker.ChangeUserNameOrPassword(newLogin, newPassword, JcLogin.Password,
                                                                    newNickName,
                                                                    result => changeLoginResult = result);
        if (changeLoginResult == LoginServiceResult.Success)
        {
            JcLogin.Login = newLogin;//email
            JcLogin.Password = newPassword;
            JcLogin.Save();
        }
        if (onChangeResult != null)
        {
            onChangeResult(changeLoginResult);
        }
    }
    #endregion

    /// Experimental only: maybe mot use after months later,
    /// not work with ChangeAccount etc.
    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult, string login, string password)
    {
        yield return JcLoginServiceWorker.Login(login, password, onLoginResult);
    }

    #region Reserve UserName
    /// <summary>
    /// On success, the reserved login and password are kept in static fields so that
    /// ReleaseUserName can release the same name later. Failure leaves any earlier reservation in
    /// place.
    /// </summary>
    public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
    {
        yield return JcLoginServiceWorker.ReserveUserName(login, password, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = login;
                _reservedPassword = password;
            }
            onReserveResult.SafetyInvoke(result);
        });
    }

    public static IEnumerator ReleaseUserName(Action<LoginServiceResult> onReleaseResult)
    {
        // Releases whatever was last reserved. If nothing was reserved, both arguments are null.
        // The stored pair is cleared only on Success.
        yield return JcLoginServiceWorker.ReleaseUserName(_reservedUserName, _reservedPassword, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = null;
                _reservedPassword = null;
            }
            onReleaseResult.SafetyInvoke(result);
        });
    }
    #endregion

    public static bool IsConnected()
    {
        return JcLoginServiceWorker.IsConnected;
    }

    #region Utils
    public static string GetDefaultLogin()
    {
        return string.Format("{0}{1}", GuidUtil.GetNewGuidString(), "@fake.nns");
    }

    public static string GetDefaultPass()
    {
        return GuidUtil.GetNewGuidString();
    }

    public static string ComputeHash(string val)
    {
        return JcLoginServiceManagerAbstract.ComputeHash(val);
    }
    #endregion

    #region ErrorPopups
    /// <summary>
    /// Every popup method pushes its screen onto ScreenController when one exists. Otherwise it
    /// falls back to GSServerConnectionSceneManager's delayed disconnect message.
    /// </summary>
    public static void ShowBannedPopup(BanInfo banInfo)
    {
        if (ScreenController.instance != null)
        {
            var screen = ScreenController.instance.PushScreen<GSBannedScreen>();
            screen.Setup(banInfo);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
        }
    }
    public static void ShowNotCorrectUserNameOrPasswordErrorPopup()
    {
        if (ScreenController.instance != null)
        {
            var screen = ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            screen.Set(GSChangeAccountScreenMode.ChangeAccount);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
        }
    }
    public static void ShowConnectionErrorPopup(Action onRetryClick)
    {
        if (ScreenController.instance != null)
        {
            // The handlers are static fields on the screen type, so each call replaces the
            // handlers from any earlier call. Retry pops one screen before invoking the callback.
            // Switch-user pushes the change-account screen on top without popping.
            GSConnectionErrorScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen(1);
                onRetryClick.SafetyInvoke();
            };
            GSConnectionErrorScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            };
            ScreenController.instance.PushScreen<GSConnectionErrorScreen>();

        }
        else
        {
            GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
        }
    }
    public static void ShowDisconnectErrorPopup(Action onRetryClick)
    {
        // When a race is running, SloMoManager.Set is called with 0 before the disconnect screen
        // is shown.
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f, true);
        }
        if (ScreenController.instance != null)
        {
            GSDisconnectScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen(1);
                onRetryClick.SafetyInvoke();
            };
            GSDisconnectScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            };
            ScreenController.instance.PushScreen<GSDisconnectScreen>();
        }
        else
        {
            GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
        }
    }

    /// <summary>
    /// Runs as a coroutine, so the screen appears only once a ScreenController exists and has at
    /// least one screen on its stack.
    /// </summary>
    public static void ShowLoginConfirmedPopup()
    {
        CoroutineStarter.StartCoroutine(WaitScreenControllerAndShowLoginConfirmedPopup());
    }

    public static void ShowBannedPopup()
    {
        CoroutineStarter.StartCoroutine(WaitScreenControllerAndShowBannedPopup());
    }
    #endregion

    /// call if no connection
    public static void Disconnect()
    {
        JcLoginServiceWorker.Disconnect();
    }

    static IEnumerator WaitScreenControllerAndShowLoginConfirmedPopup()
    {
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f, true);
        }
        // Polls every frame, waiting for both the controller and a non-empty screen stack. The pop
        // and push below rely on that stack state.
        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
        {
            yield return null;
        }
        // A confirm-mail screen on top is popped first, so the new screen replaces it instead of
        // stacking over it.
        if (ScreenController.instance.current != null && ScreenController.instance.current is GSConfirmMailScreen)
        {
            ScreenController.instance.PopScreen(1);
        }
        ScreenController.instance.PushScreen<GSRegistrationCompleteScreen>();
    }

    static IEnumerator WaitScreenControllerAndShowBannedPopup()
    {
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f, true);
        }
        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
        {
            yield return null;
        }
        if (ScreenController.instance.current != null && ScreenController.instance.current is GSConfirmMailScreen)
        {
            ScreenController.instance.PopScreen(1);
        }

        //Ban screen
        ScreenController.instance.PushScreen<GSBannedScreen>().Setup(BanInfo);
    }
}
