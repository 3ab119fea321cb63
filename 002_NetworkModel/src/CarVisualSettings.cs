/*
 * Keeps per-car visual data (body paints, wheel paints, decal sets, and presets that tie one of
 * each together by id) as a ScriptableObject asset, and caches one instantiated copy per car name
 * in a static dictionary. OnEnable makes sure each list has at least one entry and every entry has
 * a nonzero id from a shared counter. InitCustomForCar turns the player profile's custom paint,
 * wheel paint and decals into entries that all use Settings.customPresetId. The static decal
 * queries fill the same cache and then scan every decal set in it, using "pack/decal" strings as
 * keys.
 */
using System.Collections.Generic;
using NetworkModel;
using UnityEngine;

public class CarVisualSettings : ScriptableObject
{
    /// <summary>
    /// Returns the cached copy for this exact name, or loads
    /// "CarVisualSettings/&lt;car&gt;_settings" and caches a clone of it. Changes made to the
    /// clone, such as the custom entries, do not touch the loaded asset. A missing asset is logged,
    /// null is returned and nothing is cached, so the next call tries again. initCustom only
    /// matters on a cache miss: a car first loaded with false keeps no custom entries on later
    /// calls.
    /// </summary>
    public static CarVisualSettings LoadSettingsByCarName(string car, bool initCustom = true)
    {
        CarVisualSettings settings = null;
        if (!visualSettings.TryGetValue(car, out settings))
        {
            settings = ResourcesLoader.Load("CarVisualSettings/" + car + "_settings") as CarVisualSettings;
            if (settings == null)
            {
                Debug.LogError("Can't find CarPaint data for " + car);
                return null;
            }
            else
            {
                // Cached before InitCustomForCar runs, so the copy is stored even if that call
                // throws.
                settings = Instantiate(settings);
                visualSettings.Add(car, settings);
                if (initCustom)
                {
                    settings.InitCustomForCar(car);
                }
            }
        }
        return settings;
    }

    /// <summary>
    /// Unloads each cached copy's ambient occlusion texture and destroys the copy. The dictionary
    /// is then replaced rather than cleared inside the loop, because a collection cannot change
    /// while it is being enumerated.
    /// </summary>
    public static void CleanupSettingsCache()
    {
        if (visualSettings.Count > 0)
        {
            foreach (var settings in visualSettings)
            {
                settings.Value.UnloadResources();
                DestroyImmediate(settings.Value);
            }
            visualSettings = new Dictionary<string, CarVisualSettings>();
        }
    }


    /// <summary>
    /// Loaded on first use from the object's own name. For example, a clone named
    /// "Sedan_settings(Clone)" becomes "sedan_settings(clone)", then "sedan(clone)", then
    /// "sedan_ao". If the load fails the field stays null and the load is tried again on every get.
    /// </summary>
    public Texture2D ambientOcclusion
    {
        get
        {
            if (_ambientOcclusion == null)
            {
                string name = this.name.ToLower().Replace("_settings", string.Empty).Replace("(clone)", string.Empty) + "_ao";
                _ambientOcclusion = ResourcesLoader.Load("CarAmbientOcclusion/" + name) as Texture2D;
            }
            return _ambientOcclusion;
        }
    }

    private Texture2D _ambientOcclusion;

    public void UnloadResources()
    {
        if (_ambientOcclusion != null)
        {
            Resources.UnloadAsset(_ambientOcclusion);
        }
    }

    public CarWindowsSettings windows;
    [SerializeField]
    int _paint;
    [SerializeField]
    List<CarPaintDesc> _paints = new List<CarPaintDesc>();
    /// <summary>
    /// The getter indexes the list directly, so the stored index must be valid. The setter maps an
    /// id to its index; for an unknown id FindIndex gives -1, which the clamp turns into 0, so the
    /// first paint is selected.
    /// </summary>
    public int PaintId
    {
        get
        {
            return _paints[_paint].Id;
        }
        set
        {
            _paint = Mathf.Clamp(_paints.FindIndex(a => a.Id == value), 0, _paints.Count - 1);
        }
    }
    [SerializeField]
    int _wheelPaint;
    [SerializeField]
    List<WheelPaintDesc> _wheelPaints = new List<WheelPaintDesc>();

