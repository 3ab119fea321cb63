/*
 * Sets up the garage when its scene starts. Init runs the startup steps in order: it clears
 * objects queued for destruction, handles blocking dialogs, resets the free-view cameras, rebuilds
 * the car cache, and restores the screen stack from the tournament, the profile or shared data. It
 * then sets inited, and Update uses that flag to start per-frame warnings. Init next awaits the
 * daily prize and starts the championship loop and car checks alongside. OnScreenChanged,
 * subscribed in Start, switches scene roots on or off to match the active screens, and the camera
 * properties read whichever root is active.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GarageInitializer : MonoBehaviour
{
    public static bool isShowedAccountActivateScreenOnThisRun = false;

    public static GarageInitializer Instance { get; private set; }

    /// <summary>
    /// Objects queued here are destroyed, and the list cleared, when Init runs.
    /// </summary>
    public static List<GameObject> destroyOnLoad = new List<GameObject>();

    [Serializable]
    public class SubMenu
    {
        public bool withMainScreen = true;
        public string submenu = string.Empty;

        /// <summary>
        /// True only when submenu is non-empty.
        /// </summary>
        public static implicit operator bool(SubMenu src)
        {
            return src.submenu.Length > 0;
        }
    };

    [Serializable]
    public class SceneData
    {
        public GameObject scene;
        public Camera mainCamera;
        public List<GameObject> screens = new List<GameObject>();
        public List<GarageFreeViewCameraController> cameraControllers;
    }
    /// <summary>
    /// Links each scene root to the screens that need it, and lists its camera and free-view
    /// controllers.
    /// </summary>
    public List<SceneData> sceneData = new List<SceneData>();

    public ScreenController screenController;

    public GameObject startScreen;
    public GameObject carViewScreen;

    private bool inited = false;

    /// <summary>
    /// Static, so the policy update screen shows at most once per run of the app, even across
    /// garage reloads.
    /// </summary>
    private static bool policyUpdateWasShown = false;

    private static void OnUnsupportedSave()
    {
        // Gets the package name from the Android activity and opens a store address built from it.
        var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string packageName = currentActivity.Call<string>("getPackageName");
        Application.OpenURL(string.Format("market://details?id={0}", packageName));
    }

    public static IEnumerator CheckUnsupportedSave(MonoBehaviour owner)
    {
        // Shows the dialog again for as long as the flag stays set, each time waiting until
        // another screen replaces it, so Init cannot get past this point.
        while (Settings.UnsupportedSave)
        {
            CongratDialog.ShowDialog("Unsupported version, please update application!", new EventDelegate(OnUnsupportedSave), "ATTENTION!");
            yield return owner.StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());
        }
    }

    public IEnumerator NoPermission()
    {
        // The flag is cleared before waiting, so the dialog shows once unless something sets the
        // flag again.
        while (Settings.NoFineLocationPermission)
        {
            CongratDialog.ShowDialog("To improve your multiplayer experience, access to this device's location is required", new EventDelegate(GrantPermissionRequest), "PERMISSION REQUIRED");
            Settings.NoFineLocationPermission = false;
            yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());
        }
    }

    private void GrantPermissionRequest()
    {
        try
        {
            // Passes this object's name and the callback method name to the Java side. Any
            // exception is logged and not rethrown.
            var permissionGranterClass = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
            permissionGranterClass.CallStatic("GrantPermission",
                1,
                name,
                "PermissionCallback",
                Settings.LocationAndroidPermissions);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void PermissionCallback()
    {
    }

    public Camera garageCamera
    {
        get
        {
            // Returns the camera of the first entry whose scene root is active, or null.
            foreach (var data in sceneData)
                if (data.scene.activeSelf)
                    return data.mainCamera;

            return null;
        }
    }

    public GarageFreeViewCameraController freeCameraController
    {
        get
        {
            // Only the first active scene is checked. Its first active controller is returned, or
            // null, without looking at later scenes.
            foreach (var data in sceneData)
            {
                if (!data.scene.activeSelf)
                {
                    continue;
                }

                return data.cameraControllers.Find(a => a.gameObject.activeSelf);
            }

            return null;
        }
    }

    public bool freeView
    {
        get
        {
            return freeCameraController ? freeCameraController.inputEnabled : false;
        }
        set
        {
            // Enabling input also starts the controller's effect, and disabling resets the camera
            // to its initial position. Without an active controller this does nothing and the
            // getter reads false.
            var controller = freeCameraController;
            if (controller)
            {
                controller.SetInputEnabled(value);
                if (value)
                {
                    controller.StartEffect();
                }
                else
                {
                    controller.ResetToInitPos();
                }
            }
        }
    }

    public bool IsInited
    {
        get
        {
            return inited;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // inited stays false until Init finishes its main steps, which holds back
        // ShowLegacyWarning.
        inited = false;
        StartCoroutine(Init());

        screenController.onScreenStackChanged.Add(new EventDelegate(OnScreenChanged));
    }

    void Update()
    {
        ShowLegacyWarning();
    }

    /// <summary>
    /// Runs every frame after init and shows at most one thing per frame, in this priority:
    /// unsupported save, legacy warning, policy update.
    /// </summary>
    public void ShowLegacyWarning()
    {
        if (!inited)
        {
            return;
        }

        if (Settings.UnsupportedSave)
        {
            // inited is cleared before the dialog loop starts, so these checks stop on later
            // frames.
            inited = false;
            StartCoroutine(CheckUnsupportedSave(this));
            return;
        }

        if (Settings.Instance.ShowLeagcyWarning)
        {
            // show global warning only from garage screen or from the map
            IScreen screen = ScreenController.instance.current;
            // Only the map or the garage menu shows it. Elsewhere the method returns with the flag
            // still set, which also holds back the policy update.
            if ((screen as MapScreen) != null || (screen as GarageMenu) != null)
            {
                CongratDialog.ShowDialog("Game progress made on this version may be lost if loaded to the older game version.", null, "ATTENTION!");
                Settings.Instance.ShowLeagcyWarning = false;
            }
            return;
        }

        if (Settings.Instance.WasConverted && !policyUpdateWasShown)
        {
            PolicyUpdate policyUpdateScreen = screenController.PushScreen<PolicyUpdate>(false, true);
            // Flags change only when the push returned a screen, so a failed push is tried again
            // next frame.
            if (policyUpdateScreen != null)
            {
                policyUpdateWasShown = true;
                Settings.Instance.WasConverted = false;
            }
        }
    }

    IEnumerator Init()
    {
        // Queued objects are destroyed, any pending support solution is confirmed and an
        // unsupported save blocks, all before cameras, the car cache and screens are set up.
        ShopDescription.OnLoaded();

        for (int i = 0; i < destroyOnLoad.Count; ++i)
        {
            Destroy(destroyOnLoad[i]);
        }

        destroyOnLoad.Clear();

        if (SupportRequest.CheckSolution())
        {
            yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<ConfirmSolutionScreen>());
        }

        if (Settings.UnsupportedSave)
        {
            yield return StartCoroutine(CheckUnsupportedSave(this));
        }

        // Every free-view camera starts with input off and at its initial position.
        foreach (var data in sceneData)
        {
            foreach(var controller in data.cameraControllers)
            {
                controller.SetInputEnabled(false);
                controller.ResetToInitPos();
            }
        }

        // init scripts
        InfoCarData.instance.RebuildCache();

        // After the start screen is selected, at most one earlier state is restored, checked in
        // this order: running tournament, online ladder, named screen, submenu, then a tournament
        // saved in the profile. Pop removes each shared-data entry so it is used once.
        screenController.SelectScreen(startScreen.name);

        // show map & underground to restore progress
        if (Tournament.current)
        {
            Tournament.current.RoundFinished();
            screenController.PushScreen<MapScreen>(true, true);
            screenController.PushScreen<UndergroundScreen>(true, true);
        }
        else if (Settings.Instance.SharedData.Contains("onlineladder"))
        {
            // The popped value isn't used. The map chapter and level come from
            // LadderInit.selectedInfo.
            Settings.Instance.SharedData.Pop<SubMenu>("onlineladder");
            var mapScreen = screenController.PushScreen<MapScreen>(true, true);
            mapScreen.mapSelector.currentIdx = LadderInit.selectedInfo.selectedChapter;
            Settings.Instance.levelData = LadderInit.selectedInfo.selectedLevel;
            Settings.Instance.levelData.levelsSequence = LadderInit.selectedInfo.selectedSequence;

            var ladderInit = ScreenController.instance.GetScreen<LadderInit>(true);
            ladderInit.PrepareScreen();
        }
        else if (Settings.Instance.SharedData.Contains("Screen"))
        {
            screenController.PushScreen(Settings.Instance.SharedData.Pop<string>("Screen"), true, true);
        }
        else if (Settings.Instance.SharedData.Contains("submenu"))
        {
            SubMenu menu = Settings.Instance.SharedData.Pop<SubMenu>("submenu");
            // withMainScreen pushes the submenu on top of the stack, and otherwise the submenu
            // replaces the selection.
            if (menu.withMainScreen)
            {
                screenController.PushScreen(menu.submenu, true, true);
            }
            else
            {
                screenController.SelectScreen(menu.submenu);
            }
        }
        else if (Settings.Instance.profile != null && Settings.Instance.profile.CurrentTournament != null)
        {
            screenController.PushScreen<MapScreen>(true, true);
            screenController.GetScreen<MapScreen>(true).RestoreTournment();
        }
        
        Settings.Instance.ProcessDeletedCars();

        // Waits until any dialog is replaced, then processes notifications and syncs the scene
        // roots with the restored screens.
        yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());

        NotificationEventsRunner.Process();
        OnScreenChanged();
        yield return null;
        
        var currentCarInfo = Settings.Instance.currentCar;
        // A rating at or near zero is recalculated for the current car.
        if (currentCarInfo.Rating <= Mathf.Epsilon)
        {
            Settings.Instance.UpdateRating(currentCarInfo , Settings.TimeType.Basic, -1f, true, 0.02f);
        }

        HapticIntegration.PreloadHapticEffects();

        inited = true;

        // Screen.sleepTimeout is in seconds, so the display may sleep after two idle minutes.
        Screen.sleepTimeout = 120;

        // The daily prize is awaited. The championship loop and the car checks then run alongside
        // and are not awaited.
        yield return StartCoroutine(CheckDailyPrize());
        StartCoroutine(ProcessChampionshipResult());

        StartCoroutine(CheckPlayerCars());

        AdvertisingInfo.CheckForSubmit();
        CarBlueprints.ProcessMultiplayerBlueprints();
        JcMailServiceHelper.Refresh();
    }

    private IEnumerator CheckDailyPrize()
    {
        // Waits one frame, then holds until the prize screen closes.
        yield return null;

        if (DailyPrizeManager.instance.isAvailablePrize())
        {
            ScreenController.instance.PushScreen<DailyPrizeScreen>(true, true);
            while (ScreenController.instance.ScreenIsActive<DailyPrizeScreen>())
            {
                yield return null;
            }
        }
    }

    private IEnumerator CheckPlayerCars()
    {
        var cars = Settings.Instance.profile.Cars;
        foreach (var car in cars)
        {
            // Each car waits until no rating update is running before it is checked.
            while (Settings.Instance.IsRatingUpdating)
            {
                yield return null;
            }

            var recalcRating = false;
            // Index 0 is skipped. A basic time at or below epsilon, or at 1000 or above, marks the
            // car. For example, times 5.1, 0 and 7.3 at indices 1 to 3 stop the scan at index 2,
            // and the rating is recalculated once.
            for (var i = 1; i < car.DragTimes.Count; i++)
            {
                var dt = car.DragTimes[i];
                var time = dt.TypeTime[(int)Settings.TimeType.Basic];
                if (time <= Mathf.Epsilon || time >= 1000)
                {
                    Debug.LogWarningFormat("Wrong stats in {0} at dist {1}", car.Model, i);
                    recalcRating = true;
                    break;
                }
            }

            if (recalcRating)
            {
                Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, -1f, true, 0.02f);
                yield return null;
            }
        }
    }

    private IEnumerator ProcessChampionshipResult()
    {
        // Connects only when a tournament is running, but polls every WAIT_FOR_SECOND either way.
        // Each cycle while connected shows the prize, extra bonus and announcement screens in that
        // order, and the loop never ends by itself.
        if (Tournament.current)
        {
            Championship.Instance.Connect(false);
        }

        while (true)
        {
            if (Championship.Instance.Connecting || !Championship.Instance.Connected)
            {
                yield return Championship.WAIT_FOR_SECOND;
                continue;
            }
            
            yield return StartCoroutine(ChampionshipPrizeManager.ShowChampPrizeScreenEnumerator());
            yield return StartCoroutine(ChampionshipPrizeManager.CheckExtraBonusEnumerator());
            yield return StartCoroutine(ChampionshipAnnounceManager.ShowEnumerator());

            yield return Championship.WAIT_FOR_SECOND;
        }
    }

    void OnScreenChanged()
    {
        // While the car view screen is active, the scene roots are left as they are.
        if (screenController.ScreenIsActive(carViewScreen.name))
            return;

        // A root is wanted if any of its screens is active, and entries that share a root are
        // combined with OR. Roots with no screens listed are never touched.
        var sceneScreenDict = new Dictionary<GameObject, bool>();
        foreach (var data in sceneData)
        {
            foreach (var screen in data.screens)
            {
                bool active = screenController.ScreenIsActive(screen.name);
                if (sceneScreenDict.ContainsKey(data.scene))
                    sceneScreenDict[data.scene] |= active;
                else
                    sceneScreenDict.Add(data.scene,active);
            }
        }

        // All unwanted roots are turned off before any wanted root is turned on.
        foreach (var pair in sceneScreenDict)
        {
            if (!pair.Value)
                pair.Key.SetActive(false);
        }

        var countActive = 0;
        foreach (var pair in sceneScreenDict)
        {
            if (pair.Value)
            {
                pair.Key.SetActive(true);
                countActive ++;
            }
        }

        // Lens flares are enabled only when at least one scene root is active.
        if (ProFlareBatch.Instance)
            ProFlareBatch.Instance.gameObject.SetActive(countActive > 0);
    }
}
