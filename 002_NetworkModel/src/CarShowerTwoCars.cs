/*
 * Shows one model twice, at a left and a right anchor, each with its own paint preset. Instead of
 * coroutines it drives a state machine from Update, one step per frame where the work is heavy.
 * SetCarName only stores desired values, and Update notices the difference. The sequence is: fade
 * out, destroy the old cars, wait for the asset unload and the async prefab load, then instantiate
 * and warm up each car on separate frames. After that the cars are placed under their anchors,
 * each gets its own copy of the visual settings, and the screen fades back in. Paint-only changes
 * are applied while idle.
 */
using UnityEngine;

public class CarShowerTwoCars:CarShowerBase
{
    /// <summary>
    /// Load steps in the order Update walks them. WaitingForUser is idle.
    /// </summary>
    private enum State
    {
        WaitingForUser = 0,
        WaitingForFader = 1,
        WaitingForCarPrefab = 2,
        InstantiateLeft = 3,
        InstantiateLeftStep2 = 4,
        InstantiateRight = 5,
        InstantiateRightStep2 = 6,
        PlaceCars = 7,
        SetCarVisualLeft = 8,
        SetCarVisualRight = 9,
        FadeOut = 10,
    }

    public static SingletonesHolder<CarShowerTwoCars> holder = new SingletonesHolder<CarShowerTwoCars>();
    
    public GameObject carPlaceLeft;
    public GameObject carPlaceRight;

    private GameObject carLeft;
    private GameObject carRight;

    private State state = State.WaitingForUser;

    /// <summary>
    /// Requested values, compared in Update with the applied carName and preset ids below. The
    /// value -1 means none.
    /// </summary>
    private string carNameDesired = string.Empty;
    private int presetIdLeftDesired = -1;
    private int presetIdRightDesired = -1;

    private string carName = string.Empty;

    private int presetIdLeft = -1;
    private int presetIdRight = -1;

    private ResourcesLoaderRequest assetLoader = null;

    private AsyncOperation unloadUnusedAssets = null;

    private CarVisualSettings visualSettings = null;
    
    private ScreenFade fader;
    
    /// <summary>
    /// Only records the request, so nothing loads before the next Update. Repeated calls before
    /// then just replace the values.
    /// </summary>
    public void SetCarName(string newCarName, int newPresetIdLeft, int newPresetIdRight)
    {
        carNameDesired = newCarName;
        presetIdLeftDesired = newPresetIdLeft;
        presetIdRightDesired = newPresetIdRight;
    }

    void OnEnable()
    {
        // Desired values are cleared, so nothing loads until SetCarName is called again, and the
        // fader is looked up again on each enable.
        carNameDesired = string.Empty;
        presetIdLeftDesired = -1;
        presetIdRightDesired = -1;
        state = State.WaitingForUser;
        fader = Camera.main.GetComponent<ScreenFade>();

        holder.Register(this, name);
    }

    void OnDisable()
    {
        holder.Unregister(this);

        // carName is cleared so the same model reloads after re-enabling. The fader component is
        // disabled and the black post-process factor reset, then both cars are destroyed and
        // unused assets unloaded.
        carName = string.Empty;
        assetLoader = null;
        visualSettings = null;

        if (fader)
        {
            fader.enabled = false;
            fader = null;
        }

        if (PostProcessor.instance)
            PostProcessor.instance.FadeBlackFactor = 0.0f;

        ReleaseSceneObjects();
        unloadUnusedAssets = Resources.UnloadUnusedAssets(); 
    }