    [SerializeField]
    int _decalsIndex;
    [SerializeField]
    List<CarDecalLayers> _decals = new List<CarDecalLayers>();

    [SerializeField]
    List<CarVisualPreset> _presets = new List<CarVisualPreset>();

    /// <summary>
    /// Highest id handed out so far. GetNextId increments it before returning, so 0 is never issued
    /// and OnEnable can treat 0 as "no id yet".
    /// </summary>
    [SerializeField]
    int _nextId;

    public bool isPlayerCar = true;

    /// <summary>
    /// Same id-to-index mapping as PaintId: an unknown id selects the first wheel paint.
    /// </summary>
    public int WheelPaintId
    {
        get
        {
            return _wheelPaints[_wheelPaint].Id;
        }
        set
        {
            _wheelPaint = Mathf.Clamp(_wheelPaints.FindIndex(a => a.Id == value), 0, _wheelPaints.Count - 1);
        }
    }

    /// <summary>
    /// Same id-to-index mapping as PaintId: an unknown id selects the first decal set.
    /// </summary>
    public int DecalsId
    {
        get
        {
            return _decals[_decalsIndex].Id;
        }
        set
        {
            _decalsIndex = Mathf.Clamp(_decals.FindIndex(a => a.Id == value), 0, _decals.Count - 1);
        }
    }


    /// <summary>
    /// The getter first clamps an index left beyond the end of the list, for example after the list
    /// was replaced through WheelPaints. The setter searches by object, not by id, and an object
    /// not in the list selects index 0.
    /// </summary>
    public WheelPaintDesc WheelPaint
    {
        get
        {
            if (_wheelPaint >= _wheelPaints.Count)
            {
                _wheelPaint = _wheelPaints.Count - 1;
            }
            return _wheelPaints[_wheelPaint];
        }
        set
        {
            _wheelPaint = _wheelPaints.IndexOf(value);
            if (_wheelPaint == -1)
                _wheelPaint = 0;
        }
    }
    public CarPaintDesc Paint
    {
        get
        {
            if (_paint >= _paints.Count)
            {
                _paint = _paints.Count - 1;
            }
            return _paints[_paint];
        }
        set
        {
            _paint = _paints.IndexOf(value);
            if (_paint == -1)
                _paint = 0;
        }
    }

    /// <summary>
    /// Reads return the combined set from FullDecalSet, but writes only pick an entry of _decals by
    /// object, falling back to index 0.
    /// </summary>
    public CarDecalLayers DecalSet
    {
        get
        {
            return FullDecalSet;
        }
        set
        {
            _decalsIndex = _decals.IndexOf(value);
            if (_decalsIndex == -1)
                _decalsIndex = 0;
        }
    }

    /// <summary>
    /// For a non-player car, or when no set has the custom id, returns the selected stored set
    /// itself. Otherwise it builds a new set on every get, created with the current index as its
    /// id, holding the selected set followed by the custom set.
    /// </summary>
    public CarDecalLayers FullDecalSet
    {
        get
        {
            if (_decalsIndex >= _decals.Count)
            {
                _decalsIndex = _decals.Count - 1;
            }

            if (!isPlayerCar || GetDecalSetById(Settings.customPresetId) == null)
            {
                return _decals[_decalsIndex];
            }
            else
            {
                var result = CarDecalLayers.Create(_decalsIndex);
                result.Add(_decals[_decalsIndex]);
                result.Add(GetDecalSetById(Settings.customPresetId));
                return result;
            }
        }
    }

    public CarDecalLayers CustomDecalSet => GetDecalSetById(Settings.customPresetId);

    /// <summary>
    /// These list properties hand out and replace the stored lists themselves. Callers that add or
    /// remove entries change this object, and replacing a list can leave the selection indices out
    /// of range.
    /// </summary>
    public List<CarPaintDesc> Paints
    {
        get
        {
            return _paints;
        }

        set
        {
            _paints = value;
        }
    }

