/*
 * Runs the connect-to-server scene: it keeps the Career object inactive, connects, and on success
 * loads save data, may show an e-mail confirmation or a login message screen, starts disconnect
 * tracking and finally activates Career. Static flags carry requests across reloads of this scene:
 * a pending disconnect error, shown on the next Start or once a suitable screen is up, and a
 * pending e-mail confirmation. Reconnecting stops disconnect tracking and reloads the
 * ConnectToServer scene, which runs Start again. _isTrackDisconnect guards adding and removing the
 * OnDisconnect listener so it is registered at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GSServerConnectionSceneManager : MonoBehaviour
{
    #region Global props
    /// <summary>
    /// True while a disconnect error is waiting to be shown; Start consumes it before connecting.
    /// </summary>
    public static bool
        ShowErrorDisconnectBeforeLoading {get { return _showErrorDisconnectAsap; }}
    public static bool IsStartSceneLoaded {
        get { return _isStartSceneLoaded; }
        private set { _isStartSceneLoaded = value; }
    }
    [SerializeField] GameObject CareerPrefab;
    /// <summary>
    /// Either a new instance of CareerPrefab or the existing Career object; kept inactive until the
    /// connection succeeds.
    /// </summary>
    private GameObject _careerGameObject;
    private static bool _isTrackDisconnect = false;
    private static bool _isStartSceneLoaded = false;
    private static bool _showErrorDisconnectAsap = false;
    /// <summary>
    /// Set by RecconectWithShowingCofirmEmailScreen and consumed once in OnSuccessConnect after the
    /// scene reloads.
    /// </summary>
    private static bool _needShowingConfirmEmailScreen = false;
    #endregion

    #region Inspector props
    [SerializeField] string ClientVersionExpiredMsg;
    #endregion

    private void Start()
    {
        // An existing Career instance is reused, so reloading this scene does not create a second
        // one.
        if (!Career.instance){
            _careerGameObject = Instantiate(CareerPrefab);
        } else 
        {
            _careerGameObject = Career.instance.gameObject;
        }
        
        _careerGameObject.SetActive(false);

        JcConnectionHelper.Init();

        // With a pending disconnect error, connecting waits until the player closes the popup; the
        // flag is cleared so the next Start connects directly.
        if(_showErrorDisconnectAsap)
        {
            JcConnectionHelper.ShowDisconnectErrorPopup(() => {
                StartCoroutine(ConnectToServerAndStart());
            });
            _showErrorDisconnectAsap = false;
        }
        else
        {
            StartCoroutine(ConnectToServerAndStart());
        }
    }

    /// <summary>
    /// Cached so the loop below does not allocate a new wait object on every pass.
    /// </summary>
    private static WaitForSeconds wait1 = new WaitForSeconds(1f);

    /// <summary>
    /// Checks once a second and loops while nothing is pending; once pending, it skips passes while
    /// a race runs without HudParts in the stack, then shows the popup and exits as soon as
    /// ScreenController exists.
    /// </summary>
    private static IEnumerator CheckIfCanShowDelayedMessage() {
        // To avoid showing messages on loading screen we await Race.Instance
        while(true) {
            yield return wait1;
            
            if(!_showErrorDisconnectAsap) {
                continue;
            }

            if(Race.Instance != null && !ScreenController.instance.ScreenInStack<HudParts>()) {
                continue;
            }

            if(ScreenController.instance != null) {
                // Cleared before showing, so Start or another watcher does not show the same error
                // again.
                _showErrorDisconnectAsap = false;
                JcConnectionHelper.ShowDisconnectErrorPopup(() => {
                    Recconect();
                });
                break;
            }
        }
    }

    private IEnumerator ConnectToServerAndStart() {
        // The disconnect listener is removed during login, so a drop while connecting does not
        // trigger a reconnect.
        StopTrackDisconnect();
        // Only Success continues to OnSuccessConnect; every other result shows a popup and stays
        // on this scene.
        yield return ActionButton.TryConnectToServer(result => {

            switch (result)
            {
                case com.selsario.services.LoginServiceResult.VersionExpired:
                    MsgBox.ShowMsgBox(ClientVersionExpiredMsg, ShowVersionExpiredMessageBoxCallback);
                    break;
                case com.selsario.services.LoginServiceResult.Success:
                        StartCoroutine(OnSuccessConnect());
                    break;
                case com.selsario.services.LoginServiceResult.NotCorrectUserNameOrPassword:
                    JcConnectionHelper.ShowNotCorrectUserNameOrPasswordErrorPopup();
                    break;
                case com.selsario.services.LoginServiceResult.BANNED:
                    var banInfo = JcConnectionHelper.BanInfo;
                    JcConnectionHelper.ShowBannedPopup(banInfo);
                    break;
                default:
                    // Results not listed above offer to reload this scene and try again.
                    JcConnectionHelper.ShowConnectionErrorPopup(() => {
                        ActionButton.LoadScene("ConnectToServer", null, null);
                    });
                    break;
            }

        }, AfterConnectRoutine());
    }
    /// <summary>
    /// Save data is loaded before anything reads the profile; the two Init_ events are logged once
    /// per profile and only while the stored Session is 1 or less.
    /// </summary>
    private IEnumerator OnSuccessConnect() {
        yield return GSGroupSaveManager.InitSaveData();
        SupportRequest.CheckForSolution();

        NetworkModel.Profile profile = Settings.Instance.profile;
        int session = profile.TryGetInfo("Session", 0);
        // E.g. Session 0 with no Init_BeforeLogin stored logs the event and stores "1"; any later
        // run finds the value and skips.
        if(profile.TryGetInfo("Init_BeforeLogin", 0)==0 && session<=1)
        {
            GSGroupGameEvents.LogEventRich("Init_BeforeLogin", new Dictionary<string, string>());        
            profile.SetInfo("Init_BeforeLogin","1");
        }

            // The confirm screen is shown and awaited before Career starts; the flag is cleared
            // first so it appears once.
            if(_needShowingConfirmEmailScreen)
            {
                _needShowingConfirmEmailScreen = false;
                yield return CoroutineStarter.StartCoroutine(WaitScreenAndShowEmailConfirmScreen());
            }

        // The login message is shown only when popup data exists and its Android flag is set.
        if(JcConnectionHelper.InGamePopup != null) {
            bool showMessage = false;

            showMessage = JcConnectionHelper.InGamePopup.Android;

            if(showMessage) {
                yield return CoroutineStarter.StartCoroutine(WaitScreenAndShowMessageOnLoginScreen());
            }
        }

        // Hides the login scene's screens and only then starts listening for disconnects, so
        // tracking begins after a successful login.
        ScreenController.instance.SetActiveSafe(false);
        StartTrackDisconnect();

        TutorialFirst.loadRequested = false;

        _careerGameObject.SetActive(true);

        // Waits one frame after activating Career before logging the second event.
        yield return null;

        if(profile.TryGetInfo("Init_AfterLoginAndBeforeTutorialRace", 0) == 0
            && session<=1) {
            GSGroupGameEvents.LogEventRich("Init_AfterLoginAndBeforeTutorialRace", new Dictionary<string, string>());
            profile.SetInfo("Init_AfterLoginAndBeforeTutorialRace","1");
        }
    }

    static void ShowVersionExpiredMessageBoxCallback() 
    {
        RateUsPopup.OpenAppMarket();
    }

    static IEnumerator AfterConnectRoutine() {
        if(!JcConnectionHelper.IsConnected()) {
            yield break;
        }
    }

    /// <summary>
    /// Waits for loading to end, sets race time to zero through SloMoManager if a race exists,
    /// waits for end of frame, then pushes the confirm screen and holds until it leaves the stack.
    /// </summary>
    static IEnumerator WaitScreenAndShowEmailConfirmScreen() {
        while (LoadingScreen.loadingInProgress) {
            yield return null;
        }

        if(Race.Instance != null) SloMoManager.Set(Race.Instance, 0f);

        yield return new WaitForEndOfFrame();
        ScreenController.instance.PushScreen<GSConfirmMailScreen>(hideOtherScreens: true, disableInput: true);

        while(ScreenController.instance.ScreenInStack<GSConfirmMailScreen>()) {
            yield return null;
        }
    }

        /// <summary>
        /// Same sequence as the e-mail confirmation, for the login message screen.
        /// </summary>
        static IEnumerator WaitScreenAndShowMessageOnLoginScreen() {
            while (LoadingScreen.loadingInProgress) {
                yield return null;
            }

            if(Race.Instance != null) SloMoManager.Set(Race.Instance, 0f);

            yield return new WaitForEndOfFrame();
            ScreenController.instance.PushScreen<GSMessageOnLogin>(hideOtherScreens: true, disableInput: true);

            while(ScreenController.instance.ScreenInStack<GSMessageOnLogin>()) {
                yield return null;
            }
        }

    /// <summary>
    /// Listener for JcConnectionHelper.OnDisconnect: with auto reconnect the scene reloads at once,
    /// otherwise after the player closes the error popup; the log line is written in both cases.
    /// </summary>
    public static void OnDisconnect(bool needAutoReconnect) 
    {
        if(needAutoReconnect) 
        {
            Recconect();
        }
        else 
        {
            JcConnectionHelper.ShowDisconnectErrorPopup(() => {
                Recconect();
            });
        }

        Debug.LogError("Disconect from custom save service");
    }

    public static void StartTrackDisconnect() 
    {
        if(_isTrackDisconnect) 
        {
            return;
        }
        
        JcConnectionHelper.OnDisconnect.AddListener(OnDisconnect);
        _isTrackDisconnect = true;
    }

    public static void StopTrackDisconnect() 
    {
        if(!_isTrackDisconnect) 
        {
            return;
        }

        JcConnectionHelper.OnDisconnect.RemoveListener(OnDisconnect);
        _isTrackDisconnect = false;
    }

    /// <summary>
    /// Disconnects, marks the confirm screen to be shown after the next successful login, then
    /// reloads this scene.
    /// </summary>
    public static void RecconectWithShowingCofirmEmailScreen() 
    {
        JcLoginServiceManager.Disconnect();
        _needShowingConfirmEmailScreen = true;

        StopTrackDisconnect();
        ActionButton.LoadScene("ConnectToServer", null, null);
    }

    public static void Recconect() 
    {
        StopTrackDisconnect();
        ActionButton.LoadScene("ConnectToServer", null, null);
    }

    /// <summary>
    /// Each call starts its own watcher; if Start sees the flag first it shows the error and clears
    /// it, and the watcher then keeps waiting for a later request.
    /// </summary>
    public static void ShowDelayedDisconnectMessage() {
        _showErrorDisconnectAsap = true;
        CoroutineStarter.StartCoroutine(CheckIfCanShowDelayedMessage());
    }
}
