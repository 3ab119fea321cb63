using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The car catalogue: class, names, prices, unlock rule and ratings of every car, with the gas,
/// thumbnail and driver-name services that sit beside it. The catalogue is the serialized carInfo
/// list; when that is empty it is read from the "Cars" table of the Resources spreadsheet
/// "InfoCarData", as the driver names with no fixed name are from its "DriverNames" table.
/// </summary>
public class InfoCarData : MonoBehaviour
{
    /// <summary>
    /// Chapter classes are numbered from 11 (ClassE and Youth name the first chapter's class), so
    /// chapter N has class 10 + N.
    /// </summary>
    public enum CarClass
    {
        None = 0,
        Unknown = 1,
        Chapter1 = 11,
        Chapter2 = 12,
        Chapter3 = 13,
        Chapter4 = 14,
        Chapter5 = 15,
        Chapter6 = 16,
        Last = 17,
        All = 18,
        ClassE = Chapter1,
        Youth = Chapter1,
    }

    public enum CarModification
    {
        Street = 0,
        Race = 1,
    }

    public enum UnlockFlag
    {
        InShopCommonPremium = 0,
        UsingBlueprints = 1,
        InMultiplayerOnly = 2,
    }

    [Serializable]
    public class Raiting
    {
        public float stockRaiting;
        public float stockRaitingWithTurbo;
        public float stockRaitingWithNitro;
        public float maxRaiting;
        /// <summary>Smallest maxRaiting in the car's class; part prices scale by maxRaiting over it.</summary>
        public float minMaxClassRaiting;
    }

    [Serializable]
    public class CarInfo : IComparable<CarInfo>
    {
        public string id;
        public CarClass carClass;
        public string fullName;
        /// <summary>Name of the 3D logo shown over the car.</summary>
        public string title;
        public float priceCommon;
        public float pricePremium;
        public UnlockFlag unlockFlag;
        public float blueprintCount;
        public bool locked;
        public Raiting defaultRaiting = new Raiting();
        public Raiting raceRaiting = new Raiting();

        /// <summary>Shop order: by class, then premium price, then common price.</summary>
        public int CompareTo(CarInfo other)
        {
            if (other == null)
                return 1;
            int c = carClass.CompareTo(other.carClass);
            if (c == 0)
                c = pricePremium.CompareTo(other.pricePremium);
            if (c == 0)
                c = priceCommon.CompareTo(other.priceCommon);
            return c;
        }
    }

    public const string resourceName = "InfoCarData";

    static InfoCarData _instance;