    public List<WheelPaintDesc> WheelPaints
    {
        get
        {
            return _wheelPaints;
        }

        set
        {
            _wheelPaints = value;
        }
    }

    public List<CarDecalLayers> DecalSets
    {
        get
        {
            return _decals;
        }

        set
        {
            _decals = value;
        }
    }

    public List<CarVisualPreset> Presets
    {
        get
        {
            return _presets;
        }

        set
        {
            _presets = value;
        }
    }

    public int NextId
    {
        get
        {
            return _nextId;
        }
    }

    private int GetNextId()
    {
        _nextId++;
        return _nextId;
    }

    /// <summary>
    /// Ensures each list has at least one entry, so that index 0 in CreatePreset and the selection
    /// getters has something to read. Those default entries take their ids from the counter before
    /// the counter is raised. Only paint ids are scanned for the maximum. For example, with paint
    /// ids 3 and 7 and _nextId 2, the counter becomes 7 and the next zero id becomes 8.
    /// </summary>
    void OnEnable()
    {
        if (windows == null)
        {
            windows = new CarWindowsSettings();
        }

        if (_paints == null || _paints.Count == 0)
        {
            CreateCarPaintDescr();
        }

        if (_wheelPaints == null || _wheelPaints.Count == 0)
        {
            CreateWheelPaintDescr();
        }

        if (_decals == null || _decals.Count == 0)
        {
            CreateDecalSet();
        }


        int maxId = -1;
        foreach (var paint in _paints)
        {
            maxId = Mathf.Max(maxId, paint.Id);
        }
        if (_nextId < maxId)
        {
            _nextId = maxId;
        }

        // Entries saved without an id get fresh ones here, in the order paints, then wheel paints,
        // then decal sets.
        foreach (var paint in _paints)
        {
            if (paint.Id == 0)
            {
                paint.Id = GetNextId();
            }
        }
        foreach (var wheelPaint in _wheelPaints)
        {
            if (wheelPaint.Id == 0)
            {
                wheelPaint.Id = GetNextId();
            }
        }
        foreach (var decal in _decals)
        {
            if (decal.Id == 0)
            {
                decal.Id = GetNextId();
            }
        }
    }

    /// <summary>
    /// The overloads without an argument take the next counter id. The overloads with an id use it
    /// as given and leave the counter unchanged, which lets the custom entries share
    /// Settings.customPresetId.
    /// </summary>
    public WheelPaintDesc CreateWheelPaintDescr()
    {
        return CreateWheelPaintDescr(GetNextId());
    }

    public WheelPaintDesc CreateWheelPaintDescr(int paintId)
    {
        var result = WheelPaintDesc.Create(paintId);
        _wheelPaints.Add(result);
        return result;
    }

    public CarPaintDesc CreateCarPaintDescr()
    {
        return CreateCarPaintDescr(GetNextId());
    }
    public CarPaintDesc CreateCarPaintDescr(int paintId)
    {
        var result = CarPaintDesc.Create(paintId);
        _paints.Add(result);
        return result;
    }

    public CarDecalLayers CreateDecalSet()
    {
        return CreateDecalSet(GetNextId());
    }
    public CarDecalLayers CreateDecalSet(int paintId)
    {
        var result = CarDecalLayers.Create(paintId);
        _decals.Add(result);
        return result;
    }