    void Update()
    {
        // check if need new car     
        if (carNameDesired != string.Empty && 
            carName != carNameDesired && 
            state != State.WaitingForFader && 
            state != State.WaitingForCarPrefab)
        {            
            // A new model starts loading at once, except while waiting for the fader or the
            // prefab. In those states the running load is kept and the newer name is taken once
            // they end.
            carName = carNameDesired;
            assetLoader = ResourcesLoader.LoadAsync("CarGarage/" + carNameDesired);

            if (fader)
            {
                if (carLeft || carRight)
                {
                    // we have some car -> fade in
                    fader.FadeIn();
                }
                else
                {
                    // we don't have any car -> just make black screen
                    fader.fadeValue = 1.0f;
                }
            }

            // From idle, the old cars stay visible until the fade completes. In any later state
            // the half-built cars are destroyed at once, an unload is started, and the state jumps
            // straight to waiting for the prefab.
            if (state == State.WaitingForUser)
            {
                state = State.WaitingForFader;
            }
            else
            {
                ReleaseSceneObjects();
                unloadUnusedAssets = Resources.UnloadUnusedAssets(); 
                state = State.WaitingForCarPrefab;
            }
        }
        else if (state == State.WaitingForUser)
        {
            // check if need update preset
            if (carLeft && presetIdLeftDesired != presetIdLeft)
            {
                // Preset-only changes apply while idle, left first. The right car updates only
                // once the left matches, so at most one car is repainted per frame, and
                // isPlayerCar is true only for the custom preset id.
                presetIdLeft = presetIdLeftDesired;
                carLeft.GetComponent<CarVisual>().settings.isPlayerCar = (presetIdLeftDesired == Settings.customPresetId) ? true : false;
                carLeft.GetComponent<CarVisual>().ApplyPreset(presetIdLeft);
            }
            else if (carRight && presetIdRightDesired != presetIdRight)
            {
                presetIdRight = presetIdRightDesired;
                carRight.GetComponent<CarVisual>().settings.isPlayerCar = (presetIdRightDesired == Settings.customPresetId) ? true : false;
                carRight.GetComponent<CarVisual>().ApplyPreset(presetIdRight);
            }
        }
        
        if (state == State.WaitingForFader)
        {
            // Goes on when the fade is nearly full (0.98 or more) or there is no usable fader.
            // These checks are separate ifs, so one Update can finish the fade, find the unload
            // and load done, and instantiate the left car.
            if (fader == null || !fader.enabled || fader.fadeValue >= 0.98f)
            {
                ReleaseSceneObjects();
                state = State.WaitingForCarPrefab;
            }
        }

        if (state == State.WaitingForCarPrefab)
        {
            // Waits for any pending unload and for the prefab load. assetLoader is always set when
            // this state is entered.
            if (unloadUnusedAssets == null || unloadUnusedAssets.isDone)
            {
                if (assetLoader.isDone)
                {
                    unloadUnusedAssets = null;
                    CompressedTexture.UnloadUnusedAssets();
                    state = State.InstantiateLeft;
                }                        
            }
        }

        // left car creation took two steps
        // first one is instantiating
        // but we have to wait one frame even after instantiate to warmup geometry
        // because instantiate action takes 1-2 millis, and it produce freeze            
        // but warmup geometry takes 10-12 millis, so we need to split it into two frames
        // and free cpu time and eliminate freeze

        if (state == State.InstantiateLeft)
        {
            carLeft = Instantiate(assetLoader.asset, Vector3.zero, Quaternion.identity) as GameObject;
            state = State.InstantiateLeftStep2;
        }
        else if (state == State.InstantiateLeftStep2)
        {
            carLeft.GetComponentInChildren<CarPaint>().WarmupGeometry();
            state = State.InstantiateRight;
        }
        else if (state == State.InstantiateRight)
        {
            carRight = Instantiate(assetLoader.asset, Vector3.zero, Quaternion.identity) as GameObject;
            // The prefab reference is dropped once both instances exist.
            assetLoader = null;
            state = State.InstantiateRightStep2;
        }
        else if (state == State.InstantiateRightStep2)
        {
            carRight.GetComponentInChildren<CarPaint>().WarmupGeometry();
            state = State.PlaceCars;
        }
        else if (state == State.PlaceCars)
        {            
            // Settings are loaded once per model and cloned per car in SetCarVisual, so the two
            // cars never share one settings object.
            visualSettings = CarVisualSettings.LoadSettingsByCarName(carName, true);
            PlaceCar(carLeft, carPlaceLeft);
            PlaceCar(carRight, carPlaceRight);
            UpdateCarLogo(carName);
            state = State.SetCarVisualLeft;
        }
        else if (state == State.SetCarVisualLeft)
        {
            // The desired preset is read only now, so a change requested during loading is still
            // applied.
            presetIdLeft = presetIdLeftDesired;
            SetCarVisual(visualSettings, carLeft, presetIdLeft);
            state = State.SetCarVisualRight;
        }
        else if (state == State.SetCarVisualRight)
        {
            presetIdRight = presetIdRightDesired;
            SetCarVisual(visualSettings, carRight, presetIdRight);
            visualSettings = null;
            state = State.FadeOut;
        }
        else if (state == State.FadeOut)
        {            
            // Starts an unload, plays the appear sound once per screen, and starts the fade
            // without waiting for it before going back to idle.
            unloadUnusedAssets = Resources.UnloadUnusedAssets(); 

            if(needFadeOutSound)
            {
                AudioTools.PlayRandomSound(appearSounds);
                UpdateLastScreen();
            }
            if (fader)
            {
                fader.FadeOut();
            }
            state = State.WaitingForUser;
        }
    }

    void OnDrawGizmos()
    {
        if (carPlaceLeft != null)
            Gizmos.DrawIcon(carPlaceLeft.transform.position, "car-icon", true);

        if (carPlaceRight != null)
            Gizmos.DrawIcon(carPlaceRight.transform.position, "car-icon", true);
    }

    /// <summary>
    /// Null-checked immediate destroy, so the cars are gone before the state machine moves on in
    /// the same frame.
    /// </summary>
    static void SafeDestroyImmediate(GameObject go)
    {
        if (go != null)
            DestroyImmediate(go);
    }

    void ReleaseSceneObjects()
    {
        SafeDestroyImmediate(carLeft);
        SafeDestroyImmediate(carRight);
        // Also purges the cached specular cubemaps.
        SpecularCubemapGenerator.PurgeCache();
    }

    void UpdateCarLogo(string carName)
    {
        if (logo3D != null)
        {
            InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(carName);
            string logo3DName = carInfo != null ? carInfo.title : string.Empty;
            for (int i = 0; i < logo3D.transform.childCount; ++i)
            {
                Transform t = logo3D.transform.GetChild(i);
                // Only the child whose name matches the car title, ignoring case, stays active.
                t.gameObject.SetActive(t.name.ToLower() == logo3DName.ToLower());
            }
        }
    }

    /// <summary>
    /// The anchor must carry a WheelRotation, which receives the car after it is placed at zero
    /// local position and rotation.
    /// </summary>
    void PlaceCar(GameObject car, GameObject parent)
    {
        car.transform.parent = parent.transform;
        car.transform.localPosition = Vector3.zero;
        car.transform.localRotation = Quaternion.identity;
        parent.GetComponent<WheelRotation>().car = car;
    }

    void SetCarVisual(CarVisualSettings visualSettings, GameObject car, int presetId)
    {
        CarVisual carVisual = car.GetComponent<CarVisual>();
        carVisual.carPaint.Settings = Instantiate(visualSettings);
        carVisual.settings.isPlayerCar = (presetId == Settings.customPresetId) ? true : false;
        carVisual.ApplyPreset(presetId);
    }
}