    public static InfoCarData instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("InfoCarData");
                go.AddComponent<InfoCarData>();
            }
            return _instance;
        }
    }

    public List<CarInfo> carInfo = new List<CarInfo>();
    public GasData gasData;
    public CarThumbnails carThumbnails;
    public DriverNames driverNames;

    public Dictionary<string, CarInfo> carInfoDict = new Dictionary<string, CarInfo>();

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        if (!gasData) gasData = GetComponent<GasData>() ?? gameObject.AddComponent<GasData>();
        if (!carThumbnails) carThumbnails = GetComponent<CarThumbnails>() ?? gameObject.AddComponent<CarThumbnails>();
        if (!driverNames) driverNames = GetComponent<DriverNames>() ?? gameObject.AddComponent<DriverNames>();
        var data = Xml2Table.LoadXmlFromResources(resourceName);
        if (carInfo == null || carInfo.Count == 0)
            carInfo = Load(data);
        if (driverNames.fixedNames.Count == 0)
            LoadNames(data, driverNames);
        RebuildCache();
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <summary>Reads the "Cars" table: one row per car id, one column per field.</summary>
    public static List<CarInfo> Load(Xml2Table.XmlData data)
    {
        var table = Xml2Table.GetTable<string>(data, "Cars");
        var list = new List<CarInfo>();
        Func<string, string, float> readNumber = (row, col) =>
            table.HasColumn(col) && table.GetValue(row, col) != string.Empty ? float.Parse(table.GetValue(row, col), CultureInfo.InvariantCulture) : 0f;
        Func<string, string, string> readText = (row, col) => table.HasColumn(col) ? table.GetValue(row, col) : string.Empty;
        foreach (var id in table.rowNames)
        {
            var info = new CarInfo();
            info.id = id;
            info.carClass = (CarClass)Enum.Parse(typeof(CarClass), readText(id, "class"));
            info.fullName = readText(id, "fullName");
            info.title = readText(id, "title");
            info.priceCommon = readNumber(id, "priceCommon");
            info.pricePremium = readNumber(id, "pricePremium");
            var unlockFlagText = readText(id, "unlockFlag");
            info.unlockFlag = unlockFlagText == string.Empty ? UnlockFlag.InShopCommonPremium : (UnlockFlag)Enum.Parse(typeof(UnlockFlag), unlockFlagText);
            info.blueprintCount = readNumber(id, "blueprintCount");
            info.locked = readNumber(id, "locked") != 0f;
            info.defaultRaiting = ReadRaiting(readNumber, id, string.Empty);
            info.raceRaiting = ReadRaiting(readNumber, id, "race_");
            list.Add(info);
        }
        return list;
    }

    /// <summary>Reads the "DriverNames" table: a column per list of names, a name a row (an empty cell adds none), and the
    /// player's own name, used while the nickname is unset, in the first row.</summary>
    static void LoadNames(Xml2Table.XmlData data, DriverNames names)
    {
        var table = Xml2Table.GetTable<string>(data, "DriverNames");
        var lists = new Dictionary<string, List<string>> { { "fixedNames", names.fixedNames }, { "firstNames", names.firstNames }, { "secondNames", names.secondNames } };
        foreach (var row in table.rowNames)
            foreach (var list in lists)
                if (table.GetValue(row, list.Key) != string.Empty)
                    list.Value.Add(table.GetValue(row, list.Key));
        names.playerName = table.GetValue(table.rowNames[0], "playerName");
    }

    static Raiting ReadRaiting(Func<string, string, float> readNumber, string id, string prefix)
    {
        var r = new Raiting();
        r.stockRaiting = readNumber(id, prefix + "stock");
        r.stockRaitingWithTurbo = readNumber(id, prefix + "stockTurbo");
        r.stockRaitingWithNitro = readNumber(id, prefix + "stockNitro");
        r.maxRaiting = readNumber(id, prefix + "max");
        return r;
    }

    /// <summary>Indexes the catalogue by id and works out each class's smallest maximum rating.</summary>
    public void RebuildCache()
    {
        carInfoDict = new Dictionary<string, CarInfo>();
        var minMax = new Dictionary<CarClass, float>[2] { new Dictionary<CarClass, float>(), new Dictionary<CarClass, float>() };
        foreach (var info in carInfo)
        {
            carInfoDict[info.id] = info;
            for (int i = 0; i < 2; i++)
            {
                var r = i == 0 ? info.defaultRaiting : info.raceRaiting;
                float m;
                if (r.maxRaiting > 0 && (!minMax[i].TryGetValue(info.carClass, out m) || r.maxRaiting < m))
                    minMax[i][info.carClass] = r.maxRaiting;
            }
        }
        foreach (var info in carInfo)
        {
            float m;
            if (minMax[0].TryGetValue(info.carClass, out m)) info.defaultRaiting.minMaxClassRaiting = m;
            if (minMax[1].TryGetValue(info.carClass, out m)) info.raceRaiting.minMaxClassRaiting = m;
        }
    }

    public CarInfo CarInfoByName(string carName)
    {
        CarInfo info;
        if (carName != null && carInfoDict.TryGetValue(carName, out info))
            return info;
        return null;
    }

    public static CarClass CarClassByName(string carName)
    {
        var info = instance.CarInfoByName(carName);
        return info != null ? info.carClass : CarClass.Unknown;
    }

    public static CarClass CurrentCarClass()
    {
        var settings = Settings.Instance;
        return settings.profile != null ? CarClassByName(settings.profile.CurrentCar) : CarClass.Unknown;
    }

    /// <summary>A car missing from the catalogue, or marked locked there, cannot be had.</summary>
    public static bool IsLocked(string carName)
    {
        var info = instance.CarInfoByName(carName);
        return info == null || info.locked;
    }

    static readonly Dictionary<CarClass, string> shortNames = new Dictionary<CarClass, string>
    {
        { CarClass.Chapter1, "C" }, { CarClass.Chapter2, "B" }, { CarClass.Chapter3, "A" },
        { CarClass.Chapter4, "M" }, { CarClass.Chapter5, "S" }, { CarClass.Chapter6, "E" },
    };

    /// <summary>Letter of the class, as on the class labels (C, B, A, M, S, E).</summary>
    public static string CarClassToShotName(CarClass carClass)
    {
        string name;
        return shortNames.TryGetValue(carClass, out name) ? name : string.Empty;
    }

    public static string CarClassToClassName(CarClass carClass)
    {
        var shortName = CarClassToShotName(carClass);
        return shortName == string.Empty ? string.Empty : "Class " + shortName;
    }

    /// <summary>Shows the street paint thumbnail of the car in the texture once it is ready.</summary>
    public static void LoadCarTextureAsync(string carId, UITexture texture)
    {
        var settings = CarVisualSettings.LoadSettingsByCarName(carId, true);
        int presetId = 0;
        if (settings != null)
        {
            var preset = settings.Presets.Find(p => !p.RaceOnly);
            if (preset != null)
                presetId = preset.Id;
        }
        instance.carThumbnails.GetThumbnailForCar(carId, presetId, tex =>
        {
            if (texture)
                texture.mainTexture = tex;
        });
    }
}