    /// <summary>
    /// Finds or creates the custom preset and its paint, decal set and wheel paint, all with id
    /// Settings.customPresetId. It then writes the given values into them and returns the custom
    /// body paint. The existing-preset branch looks each entry up by that id, so those entries must
    /// already exist; otherwise the writes below reach null.
    /// </summary>
    public CarPaintDesc GetOrCreateCustomPaint(ClearCoatType coatType, Color color,
                                                WheelPaint customWheelPaint, CustomPaintInfo customPresetInfo, DecalLayers customDecals)
    {
        var settings = this;

        CarPaintDesc customCarPaint = null;
        CarDecalLayers decalSet = null;
        WheelPaintDesc customWheelPaintDesc = null;

        var carPreset = settings.Presets.Find(a => a.Id == Settings.customPresetId);
        if (carPreset == null)
        {
            // CreatePreset assigns a counter id and points the preset at the first entries; the
            // next lines overwrite both with the custom id.
            carPreset = settings.CreatePreset();
            carPreset.Id = Settings.customPresetId;

            customCarPaint = settings.CreateCarPaintDescr(Settings.customPresetId);
            decalSet = settings.CreateDecalSet(Settings.customPresetId);
            customWheelPaintDesc = settings.CreateWheelPaintDescr(Settings.customPresetId);

            carPreset.PaintId = Settings.customPresetId;
            carPreset.WheelPaintId = Settings.customPresetId;
            carPreset.DecalSetId = Settings.customPresetId;
        }
        else
        {
            customCarPaint = settings.GetCarPaintById(Settings.customPresetId);
            decalSet = settings.GetDecalSetById(Settings.customPresetId);
            customWheelPaintDesc = settings.GetWheelPaintById(Settings.customPresetId);
        }

        // curPreset is the same object as carPreset, found by the same id. Its three ids are
        // redirected to the ones recorded in the profile, which may name non-custom entries.
        if (customPresetInfo != null)
        {
            CarVisualPreset curPreset = Presets.Find(p => p.Id == Settings.customPresetId);
            curPreset.DecalSetId = customPresetInfo.DecalSetId;
            curPreset.WheelPaintId = customPresetInfo.WheelPaintId;
            curPreset.PaintId = customPresetInfo.PaintId;
        }
        if (customWheelPaint != null)
        {
            // The three-argument Unity Color leaves alpha at 1, so any alpha in the network wheel
            // paint is ignored.
            Color color2 = new Color((float)customWheelPaint.R, (float)customWheelPaint.G, (float)customWheelPaint.B);
            customWheelPaintDesc.Color = color2;
            customWheelPaintDesc.RimId = customWheelPaint.RimId;
        }

        if (customDecals != null)
        {
            var leftLayer = new List<CarDecalDesc>();
            var rightLayer = new List<CarDecalDesc>();
            var topLayer = new List<CarDecalDesc>();
            foreach (var leftLayerDecal in customDecals.LeftLayer)
            {
                leftLayer.Add(NetworkDecalToCarDecalDesc(leftLayerDecal));
            }
            foreach (var rightLayerDecal in customDecals.RightLayer)
            {
                rightLayer.Add(NetworkDecalToCarDecalDesc(rightLayerDecal));
            }
            foreach (var topLayerDecal in customDecals.TopLayer)
            {
                topLayer.Add(NetworkDecalToCarDecalDesc(topLayerDecal));
            }
            // Network layers map to views as left to STRAIGHT, right to BACK and top to TOP.
            decalSet.SetLayersForView(CarRenderView.STRAIGHT, leftLayer);
            decalSet.SetLayersForView(CarRenderView.BACK, rightLayer);
            decalSet.SetLayersForView(CarRenderView.TOP, topLayer);
        }

        // Keeps the custom preset out of random preset selection. The body paint always gets a
        // one-colour palette, black when called from InitCustomForCar without a custom paint.
        carPreset.UseInRandom = false;
        customCarPaint.clearCoatType = coatType;
        customCarPaint.palette = new Color[] { color };
        return customCarPaint;
    }

