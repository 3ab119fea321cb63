/// <summary>
/// Describes a single prize as a kind plus the fields that kind reads, and grants it to the player
/// through Apply, which writes into Money, Settings, gas data, blueprints or championship crate
/// counters. The three random upgrade card kinds are resolved lazily into one concrete UpgradeCard
/// reward, which is cached so that ToString and Apply use the same card until ResetRandomReward
/// clears it. FromGift turns server gift ids into rewards using lookup tables built once by the
/// static constructor, and GetSumReward totals the currency and prize card parts of a list. The
/// same file also holds a list copy helper, an opponent time rule keyed on whether the current car
/// has upgrades, a per-difficulty street race points table and a serialized prefab path wrapper.
/// </summary>
[System.Serializable]
public class Reward {
    public enum Type
    {
        Money,
        Premium,
        Car,
        UpgradeCard,
        PrizeCard,
        UpgradeCardRandom,
        UpgradeCardRandomCategory,
        UpgradeCardRandomGrade,
        RefillGas,
        UndergroundTicket,
        UpgradePart,
        Blueprint,
        OneGas,
        IronCrate,
        PlatinumCrate
    }
    public Type type;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat money;
    public float tmp_money;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat premium;
    public float tmp_premium;
    public int carPaintId = 1;
    public string carName;
    public uint amount = 1u;
    public UpgradeData2.UpgradeCategory upgradeCategory;
    public UpgradeData2.UpgradeGrade upgradeGrade;
    public InfoCarData.CarClass carClass;
    public int prizeCardCount;
    public bool isGoldBluePrint;
    [System.NonSerialized]
    public int priority;
    /// <summary>
    /// Cache behind randomUpgradeCard; null means the next access rolls a new card.
    /// </summary>
    private Reward _randomUpgradeCard;
    /// <summary>
    /// Maps the car class word of a gift id to a chapter class; keys are lowercase and the lookup
    /// is case-sensitive.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, InfoCarData.CarClass> serverCarClassDict;
    private static System.Collections.Generic.Dictionary<string, UpgradeData2.UpgradeGrade> serverGradeDict;
    /// <summary>
    /// Splits a gift id into category, class and grade around underscores.
    /// </summary>
    private static System.Text.RegularExpressions.Regex regexPart;
    public Reward() {
    }
    public Reward(Type rType) {
        type = rType;
    }
    /// <summary>
    /// Copies the kind and its descriptive fields; the random card cache is not copied, so a copy
    /// of a random kind rolls its own card.
    /// </summary>
    public Reward(Reward proto) {
        type = proto.type;
        money = proto.money;
        premium = proto.premium;
        carName = proto.carName;
        upgradeCategory = proto.upgradeCategory;
        upgradeGrade = proto.upgradeGrade;
        carClass = proto.carClass;
        prizeCardCount = proto.prizeCardCount;
        isPlatinumBluePrint = proto.isPlatinumBluePrint;
        isGoldBluePrint = proto.isGoldBluePrint;
    }
    public bool isPlatinumBluePrint {
        get;
        set;
    }
    public int bluePrintsCollectedCount {
        get;
        private set;
    }
    /// <summary>
    /// Built on first read and reused, so repeated display and a later Apply give the same card. A
    /// random-category reward keeps its grade, a random-grade reward keeps its category, and
    /// UpgradeCardRandom or any other kind randomizes both. The car class is always taken from this
    /// reward.
    /// </summary>
    public Reward randomUpgradeCard {
        get {
            if (_randomUpgradeCard == null) {
                _randomUpgradeCard = new Reward(Type.UpgradeCard);
                _randomUpgradeCard.carClass = carClass;
                switch (type) {
                case Type.UpgradeCardRandomCategory:
                    _randomUpgradeCard.upgradeCategory = UpgradeData2.RandomUpgradeCategory();
                    _randomUpgradeCard.upgradeGrade = upgradeGrade;
                    break;
                case Type.UpgradeCardRandomGrade:
                    _randomUpgradeCard.upgradeCategory = upgradeCategory;
                    _randomUpgradeCard.upgradeGrade = UpgradeData2.RandomUpgradeGrade();
                    break;
                default:
                    _randomUpgradeCard.upgradeCategory = UpgradeData2.RandomUpgradeCategory();
                    _randomUpgradeCard.upgradeGrade = UpgradeData2.RandomUpgradeGrade();
                    break;
                }
            }
            return _randomUpgradeCard;
        }
    }
    public override string ToString() {
        switch (type) {
        case Type.Money:
            return "Money " + money;
        case Type.Premium:
            return "Premium " + premium;
        case Type.Car:
            return "Car " + carName;
        case Type.UpgradeCard:
            return string.Format("UpgradeCard {0} {1} {2}", carClass, upgradeCategory, upgradeGrade);
        case Type.UpgradeCardRandom:
        case Type.UpgradeCardRandomCategory:
        case Type.UpgradeCardRandomGrade:
            // Shows the cached concrete card, which rolls it if not rolled yet.
            return randomUpgradeCard.ToString();
        case Type.PrizeCard:
            return "Prize cards " + prizeCardCount;
        case Type.RefillGas:
            return "Refill gas";
        case Type.UndergroundTicket:
            return "UndergroundTicket";
        case Type.OneGas:
            return "One gas";
        default:
            return string.Empty;
        }
    }
    /// <summary>
    /// Ranks only concrete upgrade cards by the integer value of their grade; every other kind,
    /// random card kinds included, yields 0.
    /// </summary>
    public int WantedValue() {
        if (type == Type.UpgradeCard) {
            return (int)upgradeGrade;
        }
        return 0;
    }
    /// <summary>
    /// doubleDrop only affects money: a money value of 150 grants 300 when it is true. Premium and
    /// every other kind ignore it.
    /// </summary>
    public void Apply(bool doubleDrop = false) {
        switch (type) {
        case Type.Money:
            if (doubleDrop) {
                Money.AddIt(new Money((float)money * 2f, 0));
            } else {
                Money.AddIt(new Money(money, 0));
            }
            break;
        case Type.Premium:
            Money.AddIt(new Money(0, (double)(float)premium));
            break;
        case Type.Car:
            // Grants the car only if it is not owned yet, and only then makes it the current car.
            if (!Settings.Instance.HasCar(carName)) {
                Settings.Instance.AddCar(carName, carPaintId, UpgradeData2.UpgradeGrade.Nothing, false);
                Settings.Instance.profile.CurrentCar = carName;
            }
            return;
        case Type.UpgradeCard:
            InfoCarData.CarClass theClass = carClass;
            // Unknown and Last are not real classes here, so the card goes to the class of the
            // player's current car instead.
            if (theClass == InfoCarData.CarClass.Unknown || theClass == InfoCarData.CarClass.Last) {
                theClass = InfoCarData.CurrentCarClass();
            }
            Settings.Instance.AddUpgradeCard(theClass, upgradeCategory, upgradeGrade);
            return;
        case Type.UpgradeCardRandom:
        case Type.UpgradeCardRandomCategory:
        case Type.UpgradeCardRandomGrade:
            // Applies the cached card, so what ToString showed is what is granted.
            randomUpgradeCard.Apply();
            break;
        case Type.PrizeCard:
            break;
        case Type.RefillGas:
            InfoCarData.instance.gasData.RefillGas();
            break;
        case Type.UndergroundTicket:
            throw new System.NotImplementedException("Haven't implementation for UndergroundTicket");
        case Type.UpgradePart:
            // Writes the chosen class and category back into this reward, so after Apply its
            // fields describe what was granted; the grade is the one it already had.
            carClass = BlackMarketInfo.GetMostPossibleCarClassForUpgradePart();
            upgradeCategory = BlackMarketInfo.GetMostPossibleCategoryForCarClass(carClass);
            Settings.Instance.AddUpgradeCard(carClass, upgradeCategory, upgradeGrade);
            break;
        case Type.Blueprint:
            // The chosen car is stored in carName, so applying the same instance again adds parts
            // for that same car.
            if (string.IsNullOrEmpty(carName)) {
                carName = BlackMarketInfo.GetCarForBlueprint(isPlatinumBluePrint);
                if (string.IsNullOrEmpty(carName)) {
                    UnityEngine.Debug.LogError("All blueprints are collected already!");
                    return;
                }
                carClass = InfoCarData.CarClassByName(carName);
            }
            CarBlueprints.AddBlueprintPart(carName, 1);
            bluePrintsCollectedCount = CarBlueprints.GetBlueprintPartsCollected(carName);
            var mod = CarBlueprints.CarModification(carName);
            // Any modification other than Street marks the blueprint as gold.
            isGoldBluePrint = (mod != InfoCarData.CarModification.Street);
            Settings.Instance.SaveProfile();
            break;
        case Type.OneGas:
            InfoCarData.instance.gasData.AddOne();
            break;
        case Type.IronCrate:
            // amount is unsigned and is cast to int before being added to the crate counter.
            Championship.ChampionshipResult.IronCrates += (int)amount;
            Settings.Instance.SaveProfile();
            break;
        case Type.PlatinumCrate:
            Championship.ChampionshipResult.PlatinumCrates += (int)amount;
            Settings.Instance.SaveProfile();
            break;
        }
    }
    /// <summary>
    /// Totals money, premium and prize cards from the list; other kinds are ignored and an empty
    /// list gives zeros. Money is doubled per reward when the settings report double drop, matching
    /// what Apply does with doubleDrop. The result keeps the default kind, Money.
    /// </summary>
    public static Reward GetSumReward(System.Collections.Generic.List<Reward> rewards) {
        Reward ret = new Reward();
        foreach (Reward reward in rewards) {
            if (reward.type == Type.Money) {
                if (Settings.Instance.IsDoubleDrop()) {
                    ret.money += (float)reward.money * 2f;
                } else {
                    ret.money += (float)reward.money;
                }
            }
            if (reward.type == Type.Premium) {
                ret.premium += (float)reward.premium;
            }
            if (reward.type == Type.PrizeCard) {
                ret.prizeCardCount += reward.prizeCardCount;
            }
        }
        return ret;
    }
    public Reward Copy() {
        return new Reward(this);
    }
    /// <summary>
    /// Drops the cached card so the next read of randomUpgradeCard rolls a new one.
    /// </summary>
    public void ResetRandomReward() {
        _randomUpgradeCard = null;
    }
    /// <summary>
    /// True for concrete, all three random card kinds and UpgradePart.
    /// </summary>
    public bool IsUpgradeCard {
        get {
            return (type == Type.UpgradeCard || type == Type.UpgradeCardRandom || type == Type.UpgradeCardRandomGrade || type == Type.UpgradeCardRandomCategory || type == Type.UpgradePart);
        }
    }
    /// <summary>
    /// Checks crate ids first, then car ids from the car info list, then the three-part pattern;
    /// anything else throws. The gift count becomes amount for every kind.
    /// </summary>
    public static Reward FromGift(com.selsario.services.GiftItem g) {
        Reward reward = new Reward();
        reward.amount = (uint)g.Count;
        if (g.Id == "box_iron") {
            reward.type = Type.IronCrate;
            return reward;
        }
        if (g.Id == "box_platinum") {
            reward.type = Type.PlatinumCrate;
            return reward;
        }
        if (InfoCarData.instance.carInfo.Find(x => x.id == g.Id) != null) {
            reward.type = Type.Car;
            reward.carName = g.Id;
            reward.carPaintId = 1;
            return reward;
        }
        // The first two groups are greedy, so with more than two underscores the extra ones stay
        // in the category: a_b_sports_rare gives category a_b, class sports, grade rare.
        var match = regexPart.Match(g.Id);
        if (match.Success) {
            try {
                reward.type = Reward.Type.UpgradePart;
                reward.carClass = serverCarClassDict[match.Groups[2].Value];
                reward.upgradeGrade = serverGradeDict[match.Groups[3].Value];
                // The category name is parsed ignoring case, unlike the two dictionary lookups.
                reward.upgradeCategory = (UpgradeData2.UpgradeCategory)System.Enum.Parse(typeof(UpgradeData2.UpgradeCategory), match.Groups[1].Value, true);
            } catch (System.Exception) {
                // A missing table key or unparsable category is only logged; the reward is still
                // returned as UpgradePart with whatever fields were set before the failure.
                UnityEngine.Debug.LogError("Unknown gift id: `" + g.Id + "`, ignored");
            }
            return reward;
        }
        throw new System.Exception("Unknown gift id: " + g.Id);
    }
    /// <summary>
    /// Runs once before Reward's static members are first used, so FromGift always sees filled
    /// tables.
    /// </summary>
    static Reward() {
        serverCarClassDict = new System.Collections.Generic.Dictionary<string, InfoCarData.CarClass>();
        serverCarClassDict.Add("compact", InfoCarData.CarClass.Chapter1);
        serverCarClassDict.Add("street", InfoCarData.CarClass.Chapter2);
        serverCarClassDict.Add("sports", InfoCarData.CarClass.Chapter3);
        serverCarClassDict.Add("muscle", InfoCarData.CarClass.Chapter4);
        serverCarClassDict.Add("supercar", InfoCarData.CarClass.Chapter5);
        serverGradeDict = new System.Collections.Generic.Dictionary<string, UpgradeData2.UpgradeGrade>();
        serverGradeDict.Add("common", UpgradeData2.UpgradeGrade.Common);
        serverGradeDict.Add("uncommon", UpgradeData2.UpgradeGrade.Uncommon);
        serverGradeDict.Add("street", UpgradeData2.UpgradeGrade.Street);
        serverGradeDict.Add("rare", UpgradeData2.UpgradeGrade.Race);
        serverGradeDict.Add("pro", UpgradeData2.UpgradeGrade.Pro);
        regexPart = new System.Text.RegularExpressions.Regex("(.+)_(.+)_(.+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }
}
public static class RewardExtestions {
    /// <summary>
    /// Makes a new list of new Reward objects through Copy, so changes to the copies do not touch
    /// the source rewards.
    /// </summary>
    public static System.Collections.Generic.List<Reward> Copy(this System.Collections.Generic.List<Reward> rewards) {
        System.Collections.Generic.List<Reward> ret = new System.Collections.Generic.List<Reward>();
        foreach (Reward r in rewards) {
            ret.Add(r.Copy());
        }
        return ret;
    }
}
/// <summary>
/// Gives a time modifier for opponents that applies only when the current car's upgrade state
/// matches the rule.
/// </summary>
public class LevelOpponentsModifier : ILevelDataRules {
    public enum Rule
    {
        PlayerWithUpgrades,
        PlayerWithoutUpgrades
    }
    public Rule rule;
    /// <summary>
    /// Returned as the modifier when the rule matches; otherwise 0 is returned.
    /// </summary>
    public float value;
    /// <summary>
    /// True when at least one card has a nonzero grade; an empty list counts as no upgrades,
    /// because TrueForAll is true on empty.
    /// </summary>
    private bool HasSome(System.Collections.Generic.List<NetworkModel.UpgradeCard> upgrade) {
        return !upgrade.TrueForAll(item => item.Grade == 0);
    }
    public override float OpponentsTimeModificator() {
        if (rule == Rule.PlayerWithUpgrades || rule == Rule.PlayerWithoutUpgrades) {
            var profile = Settings.Instance.profile;
            var ind = profile.Cars.FindIndex(c => c.Model == profile.CurrentCar);
            // If the current car is not among the profile's cars, no modifier applies.
            if (ind != -1) {
                var upgrades = profile.Cars[ind].Upgrades;
                var hasSome = HasSome(upgrades.Engine) || HasSome(upgrades.Induction) ||
                    HasSome(upgrades.Drivetrain) || HasSome(upgrades.Intake) ||
                    HasSome(upgrades.Tires) || HasSome(upgrades.Weight) ||
                    HasSome(upgrades.Nitro);
                // With PlayerWithUpgrades the value applies when some slot has an upgrade; with
                // PlayerWithoutUpgrades it applies only when none does.
                if (hasSome == (rule == Rule.PlayerWithUpgrades)) {
                    return value;
                }
            }
        }
        return 0f;
    }
}
public class StreetRacePoints : UnityEngine.MonoBehaviour {
    [System.Serializable]
    public class WinPoints {
        public LevelData.Difficulty difficulty;
        public float points;
    }
    /// <summary>
    /// Inspector-edited list; it is read into the dictionary once.
    /// </summary>
    [UnityEngine.SerializeField] private System.Collections.Generic.List<WinPoints> _pointsByDifficulty = new System.Collections.Generic.List<WinPoints>();
    private System.Collections.Generic.Dictionary<LevelData.Difficulty, float> _pointsByDifficultyDict;
    /// <summary>
    /// Built on first access from the serialized list, so later edits to the list are not
    /// reflected. Two entries with the same difficulty make Dictionary.Add throw.
    /// </summary>
    public System.Collections.Generic.Dictionary<LevelData.Difficulty, float> pointsByDifficulty {
        get {
            if (_pointsByDifficultyDict == null) {
                _pointsByDifficultyDict = new System.Collections.Generic.Dictionary<LevelData.Difficulty, float>();
                foreach (WinPoints wp in _pointsByDifficulty) {
                    _pointsByDifficultyDict.Add(wp.difficulty, wp.points);
                }
            }
            return _pointsByDifficultyDict;
        }
    }
    public System.Collections.Generic.List<float> needPointsForPrize = new System.Collections.Generic.List<float>();
    [UnityEngine.HideInInspector]
    public System.Collections.Generic.List<Reward> rewards = new System.Collections.Generic.List<Reward>();
}
[System.Serializable]
public class StuffingPrefab {
    [UnityEngine.SerializeField]
    private string path1;
    [UnityEngine.SerializeField]
    private string path2;
    [UnityEngine.SerializeField]
    private string guid = string.Empty;
    public string Guid {
        get {
            return guid;
        }
    }
    /// <summary>
    /// Loads the asset at the normalized Path.
    /// </summary>
    public UnityEngine.Object Load() {
        return ResourcesLoader.Load(Path);
    }
    /// <summary>
    /// Drops the first character of path2 and turns backslashes into forward slashes: \Cars\Body
    /// becomes Cars/Body. An empty path2 makes Substring throw.
    /// </summary>
    public string Path {
        get {
            return path2.Substring(1).Replace('\\', '/');
        }
        set {}
    }
}
