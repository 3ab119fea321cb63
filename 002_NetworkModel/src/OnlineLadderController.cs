/*
 * Runs the player's car in an online ladder race and exchanges data with other screens through
 * static fields. On first activation it sends the signed race context to the ladder service on a
 * worker thread. It then releases the start countdown, or returns to the garage if no race context
 * comes back. During the race it records every gear change and the latest nitro use into the
 * static raceInfo. It also puts opponents that are far from the player on a separate collision
 * layer. When reactivated after the race, it fills the static raceResult with the player's place
 * and the best-ranked opponent finished behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.ladder;
using com.cyrevex.dragracing.protocol.common;
using NetworkModel;
using Thrift.Transport;
using Thrift.Protocol;
using UnityEngine;
using Object = UnityEngine.Object;
using dependency;

public class OnlineLadderController : CarController
{
    public static SelectedGame ladderInfo;
    public static Dictionary<string, LadderInit.OpponentInfo> opponentsInfo;
    /// <summary>
    /// Static, so it persists across races; every start request increments it, and any value above
    /// zero marks the request as a replay.
    /// </summary>
    public static ObscuredInt restartN;

    public static RaceResult raceResult;

    public static RaceStartResponse startResponse;
    public static RaceInfo raceInfo;

    public float timeoutBeforeCountdown = 3f;
    public float nonCollidableOpponentsDistanceForward = 30f;
    public float nonCollidableOpponentsDistanceBack = 10f;

    /// <summary>
    /// Tracks one opponent and whether it is currently on the no-collision layer.
    /// </summary>
    class State
    {
        /// <summary>
        /// The opponent's car this entry tracks.
        /// </summary>
        internal CarDragRace opp;
        /// <summary>
        /// Starts false, so an opponent's layer is left untouched until it first leaves the window
        /// around the player.
        /// </summary>
        internal bool state;
    }

    public class RaceResult
    {
        public Opponent defeatedOpponent;
        public float raceTime;
        /// <summary>
        /// Player's index in the driver stats plus one; it is 0 if the player is missing from the
        /// stats.
        /// </summary>
        public ObscuredInt place;
    }

    /// <summary>
    /// After a call, either response is set or message holds the error text.
    /// </summary>
    public class StartResponseWrap
    {
        public RaceStartResponse response;
        public RaceContext context;
        public string message;
    }

    private int overrevsCount;
    private bool raceStarted;
    private float optimalRpm;
    private bool inOverRev;
    private float startTime;
    private bool startRequest;
    private bool inRace = false;

    /// <summary>
    /// Makes a blocking Thrift call over HTTP with the compact protocol. A service or other
    /// exception is turned into message and response stays null, so the caller only has to check
    /// for null.
    /// </summary>
    static StartResponseWrap Start(string serverAddr, RaceStartRequest request)
    {
        var retVal = new StartResponseWrap();
        try
        {
            var transport = new THttpClient(new Uri(serverAddr));
            var protocol = new TCompactProtocol(transport);
            var client = new OnlineLadderService.Client(protocol);
            transport.Open();
            retVal.response = client.raceStart(request);
        }
        catch (ServiceException e)
        {
            retVal.message = "OnlineLadderService: " + e.ToString();
        }
        catch (Exception e)
        {
            retVal.message = "OnlineLadderService: raceStart throws " + e.ToString();
        }
        return retVal;
    }

    /// <summary>
    /// Coming back from a pause before raceResult exists abandons the race and returns to the
    /// garage.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (raceResult == null)
            {
                ActionButton.LoadGarage();
            }
        }
    }
    
    /// <summary>
    /// Runs once per controller instance, from SetActive. It hides the pause button and blocks the
    /// start while the request is in flight. It polls the worker thread once per frame, so the game
    /// never waits on the network call.
    /// </summary>
    IEnumerator StartRequest(RaceContextSigned signedContext)
    {
        var pauseBtn = this.ResolveType<ActionButton>("pauseBtn");
        if (pauseBtn)
        {
            pauseBtn.gameObject.SetActive(false);
        }

        var race = Race.Instance;
        var startDisabled = race.DisableStartByInput();

        //wait for result
        StartResponseWrap result = null;
        var request = new RaceStartRequest();
        request.RaceContextSigned = signedContext;
        request.Replay = restartN > 0;
        // Incremented after Replay is computed, so only the first request of the session is sent
        // with Replay false.
        ++restartN;
        string addr = OnlineLadder.Instance.ServerAddr;
        Action worker = () => {
            result = OnlineLadderController.Start(addr, request);
        };
        Thread oThread = new Thread(e => worker());
        oThread.Start();
        yield return null;
        // This runs one frame after the thread starts; GAS is removed from the enabled controls
        // only when this request disabled the start.
        if (startDisabled)
        {
            race.enabledControls.Remove(Race.Controls.GAS);
        }
        while (oThread.IsAlive)
        {
            yield return null;
        }
        
        //process result
        if (result.response == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            startResponse = result.response;
            try
            {
                // The signed context carries the race context as compact-serialized bytes; if
                // decoding fails, context stays null.
                result.context = TMemoryBuffer.DeSerializeCompact<RaceContext>(result.response.RaceContextSigned.RaceContext);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        if (result.context == null)
        {
            ActionButton.LoadGarage();
            yield break;
        }
        if (startDisabled)
        {
            // Gives a fixed pause before the countdown, then forces stage 0 ready, because input
            // was blocked from starting the race.
            yield return new WaitForSeconds(timeoutBeforeCountdown);
            race.ForceStageReady(0);
        }
    }

    public override void Awake()
    {
        base.Awake();
        startRequest = false;
        // Clears the static record so a previous race's data is not kept when a new controller
        // loads.
        raceInfo = null;
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // The first entry records gear 1 at the launch RPM with zero over-revs and zero time.
        // Later entries are added by onGearChange in the same argument order.
        raceInfo = new RaceInfo(new List<RaceOpperation>());
        raceInfo.Gears.Add(new RaceOpperation(1, 0, (car.carX as CarX.Car).rpm, 0));
        raceResult = null;
        (car.carX as CarX.Car).onGearChange += onGearChange;
        car.onNitro += onNitro;
        overrevsCount = 0;
        raceStarted = true;
        optimalRpm = car.rpmInterpolator.optimal;
        inOverRev = false;
        // startTime is reset at every shift, so each entry stores the time spent in the gear just
        // left.
        startTime = Time.time;
        inRace = true;
        StartCoroutine(NotCollidableOpponents());
    }

    /// <summary>
    /// Opponents within the window around the player (30 ahead, 10 behind by default) get the
    /// "Cars" layer. Opponents outside it go to "CarNoTrafficCollision". The check runs every frame
    /// while inRace is true. When the loop ends, every opponent is put back on "Cars".
    /// </summary>
    IEnumerator NotCollidableOpponents()
    {
        var normalLayer = LayerMask.NameToLayer("Cars");
        var noCollisionLayer = LayerMask.NameToLayer("CarNoTrafficCollision");
        List<State> oppStates = new List<State>();
        CarDragRace player = null;
        foreach (var car in Race.Instance.cars)
        {
            if (!car.isPlayerCar)
            {
                oppStates.Add(new State { opp = car });
            }
            else
            {
                player = car;
            }
        }
        // The distances are divided by the race length so they can be compared with progress
        // differences. A length of 400 gives 0.075 forward and 0.025 back.
        float deltaFwd = nonCollidableOpponentsDistanceForward / TrackControl.Instance.GetRaceLength();
        float deltaBack = nonCollidableOpponentsDistanceBack / TrackControl.Instance.GetRaceLength();
        while (inRace)
        {
            yield return null;
            float playerPos = TrackControl.Instance.GetProgress(player);
            for (int i = 0; i < oppStates.Count; i ++)
            {
                float delta = TrackControl.Instance.GetProgress(oppStates[i].opp) - playerPos;
                // "collider" is true when the opponent is outside the window; that case selects
                // the no-collision layer.
                bool collider = delta < -deltaBack || deltaFwd < delta;
                // The layer is written only when the choice changes, not every frame.
                if (oppStates[i].state != collider)
                {
                    oppStates[i].state = collider;
                    oppStates[i].opp.gameObject.layer = collider ? noCollisionLayer : normalLayer;
                }
            }
        }
        for (int i = 0; i < oppStates.Count; i++)
        {
            oppStates[i].opp.gameObject.layer = normalLayer;
        }
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        // startRequest ensures only one start request per controller instance, because Awake is
        // the only place that clears it.
        if (state && !startRequest)
        {
            startRequest = true;
            CoroutineStarter.StartCoroutine(StartRequest(ladderInfo.SignedContext));
        }
        if (!state)
        {
            // Ends the NotCollidableOpponents loop, which restores the normal layer for all
            // opponents.
            inRace = false;
        }
        // Activation after the race has started is taken as the end of the race: the handlers are
        // detached and the result is built.
        if (raceStarted && state)
        {
            (car.carX as CarX.Car).onGearChange -= onGearChange;
            car.onNitro -= onNitro;

            // A result is built only if the server accepted the start; otherwise raceResult stays
            // null.
            if (startResponse != null)
            {
                raceResult = new RaceResult();
                var stats = this.stats.GetDriversStats();
                var progress = stats.FindIndex(s => s.isPlayer == true);
                raceResult.place = (ObscuredInt)(progress + 1);
                // Only a successful finish counts. Drivers listed after the player are the ones
                // beaten, and of these the opponent with the lowest Rank value wins out. If those
                // opponents have ranks 12 and 5, the one with rank 5 is stored.
                if (progress >= 0 && stats[progress].success)
                {
                    raceResult.raceTime = stats[progress].raceTime;
                    for (int i = progress + 1; i < stats.Count; i++)
                    {
                        LadderInit.OpponentInfo oppInfo;
                        if (opponentsInfo.TryGetValue(stats[i].driverName, out oppInfo))
                        {
                            if (raceResult.defeatedOpponent == null || oppInfo.opponent.Rank < raceResult.defeatedOpponent.Rank)
                            {
                                raceResult.defeatedOpponent = oppInfo.opponent;
                            }
                        }
                    }
                }
            }
        }
    }

    void onGearChange(int gear)
    {
        // The entry holds the new gear, the over-revs, the RPM at the moment of the shift and the
        // time since the last shift.
        raceInfo.Gears.Add(new RaceOpperation(gear, overrevsCount, (car.carX as CarX.Car).rpm, Time.time - startTime));
        overrevsCount = 0;
        inOverRev = false;
        optimalRpm = car.rpmInterpolator.optimal;
        startTime = Time.time;
    }

    void onNitro()
    {
        // Each nitro use overwrites the last one, so only the latest is reported.
        raceInfo.NitroOn = new RaceOpperation((car.carX as CarX.Car).gear, overrevsCount, (car.carX as CarX.Car).rpm, Time.time - startTime);
    }

    public override void FixedUpdateImpl()
    {
        base.FixedUpdateImpl();
        // This uses the same rising-edge count as the AI controller. The count is kept per gear
        // and stored by onGearChange or onNitro.
        if ((car.carX as CarX.Car).rpm >= optimalRpm)
        {
            if (!inOverRev) overrevsCount ++;
            inOverRev = true;
        }
        else
        {
            inOverRev = false;
        }
    }
}