    /// <summary>
    /// Turns network integers into fractions. For example, Scale 1500 gives 1.5, X 250 gives 0.25
    /// and Angle 45 gives 0.5. The pack and decal ids are resolved from the short id through
    /// DecalLibrary. The colour alpha is always 0.
    /// </summary>
    CarDecalDesc NetworkDecalToCarDecalDesc(NetworkModel.Decal networkDecal)
    {
        return new CarDecalDesc()
        {
            packId = DecalLibrary.instance.GetPackIdByShortDecalId(networkDecal.ShortDecalId),
            decalId = DecalLibrary.instance.GetDecalIdByShortId(networkDecal.ShortDecalId),
            flipped = networkDecal.Flipped,
            scale = networkDecal.Scale / 1000f,
            angle = networkDecal.Angle / 90f,
            x = networkDecal.X / 1000f,
            y = networkDecal.Y / 1000f,
            color = new Color32((byte)networkDecal.R, (byte)networkDecal.G, (byte)networkDecal.B, 0)
        };
    }

    /// <summary>
    /// Requires nonempty paint, wheel paint and decal lists, which OnEnable ensures. The preset
    /// gets a fresh id and points at the first entry of each list.
    /// </summary>
    public CarVisualPreset CreatePreset()
    {
        var result = new CarVisualPreset();
        _presets.Add(result);
        result.Id = GetNextId();
        result.PaintId = _paints[0].Id;
        result.WheelPaintId = _wheelPaints[0].Id;
        result.DecalSetId = _decals[0].Id;
        return result;
    }

    /// <summary>
    /// A missing profile, or no profile car whose Model equals the name, passes null on, which
    /// still creates the custom entries with default values.
    /// </summary>
    public void InitCustomForCar(string car)
    {
        Profile profile = Settings.Instance.profile;
        Car currCar = profile != null ? profile.Cars.Find(pcar => pcar.Model == car) : null;
        InitCustomForCar(currCar);
    }

    /// <summary>
    /// Fills anything the profile car lacks. A missing wheel paint gets the default and the profile
    /// is saved at once. A missing preset info is stored on the car, but this method does not save
    /// the profile for it.
    /// </summary>
    public void InitCustomForCar(Car currCar)
    {
        Color customColor = Color.black;
        ClearCoatType customCoatType = ClearCoatType.NORMAL;
        WheelPaint customWheelPaint = null;
        CustomPaintInfo customPresetInfo = null;
        DecalLayers customDecals = null;

        if (currCar != null)
        {
            if (currCar.CustomPaint != null)
            {
                var customPaint = currCar.CustomPaint;
                customCoatType = (ClearCoatType)customPaint.Coat;
                customColor = new Color((float)customPaint.R, (float)customPaint.G, (float)customPaint.B, (float)customPaint.A);
            }

            if (currCar.CustomDecals != null)
            {
                customDecals = currCar.CustomDecals;
            }

            if (currCar.CustomWheelPaint != null)
            {
                customWheelPaint = currCar.CustomWheelPaint;
            }
            else
            {
                customWheelPaint = InitCustomWheelPaintForCar(currCar);
                currCar.CustomWheelPaint = customWheelPaint;
                Settings.Instance.SaveProfile();
            }

            if (currCar.CustomPresetInfo != null)
            {
                customPresetInfo = currCar.CustomPresetInfo;
            }
            else
            {
                customPresetInfo = InitCustomPresetInfoForCar(currCar);
                currCar.CustomPresetInfo = customPresetInfo;
            }
        }

        GetOrCreateCustomPaint(customCoatType, customColor, customWheelPaint, customPresetInfo, customDecals);
    }

    /// <summary>
    /// Default wheel paint: opaque grey at 0.65 per channel, with the stock rim.
    /// </summary>
    private WheelPaint InitCustomWheelPaintForCar(Car currCar)
    {
        if (currCar == null)
        {
            return null;
        }

        var wheelPaintData = new WheelPaint()
        {
            A = 1,
            R = 0.65f,
            G = 0.65f,
            B = 0.65f,
            RimId = CarWheels.StockRimId
        };

        return wheelPaintData;
    }

