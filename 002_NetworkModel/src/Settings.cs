using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NetworkModel;
using Soomla.Store;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// The game's central singleton: holds the player's profile (saved with the Thrift binary protocol
/// under Application.persistentDataPath and loaded back at start), the current level, the current
/// car, the balance read from the store and the sound, music, vibration and unit options.
/// </summary>
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Slots of DragTime.TypeTime. Basic, Normal and Last are the plain time (slot 0); the boosted
    /// times follow: Nitromethane alone is BoostFuel (Nitro), the improved nitro system alone is
    /// BoostNitro, both together BoostFuelNitro (NitroImproved).
    /// </summary>
    public enum TimeType
    {
        Basic = 0,
        Normal = 0,
        Last = 0,
        BoostFuel = 1,
        Nitro = 1,
        BoostNitro = 2,
        BoostFuelNitro = 3,
        NitroImproved = 3,
    }

    /// <summary>Profiles written by a newer saver version are not loaded by this build.</summary>
    public const int saverVersion = 2;
    public const string saveName = "profile.dat";
    /// <summary>Paint, wheel paint and decal set id of the player's own custom preset.</summary>
    public const int customPresetId = 999;
    public const string LocationAndroidPermissions = "android.permission.ACCESS_FINE_LOCATION";

    const string upgradeCardsKey = "UpgradeCards";
    const string premiumClass = "Premium";
    public const string bossRaceEndKey = "BossRaceEnd";
    static readonly TimeSpan bossRaceCooldown = TimeSpan.FromDays(1);

    static Settings _instance;
    static bool savingDisabled;
    static bool savePending;

    public static bool UnsupportedSave { get; private set; }
    public static bool NoFineLocationPermission { get; set; }
    public static bool Exiting { get; private set; }

    public static bool TvVersion { get { return Application.platform == RuntimePlatform.tvOS; } }
    public static bool LowMemDevice { get { return SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 1024; } }
    public static bool SplitScreen
    {
        get { return _instance != null && _instance.levelData != null && _instance.levelData.SplitScreen; }
    }

    public static string DeviceId { get { return SystemInfo.deviceUniqueIdentifier; } }

    public static string ProfilePath { get { return Path.Combine(Application.persistentDataPath, saveName); } }

    /// <summary>Created with its profile on first use; WeakInstance never creates it.</summary>
    public static Settings Instance
    {
        get
        {
            if (_instance == null && !Exiting)
            {
                var go = new GameObject("Settings");
                go.AddComponent<Settings>();
            }
            return _instance;
        }
    }

    public static Settings WeakInstance { get { return _instance; } }

    public Profile profile;
    public LevelData levelData;
    public List<NetworkModel.Car> LocalMultiplayerCars;

    public bool ShowLeagcyWarning { get; set; }
    public bool WasConverted { get; set; }

    public event Action OnSave;
    public event Action<string> OnAddCar;
    public event Action OnProfileChanged;

    Money _fund;
    CarRating carRating;
    readonly SharedDataStore sharedData = new SharedDataStore();

    public SharedDataStore SharedData { get { return sharedData; } }

    public NetworkModel.Car currentCar
    {
        get
        {
            if (profile == null || profile.Cars == null || profile.Cars.Count == 0)
                return null;
            return profile.Cars.Find(c => c.Model == profile.CurrentCar) ?? profile.Cars[0];
        }
    }

    public List<LevelData.OpponentCar> opponents
    {
        get { return levelData != null ? levelData.opponentData : new List<LevelData.OpponentCar>(); }
    }

    public Money fund { get { return _fund ?? UpdateAndGetFund(); } }

    #region options
    public bool soundEnabled
    {
        get { return profile.Options.SoundEnabled; }
        set { profile.Options.SoundEnabled = value; }
    }

    public bool musicEnabled
    {
        get { return profile.Options.MusicEnabled; }
        set { profile.Options.MusicEnabled = value; }
    }

    /// <summary>The game's music plays only when enabled and no external player is playing.</summary>
    public bool MusicEnabled { get { return musicEnabled && !ExternalMusicPlayer.isPlaying; } }

    public bool vibraEnabled
    {
        get { return PlayerPrefs.GetInt("vibraEnabled", 1) != 0; }
        set { PlayerPrefs.SetInt("vibraEnabled", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool metric
    {
        get { return PlayerPrefs.GetInt("metric", 1) != 0; }
        set { PlayerPrefs.SetInt("metric", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool IsGameKitEnterDeviceIdScreenShowed
    {
        get { return profile.TryGetInfo("GameKitEnterDeviceIdScreenShowed", 0) != 0; }
        set { profile.SetInfo("GameKitEnterDeviceIdScreenShowed", value ? "1" : "0"); SaveProfile(); }
    }

    public void Apply()
    {
        AudioListener.volume = soundEnabled ? 1f : 0f;
    }
    #endregion

    #region life cycle
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        Exiting = false;
        DontDestroyOnLoad(gameObject);
        carRating = gameObject.AddComponent<CarRating>();
        LoadProfile();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
            SaveProfile();
    }

    void OnApplicationQuit()
    {
        SaveProfile();
        Exiting = true;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
    #endregion

    #region profile
    /// <summary>Reads the saved profile, or starts a new one when there is none or it cannot be read.</summary>
    void LoadProfile()
    {
        Profile loaded = null;
        if (File.Exists(ProfilePath))
        {
            try
            {
                loaded = TMemoryBuffer.DeSerialize<Profile>(File.ReadAllBytes(ProfilePath));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        if (loaded != null && loaded.Version != null && loaded.Version.SaverVersion > saverVersion)
        {
            // Saved by a newer build: kept untouched on disk, and nothing is written over it.
            SetUnsupportedSave();
            profile = loaded;
            CheckProfile(profile);
            return;
        }

        profile = loaded ?? CreateProfile();
        CheckProfile(profile);
        if (loaded == null)
            AddStarterCar();
        if (loaded != null && profile.Version.SaverVersion < saverVersion && !profile.Version.UnsupportedOldBuildWarning)
            ShowLeagcyWarning = true;
        profile.Version.SaverVersion = saverVersion;
        if (loaded == null)
            SaveProfile();
    }

    /// <summary>A new player starts with the cheapest first-chapter car sold in the shop, in its first paint preset
    /// that is not race-only, as the shop and the server's grants give a car.</summary>
    void AddStarterCar()
    {
        InfoCarData.CarInfo starter = null;
        foreach (var info in InfoCarData.instance.carInfo)
            if (info.carClass == InfoCarData.CarClass.Chapter1 && info.unlockFlag == InfoCarData.UnlockFlag.InShopCommonPremium && !info.locked
                && (starter == null || info.priceCommon < starter.priceCommon))
                starter = info;
        if (starter != null)
            AddCar(starter.id, ((CarVisualSettings)ResourcesLoader.Load("CarVisualSettings/" + starter.id + "_settings")).Presets.Find(p => !p.RaceOnly).Id);
    }

    static Profile CreateProfile()
    {
        var p = new Profile();
        FillMissing(p, 0);
        p.Version.SaverVersion = saverVersion;
        p.Version.UniqSaveId = Guid.NewGuid().ToString();
        p.DeviceId = DeviceId;
        p.TimeStamp = DateTime.UtcNow.ToString("o");
        p.Account.CurrencyConversion = 1;
        p.Options.SoundEnabled = true;
        p.Options.MusicEnabled = true;
        return p;
    }

    /// <summary>
    /// Parts whose absence means something to the game: no running tournament, no workshop job,
    /// no online ladder day or game, no analytics action waiting to be sent.
    /// </summary>
    static readonly HashSet<string> absentMeansNone = new HashSet<string> { "CurrentTournament", "Workshop", "Timer", "Selected", "LastAction" };

    /// <summary>
    /// Gives every struct, list and map the profile leaves empty a fresh value, so a new or older
    /// profile can be used by the game without null checks.
    /// </summary>
    static void FillMissing(object obj, int depth)
    {
        if (obj == null || depth > 8)
            return;
        foreach (var prop in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!prop.CanRead || !prop.CanWrite || prop.GetIndexParameters().Length > 0 || absentMeansNone.Contains(prop.Name))
                continue;
            var t = prop.PropertyType;
            var value = prop.GetValue(obj, null);
            if (value == null)
            {
                bool collection = t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
                if (!(collection || typeof(TBase).IsAssignableFrom(t)) || t.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                value = Activator.CreateInstance(t);
                prop.SetValue(obj, value, null);
            }
            if (value is TBase)
                FillMissing(value, depth + 1);
        }
    }

    /// <summary>Completes a loaded profile: missing parts, tutorial counters and car time slots.</summary>
    static void CheckProfile(Profile p)
    {
        FillMissing(p, 0);
        if (string.IsNullOrEmpty(p.Version.UniqSaveId))
            p.Version.UniqSaveId = Guid.NewGuid().ToString();
        // The player's online id (support, championship) and its text form (analytics).
        if (p.Version.OnlineUid == null || p.Version.OnlineUid.Length == 0)
            p.Version.OnlineUid = Guid.NewGuid().ToByteArray();
        if (string.IsNullOrEmpty(p.Version.StrId))
            p.Version.StrId = BitConverter.ToString(p.Version.OnlineUid).Replace("-", "").ToLowerInvariant();
        if (string.IsNullOrEmpty(p.TimeStamp))
            p.TimeStamp = DateTime.UtcNow.ToString("o");
        if (p.CurrentCar == null)
            p.CurrentCar = string.Empty;
        if (p.DeviceId == null)
            p.DeviceId = DeviceId;
        var tutorial = p.ProgressEvents.Tutorial;
        int events = 0;
        foreach (int e in Enum.GetValues(typeof(GameEvents.Event)))
            events = Math.Max(events, e + 1);
        while (tutorial.Count < events)
            tutorial.Add(0);
        // The map keeps the completed levels of every race mode before RuntimeLast, by index.
        var modeProgress = p.CareerData.CurrentChapter.ModeProgress;
        while (modeProgress.Count < (int)LevelsSequence.RaceEventMode.RuntimeLast)
            modeProgress.Add(0);
        foreach (var car in p.Cars)
        {
            if (car.DragTimes == null)
                car.DragTimes = new List<DragTime>();
            if (car.Upgrades == null)
                car.Upgrades = UpgradeData2.UpgradeList.CreateUpgrades(UpgradeData2.UpgradeGrade.Nothing);
            CarRating.CheckCarModel(car);
        }
    }

    /// <summary>Writes the profile with the Thrift binary protocol; a partial write never replaces the last save.
    /// While saving is off the write waits for EnableSaving.</summary>
    public void SaveProfile()
    {
        savePending = savingDisabled;
        if (profile == null || savingDisabled || UnsupportedSave)
            return;
        var bytes = TMemoryBuffer.Serialize(profile);
        var dir = Path.GetDirectoryName(ProfilePath);
        if (!string.IsNullOrEmpty(dir))
            Directory.CreateDirectory(dir);
        var tmp = ProfilePath + ".tmp";
        File.WriteAllBytes(tmp, bytes);
        if (File.Exists(ProfilePath))
            File.Delete(ProfilePath);
        File.Move(tmp, ProfilePath);
        if (OnSave != null)
            OnSave();
    }

    public void DisableSaving()
    {
        savingDisabled = true;
    }

    public static void EnableSaving()
    {
        savingDisabled = false;
        if (savePending && _instance != null)
            _instance.SaveProfile();
    }

    public static void SetUnsupportedSave()
    {
        UnsupportedSave = true;
    }

    /// <summary>Replaces the profile (cloud or support restore) and saves it.</summary>
    public void SetProfile(Profile newProfile, bool wasConverted)
    {
        profile = newProfile;
        CheckProfile(profile);
        profile.Version.SaverVersion = Math.Max(profile.Version.SaverVersion, saverVersion);
        WasConverted = wasConverted;
        _fund = null;
        SaveProfile();
        if (OnProfileChanged != null)
            OnProfileChanged();
    }

    /// <summary>Starts over with a new profile (account change).</summary>
    public void ClearProfile()
    {
        var fresh = CreateProfile();
        CheckProfile(fresh);
        profile = fresh;
        AddStarterCar();
        SetProfile(fresh, false);
    }

    public static Profile ConvertProfile(ProfileLegacy legacy)
    {
        var p = new Profile();
        p.Account = legacy.Account;
        p.Cars = legacy.Cars;
        p.CurrentCar = legacy.CurrentCar;
        p.Inventory = legacy.Inventory;
        p.Options = legacy.Options;
        p.Stats = legacy.Stats;
        p.CareerData = legacy.CareerData;
        p.TimeStamp = legacy.TimeStamp;
        CheckProfile(p);
        p.Version.SaverVersion = 1;
        p.DeviceId = DeviceId;
        return p;
    }

    /// <summary>Marks the profile as written by this saver version before it goes to the cloud.</summary>
    public void CheckOldVersionBeforeCloudSave()
    {
        if (profile.Version.SaverVersion < saverVersion || !profile.Version.UnsupportedOldBuildWarning)
        {
            profile.Version.SaverVersion = saverVersion;
            profile.Version.UnsupportedOldBuildWarning = true;
            SaveProfile();
        }
    }

    /// <summary>The profile with both balances, bought and earned, as one save.</summary>
    public GoogleSave CreateNetworkSave()
    {
        UpdateAndGetFund();
        var save = new GoogleSave();
        save.DeviceId = DeviceId;
        save.Profile = profile;
        save.CommonMoney = Balance("currency_common");
        save.PremiumMoney = Balance("currency_premium10");
        save.CommonMoney_bought = Balance("currency_common_bought");
        save.PremiumMoney_bought = Balance("currency_premium10_bought");
        return save;
    }

    public static string CreateNetworkId()
    {
        return Guid.NewGuid().ToString("N");
    }

    public DateTime GetTimeStamp()
    {
        DateTime ts;
        if (profile != null && DateTime.TryParse(profile.TimeStamp, null, System.Globalization.DateTimeStyles.RoundtripKind, out ts))
            return ts.ToUniversalTime();
        return UnbiasedTime.Instance.Now().ToUniversalTime();
    }

    public void SetTimeStamp()
    {
        profile.TimeStamp = UnbiasedTime.Instance.Now().ToUniversalTime().ToString("o");
    }
    #endregion

    #region money
    static int Balance(string currencyId)
    {
        return ((VirtualCurrency)StoreInfo.GetItemByItemId(currencyId)).GetBalance();
    }

    /// <summary>Reads the bought and earned balances from the store.</summary>
    public Money UpdateAndGetFund()
    {
        _fund = new Money(Balance("currency_common_bought"), Balance("currency_premium10_bought"),
            Balance("currency_common"), Balance("currency_premium10"));
        return _fund;
    }

    public bool GasOffer
    {
        get { return profile.TryGetInfo("GasOffer", 0) != 0; }
    }
    #endregion

    #region cars
    public bool HasCar(string carName)
    {
        return GetMyCar(carName) != null;
    }

    public NetworkModel.Car GetMyCar(string carName)
    {
        return profile.Cars.Find(c => c.Model == carName);
    }

    public Upgrades GetCarUpgrades(string carName)
    {
        var car = GetMyCar(carName);
        return car != null ? car.Upgrades : UpgradeData2.UpgradeList.CreateUpgrades(UpgradeData2.UpgradeGrade.Nothing);
    }

    /// <summary>
    /// Adds a stock car (or one with every slot at the given grade) with the paint preset; its
    /// rating starts at the catalogue's stock rating.
    /// </summary>
    public NetworkModel.Car AddCar(string carName, int presetId, UpgradeData2.UpgradeGrade grade = UpgradeData2.UpgradeGrade.Nothing, bool raceMod = false)
    {
        var existing = GetMyCar(carName);
        if (existing != null)
            return existing;
        var upgrades = UpgradeData2.UpgradeList.CreateUpgrades(grade);
        if (raceMod)
            UpgradeData2.Convert2Race(upgrades);
        var car = new NetworkModel.Car(carName, presetId, upgrades, new List<DragTime>(), 0);
        CarRating.CheckCarModel(car);
        var info = InfoCarData.instance != null ? InfoCarData.instance.CarInfoByName(carName) : null;
        if (info != null && grade == UpgradeData2.UpgradeGrade.Nothing)
            car.Rating = raceMod ? info.raceRaiting.stockRaiting : info.defaultRaiting.stockRaiting;
        profile.Cars.Add(car);
        if (string.IsNullOrEmpty(profile.CurrentCar))
            profile.CurrentCar = carName;
        if (OnAddCar != null)
            OnAddCar(carName);
        return car;
    }

    /// <summary>Turns an owned car into its race modification with the given paint preset.</summary>
    public void UpgradeCarToRace(string carName, int presetId)
    {
        var car = GetMyCar(carName);
        if (car == null)
            return;
        UpgradeData2.Convert2Race(car.Upgrades);
        car.PaintId = presetId;
        var info = InfoCarData.instance.CarInfoByName(carName);
        if (info != null)
            car.Rating = info.raceRaiting.stockRaiting;
        foreach (var dt in car.DragTimes)
            for (int i = 0; i < dt.TypeTime.Count; i++)
                dt.TypeTime[i] = 0;
    }

    /// <summary>Drops owned cars the catalogue no longer has; the current car falls back to the first left.</summary>
    public void ProcessDeletedCars()
    {
        var catalogue = InfoCarData.instance;
        if (catalogue == null || catalogue.carInfoDict.Count == 0)
            return;
        int removed = profile.Cars.RemoveAll(c => !catalogue.carInfoDict.ContainsKey(c.Model));
        if (removed == 0)
            return;
        if (GetMyCar(profile.CurrentCar) == null)
            profile.CurrentCar = profile.Cars.Count > 0 ? profile.Cars[0].Model : string.Empty;
        SaveProfile();
    }
    #endregion

    #region rating
    public bool IsRatingUpdating { get { return carRating.IsRatingUpdating; } }

    public void UpdateRating(NetworkModel.Car car, TimeType type, float forcedRating = -1f, bool showPopup = true, float processingTime = 0.02f)
    {
        carRating.StartCoroutine(carRating.UpdateRatingAsync(car, type, forcedRating, showPopup, processingTime));
    }

    public IEnumerator UpdateRatingRoutine(NetworkModel.Car car, TimeType type, float forcedRating = -1f, bool showPopup = true, float processingTime = 0.02f)
    {
        return carRating.UpdateRatingAsync(car, type, forcedRating, showPopup, processingTime);
    }

    public void ClearStuff()
    {
        carRating.ClearStuff();
    }
    #endregion

    #region upgrade cards
    /// <summary>
    /// Owned upgrade cards, kept in the profile's info map as "class:category:grade=count;...".
    /// Cards of premium grade (LessPremiumUpgrade and up) are shared by all classes.
    /// </summary>
    Dictionary<string, int> ReadCards()
    {
        var cards = new Dictionary<string, int>();
        string text;
        if (profile.Info == null || !profile.Info.TryGetValue(upgradeCardsKey, out text) || string.IsNullOrEmpty(text))
            return cards;
        foreach (var item in text.Split(';'))
        {
            var kv = item.Split('=');
            int count;
            if (kv.Length == 2 && int.TryParse(kv[1], out count) && count > 0)
                cards[kv[0]] = count;
        }
        return cards;
    }

    void WriteCards(Dictionary<string, int> cards)
    {
        var parts = new List<string>();
        foreach (var kv in cards)
            if (kv.Value > 0)
                parts.Add(kv.Key + "=" + kv.Value);
        profile.SetInfo(upgradeCardsKey, string.Join(";", parts.ToArray()));
    }

    static string CardKey(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        string cls = grade >= UpgradeData2.LessPremiumUpgrade ? premiumClass : carClass.ToString();
        return cls + ":" + category + ":" + grade;
    }

    public void AddUpgradeCard(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        if (grade == UpgradeData2.UpgradeGrade.Nothing)
            return;
        var cards = ReadCards();
        var key = CardKey(carClass, category, grade);
        int count;
        cards.TryGetValue(key, out count);
        cards[key] = count + 1;
        WriteCards(cards);
    }

    /// <summary>Takes one card; false when the player has none of that kind.</summary>
    public bool SpendUpgradeCard(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        var cards = ReadCards();
        var key = CardKey(carClass, category, grade);
        int count;
        if (!cards.TryGetValue(key, out count) || count <= 0)
            return false;
        cards[key] = count - 1;
        WriteCards(cards);
        return true;
    }

    DataStore.PremiumCardsDict CardsOf(string cls)
    {
        var result = new DataStore.PremiumCardsDict();
        var cards = ReadCards();
        foreach (var kv in cards)
        {
            var parts = kv.Key.Split(':');
            if (parts.Length != 3 || parts[0] != cls)
                continue;
            var category = (UpgradeData2.UpgradeCategory)Enum.Parse(typeof(UpgradeData2.UpgradeCategory), parts[1]);
            var grade = (UpgradeData2.UpgradeGrade)Enum.Parse(typeof(UpgradeData2.UpgradeGrade), parts[2]);
            result[category][grade] = kv.Value;
        }
        return result;
    }

    /// <summary>Counts of the class's own cards, by category and grade (every category present).</summary>
    public Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> GetFreeUpgradeCardsByClass(string carClass)
    {
        return CardsOf(carClass);
    }

    public DataStore.PremiumCardsDict premiumCards
    {
        get { return CardsOf(premiumClass); }
    }
    #endregion

    #region events
    static long NowTicks { get { return UnbiasedTime.Instance.Now().ToUniversalTime().Ticks; } }

    /// <summary>
    /// Daily races are open before they were first shown, and then, once the timer set with the
    /// day's races has run out (the notification's "daily race is available"), while one of them is
    /// unplayed.
    /// </summary>
    public bool IsDailyRaceActive()
    {
        var daily = profile.ProgressEvents.DailyRace;
        if (!daily.Activated)
            return true;
        return NowTicks >= daily.LastDailyRaceEnd && daily.Elements.Exists(e => !e.Played);
    }

    /// <summary>Double drop is on until the end time stored when it was granted (DoubleDropEnd, UTC ticks).</summary>
    public bool IsDoubleDrop()
    {
        long end;
        string text;
        return profile.Info.TryGetValue("DoubleDropEnd", out text) && long.TryParse(text, out end) && NowTicks < end;
    }

    /// <summary>A beaten boss can be raced again once the boss timer (a day) has run out.</summary>
    public void OnBossWin()
    {
        profile.SetInfo(bossRaceEndKey, (NowTicks + bossRaceCooldown.Ticks).ToString());
        SaveProfile();
        TimerEventsContainer.Get(TimerEvents.BossRace).Init();
    }

    /// <summary>Takes the global clock again as the base of the timers (notifications restart).</summary>
    public void ResetLastGlobal()
    {
        Notifications.InitTimes(Notifications.GetGlobalTime());
        TimerEventsContainer.ReInit();
    }
    #endregion

    /// <summary>Values handed from one scene or screen to the next (screen to open, category, ...).</summary>
    public class SharedDataStore
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Push<T>(string key, T value)
        {
            values[key] = value;
        }

        public T Pop<T>(string key)
        {
            object value;
            if (!values.TryGetValue(key, out value))
                return default(T);
            values.Remove(key);
            return value is T ? (T)value : default(T);
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }
    }
}

/// <summary>Card counts by category and grade; every category and grade has an entry (0 when none are held),
/// as the part selectors index every grade.</summary>
public class DataStore
{
    public class PremiumCardsDict : Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>>
    {
        public PremiumCardsDict()
        {
            for (var c = UpgradeData2.UpgradeCategory.Engine; c < UpgradeData2.UpgradeCategory.Last; c++)
            {
                this[c] = new Dictionary<UpgradeData2.UpgradeGrade, int>();
                for (var g = UpgradeData2.UpgradeGrade.Common; g < UpgradeData2.UpgradeGrade.Last; g++)
                    this[c][g] = 0;
            }
        }
    }
}
