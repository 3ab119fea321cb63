/*
 * Keeps per-profile counts of game and tutorial events in
 * Settings.Instance.profile.ProgressEvents.Tutorial, indexed by each Event's numeric value, and
 * sends every newly counted event to JAnalytics. All Push overloads go through Process, which
 * decides whether a push counts: once-only events count on their first push, repeatable ones on
 * every push. PushSequence and the array form of Push use this to count the next step of an
 * ordered series. Separately, AddCheck flags booster types, and a polling coroutine hosted on the
 * first started instance watches them for expiry and repaints the underground screens.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameEvents : MonoBehaviour {
  
  /// <summary>
  /// Values are used directly as indices into the profile's count array, so renumbering a member
  /// moves its stored count into another slot.
  /// </summary>
  public enum Event 
  {
    TutorialDialog1 = 1,
    TutorialRace1Start = 2,             //fake
    TutorialRace1Launch = 3,            //iffect
    TutorialRace1Shift1 = 4,            //shift
    TutorialRace1Shift2 = 5,            //shift
    TutorialRace1Shift3 = 6,            //shift
    TutorialRace1Shift4 = 7,            //shift
    TutorialRace1Right = 8,             //mouse
    TutorialRace1Left = 9,              //mouse
    TutorialRace1Nitro = 10,            //nitro
    TutorialDialog2 = 11,
    TutorialStoryUnlock = 12,           //fake
    TutorialDialog3 = 13,
    TutorialRace2Start = 14,            //fake
    TutorialRace2Launch = 15,           //iffect
    TutorialRace2Shift1 = 16,           //shift
    TutorialRace2Shift2 = 17,           //shift
    TutorialRace2Win = 18,              //mouse, flow
    TutorialRace2BadLaunch = 19,        //mouse
    TutorialRace3Start = 20,            //fake
    TutorialRace3Launch = 21,           //iffect
    TutorialRace3Shift1 = 22,           //shift
    TutorialRace3Win = 23,              //mouse, flow
    TutorialRace4Start = 24,            //fake
    TutorialRace4Launch = 25,           //iffect
    TutorialRace4Shift1 = 26,           //shift
    TutorialRace4Lose = 27,             //mouse, flow
    TutorialDivisionUnlock = 28,        //fake
    TutorialRace5Start = 29,            //fake
    TutorialRace5Win = 30,              //mouse, flow
    TutorialUpgradeScreenOpen = 31,     //fake
    TutorialUpgrade1Drag = 32,          //drag
    TutorialUpgrade1Install = 33,       //drag
    TutorialUpgradeTapChange1 = 34,     //next
    TutorialUpgrade2Drag = 35,          //drag
    TutorialUpgrade2Install = 36,       //drag
    TutorialUpgradeScreenExit = 37,     //fake
    TutorialStreetRaceUnlock = 38,      //fake
    TutorialRace6Start = 39,            //fake
    TutorialRace6Win = 40,              //mouse, flow
    TutorialNoMoneyInfo = 41,           //fake
    TutorialBankScreenOpen = 42,        //fake
    TutorialMoneyPackEarned = 43,       //mouse
    TutorialUpgradeShopOpen = 44,       //fake
    TutorialKitsPackBought = 45,        //mouse
    TutorialUpgradeScreenOpen2 = 46,    //fake
    TutorialEliteRaces = 47,            //fake
    TutorialRace7Start = 48,            //fake
    TutorialRace7Win = 49,              //mouse, flow
    TutorialRace2Finish = 50,
    TutorialRace3Finish = 51,
    TutorialRace4Finish = 52,
    TutorialRace5Finish = 53,
    TutorialRace6Finish = 54,
    TutorialRace7Finish = 55,
    TutorialUpgradeTapChange2 = 56,     //next
    TutorialUpgrade3Drag = 57,          //drag
    TutorialUpgrade3Install = 58,       //drag
    TutorialBurnoutHint = 59,           //burnout
    TutorialBurnoutSuccess = 60,        //burnout
    TutorialBlackMarketOpen = 61,       //fake
    TutorialWorkshopOpen = 62,          //fake
    TutorialOnlineLadderOpen = 63,      //fake
    TutorialATVOpen = 64,               //fake
    /// <summary>
    /// TutorLast bounds which events Process records as LastTutorEvent. The members after it
    /// continue implicitly from 101: Race8Start_v2 = 101, Chapter1Complete = 110, LevelUp = 115.
    /// </summary>
    TutorLast = 100,
    Race8Start_v2,
    Race9Start_v2,
    Race10Start_v2,
    Race11Start_v2,
    Race12Start_v2,
    Race13Start_v2,
    Race14Start_v2,
    Race15Start_v2,
    Race16Start_v2,
    Chapter1Complete,
    Chapter2Complete,
    Chapter3Complete,
    Chapter4Complete,
    Chapter5Complete,
    LevelUp,
    RaceFinishStory,
    RaceWinStory,
    RaceFinishDivision,
    RaceWinDivision,
    RaceFinishStreet,
    RaceWinStreet,
    RaceFinishProStreet,
    RaceWinProStreet,
    RaceFinishUnderground,
    Race1WinUnderground,
    Race2WinUnderground,
    Race3WinUnderground,
    Race4WinUnderground,
    Race5WinUnderground,
    Race6WinUnderground,
    RaceLoseUnderground,
    TakeRewardUnderground,
    RaceLoseDrag,
    RaceLoseSlalom,
    RaceStartChapter,
    
    AddGoldSmall,
    AddGoldMedium,
    AddGoldLarge,
    AddGoldHuge,
    AddGold,
    
    AddCashSmall,
    AddCashMedium,
    AddCashLarge,
    AddCashHuge,
    AddCash,

    AddMoneyPack_1T,
    AddMoneyPack_2T,
    АddMoneyPackFail,
    BankGoldTabOpen,
    BankGoldPackTap,
    BankCashTabOpen,
    BankCashPackTap,
    SpendCash,
    SpendGoldAfterPurchace,
    SpendCashAfterPurchace,
    SpendGoldAfterPurchaceFT,
    SpendCashAfterPurchaceFT,
    BuyStyling,
    BuyCar,
    BuyCarC_FT,
    InstallUpgrade,
    BuyGas,
    GasOutFT,
    GasOut,
    UPGRADE,
    BuyUpgradePackStreet,
    BuyUpgradePackRace,
    BuyUpgradePackPro,
    BuyBoosterNitromethane,
    BuyBoosterSuperNitro,
    BuyBoosterInsurance,
    BuyBoosterProtection,
    BuyRaceRestart,
    ExpireBoosterNitromethane,
    ExpireBoosterSuperNitro,
    ExpireBoosterInsurance,
    ExpireBoosterProtection,
    SpendGold,
    BuyCarB_FT,
    BuyCarA_FT,
    BuyCarM_FT,
    BuyCarS_FT,
    BuyCarE_FT,
    BuyUpgradePackCustom,
    
    RaceFinishDailyRace,
    RaceWinDailyRace,
    RestartDailyRace,
    
    RaceFinishBoss,
    RaceWinBoss,
    
    RestartOnlineLadder,
    OnlineLadderDailyReward,
    OnlineLadderAttempPurchase,
    RaceFinishOnlineLadder,
    RaceWinOnlineLadder,
    BuyBoosterVP,
    ExpireBoosterVP,
    
    BankMegaPackTap,
    
    ProductOffer1,
    ProductOffer2,
    ProductOffer3,
    ProductOffer4,
    ProductOffer5,
    ProductMegaPack,
    
    ProductPoorManOffer1_1,
    ProductPoorManOffer1_2,
    ProductPoorManOffer1_3,
    ProductPoorManOffer2_1,
    ProductPoorManOffer2_2,
    ProductPoorManOffer2_3,
    ProductPoorManOffer3_1,
    ProductPoorManOffer3_2,
    ProductPoorManOffer3_3,
    ProductPoorManOffer4_1,
    ProductPoorManOffer4_2,
    ProductPoorManOffer4_3,
    ProductPoorManOffer5_1,
    ProductPoorManOffer5_2,
    ProductPoorManOffer5_3,
    
    /// <summary>
    /// Implicit numbering puts this member at 219, just below the explicit AccountCreate = 220. Any
    /// member added above it would therefore share 220 with AccountCreate.
    /// </summary>
    TutorialRace1Finish,
    
    AccountCreate = 220,
    PowerShopSect1,
    PowerShopXSect2,
    ShopSouvenirCarClassesSect1,
    ShopSouvenirCarClassesSect5,
    RaceLoseChapterDrag,
    RaceLoseChapterSpeed,

    PotentialPurchase = 249,
    
    BlackMarketVideoAds = 250,
    UnityVideoAds,
    UserComeBack,
    LevelStats,
    HardwareInfo,

    /// <summary>
    /// Last (255) is the sentinel: Process ignores it, and CanPushUniq returns it when no event in
    /// the range is left. Indexing the count array by every member needs 256 slots.
    /// </summary>
    Last = 255
  }
  /// <summary>
  /// Each row pairs a race mode's finish event (column 0) with its win event (column 1); there are
  /// eight rows.
  /// </summary>
  public static Event[,] modeEvents = {{Event.RaceFinishStory, Event.RaceWinStory}, 
                                {Event.RaceFinishDivision, Event.RaceWinDivision}, 
                                {Event.RaceFinishStreet, Event.RaceWinStreet}, 
                                {Event.RaceFinishProStreet, Event.RaceWinProStreet}, 
                                {Event.RaceFinishUnderground, Event.Race1WinUnderground}, 
                                {Event.RaceFinishDailyRace, Event.RaceWinDailyRace}, 
                                {Event.RaceFinishBoss, Event.RaceWinBoss},
                                {Event.RaceFinishOnlineLadder, Event.RaceWinOnlineLadder}
                                };

  /// <summary>
  /// Holds five entries, matching the size of toCheck and the loop bound in DelayedEvents.
  /// </summary>
  public static Event[] BoosterExpireEvent = {
    Event.ExpireBoosterNitromethane, //= BoosterData.Type.Nitromethane = 0,
    Event.ExpireBoosterSuperNitro,   //= BoosterData.Type.Nitro = 1,
    Event.ExpireBoosterInsurance,    //= BoosterData.Type.Insurance = 2,
    Event.ExpireBoosterProtection,   //= BoosterData.Type.Protection = 3,
    Event.ExpireBoosterVP            //= BoosterData.Type.Vp = 4,
  };

  /// <summary>
  /// The first GameEvents to run Start. It only hosts coroutines; the counts themselves live in the
  /// profile.
  /// </summary>
  private static GameEvents _instance;

  void Start()
  {
    if (!_instance)
      _instance = this;
    
    // Resetting to 0 ends any DelayedEvents loop already running, because that loop's worker id is
    // at least 1 and no longer matches.
    workerUid = 0;

  }

  public static GameEvents Instance { get { return _instance; } }

  /// <summary>
  /// Marks a booster type for expiry polling and restarts the poller. If there is no instance yet,
  /// the flag stays set until a later call finds one.
  /// </summary>
  public static void AddCheck(BoosterData.Type type) {
    toCheck[(int)type] = true;
    
    if (_instance)
      _instance.StartCoroutine(DelayedEvents());
  }

  /// <summary>
  /// One flag per booster type, indexed by (int)BoosterData.Type and cleared once that type's
  /// expiry is seen.
  /// </summary>
  static bool[] toCheck = new bool[5];
  
  static int workerUid;
  
  static IEnumerator DelayedEvents() {
    // Example: two AddCheck calls give ids 1 and 2. After its wait, the first worker sees
    // workerUid = 2 and leaves, so only the newest poller keeps running.
    int currentWorker = ++workerUid;
    while (currentWorker == workerUid) {//если значение переменной workerUid на данном шаге цикла изменилось - значит this worker get out from loop
      for (BoosterData.Type t = BoosterData.Type.Nitromethane; (int)t < 5; t++) {
        // The flag is tested first, so CheckForExpire runs only for flagged types. A flagged type
        // is polled every 2 seconds until it reports expiry.
        if (toCheck[(int)t] && Tournament._boosters.CheckForExpire(t)) {
          toCheck[(int)t] = false;
          // Only the underground screen that is currently active gets repainted. If neither is
          // active, the expiry is still consumed and its flag cleared.
          if (ScreenController.instance) {
            if (ScreenController.instance.ScreenIsActive<UndergroundScreen>()) {
              ScreenController.instance.GetScreen<UndergroundScreen>(true).RepaintBoosters();
            } else if (ScreenController.instance.ScreenIsActive<UndergroundVsScreen>()) {
              ScreenController.instance.GetScreen<UndergroundVsScreen>(true).RepaintBoosters();
            }
          }
        }
      }
      // The surviving worker keeps looping every 2 seconds even after all flags are clear, until a
      // newer worker or Start changes workerUid.
      yield return new WaitForSeconds(2.0f);
    }
  }
  
  /// <summary>
  /// True once the event has been counted at least once.
  /// </summary>
  public static bool EventState(Event evt) {
    return Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt] > 0;
  }
  
  /// <summary>
  /// Every event below TutorLast is stored as LastTutorEvent, even when it is not counted. Events
  /// from 50 up are counted on every call unless forceCheckUnique is set; all others only the first
  /// time. Example: TutorialDialog1 (1) counts once, TutorialRace2Finish (50) counts each call.
  /// Returns true when a count was added; a counted event goes to analytics with its parameters.
  /// </summary>
  static bool Process(Event evt, bool forceCheckUnique, params string[] evtParams)
  {
    if (evt < Event.TutorLast)
    {
      Settings.Instance.profile.ProgressEvents.LastTutorEvent = (int)evt;
    }
    // Last is excluded, so the sentinel from CanPushUniq is never counted or sent.
    // forceCheckUnique turns a repeatable event (50 and up) into a once-only one that counts only
    // while its count is 0.
    if (evt != Event.Last && ((!forceCheckUnique && (int)evt >= 50) || Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt] == 0))
    {
      Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt]++;
      JAnalytics.SendEvent(evt, evtParams);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Pushes each event in order as once-only and stops at the first one that counts. Example:
  /// Push(A, B) with A already counted counts B only.
  /// </summary>
  static public void Push(params Event[] evts) {
    for (int i = 0, count = evts.Length; i < count; i++)
      if (Push(evts[i], true))
        break;
  }

  static public bool Push(Event evt) {
    return Push(evt, false);
  }
  
  public static bool Push(Event evt, bool forceCheckUnique)
  {
    return Process(evt, forceCheckUnique);
  }

  static public bool Push(Event evt, params string[] evtParams)
  {
    return Process(evt, false, evtParams);
  }

  /// <summary>
  /// Flattens the pairs into key, value, key, value order; for example, [(Level, 3), (Car, A)]
  /// becomes Level, 3, Car, A.
  /// </summary>
  static public void Push(Event evt, List<Tuple<string, string>> evtParams, bool forceCheckUnique = false)
  {
    Process(evt, forceCheckUnique, evtParams.SelectMany(p => new[] { p._1, p._2 }).ToArray());
  }
  
  static public void Push(Event evt, bool forceCheckUnique, params string[] evtParams)
  {
    Process(evt, forceCheckUnique, evtParams);
  }
  
  /// <summary>
  /// Once the required event is counted, counts the first uncounted event of [start, end].
  /// </summary>
  public static void PushSequence(Event start, Event end, Event required, params string[] evtParams) {
    // Example: required is counted and start..end is 20..23 with 20 and 21 counted, so 22 is
    // counted. If all four are counted, CanPushUniq returns Last and Process does nothing.
    if (EventState(required))
      Process(CanPushUniq(start, end), true, evtParams);
  }
  public static Event CanPushUniq(Event start, Event end) {
    var stat = Settings.Instance.profile.ProgressEvents.Tutorial;
    // Walks from start to end inclusive; if start is already past end, it returns Last at once.
    for ( ; start <= end; start++)
      if (stat[(int)start] == 0)
        return start;
    return Event.Last;
  }
}