    /// <summary>
    /// When the car uses the custom id, all three ids point at the custom entries. The original
    /// preset is then the first preset that is in random use and not race-only, and it must exist
    /// because its Id is read without a check. Otherwise the ids are copied from the car's preset;
    /// if the car's preset is not found, the info is returned as constructed.
    /// </summary>
    public CustomPaintInfo InitCustomPresetInfoForCar(Car currCar)
    {
        var customPresetInfoData = new CustomPaintInfo();

        if (currCar.PaintId == Settings.customPresetId)
        {
            var preset = Presets.Find(p => (p.UseInRandom && !p.RaceOnly));
            int originalPresetId = preset.Id;

            customPresetInfoData.DecalSetId = Settings.customPresetId;
            customPresetInfoData.WheelPaintId = Settings.customPresetId;
            customPresetInfoData.PaintId = Settings.customPresetId;
            customPresetInfoData.OriginalPresetId = originalPresetId;
        }
        else
        {
            var curPreset = GetPresetById(currCar.PaintId);
            if (curPreset != null)
            {
                customPresetInfoData.DecalSetId = curPreset.DecalSetId;
                customPresetInfoData.WheelPaintId = curPreset.WheelPaintId;
                customPresetInfoData.PaintId = curPreset.PaintId;
                customPresetInfoData.OriginalPresetId = curPreset.Id;
            }
        }

        return customPresetInfoData;
    }

    public CarVisualPreset GetPresetById(int id)
    {
        return Presets.Find(x => x.Id == id);
    }

    public CarPaintDesc GetCarPaintById(int id)
    {
        return Paints.Find(x => x.Id == id);
    }

    public WheelPaintDesc GetWheelPaintById(int id)
    {
        return WheelPaints.Find(x => x.Id == id);
    }

    public CarDecalLayers GetDecalSetById(int id)
    {
        return DecalSets.Find(x => x.Id == id);
    }

    /// <summary>
    /// Picks the preset whose wheel paint counts as the car's original. For a custom-painted car
    /// this is the first race-only preset when RaceMod is set, otherwise the first preset in random
    /// use. Any miss falls back to the first preset, and an empty list logs an error and returns
    /// the custom id.
    /// </summary>
    public int GetOriginalWheelsPaintId(Car car)
    {
        if (Presets.Count == 0)
        {
            Debug.LogError("Invalid presets container!");
            return Settings.customPresetId;
        }

        CarVisualPreset curPreset = null;
        if (car.PaintId == Settings.customPresetId)
        {
            curPreset = Presets.Find( preset => car.Upgrades.RaceMod ? preset.RaceOnly : preset.UseInRandom );
        }
        else
        {
            curPreset = Presets.Find(preset => preset.Id == car.PaintId);
        }
        if (curPreset == null)
        {
            curPreset = Presets[0];
        }

        return curPreset.WheelPaintId;
    }

    /// <summary>
    /// This and the Change methods below rewrite the custom preset's ids. They require the custom
    /// preset to exist already, as GetOrCreateCustomPaint ensures.
    /// </summary>
    public void ReinitCustomPreset(CustomPaintInfo customPresetInfo)
    {
        var preset = GetPresetById(Settings.customPresetId);
        preset.DecalSetId = customPresetInfo.DecalSetId;
        preset.WheelPaintId = customPresetInfo.WheelPaintId;
        preset.PaintId = customPresetInfo.PaintId;
    }

    public void ChangeCustomPaint(int customPaintId)
    {
        var preset = GetPresetById(Settings.customPresetId);
        preset.PaintId = customPaintId;
    }

    public void ChangeCustomWheelPaint(int customWheelPaintId)
    {
        var preset = GetPresetById(Settings.customPresetId);
        preset.WheelPaintId = customWheelPaintId;
    }

    public void ChangeCustomDecalSet(int customDecalSetId)
    {
        var preset = GetPresetById(Settings.customPresetId);
        preset.DecalSetId = customDecalSetId;
    }

    /// <summary>
    /// Returns the id of the first preset whose three ids all equal the current selection, or the
    /// custom id when none matches.
    /// </summary>
    public int GetCurrentPreset()
    {
        var res = Presets.Find(p => p.DecalSetId == DecalsId && p.PaintId == PaintId && p.WheelPaintId == WheelPaintId);
        return res == null ? Settings.customPresetId : res.Id;
    }

