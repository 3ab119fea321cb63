/*
 * Keeps the client's view of a championship held on a remote Thrift service and exposes it to the
 * game through static helpers and one persistent MonoBehaviour. A connect coroutine runs the
 * status call on a worker thread and stores the reply, which restarts three countdown timers and
 * notifies listeners; Update polls again when there is no status or the current day has run out.
 * Race and booster results go through SetupRace, then OnRaceResult or OnBoosterBuy, and come back
 * through onRaceUpdate. Two endless coroutines started in OnEnable poll the big prize state and
 * server-granted resources, which can add money, cars and career progress. When
 * LeaguesManager.featureEnabled is set, most status queries are answered by LeaguesManager
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using System;
using System.Threading;
using System.Xml.Linq;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.championship;
using Object = UnityEngine.Object;
using ThriftCarClass = com.cyrevex.dragracing.protocol.common.CarClass;
using BoosterType = com.cyrevex.dragracing.protocol.championship.BoosterType;
using com.cyrevex.dragracing.protocol.grouptournament;

/// <summary>
/// One live instance is kept across scene loads; any later copy switches itself off in Awake.
/// </summary>
public class Championship : MonoBehaviour
{
    /// <summary>
    /// The single live component; null before the first Awake or Instance access and again after it
    /// is destroyed.
    /// </summary>
    private static Championship _instance;
    /// <summary>
    /// Set once the live instance is destroyed, so later reads of Instance return null instead of
    /// building a new GameObject.
    /// </summary>
    private static bool _exit;
    /// <summary>
    /// Every service call goes to this address through ServerAddr; OnValidate logs an error in the
    /// editor when it is empty.
    /// </summary>
    public string productionAddr;

    public string testAddr = "http://test.champ-server.example/championship";
    public string testAddrTTV = "http://test-tv.champ-server.example/championship";
    /// <summary>
    /// Seconds between big prize polls; it is read once when the polling loop starts, so a later
    /// change only affects loops started afterwards.
    /// </summary>
    public float updateBigPrizeInfoSec = 5f;
    /// <summary>
    /// Seconds between resource checks; like the big prize interval, it is read once when its loop
    /// starts.
    /// </summary>
    public float updateResourcesInfoSec = 5f;
    /// <summary>
    /// One day in seconds: 24 × 60 × 60 = 86400.
    /// </summary>
    public static int DayDurartion = 24 * 60 * 60;
    /// <summary>
    /// A shared one-second wait, so a coroutine can yield it without allocating a new object each
    /// time.
    /// </summary>
    public static WaitForSeconds WAIT_FOR_SECOND = new WaitForSeconds(1f);

    /// <summary>
    /// Countdown in seconds, lowered every frame in Update by unscaled delta time; once it drops
    /// below zero Update may reconnect and reset it to 60 or 600. The Status setter sets it to 600
    /// whenever a status arrives for a championship that has not started.
    /// </summary>
    public float timeout;
    public LevelsSequence tournamentLevel;

    /// <summary>
    /// Last status from the server. Assign it through the Status property, whose setter also
    /// refreshes the rank table and the timers.
    /// </summary>
    private ChampionshipStatus _status;
    /// <summary>
    /// Results of the previous two championships, taken from each status response and cleared by
    /// DoClear.
    /// </summary>
    private ChampionshipResult lastResult;
    private ChampionshipResult lastlastResult;
    /// <summary>
    /// Latest race reply: SetupRace clears it, OnRaceResponse sets it and OnBoosterResponse adjusts
    /// it in place.
    /// </summary>
    private ChampionshipRaceResponse raceResponse;
    private BigPrizeStatusResponse bigPrizeResponse;
    private LotteryResponse lotteryResponse;

    /// <summary>
    /// Server clock value from the last status response, stored as received.
    /// </summary>
    private long currentServerTime;
    /// <summary>
    /// Local countdowns for the end of the day, the end of the championship and the start of the
    /// next one. The Status setter always initializes these fields, even in league mode, where the
    /// properties below read the league timers instead.
    /// </summary>
    private readonly Timer _dayTimer = new Timer();
    private readonly Timer _champTimer = new Timer();
    private readonly Timer _nextChampTimer = new Timer();
    /// <summary>
    /// Rebuilt from the status whenever it carries prizes, and again from UpdateCurrentStatus.
    /// </summary>
    private readonly RanksTable ranks = new RanksTable();

    /// <summary>
    /// In league mode all three timers come from LeaguesManager, so code reading DayTimer,
    /// ChampTimer or NextChampTimer follows the league countdowns, while the Status setter still
    /// writes the local ones.
    /// </summary>
    private Timer DayTimer => LeaguesManager.featureEnabled ? SingletonMonoBehaviour<LeaguesManager>.instance.dayTimer : _dayTimer;
    private Timer ChampTimer => LeaguesManager.featureEnabled ? SingletonMonoBehaviour<LeaguesManager>.instance.champTimer : _champTimer;
    private Timer NextChampTimer => LeaguesManager.featureEnabled ? SingletonMonoBehaviour<LeaguesManager>.instance.nextChampTimer : _nextChampTimer;

    /// <summary>
    /// Set only around the Connect call made in Start; Update returns early while it is set.
    /// </summary>
    private bool initialTimeout;
    /// <summary>
    /// Cleared at the start of each connect attempt and set by OnStatusUpdate, so
    /// ConnectToChampionat can tell whether the status call produced a reply.
    /// </summary>
    private bool wasAnswer;

    /// <summary>
    /// Locally tracked ticket count. The send methods change it before the server answers, and the
    /// server's count replaces it when a status or enter reply succeeds.
    /// </summary>
    public int TicketsCount { get; private set; }
    /// <summary>
    /// Local time when the next ticket arrives: now plus the server's NextTicketTTL, which is given
    /// in milliseconds.
    /// </summary>
    public DateTime TicketRefreshTime { get; private set; }

    /// <summary>
    /// Handle of the pending ticket refresh. Any failed ticket reply stops it, and
    /// RefreshTicketsInfoOnNextTTl replaces it.
    /// </summary>
    private Coroutine _refreshTicketsInfoOnNextTTlRoutine;

    /// <summary>
    /// The first component to wake becomes the singleton and survives scene loads; any later one
    /// disables itself and leaves _instance unchanged.
    /// </summary>
    private void Awake()
    {
        if (_instance)
        {
            enabled = false;
            return;
        }
        // Connecting starts false so that Update is not blocked before the first Connect.
        Connecting = false;
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    /// <summary>
    /// On first access, creates a GameObject with this component if none exists yet. Once the live
    /// instance has been destroyed it returns null instead.
    /// </summary>
    public static Championship Instance
    {
        get
        {
            if (!_exit && _instance == null)
            {
                _instance = new GameObject("Championship").AddComponent<Championship>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the current instance, or null, without ever creating one.
    /// </summary>
    public static Championship NonsafeInstance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Championship progress record stored in the saved profile; reads and writes go straight to
    /// Settings.
    /// </summary>
    public static NetworkModel.ChampionshipResultInfo ChampionshipResult => Settings.Instance.profile.ProgressEvents.ChampResult;

    /// <summary>
    /// True when there is nothing left to collect. In league mode that means no untaken reward.
    /// Otherwise it is true when there is no last result, or when the profile's stored ChampID
    /// bytes equal the last result's Id.
    /// </summary>
    public static bool IsCollectedPrize
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.GetFirstUntakenReward() == null;

            ChampionshipResult result = Instance.LastResult;
            if (result == null)
            {
                return true;
            }

            return ByteArrayCompare(ChampionshipResult.ChampID, result.Id);
        }
    }

    /// <summary>
    /// Raised by CollectPrize; the prize handling is done by its subscribers.
    /// </summary>
    public static event Action OnCollectPrize;

    public static void CollectPrize()
    {
        OnCollectPrize.SafetyInvoke();
    }

    /// <summary>
    /// The tutorial counts as passed when the tournament chapter is available or a Tournament is
    /// already current. Reading Instance here can create the component.
    /// </summary>
    public static bool TutorPassed
    {
        get { return (Instance != null && (Instance.tournamentLevel.ChapterIsAvailable(true) || (Tournament.current != null))); }
    }

    /// <summary>
    /// In league mode this uses the league's started flag; otherwise it uses Started, which also
    /// needs a championship timer with time left.
    /// </summary>
    public static bool IsChampionshipDay()
    {
        if (LeaguesManager.featureEnabled)
            return SingletonMonoBehaviour<LeaguesManager>.instance.started && TutorPassed;

        return Instance.Started && TutorPassed;
    }

    /// <summary>
    /// True when the non-league Started check passes and the day's bonus class, from
    /// DayForCarClass, equals carClass.
    /// </summary>
    public static bool IsChampionshipDayForCar(InfoCarData.CarClass carClass)
    {
        return Instance.Started && DayForCarClass == carClass;
    }

    /// <summary>
    /// Returns CarClass.Last as the no-class value when it is not a championship day; otherwise it
    /// returns the current day's bonus class, taken from the league or from Status.Days indexed by
    /// Status.Day.
    /// </summary>
    public static InfoCarData.CarClass DayForCarClass
    {
        get
        {
            if (!IsChampionshipDay())
            {
                return InfoCarData.CarClass.Last;
            }

            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.bonusCarClass;

            var status = Instance.Status;
            return GetCarClass(status.Days[status.Day].BonusCarClass);
        }
    }

    /// <summary>
    /// Searches today's bonus car names, last to first, for an exact, case-sensitive match.
    /// Instance.Started is checked first in both modes; in league mode false is returned when there
    /// is no current tournament.
    /// </summary>
    public static bool IsBonusCarToday(string carName)
    {
        if (!Instance.Started)
        {
            return false;
        }

        if (LeaguesManager.featureEnabled)
        {
            GroupTournamentCurrent groupTournamentCurrent = SingletonMonoBehaviour<LeaguesManager>.instance.tournament;
            if (groupTournamentCurrent != null)
            {
                // The tournament's CurrentDay indexes its Days list directly.
                GroupTournamentDay groupTournamentDay = groupTournamentCurrent.Days[groupTournamentCurrent.CurrentDay];
                for (int i = groupTournamentDay.BonusCars.Count; i > 0; i--)
                {
                    if (groupTournamentDay.BonusCars[i - 1] == carName)
                        return true;
                }
            }
        }
        else
        {
            var status = Instance.Status;
            for (int i = status.Days[status.Day].BonusCars.Count; i > 0; i--)
            {
                if (status.Days[status.Day].BonusCars[i - 1] == carName)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps the protocol car class onto the game's enum by offset: protocol value 1 becomes 11, 2
    /// becomes 12, and so on, so the two enums must keep this alignment.
    /// </summary>
    public static InfoCarData.CarClass GetCarClass(ThriftCarClass proto)
    {
        return (InfoCarData.CarClass) ((int) proto - 1 + 11);
    }

    /// <summary>
    /// Compares two byte arrays by length first and then element by element; Length is read on
    /// both, so neither argument may be null. Two empty arrays are equal.
    /// </summary>
    public static bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
        if (a1.Length != a2.Length)
        {
            return false;
        }

        for (int i = 0; i < a1.Length; i++)
        {
            if (a1[i] != a2[i])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Raised after every status change, including DoClear; it fires from coroutines, so handlers
    /// run on the main thread.
    /// </summary>
    public event Action onStatusUpdate;
    /// <summary>
    /// Raised with each new race reply, which is null when the race call failed, and again after a
    /// booster reply updates it.
    /// </summary>
    public event Action<ChampionshipRaceResponse> onRaceUpdate;

    public string ServerAddr
    {
        get
        {
            return productionAddr;
        }
    }

    /// <summary>
    /// True from Connect until the connect coroutine finishes its status call, and Update does not
    /// reconnect meanwhile. When the network is unreachable, Connect returns without setting it.
    /// </summary>
    public bool Connecting { get; private set; }

    /// <summary>
    /// Outside league mode any received status counts as connected, even one without an id.
    /// </summary>
    public bool Connected
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.inited;

            return _status != null;
        }
    }

    /// <summary>
    /// True while there is nothing current to show: not connected, or, outside league mode, no
    /// championship running and none queued on the server.
    /// </summary>
    public bool WillBeAnnounced
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return !Connected || SingletonMonoBehaviour<LeaguesManager>.instance.tournament == null;

            return !Connected || !Started && !IsHaveQueuedChampionships;
        }
    }

    /// <summary>
    /// Needs a status that carries an id and a championship timer with time left; a status without
    /// an id never counts as started.
    /// </summary>
    public bool Started
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.started && ChampionshipEndsInSeconds > 0;

            return _status != null && _status.__isset.id && ChampionshipEndsInSeconds > 0;
        }
    }

    /// <summary>
    /// Set by RaceRequest while its call is running and cleared once the reply is handled;
    /// SetupRace also clears it.
    /// </summary>
    public bool RaceResultInProgress
    {
        get
        {
            return raceRequestInProgress;
        }
    }

    /// <summary>
    /// ChampTimer already returns the league timer in league mode, so both branches read the same
    /// countdown.
    /// </summary>
    public float ChampionshipEndsInSeconds
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.champTimer.SecondsLeft();

            return ChampTimer.SecondsLeft();
        }
    }

    public float DayEndsInSeconds
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.dayTimer.SecondsLeft();

            return DayTimer.SecondsLeft();
        }
    }

    public float StartsInSeconds
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.nextChampTimer.SecondsLeft();

            return NextChampTimer.SecondsLeft();
        }
    }

    /// <summary>
    /// Copied from each status response; in this class only WillBeAnnounced reads it.
    /// </summary>
    bool IsHaveQueuedChampionships { get; set; }

    public int currentRankInPercent
    {
        get { return ranks.currentRankInPercents; }
    }

    public int currentPrizeIndex
    {
        get { return ranks.currentGroupIndex; }
    }

    /// <summary>
    /// Ranks 1 to 3 count as top places; false while there is no status.
    /// </summary>
    public bool isTopPlace
    {
        get { return _status != null && _status.Rank <= 3; }
    }

    public ChampionshipInfo Info { get; private set; }

    /// <summary>
    /// Outside league mode a rank counts only when there are participants and the rank does not
    /// exceed their number: rank 12 of 40 is rated, rank 0 of 0 is not. It reads _status directly
    /// and relies on Connected to rule out null.
    /// </summary>
    public bool isRated
    {
        get
        {
            if (LeaguesManager.featureEnabled)
                return SingletonMonoBehaviour<LeaguesManager>.instance.currentVp > 0;

            return Connected && _status.Rank <= _status.Participants && _status.Participants > 0;
        }
    }

    public ChampionshipStatus Status
    {
        get
        {
            return _status;
        }
        // Storing a status rebuilds the rank table when prizes are set and restarts the three
        // local timers from the server's second counts; null sets all three to zero. The timers
        // are initialized before Started is read, because Started depends on the championship
        // timer. A status for a championship that has not started pushes the next Update poll ten
        // minutes out.
        private set
        {
            _status = value;
            if (_status != null && _status.__isset.prizes)
            {
                ranks.UpdateTable(_status);
            }
            if (_status != null)
            {
                _dayTimer.Init(_status.DayEndsInSeconds);
                _champTimer.Init(_status.ChampionshipEndsInSeconds);
                _nextChampTimer.Init(_status.StartsInSeconds);
                if (!Started)
                {
                    timeout = 600;
                }
            }
            else
            {
                _dayTimer.Init(0);
                _champTimer.Init(0);
                _nextChampTimer.Init(0);
            }
        }
    }

    /// <summary>
    /// Patches rank, score and participants in the stored status and rebuilds the rank table;
    /// before any status exists it does nothing.
    /// </summary>
    public void UpdateCurrentStatus(int rank, int scores, int participants)
    {
        if (_status != null)
        {
            _status.Rank = rank;
            _status.Score = scores;
            _status.Participants = participants;
            ranks.UpdateTable(_status);
        }
    }

    public ChampionshipRaceResponse RaceResponse
    {
        get { return raceResponse; }
    }
    public ChampionshipResult LastResult
    {
        get { return lastResult; }
    }
    public ChampionshipResult LastLastResult
    {
        get { return lastlastResult; }
    }
    public BigPrizeStatusResponse BigPrizeResponse
    {
        get { return bigPrizeResponse; }
    }
    public LotteryResponse LotteryResponse
    {
        get { return lotteryResponse; }
    }
    public long CurrentServerTime
    {
        get { return currentServerTime; }
    }

    public static int TOP_PLACES = 3;

    /// <summary>
    /// The first status request is started here, after Awake has made this component the singleton.
    /// </summary>
    void Start()
    {
        initialTimeout = true;

        // make connection
        Connect(false);

        initialTimeout = false;
    }

    /// <summary>
    /// Only the singleton sets _exit, so destroying a disabled duplicate leaves Instance working.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _exit = true;
            _instance = null;
        }
    }

    /// <summary>
    /// Drives reconnection. The countdown keeps falling during a connect, but nothing else happens
    /// until the connect ends. With no status, a connect is tried every 60 seconds once the
    /// countdown runs out. With a championship id, nothing happens until the day timer passes zero;
    /// then a connect follows when the countdown is spent, and more than five seconds past zero the
    /// status is dropped. A status without an id is polled every 600 seconds.
    /// </summary>
    private void Update()
    {
        timeout -= Time.unscaledDeltaTime;

        if (Connecting || initialTimeout)
        {
            return;
        }

        if (_status == null)
        {
            if (timeout < 0)
            {
                Connect(false);
                timeout = 60f;
            }
        }
        else if (_status.__isset.id)
        {
            var diff = DayTimer.SecondsLeft();
            if (diff < 0)
            {
                if (timeout < 0)
                {
                    Connect(false);
                    timeout = 60f;
                }
                else if (DayTimer.SecondsLeft() < -5) // waiting update from coroutine for 5 seconds
                {
                    // Dropping the status zeroes the timers and makes Connected false, so later
                    // frames take the no-status branch and reconnect once the countdown runs out.
                    Status = null;
                }
            }
        }
        else if (timeout < 0)
        {
            Connect(false);
            timeout = 600f;
        }
    }

    /// <summary>
    /// Starts the big prize and resource polling loops on this component.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(UpdateGetBigPrizeStatusAsync());
        StartCoroutine(UpdateResourcesStatusAsync());
    }

    /// <summary>
    /// On resume, each timer is recomputed from the unbiased clock since its last Init, so time
    /// spent paused is subtracted: a 3600 s day timer paused for 600 s resumes at about 3000 s.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            DayTimer.Refresh();
            ChampTimer.Refresh();
            NextChampTimer.Refresh();
        }
    }

    /// <summary>
    /// clear decides what happens when no reply comes back. With true, an unreachable network or a
    /// missing response wipes status, results and race reply and notifies listeners. Start and
    /// Update pass false, so a failed poll keeps the old state.
    /// </summary>
    public void Connect(bool clear = true)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (clear)
            {
                DoClear();
            }
            return;
        }
        Connecting = true;

        StartCoroutine(ConnectToChampionat(clear));
    }

    /// <summary>
    /// http race request
    /// </summary>
    public void OnRaceResult(bool isWin)
    {
        // A race is reported only after SetupRace has built raceRequest; without one, or while
        // offline, the result is dropped.
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        StartCoroutine(RaceRequest(isWin));
    }

    /// <summary>
    /// A booster purchase needs the same race request as OnRaceResult, because the bonus request
    /// copies its ids.
    /// </summary>
    public bool CanBuyVPBooster()
    {
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// http booster request
    /// </summary>
    public bool OnBoosterBuy(List<BoosterData.Type> boosters)
    {
        // False tells the caller nothing was sent; true only means the request was started, not
        // that it succeeded.
        if (!CanBuyVPBooster())
        {
            return false;
        }
        StartCoroutine(BoosterRequest(boosters));
        return true;
    }

    /// <summary>
    /// Waits frame by frame until the connection helper has a UUID, then runs the status request to
    /// completion before clearing Connecting.
    /// </summary>
    IEnumerator ConnectToChampionat(bool doClear)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (doClear)
            {
                DoClear();
            }
            yield break;
        }

        // Reset before the request, so a reply from an earlier attempt does not count for this
        // one.
        wasAnswer = false;

        while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID))
        {
            yield return null;
        }

        yield return StartCoroutine(StatusRequest());

        if (doClear && !wasAnswer)
        {
            DoClear();
        }
        Connecting = false;
    }

    /// <summary>
    /// Resets everything received from the server; Status = null also zeroes the timers through the
    /// setter. Listeners are told so they can show the empty state.
    /// </summary>
    void DoClear()
    {
        Status = null;
        lastResult = null;
        lastlastResult = null;
        raceResponse = null;

        if (onStatusUpdate != null)
        {
            onStatusUpdate();
        }
    }

    /// <summary>
    /// Applies a status reply in a fixed order. Results and server time come first, then Status,
    /// whose setter restarts the timers, so the later Started check sees the new values. Ranks are
    /// then saved, the announce day is reset when no championship is running, listeners are
    /// notified, and finally the ticket count is requested again.
    /// </summary>
    void OnStatusUpdate(ChampionshipStatusResponse response, ChampionshipInfo info)
    {
        Info = info;
        wasAnswer = true;
        lastResult = response.LastResult;
        lastlastResult = response.LastLastResult;
        currentServerTime = response.CurrentServerTime;
        Status = response.Status;

        // Runs after the last results and the new status are stored.
        SupportRequest.ValidateChampionshipResult();

        IsHaveQueuedChampionships = response.IsHaveQueuedChampionships;

        SaveRanks();

        if (!Started)
        {
            ResetAnnounceCurrentDay();
        }

        if (onStatusUpdate != null)
        {
            onStatusUpdate();
        }
        UpdateTicketsInfo();
    }

    /// <summary>
    /// Asks the server for the ticket count. On failure the count is forced to zero and the pending
    /// refresh stopped; on success both the count and the next-ticket time come from the reply. The
    /// callback runs on the main thread after the worker thread finishes.
    /// </summary>
    void UpdateTicketsInfo()
    {
        ChampionshipTicketsStatus((response) =>
        {
            if (!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                return;
            }
            TicketsCount = response.TicketsCount;
            TicketRefreshTime = UnbiasedTime.Instance.Now() +
                                TimeSpan.FromMilliseconds(response.NextTicketTTL);
        });
    }

    /// <summary>
    /// Spends a ticket locally at once, then sends the entry. A successful reply overwrites the
    /// local count with the server's; a failed one sets it to zero.
    /// </summary>
    public void SendUseTickets()
    {
        TicketsCount--;
        EnterChampionship((response) =>
        {
            if (!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                return;
            }
            TicketsCount = response.TicketsCount;
            TicketRefreshTime = UnbiasedTime.Instance.Now() +
                                TimeSpan.FromMilliseconds(response.NextTicketTTL);
        });
    }

    /// <summary>
    /// Adds the tickets locally before the server answers. A successful reply leaves the local
    /// count as it is; a failed one sets it to zero.
    /// </summary>
    public void SendAddTickets(int count)
    {
        TicketsCount += count;

        AddTicketsToPlayer(count, (response) =>
        {
            if (!response.RequestResult)
            {
                Debug.LogError("ticket status error " + response.RequestResult);
                TicketsCount = 0;
                if (_refreshTicketsInfoOnNextTTlRoutine != null)
                    CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
                return;
            }
        });
    }

    /// <summary>
    /// Stops any pending refresh before scheduling a new one, so this method keeps at most one
    /// refresh waiting. The coroutine runs on CoroutineStarter, not on this component.
    /// </summary>
    private void RefreshTicketsInfoOnNextTTl(long msToNextTicketTTL)
    {
        if (_refreshTicketsInfoOnNextTTlRoutine != null)
            CoroutineStarter.StopCoroutine(_refreshTicketsInfoOnNextTTlRoutine);
        _refreshTicketsInfoOnNextTTlRoutine =
            CoroutineStarter.StartCoroutine(RefreshTicketsInfoOnNextTTlAsync(msToNextTicketTTL));
    }

    private IEnumerator RefreshTicketsInfoOnNextTTlAsync(long msToNextTicketTTL)
    {
        // msToNextTicketTTL / 1000 is integer division on a long, so the wait is in whole seconds:
        // 2500 ms waits 2 seconds.
        yield return new WaitForSeconds(msToNextTicketTTL / 1000);
        UpdateTicketsInfo();
    }

    /// <summary>
    /// -1 marks that no day is announced; the profile is saved only when the stored value actually
    /// changes.
    /// </summary>
    private void ResetAnnounceCurrentDay()
    {
        var newValue = -1;
        if (ChampionshipResult.CurrentAnnounceDay != newValue)
        {
            ChampionshipResult.CurrentAnnounceDay = newValue;
            Settings.Instance.SaveProfile();
        }
    }

    void OnRaceResponse(ChampionshipRaceResponse response)
    {
        raceResponse = response;
        if (onRaceUpdate != null)
        {
            onRaceUpdate(response);
        }
    }

    /// <summary>
    /// Stores each prize's RankInPercent in the profile once: a list that already has entries is
    /// kept, so later statuses do not overwrite it.
    /// </summary>
    void SaveRanks()
    {
        if (Status == null)
        {
            return;
        }

        if (ChampionshipResult.RankInPercentList == null || ChampionshipResult.RankInPercentList.Count == 0)
        {
            ChampionshipResult.RankInPercentList = new List<int>();
            for (int i = 0; i < Status.Prizes.Count; i++)
            {
                ChampionshipResult.RankInPercentList.Add((int) ((ChampionshipPrize) Status.Prizes[i]).RankInPercent);
            }
            Settings.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// Folds a booster reply into the stored race reply as deltas. Stored Rank 50 with RankEarned
    /// 10 and a new rank of 40 gives RankEarned 0 and Rank 40. Stored ScoreTotal 1000 with
    /// ScoreEearnedWithBonus 100 and a new total of 1200 gives 300 and 1200. raceResponse must
    /// already hold a race reply.
    /// </summary>
    void OnBoosterResponse(ChampionshipBonusResponse response)
    {
        raceResponse.Participants = response.Participants;
        raceResponse.RankEarned += (response.Rank - raceResponse.Rank);
        raceResponse.Rank = response.Rank;

        raceResponse.ScoreEearnedWithBonus += response.ScoreTotal - raceResponse.ScoreTotal;
        raceResponse.ScoreTotal = response.ScoreTotal;
        raceResponse.BonusPurchasedBoosterInPercent = response.BonusPurchasedBoosterInPercent;
        if (onRaceUpdate != null)
        {
            onRaceUpdate(raceResponse);
        }
    }

    /// <summary>
    /// Endless loop that asks the server every updateResourcesInfoSec seconds whether resources
    /// were granted; while the connection helper reports no connection it only waits. When a grant
    /// arrives, money is added first, then each resource is shown on its own screen, cars are added
    /// to the profile and, for a career status, stored career progress is moved to the server's map
    /// and level before the map screen is rebuilt.
    /// </summary>
    private IEnumerator UpdateResourcesStatusAsync()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(updateResourcesInfoSec);
        while (true)
        {
            if (!JcConnectionHelper.IsConnected())
            {
                yield return waitForSeconds;
                continue;
            }

            AddResourceToPlayerCheckResponse response = null;
            // The request callback fires in a later frame, so this flag is polled each frame until
            // it has run.
            bool isLoading = true;
            AddResourceToPlayerCheck((responseCallback) =>
            {
                response = responseCallback;
                isLoading = false;
            });

            while (isLoading)
            {
                yield return null;
            }

            // A failed call leaves response null; both that case and an empty grant wait for the
            // next interval.
            if (response == null || !response.ContainsResource)
            {
                yield return waitForSeconds;
                continue;
            }

            if (response.ResourceList != null)
            {
                // HARD adds to the second Money argument and SOFT to the first; other resource
                // types add nothing here but are still shown below.
                for (int i = 0; i < response.ResourceList.Count; i++)
                {
                    AddingResource res = response.ResourceList[i];
                    switch (res.ResourceType)
                    {
                        case ResourceType.HARD:
                            new Money(0, res.Count).AddIt();
                            continue;
                        case ResourceType.SOFT:
                            new Money(res.Count, 0).AddIt();
                            continue;
                        default: continue;
                    }
                }

                // One screen per granted resource, shown in turn. During a race the pause screen
                // is pushed first; each step waits until the screen stack is non-empty and then
                // until the resource screen is no longer current.
                for (int i = 0; i < response.ResourceList.Count; i++)
                {
                    AddingResource resources = response.ResourceList[i];
                    if (Race.Instance && !(ScreenController.instance.current is PauseScreen))
                    {
                        ScreenController.instance.PushScreen<PauseScreen>(hideOtherScreens: true);
                    }
                    while ((ScreenController.instance == null) || (ScreenController.instance.stackScreenCount == 0))
                    {
                        yield return null;
                    }

                    GSResourcesGettingScreen screen = ScreenController.instance.PushScreen<GSResourcesGettingScreen>(true);
                    screen.SetResourcesInfo(resources);
                    while (screen.isCurrent)
                    {
                        yield return null;
                    }
                }
            }

            if (response.CarList != null)
            {
                // Each car is added with the id of its first paint preset whose RaceOnly is false.
                for (int i = 0; i < response.CarList.Count; i++)
                {
                    while ((ScreenController.instance == null) || (ScreenController.instance.stackScreenCount == 0))
                    {
                        yield return null;
                    }

                    if (Race.Instance && !(ScreenController.instance.current is PauseScreen))
                    {
                        ScreenController.instance.PushScreen<PauseScreen>(hideOtherScreens: true);
                    }
                    string car = response.CarList[i];
                    int paintID = 0;
                    CarVisualSettings visual = CarVisualSettings.LoadSettingsByCarName(car, true);
                    bool isRaceMod = false;
                    paintID = visual.Presets.Find(p => p.RaceOnly == isRaceMod).Id;
                    Settings.Instance.AddCar(car, paintID);
                }
            }

            if (response.CareerStatus != CareerStatus.NONE)
            {
                while ((ScreenController.instance == null) || (ScreenController.instance.stackScreenCount == 0))
                {
                    yield return null;
                }

                if (Race.Instance && !(ScreenController.instance.current is PauseScreen))
                {
                    ScreenController.instance.PushScreen<PauseScreen>(hideOtherScreens: true);
                }

                // Map and level come from single digits in the enum name: the character three from
                // the end is the map and the last one is the level, so a name ending in 2_4 gives
                // map 2, level 4.
                string careerStatus = Enum.GetName(typeof(CareerStatus), response.CareerStatus);
                int mapNumber = Int32.Parse(careerStatus.Substring(careerStatus.Length - 3, 1));
                int levelNumber = Int32.Parse(careerStatus.Substring(careerStatus.Length - 1, 1));

                if (ScreenController.instance)
                {
                    MapScreen mapscreen = ScreenController.instance.GetScreen<MapScreen>();
                    if (mapscreen)
                    {
                        Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;

                        // The player's position is the last available story level on the current
                        // map, or the last level in the sequence when none is available.
                        MapPin currentPin = mapscreen.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Story);
                        const LevelData.Difficulty diff = LevelData.Difficulty.Nothing;

                        var levelObj = currentPin.levels.LastAvailableLevel(diff);
                        string level = levelObj == null ? currentPin.levels.levelsSequence[currentPin.levels.levelsSequence.Count - 1].name : levelObj.name;
                        // The offsets come from careerStatus's length, so the level name is read
                        // at the same positions as the status name.
                        var currentMapNumber = Int32.Parse(level.Substring(careerStatus.Length - 3, 1));
                        var currentLevelNumber = Int32.Parse(level.Substring(careerStatus.Length - 1, 1));

                        // Server ahead on a later map: the current map is finished from
                        // currentLevelNumber on, then every level of each map in between, then
                        // levels 1 to levelNumber of the target map. Each loop stops at the first
                        // id with no LevelData. Current map 1 level 3 and target map 3 level 2
                        // walk Career1_3, Career1_4 and onward, then Career2_1 and onward, then
                        // Career3_1 and Career3_2.
                        if (currentMapNumber < mapNumber)
                        {
                            for (int i = currentLevelNumber; ; i++)
                            {
                                string careerId = $"Career{currentMapNumber}_" + i;
                                LevelData currentLevel = LevelDataContainer.GetLevelDataByName(careerId);
                                // Each reached level gets its rewards applied, is marked won and
                                // has WinCount raised by one; a missing stats entry is created as
                                // won.
                                if (currentLevel != null)
                                    currentLevel.ApplyRewards();
                                else
                                    break;

                                if (stats.ContainsKey(careerId))
                                    stats[careerId].IsWon = true;
                                else
                                    stats.Add(careerId, new NetworkModel.LevelStats(careerId, true));

                                stats[careerId].WinCount += 1;
                            }

                            for (int j = currentMapNumber + 1; j < mapNumber; j++)
                            {
                                for (int i = 1; ; i++)
                                {
                                    string careerId = $"Career{j}_" + i;
                                    LevelData currentLevel = LevelDataContainer.GetLevelDataByName(careerId);

                                    if (currentLevel != null)
                                        currentLevel.ApplyRewards();
                                    else
                                        break;

                                    if (stats.ContainsKey(careerId))
                                        stats[careerId].IsWon = true;
                                    else
                                        stats.Add(careerId, new NetworkModel.LevelStats(careerId, true));

                                    stats[careerId].WinCount += 1;
                                }
                            }

                            for (int i = 1; i <= levelNumber; i++)
                            {
                                string careerId = $"Career{mapNumber}_" + i;
                                var currentLevel = LevelDataContainer.GetLevelDataByName(careerId);

                                if (currentLevel != null)
                                    currentLevel.ApplyRewards();
                                else
                                    break;

                                if (stats.ContainsKey(careerId))
                                    stats[careerId].IsWon = true;
                                else
                                    stats.Add(careerId, new NetworkModel.LevelStats(careerId, true));

                                stats[careerId].WinCount += 1;
                            }
                        }
                        else if (currentLevelNumber <= levelNumber && currentMapNumber == mapNumber)
                        {
                            for (int i = currentLevelNumber; i <= levelNumber; i++)
                            {
                                string careerId = $"Career{mapNumber}_" + i;
                                LevelData currentLevel = LevelDataContainer.GetLevelDataByName(careerId);
                                if (currentLevel != null)
                                    currentLevel.ApplyRewards();
                                else
                                    break;

                                if (stats.ContainsKey(careerId))
                                    stats[careerId].IsWon = true;
                                else
                                    stats.Add(careerId, new NetworkModel.LevelStats(careerId, true));

                                stats[careerId].WinCount += 1;
                            }
                        }
                        else
                        {
                            // The player is ahead of the server: career stats past the target are
                            // removed and the chapter, with the map's page, is moved back.
                            var removeList = new List<string>();
                            // Keys are collected first because removing from a Dictionary while
                            // iterating it throws. Only keys starting with Career are checked;
                            // those on a later map, or on the target map past its level, are
                            // dropped.
                            foreach (var statsItem in stats)
                            {
                                if (!statsItem.Key.Substring(0, 6).Equals("Career"))
                                    continue;

                                int statusCarMapNumber = Int32.Parse(statsItem.Key.Substring(careerStatus.Length - 3, 1));
                                int statusCarLevelNumber = Int32.Parse(statsItem.Key.Substring(careerStatus.Length - 1, 1));

                                if ((statusCarMapNumber > mapNumber) || ((statusCarMapNumber == mapNumber) && (statusCarLevelNumber > levelNumber))) 
                                {
                                    removeList.Add(statsItem.Key);
                                }
                            }

                            foreach (var itemForDelete in removeList)
                            {
                                stats.Remove(itemForDelete);
                            }

                            Settings.Instance.profile.CareerData.CurrentChapter.Chapter = mapNumber;
                            // currentIdx is zero-based, so map 3 selects index 2.
                            mapscreen.mapSelector.currentIdx = mapNumber - 1;
                        }

                        Settings.Instance.SaveProfile();

                        // Toggling the object off and on reruns its disable and enable handlers
                        // before OnMapChanged rebuilds the view.
                        mapscreen.gameObject.SetActive(false);
                        mapscreen.gameObject.SetActive(true);
                        mapscreen.OnMapChanged();

                        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
                            yield return null;

                        ScreenController.instance.PushScreen<MapScreen>(true);

                        Career career = FindObjectOfType<Career>();
                        if (career)
                            career.StopAllTutorials();
                    }
                }

                // Checked after every career status change, whether or not a map screen was found.
                if (OfferManager.instance)
                    OfferManager.instance.offerUpgradeCarLure.CheckLures();
            }
            yield return waitForSeconds;
        }
    }

    bool raceRequestInProgress = false;

    /// <summary>
    /// Polls the big prize status forever: one request, then updateBigPrizeInfoSec seconds of
    /// waiting, on each pass.
    /// </summary>
    public IEnumerator UpdateGetBigPrizeStatusAsync()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(updateBigPrizeInfoSec);
        while (true)
        {
            if (!Connected)
            {
                yield return null;
            }
            yield return BigPrizeRequest();
            yield return waitForSeconds;
        }
    }

    /// <summary>
    /// Stores the latest reply; a failed call stores null.
    /// </summary>
    void OnBigPrizeStatusUpdate(BigPrizeStatusResponse responce)
    {
        bigPrizeResponse = responce;
    }

    /// <summary>
    /// Each public request method below starts its coroutine on this component and returns at once;
    /// onResponse is called later on the main thread, with null when every attempt failed.
    /// </summary>
    public void ValidateDeviceCode(string code, Action<DeviceCodeActivationResponse> onResponse)
    {
        StartCoroutine(DeviceCodeActivationRequest(code, onResponse));
    }

    public void GetLotteryInfo(Action<LotteryResponse> onResponse)
    {
        StartCoroutine(LotteryRequest(onResponse));
    }

    public void GetExtraBonusInfo(Action<GetExtraBonusOnStartResponse> onResponse)
    {
        StartCoroutine(CheckExtraBonusRequest(onResponse));
    }

    public void StartNewStage(Action<ChampionshipStartNewStageResponse> onResponse)
    {
        StartCoroutine(StartNewStageRequest(onResponse));
    }

    public void LeaderboardGetPlayerRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboardGetPlayerRequest(onResponse));
    }

    public void LeaderboardGetPlayerLastRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboardGetPlayerLastRequest(onResponse));
    }

    public void LeaderboarRequest(int offset, int count, Action<ChampionshipLeaderboardResponse> onResponse)
    {
        StartCoroutine(ChampionshipLeaderboarRequest(offset, count, onResponse));
    }

    public void PasswordRestore(string email, Action<PasswordRestoreResponse> onResponse)
    {
        StartCoroutine(PasswordRestoreRequest(email, onResponse));
    }

    public void SendLoginToConfirm(string tempLogin, string login, string loginPassHash, string userName, Action<SendLoginToConfirmResponse> onResponse)
    {
        StartCoroutine(SendLoginToConfirmRequest(tempLogin, login, loginPassHash, userName, onResponse));
    }

    public void ChampionshipTicketsStatus(Action<ChampionshipTicketsStatusResponse> onResponse)
    {
        StartCoroutine(ChampionshipTicketsStatusRequest(onResponse));
    }

    public void EnterChampionship(Action<EnterChampionshipResponse> onResponse)
    {
        StartCoroutine(EnterChampionshipRequest(onResponse));
    }

    public void AddTicketsToPlayer(int ticketsToAddCount, Action<AddTicketsToPlayerResponse> onResponse)
    {
        StartCoroutine(AddTicketsToPlayerRequest(ticketsToAddCount, onResponse));
    }

    public void AddResourceToPlayerCheck(Action<AddResourceToPlayerCheckResponse> onResponse)
    {
        StartCoroutine(AddResourceToPlayerCheckRequest(onResponse));
    }

    public void CheaterAlert(Action<CheaterAlertResponse> onResponse)
    {
        StartCoroutine(CheaterAlertRequest(onResponse));
    }

    public void BalanceInfo(Action<BalanceInfoResponse> onResponse)
    {
        StartCoroutine(BalanceInfoRequest(onResponse));
    }

    /// <summary>
    /// Runs in the editor when the component loads or a field changes, logging an error for each
    /// empty address.
    /// </summary>
    private void OnValidate()
    {
        if (string.IsNullOrEmpty(productionAddr)) Debug.LogError("productionAddr must be a link to production server");
        if (string.IsNullOrEmpty(testAddr)) Debug.LogError("testAddr must be a link to test server");
    }

    #region Static Programming Interface

    /// <summary>
    /// Three prize addresses read from the status XML; LoadInfo accepts the object only when all
    /// three are set.
    /// </summary>
    public class ChampionshipInfo
    {
        public string prizeUrl1;
        public string prizeUrl2;
        public string prizeUrl3;
    }

    /// <summary>
    /// Countdown that keeps two clocks: Time.unscaledTime for frame-to-frame progress and the
    /// unbiased wall clock for catching up after a pause. Init starts it, Refresh resyncs it from
    /// the wall clock, and SecondsLeft goes negative once the time has run out.
    /// </summary>
    public class Timer
    {
        private long receiveTime;
        private float initialDuration;
        private float startTime;
        private float secondsLeft;

        public void Init(int duration)
        {
            receiveTime = UnbiasedTime.Instance.Now().Ticks;
            initialDuration = duration;
            startTime = Time.unscaledTime;
            secondsLeft = initialDuration;
        }

        public void Refresh()
        {
            long timerTime = UnbiasedTime.Instance.Now().Ticks;

            // Wall time elapsed since Init is subtracted from the original duration rather than
            // from the current value, so repeated refreshes do not pile up error.
            secondsLeft = initialDuration - (float)new TimeSpan(timerTime - receiveTime).TotalSeconds;
            startTime = Time.unscaledTime;
        }

        public float SecondsLeft()
        {
            // With secondsLeft 100 and 30 unscaled seconds since Init or Refresh it returns 70;
            // after 120 seconds it returns -20.
            float passed = Time.unscaledTime - startTime;
            return secondsLeft - passed;
        }
    }

    /// <summary>
    /// Pairs a reply with the text of the last failure; data keeps its default when every attempt
    /// failed.
    /// </summary>
    class ResultBase<T>
    {
        internal string message = null;
        internal T data = default(T);
    }

    class StatusResult : ResultBase<ChampionshipStatusResponse> { }

    class RaceResult : ResultBase<ChampionshipRaceResponse> { }

    class BoosterResult : ResultBase<ChampionshipBonusResponse> { }

    class BigPrizeResult : ResultBase<BigPrizeStatusResponse> { }

    class LotteryResult : ResultBase<LotteryResponse> { }

    class DeviceCodeActivationResult : ResultBase<DeviceCodeActivationResponse> { }

    class GetExtraBonusOnStartResult : ResultBase<GetExtraBonusOnStartResponse> { }

    class ChampionshipStartNewStageResult : ResultBase<ChampionshipStartNewStageResponse> { }

    class ChampionshipLeaderboardResult : ResultBase<ChampionshipLeaderboardResponse> { }

    class ChampionshipLeaderboardGetPlayerResult : ResultBase<ChampionshipLeaderboardGetPlayerResponse> { }

    class PasswordRestoreResult : ResultBase<PasswordRestoreResponse> { }

    class SendLoginToConfirmResult : ResultBase<SendLoginToConfirmResponse> { }

    class ChampionshipTicketsStatusResult : ResultBase<ChampionshipTicketsStatusResponse> { }

    class EnterChampionshipResult : ResultBase<EnterChampionshipResponse> { }

    class AddTicketsToPlayerResult : ResultBase<AddTicketsToPlayerResponse> { }

    class AddResourceToPlayerCheckResult : ResultBase<AddResourceToPlayerCheckResponse> { }

    class CheaterAlertResult : ResultBase<CheaterAlertResponse> { }

    class BalanceInfoResult : ResultBase<BalanceInfoResponse> { }

    /// <summary>
    /// Runs on a worker thread. Each attempt opens a new HTTP transport with the compact protocol
    /// and calls sendFunc; exceptions are turned into message text instead of escaping. Attempts
    /// repeat until data is non-null or attemptCount runs out, so 3 means at most three calls. The
    /// same result object is reused, so message keeps the text of the last failure.
    /// </summary>
    private static TResult Worker<TResult, TResponse>(string serverAddr, Func<ChampionshipService.Client, TResponse> sendFunc, TResult defaultResult, int attemptCount = 1) where TResult : ResultBase<TResponse>
    {
        int attempts = attemptCount;
        TResult result = defaultResult;

        do
        {
            try
            {
                THttpClient transport = new THttpClient(new Uri(serverAddr));
                TCompactProtocol protocol = new TCompactProtocol(transport);
                ChampionshipService.Client client = new ChampionshipService.Client(protocol);
                transport.Open();

                result.data = sendFunc(client);
            }
            catch (ServiceException se)
            {
                result.message = "ChampionshipService: " + se;
            }
            catch (Exception e)
            {
                result.message = "ChampionshipService: throws " + e;
            }

            if (result.data != null)
            {
                break;
            }
        } while (--attempts > 0);

        return result;
    }

    private static T getDefaultResut<T, TResponse>() where T : ResultBase<TResponse>
    {
        T result = new ResultBase<TResponse>
        {
            data = default(TResponse),
            message = string.Empty
        } as T;
        return result;
    }

    private static StatusResult StatusWorker(string serverAddr, ChampionshipStatusRequest request)
    {
        StatusResult result = new StatusResult
        {
            data = null,
            message = string.Empty
        };
        // Status polls get three attempts before a failure is logged.
        return Worker(serverAddr, client => client.status(request), result, 3);
    }

    /// <summary>
    /// Skipped entirely for a locked account. The call runs on a new thread while the coroutine
    /// yields each frame until it ends, so the frame is not blocked. On success the info XML is
    /// loaded first, so OnStatusUpdate receives it together with the status.
    /// </summary>
    private IEnumerator StatusRequest()
    {
        if (Settings.Instance.profile.Account.ILocked)
        {
            yield break;
        }

        StatusResult result = null;

        ChampionshipStatusRequest request = new ChampionshipStatusRequest()
        {
            PlayerId = SessionInfo.Instance.GetPlayerId(),
        };

        System.Action worker = delegate()
        {
            result = StatusWorker(ServerAddr, request);
        };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        } while (oThread.IsAlive);

        if (result.data == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            // Without a status in the reply LoadInfo is not run, and championshipInfo keeps its
            // previous value.
            if (result.data != null && result.data.Status != null)
            {
                yield return StartCoroutine(LoadInfo(result.data.Status.Url));
            }
            OnStatusUpdate(result.data, championshipInfo);
        }
    }

    ChampionshipInfo championshipInfo;

    /// <summary>
    /// Clears the previous info first, so an empty url, a download error or an incomplete file all
    /// leave it null.
    /// </summary>
    IEnumerator LoadInfo(string url)
    {
        championshipInfo = null;
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }

        // The download is polled each frame until isDone is set.
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            yield break;
        }

        try
        {
            ChampionshipInfo info = FromXml(www.text);
            // All three prize urls must be non-empty; a file that sets only some of them is
            // rejected as a whole.
            if (!string.IsNullOrEmpty(info.prizeUrl1) && !string.IsNullOrEmpty(info.prizeUrl2) && !string.IsNullOrEmpty(info.prizeUrl3))
            {
                championshipInfo = info;
            }
            else
            {
                Debug.LogError("Invalid championat info");
                yield break;
            }
        }
        catch (Exception e)
        {
            // A parse failure is logged and leaves championshipInfo null from the reset above.
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Reads the XML as rows, taking the first cell as a name, compared case-insensitively, and the
    /// second as its value. Rows named url1, url2 and url3 fill the matching fields; empty rows and
    /// other names are ignored, and a row with one cell gives an empty value.
    /// </summary>
    ChampionshipInfo FromXml(string content)
    {
        var data = Xml2Table.LoadXmlFromString(content);
        ChampionshipInfo result = new ChampionshipInfo();

        int length = data.data.Count - 1;
        List<string> rec = data.data[0];

        for (int i = 0; i < data.data.Count; i++)
        {
            List<string> record = data.data[i];
            if (record.Count == 0)
            {
                continue;
            }

            string name = record[0].ToLower();
            string value = record.Count > 1 ? record[1] : string.Empty;
            if (name.Equals("url1"))
            {
                result.prizeUrl1 = value;
            }
            else if (name.Equals("url2"))
            {
                result.prizeUrl2 = value;
            }
            else if (name.Equals("url3"))
            {
                result.prizeUrl3 = value;
            }
        }

        return result;
    }

    /// <summary>
    /// Built by SetupRace and used by RaceRequest and BoosterRequest; RaceRequest fills in the win
    /// flag just before sending.
    /// </summary>
    ChampionshipRaceRequest raceRequest;
    /// <summary>
    /// Call before a race. It clears the previous race reply and, only while a championship has
    /// started, builds a new request with a fresh network id, the current championship id and day,
    /// and the boosters. PurchasedBooster is true when the list contains VPBooster. CarId and
    /// RaceCar come from the car argument; CarClass and CarRank come from the profile's current
    /// car.
    /// </summary>
    public void SetupRace(int raceNum, int opponentRating, NetworkModel.Car car, List<BoosterData.Type> boosters)
    {
        raceResponse = null;
        raceRequestInProgress = false;
        if (!Started)
        {
            return;
        }

        raceRequest = new ChampionshipRaceRequest();
        raceRequest.RequestId = Settings.CreateNetworkId();
        raceRequest.ChampionshipId = Status.Id;
        raceRequest.ChampionshipDay = Status.Day;
        raceRequest.OpponentCarRating = opponentRating;
        raceRequest.RaceNumber = raceNum;
        raceRequest.CarId = car.Model;
        raceRequest.RaceCar = car.Upgrades.RaceMod;
        raceRequest.PurchasedBooster = boosters != null && boosters.Contains(BoosterData.Type.VPBooster);
        raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId();
        // The game's car class is cast by numeric value onto the protocol's ChampionshipCarClass.
        raceRequest.CarClass = (ChampionshipCarClass) InfoCarData.CarClassByName(Settings.Instance.currentCar.Model);

        raceRequest.Boosters = new List<BoosterType>();
        if (boosters != null)
        {
            for (int i = 0; i < boosters.Count; i++)
            {
                // Booster types are cast by numeric value, so BoosterData.Type and the protocol
                // BoosterType must keep the same numbering.
                raceRequest.Boosters.Add((BoosterType) boosters[i]);
            }
        }

        raceRequest.CarRank = (int) (Settings.Instance.currentCar.Rating);
    }

    static RaceResult RaceWorker(string serverAddr, ChampionshipRaceRequest request)
    {
        RaceResult result = new RaceResult
        {
            data = null,
            message = string.Empty
        };
        // Race calls get a single attempt, Worker's default.
        return Worker(serverAddr, client => client.race(request), result);
    }

    /// <summary>
    /// Marks a race call in progress, fills in the win flag and, if the player id is missing, takes
    /// it from the session before the thread starts, so the worker sends the corrected request. The
    /// reply, null on failure, reaches onRaceUpdate through OnRaceResponse; an exception there is
    /// logged and the flag is still cleared.
    /// </summary>
    IEnumerator RaceRequest(bool isWin)
    {
        raceRequestInProgress = true;
        RaceResult result = null;

        raceRequest.IsRaceWin = isWin;

        System.Action worker = delegate()
        {
            result = RaceWorker(ServerAddr, raceRequest);
        };

        if (raceRequest.PlayerId == null || raceRequest.PlayerId.Name.IsNullOrEmpty())
        {
            Debug.LogError("Championship. raceRequest.PlayerId is null!!!!");
            raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId();
        }

        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);

        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            OnRaceResponse(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        raceRequestInProgress = false;
    }

    private static BoosterResult BoosterWorker(string serverAddr, ChampionshipBonusRequest request)
    {
        BoosterResult result = new BoosterResult
        {
            data = null,
            message = string.Empty
        };
        // Booster calls also get a single attempt.
        return Worker(serverAddr, client => client.bonus(request), result);
    }

    /// <summary>
    /// The bonus request repeats the race request's RequestId, PlayerId and ChampionshipId. A
    /// failed call passes null to OnBoosterResponse, and any exception from it is caught and
    /// logged.
    /// </summary>
    private IEnumerator BoosterRequest(List<BoosterData.Type> boosters)
    {
        BoosterResult result = null;

        ChampionshipBonusRequest request = new ChampionshipBonusRequest
        {
            RequestId = raceRequest.RequestId,
            PlayerId = raceRequest.PlayerId,
            ChampionshipId = raceRequest.ChampionshipId,
            Boosters = new List<BoosterType>()
        };
        if (boosters != null)
        {
            for (int i = 0; i < boosters.Count; i++)
            {
                request.Boosters.Add((BoosterType) boosters[i]);
            }
        }
        System.Action worker = delegate()
        {
            result = BoosterWorker(ServerAddr, request);
        };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();

        do
        {
            yield return null;
        } while (oThread.IsAlive);
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }

            OnBoosterResponse(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Shared tail of the request coroutines: runs the worker on its own thread and yields each
    /// frame until it ends. It logs the failure text when there is no reply, then calls onResponse
    /// with the reply or null. An exception thrown by the callback is logged, not rethrown.
    /// </summary>
    private static IEnumerator Request<TResult, TResponse>(string serverAddr, Func<TResult> getResultFromWorker, Action<TResponse> onResponse) where TResult : ResultBase<TResponse>
    {
        TResult result = null;
        Action worker = () =>
        {
            result = getResultFromWorker();
        };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        } while (oThread.IsAlive);

        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }

            onResponse.SafetyInvoke(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static BigPrizeResult BigPrizeWorker(string serverAddr)
    {
        BigPrizeResult result = new BigPrizeResult
        {
            data = null,
            message = string.Empty
        };
        // Big prize calls get three attempts and send no request body.
        return Worker(serverAddr, client => client.bigPrize(), result, 3);
    }

    /// <summary>
    /// Same thread-and-poll pattern as Request, but the reply, or null, is stored through
    /// OnBigPrizeStatusUpdate.
    /// </summary>
    private IEnumerator BigPrizeRequest()
    {
        BigPrizeResult result = null;
        Action worker = () =>
        {
            result = BigPrizeWorker(ServerAddr);
        };

        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        
        do
        {
            yield return null;
        } while (oThread.IsAlive);

        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }

            OnBigPrizeStatusUpdate(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static DeviceCodeActivationResult DeviceCodeActivationWorker(string serverAddr, DeviceCodeActivationRequest request)
    {
        DeviceCodeActivationResult result = new DeviceCodeActivationResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.activateDeviceCode(request), result, 3);
    }

    private IEnumerator DeviceCodeActivationRequest(string code, Action<DeviceCodeActivationResponse> onResponse)
    {
        // The request carries the code together with the session player's Uuid.
        string userId = SessionInfo.Instance.GetPlayerId().Uuid;
        DeviceCodeActivationRequest request = new DeviceCodeActivationRequest(code, userId);

        yield return Request(ServerAddr, () => DeviceCodeActivationWorker(ServerAddr, request), onResponse);
    }

    private static LotteryResult LotteryWorker(string serverAddr, LotteryRequest request)
    {
        LotteryResult result = new LotteryResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.lottery(request), result, 3);
    }

    private IEnumerator LotteryRequest(Action<LotteryResponse> onResponse)
    {
        LotteryRequest request = new LotteryRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => LotteryWorker(ServerAddr, request), onResponse);
    }

    private static GetExtraBonusOnStartResult CheckExtraBonusWorker(string serverAddr, GetExtraBonusOnStartRequest request)
    {
        GetExtraBonusOnStartResult result = new GetExtraBonusOnStartResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.checkExtraBonus(request), result, 3);
    }

    private IEnumerator CheckExtraBonusRequest(Action<GetExtraBonusOnStartResponse> onResponse)
    {
        GetExtraBonusOnStartRequest request = new GetExtraBonusOnStartRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => CheckExtraBonusWorker(ServerAddr, request), onResponse);
    }

    private static ChampionshipStartNewStageResult StartNewStageWorker(string serverAddr, ChampionshipStartNewStageRequest request)
    {
        ChampionshipStartNewStageResult result = new ChampionshipStartNewStageResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.startNewStage(request), result, 3);
    }

    private IEnumerator StartNewStageRequest(Action<ChampionshipStartNewStageResponse> onResponse)
    {
        // Needs a status, since the championship id is read from Status.
        ChampionshipStartNewStageRequest request = new ChampionshipStartNewStageRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId(),
            ChampionshipId = Status.Id
        };

        yield return Request(ServerAddr, () => StartNewStageWorker(ServerAddr, request), onResponse);
    }

    private static ChampionshipLeaderboardResult ChampionshipLeaderboardWorker(string serverAddr, ChampionshipLeaderboardRequest request)
    {
        ChampionshipLeaderboardResult result = new ChampionshipLeaderboardResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.leaderboard(request), result, 3);
    }

    private IEnumerator ChampionshipLeaderboarRequest(int offset, int count, Action<ChampionshipLeaderboardResponse> onResponse)
    {
        // offset and count are passed through unchanged; the championship id is read from Status,
        // which must be set.
        ChampionshipLeaderboardRequest request = new ChampionshipLeaderboardRequest
        {
            ChampionshipId = Status.Id,
            Offset = offset,
            Count = count
        };

        yield return Request(ServerAddr, () => ChampionshipLeaderboardWorker(ServerAddr, request), onResponse);
    }

    private static ChampionshipLeaderboardGetPlayerResult ChampionshipLeaderboardGetPlayerWorker(string serverAddr, ChampionshipLeaderboardGetPlayerRequest request)
    {
        ChampionshipLeaderboardGetPlayerResult result = new ChampionshipLeaderboardGetPlayerResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.leaderboardPlayer(request), result, 3);
    }

    private IEnumerator ChampionshipLeaderboardGetPlayerRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        // Looks up the player's entry in the current championship, read from Status.
        ChampionshipLeaderboardGetPlayerRequest request = new ChampionshipLeaderboardGetPlayerRequest
        {
            ChampionshipId = Status.Id,
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => ChampionshipLeaderboardGetPlayerWorker(ServerAddr, request), onResponse);
    }

    private IEnumerator ChampionshipLeaderboardGetPlayerLastRequest(Action<ChampionshipLeaderboardGetPlayerResponse> onResponse)
    {
        // Looks up the player's entry in the previous championship, using LastChampionshipId from
        // the current status.
        ChampionshipLeaderboardGetPlayerRequest request = new ChampionshipLeaderboardGetPlayerRequest
        {
            ChampionshipId = Status.LastChampionshipId,
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => ChampionshipLeaderboardGetPlayerWorker(ServerAddr, request), onResponse);
    }

    private static PasswordRestoreResult PasswordRestoreWorker(string serverAddr, PasswordRestoreRequest request)
    {
        PasswordRestoreResult result = new PasswordRestoreResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.passwordRestore(request), result, 3);
    }

    private IEnumerator PasswordRestoreRequest(string email, Action<PasswordRestoreResponse> onResponse)
    {
        PasswordRestoreRequest request = new PasswordRestoreRequest
        {
            Email = email
        };

        yield return Request(ServerAddr, () => PasswordRestoreWorker(ServerAddr, request), onResponse);
    }

    private static SendLoginToConfirmResult SendLoginToConfirmWorker(string serverAddr, SendLoginToConfirmRequest request)
    {
        SendLoginToConfirmResult result = new SendLoginToConfirmResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.sendLoginToConfirm(request), result, 3);
    }

    private IEnumerator SendLoginToConfirmRequest(string tempLogin, string login, string loginPassHash, string userName,
        Action<SendLoginToConfirmResponse> onResponse)
    {
        SendLoginToConfirmRequest request = new SendLoginToConfirmRequest
        {
            TempLogin = tempLogin,
            Login = login,
            LoginPassHash = loginPassHash,
            UserName = userName
        };

        yield return Request(ServerAddr, () => SendLoginToConfirmWorker(ServerAddr, request), onResponse);
    }

    private static ChampionshipTicketsStatusResult ChampionshipTicketsStatusWorker(string serverAddr, ChampionshipTicketsStatusRequest request)
    {
        ChampionshipTicketsStatusResult result = new ChampionshipTicketsStatusResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.championshipTicketsStatus(request), result, 3);
    }

    private IEnumerator ChampionshipTicketsStatusRequest(Action<ChampionshipTicketsStatusResponse> onResponse)
    {
        ChampionshipTicketsStatusRequest request = new ChampionshipTicketsStatusRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => ChampionshipTicketsStatusWorker(ServerAddr, request), onResponse);
    }

    private static EnterChampionshipResult EnterChampionshipWorker(string serverAddr, EnterChampionshipRequest request)
    {
        EnterChampionshipResult result = new EnterChampionshipResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.enterChampionship(request), result, 3);
    }

    private IEnumerator EnterChampionshipRequest(Action<EnterChampionshipResponse> onResponse)
    {
        EnterChampionshipRequest request = new EnterChampionshipRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => EnterChampionshipWorker(ServerAddr, request), onResponse);
    }

    private static AddTicketsToPlayerResult AddTicketsToPlayerWorker(string serverAddr, AddTicketsToPlayerRequest request)
    {
        AddTicketsToPlayerResult result = new AddTicketsToPlayerResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.addTicketsToPlayer(request), result, 3);
    }

    private IEnumerator AddTicketsToPlayerRequest(int ticketsToAddCount, Action<AddTicketsToPlayerResponse> onResponse)
    {
        AddTicketsToPlayerRequest request = new AddTicketsToPlayerRequest
        {
            PlayerId = SessionInfo.Instance.GetPlayerId(),
            TicketsToAdd = ticketsToAddCount
        };

        yield return Request(ServerAddr, () => AddTicketsToPlayerWorker(ServerAddr, request), onResponse);
    }

    private static AddResourceToPlayerCheckResult AddResourceToPlayerCheckWorker(string serverAddr, AddResourceToPlayerCheckRequest request)
    {
        AddResourceToPlayerCheckResult result = new AddResourceToPlayerCheckResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.addResourceToPlayerCheck(request), result, 3);
    }

    private IEnumerator AddResourceToPlayerCheckRequest(Action<AddResourceToPlayerCheckResponse> onResponse)
    {
        AddResourceToPlayerCheckRequest request = new AddResourceToPlayerCheckRequest()
        {
            PlayerId = SessionInfo.Instance.GetPlayerId()
        };

        yield return Request(ServerAddr, () => AddResourceToPlayerCheckWorker(ServerAddr, request), onResponse);
    }

    private static CheaterAlertResult CheaterAlertWorker(string serverAddr, CheaterAlertRequest request)
    {
        CheaterAlertResult result = new CheaterAlertResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.cheaterAlert(request), result, 3);
    }

    private IEnumerator CheaterAlertRequest(Action<CheaterAlertResponse> onResponse)
    {
        // Sends the balance log kept in the profile's analytics data together with the player id.
        CheaterAlertRequest request = new CheaterAlertRequest()
        {
            PlayerId = SessionInfo.Instance.GetPlayerId(),
            BalanceLog = Settings.Instance.profile.Analytics.ExtProfile.BalanceLog
        };

        yield return Request(ServerAddr, () => CheaterAlertWorker(ServerAddr, request), onResponse);
    }

    private static BalanceInfoResult BalanceInfotWorker(string serverAddr, BalanceInfoRequest request)
    {
        BalanceInfoResult result = new BalanceInfoResult
        {
            data = null,
            message = string.Empty
        };
        return Worker(serverAddr, client => client.sendBalanceInfo(request), result, 3);
    }

    private IEnumerator BalanceInfoRequest(Action<BalanceInfoResponse> onResponse)
    {
        // Sends the balance info kept in the profile's analytics data together with the player id.
        BalanceInfoRequest request = new BalanceInfoRequest()
        {
            PlayerId = SessionInfo.Instance.GetPlayerId(),
            BalanceInfo = Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo
        };

        yield return Request(ServerAddr, () => BalanceInfotWorker(ServerAddr, request), onResponse);
    }

    #endregion

    
}
