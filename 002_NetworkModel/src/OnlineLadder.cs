/*
 * Keeps a single persistent OnlineLadder component and reports finished ladder races to an online
 * ladder service over Thrift HTTP. OnRaceResult starts FinishRequest as a coroutine. FinishRequest
 * packs the race time, the defeated opponent and a snapshot of the player's profile and cars into
 * a RaceEndRequest, runs the blocking call on a worker thread and polls it each frame. On a reply
 * it grants money based on the place and stores the new signed race context and player through
 * SetupCurrent, which scales reward values by five. inFinishRequest stays true for the whole
 * exchange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.cyrevex.dragracing.protocol.ladder;
using com.cyrevex.dragracing.protocol.common;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using LadderStatus = com.cyrevex.dragracing.protocol.ladder.LadderStatus;
using NetworkModel;

public class OnlineLadder : MonoBehaviour
{
    #region static

    public const string WIN_URL_PREFIX = "win_url:";
    private static OnlineLadder _instance;
    private static bool _exit;
    public string productionAddr_ol;
    public string testAddr_ol;

    /// <summary>
    /// This is always the production address; testAddr_ol is only checked in OnValidate.
    /// </summary>
    public string ServerAddr 
    {
        get { return productionAddr_ol; }
    }

    /// <summary>
    /// The object is created lazily on first access. AddComponent runs Awake at once, and Awake
    /// already assigns _instance and keeps the game object across scene loads.
    /// </summary>
    public static OnlineLadder Instance
    {
        get
        {
            if (!_exit && _instance == null)
            {
                OnlineLadder prefab = new GameObject("OnlineLadder").AddComponent<OnlineLadder>();

                _instance = prefab;
            }
            return _instance;
        }
    }

    #endregion

    public Player Player
    {
        get { return _player; }
    }

    public bool Connecting
    {
        get;
        private set;
    }

    private bool _connecting;
    private Player _player;

    private void Awake()
    {
        // A second OnlineLadder added while one exists disables itself and leaves the first as the
        // instance.
        if (_instance)
        {
            enabled = false;
            return;
        }
        Connecting = false;
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    private bool initialTimeout;
    public float timeout;
    IEnumerator Start()
    {
        Connecting = true;
        initialTimeout = true;
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        Connect(false);
        initialTimeout = false;
    }

    public void Connect(bool force, bool clear = true)
    {
    }

    /// <summary>
    /// Starts sign-in if needed and waits while SocialHelper is busy. If sign-in still failed it
    /// exits and leaves Connecting unchanged; otherwise it sets Connecting to false.
    /// </summary>
    IEnumerator ConnectRoutine()
    {
        bool waitSignIn = false;
        if (!SocialHelper.instance.isSignIn)
        {
            SocialHelper.instance.AssociateWithGameNetwork();
            waitSignIn = true;
        }

        if (waitSignIn)
        {
            while (SocialHelper.instance.busy)
            {
                yield return null;
            }
        }

        if (!SocialHelper.instance.isSignIn)
        {
            yield break;
        }
        Connecting = false;
    }
    #region Update
    private void Update()
    {
    }
    #endregion

    /// <summary>
    /// Multiplies each reward value by five and truncates it to int, so a DailyReward of 20 becomes
    /// 100; a null player is ignored.
    /// </summary>
    static void Denominate(Player player)
    {
        if (player == null)
            return;
        player.DailyReward = (int)(player.DailyReward * 5);
        player.NextReward = (int)(player.NextReward * 5);
        if (player.CollectedDailyReward != null)
            player.CollectedDailyReward.Reward = (int)(player.CollectedDailyReward.Reward * 5);
    }

    public static void SetupCurrent(RaceContextSigned contextSigned, Player player)
    {
        {
            var ladder = Settings.Instance.profile.ProgressEvents.OnlineLadder;
            // The RaceContext bytes of the signed context are deserialized here and passed to
            // SelectedGame together with the signed form and the current global time.
            ladder.Selected = new NetworkModel.SelectedGame(contextSigned, Notifications.GetGlobalTime(), TMemoryBuffer.DeSerializeCompact<RaceContext>(contextSigned.RaceContext));
            ladder.Selected.Player = player;
            // This runs after the player is stored on Selected, so the stored player object
            // carries the scaled rewards.
            Denominate(player);
            foreach (var opp in ladder.Selected.Context.Opponents)
            {
                // Opponents get the same times-five scaling, but only on DailyReward and
                // NextReward.
                opp.DailyReward = (int)(opp.DailyReward * 5);
                opp.NextReward = (int)(opp.NextReward * 5);
            }
        }
    }

    public static void OnRaceResult(int place, Opponent defeatedOpponent, float raceTime, RaceContextSigned context)
    {
        Instance.StartCoroutine(Instance.FinishRequest(place, defeatedOpponent != null ? defeatedOpponent.Id : null, raceTime, context, OnlineLadderController.raceInfo));
    }

    //===============================================NETWORK

    void OnValidate()
    {
        if (productionAddr_ol.IsNullOrEmpty())
        {
            Debug.LogError("productionAddr must be a link to production server");
        }
        if (testAddr_ol.IsNullOrEmpty())
        {
            Debug.LogError("testAddr must be a link to test server");
        }
    }

    static string NotNull(string str)
    {
        return str != null ? str : string.Empty;
    }

    public const int LEADERBOARD_SIZE = 16;



    /// <summary>
    /// Appends the grade of every card whose grade is above zero, then a zero byte that ends the
    /// group; grades 2, 0, 3 give the bytes 2, 3, 0.
    /// </summary>
    static void Push(List<byte> bytes, List<UpgradeCard> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].Grade > 0) bytes.Add((byte)cards[i].Grade);
        }
        bytes.Add((byte)0);
    }

    static List<SCar> CollectCars()
    {
        var sCars = new List<SCar>();

        for (int index = 0; index < Settings.Instance.profile.Cars.Count; index++)
        {
            var c = Settings.Instance.profile.Cars[index];
            var list = new List<byte>();
            // Seven groups are pushed in this fixed order and each ends in a zero, so counting the
            // terminators splits the array back into categories.
            Push(list, c.Upgrades.Engine);
            Push(list, c.Upgrades.Induction);
            Push(list, c.Upgrades.Drivetrain);
            Push(list, c.Upgrades.Intake);
            Push(list, c.Upgrades.Tires);
            Push(list, c.Upgrades.Weight);
            Push(list, c.Upgrades.Nitro);

            SCar sCar = new SCar(c.Model, c.Upgrades.RaceMod, c.Upgrades.TurboCharged, c.Upgrades.NitroSystem, list.ToArray());
            sCars.Add(sCar);
        }

        return sCars;
    }

    static OnlineOpponentInfo FillInfo(OnlineOpponentInfo opp)
    {
        opp.Sprof = new SProfile(Settings.Instance.profile.ProgressEvents.Tutorial,
            Settings.Instance.profile.ProgressEvents.PurchaseNumber,
            CollectCars(),
            Settings.Instance.fund.premium,
            Settings.Instance.fund.common,
            Settings.Instance.profile.CareerData.Fame);
        return opp;
    }



    public bool inFinishRequest { get; private set; }

    protected static char[] codeArray = "abcdefghijklmnop".ToCharArray();
    /// <summary>
    /// Encodes each byte as two characters, high nibble first, using the sixteen letters in
    /// codeArray in place of hex digits. For example, 0x1F becomes "bp", and an empty array gives
    /// an empty string.
    /// </summary>
    public static string bytesToHex(byte[] bytes)
    {
        char[] chars = new char[bytes.Length * 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            int value = bytes[i] & 0xFF;
            chars[i * 2] = codeArray[(value >> 4) & 0xF];
            chars[i * 2 + 1] = codeArray[value & 0xF];
        }
        return new string(chars);
    }

    public class EndResponseWrap
    {
        public RaceEndResponse data;
        public string message;
    }

    /// <summary>
    /// Runs on a worker thread and never throws. Any failure becomes a message and leaves data
    /// null, which is what FinishRequest tests.
    /// </summary>
    static EndResponseWrap RaceFinishWorker(string serverAddr, RaceEndRequest request)
    {
        var wrapper = new EndResponseWrap();

        try
        {
            var uri = new Uri(serverAddr);

            var transport = new Thrift.Transport.THttpClient(uri);
            var protocol = new TCompactProtocol(transport);
            var client = new OnlineLadderService.Client(protocol);
            transport.Open();
            wrapper.data = client.raceEnd(request);
        }
        catch (ServiceException e)
        {
            wrapper.message = "OnlineLadderService: " + e.ToString();
        }
        catch (Exception e)
        {
            wrapper.message = "OnlineLadderService: raceEnd throws " + e.ToString();
        }

        return wrapper;
    }

    private int topRankOnThisDevice = int.MaxValue;

    public const int Attemps = 3;

    public IEnumerator FinishRequest(int place, byte[] opponentId, float raceTime, RaceContextSigned signedContext, RaceInfo raceInfo)
    {
        this.inFinishRequest = true;

        var request = new RaceEndRequest();
        request.RaceContextSigned = signedContext;
        request.RaceDetails = new RaceDetails();
        // Seconds are converted to whole milliseconds, so 12.3456 becomes 12345.
        request.RaceDetails.RaceTimeInMillis = (int)(raceTime * 1000);
        if (opponentId != null)
        {
            request.DefeatedOpponentId = opponentId;
        }

        var payloadObject = FillInfo(new OnlineOpponentInfo(NotNull(SocialHelper.instance.userName), Settings.Instance.currentCar, raceInfo, NotNull(SocialHelper.instance.avatarUrl)));
        request.RaceDetails.Payload = TMemoryBuffer.SerializeCompact(payloadObject);

        EndResponseWrap result = null;
        var serverAddr = Instance.ServerAddr;
        // The worker thread writes result, and the code reads it only after the polling loop sees
        // that the thread has ended.
        System.Action worker = delegate()
        {
            result = RaceFinishWorker(serverAddr, request);
        };
        {
            Thread oThread;
            try
            {
                oThread = new Thread(new ThreadStart(worker));
                oThread.Start();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                this.inFinishRequest = false;
                // If the thread cannot start, the flag is cleared here, because the normal reset
                // at the end is skipped.
                yield break;
            }

            // Yields one frame at a time, so the main thread keeps running while the HTTP call
            // blocks the worker.
            do
            {
                yield return null;
            } while (oThread.IsAlive);
        }
        if (result.data == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            try
            {
                // The amount depends on place: first gives 4 - 1 = 3, third gives 1.
                Money.AddIt(new Money(0, 4 - place));
                // Both calls share one try block, so a failure while adding money also skips
                // storing the new context.
                SetupCurrent(result.data.RaceContextSigned, result.data.Player);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        this.inFinishRequest = false;
    }
}

class ladder_Status
{
}