    /// <summary>
    /// Both overloads build the same "pack/decal" key, so decals from layers and from the library
    /// compare equal in the sets.
    /// </summary>
    private static string DecalFullName(CarDecalDesc decal) {
        return decal.packId + "/" + decal.decalId;
    }

    private static string DecalFullName(string pack, Decal decal) {
        return pack + "/" + decal.decalId;
    }

    private static HashSet<string> GetUsedDecalsInLayer(List<CarDecalDesc> layer)
    {
        var result = new HashSet<string>();
        foreach (CarDecalDesc decal in layer) {
            result.Add(DecalFullName(decal));
        }
        return result;
    }

    /// <summary>
    /// Collects keys for layer decals that DecalLibrary cannot find by pack and decal id.
    /// </summary>
    private static HashSet<string> GetWrongDecalsInLayer(List<CarDecalDesc> layer)
    {
        var result = new HashSet<string>();
        foreach (CarDecalDesc decal in layer) {
            Decal foundDecal = DecalLibrary.instance.FindDecal(decal.packId, decal.decalId);
            if (foundDecal == null) {
                result.Add(DecalFullName(decal));
            }
        }
        return result;
    }

    /// <summary>
    /// Loads the named cars without custom init, then scans every cached settings object, so cars
    /// cached earlier but not listed are also counted. Every decal set counts, including custom
    /// sets added by InitCustomForCar, across the three views.
    /// </summary>
    public static HashSet<string> GetUsedDecals(List<string> cars)
    {
        HashSet<string> result = new HashSet<string>();

        foreach (var car in cars) {
            LoadSettingsByCarName(car, false);
        }

        foreach (KeyValuePair<string, CarVisualSettings> pair in visualSettings)
        {
            foreach (var settings in pair.Value._decals)
            {
                result.UnionWith(GetUsedDecalsInLayer(settings.GetLayersForView(CarRenderView.STRAIGHT)));
                result.UnionWith(GetUsedDecalsInLayer(settings.GetLayersForView(CarRenderView.BACK)));
                result.UnionWith(GetUsedDecalsInLayer(settings.GetLayersForView(CarRenderView.TOP)));
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same loading and scan as GetUsedDecals, but keeps only decals that are missing from
    /// the library.
    /// </summary>
    public static HashSet<string> GetWrongDecals(List<string> cars)
    {
        HashSet<string> result = new HashSet<string>();

        foreach (var car in cars)
        {
            LoadSettingsByCarName(car, false);
        }

        foreach (KeyValuePair<string, CarVisualSettings> pair in visualSettings)
        {
            foreach (var settings in pair.Value._decals)
            {
                result.UnionWith(GetWrongDecalsInLayer(settings.GetLayersForView(CarRenderView.STRAIGHT)));
                result.UnionWith(GetWrongDecalsInLayer(settings.GetLayersForView(CarRenderView.BACK)));
                result.UnionWith(GetWrongDecalsInLayer(settings.GetLayersForView(CarRenderView.TOP)));
            }
        }

        return result;
    }

    /// <summary>
    /// Every decal in the library minus the used ones. GetUsedDecals finds the cars already cached,
    /// so nothing is loaded twice.
    /// </summary>
    public static HashSet<string> GetUnusedDecals(List<string> cars)
    {
        HashSet<string> result = new HashSet<string>();
        
        foreach (var car in cars)
        {
            LoadSettingsByCarName(car, false);
        }

        foreach (var pack in DecalLibrary.instance.packs)
        {
            foreach (var d in pack.decals)
            {
                result.Add(DecalFullName(pack.packId, d));
            }
        }

        result.ExceptWith(GetUsedDecals(cars));

        return result;
    }

    /// <summary>
    /// Keyed by the exact car string passed to LoadSettingsByCarName. The values are instantiated
    /// copies owned by this cache and destroyed only by CleanupSettingsCache.
    /// </summary>
    private static Dictionary<string, CarVisualSettings> visualSettings = new Dictionary<string, CarVisualSettings>();
}
