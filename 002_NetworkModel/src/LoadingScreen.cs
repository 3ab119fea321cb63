/*
 * Runs a static queue of load items: scene loads and server logins. StartLoading and
 * TryConnectToServer enqueue an item and create the screen prefab only when it is the sole item
 * and nothing is loading; otherwise the running screen's Start loop picks it up. For a scene,
 * Start swaps to the "Loading" scene, unloads unused assets, requires asset bundles and loads the
 * target with activation held. Meanwhile NextPhrase and Update step through comics phrases and the
 * buttons. OnLevelWasLoaded then schedules _DestroyImpl after a per-scene frame count. That call
 * clears loadingInProgress, releasing Start's wait, and destroys the screen only when the queue is
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using com.selsario.services;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    [NonSerialized]
    string sceneName;

    [NonSerialized]
    public string chapterName;
    [NonSerialized]
    public string raceName;

    [NonSerialized]
    LevelData.Comics _comics;

    [SerializeField]
    TextAsset dialogsCSVAsset;

    [Space(5)]
    [SerializeField]
    UITexture personTexLeft;
    [SerializeField]
    UITexture personTexRight;
    [SerializeField]
    UITexture nameTex;
    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    UITexture bkgTex;
    [SerializeField]
    GameObject bkgDialogTex;

    [Space(5)]
    [SerializeField]
    UILabel textLabel;
    [SerializeField]
    UILabel chapterLabel;
    [SerializeField]
    UILabel raceLabel;
    [Space(5)]
    [SerializeField]
    UIButton nextBtn;
    [SerializeField]
    UIButton raceBtn;
    [Space(5)]
    [SerializeField]
    UIWidget loading;
    [SerializeField]
    PostProcessor postProcessor;

    [SerializeField]
    GameObject scene;
    [SerializeField]
    bool isDefault;

    [Header("LoadingBar")]
    [SerializeField]
    GameObject barRoot;
    [SerializeField]
    UIProgressBar progressBar;


    [SerializeField]
    List<SpeachFilter> dialogsFilter = new List<SpeachFilter>();

    /// <summary>
    /// Display settings for one comics person: portrait, name image and colours. Texture names
    /// resolve under "LoadingTextures/".
    /// </summary>
    [Serializable]
    public class PersonData
    {
        public LevelData.Comics.PersonList person;
        public string personTexture;
        public string name;
        public string nameTexture;
        public Color bkgColor;
        public Color partsColor;

        public string personTexturePath
        {
            get
            {
                return "LoadingTextures/" + personTexture;
            }
        }

        public string nameTexturePath
        {
            get
            {
                return "LoadingTextures/" + nameTexture;
            }
        }
    }

    [Serializable]
    public class StyleData
    {
        public LevelData.Style style;
        public string bkgTexture;

        public string bkgTexturePath
        {
            get
            {
                return "LoadingTextures/" + bkgTexture;
            }
        }
    }

    /// <summary>
    /// Pairs a person with a game event.
    /// </summary>
    [Serializable]
    public class SpeachFilter
    {
        public LevelData.Comics.PersonList person;
        public GameEvents.Event requiredEvt;
    }

    [Space(5)]
    [SerializeField]
    public List<PersonData> personSettings = new List<PersonData>();

    [SerializeField]
    List<StyleData> styleSettings = new List<StyleData>();

    [SerializeField]
    List<UIWidget> parts = new List<UIWidget>();

    [SerializeField]
    public string buttonTextForRace = "RACE";
    [SerializeField]
    public string buttonTextForGarage = "NEXT";

    /// <summary>
    /// When set through StartScreenShoots, a scene item only shows the dialog and Start stops
    /// without loading anything.
    /// </summary>
    bool screnShoter = false;

    /// <summary>
    /// The setter removes CustomComics phrases from the assigned object's own list, since the
    /// stored reference and the value are the same object.
    /// </summary>
    public LevelData.Comics comics
    {
        get
        {
            return _comics;
        }
        set
        {
            _comics = value;
            _comics.phrases.RemoveAll(a => a.person == LevelData.Comics.PersonList.CustomComics);
        }
    }

    UITexture personTex
    {
        get
        {
            return personTexLeft;
        }
    }

    /// <summary>
    /// The "Garage" scene gets the garage text; every other scene gets the race text.
    /// </summary>
    public string raceBtnText
    {
        get
        {
            return sceneName == "Garage" ? buttonTextForGarage : buttonTextForRace;
        }
    }

    /// <summary>
    /// Textures loaded for this screen; _DestroyImpl unloads them. The set keeps each texture once
    /// even when it is loaded repeatedly.
    /// </summary>
    HashSet<Texture> loadedAssets = new HashSet<Texture>();

    /// <summary>
    /// The comics' own phrases, shown one by one through NextPhrase; none without comics.
    /// </summary>
    List<LevelData.Comics.Phrase> phrases
    {
        get
        {
            return comics != null ? comics.phrases : new List<LevelData.Comics.Phrase>();
        }
    }

    public void StartScreenShoots()
    {
        screnShoter = true;
    }

    /// <summary>
    /// Fills the labels, hooks the next button, shows the first phrase, picks the background by
    /// comics style and prepares the race button.
    /// </summary>
    void StartDialog()
    {
        if (chapterLabel)
            chapterLabel.text = chapterName;
        if (raceLabel)
            raceLabel.text = raceName;

        // Each call adds another click handler, so the button advances one phrase per handler.
        if (nextBtn)
            nextBtn.onClick.Add(new EventDelegate(NextPhrase));

        NextPhrase();

        if (comics != null)
        {
            var style = styleSettings.Find(a => a.style == comics.style);
            
            if (style != null && bkgTex != null)
            {
                bkgTex.mainTexture = ResourcesLoader.Load<Texture>(style.bkgTexturePath);
                loadedAssets.Add(bkgTex.mainTexture);
            }
        }

        if (raceBtn)
        {
            raceBtn.onClick.Add(new EventDelegate(GoToRace));
            var label = raceBtn.gameObject.GetComponentInChildren<UILabel>();
            if (label)
            {
                label.text = raceBtnText;
            }
            // Stays hidden until Update decides that the phrases are done and the scene is ready.
            raceBtn.gameObject.SetActive(false);
        }
    }

    GameObject customComics;
    UIButton customComicsBtn;

    /// <summary>
    /// Uses unscaled time so the wait still ends when Time.timeScale is 0. The do-loop yields at
    /// least one frame.
    /// </summary>
    IEnumerator UnscaledWait(float time)
    {
        var start = Time.unscaledTime;
        do
        {
            yield return null;
        }
        while (Time.unscaledTime < start + time);
    }

    /// <summary>
    /// Saves the delegate so DoCheck can restart the same operation, resets the stall counters and
    /// starts the operation.
    /// </summary>
    AsyncOperation StartCheck(StartAction action)
    {
        actionDelegate = action;
        checkC = 0;
        prevProgress = 0;
        return action();
    }

    /// <summary>
    /// Takes the operation by ref so a restarted operation replaces the caller's variable.
    /// </summary>
    void DoCheck(ref AsyncOperation operation)
    {
        if (checkC % 100 == 0)
        {
            if (checkC > 0)
            {
                // When progress has not changed since the last sample, the operation is restarted
                // through the saved delegate at priority 1. The previous allowSceneActivation is
                // kept, so a held scene stays held.
                if (operation.progress == prevProgress)
                {
                    Debug.Log(string.Format("{0} % {1} pr {2} act {3}", checkOper, operation.progress, operation.priority, operation.allowSceneActivation));
                    bool allowActivation = operation.allowSceneActivation;
                    operation = actionDelegate();
                    operation.priority = 1;
                    operation.allowSceneActivation = allowActivation;
                }
                prevProgress = operation.progress;
            }
            ++checkC;
        }
    }

    GameObject loadingGO
    {
        get
        {
            return loading.cachedGameObject;
        }
    }

    /// <summary>
    /// Frame on which the current load began; LoadingPermitted uses it.
    /// </summary>
    static int loadStartAt = 0;
    /// <summary>
    /// Shared by all instances: static entry points add items and Start removes them in FIFO order.
    /// </summary>
    public static Queue<LoadItem> loadingQueue = new Queue<LoadItem>();
    public static bool loadingInProgress { get; private set; }
    static bool firstLaunch = true;

    private static bool _isTryConnectingToServer = false;
    private static bool _forceLoadConnectToServerScreen = false;
    public static System.Action<LoginServiceResult> OnLoginResult
    {
        get { return _onLoginResult; }
        set { _onLoginResult = value; }
    }

    /// <summary>
    /// Refuses a request only while a load runs and fewer than 100 frames have passed since it
    /// began. With a start at frame 500, frame 550 is refused and frame 600 is allowed.
    /// </summary>
    public static bool LoadingPermitted(string request)
    {
        if (loadingInProgress && Time.frameCount < loadStartAt + 100)
        {
            Debug.LogError(string.Format("Invalid loading request {0} - loading in progress", request));
            return false;
        }
        return true;
    }

    static void StartLoading()
    {
        loadingInProgress = true;
        loadStartAt = Time.frameCount;
        ShopDescription.ClearListeners();
    }

    public static void StartLoading(string sceneName, string screenName)
    {
        loadingQueue.Enqueue(new LoadItem() { LoadItemType = LoadItemType.Scene, Data = sceneName });

        // A count of 1 means this item is alone. With more items, the existing screen handles this
        // one after its current item.
        if (!loadingInProgress && loadingQueue.Count < 2)
        {
            var prefab = ScreenController.Resources_Load(screenName);

            var instance = GameObject.Instantiate(prefab);
            GameObject.DontDestroyOnLoad(instance);
            instance.SetActive(true);
        }
    }

    /// <summary>
    /// A coroutine for callers: it queues a login, creates the "LoadingScreen2" prefab if needed,
    /// and waits until Start's ServerConnect case clears the flag.
    /// </summary>
    public static IEnumerator TryConnectToServer(System.Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine)
    {
        _afterLoginRoutine = afterLoginRoutine;

        _isTryConnectingToServer = true;
        _onLoginResult = onLoginResult;

        loadingQueue.Enqueue(new LoadItem() { LoadItemType = LoadItemType.ServerConnect });

        if (!loadingInProgress && loadingQueue.Count < 2)
        {
            var prefab = ScreenController.Resources_Load("LoadingScreen2");

            var instance = GameObject.Instantiate(prefab);
            GameObject.DontDestroyOnLoad(instance);
            instance.SetActive(true);
        }

        // Start clears the flag only after it has invoked the result callback, so callers resume
        // with the result already delivered.
        while (_isTryConnectingToServer)
            yield return null;
    }

    /// <summary>
    /// Makes Start drop queued items until the "ConnectToServer" item is next.
    /// </summary>
    public static void ForceLoadConnectToServerScene()
    {
        _forceLoadConnectToServerScreen = true;
    }

    void Awake()
    {
        if (barRoot)
            barRoot.SetActive(false);

        if (loading)
            loading.gameObject.SetActive(false);
    }

    public delegate AsyncOperation StartAction();
    private StartAction actionDelegate;
    private int checkC = 0;
    private float prevProgress = 0;
    private string checkOper = string.Empty;

    public delegate void OnLoadFinish();
    public static OnLoadFinish onLoadFinish;

    private static System.Action<LoginServiceResult> _onLoginResult;

    private static IEnumerator _afterLoginRoutine;

    private static int framesBeforeDestroy = 0;
    private int _framesBeforeDestroy;

    static LoadingScreen _instance;
    AsyncOperation loadOperation;
    bool levelLoaded;
    bool levelInited;

    /// <summary>
    /// Each pass of the loop handles one queued item, then waits until loadingInProgress is cleared
    /// before taking the next.
    /// </summary>
    IEnumerator Start()
    {
        _instance = this;

        if (!LoadingPermitted("LoadingScreen Start"))
            yield break;

        while (loadingQueue.Count > 0)
        {
            // Items ahead of the first "ConnectToServer" entry are discarded. That entry itself is
            // then dequeued as usual.
            if (_forceLoadConnectToServerScreen)
            {
                while (loadingQueue.Peek().Data != "ConnectToServer")
                    loadingQueue.Dequeue();

                _forceLoadConnectToServerScreen = false;
            }
            var loadedItem = loadingQueue.Dequeue();

            switch (loadedItem.LoadItemType)
            {
                case LoadItemType.Scene:
                    sceneName = loadedItem.Data;
                    StartLoading();
                    // Shows only the first phrase and ends the coroutine, so no scene is loaded
                    // and loadingInProgress stays set.
                    if (screnShoter)
                    {
                        StartDialog();
                        yield break;
                    }
                    GameObject.DontDestroyOnLoad(gameObject);
                    // Coming from "Start" or "download", the current scene is not unloaded first;
                    // other scenes go through the full teardown below.
                    if (SceneManager.GetActiveScene().name != "Start" && SceneManager.GetActiveScene().name != "download")
                    {
                        InfoEvents.LevelLoadStart(sceneName);
                        InfoCarData.instance.carThumbnails.OnLevelUnload();
                        SloMoManager.ResetAll();
                        SloMoManager.ForceDeactivate(true);

                        if (ScreenController.instance)
                        {
                            ScreenController.instance.gameObject.SetActive(false);
                        }

                        if (scene)
                        {
                            // The detached scene object renders the screen from here on;
                            // DontDestroyOnLoad keeps it alive through both scene changes until
                            // OnDestroy removes it.
                            Camera.main.enabled = false;
                            scene.transform.parent = null;
                            scene.SetActive(true);
                            GameObject.DontDestroyOnLoad(scene);
                            CheckPostProcessor();
                        }
                        if (!isDefault)
                        {
                            StartDialog();
                        }

                        if (loadingGO)
                        {
                            loadingGO.SetActive(true);
                        }

                        Debug.Log("(before loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
                        // Loading the small "Loading" scene replaces the current scene before the
                        // target loads. Post-processing is rechecked each frame around the change.
                        var unloadMenu = StartCheck(delegate
                        {
                            return SceneManager.LoadSceneAsync("Loading");
                        });

                        while (!unloadMenu.isDone)
                        {
                            DoCheck(ref unloadMenu);
                            CheckPostProcessor();
                            yield return null;
                            CheckPostProcessor();
                        }

                        yield return StartCoroutine(UnscaledWait(0.1f));

                        if (firstLaunch)
                        {
                            firstLaunch = false;
                        }

                        Debug.Log("(loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);

                        // Unused assets are unloaded in two passes: Unity's own release, then the
                        // compressed-texture release.
                        AsyncOperation unloadResources = StartCheck(Resources.UnloadUnusedAssets);
                        while (!unloadResources.isDone)
                        {
                            DoCheck(ref unloadResources);
                            yield return null;
                        }
                        CompressedTexture.UnloadUnusedAssets();

                        yield return StartCoroutine(UnscaledWait(0.1f));
                        Debug.Log("(after unloading resources)Profiler.usedHeapSize = " + Profiler.usedHeapSize);
                    }
                    else
                    {
                        if (!isDefault)
                        {
                            StartDialog();
                        }
                    }

                    // Every case includes the shared and common0 bundles. Any scene other than
                    // Start, ConnectToServer, Tutorial and Garage also needs its group's scene
                    // bundle.
                    if (AssetBundleLoader.instance != null)
                    {
                        List<string> requiredBundles = new List<string>();

                        if (sceneName == "Start" || sceneName == "ConnectToServer")
                        {
                            requiredBundles.AddRange(new string[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "scenes_common.bundle",
                            });
                        }
                        else if (sceneName == "Tutorial")
                        {
                            requiredBundles.AddRange(new string[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "scenes_common.bundle",
                                "scenes_tutorial.bundle",
                            });
                        }
                        else if (sceneName == "Garage")
                        {
                            requiredBundles.AddRange(
                           new string[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "resources_common1.bundle",
                                "resources_common2.bundle",
                                "resources_garage1.bundle",
                                "scenes_common.bundle",
                                "scenes_garage.bundle"
                           });
                        }
                        else
                        {
                            string sceneGroup = string.Empty;

                            // Looked up by lower-cased scene name. A scene mapped to group "x"
                            // requires "scenes_x.bundle".
                            if (ResourcesLoader.sceneToGroup.TryGetValue(sceneName.ToLower(), out sceneGroup))
                            {
                                requiredBundles.AddRange(
                                    new string[] {
                                "resources_shared.bundle",
                                "resources_common0.bundle",
                                "resources_common1.bundle",
                                "resources_common2.bundle",
                                "resources_race1.bundle",
                                "resources_race2.bundle",
                                "scenes_common.bundle",
                                "scenes_" + sceneGroup + ".bundle",
                                    });
                            }
                            else
                            {
                                Debug.LogError("This code should be unreachable. Scene: " + sceneName);
                            }
                        }

                        // The progress bar follows the bundle load, and the coroutine yields each
                        // frame until the load is done.
                        AssetBundleLoader.LoadingOperation asyncLoad = AssetBundleLoader.instance.Require(requiredBundles.ToArray());

                        while (!asyncLoad.isDone)
                        {
                            Debug.Log("progress! " + asyncLoad.progress);
                            progressBar.value = asyncLoad.progress;
                            yield return asyncLoad.progress;
                        }

                    }

                    // Frames to keep the screen after the target scene loads: 0 for "Garage"
                    // (immediate), 3 for "Start" and 10 for any other scene.
                    framesBeforeDestroy = (sceneName == "Garage" ? 0 : (sceneName == "Start" ? 3 : 10));

                    levelLoaded = levelInited = false;
                    loadOperation = StartCheck(delegate
                    {
                        return SceneManager.LoadSceneAsync(sceneName);
                    });

                    // With activation held, Unity stops progress at 0.9. That is why 0.9 means
                    // loaded, and GoToRace must enable activation to finish.
                    loadOperation.allowSceneActivation = false;

                    while (!levelLoaded)
                    {
                        DoCheck(ref loadOperation);

                        // Reaching 0.9 ends the loop. The scene then waits for GoToRace, which
                        // Update calls itself when no race button is needed.
                        levelLoaded = loadOperation.progress >= 0.9f;
                        yield return null;
                    }

                    InfoEvents.LevelLoadEnd();

                    Debug.Log($"(after load new scene)Profiler.usedHeapSize = {Profiler.usedHeapSize}");
                    break;
                case LoadItemType.ServerConnect:
                    // A login item queued without TryConnectToServer does nothing.
                    if (_isTryConnectingToServer)
                    {
                        LoadingScreen.StartLoading();

                        var loginResult = LoginServiceResult.Fail;
                        yield return JcConnectionHelper.LoginOrCreateAccount(result =>
                        {
                            loginResult = result;
                        });
                        
                        if (loginResult == LoginServiceResult.Success)
                        {
                            // The service init runs only after a successful login, and a failed
                            // init turns the result into Fail.
                            yield return JcJackpotServiceHelper.Init(result =>
                            {
                                if (!result)
                                    loginResult = LoginServiceResult.Fail;
                            });
                        }

                        // The follow-up routine runs only on success, and it finishes before the
                        // callback fires.
                        if (_afterLoginRoutine != null && loginResult == LoginServiceResult.Success)
                            yield return _afterLoginRoutine;

                        if (_onLoginResult != null)
                        {
                            _onLoginResult(loginResult);
                        }


                        // Clearing this flag ends the wait in TryConnectToServer.
                        _isTryConnectingToServer = false;

                        // Success waits for framesBeforeDestroy, which is still the value set by
                        // the last scene item; failure removes the screen at once.
                        if (loginResult == LoginServiceResult.Success)
                        {
                            SheduleDestroy();
                        }
                        else
                        {
                            _DestroyImpl();
                        }
                    }
                    break;
                default:
                    throw new NotImplementedException("Haven't implementation for " + loadedItem.LoadItemType);
            }

            // _DestroyImpl clears this flag, so the next item is taken only after the current one
            // fully ends.
            while (loadingInProgress)
            {
                yield return null;
            }
        }

    }

    /// <summary>
    /// Default-screen content: hides the dialog widgets, shows a fixed portrait and picks the
    /// background by whether a tournament is current.
    /// </summary>
    void LoadSpeach()
    {
        string personTexName = "Char_Da_Fly";
        string bkgTexName = string.Format("LoadingTextures/GUI_dialog_bkg_lvl_0{0}", Career.currentChapter);

        if (nameLabel)
            nameLabel.gameObject.SetActive(false);
        if (textLabel)
            textLabel.gameObject.SetActive(false);
        if (bkgDialogTex)
            bkgDialogTex.SetActive(false);
        if (personTexRight)
            personTexRight.gameObject.SetActive(false);

        if (personTex)
        {
            personTex.gameObject.SetActive(true);
            personTex.mainTexture = ResourcesLoader.Load("LoadingTextures/" + personTexName) as Texture;
            loadedAssets.Add(personTex.mainTexture);
        }
        if (bkgTex)
        {
            if (Tournament.current)
            {
                bkgTexName = "LoadingTextures/GUI_dialog_bkg_lvl_06";
            }
            else
            {
                bkgTexName = "LoadingTextures/GUI_dialog_bkg_lvl_07";
            }

            bkgTex.mainTexture = ResourcesLoader.Load(bkgTexName) as Texture;
            loadedAssets.Add(bkgTex.mainTexture);
        }
    }

    /// <summary>
    /// Counts down the destroy delay set by SheduleDestroy, then refreshes the visibility of the
    /// buttons and the loading indicator for the current phrase and load state.
    /// </summary>
    void Update()
    {
        if (_framesBeforeDestroy > 0)
        {
            _framesBeforeDestroy--;

            if (_framesBeforeDestroy == 0)
            {
                _DestroyImpl();
                return;
            }
        }

        // True while a phrase remains after the current one. With 3 phrases, index 1 gives true
        // and index 2 gives false.
        bool hasNextPhrase = (phraseIdx < phrases.Count - 1);

        if (nextBtn)
            nextBtn.gameObject.SetActive(hasNextPhrase);

        // The loading indicator shows once the phrases are done, while the scene is still loading
        // or after activation was requested.
        if (loadingGO)
            loadingGO.SetActive(!hasNextPhrase && (!levelLoaded || levelInited));

        // Without a race button to press, activation starts as soon as the scene reaches 0.9.
        if (skipRaceButton && levelLoaded && !levelInited)
        {
            GoToRace();
        }
        else if (raceBtn)
        {
            raceBtn.gameObject.SetActive(!hasNextPhrase && levelLoaded && !levelInited);
        }

        if (customComicsBtn)
        {
            customComicsBtn.gameObject.SetActive(levelLoaded && !levelInited);
        }
    }

    /// <summary>
    /// True when there is neither a race button nor custom comics. With comics, the comics'
    /// showLastButton decides. Without comics the phrase list is empty, so the result is true.
    /// </summary>
    bool skipRaceButton
    {
        get
        {
            if (raceBtn == null && customComics == null)
                return true;

            if (comics != null)
                return !comics.showLastButton;

            return phrases.Count == 0;
        }
    }

    /// <summary>
    /// In split screen the widgets show the two cars' textures and names instead of comics content.
    /// </summary>
    void OnEnable()
    {
        if (Settings.SplitScreen)
        {
            personTexLeft.mainTexture = SplitCarsTexturesHolder.Instance.carTextureLeft;
            personTexRight.mainTexture = SplitCarsTexturesHolder.Instance.carTextureRight;

            textLabel.text = SplitCarsTexturesHolder.Instance.carNameLeft;
            chapterLabel.text = SplitCarsTexturesHolder.Instance.carNameRight;
        }
        else if (isDefault)
        {
            LoadSpeach();
        }
    }

    /// <summary>
    /// Returns false when the current phrase is the last one or past it, and only advances
    /// otherwise.
    /// </summary>
    public bool ForceNextText()
    {
        if (phraseIdx >= phrases.Count - 1)
            return false;
        NextPhrase();
        return true;
    }

    /// <summary>
    /// Starts at -1, so the first NextPhrase shows phrase 0. Later calls past the end only raise
    /// the index.
    /// </summary>
    int phraseIdx = -1;
    void NextPhrase()
    {
        ++phraseIdx;
        if (phraseIdx >= phrases.Count)
            return;

        ShowDialog();
    }

    void ShowDialog()
    {
        LevelData.Comics.Phrase ph = phrases[phraseIdx];

        if (textLabel)
            textLabel.text = ph.text;

        // Every child of the screen's camera is enabled when a phrase is shown.
        var cam = this.transform.GetComponentInChildren<Camera>();
        for (int i = 0; i < cam.transform.childCount; i++)
            cam.transform.GetChild(i).gameObject.SetActive(true);

        var personIndex = ph.person;

        // Some persons are drawn with another person's settings entry.
        switch (personIndex)
        {
            case LevelData.Comics.PersonList.FettyWap:
            case LevelData.Comics.PersonList.CustomComics:
                personIndex = LevelData.Comics.PersonList.DaFly;
                break;
            case LevelData.Comics.PersonList.Monty:
                personIndex = LevelData.Comics.PersonList.Petrov;
                break;
        }

        PersonData personData = personSettings.Find(a => a.person == personIndex);

        if (personData != null)
        {
            if (personTex)
            {
                personTex.mainTexture = ResourcesLoader.Load(personData.personTexturePath) as Texture;
                loadedAssets.Add(personTex.mainTexture);
            }
            if (nameTex)
            {
                nameTex.mainTexture = ResourcesLoader.Load(personData.nameTexturePath) as Texture;
                loadedAssets.Add(nameTex.mainTexture);
            }
            if (nameLabel)
            {
                nameLabel.text = personData.name;
            }

            foreach (var part in parts)
            {
                part.color = personData.partsColor;
            }
        }

        // Rewards apply when the phrase is shown. The index only grows, so each phrase applies
        // them at most once per screen.
        if (ph.action == LevelData.Comics.Phrase.PhraseAction.AddRewards)
        {
            LevelData.ApplyRewards(ph.additionalRewards);
        }
    }

    /// <summary>
    /// Lets the held scene load finish and marks the level as started. Calling Update at once hides
    /// the race button in the same frame.
    /// </summary>
    void GoToRace()
    {
        InfoEvents.LevelStarted();
        loadOperation.allowSceneActivation = true;
        levelInited = true;
        Update();
    }

    /// <summary>
    /// Also fires for the "Loading" scene, which is why only the target scene schedules
    /// destruction.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (Career.instance)
        {
            Career.instance.Restart();
        }
        if (Settings.Instance)
        {
            Settings.Instance.ClearStuff();
        }
        CarStaticPaintMap.Clear();
        EventsServer.CheckIntegrity();
        Debug.Log("(after init new scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize);

        // Only the target scene ends the screen; the interim "Loading" scene does not.
        if (SceneManager.GetActiveScene().name == sceneName)
        {
            SheduleDestroy();
        }
    }

    /// <summary>
    /// Destroys at once when there is no delay, or when the connect scene must show its disconnect
    /// error. Otherwise it sets the per-instance countdown that Update runs.
    /// </summary>
    void SheduleDestroy()
    {
        if (framesBeforeDestroy == 0 ||
            (GSServerConnectionSceneManager.ShowErrorDisconnectBeforeLoading && (SceneManager.GetActiveScene().name == "ConnectToServer")))
            _DestroyImpl();
        else
            _framesBeforeDestroy = framesBeforeDestroy;
    }

    /// <summary>
    /// Clearing loadingInProgress releases Start's wait on every call.
    /// </summary>
    void _DestroyImpl()
    {
        loadingInProgress = false;
        // With items still queued, the screen survives to load them and its textures stay loaded.
        if (loadingQueue.Count == 0)
        {
            foreach (var assetTexture in loadedAssets)
            {
                ResourcesLoader.UnloadAsset(assetTexture);
            }

            loadedAssets.Clear();
            Destroy(gameObject);
            if (onLoadFinish != null)
                onLoadFinish();
        }

        // Cleared in both branches, so callbacks added before a queued follow-up item are dropped
        // without firing.
        onLoadFinish = null;
    }

    /// <summary>
    /// Enables this screen's own post processor only while no global instance exists, for example
    /// during the scene change.
    /// </summary>
    void CheckPostProcessor()
    {
        var val = PostProcessor.instance;
        if (val == null && postProcessor != null)
        {
            postProcessor.enabled = true;
        }
    }

    /// <summary>
    /// Clears the dialog table so a later screen loads it again.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;

        LoadingDialogsController.Unload();

        // The scene object was detached and kept across loads, so it must be destroyed here along
        // with the screen.
        if (scene)
        {
            Destroy(scene);
        }
    }
}

public class LoadItem
{
    public LoadItemType LoadItemType { get; set; }
    public string Data { get; set; }
}
