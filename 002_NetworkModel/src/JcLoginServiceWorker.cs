/*
 * Runs account calls against JcLoginServiceManager off Unity's main thread and keeps a ping loop
 * running while the user is logged in. Each public operation is a coroutine that starts a worker
 * thread for the blocking call and a second thread that waits up to CustomTimeOut. If the call is
 * still running at that point, the second thread puts a ConnectionError result in its place. The
 * coroutine yields each frame until a shared loading flag clears, then invokes the callback. A
 * successful login or registration stores the token, UUID and nickname on the singleton and starts
 * pinging. Ping loops are tracked by cancellation tokens in a locked static list, which Disconnect
 * and LogOut cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.selsario.services;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once FieldCanBeMadeReadOnly.Local

public class JcLoginServiceWorker : JcLoginServiceWorkerAbstract
{

    #region Fields

    /// <summary>
    /// Filled lazily by Init from the children of JcServiceContainer.GameObject, and stays null if
    /// no such component is found there.
    /// </summary>
    protected static JcLoginServiceWorker _instance;                                        //Singleton worker instance

    /// <summary>
    /// Set to local time on the ping thread after each ping call returns.
    /// </summary>
    private DateTime _lastPingTime;

    /// <summary>
    /// Part of the ping loop's exit condition; PingV2 resets it to false each time a loop starts.
    /// </summary>
    private static bool _forceStopPing;
    
    #region ping

    /// <summary>
    /// True from StartPingAsync until StopAllPingThreads. IsConnected also requires it, so a stale
    /// _isConnected cannot report a connection after pings have stopped.
    /// </summary>
    private static bool _isPing = false;
    /// <summary>
    /// Holds one token per running ping loop. Loops add and remove their tokens from pool threads
    /// while StopAllPingThreads cancels them from callers, so every access locks this list.
    /// </summary>
    private static readonly List<CancelationToken> _cancelationTokens = new List<CancelationToken>();
    
    /// <summary>
    /// Cooperative stop flag. A loop checks IsActive only after each sleep and in its loop
    /// condition, so cancelling ends it within about one PingSleepTimeMs rather than at once.
    /// </summary>
    private class CancelationToken
    {
        /// <summary>
        /// Shared counter used only to label the stop log line. It resets before the increment, so
        /// int.MaxValue is never handed out: after MaxValue-1 comes 0, then 1.
        /// </summary>
        private static int _numberBySession = 0;

        public bool IsActive { get; private set; }
        public int Number { get; private set; }

        public CancelationToken()
        {
            if (_numberBySession == int.MaxValue) _numberBySession = 0;
            Number = _numberBySession++;
            IsActive = true;
        }

        public void Cancel()
        {
            IsActive = false;
        }
    }
    #endregion
    #endregion

    #region Events
    
    /// <summary>
    /// Raised on the ping thread when a pending login is confirmed, so handlers run off Unity's
    /// main thread.
    /// </summary>
    public static event Action OnLoginConfirmedByPing;
    /// <summary>
    /// Raised on the ping thread after BanInfo has been updated from the ping answer.
    /// </summary>
    public static event Action OnBannedByPing;

    #endregion

    #region Properties

    /// <summary>
    /// Worker singleton instance. If instance null create it
    /// </summary>
    private static JcLoginServiceWorker Instance
    {
        // Every read calls Init, so JcLoginServiceManager.Init runs again each time, and the
        // result can still be null.
        get
        {
            Init();

            return _instance;
        }
    }

    /// <summary>
    /// Is ping service latest ping is connected
    /// </summary>
    public static bool IsConnected
    {
        get
        {
            // Needs both the last ping state and a live ping loop to be true.
            return Instance._isConnected && _isPing;
        }
        private set
        {
            // Writes only _isConnected; _isPing is left unchanged.
            Instance._isConnected = value;
        }
    }

    #endregion

    #region SettersGetters

    /// <summary>
    /// Null until a login or registration succeeds, and null again after LogOut.
    /// </summary>
    public static string GetAccessToken()
    {
        return Instance._accessToken;
    }

    public static string GetUUID()
    {
        return Instance._userUUID;
    }
    
    public static string GetUserNickname()
    {
        // Init may find no worker component, so this returns null instead of throwing.
        if (Instance == null)
        {
            return null;
        }

        // While pings are stopped or failing, no nickname is returned even if one is stored.
        if (!IsConnected)
        {
            return null;
        }
        return Instance._userNickName;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Searches for the component only while none is cached, but forwards to
    /// JcLoginServiceManager.Init on every call.
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            _instance =
                JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>();
        }

        JcLoginServiceManager.Init();
    }

    public static void AddNickNameChangedListener(Action<string> onChanged)
    {
        // Uses _instance directly, so Init must already have found the worker, or this throws
        // NullReferenceException.
        _instance.OnNickNameChanged += onChanged;
    }

    /// <summary>
    /// Unity calls this on each focus change. Losing focus records the current state; regaining
    /// focus checks whether the ping loop dropped the connection while the app was in the
    /// background.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (_isConnectedBeforeFocusLost)
            {
                if (IsConnected)
                {
                    Debug.LogWarning("JcLoginServiceWorker is connected after focus return");
                }
                else
                {
                    Debug.LogWarning("JcLoginServiceWorker is disconnected after focus return");
                    // Passes true for reconnect, so OnDisconnect listeners can log in again.
                    Disconnect(true, true);
                }
            }
        }
        else
        {
            if (Instance == null)
            {
                _isConnectedBeforeFocusLost = false;
            }
            else
            {
                _isConnectedBeforeFocusLost = Instance._isConnected;
            }
        }
    }

    /// <summary>
    /// Set by the Login thread when the server answers UseConfirmedLogin, and read by other code
    /// afterwards.
    /// </summary>
    public static string ConfirmedLoginForUse { get; private set; }

    public static IEnumerator Login(string login, string password, Action<LoginServiceResult> onLoginResult)
    {
        if (Instance == null)
        {
            throw new NullReferenceException("Worker is not inited");
        }

        bool loading = true;
        // Stops any earlier ping loops and closes the old connection before InitSocket opens a new
        // one.
        Disconnect();

        LoginServiceResponse result = null;
        JcLoginServiceManager.InitSocket();

        Thread thread = new Thread(() =>
        {
            Thread.Sleep(10);
            
            result = JcLoginServiceManager.Login(login, password);

            // These checks run on the worker thread, so the static helpers are written off the
            // main thread.
            if(result != null && result.LoginResult == LoginServiceResult.UseConfirmedLogin)
            {
                ConfirmedLoginForUse = result.ConfirmedLogin;
            }

            if(result != null && result.LoginResult == LoginServiceResult.BANNED)
            {
                if(result.BanInfo != null)
                {
                    JcConnectionHelper.BanInfo = result.BanInfo;
                }
                else
                {
                    JcConnectionHelper.BanInfo = null;
                }
            }

            if (result != null && result.LoginResult == LoginServiceResult.Success)
            {
                // The popup is stored only when neither header nor body equals String.Empty.
                if(result.InGamePopup != null && result.InGamePopup.Header != String.Empty && result.InGamePopup.Body != String.Empty)
                {
                    JcConnectionHelper.InGamePopup = result.InGamePopup;
                }   

                Instance._accessToken = result.AccessToken;
                Instance._userUUID = result.UUID;
                Instance._userNickName = result.NickName;
                if (result.Gift != null)
                {
                    GiftManager.SetupGifts(result.Gift);
                }
                    
                // The new ping loop sleeps PingSleepTimeMs before its first call, so _isConnected
                // is set here before that loop can overwrite it.
                Thread.Sleep(50);
                Instance.StartPingAsync();
                Instance._isConnected = true;
            }
            else
            {
                Instance._isConnected = false;
            }

            // Cleared only after every field above is written, so the coroutine reads a complete
            // result once it stops waiting.
            loading = false;
        });

        thread.Start();

        Thread timeOutThread = new Thread(() =>
        {
            // Returns early when the worker has finished; otherwise the worker is aborted and the
            // result becomes ConnectionError.
            thread.Join(CustomTimeOut);

            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: Login timeout");
                thread.Abort();
            }
            else
            {
                return;
            }

            result = new LoginServiceResponse
            {
                LoginResult = LoginServiceResult.ConnectionError
            };
            
            loading = false;
        });

        timeOutThread.Start();

        // Yields one frame per pass, so the callback below runs in the coroutine's context and not
        // on a worker thread.
        while (loading)
        {
            yield return null;
        }

        if (result != null)
        {
            // Any non-null result, including a timeout result built above, sets UnbiasedTime's
            // server time.
            DateTime serverTime = result.ServerTimeStamp.JavaTimeStampToDateTime();
            UnbiasedTime.Instance.SetServerTime(serverTime);
        }

        if (onLoginResult != null)
        {
            // A null answer from the manager is reported as Fail.
            onLoginResult(result != null ? result.LoginResult : LoginServiceResult.Fail);
        }
    }

    /// <summary>
    /// Same flow as Login, but without the short initial sleep and without ban, popup, gift or
    /// confirmed-login handling.
    /// </summary>
    public static IEnumerator Registration(string login, string password, string nickName, Action<LoginServiceResult> onLoginResult)
    {
        if (Instance == null)
        {
            throw new NullReferenceException("Worker is not inited");
        }

        bool loading = true;
        Disconnect();

        LoginServiceResponse result = null;
        JcLoginServiceManager.InitSocket();

        Thread thread = new Thread(() =>
        {
            result = JcLoginServiceManager.Registration(login, password, nickName);

            if (result != null && result.LoginResult == LoginServiceResult.Success)
            {
                Instance._accessToken = result.AccessToken;
                Instance._userUUID = result.UUID;
                Instance._userNickName = result.NickName;
                Thread.Sleep(50);
                Instance.StartPingAsync();
                Instance._isConnected = true;
            }
            else
            {
                Instance._isConnected = false;
            }

            loading = false;
        });

        thread.Start();

        Thread timeOutThread = new Thread(() =>
        {
            thread.Join(CustomTimeOut);

            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: Registration timeout");
                thread.Abort();
            }
            else {
                return;
            }

            result = new LoginServiceResponse
            {
                LoginResult = LoginServiceResult.ConnectionError
            };
            
            loading = false;
        });

        timeOutThread.Start();

        while (loading)
        {
            yield return null;
        }

        if (result != null)
        {
            DateTime serverTime = result.ServerTimeStamp.JavaTimeStampToDateTime();
            UnbiasedTime.Instance.SetServerTime(serverTime);
        }

        if (onLoginResult != null)
        {
            onLoginResult(result != null ? result.LoginResult : LoginServiceResult.Fail);
        }
    }

    /// <summary>
    /// Neither disconnects nor opens a socket, so the call uses whatever connection already exists;
    /// a timeout is not logged.
    /// </summary>
    public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
    {
        if (Instance == null)
        {
            throw new NullReferenceException("Worker is not inited");
        }

        bool loading = true;

        LoginServiceResponse result = null;

        Thread thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ReserveUserName(login, password);

            loading = false;
        });

        thread.Start();

        Thread timeOutThread = new Thread(() =>
        {
            thread.Join(CustomTimeOut);

            if (thread.IsAlive && loading)
            {
                thread.Abort();
            }
            else {
                return;
            }

            result = new LoginServiceResponse
            {
                LoginResult = LoginServiceResult.ConnectionError
            };

            loading = false;
        });

        timeOutThread.Start();

        while (loading)
        {
            yield return null;
        }

        if (onReserveResult != null)
        {
            onReserveResult(result != null ? result.LoginResult : LoginServiceResult.Fail);
        }
    }

        /// <summary>
        /// Mirrors ReserveUserName, also using the existing connection and returning
        /// ConnectionError on timeout.
        /// </summary>
        public static IEnumerator ReleaseUserName(string login, string password, Action<LoginServiceResult> onReleaseResult)
    {
        if (Instance == null)
        {
            throw new NullReferenceException("Worker is not inited");
        }

        bool loading = true;

        LoginServiceResponse result = null;

        Thread thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ReleaseUserName(login, password);

            loading = false;
        });

        thread.Start();

        Thread timeOutThread = new Thread(() =>
        {
            thread.Join(CustomTimeOut);

            if (thread.IsAlive && loading)
            {
                thread.Abort();
            }
            else {
                return;
            }

            result = new LoginServiceResponse
            {
                LoginResult = LoginServiceResult.ConnectionError
            };

            loading = false;
        });

        timeOutThread.Start();

        while (loading)
        {
            yield return null;
        }

        if (onReleaseResult != null)
        {
            onReleaseResult(result != null ? result.LoginResult : LoginServiceResult.Fail);
        }
    }

    /// <summary>
    /// Sends the current access token with the request; on success only the stored nickname is
    /// updated.
    /// </summary>
    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPassword, string nickName, Action<LoginServiceResult> onChangeResult)
    {
        if (Instance == null)
        {
            throw new NullReferenceException("Worker is not inited");
        }

        bool loading = true;

        LoginServiceResponse result = null; 

        Thread thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ChangeUserNameOrPassword(newLogin, newPassword, lastPassword, nickName, GetAccessToken());
            if(result != null && result.LoginResult == LoginServiceResult.Success)
            {
                Instance._userNickName = result.NickName;
            }
            loading = false;
        });

        thread.Start();

        Thread timeOutThread = new Thread(() =>
        {
            thread.Join(CustomTimeOut);

            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: ChangeUserNameOrPassword timeout");
                thread.Abort();
            }
            else {
                return;
            }

            result = new LoginServiceResponse
            {
                LoginResult = LoginServiceResult.ConnectionError
            };

            loading = false;
        });

        timeOutThread.Start();

        while (loading)
        {
            yield return null;
        }

        if (onChangeResult != null)
        {
            onChangeResult(result != null ? result.LoginResult : LoginServiceResult.Fail);
        }
    }

    /// <summary>
    /// Earlier loops are cancelled before the flag is raised. That way only the token created for
    /// the new loop stays active.
    /// </summary>
    private void StartPingAsync()
    {
        if (_isPing)
            StopAllPingThreads();

        _isPing = true;
        

        ThreadPool.QueueUserWorkItem(callback =>
        {
            // The token is created and registered on the pool thread, just before its loop starts.
            var token = new CancelationToken();
            lock (_cancelationTokens)
            {
                _cancelationTokens.Add(token);
            }
            
            PingV2(token);
        });
    }

    /// <summary>
    /// Runs until the token is cancelled, a stop is forced, or a ping answer is missing or not
    /// SUCCESS.
    /// </summary>
    private void PingV2(CancelationToken cancelationToken)
    {
        PingResponse result = null;
        _forceStopPing = false;
        
        do
        {
            try
            {
                // Sleeps before each call, so the first ping comes one interval after start.
                Thread.Sleep(PingSleepTimeMs);
                
                
                if (!cancelationToken.IsActive)
                {
                    break;
                }
                
                if (Instance == null)
                {
                    throw new NullReferenceException("Worker is not inited");
                }

                result = JcLoginServiceManager.PingV2();
                _lastPingTime = DateTime.Now;
                
                // Switches credentials and nickname only if a password is waiting for that login.
                // Otherwise the result stays USE_CONFIRM_LOGIN and takes the failure branch below.
                if(result != null && result.Result == PingResult.USE_CONFIRM_LOGIN)
                {
                    var confirmedLogin = result.ConfirmedLogin;
                    var confurmedNickName = result.ConfirmedNickName;
                    var password = JcConnectionHelper.JcLogin.TryGetPasswordFromWaitToConfirmLogin(confirmedLogin);
                    if (!string.IsNullOrEmpty(password))
                    {                       
                        _instance._userNickName = confurmedNickName;
                        JcConnectionHelper.JcLogin.Login = confirmedLogin;
                        JcConnectionHelper.JcLogin.Password = password;
                        // Rewriting the result lets the checks below treat the confirmed login as
                        // a normal success.
                        result.Result = PingResult.SUCCESS;
                            OnLoginConfirmedByPing.SafetyInvoke();                        
                    }  
                }              
        
                // Records the ban before the failure branch below disconnects, so OnBannedByPing
                // handlers can read BanInfo.
                if(result != null && result.Result == PingResult.BANNED)
                {
                    if(result.BanInfo != null)
                    {
                        JcConnectionHelper.BanInfo = result.BanInfo;
                    }
                    else
                    {
                        JcConnectionHelper.BanInfo = null;
                    }
                    if (OnBannedByPing != null)
                    {
                        OnBannedByPing.SafetyInvoke();                        
                    }
                }                
                
                // Any answer other than SUCCESS disconnects. Disconnect cancels all tokens,
                // including this loop's own, and the loop condition then ends the loop.
                if (result == null || result.Result != PingResult.SUCCESS)
                {
                    IsConnected = false;
                    Disconnect();
                    Debug.LogError("Ping service return error " + (result == null ? string.Empty : result.Result.ToString()));
                }
                else
                {
                    IsConnected = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can't ping service " + e.Message);
                result = null;
                // The loop ends here, so the connection is dropped as for a failed answer.
                Disconnect();
            }

        }
        while (cancelationToken.IsActive && !_forceStopPing && result != null && result.Result == PingResult.SUCCESS);        
        
        // Each loop removes only its own token on exit, so the list shrinks as loops finish.
        lock (_cancelationTokens)
        {
            Debug.Log($"Stop ping thread with cancelation token {cancelationToken.Number}");
            if (_cancelationTokens.Contains(cancelationToken))
            {
                _cancelationTokens.Remove(cancelationToken);
            }
        }        
    }    

    /// <summary>
    /// Closes the manager connection and clears the flag before notifying listeners. Ping loops are
    /// cancelled last.
    /// </summary>
    public static void Disconnect(bool forceStopPing = true, bool needAutoRecconnect = false)
    {
        JcLoginServiceManager.Disconnect();

        IsConnected = false;

        if (OnDisconnect != null) OnDisconnect.Invoke(needAutoRecconnect);

        StopAllPingThreads();
    }
    
    /// <summary>
    /// Unlike Disconnect, cancels loops first, raises no OnDisconnect, and clears the access token.
    /// </summary>
    public static void LogOut()
    {
        StopAllPingThreads();
        JcLoginServiceManager.Disconnect();
        IsConnected = false;
        Instance._accessToken = null;
        Instance._isConnected = false;
    }

    /// <summary>
    /// Only sets flags. Loops stop after their current sleep and remove their own tokens, so the
    /// list can still hold cancelled tokens for a while.
    /// </summary>
    private static void StopAllPingThreads()
    {
        lock (_cancelationTokens)
        {
            for (int i = 0; i < _cancelationTokens.Count; i++)
            {
                _cancelationTokens[i].Cancel();
            }
            _isPing = false;
        }
    }

    #endregion
}
