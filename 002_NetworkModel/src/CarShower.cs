/*
 * Shows one car model at this object's position and reloads it when the requested model or paint
 * changes. On enable the instance registers in the shared holder and either takes the current car
 * from Settings or reloads the model it already has. SetCarName only repaints when the model is
 * unchanged. Otherwise UpdateCar restarts the _UpdateCar coroutine, which fades the screen out,
 * destroys the old car, loads and sets up the new prefab, updates the 3D logo, and fades back in.
 * The car property keeps carVisual and wheelRotation pointing at the current instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarShower : CarShowerBase
{
	public bool registerByName = false;

    /// <summary>
    /// Registry of active showers. OnEnable registers under the object name only when
    /// registerByName is set, otherwise under an empty key, and OnDisable removes the entry.
    /// </summary>
    public static SingletonesHolder<CarShower> holder = new SingletonesHolder<CarShower>();
    
    public bool resetOnStart = true;
    public bool isPlayerCar = true;
    /// <summary>
    /// When false, the fader property returns null, so every fade step is skipped and cars swap
    /// without a transition.
    /// </summary>
    public bool withFading = true;

    public WheelRotation wheelRotation;

    private ScreenFade _fader;

    public string carName
    {
        get;
        protected set;
    }

    public int presetId
    {
        get;
        protected set;
    }

    /// <summary>
    /// Finds the ScreenFade on the main camera on first use and caches it.
    /// </summary>
    private ScreenFade fader
    {
        get
        {
            if (!withFading)
                return null;

            if (_fader == null)
                _fader = Camera.main.GetComponent<ScreenFade>();

            return _fader;
        }
    }

    public CarVisual carVisual
    {
        get;
        set;
    }

    private GameObject _car;
    /// <summary>
    /// Assigning also refreshes carVisual from the new object's CarVisual and passes the object to
    /// wheelRotation, while null clears both.
    /// </summary>
    public GameObject car
    {
        get
        {
            return _car;
        }
        set
        {
            _car = value;
            carVisual = _car ? _car.GetComponent<CarVisual>() : null;
            wheelRotation.car = _car;
        }
    }

    void Awake()
    {
        // An empty name means no model has been chosen yet, and OnEnable relies on this.
        carName = string.Empty;
    }

    void OnEnable()
    {
        holder.Register(this, registerByName ? name : string.Empty);
        // On the first enable the name is empty, so the model and paint come from the current car
        // in Settings. OnDisable keeps carName, so a later enable reloads that same model through
        // UpdateCar.
        if (resetOnStart && carName == string.Empty)
        {

            Reset();
        }
        else
        {
            UpdateCar();
        }
    }

    void OnDisable()
    {
        // The instance is destroyed on disable and rebuilt on the next enable, and the fade is
        // cleared so the screen isn't left faded.
        Destroy(car);
        car = null;
        holder.Unregister(this);

        if (fader)
            fader.fadeValue = 0.0f;
    }

    public void Reset()
    {
        if (Application.isPlaying)
        {
	        var currentCarInfo = Settings.Instance.currentCar;
            SetCarName(currentCarInfo.Model, currentCarInfo.PaintId);
        }
    }

    public void SetCarName(string newCarName)
    {

        // Keeps the current paint preset.
        SetCarName(newCarName, presetId);
    }

    public void SetCarName(string newCarName, int newPaintId)
    {
        // The same model name as the shown car counts as the same model, so only the paint is
        // updated and no reload or fade happens.
        if (car && carName == newCarName)
        {
            // Same model and same paint means nothing reloads, but the current screen is recorded
            // so a later reload on this screen plays no appear sound.
            if (presetId == newPaintId)
            {
                UpdateLastScreen();
            }
            else
            {
                UpdatePaintId(newPaintId);
            }

            return;
        }

        // Name and paint are stored before loading because _UpdateCar reads them only after its
        // fade finishes.
        carName = newCarName;
        presetId = newPaintId;

        UpdateCar();
    }

    public void UpdatePaintId(int newPaintId)
    {
        if (presetId == newPaintId)
            return;

        presetId = newPaintId;

        // Leaving the custom preset clears the custom decals before the preset is applied. For
        // example, switching from the custom id to preset 2 empties CustomDecalSet, while
        // switching to the custom id keeps it.
        if (presetId != Settings.customPresetId)
        {
            carVisual.settings.CustomDecalSet.Clear();
        }

        carVisual.ApplyPreset(presetId);
    }

    private void UpdateCar()
    {
        // Only an active object can run coroutines, so while inactive the stored name waits for
        // OnEnable. StopAllCoroutines cancels a load or fade still in progress, so only the last
        // requested model appears.
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(_UpdateCar());
        }
    }

    public void GenerateThumbnalIfNeeded()
    {
	    var currentCarInfo = Settings.Instance.currentCar;
        // A thumbnail is rendered only when the current car's custom preset asks for one and the
        // garage cubemap is in use. The flag is then cleared and the profile saved so this happens
        // once.
        if(currentCarInfo !=null 
           && currentCarInfo.CustomPresetInfo != null 
           && currentCarInfo.CustomPresetInfo.NeedGenerateThumbnail 
           && LocationRenderSettings.instance.useGarageCubemap)
        {
            UpdateThumbnail();
            currentCarInfo.CustomPresetInfo.NeedGenerateThumbnail = false;
            Settings.Instance.SaveProfile();
        }
    }

    private void UpdateThumbnail()
    {
        // Uses the Settings car model, not carName, and runs the render on the thumbnails
        // component's own coroutine.
        var thumbnails = InfoCarData.instance.carThumbnails;
        string carName = Settings.Instance.currentCar.Model;
        thumbnails.StartCoroutine(thumbnails.RenderCustomCar(carName, carVisual.settings));

        UnityEngine.Debug.Log("Icon Updated");
    }

    IEnumerator _UpdateCar()
    {
        // The old car is hidden behind a full fade before it is destroyed, and wheelRotation drops
        // it first. Unused assets are unloaded afterwards.
        if (car)
        {
            yield return StartCoroutine(FadeIn());

            wheelRotation.car = null;
            Destroy(car);
            yield return Resources.UnloadUnusedAssets();
            CompressedTexture.UnloadUnusedAssets();
        }
        else
        {
            // With no car showing, the fade jumps straight to full, so the new car appears only
            // through FadeOut.
            if (fader)
                fader.fadeValue = 1.0f;
        }

        // An empty name loads nothing, but the screen still fades back in.
        if (carName != string.Empty)
        {
            ResourcesLoaderRequest request = ResourcesLoader.LoadAsync("CarGarage/" + carName);
            yield return request.request;

            if (request.asset != null)
            {
                // Assigning car here fills carVisual, which the following lines use. The car is
                // parented at zero local position and rotation.
                car = Instantiate(request.asset, Vector3.zero, Quaternion.identity) as GameObject;
                car.transform.parent = transform;
                car.transform.localPosition = Vector3.zero;
                car.transform.localRotation = Quaternion.identity;

                // Settings are loaded by model name and customised only for the player's car, then
                // the stored preset is applied. A custom preset also renders the car to resources.
                CarVisualSettings visualSettings = CarVisualSettings.LoadSettingsByCarName(carName, true);
                carVisual.carPaint.Settings = visualSettings;
                if (isPlayerCar)
                {
                    carVisual.carPaint.Settings.InitCustomForCar(carName);
                }                    
                carVisual.settings.isPlayerCar = isPlayerCar; 
                carVisual.ApplyPreset(presetId);
                wheelRotation.car = car;
                CarThumbnails carThumbnails = InfoCarData.instance.carThumbnails;
                if (presetId == Settings.customPresetId)
                    carThumbnails.RendCarToResources(carName, true);
            }
        }

        if (logo3D)
        {
            // Shows only the logo child whose name matches the car title, ignoring case. With no
            // car info the title is empty, so every named child is hidden.
            InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(carName);
            string logo3DName = carInfo != null ? carInfo.title : string.Empty;
            for (int i = 0; i < logo3D.transform.childCount; ++i)
            {
                Transform t = logo3D.transform.GetChild(i);
                t.gameObject.SetActive(t.name.ToLower() == logo3DName.ToLower());
            }
        }

        GenerateThumbnalIfNeeded();
        
        yield return StartCoroutine(FadeOut());
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "car-icon", true);
    }

    IEnumerator FadeIn()
    {
        if (!withFading)
            yield break;

        // Starts the fade and waits frame by frame until fadeValue reaches 1, the fully faded
        // state.
        if (fader)
        {
            fader.FadeIn();
            while (fader.fadeValue < 1.0f)
                yield return null;
        }        
    }

    IEnumerator FadeOut()
    {
        // The sound plays once per screen. UpdateLastScreen records the current screen, so later
        // reloads there stay silent until the screen changes.
        if(needFadeOutSound)
        {
            AudioTools.PlayRandomSound(appearSounds);
            UpdateLastScreen();
        }

        if (!withFading)
            yield break;

        if (fader)
        {
            fader.FadeOut();
            while (fader.fadeValue > 0.0f)
                yield return null;
        }
    }    
}
