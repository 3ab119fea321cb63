/*
 * Manages a stack of UI screens that are instantiated from prefabs and cached by exact type, by
 * name and in creation order. Awake registers the static instance and seeds the shared prefab
 * cache. It also builds a name-substitution map from the Alternative entries that are active.
 * Unless lazyInitialization is set, Awake then creates every screen in screensByName; otherwise
 * screens are created on the first lookup that misses. SelectScreen replaces the stack with one
 * screen, the PushScreen and PushPopup overloads add on top, and the PopScreen overloads remove
 * from the top while a condition holds; each of these raises onScreenStackChanged unless a loading
 * screen is in progress. SetActive is the common path for showing or hiding a screen, and the
 * nested ScreenInput component switches input by shifting box colliders far upward rather than
 * disabling them.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;


using UnityEngine;


/// <summary>
/// Expected once per scene: a second controller's Awake logs an error and takes over the static
/// instance.
/// </summary>
public class ScreenController : MonoBehaviour
{
    /// <summary>
    /// Only its name is used: Init selects the loaded screen with that name, and only when isHud is
    /// not set.
    /// </summary>
    public UIRoot firstScreen;
    /// <summary>
    /// When set, Init selects the screen named HUD4 and ignores firstScreen.
    /// </summary>
    public bool isHud;
    /// <summary>
    /// Matters only while a loading screen runs at Start: screens are then created at once, but the
    /// camera on each screen's first child stays disabled until ActivateCameras runs on load
    /// finish.
    /// </summary>
    public bool createButHide;

    /// <summary>
    /// Screen names that WarmUp resolves, creating them lazily if needed, and calls Preload on
    /// after Init has selected the first screen.
    /// </summary>
    [SerializeField]
    private List<string> _preloadList;

    /// <summary>
    /// Navigation stack whose last element is the current screen; entries are screens already
    /// registered in the loaded caches.
    /// </summary>
    private List<IScreen> screenStack;
    /// <summary>
    /// True only between Start with createButHide during loading and ActivateCameras; while set,
    /// CreateScreen disables and queues each new screen's first-child camera.
    /// </summary>
    private bool deactivateCameraOnCreate;

    /// <summary>
    /// False makes Awake instantiate all of screensByName up front; true defers creation until
    /// GetScreenByName or GetScreen misses its cache.
    /// </summary>
    public bool lazyInitialization;
    #region alternative
    /// <summary>
    /// Prefabs put into the static loaded cache under their object names in Awake, so
    /// Resources_Load returns them without calling ResourcesLoader.
    /// </summary>
    public List<GameObject> linked_prefabs_screens = new List<GameObject>();
    /// <summary>
    /// Screen prefab names created eagerly by ProcessScreens when lazyInitialization is off.
    /// </summary>
    public List<string> screensByName = new List<string>();
    public List<Alternative> alternatives = new List<Alternative>();
    /// <summary>
    /// Original screen name to replacement name, filled in Awake from the entries whose IsActive
    /// returns true; a later entry for the same original overwrites an earlier one.
    /// </summary>
    private Dictionary<string, string> alters_dict;

    /// <summary>
    /// Static, so prefabs cached by one controller are reused by every later controller. A load
    /// result that is not a GameObject is stored as null and returned as null later without a
    /// retry.
    /// </summary>
    static private Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
    #endregion
    /// <summary>
    /// Cameras disabled by CreateScreen during loading; ActivateCameras enables and clears them.
    /// </summary>
    private List<Camera> listToActivate = new List<Camera>();

    /// <summary>
    /// Animators per optimized screen, gathered on that screen's first SetActive call; animators
    /// added to the screen afterwards are not toggled.
    /// </summary>
    private Dictionary<IScreen, Animator[]> _animators = new Dictionary<IScreen, Animator[]>();

    /// <summary>
    /// This flag and doResourcesUnload apply only on low-memory devices, after each screen that
    /// ProcessScreens creates.
    /// </summary>
    public bool doGC = true;
    public bool doResourcesUnload = true;

    public static ScreenController instance { get; protected set; }
    /// <summary>
    /// Stack screens whose own GameObject is active, bottom to top, in a new list on each read.
    /// Optimized screens hidden by SetActive keep their GameObject active, so they are still
    /// counted.
    /// </summary>
    public List<IScreen> visibleScreens
    {
        get
        {
            var retVal = new List<IScreen>();
            foreach (var scr in screenStack)
            {
                if (scr.gameObject.activeSelf)
                    retVal.Add(scr);
            }


            return retVal;
        }
    }
    public int stackScreenCount
    {
        get { return screenStack.Count; }
    }
    public string currentScreen
    {
        // Empty string when the stack is empty.
        get { return (current == null) ? string.Empty : current.name; }
    }
    public string previousScreen
    {
        get { return (previous == null) ? string.Empty : previous.name; }
    }
    /// <summary>
    /// Top of the stack, or null when the stack is empty.
    /// </summary>
    public IScreen current
    {
        get { return stackScreenCount > 0 ? screenStack[stackScreenCount - 1] : null; }
    }
    public IScreen previous
    {
        // Second from the top; null with fewer than two screens stacked.
        get { return stackScreenCount > 1 ? screenStack[stackScreenCount - 2] : null; }
    }

	private void Awake()
	{
        // Unity's implicit bool test is false once the earlier controller is destroyed, so only a
        // live controller triggers the error.
        if (instance)
        {
            Debug.LogError("ScreenController is overwritten!");
        }
        instance = this;

        screenStack = new List<IScreen>();

        alters_dict = new Dictionary<string, string>();


        // Linked prefabs overwrite same-named cache entries left by earlier loads.
        foreach(var go in linked_prefabs_screens)
        {
            loaded[go.name] = go;
        }

        // Garage-dependent rules see only the active scene name at Awake, so the substitution map
        // stays fixed for this controller's lifetime.
        bool isGarage = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Garage";
        foreach (var alter in alternatives)
        {
            if (alter.IsActive(isGarage))
            {
                alters_dict[alter.original] = alter.alternative;
            }
        }


        // Eager path: every listed screen is instantiated and hidden now.
        if (!lazyInitialization)
        {
            this.ProcessScreens(screensByName, alters_dict);
        }

        gameObject.AddComponent<FontFilterWarmUp>();
    }
    
	/// <summary>
	/// PushScreen stores the previous top in focusLoosed. Its OnLoseFocus runs here, after all
	/// Update calls of the frame, and the field is cleared so the call happens once.
	/// </summary>
	private void LateUpdate()
	{
        if (focusLoosed)
        {
            focusLoosed.OnLoseFocus();
            focusLoosed = null;
        }
	}
	
	/// <summary>
	/// Writes two initializer snippets to a file named after this object: a type-to-name map and a
	/// name list. Square brackets are built up and converted to braces just before writing, since
	/// literal braces would clash with string.Format placeholders.
	/// </summary>
	private void PrintScreens(List<GameObject> objs)
    {
        var sbM = new StringBuilder();
        var sbC = new StringBuilder();


        sbM.Append(string.Format("static Dictionary<System.Type, string> {0}_types = new Dictionary<System.Type, string> [\n", name));

        sbC.Append(string.Format("static List<string> {0}_names = [\n", name));

        foreach (var o in objs)
        {
            // Objects without an IScreen are skipped in both lists. A screen whose exact type is
            // IScreen goes only into the name list, as it has no subtype to key the map.
            var scr = o.GetComponent<IScreen>();
            if (!scr)
                continue;
            sbC.Append(string.Format("    \"{0}\",\n", scr.name));


            if (scr.GetType() == typeof(IScreen))
            {
                continue;
            }

            sbM.Append(string.Format("    [ typeof({0}), \"{1}\" ],\n", scr.GetType().ToString(), scr.name));

        }
        sbC.Append("};\n");
        sbM.Append("};\n");


        using (StreamWriter outfile = new StreamWriter(File.Open(name + "_screens.txt", FileMode.Create), Encoding.GetEncoding(1251)))
        {
            outfile.Write(sbM.ToString().Replace('[', '{').Replace(']', '}'));

            outfile.Write(sbC.ToString().Replace('[', '{').Replace(']', '}'));

        }        
    }
    
    /// <summary>
    /// Each name is swapped for its active alternative before loading. For example, with
    /// alters_dict mapping A to B, prefab B is instantiated and registered under the prefab's own
    /// name rather than A.
    /// </summary>
    private void ProcessScreens(List<string> screens, Dictionary<string, string> alters_dict)
    {
        foreach (var s in screens)
        {
            var alternative = s;
            string alter;
            if (alters_dict.TryGetValue(s, out alter))
            {
                alternative = alter;
            }

            this.InitScreen(ScreenController.Resources_Load(alternative));

            // On low-memory devices the optional collection and asset unload run after every
            // screen, not once at the end.
            if (Settings.LowMemDevice)
            {
                if (doGC)
                    GC.Collect();
                if (doResourcesUnload)
                    Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// Returns the cached prefab if one is present, including a null entry; otherwise loads it
    /// through ResourcesLoader and caches the result under the requested name.
    /// </summary>
    public static GameObject Resources_Load(string name)
    {
        GameObject retVal;

        if (loaded.TryGetValue(name, out retVal))
        {
            return retVal;
        }

        retVal = ResourcesLoader.Load(name) as GameObject;

        loaded[name] = retVal;

        return retVal;
    }

    private void InitScreen(GameObject proto)
    {
        // Prefabs without an IScreen component are logged and skipped rather than instantiated.
        var scr = proto.GetComponent<IScreen>();
        if (scr == null)
        {
            Debug.LogError("Error, wrong type of screen! " + proto.name);
            return;
        }

        this.CreateScreen(proto);
    }

    /// <summary>
    /// A loaded screen with the resolved name is reused. Otherwise a new instance is created from
    /// the prefab.
    /// </summary>
    private IScreen FindOrCreateScreen(string protoName)
    {
        // The replacement name is applied before the cache lookup, so asking for an original name
        // returns the replacement screen.
        string alternative;
        if (alters_dict.TryGetValue(protoName, out alternative))
        {
            protoName = alternative;
        }

        IScreen scr = null;
        if (loadedScreensByName.TryGetValue(protoName, out scr))
        {
            return scr;
        }

        return this.CreateScreen(ScreenController.Resources_Load(protoName));
    }

    /// <summary>
    /// Instantiates the prefab under this controller, registers the clone in all three caches and
    /// leaves it hidden. PlaySound2.disableSound is set for the whole creation. Afterwards it is
    /// set from the sound setting rather than back to its prior value.
    /// </summary>
    private IScreen CreateScreen(GameObject proto)
    {
        if (proto == null)
            return null;

        PlaySound2.disableSound = true;
        var obj = Instantiate(proto);
        var retVal = obj.GetComponent<IScreen>();

        // Instantiate appends "(Clone)" to the name, so resetting it to the prefab name lets name
        // lookups and PopScreen(string) match.
        retVal.name = proto.name;

        // A later screen with the same type or name replaces the earlier one in both dictionaries.
        // Both stay in loadedScreensList, so SelectScreen still hides both.
        loadedScreens[retVal.GetType()] = retVal;
        loadedScreensByName[retVal.name] = retVal;
        loadedScreensList.Add(retVal);

        retVal.transform.parent = gameObject.transform;
        // Each new screen sits 100 units further along local z than the previous one: the first at
        // 100, the third at 300.
        z += 100;
        retVal.transform.localPosition = new Vector3(0, 0, z);
        retVal.transform.localRotation = Quaternion.identity;

        UpdatePlatformFilterComponents(retVal);

        // Hiding through SetActive also calls the screen's Deactivate right after creation.
        this.SetActive(retVal, false);

        if (deactivateCameraOnCreate)
        {
            // Only the first child is examined, and only for a Camera component directly on it.
            var cameraTransform = retVal.transform.GetChild(0);
            if (cameraTransform)
            {
                var camera = cameraTransform.GetComponent<Camera>();
                if (camera)
                {
                    listToActivate.Add(camera);
                    camera.enabled = false;
                }
            }
        }

        // On TV builds the screen gets a joystick input controller, and its mediator is created
        // only when the controller's initHandler fires.
        if (Settings.TvVersion)
        {
            var input = retVal.gameObject.AddComponent<TvOSInputController>();
            input.joystickType = Joystick.JoysicId.All;
            input.initHandler += () =>
            {
                TvOSInputScreenMediatorFactory.CreateMediatorForScreen(retVal, input);
            };
        }

        // Every created screen carries a ScreenInput, the component that the static helpers below
        // manage input through.
        var screenInput = retVal.gameObject.AddComponent<ScreenInput>();

        
        PlaySound2.disableSound = !Settings.Instance.soundEnabled;
        return retVal;
    }

    /// <summary>
    /// Includes inactive children, so filters on hidden parts of the screen are updated too.
    /// </summary>
    public static void UpdatePlatformFilterComponents(IScreen screen)
    {
        var filters = screen.GetComponentsInChildren<PlatformFilter>(true);
        foreach (var f in filters)
        {
            f.UpdateState();
        }
    }

    /// <summary>
    /// Running z offset for screens created by this controller; grows by 100 per screen and is
    /// never reset.
    /// </summary>
    private float z = 0;


    /// <summary>
    /// Unity defers Destroy to the end of the frame, so childCount stays constant while the loop
    /// walks the children. The static instance is cleared only if it still points here, so a newer
    /// controller stays registered.
    /// </summary>
    void OnDestroy()
    {
        TutorialBase.ClearScreensCache();

        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Uses a lookup that can create screens lazily; names that resolve to nothing are skipped.
    /// </summary>
    private void WarmUp()
    {
        foreach (string scr in _preloadList)
        {
            var screen = this.GetScreenByName(scr, true);
            if (screen != null)
            {
                screen.Preload();
            }
        }       
    }

    /// <summary>
    /// Optimized screens keep their GameObject active and only get their first Camera, first
    /// UICamera and cached Animators toggled. Other screens are switched through
    /// NGUITools.SetActive. In both cases the screen's Activate or Deactivate hook follows.
    /// </summary>
    void SetActive(IScreen scr, bool active)
    {
        if (scr != null && scr.Optimize)
        {
            // GetComponentInChildren without includeInactive returns only the first active match,
            // so additional cameras are not toggled.
            var camera = scr.GetComponentInChildren<Camera>();
            if (camera) 
            {
                camera.enabled = active;                
            }
            
            var uiCamera = scr.GetComponentInChildren<UICamera>();
            if (uiCamera)
            {
                uiCamera.enabled = active;            
            }

            Animator[] animators = null;
            if (!_animators.TryGetValue(scr, out animators))
            {
                animators = scr.GetComponentsInChildren<Animator>();
                _animators.Add(scr, animators);
            }

            foreach (Animator a in animators)
            {
                a.enabled = active;
            }

        }
        else
        {
            NGUITools.SetActive(scr.gameObject, active);
        }
            

        if (scr != null)
        {
            if (active)
            {
                scr.Activate();
            } else
            {
                scr.Deactivate();
            }
        }

        if (scr != null && active)
        {
            // Records the first camera of the screen most recently activated.
            currentCamera = scr.GetComponentInChildren<Camera>();
        }
    }

    /// <summary>
    /// Three paths: when not loading, Init runs now. When loading without createButHide, Init waits
    /// for load finish. With createButHide, Init runs now with cameras held off until
    /// ActivateCameras.
    /// </summary>
    void Start()
    {
        if (LoadingScreen.loadingInProgress)
        {
            if (createButHide)
            {
                LoadingScreen.onLoadFinish += ActivateCameras;
                deactivateCameraOnCreate = true;
                Init();
            }
            else
                LoadingScreen.onLoadFinish += Init;
        }
        else
            Init();
    }

    private void Init()
    {
        // The HUD flag takes precedence over firstScreen; with neither set, nothing is selected,
        // but WarmUp still runs.
        if (isHud)
        {
            SelectScreen("HUD4");
        }
        else if (firstScreen)
        {
            SelectScreen(firstScreen.name);
        }

        WarmUp();
    }

    /// <summary>
    /// Clears the flag so later screens keep their cameras and enables every queued camera. It then
    /// raises onScreenStackChanged, which SelectScreen and PushScreen skipped during loading.
    /// </summary>
    private void ActivateCameras()
    {
        deactivateCameraOnCreate = false;
        for (int i = 0; i < listToActivate.Count; i++)
        {
            listToActivate[i].enabled = true;
        }
        listToActivate.Clear();
        EventDelegate.Execute(onScreenStackChanged);
    }

    /// <summary>
    /// Cache hit by name first. On a miss, a screen is created only when both lazyInitialization
    /// and checkLazy are true; otherwise null is returned without logging.
    /// </summary>
    public IScreen GetScreenByName(string screenName, bool checkLazy = true)
    {
        IScreen screen = null;
        if (!loadedScreensByName.TryGetValue(screenName, out screen))
        {
            if (lazyInitialization && checkLazy)
            {
                screen = this.FindOrCreateScreen(screenName);
                if (screen == null)
                {
                    Debug.LogError("Can't find screen with name " + screenName);
                }
            }
        }
        return screen;
    }
    
    /// <summary>
    /// Same lookup as the non-generic overload; the explicit cast throws if the screen found is not
    /// a T, while a null result casts to null.
    /// </summary>
    public T GetScreenByName<T>(string screenName, bool checkLazy = true) where T : IScreen
    {
        IScreen screen = null;
        if (!loadedScreensByName.TryGetValue(screenName, out screen))
        {
            if (lazyInitialization && checkLazy)
            {
                screen = this.FindOrCreateScreen(screenName);
                if (screen == null)
                {
                    Debug.LogError("Can't find screen with name " + screenName);
                }
            }
        }
        return (T)screen;
    }
    
    /// <summary>
    /// Cached screens are keyed by their exact runtime type, so asking for a base type misses. Lazy
    /// creation maps the type to a prefab name through GarageUI_types, then applies any
    /// alternative.
    /// </summary>
    public T GetScreen<T>(bool checkLazy = true) where T : IScreen
    {
        IScreen screen = null;
        if (!loadedScreens.TryGetValue(typeof(T), out screen))
        {
            if (lazyInitialization && checkLazy)
            {
                string scrName;
                if (GarageUI_types.TryGetValue(typeof(T), out scrName))
                {
                    screen = this.FindOrCreateScreen(scrName);                    
                }
                else
                {
                    Debug.LogError("Can't find screen with type " + typeof(T).ToString());
                }
            }
        }
        return (T)screen;
    }

    /// <summary>
    /// Null when the type has no entry in GarageUI_types.
    /// </summary>
    public static string GetName<T>() where T : IScreen
    {
        string scrName = null;
        GarageUI_types.TryGetValue(typeof(T), out scrName);
        return scrName;
    }

    /// <summary>
    /// Never creates a screen. It reports GameObject activity, so an optimized screen hidden by
    /// SetActive still counts as active.
    /// </summary>
    public bool ScreenIsActive(string screenName)
    {
        IScreen screen = GetScreenByName(screenName, false);
        return screen != null ? screen.gameObject.activeSelf : false;
    }
    
    public bool ScreenIsActive<T>() where T : IScreen
    {
        var screen = GetScreen<T>(false);
        return screen != null ? screen.gameObject.activeSelf : false;        
    }

    /// <summary>
    /// The stack becomes just this screen. Every created screen is then shown or hidden, so each
    /// other screen gets Deactivate even if it was already hidden. An unknown name leaves
    /// everything unchanged.
    /// </summary>
    public void SelectScreen(string screenName)
    {
        IScreen screen = GetScreenByName(screenName);

        if (screen)
        {
            screenStack.Clear();
            screenStack.Add(screen);

            var count = loadedScreensList.Count;
            for(int i = 0; i < count; ++i)
            {
                var scr = loadedScreensList[i];
                this.SetActive(scr, scr == screen);
            }

            if (!LoadingScreen.loadingInProgress)
            {
                EventDelegate.Execute(onScreenStackChanged);
            }
        }
    }

    public IScreen PushScreen(string screenName, bool hideOtherScreens = true, bool disableInput = true)
    {
        return PushScreen(GetScreenByName(screenName), hideOtherScreens, disableInput);
    }

    public IScreen PushScreen(IScreen screen, bool hideOtherScreens = true, bool disableInput = true)
    {
        if (screen)
        {

            // Works on a copy of the stack taken before the new screen is added; the old top is
            // kept for the deferred OnLoseFocus in LateUpdate.
            List<IScreen> screens = new List<IScreen>(screenStack);
            var t = screens.Last();
            if (t != null)
            {
                focusLoosed = t;
            }

            // Every stacked screen with an active GameObject gets OnDeactivate and is hidden;
            // popups pass false, so the screens below stay visible.
            if (hideOtherScreens)
            {
                foreach (var scr in screens)
                {
                    if (scr.gameObject.activeSelf)
                    {
                        scr.OnDeactivate();
                        SetActive(scr, false);
                    }
                }
            }

            // Input is turned off on all screens already stacked, not only the top one.
            if(disableInput)
            {
                screens.ForEach(scr => SetScreenInputAccept(scr, false));
            }

            // No duplicate check: pushing a screen that is already stacked adds it a second time.
            screenStack.Add(screen);

            SetActive(screen, true);
            SetScreenInputAccept(screen, true);
            screen.OnPush();

            if (!LoadingScreen.loadingInProgress)
            {
                EventDelegate.Execute(onScreenStackChanged);
            }
        }

        return screen;
    }

    /// <summary>
    /// Keeps the screens below visible but blocks their input.
    /// </summary>
    public IScreen PushPopup(string screenName)
    {
        return PushScreen(screenName, false, true);
    }

    public IScreen PushPopup(IScreen screen)
    {
        return PushScreen(screen, false, true);
    }

    public T PushPopup<T>() where T : IScreen
    {
        return PushScreen<T>(false);
    }
    
    /// <summary>
    /// Null when GetScreen finds or creates nothing; otherwise returns the T component from the
    /// pushed screen's GameObject.
    /// </summary>
    public T PushScreen<T>(bool hideOtherScreens = true, bool disableInput = true) where T : IScreen
    {
        var screen = GetScreen<T>();
        if (screen == null)
        {
            return null;
        }
        PushScreen(screen, hideOtherScreens, disableInput);

        return screen.GetComponent<T>();
    }

    public void PopScreen(uint depth = 1u)
    {
        // The target size is fixed before popping. With five stacked and depth 2, screens are
        // removed while Count is not 3, which leaves three. A depth larger than the stack empties
        // it, since the loop also stops at zero.
        var reduceToSize = screenStack.Count - (int)depth;
        PopScreen(() => screenStack.Count != reduceToSize);
    }

    public void PopScreen(string toScreen)
    {
        // Pops until the top has this name; if no stacked screen has it, the stack is emptied. The
        // && in the loop checks Count before this index is read.
        PopScreen(() => screenStack[screenStack.Count - 1].name != toScreen);
    }

    /// <summary>
    /// Pops while untilTrue holds. The new top is shown with input re-enabled, and OnPop then runs
    /// on the popped screens in pop order, top first.
    /// </summary>
    public void PopScreen(Func<bool> untilTrue)
    {
        List<IScreen> newPoppedScreens = new List<IScreen>();
        bool deactivateTopScreen = true;
        while (screenStack.Count > 0 && untilTrue())
        {
            int lastScreen = screenStack.Count - 1;
            var popScreen = screenStack[lastScreen];
            screenStack.RemoveAt(lastScreen);
            newPoppedScreens.Add(popScreen);
            if (popScreen.gameObject.activeSelf)
            {
                // Only the first popped screen can get OnLoseFocus, and only if its GameObject was
                // active. If it was inactive, no screen gets that call, because the flag is
                // cleared after the first iteration either way.
                if (deactivateTopScreen)
                {
                    popScreen.OnLoseFocus();
                }
                popScreen.OnDeactivate();
            }
            deactivateTopScreen = false;
            SetActive(popScreen, false);
        }

        if(screenStack.Last())
        {
            SetActive(screenStack.Last(), true);
            SetScreenInputAccept(screenStack.Last(), true);        
        }

        newPoppedScreens.ForEach(handle => handle.OnPop());

        if (!LoadingScreen.loadingInProgress)
        {
            EventDelegate.Execute(onScreenStackChanged);
        }
    }

    /// <summary>
    /// Resolves T's screen, creating it lazily if needed, and pops until that screen's name is on
    /// top.
    /// </summary>
    public void PopScreenTo<T>() where T : IScreen
    {
        PopScreen(GetScreen<T>().name);
    }

    /// <summary>
    /// Removes the first match from any depth and hides it. Input on other screens is left
    /// unchanged and onScreenStackChanged is not raised.
    /// </summary>
    public void RemoveScreenFromStack(string screenName)
    {
        var scr_index = screenStack.FindIndex(a => a.name == screenName);
        if (scr_index >= 0)
        {
            SetActive(screenStack[scr_index], false);
            screenStack.RemoveAt(scr_index);
        }
    }

    public void RemoveScreenFromStack<T>() where T : IScreen
    {
        RemoveScreenFromStack(GetScreen<T>().name);
    }

    /// <summary>
    /// Matches by component, so subclasses of T count too, unlike the exact-type cache used by
    /// GetScreen.
    /// </summary>
    public bool ScreenInStack<T>() where T : IScreen
    {
        return screenStack.Find(scr => scr.GetComponent<T>() != null) != null;
    }

    /// <summary>
    /// True when the top screen is a T or a subclass; false on an empty stack.
    /// </summary>
    public bool IsTop<T>() where T : IScreen
    {
        return current as T != null;
    }

    /// <summary>
    /// Disabling and then re-enabling the root UIPanel of each stacked screen runs that panel's
    /// OnDisable and OnEnable; screens without one are skipped.
    /// </summary>
    public void Reset()
    {
        
        foreach (var screen in screenStack)
        {
            UIPanel panel = screen.GetComponent<UIPanel>();
            if (panel)
            {
                panel.enabled = false;
                panel.enabled = true;
                
            }


        }
        
    }

    /// <summary>
    /// Writes through the screen's input object, whose setter reapplies the collider shift and
    /// UIInputEnable flags immediately.
    /// </summary>
    public void SetScreenInputAccept(IScreen screen, bool inputAccept)
    {
        screen.input.inputAccept = inputAccept;
    }

    public void ShowBank(Transition2Bank transition, Money price)
    {
        ShowBank(transition.ToString(), price);
    }

    /// <summary>
    /// With a price, the premium tab is chosen only when premium currency is needed and the fund
    /// holds less of it. For example, 50 needed and 20 held gives Premium, while 20 needed and 50
    /// held gives Common. The GoToBank popup is pushed rather than the bank itself. Without a
    /// price, the bank opens directly with the default premium type.
    /// </summary>
    public void ShowBank(string transition, Money price)
    {
        var screen = GetScreen<BankScreen>();

        if (price != null)
        {
            var fund = Settings.Instance.fund;

            if (price.premium > 0 && fund.premium < price.premium)
            {
                screen.moneyType = Money.Type.Premium;
            }
            else
            {
                screen.moneyType = Money.Type.Common;
            }
            BankScreen.Transition = transition;
            PushPopup<GoToBank>();
        }
        else
        {
            ShowBank(transition);
        }
    }
    public void ShowBank(Transition2Bank transition, Money.Type type = Money.Type.Premium)
    {
        ShowBank(transition.ToString(), type);
    }

    /// <summary>
    /// If the bank is not on top, it is taken out of the stack wherever it is and pushed again as a
    /// popup, so it appears once and on top. If it is already on top, only its transition and money
    /// type change.
    /// </summary>
    public void ShowBank(string transition, Money.Type type = Money.Type.Premium)
    {
        var bank = GetScreen<BankScreen>();
        BankScreen.Transition = transition;

        bank.moneyType = type;

        if (current != bank)
        {
            RemoveScreenFromStack(bank.name);
            PushPopup<BankScreen>();
        }
    }

    /// <summary>
    /// Deactivates GameObjects directly, bypassing SetActive, so no Deactivate hooks run and the
    /// stack itself is unchanged.
    /// </summary>
    public void HideAllScreens()
    {
        screenStack.ForEach(screen => {
            screen.gameObject.SetActive(false);

        });
    }

    /// <summary>
    /// Raised after stack changes outside loading, and once by ActivateCameras after loading ends.
    /// </summary>
    public List<EventDelegate> onScreenStackChanged = new List<EventDelegate>();

    /// <summary>
    /// Inspector rule that substitutes one screen name for another; Awake evaluates each entry
    /// once.
    /// </summary>
    [Serializable]
    public class Alternative
    {
        public string original;
        public string alternative;

        public AlternativeEvent evt;
        public LevelsSequence.RaceEventMode eventMode;

        public bool IsActive(bool isGarage)
        {
            // False when there is no level data or levels sequence; otherwise true when this
            // entry's mode equals the sequence's mode.
            bool isCorrectMode = Settings.Instance.levelData && Settings.Instance.levelData.levelsSequence ? eventMode == Settings.Instance.levelData.levelsSequence.mode : false;
            // Four listed events return false unconditionally, one returns true, and unlisted
            // events fall back to the mode check alone.
            switch (evt)
            {
                case AlternativeEvent.iPhoneX_split:
                    return false;
                case AlternativeEvent.iPhoneX_championship:
                    return false;
                case AlternativeEvent.iPhoneX:
                    return false;
                case AlternativeEvent.Championship:
                    // Requires both a championship day and a matching race mode.
                    return Championship.IsChampionshipDay() && isCorrectMode;
                case AlternativeEvent.SplitTv:
                    return Settings.SplitScreen && Settings.TvVersion;
                case AlternativeEvent.SplitTablet:
                    return Settings.SplitScreen && !Settings.TvVersion;
                case AlternativeEvent.TvGarage:
                    return Settings.TvVersion && isGarage;
                case AlternativeEvent.TabletGarage:
                    return !Settings.TvVersion && isGarage;
                case AlternativeEvent.Tricolor:
                    return true;
                case AlternativeEvent.NorviDex:
                    return false;
                default:
                    return isCorrectMode;

            }

        }
    }

    /// <summary>
    /// Keyed by each screen's exact runtime type as registered by CreateScreen.
    /// </summary>
    private Dictionary<Type, IScreen> loadedScreens = new Dictionary<Type, IScreen>();



    /// <summary>
    /// Keyed by prefab name; GetScreenByName, SelectScreen and the lazy path all look up here.
    /// </summary>
    private Dictionary<string, IScreen> loadedScreensByName = new Dictionary<string, IScreen>();



    /// <summary>
    /// Every created screen in creation order, which is the order SelectScreen walks.
    /// </summary>
    private List<IScreen> loadedScreensList = new List<IScreen>();

    /// <summary>
    /// Screen that still owes an OnLoseFocus call, consumed in LateUpdate.
    /// </summary>
    private IScreen focusLoosed;

    private Camera currentCamera;

    private Camera prevCamera;

    /// <summary>
    /// Switches a hierarchy's input by moving each BoxCollider's center 100000 units up in y and by
    /// toggling UIInputEnable components. The colliders stay enabled, so the shifted position
    /// itself marks input as off.
    /// </summary>
    public class ScreenInput : MonoBehaviour
	{
        /// <summary>
        /// Half of this, 50000 in y, is the threshold between an accepting collider and a shifted
        /// one.
        /// </summary>
        private static Vector3 offset = new Vector3 (0.0f, 100000.0f, 0.0f);

        /// <summary>
        /// Collected once on first read, including inactive children; colliders added later are not
        /// included.
        /// </summary>
        public List<BoxCollider> colliders
        {
            get
            {
                if (_colliders == null)
                {
                    _colliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>(true));
                }
                return _colliders;
            }
        }

        public List<UIInputEnable> uiInputEnableList
        {
            get
            {
                if (_uiInputAnbleList == null)
                {
                    _uiInputAnbleList = new List<UIInputEnable>(GetComponentsInChildren<UIInputEnable>(true));
                }
                return _uiInputAnbleList;
            }
        }

        private List<BoxCollider> _colliders;
        private List<UIInputEnable> _uiInputAnbleList;

        /// <summary>
        /// Starts as true, so a screen accepts input until told otherwise.
        /// </summary>
        private bool _inputAccept = true;

        public bool inputAccept
        {
            get
            {
                return _inputAccept;
            }
            set
            {
                _inputAccept = value;
                UpdateInput();
            }
        }

        /// <summary>
        /// Applies the stored flag once the component starts, covering a value set before Start.
        /// </summary>
        void Start()
        {
            UpdateInput();
        }

        public void UpdateInput()
        {
            foreach(var collider in colliders)
            {
                SetColliderInput(collider, _inputAccept);
            }
            foreach(var input in uiInputEnableList)
            {
                input.enableInput = _inputAccept;
            }
        }

        /// <summary>
        /// Idempotent: the center moves only when it is on the wrong side of y = 50000. For
        /// example, disabling a collider centered at y 10 moves it to 100010, disabling again
        /// leaves it there, and enabling returns it to 10. Null colliders are ignored.
        /// </summary>
        public static void SetColliderInput(BoxCollider collider, bool state)
        {
            if (collider == null)
                return;

            var limit = offset / 2;
            if (state)
            {
                if (collider.center.y > limit.y)
                {
                    collider.center -= offset;
                }
            }
            else
            {
                if (collider.center.y < limit.y)
                {
                    collider.center += offset;
                }
            }
        }

        /// <summary>
        /// True when the center is below 50000 in y; expects a non-null collider.
        /// </summary>
        public static bool GetColliderInput(BoxCollider collider)
        {
            var limit = offset / 2;
            return collider.center.y < limit.y;
        }

        /// <summary>
        /// Input counts only for a present, enabled, unshifted collider.
        /// </summary>
        public static bool CheckColliderInput(BoxCollider collider)
        {
            return collider != null && collider.enabled && GetColliderInput(collider);
        }

        /// <summary>
        /// Scans the target on every call and leaves any ScreenInput's stored flag untouched, so a
        /// later UpdateInput on that screen overrides this.
        /// </summary>
        public static void SetInput(GameObject target, bool state = true)
        {
            var colliders = target.GetComponentsInChildren<BoxCollider>(true);
            foreach (var collider in colliders)
            {
                SetColliderInput(collider, state);
            }

            var inputAccepts = target.GetComponentsInChildren<UIInputEnable>(true);

            foreach (var input in inputAccepts)
            {
                input.enableInput = state;
            }
        }

        /// <summary>
        /// Affects only the button's own GameObject, not its children; a missing collider is
        /// ignored by SetColliderInput.
        /// </summary>
        public static void SetButtonInput(UIButton button, bool state)
        {
            SetColliderInput(button.GetComponent<BoxCollider>(), state);

            var inputAccepts = button.GetComponents<UIInputEnable>();

            if (inputAccepts != null && inputAccepts.Length > 0)
            {
                foreach (var input in inputAccepts)
                {
                    input.enableInput = state;
                }
            }
        }

        /// <summary>
        /// All checks must pass: the object is active, any collider on it is enabled and unshifted,
        /// any UIButton is active and enabled, and every UIInputEnable allows input. An object with
        /// none of these counts as accepting.
        /// </summary>
        public static bool GetInput(GameObject target)
        {           
            if (!target.activeSelf || !target.activeInHierarchy)
                return false;
            var collider = target.GetComponent<BoxCollider>();
            if(collider != null && !CheckColliderInput(collider))
            {
                return false;
            }
            var button = target.GetComponent<UIButton>();
            if(button && !button.isActiveAndEnabled)
            {
                return false;
            }
            var inputAccepts = target.GetComponents<UIInputEnable>();

            if (inputAccepts != null && inputAccepts.Length > 0)
            {
                foreach (var input in inputAccepts)
                {
                    if (!input.enableInput)
                        return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Passed on as its ToString name to BankScreen.Transition by the ShowBank overloads.
    /// </summary>
    public enum Transition2Bank
    {
        BlackMarketCrate,
        ChampionshipAddCar,
        CustomizationCustom,
        CustomizationDecals,
        CustomizationStock,
        CustomizationWheel,
        BluePrintBuyGarage,
        BluePrintBuyUpgrade,
        RefillGas,
        AddTank,
        StartTournament,
        GetKristi,
        EstafetaBuyCar,
        BuyTournamentFromBar,
        ShopUpgrade,
        ShopUnlock,
        ShopRaceMod,
        ShopCommon,
        FalseStartRelaunch,
        RestoreInterupted,
        AdditionalPrizeUnderground,
        InstallUpgrade,
        UpgradeShop,
        WorkshopTimerGold,
        ChampionshipBoosterOnResult,
        OnlineLadderRestart,
        RestartUndeground,
        RestartDaily,
        LadderRefresh,
        LadderBuyOne,
        LadderBuyPack,
        OfferUpgradeCar,
        TournamentTTVTicket
    }

    /// <summary>
    /// Prefab names that GetScreen uses for lazy creation and that GetName returns; a type without
    /// an entry cannot be created lazily by GetScreen. Two types share one prefab name, so
    /// whichever is looked up second gets the instance already cached under that name.
    /// </summary>
    static Dictionary<Type, string> GarageUI_types = new Dictionary<Type, string>
    {
        [typeof(ShopMenu)] = "ShopListScreen2",
        [typeof(BankScreen)] = "Bank",
        [typeof(UndergroundScreen)] = "underground2",
        [typeof(CarViewMenu)] = "CarViewScreen",
        [typeof(UndergroundPrizeScreen)] = "underground_reward2",
        [typeof(UndergroundBoosterScreen)] = "underground_booster",
        [typeof(MenuTips)] = "MenuTips",
        [typeof(GoToBank)] = "LackOfMoneyPopup",
        [typeof(UpgradeShop)] = "upgrade_shop",
        [typeof(UpgradeShopShow)] = "street_race_reward",
        [typeof(UndergroundVsScreen)] = "underground_VS",
        [typeof(CarListScreen)] = "CarList",
        [typeof(RestoreFromInterupted)] = "Underground_interupted",
        [typeof(UndergroundWinPopup)] = "Underground_win_Popup",
        [typeof(GasPopup)] = "NotEnoughGasPopUp",
        [typeof(CustomizationStockScreen)] = "Customisation_stock",
        [typeof(CustomizationCustomScreen)] = "Customisation_custom",
        [typeof(ProgressPopup)] = "InstallUpgrade",
        [typeof(UpgradeScreen)] = "UpgradeScreen4",
        [typeof(GetFreeGasPopup)] = "GetFreeGas",
        [typeof(SaveDataConflictScreen)] = "SaveDataConflict",
        [typeof(MsgBox)] = "WarningPopup",
        [typeof(CongratDialog)] = "x2rate_Popup",
        [typeof(SecondCarSelect)] = "relay_choose_car",
        [typeof(PolicyUpdate)] = "Policy_Updated",
        [typeof(CustomizationWheelsScreen)] = "Customisation_wheels",
        [typeof(LadderInit)] = "Ladder",
        [typeof(WorkshopScreen)] = "UpgradeWorkShop",
        [typeof(BlackMarketRewardScreen)] = "black_market_reward",
        [typeof(BlackMarketScreen)] = "black_market",
        [typeof(LadderDailyRewardScreen)] = "Ladder_reward_Popup",
        [typeof(LoadingMessage)] = "LoadingScreen2",
        [typeof(HudParts)] = "HUD4",
        [typeof(ResultScreen)] = "ResultScreen3",
        [typeof(PauseScreen)] = "PauseInGame",
        [typeof(FalseStartScreen)] = "FalseStartPopup",
        [typeof(NewFameLevel)] = "NewFameLevel",
        [typeof(OptionsScreen)] = "options_popup",
        [typeof(RateUsPopup)] = "RateUsPopUp",
        [typeof(MapScreen)] = "MapScreen_3dmap",
        [typeof(GarageMenu)] = "GarageScreen",
        [typeof(ChampionshipPrizesScreen)] = "championship_prisez2",
        [typeof(ChampionshipRulesScreen)] = "championship_rules",
        [typeof(CustomizationDecalsScreen)] = "Customisation_decals",
        [typeof(DecalSelestionScreen)] = "Customisation_decals_select",
        [typeof(ChampionshipCarPopUP)] = "championship_rules_buy",
        [typeof(ChampionshipAnnounceScreen)] = "championship_announcement",
        [typeof(BlackMarketWinPopUp)] = "black_market_reward_win_popup",
        [typeof(NewCarUpgradePopup)] = "AdditionalCarClass_PopUp",
        [typeof(UpgradeCarLurePopup)] = "ActiveSalesStartPack",
        [typeof(GetBonusScreen)] = "GetBonus",
        [typeof(LocalMultiplayerSelectCarScreen)] = "LocalMultiplayer_selectCar_split",
        [typeof(LocalMultiplayerResultScreen)] = "LocalMultiplayer_result_split",
        [typeof(LocalMultiplayerMainScreen)] = "LocalMultiplayer_main",
        [typeof(DailyQuestScreen)] = "DailyQuestScreen",
        [typeof(GetRaceTypeCarScreen)] = "GetRaceTypeCar",
        [typeof(LocalMultiplayerFinalResultScreen)] = "LocalMultiplayer_final_result",        
        [typeof(ConfirmSolutionScreen)] = "SolutionFromSupport",
        [typeof(ChampionshipPersonalPrizeScreen)] = "Championship_prisez_PopUp",
        [typeof(UndergroundAccessPopup)] = "UndergroundAccess_Popup",
        [typeof(UndergroundTTVStageEndPopup)] = "TRICOLOR_Underground_win",
        [typeof(GSDisconnectScreen)] = "TRICOLOR_disconect_popup",
        [typeof(GSChangeAccountScreen)] = "TRICOLOR_changeAccount_popup",
        [typeof(GSConnectionErrorScreen)] = "TRICOLOR_NoConnect_popup",
        [typeof(GSOnScreenKeyboard)] = "TRICOLOR_keyboard",
        [typeof(DialogBox)] = "TRICOLOR_WarningPopup",
        [typeof(JackpotScreen)] = "TRICOLOR_jackpot",
        [typeof(MailScreen)] = "TRICOLOR_mail",
        [typeof(GSDealerPrizeScreen)] = "TRICOLOR_BonuIDget",
        [typeof(GSEnterAbonentIDScreen)] = "TRICOLOR_BonusAbonentID",
        [typeof(GSUndergroundWinScreen)] = "TRICOLOR_Underground_win",
        [typeof(GSLotteryInfoScreen)] = "TRICOLOR_lottery",
        [typeof(GSChampionshipEndScreen)] = "TRICOLOR_winChampionship",
        [typeof(ConfirmPayScreen)] = "Confirm_pay",
        [typeof(GSAccountActivateScreen)] = "Tricolor_Account_activate",
        [typeof(GSOptionsScreen)] = "TRICOLOR_options_popup",
        [typeof(GSResultTableScreen)] = "TRICOLOR_results_table",
        [typeof(WarningAnotherCarClass)] = "Warning_another_class",
        [typeof(WarningFullscreenTutor)] = "Warning_fullscreen_tutor",
        [typeof(WarningFullscreenInGame)] = "Warning_fullscreen_in_game",
        [typeof(GSRestorePasswordScreen)] = "TRICOLOR_changeAccount_passwordrecovery",
        [typeof(CustomizationMainScreen)] = "Customisation_main",
        [typeof(GSConfirmMailScreen)] = "TRICOLOR_email_confirm",
        [typeof(GSRegistrationCompleteScreen)] = "TRICOLOR_registration_complete",
        [typeof(GSResourcesGettingScreen)] = "TRICOLOR_resources_getting",    
        [typeof(GSBannedScreen)] = "TRICOLOR_banned_popup",    
        [typeof(GSMessageOnLogin)] = "TRICOLOR_message_on_login",
        [typeof(UserAgreementPopup)] = "UserAgreementPopup",
        [typeof(DailyPrizeScreen)] = "TRICOLOR_dailyreward",
        [typeof(PoorManOfferPopup)] = "PoorManOfferPopup",
        [typeof(GSWebglLoginScreen)] = "Tricolor_Webgl_login",
        [typeof(ConfirmMoveToNextLeagueScreen)] = "LeagueCongrat",
        [typeof(LeagueEntryRewardScreen)] = "TRICOLOR_GoldenLeagueChange",
        [typeof(GiftScreen)] = "TRICOLOR_gift_popup"
    };
}
