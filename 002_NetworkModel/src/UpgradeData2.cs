/*
 * Turns upgrade tables loaded from an XML resource into car performance changes, prices and GUI
 * values. ReloadTables reads every named table and copies the share and part-effect tables into
 * fixed arrays indexed by category, effect and grade. It also empties the per-car quota and race
 * caches, which GetQuotas and GetRaceModifications refill on demand. UpgradeList wraps the network
 * Upgrades model, keeping six cards per category and storing the model as Thrift bytes when Unity
 * serializes it. ApplyUpgrades adds up each installed card's part effect, share and car quota into
 * per-effect bonuses and writes them onto a new CarDesc filled from the stock one. The price,
 * availability and GUI helpers read the same tables and the current settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NetworkModel;
using CarX;
using Thrift.Transport;
using static Xml2Table;

public static class UpgradeData2
{
	/// <summary>
	/// Resource path handed to Xml2Table.LoadXmlFromResources in ReloadTables; every table below
	/// comes from this one asset.
	/// </summary>
	public static string xmlPath = "UpgradeDataXml";
#region Tables
	/// <summary>
	/// Raw tables set by ReloadTables. share, parts and quota decide dataIsLoaded. share and parts
	/// are also copied into the fast arrays, so code that reads share_values or parts_values sees a
	/// table change only after a reload.
	/// </summary>
	public static XmlTable<float> share;
	public static XmlTable<float> parts;
	public static XmlTable<float> quota;
	public static XmlTable<float> upgradeBasePrice;
    public static XmlTable<float> upgradeModPrice;
    public static XmlTable<float> upgradeClassPrice;
    public static XmlTable<float> boosterData;
    public static XmlTable<int> rewardsData;
    public static XmlTable<float> raceModifications;
    public static XmlTable<int> onlineLadder;

	public static bool dataIsLoaded
	{
		get
		{
			// Only these three tables are checked; the remaining seven are assumed to have loaded
			// with them.
			return share!=null && parts!=null && quota!=null;
		}
	}

	/// <summary>
	/// Called at the start of ApplyUpgrades, GetPartPrice and GetSystemPrice so the first use loads
	/// the tables; once loaded it does nothing, and a fresh load needs an explicit ReloadTables.
	/// </summary>
	public static void CheckLoaded()
	{
		if(!dataIsLoaded)
		{
			ReloadTables();
		}
	}

	public static void ReloadTables()
	{
		// One parsed document feeds all ten GetTable calls, each selecting a table by its name
		// inside the XML.
		XmlData doc = Xml2Table.LoadXmlFromResources(xmlPath);

		share = GetTable<float>(doc, "UpgradeShare");
		parts = GetTable<float>(doc, "UpgradePartEffect");
		quota = GetTable<float>(doc, "UpgradeQuota");
		upgradeBasePrice = GetTable<float>(doc, "UpgradeBasePrice");
		upgradeModPrice = GetTable<float>(doc, "UpgradeModPrice");
        upgradeClassPrice = GetTable<float>(doc, "UpgradeClassPrice");
        boosterData = GetTable<float>(doc, "BoosterData");
        rewardsData = GetTable<int>(doc, "RewardsData");
        raceModifications = GetTable<float>(doc, "RaceModifications");
        onlineLadder = GetTable<int>(doc, "OnlineLadder");
		// These must run after the table loads because they read share and parts. The caches are
		// cleared so that later GetQuotas and GetRaceModifications calls reread car rows from the
		// new tables instead of returning old arrays.
		UpdateShare();
		UpdateParts();
		cars_quota.Clear();
        cars_race_modif.Clear();
        // Local time of the last completed reload.
        loadedTimestamp = DateTime.Now;
	}
#endregion
#region Fast tables
	// from the xml data
	static float[,] share_values = new float[(int)UpgradeCategory.Last,(int)UpgradeEffect.Last];
	/// <summary>
	/// parts_values is [category, grade], 7 by 8; like share_values it holds only zeros until the
	/// first ReloadTables.
	/// </summary>
	static float[,] parts_values = new float[(int)UpgradeCategory.Last,(int)UpgradeGrade.Last];
	/// <summary>
	/// Per-car quota rows keyed by car id: filled on first GetQuotas for that car, emptied by
	/// ReloadTables.
	/// </summary>
	static Dictionary<string,float[]> cars_quota = new Dictionary<string, float[]>();
    /// <summary>
    /// Per-car race modification rows, filled by GetRaceModifications and emptied by ReloadTables
    /// in the same way.
    /// </summary>
    static Dictionary<string, float[]> cars_race_modif = new Dictionary<string, float[]>();

	/// <summary>
	/// The seven real categories are Engine to Nitro. Loops run cat &lt;= Nitro and arrays are
	/// sized by Last, so the aliases below all equal 7 and never index a row.
	/// </summary>
	public enum UpgradeCategory { Engine=0, Induction=1, Intake=2, Drivetrain=3, Tires=4, Weight=5, Nitro=6, Last=7,
		// Other names callers use for the end of the categories.
		Count=Last, CarBody=Last, NonAssemble=Last }
	/// <summary>
	/// Names double as column names in the share and quota tables via ToString. NitroTorqueDefault
	/// is read only from quota, because UpdateShare stops before it.
	/// </summary>
	public enum UpgradeEffect { Torque=0, ShiftTime=1, Grip=2, Weight=3, NitroTorque=4, NitroDuration=5, TurboPressure=6, FrontDownForce=7, RearDownForce = 8, NitroTorqueDefault = 9, Last=10 }
	/// <summary>
	/// Grades are ordered from lowest to highest; comparisons such as grade &lt; Race in
	/// isUpgradable and iGrade &gt; curGrade in GetAvailableUpgrade depend on this order.
	/// </summary>
	public enum UpgradeGrade { Nothing=0, Common=1, Uncommon=2, Street=3, Race=4, Pro=5, Prototype=6, Silver=7, Last=8,
		// Other names callers use for the end of the grades.
		Blueprint=Last, MaxCorrectUpradeGrade=Last, Gold5=Last }
    /// <summary>
    /// Columns of the RaceModifications table. The Base values are added as they are, and Torque,
    /// Weight and Grip scale the summed upgrade factor in ApplyUpgrades.
    /// </summary>
    public enum RaceModification { BaseTorque = 0, BaseWeight = 1, BaseGrip = 2, Torque = 3, Weight = 4, Grip = 5, Last = 6 }
	public enum PartPriceType { Install=0, Demount=1, Sell=2 }

    /// <summary>
    /// The one grade IsPremiumGrade accepts and the highest grade GetAvailableUpgrade searches
    /// from.
    /// </summary>
    public const UpgradeGrade LessPremiumUpgrade = UpgradeGrade.Silver;
    /// <summary>
    /// Upper grade used by MaxUpgrades and RandomUpgradeGrade.
    /// </summary>
    public static UpgradeGrade maxGrade = UpgradeGrade.Pro;
    public static UpgradeGrade minGrade = UpgradeGrade.Nothing;

    public static DateTime loadedTimestamp;

	static void UpdateShare()
	{
		// Fills share_values for effects Torque through RearDownForce; the NitroTorqueDefault cell
		// stays 0, so the effect loop in ApplyUpgrades adds nothing for it.
		for(UpgradeCategory cat = UpgradeCategory.Engine; cat <= UpgradeCategory.Nitro; cat++)
		{
			for(UpgradeEffect effect = UpgradeEffect.Torque; effect < UpgradeEffect.NitroTorqueDefault; effect++)
			{
				share_values[(int)cat,(int)effect] = share.GetValue(cat.ToString(), effect.ToString());
			}
		}
	}

	static void UpdateParts()
	{
        for (UpgradeCategory cat = UpgradeCategory.Engine; cat <= UpgradeCategory.Nitro; cat++)
		{
			for(UpgradeGrade grade = UpgradeGrade.Nothing; grade < UpgradeGrade.Last; grade++)
			{
				// Grade Nothing is set to 0 without a table lookup, so the table needs no Nothing
				// column and a Nothing card never adds an effect.
				parts_values[(int)cat,(int)grade] = grade == UpgradeGrade.Nothing ? 0f : parts.GetValue(cat.ToString(), grade.ToString());
			}
		}
	}

	/// <summary>
	/// Reads all ten effect columns of the car's row, including NitroTorqueDefault, which
	/// ApplyUpgrades uses as base nitro torque, then caches the array under carId.
	/// </summary>
	static float[] ReadQuotasForCar(string carId)
	{
		float[] carQuota = new float[(int)UpgradeEffect.Last];
		for(UpgradeEffect effect = UpgradeEffect.Torque; effect < UpgradeEffect.Last; effect++)
		{
			carQuota[(int)effect] = quota.GetValue(carId, effect.ToString());
		}
        cars_quota[carId] = carQuota;
		return carQuota;
	}

    /// <summary>
    /// Reads the six RaceModification columns of the car's row and caches them under carId.
    /// </summary>
    static float[] ReadRaceModifForCar(string carId)
    {
        float[] modif = new float[(int)RaceModification.Last];
        for (RaceModification mod = RaceModification.BaseTorque; mod < RaceModification.Last; mod++)
        {
            modif[(int)mod] = raceModifications.GetValue(carId, mod.ToString());
        }
        cars_race_modif[carId] = modif;
        return modif;
    }
    #endregion
    #region Serialized upgrades
    /// <summary>
    /// Unity serializes only saveModel, so the Upgrades model crosses serialization as Thrift bytes
    /// through the two callbacks below.
    /// </summary>
    [Serializable]
    public class UpgradeList : ISerializationCallbackReceiver
    {
        /// <summary>
        /// The live model that every member reads and writes; ToNetworkModel returns this same
        /// instance, so callers see and make changes through it.
        /// </summary>
        Upgrades model = new Upgrades();

        [SerializeField]
        private List<byte> saveModel = new List<byte>();

        /// <summary>
        /// Every Fill builds lists of maxRaceUpgrades cards. Race lists use all six slots; other
        /// lists grade only the first maxDefaultUpgrades and keep the last slot at Nothing.
        /// </summary>
        public static int maxRaceUpgrades = 6;
        public static int maxDefaultUpgrades = 5;

        /// <summary>
        /// The race flag is set before Fill, which leaves six Nothing cards in each category.
        /// </summary>
        public UpgradeList( bool raceMode = false )
        {
            model.RaceMod = raceMode;
            Fill(UpgradeGrade.Nothing);
        }

        /// <summary>
        /// Flags go into the model first. Fill then builds six Nothing cards per category, and
        /// UpateList overwrites the leading slots with newModel's cards, so newModel's lists may be
        /// shorter than six but not longer.
        /// </summary>
        public UpgradeList( Upgrades newModel)
        {
            turboCharged = newModel.TurboCharged;
            nitroSystem = newModel.NitroSystem;
            raceMod = newModel.RaceMod;

            Fill(UpgradeGrade.Nothing);

            UpateList(model.Engine, newModel.Engine);
            UpateList(model.Induction, newModel.Induction);
            UpateList(model.Intake, newModel.Intake);
            UpateList(model.Drivetrain, newModel.Drivetrain);
            UpateList(model.Tires, newModel.Tires);
            UpateList(model.Weight, newModel.Weight);
            UpateList(model.Nitro, newModel.Nitro);
        }

        /// <summary>
        /// Overwrites by index; slots past newList.Count keep the value they had.
        /// </summary>
        static void UpateList(List<UpgradeCard> list, List<UpgradeCard> newList)
        {
            for (int i = 0; i < newList.Count; i++)
            {
                list[i] = newList[i];
            }
        }

        /// <summary>
        /// Copies the new cards, then resets every remaining slot up to six to Nothing, keeping
        /// that slot's category. For example, with a five-card newList, slot 5 is reset if it held
        /// a grade. The list must already have six entries.
        /// </summary>
        static void UpatePrevousList(List<UpgradeCard> list, List<UpgradeCard> newList)
        {
            int i = 0;
            for (; i < newList.Count; i++)
            {
                list[i] = newList[i];
            }
            const int newGrade = (int)UpgradeData2.UpgradeGrade.Nothing;
            for(; i<maxRaceUpgrades; i++)
            {
                if(list[i].Grade!=newGrade)
                {
                    list[i] = new UpgradeCard(list[i].Category, newGrade);
                }
            }
        }

        /// <summary>
        /// Unlike the constructor, this reuses the existing lists, so each category must already
        /// hold six cards, as Fill leaves them.
        /// </summary>
        public void Update( Upgrades newModel )
        {
            turboCharged = newModel.TurboCharged;
            nitroSystem = newModel.NitroSystem;
            raceMod = newModel.RaceMod;

            UpatePrevousList(model.Engine, newModel.Engine);
            UpatePrevousList(model.Induction, newModel.Induction);
            UpatePrevousList(model.Intake, newModel.Intake);
            UpatePrevousList(model.Drivetrain, newModel.Drivetrain);
            UpatePrevousList(model.Tires, newModel.Tires);
            UpatePrevousList(model.Weight, newModel.Weight);
            UpatePrevousList(model.Nitro, newModel.Nitro);
        }

        public Upgrades ToNetworkModel()
        {
            return model;
        }

        /// <summary>
        /// Unity calls this before writing the object; the current model is encoded with Thrift and
        /// replaces saveModel.
        /// </summary>
        public void OnBeforeSerialize()
        {
            byte[] serialized = TMemoryBuffer.Serialize(model);
            saveModel = new List<byte>( serialized );
        }

        /// <summary>
        /// An empty byte list or a null decode result leaves model as it was, whether that is the
        /// initial model or an earlier one.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if(saveModel.Count>0)
            {
                Upgrades loaded = TMemoryBuffer.DeSerialize<Upgrades>(saveModel.ToArray());
                if(loaded!=null)
                {
                    model = loaded;
                }
            }
        }

        /// <summary>
        /// Uses a non-race list, so each category gets five cards at grade and a sixth at Nothing;
        /// CreateUpgrades(Street) yields five Street cards and one Nothing per category.
        /// </summary>
        public static Upgrades CreateUpgrades( UpgradeGrade grade = UpgradeGrade.Nothing )
        {
            var u = new UpgradeList(false);
            u.Fill(grade);
            return u.model;
        }

        /// <summary>
        /// The first maxUpgradeCount cards get cardGrade and the rest, up to six, get Nothing. For
        /// example, a race list gives six cards at cardGrade, and a non-race list gives five plus
        /// one Nothing.
        /// </summary>
        List<UpgradeCard> Fill( UpgradeCategory cardCategory, UpgradeGrade cardGrade )
        {
            var list = new List<UpgradeCard>(maxRaceUpgrades);
            int i = 0;
            int g = (int)cardGrade;
            for(; i<maxUpgradeCount; i++)
            {
                list.Add(new UpgradeCard((int)cardCategory, g));
            }
            g = (int)UpgradeGrade.Nothing;
            for (; i < maxRaceUpgrades; i++)
            {
                list.Add(new UpgradeCard((int)cardCategory, g));
            }
            return list;
        }

        /// <summary>
        /// Replaces all seven lists with new ones; the turbo, nitro and race flags stay as they
        /// are.
        /// </summary>
        public void Fill( UpgradeGrade grade = UpgradeGrade.Nothing )
        {
            model.Engine = Fill(UpgradeCategory.Engine, grade);
            model.Induction = Fill(UpgradeCategory.Induction, grade);
            model.Intake = Fill(UpgradeCategory.Intake, grade);
            model.Drivetrain = Fill(UpgradeCategory.Drivetrain, grade);
            model.Tires = Fill(UpgradeCategory.Tires, grade);
            model.Weight = Fill(UpgradeCategory.Weight, grade);
            model.Nitro = Fill(UpgradeCategory.Nitro,grade);
        }

        /// <summary>
        /// Returns the model's own list, not a copy. Any category outside Engine to Nitro returns
        /// null, so Count, CountNot, SetUpgrade, MinGrade and MaxGrade must be given one of those
        /// seven.
        /// </summary>
        public List<UpgradeCard> values( UpgradeCategory cat )
        {
            switch(cat)
            {
                case UpgradeCategory.Engine: return model.Engine;
                case UpgradeCategory.Induction: return model.Induction;
                case UpgradeCategory.Intake: return model.Intake;
                case UpgradeCategory.Drivetrain: return model.Drivetrain;
                case UpgradeCategory.Tires: return model.Tires;
                case UpgradeCategory.Weight: return model.Weight;
                case UpgradeCategory.Nitro: return model.Nitro;
                default: return null;
            }
        }

        public bool turboCharged { 
            // Reads true when the flag is set, in race mode, or when any Induction card is graded.
            // The setter writes only the flag, so assigning false can still read back true.
            get { return model.TurboCharged || raceMod || CountNot(UpgradeCategory.Induction, UpgradeGrade.Nothing)>0;  }
            set { model.TurboCharged = value; } 
        }
        public bool nitroSystem { 
            // Same rule as turboCharged, using Nitro cards instead of Induction cards.
            get { return model.NitroSystem || raceMod || CountNot(UpgradeCategory.Nitro, UpgradeGrade.Nothing)>0; }
            set { model.NitroSystem = value; } 
        }
        public bool raceMod { 
            get { return model.RaceMod; }
            set { model.RaceMod = value; } 
        }
        public int maxUpgradeCount { 
            // Six in race mode, five otherwise; sets how many leading slots Fill grades and
            // MinGrade and MaxGrade scan.
            get { return raceMod ? maxRaceUpgrades : maxDefaultUpgrades; }
        }

        public UpgradeList MaxUpgrades()
        {
            // Grades every active slot at maxGrade and returns this same list so calls can be
            // chained.
            Fill(maxGrade);
            return this;
        }

        /// <summary>
        /// Scans every slot, including the sixth Nothing slot of non-race lists. After
        /// CreateUpgrades(Street), Count(Engine, Nothing) is 1.
        /// </summary>
        public int Count( UpgradeCategory category, UpgradeGrade grade )
        {
            int count = 0;
            var list = values(category);
            int imax = list.Count;
            for (int i = 0; i < imax; i++)
            {
                if (list[i].Grade == (int)grade)
                    ++count;
            }
            return count;
        }

        /// <summary>
        /// Counts graded slots when given Nothing; the turbo and nitro getters rely on it that way.
        /// </summary>
        public int CountNot(UpgradeCategory category, UpgradeGrade grade)
        {
            int count = 0;
            var list = values(category);
            int imax = list.Count;
            for (int i = 0; i < imax; i++)
            {
                if (list[i].Grade != (int)grade)
                    ++count;
            }
            return count;
        }

        /// <summary>
        /// slotIdx must lie within the category's six slots; the new card takes the category passed
        /// in.
        /// </summary>
        public void SetUpgrade(UpgradeCategory category, UpgradeGrade grade, int slotIdx)
        {
            var list = values(category);
            list[slotIdx] = new UpgradeCard((int)category, (int)grade);
        }

        /// <summary>
        /// Looks only at the first maxUpgradeCount slots, so a non-race list's idle sixth slot does
        /// not pull the result down. Five Street cards and one trailing Nothing give Street.
        /// </summary>
        public UpgradeGrade MinGrade(UpgradeCategory category)
        {
            int minGrade = int.MaxValue;
            var list = values(category);
            for (int i = 0; i < maxUpgradeCount; i++)
            {
                minGrade = Mathf.Min(minGrade, list[i].Grade);
            }
            return (UpgradeGrade)minGrade;
        }

        /// <summary>
        /// Like MinGrade, this scans only the first maxUpgradeCount slots.
        /// </summary>
        public UpgradeGrade MaxGrade(UpgradeCategory category)
        {
            int maxGrade = int.MinValue;
            var list = values(category);
            for (int i = 0; i < maxUpgradeCount; i++)
            {
                maxGrade = Mathf.Max(maxGrade, list[i].Grade);
            }
            return (UpgradeGrade)maxGrade;
        }
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Output of ApplyUpgrades: the stock and upgraded descriptions, the torque curve used under
    /// nitro, and the nitro duration and count.
    /// </summary>
    public class Result
    {
        public CarDesc stockCarDescr;
        public CarDesc carDescr;
        public CarDesc.TorqueCurveSample[] nitroTorque;
        public float nitroDuration = 0f;
        public int nitroCount = 0;
    }
    
	/// <summary>
	/// A cache miss reads the row and stores it. The returned array is the cached one, so edits to
	/// it last until ReloadTables. This path does not call CheckLoaded, so quota must already be
	/// loaded.
	/// </summary>
	public static float[] GetQuotas( string carId )
	{
		float[] quota = null;
		cars_quota.TryGetValue(carId, out quota);
		if(quota==null)
		{
			quota = ReadQuotasForCar(carId);
		}
		return quota;
	}
    
    /// <summary>
    /// Same caching as GetQuotas, over the raceModifications table.
    /// </summary>
    public static float[] GetRaceModifications(string carId)
    {
        float[] modif = null;
        cars_race_modif.TryGetValue(carId, out modif);
        if (modif == null)
        {
            modif = ReadRaceModifForCar(carId);
        }
        return modif;
    }

	/// <summary>
	/// Reads the fast array without CheckLoaded, so it returns 0 until the first ReloadTables.
	/// </summary>
	public static float GetShareEffect( UpgradeCategory cat, UpgradeEffect effect )
	{
		return share_values[(int)cat, (int)effect];
	}

	/// <summary>
	/// Also a fast-array read, which gives 0 for Nothing or before any load.
	/// </summary>
	public static float GetPartEffect( UpgradeCategory cat, UpgradeGrade grade )
	{
		return parts_values[(int)cat,(int)grade];
	}

    public static bool IsPremiumGrade(UpgradeGrade grade)
    {
        return grade == LessPremiumUpgrade;
    }

    /// <summary>
    /// Uses the CarX car's name as the table row key and its current CarDesc as the stock
    /// description.
    /// </summary>
    public static Result ApplyUpgrades(CarX.Car car, UpgradeList upgradeList, Opponents.Quota quota)
    {
        var carName = car.name;
        CarDesc carDescr;
        car.GetCarDesc(out carDescr);
        return ApplyUpgrades(carDescr, carName, upgradeList, quota);
    }

    /// <summary>
    /// Scratch arrays shared by every ApplyUpgrades call and zeroed at its start; results must be
    /// taken from the returned Result, not from these arrays.
    /// </summary>
    static float[] upgradeEffects_preallock = new float[(int)UpgradeEffect.Last];
    static float[] upgradeFactor_preallock = new float[(int)UpgradeEffect.Last];

    public static Result ApplyUpgrades( CarDesc carDescr, string carName, UpgradeList upgradeList, Opponents.Quota quotaInfo )
    {
        // With no quotaInfo, the multiplier is 1, nothing is forced, both Induction and Nitro
        // cards count, and the turbo is applied from the list's flag. With quotaInfo, defaultTurbo
        // is the opposite of forceTurbo, so Induction cards and turbo count only when racing or
        // forced; Nitro follows the same pattern.
        float upgradesValue = 1f;
        bool forceTurbo = false;
        bool forceNitro = false;
        bool defaultTurbo = false;
        bool defaultNitro = false;
        if (quotaInfo != null)
        {
            upgradesValue = quotaInfo.upgradesValue;
            forceTurbo = upgradeList.raceMod || quotaInfo.forcedTurbo;
            forceNitro = upgradeList.raceMod || quotaInfo.forcedNitro;
            defaultTurbo = !forceTurbo;
            defaultNitro = !forceNitro;
        }

        // The tables must be loaded before GetQuotas and the fast arrays are read.
        CheckLoaded();

        Result result = new Result();
        CarDesc upgradedCarDesc = new CarDesc();
        upgradedCarDesc.CopyFrom(carDescr);

		// calculate upgrade bonus
        float[] upgradeEffects = upgradeEffects_preallock;
        float[] upgradeFactor = upgradeFactor_preallock;
        for (UpgradeEffect effect = UpgradeEffect.Torque; effect < UpgradeEffect.Last; effect++)
		{
            upgradeEffects[(int)effect] = 0f;
            upgradeFactor[(int)effect] = 0f;
		}
		
		// The quota row for this car name supplies a per-effect scale and the base nitro torque.
		float[] quota = GetQuotas(carName);

		for (UpgradeCategory cat = UpgradeCategory.Engine; cat <= UpgradeCategory.Nitro; cat++)
		{
			if(cat == UpgradeCategory.Induction && defaultTurbo)
				continue;
            if (cat == UpgradeCategory.Nitro && defaultNitro)
				continue;

            var upgradeCards = upgradeList.values(cat);
            int upgradeCount = upgradeCards.Count;
            // Every slot is read, but Nothing cards are skipped, so idle slots add nothing.
            for(int i=0; i<upgradeCount; i++)
			{
                var grade = (UpgradeGrade)upgradeCards[i].Grade;
				if(grade == UpgradeGrade.Nothing)
					continue;
				
				float gradeFactor = GetPartEffect(cat, grade);
				
				for (UpgradeEffect effect = UpgradeEffect.Torque; effect < UpgradeEffect.Last; effect++)
				{
					float share = GetShareEffect(cat, effect);
					float fullQuota = quota[(int)effect] * upgradesValue;
					// upgradeFactor leaves out the car quota, while upgradeEffects includes it.
					// For example, quota 0.2, upgradesValue 1, gradeFactor 0.5 and share 0.4 add
					// 0.2 to the factor and 0.04 to the effect.
					upgradeFactor[(int)effect] += upgradesValue * gradeFactor * share;
					upgradeEffects[(int)effect] += fullQuota * gradeFactor * share;
				}
			}
		}

        // Negative downforce sums are clamped to 0 before the race terms, so upgrades never reduce
        // downforce.
        upgradeEffects[(int)UpgradeEffect.FrontDownForce] = Math.Max(0, upgradeEffects[(int)UpgradeEffect.FrontDownForce]);
        upgradeEffects[(int)UpgradeEffect.RearDownForce] = Math.Max(0, upgradeEffects[(int)UpgradeEffect.RearDownForce]);
        
        if (upgradeList.raceMod)
        {
            var modif = GetRaceModifications(carName);
            // In race mode each main effect gains factor times its RaceModification scale plus the
            // Base value; these terms are not clamped.
            upgradeEffects[(int)UpgradeEffect.Torque] += upgradeFactor[(int)UpgradeEffect.Torque] * modif[(int)RaceModification.Torque] + modif[(int)RaceModification.BaseTorque];
            upgradeEffects[(int)UpgradeEffect.Weight] += upgradeFactor[(int)UpgradeEffect.Weight] * modif[(int)RaceModification.Weight] + modif[(int)RaceModification.BaseWeight];
            upgradeEffects[(int)UpgradeEffect.Grip] += upgradeFactor[(int)UpgradeEffect.Grip] * modif[(int)RaceModification.Grip] + modif[(int)RaceModification.BaseGrip];
        }

		// apply upgrades
        for(int i=0; i< upgradedCarDesc.engine.torqueCurveSamples.Length; i++)
        {
            // Torque scales each sample by 1 plus the effect, so an effect of 0.04 raises 300 to
            // 312.
            upgradedCarDesc.engine.torqueCurveSamples[i].torque += upgradedCarDesc.engine.torqueCurveSamples[i].torque * upgradeEffects[(int)UpgradeEffect.Torque];
        }

        if (!defaultTurbo)
        {
            // Inside this branch the turbo is turned on and its pressure scaled by 1 plus the
            // TurboPressure effect.
            if ( upgradeList.turboCharged || forceTurbo)
            {
                upgradedCarDesc.engine.turboCharged = true;
                upgradedCarDesc.engine.turboPressure += upgradedCarDesc.engine.turboPressure * upgradeEffects[(int)UpgradeEffect.TurboPressure];
            }
        }

        // Shift delay and mass scale by 1 plus their effect, so a negative effect lowers them.
        upgradedCarDesc.gearBox.gearShiftingDelay += upgradedCarDesc.gearBox.gearShiftingDelay*upgradeEffects[(int)UpgradeEffect.ShiftTime];
		upgradedCarDesc.weight.mass += upgradedCarDesc.weight.mass*upgradeEffects[(int)UpgradeEffect.Weight];

        // Downforce effects are added as absolute values instead of as ratios.
        upgradedCarDesc.aero.frontDownforce += upgradeEffects[(int)UpgradeEffect.FrontDownForce];
        upgradedCarDesc.aero.rearDownforce += upgradeEffects[(int)UpgradeEffect.RearDownForce];

        // Nitro is built when not defaulted and either the nitro system exists, the nitro torque
        // effect is positive, or it is forced.
        if (!defaultNitro && ( upgradeList.nitroSystem || upgradeEffects[(int)UpgradeEffect.NitroTorque] > 0f || forceNitro))
        {
            // The car's base nitro torque is added on top of the upgrade sum. The nitro curve then
            // adds that flat torque to each already upgraded sample and keeps its rpm.
            upgradeEffects[(int)UpgradeEffect.NitroTorque] += quota[(int)UpgradeEffect.NitroTorqueDefault];
            var stock = upgradedCarDesc.engine.torqueCurveSamples;
            var torqueSamples = new CarDesc.TorqueCurveSample[stock.Length];
            for(int i=0; i<stock.Length; i++)
            {
                torqueSamples[i] = new CarDesc.TorqueCurveSample();
                torqueSamples[i].torque = stock[i].torque + upgradeEffects[(int)UpgradeEffect.NitroTorque];
                torqueSamples[i].rpm = stock[i].rpm;
            }
            result.nitroTorque = torqueSamples;
            // An effect of 0.5 with the default 3 gives a duration of 4.5.
            result.nitroDuration = defaultNitroDuration * (1f + upgradeEffects[(int)UpgradeEffect.NitroDuration]);
            // Count is 1 only when the final nitro torque, base included, is positive.
            result.nitroCount = upgradeEffects[(int)UpgradeEffect.NitroTorque] > 0f ? 1 : 0;
        }
        else
        {
            // Without nitro, the nitro curve is the upgraded curve array itself.
            result.nitroTorque = upgradedCarDesc.engine.torqueCurveSamples;
            result.nitroDuration = 0f;
            result.nitroCount = 0;
        }

        // Grip starts from the stock multiplier, not the upgraded copy, so a 0.1 effect on 1.0
        // gives 1.1.
        upgradedCarDesc.frontTyre.frictionMultiplier = carDescr.frontTyre.frictionMultiplier * (1f + upgradeEffects[(int)UpgradeEffect.Grip]);
		upgradedCarDesc.rearTyre.frictionMultiplier = carDescr.rearTyre.frictionMultiplier * (1f + upgradeEffects[(int)UpgradeEffect.Grip]);

        result.stockCarDescr = carDescr;
        result.carDescr = upgradedCarDesc;
		
		return result;
	}
    
	/// <summary>
	/// Prices a single card by its own category and grade.
	/// </summary>
	public static Money GetPartPrice(UpgradeCard card, string carName, bool isRaceCar, bool skipCarUpgrades = false)
    {
        return GetPartPrice((UpgradeCategory)card.Category, (UpgradeGrade)card.Grade, carName, isRaceCar, skipCarUpgrades );
    }

	/// <summary>
	/// Adds each card's price to summ, starting from zero when summ is null; Nothing cards add
	/// zero.
	/// </summary>
	static Money GetPartPrice(List<UpgradeCard> cards, string carName, bool isRaceCar, Money summ = null )
	{
        if (summ == null)
            summ = new Money();
		for(int i=0; i<cards.Count; i++)
		{
            summ += GetPartPrice(cards[i], carName, isRaceCar, true );
		}
		return summ;
	}
    
	public static Money GetPartsInstallPrice(UpgradeList upgrades, string carName, bool isRaceCar)
	{
		return GetPartsInstallPrice(upgrades.ToNetworkModel(), carName, isRaceCar);
	}

	/// <summary>
	/// Adds up the part prices of all cards in all seven categories; turbo and nitro system prices
	/// are not included.
	/// </summary>
	public static Money GetPartsInstallPrice(Upgrades upgrades, string carName, bool isRaceCar)
	{
		Money installPrice = new Money();
        installPrice = GetPartPrice(upgrades.Drivetrain, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Engine, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Induction, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Intake, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Nitro, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Tires, carName, isRaceCar, installPrice);
        installPrice = GetPartPrice(upgrades.Weight, carName, isRaceCar, installPrice);
		return installPrice;
	}

    /// <summary>
    /// Nothing is free. Otherwise the price is the class and grade base price times the category
    /// mod, scaled by maxRaiting over minMaxClassRaiting. For example, 100 times 1.5 times 500 over
    /// 250 gives 300 in Money's first amount. The car must be known to InfoCarData.
    /// </summary>
    public static Money GetPartPrice(UpgradeCategory category, UpgradeGrade grade, string carName, bool isRaceCar, bool skipCarUpgrades = false)
    {
        CheckLoaded();

        if (grade == UpgradeGrade.Nothing)
        {
            return new Money();
        }
        // part price
        InfoCarData.CarInfo car = InfoCarData.instance.CarInfoByName(carName);
        string carClass = car.carClass.ToString();
        float basePrice = upgradeBasePrice.GetValue(carClass, grade.ToString());
        float carMod = upgradeModPrice.GetValue(category.ToString(), "Mod");
        var raiting = isRaceCar ? car.raceRaiting : car.defaultRaiting;
        float minMaxClassRaiting = raiting.minMaxClassRaiting;
        float maxRaiting = raiting.maxRaiting;
        Money retMoney = new Money(basePrice * carMod * maxRaiting / minMaxClassRaiting, 0.0);
        
        return retMoney;
    }

    /// <summary>
    /// Induction costs 0.08 times the Common base price, scaled by the stock rating with turbo over
    /// the plain stock rating, cut to an int in Money's second amount: 1000, 110 and 100 give 88.
    /// Nitro costs three times the base price scaled by its own rating, in the first amount. Other
    /// categories cost nothing.
    /// </summary>
    public static Money GetSystemPrice(UpgradeCategory category, string carName, bool isRaceCar)
    {
        CheckLoaded();

        InfoCarData.CarInfo car = InfoCarData.instance.CarInfoByName(carName);
        string carClass = car.carClass.ToString();
        float basePrice = upgradeBasePrice.GetValue(carClass, UpgradeGrade.Common.ToString() );
        var raiting = isRaceCar ? car.raceRaiting : car.defaultRaiting;

        if(category == UpgradeCategory.Induction)
        {
            float stockItemRaiting = raiting.stockRaitingWithTurbo;
            int price = (int)(0.08f * basePrice * stockItemRaiting / raiting.stockRaiting);
            return new Money(0, price);
        }
        else if (category == UpgradeCategory.Nitro)
        {
            float stockItemRaiting = raiting.stockRaitingWithNitro;
            return new Money(3f * basePrice * stockItemRaiting / raiting.stockRaiting, 0);
        }
        return new Money();
    }

    /// <summary>
    /// System prices follow the turboCharged and nitroSystem getters, so race-mode lists always
    /// include both.
    /// </summary>
    public static Money GetPartsInstallPriceFull(UpgradeList upgrades, string carName, bool isRaceCar)
    {
        Money installPrice = new Money();
        if (upgrades.turboCharged)
        {
            installPrice += GetSystemPrice( UpgradeCategory.Induction, carName, isRaceCar);
        }
        if(upgrades.nitroSystem)
        {
            installPrice += GetSystemPrice( UpgradeCategory.Nitro, carName, isRaceCar);
        }
        installPrice += GetPartsInstallPrice(upgrades, carName, isRaceCar);
        return installPrice;
    }

	public static DateTime GetPartInstallDate( UpgradeCategory category, UpgradeGrade grade, string carName  )
	{
        // Ignores its arguments and returns one minute from the current local time.
        return System.DateTime.Now.AddMinutes(1.0f);
	}

	public static UpgradeGrade RandomUpgradeGrade()
	{
		// Unity's integer Random.Range excludes its upper bound, so this yields Common through
		// maxGrade, never Nothing.
		return (UpgradeGrade)UnityEngine.Random.Range(1, (int)maxGrade + 1 );
	}

	public static UpgradeCategory RandomUpgradeCategory()
	{
		// The upper bound is excluded, so this yields Engine through Nitro.
		return (UpgradeCategory)UnityEngine.Random.Range((int)UpgradeCategory.Engine, (int)UpgradeCategory.Last);
	}

    /// <summary>
    /// The tyre type must be one of these keys; a missing key makes the dictionary indexer throw.
    /// </summary>
    public static Dictionary<TyreType, float> tyreCoeff = new Dictionary<TyreType, float>()
    {
        {TyreType.None,  1f},
        {TyreType.DOT,   1.045f },
        {TyreType.MOR,   1.085f }
    };

    /// <summary>
    /// Used by GripGUI; the gear type must be one of these four keys.
    /// </summary>
    public static Dictionary<GearType, float> driveCoeff = new Dictionary<GearType, float>()
    {
        {GearType.RWD,   0.8f},
        {GearType.FWD,   0.6f},
        {GearType.AWD,   1f },
        {GearType.None,  1f }
    };


    /// <summary>
    /// Base nitro duration that ApplyUpgrades multiplies by 1 plus the NitroDuration effect.
    /// </summary>
    public static float defaultNitroDuration = 3f;
    public static int defaultNitroCount = 0;
    public static float defaultGrip = 1f;

    public static float AbsoluteGrip(float tyreWidth, float tyreProfile, float discDiam, TyreType tyreType)
    {
        // Width times wheel diameter in metres times the tyre factor. A 195/30 R16 None tyre gives
        // about 195 × 0.5234 ≈ 102.1.
        return tyreWidth * WheelDiam(tyreWidth, tyreProfile, discDiam) * tyreCoeff[tyreType]; //tyre width mm, disk diametr inch
    }

    private static float WheelDiam(float tyreWidth, float tyreProfile, float discDiam)
    {
        // Disc inches become metres through 0.0254, and two sidewalls of profile percent of the
        // width in metres are added: 16 inches gives 0.4064, plus 2 × 0.30 × 0.195 = 0.117.
        return discDiam * 0.0254f + 2f * tyreProfile * 0.01f * (tyreWidth * 0.001f);
    }

    public static int GripGUI(CarDesc descr)
    {
        // Bounds for the percentage: about 102.1 for the smallest tyre and about 735.2 for the
        // largest MOR tyre.
        float minGrip = AbsoluteGrip(195f, 30f, 16f, TyreType.None);
        float maxGrip = AbsoluteGrip(425f, 80f, 36f, TyreType.MOR);

        float onlyTire = descr.rearTyre.frictionMultiplier;
        float currentGrip = AbsoluteGrip(descr.rearTyre.width, descr.rearTyre.profile, descr.rearTyre.discDiam, descr.rearTyre.tyreType);

        // The rear tyre's place between the bounds, rounded up to a percentage, is shifted by 12,
        // scaled by 13, the drive factor and the rear friction multiplier, and kept at least 1. A
        // minimum tyre on RWD with friction 1 gives 12 × 13 × 0.8 = 124.8, shown as 124.
        float gripPercent = Mathf.Ceil((currentGrip - minGrip) / (maxGrip - minGrip) * 100f);
        gripPercent = (gripPercent + 12f) * 13f * driveCoeff[(descr.transmission.gearType)]*onlyTire;

        return gripPercent > 1 ? (int)gripPercent : 1;
    }

    /// <summary>
    /// Reloads only when share or quota is missing. It then multiplies the Tires grip share by the
    /// car's Grip quota, read straight from the table, and by quotaMult and wheelTerm.
    /// </summary>
    public static float GetAdditionGripByWheelTerm(string carName, float wheelTerm, float quotaMult = 1f)
    {
        if (share == null || quota == null)
        {
            ReloadTables();
        }
        float share_value = GetShareEffect(UpgradeCategory.Tires, UpgradeEffect.Grip);
        float quota_value = quota.GetValue(carName, UpgradeEffect.Grip.ToString()) * quotaMult;
        float result = defaultGrip * wheelTerm * share_value * quota_value;
        return result;
    }

    #endregion

	static UpgradeData2()
	{
	}
//------------------------------------------------------------------------------
#region Upgrade methods
    private static bool HasUpgrades(List<UpgradeCard> upgrades)
    {
        // Any graded card in any slot counts.
        for (int i = 0; i < upgrades.Count; i++)
        {
            if (upgrades[i].Grade != (int)UpgradeGrade.Nothing)
                return true;
        }
        return false;
    }

    public static bool CarHasUpgrades(NetworkModel.Car car)
    {
        var upgrades = car.Upgrades;

        // Outside race mode, a nitro system, or a turbo on a car whose info is not isTC, counts as
        // an upgrade. Race mode skips these flags and looks only at the cards.
        if (!upgrades.RaceMod)
        {
            if (upgrades.NitroSystem || (upgrades.TurboCharged && !GameAssetLoader.Instance.CarXInfo(car.Model).isTC))
                return true;
        }
        
        return HasUpgrades(upgrades.Drivetrain) ||
            HasUpgrades(upgrades.Engine) ||
            HasUpgrades(upgrades.Induction) ||
            HasUpgrades(upgrades.Intake) ||
            HasUpgrades(upgrades.Tires) ||
            HasUpgrades(upgrades.Nitro) ||
            HasUpgrades(upgrades.Weight);
    }

    

    public static UpgradeGrade GetAvailableUpgrade(UpgradeCategory category)
    {
        // Without a current car nothing is available.
        if (Settings.Instance.currentCar == null)
            return UpgradeGrade.Nothing;
        string carName = Settings.Instance.currentCar.Model;
        bool isRace = Settings.Instance.currentCar.Upgrades.RaceMod;

        UpgradeData2.UpgradeList upgradeList = new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades);
        // The lowest grade among the active slots marks how far paid cards must go above it.
        UpgradeGrade curGrade = upgradeList.MinGrade(category);
        Dictionary<UpgradeCategory, Dictionary<UpgradeGrade, int>> freeList = Settings.Instance.GetFreeUpgradeCardsByClass(InfoCarData.CurrentCarClass().ToString());
        // The dictionary indexer throws if the class's free-card list has no entry for this
        // category.
        Dictionary<UpgradeGrade, int> freeCards = freeList[category];
        
        UpgradeGrade maxFreeGrade = UpgradeGrade.Nothing;

        bool isInduction = category == UpgradeCategory.Induction;
        bool isNitro = category == UpgradeCategory.Nitro;
        // A missing turbo or nitro system comes first: the answer is Common if its system price
        // can be afforded, otherwise Nothing.
        if ((isInduction && !new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades).turboCharged) || (isNitro && !new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades).nitroSystem))
        {
            Money price = GetSystemPrice(category, carName, isRace);
            if (price.CanIbuyIt())
            {
                return UpgradeGrade.Common;
            }
            else
            {
                return UpgradeGrade.Nothing;
            }
        }
        
        //find premium card
        DataStore.PremiumCardsDict premiumDict = Settings.Instance.premiumCards;
        // The loop starts and stops at LessPremiumUpgrade, so it checks the single Silver premium
        // count.
        for (int iGrade = (int)UpgradeData2.LessPremiumUpgrade; iGrade >= (int)UpgradeData2.LessPremiumUpgrade; iGrade--)
        {
            int count = 0;
            if (premiumDict[category].TryGetValue((UpgradeGrade)iGrade, out count))
            {
                if (count > 0)
                {
                    maxFreeGrade = (UpgradeGrade)iGrade;
                    break;
                }
            }
        }

        if (maxFreeGrade == UpgradeGrade.Nothing)
        {
            // check paid cards
            for (int iGrade = (int)UpgradeData2.LessPremiumUpgrade; iGrade > (int)curGrade; iGrade--)
            {
                int remainCount = 0;
                if (freeCards.TryGetValue((UpgradeGrade)iGrade, out remainCount))
                {
                    if (remainCount > 0)
                    {
                        var cost = GetPartPrice(category, (UpgradeGrade)iGrade, carName, upgradeList.raceMod);
                        if (cost.CanIbuyIt())
                        {
                            maxFreeGrade = (UpgradeGrade)iGrade;
                            break;
                        }
                    }
                }
            }
        }
        return maxFreeGrade;
    }

    public static UpgradeGrade GetMaxAvailableUpgrade()
    {
        UpgradeGrade maxAvailable = UpgradeGrade.Nothing;
        // Takes the highest grade across Engine to Nitro, relying on UpgradeGrade's order; each
        // category reads the current car again.
        for (UpgradeCategory cat = UpgradeCategory.Engine; cat < UpgradeCategory.Nitro + 1; cat++)
        {
            UpgradeGrade avaibleForElement = GetAvailableUpgrade(cat);
            if (avaibleForElement > maxAvailable)
                maxAvailable = avaibleForElement;
        }
        return maxAvailable;
    }

    private static void UpgradeCardsList(List<UpgradeCard> cards, int elemsCount, UpgradeCategory cat, UpgradeGrade grade = UpgradeGrade.Nothing)
    {
        // Only pads with new cards and never removes any, so a list that is already long enough
        // stays unchanged.
        while (cards.Count < elemsCount)
            cards.Add(new UpgradeCard((int)cat,(int)grade));
    }

    /// <summary>
    /// Turns on race mode and pads each category to six cards with Nothing, keeping existing cards
    /// in their slots.
    /// </summary>
    public static void Convert2Race(Upgrades model)
    {
        model.RaceMod = true;
        UpgradeCardsList(model.Engine, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Induction, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Induction, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Intake, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Intake, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Drivetrain, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Drivetrain, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Tires, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Tires, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Weight, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Weight, UpgradeData2.UpgradeGrade.Nothing);
        UpgradeCardsList(model.Nitro, UpgradeList.maxRaceUpgrades, UpgradeData2.UpgradeCategory.Nitro, UpgradeData2.UpgradeGrade.Nothing);
    }
    #endregion

    #region gui
    public static bool isUpgradable(UpgradeGrade grade)
    {
        // True for Nothing, Common, Uncommon and Street.
        return grade < UpgradeGrade.Race;
    }

    /// <summary>
    /// Each value is four times the previous one; Nothing passes isUpgradable but has no case, so
    /// it returns 0.
    /// </summary>
    public static int NeedForUpgradeValue(UpgradeGrade grade)
    {
        if(!isUpgradable(grade))
            return 0;

        int needCardValue = 0;
        switch (grade)
        {
            case UpgradeGrade.Common:
                needCardValue = 20;
                break;
            case UpgradeGrade.Uncommon:
                needCardValue = 80;
                break;
            case UpgradeGrade.Street:
                needCardValue = 320;
                break;
        }
        return needCardValue;
    }

    /// <summary>
    /// Race and higher all give 320. Nothing hits the default branch, logs an error and returns 0.
    /// Each value is a quarter of NeedForUpgradeValue for the same grade.
    /// </summary>
    public static int AddForUsingUpgradeValue(UpgradeGrade grade)
    {
        int cardValue = 0;
        switch (grade)
        {
            case UpgradeGrade.Common:
                cardValue = 5;
                break;//need -> add diff = 15
            case UpgradeGrade.Uncommon:
                cardValue = 20;
                break;//need -> add diff = 60
            case UpgradeGrade.Street:
                cardValue = 80;
                break;//need -> add diff = 240
            case UpgradeGrade.Race:
            case UpgradeGrade.Pro:
            case UpgradeGrade.Prototype:
            case UpgradeGrade.Silver:
                cardValue = 320;
                break;
            default:
                Debug.LogError(grade + " type not found!");
                return cardValue;
        }
        return cardValue;
    }

    /// <summary>
    /// Returns seconds by grade and car class, with steps from 5 minutes up to 16 hours. Nothing,
    /// Race or higher, and any class outside Chapter1 to Chapter5 give 0.
    /// </summary>
    public static long GetTimeForUpgrade(InfoCarData.CarClass carClass, UpgradeGrade grade)
    {
        if(!isUpgradable(grade))
            return (long)0;

        int seconds = 1;
        int minutes = 60*seconds;
        int hour = 60*minutes;
        switch (grade)
        {
            case UpgradeGrade.Common:
                switch (carClass)
                {
                    case InfoCarData.CarClass.Chapter1:
                        return 5 * minutes;
                    case InfoCarData.CarClass.Chapter2:
                        return 15 * minutes;
                    case InfoCarData.CarClass.Chapter3:
                        return 30 * minutes;
                    case InfoCarData.CarClass.Chapter4:
                        return 1 * hour;
                    case InfoCarData.CarClass.Chapter5:
                        return 2 * hour;
                }
                break;
            case UpgradeGrade.Uncommon:
                switch (carClass)
                {
                    case InfoCarData.CarClass.Chapter1:
                        return 30 * minutes;
                    case InfoCarData.CarClass.Chapter2:
                        return 1 * hour;
                    case InfoCarData.CarClass.Chapter3:
                        return 2 * hour;
                    case InfoCarData.CarClass.Chapter4:
                        return 4 * hour;
                    case InfoCarData.CarClass.Chapter5:
                        return 8 * hour;
                }
                break;
            case UpgradeGrade.Street:
                switch (carClass)
                {
                    case InfoCarData.CarClass.Chapter1:
                        return 2 * hour;
                    case InfoCarData.CarClass.Chapter2:
                        return 4 * hour;
                    case InfoCarData.CarClass.Chapter3:
                        return 8 * hour;
                    case InfoCarData.CarClass.Chapter4:
                        return 12 * hour;
                    case InfoCarData.CarClass.Chapter5:
                        return 16 * hour;
                }
                break;
        }
        return (long)0;
    }
    #endregion
}
