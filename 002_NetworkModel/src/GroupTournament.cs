/*
 * Sends group tournament calls to a Thrift service over HTTP using the compact protocol, and
 * delivers each decoded response to a callback from a Unity coroutine. Each public coroutine
 * builds its request from session and tournament state, then passes Request a lambda that calls a
 * per-call worker. Request runs that lambda on a background thread and polls once per frame until
 * the thread ends. Worker opens a fresh client for each attempt and retries until data arrives.
 * Race results take two steps: SetupRace fills the stored request, and ProcessRaceRequest sends it
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.grouptournament;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Protocol = com.cyrevex.dragracing.protocol.grouptournament;

public class GroupTournament : SingletonMonoBehaviour<GroupTournament>
{
    public string productionAddr;
    public string testAddr = "http://test-server.example/grouptournament";

    /// <summary>
    /// Returns only productionAddr, so every request in this class goes to that address.
    /// </summary>
    public string ServerAddr
    {
        get { return productionAddr; }
    }

    /// <summary>
    /// Shared between SetupRace, which replaces it on each call, and ProcessRaceRequest, which
    /// sends it; it stays null until SetupRace first runs.
    /// </summary>
    private ProcessRaceResultRequest raceRequest;

    /// <summary>
    /// Request, that player finished race on HTTP
    /// </summary>
    /// <param name="raceWon">was it a win or lose</param>
    /// <param name="playerJustBuyVPBooster">false for standard race, true if Player just bought VP Booster</param>
    public void SetupRace(bool raceWon, bool playerJustBuyVPBooster = false)
    {
        var playerCar = Settings.Instance.currentCar;
        var boosters = Tournament.current.boosters;

        raceRequest = new ProcessRaceResultRequest();
        raceRequest.GroupTournamentId = LeaguesManager.instance.tournament.Id;
        raceRequest.GroupTournamentDay = LeaguesManager.instance.tournament.CurrentDay;
        // Only the first opponent's rating is sent, truncated to an int, so levelData must hold at
        // least one opponent or the index throws.
        raceRequest.OpponentCarRating = (int) Settings.Instance.levelData.opponentData[0].RuntimeRating;
        raceRequest.RaceNumber = Tournament.current.RoundPlayed();
        raceRequest.CarId = playerCar.Model;
        raceRequest.RaceCar = playerCar.Upgrades.RaceMod;
        raceRequest.IsBoosterPurchaseRequest = playerJustBuyVPBooster;
        // True when either flag holds; for example, with playerJustBuyVPBooster false and boosters
        // containing VPBooster, the result is true.
        raceRequest.PurchasedBooster = playerJustBuyVPBooster ||
                                       (boosters != null && boosters.Contains(BoosterData.Type.VPBooster));
        raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId();
        raceRequest.IsRaceWin = raceWon;
        raceRequest.Gamekit = false;
        raceRequest.CarClass = (GroupTournamentCarClass) InfoCarData.CarClassByName(playerCar.Model);
        // Always a list, left empty when there are no boosters, so the request never carries a
        // null booster list from here.
        raceRequest.Boosters = new List<BoosterType>();
        if (boosters != null)
        {
            // Each network entry's Id is cast straight to BoosterType, so those ids must match the
            // enum's values.
            var netBoosters = boosters.AsNetwork(false);
            for (var i = 0; i < netBoosters.Count; i++)
                raceRequest.Boosters.Add((BoosterType) netBoosters[i].Id);
        }

        raceRequest.CarRank = (int) Settings.Instance.currentCar.Rating;
    }

    /// <summary>
    /// Unity calls this in the editor when the script loads or inspector values change; it only
    /// logs and does not stop play.
    /// </summary>
    private void OnValidate()
    {
        if (productionAddr.IsNullOrEmpty())
            Debug.LogError("productionAddr must be a link to production server");
        if (testAddr.IsNullOrEmpty())
            Debug.LogError("testAddr must be a link to test server");
    }

    /// <summary>
    /// The worker runs on a new thread so that blocking HTTP calls do not stall the frame loop.
    /// This method waits by yielding and then invokes onResponse on the coroutine's thread.
    /// Exceptions thrown after the wait, including those from the callback, are logged so the
    /// coroutine still ends normally.
    /// </summary>
    private static IEnumerator Request<TResult, TResponse>(string serverAddr, Func<TResult> getResultFromWorker,
        Action<TResponse> onResponse)
        where TResult : ResultBase<TResponse>
    {
        TResult result = null;

        Action worker = () => { result = getResultFromWorker(); };

        var oThread = new System.Threading.Thread(worker.Invoke);
        oThread.Start();
        // The do-while yields at least once, so onResponse never runs in the same frame that
        // started the request.
        do
            yield return null;
        while (oThread.IsAlive);

        try
        {
            // A null data means every attempt failed, and message holds the text of the last
            // failure.
            if (result.data == null)
                Debug.LogError(result.message);

            onResponse.SafetyInvoke(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Tries the call up to attemptCount times with no delay between tries. With 3, the counter
    /// goes 3→2→1→0 after successive failures, giving three tries. Any value of 1 or less gives
    /// exactly one try. Stops early on the first non-null data.
    /// </summary>
    private static TResult Worker<TResult, TResponse>(string serverAddr,
        Func<GroupTournamentService.Client, TResponse> sendFunc, TResult defaultResult, int attemptCount = 1)
        where TResult : ResultBase<TResponse>
    {
        var attempts = attemptCount;

        var result = defaultResult;
        do
        {
            try
            {
                // A new transport and client are built on every attempt, so a retry never reuses
                // the connection from a failed one.
                var httpClient = new THttpClient(new Uri(serverAddr));
                var protocol = new TCompactProtocol(httpClient);
                var client = new GroupTournamentService.Client(protocol);
                httpClient.Open();

                result.data = sendFunc(client);
            }
            catch (ServiceException se)
            {
                result.message = "GroupTournamentService: " + se.ToString();
            }
            catch (Exception e)
            {
                result.message = "GroupTournamentService: throws " + e.ToString();
            }

            if (result.data != null)
                break;
        } while ((attempts -= 1) > 0);

        return result;
    }

    /// <summary>
    /// Carries either the decoded response or an error message from the worker thread back to the
    /// coroutine. The subclasses below bind each concrete response type so the generic constraints
    /// resolve.
    /// </summary>
    class ResultBase<T>
    {
        internal string message;
        internal T data;
    }

    /// <summary>
    /// This nested name hides the protocol type of the same name, which is why the protocol type is
    /// written through the Protocol alias.
    /// </summary>
    class GetStateResponse : ResultBase<Protocol.GetStateResponse> { }

    static GetStateResponse StatusWorker(string serverAddr, GetStateRequest request)
    {
        var result = new GetStateResponse();
        return Worker(serverAddr, client => client.getState(request), result, attemptCount: 3);
    }

    public IEnumerator StateRequest(Action<Protocol.GetStateResponse> onResponse)
    {
        var request = new GetStateRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        // The request is built on the calling thread before the worker starts, and the lambda
        // captures it.
        yield return Request(ServerAddr, () => StatusWorker(ServerAddr, request), onResponse);
    }

    class GroupTournamentLeaderboardGetPlayerResponse : ResultBase<Protocol.GroupTournamentLeaderboardGetPlayerResponse> { }

    GroupTournamentLeaderboardGetPlayerResponse LeaderboardGetPlayerWorker(string serverAddr,
        GroupTournamentLeaderboardGetPlayerRequest request)
    {
        var result = new GroupTournamentLeaderboardGetPlayerResponse();
        return Worker(serverAddr, client => client.leaderboardPlayer(request), result, attemptCount: 3);
    }

    public IEnumerator LeaderboardPlayerRequest(Action<Protocol.GroupTournamentLeaderboardGetPlayerResponse> onResponse)
    {
        var request = new GroupTournamentLeaderboardGetPlayerRequest();
        request.GroupTournamentId = LeaguesManager.instance.tournament.Id;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        yield return Request(ServerAddr, () => LeaderboardGetPlayerWorker(ServerAddr, request), onResponse);
    }

    class GroupTournamentLeaderboardResponse : ResultBase<Protocol.GroupTournamentLeaderboardResponse> { }

    GroupTournamentLeaderboardResponse LeaderboardWorker(string serverAddr, GroupTournamentLeaderboardRequest request)
    {
        var result = new GroupTournamentLeaderboardResponse();
        return Worker(serverAddr, client => client.leaderboard(request), result, attemptCount: 3);
    }

    /// <summary>
    /// Offset and count go to the server unchanged, with no range check here.
    /// </summary>
    public IEnumerator LeaderboardRequest(int offset, int count,
        Action<Protocol.GroupTournamentLeaderboardResponse> onResponse)
    {
        var request = new GroupTournamentLeaderboardRequest();
        request.GroupTournamentId = LeaguesManager.instance.tournament.Id;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        request.Offset = offset;
        request.Count = count;

        yield return Request(ServerAddr, () => LeaderboardWorker(ServerAddr, request), onResponse);
    }

    class GroupTournamentLotteryResponse : ResultBase<Protocol.GroupTournamentLotteryResponse> { }

    GroupTournamentLotteryResponse LotteryWorker(string serverAddr, GroupTournamentLotteryRequest request)
    {
        var result = new GroupTournamentLotteryResponse();
        return Worker(serverAddr, client => client.lottery(request), result, attemptCount: 3);
    }

    public IEnumerator LotteryRequest(Action<Protocol.GroupTournamentLotteryResponse> onResponse)
    {
        var request = new GroupTournamentLotteryRequest();
        request.GroupTournamentId = LeaguesManager.instance.tournament.Id;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        yield return Request(ServerAddr, () => LotteryWorker(ServerAddr, request), onResponse);
    }

    class GroupTournamentStartNewStageResponse : ResultBase<Protocol.GroupTournamentStartNewStageResponse> { }

    GroupTournamentStartNewStageResponse NewStageWorker(string serverAddr, GroupTournamentStartNewStageRequest request)
    {
        var result = new GroupTournamentStartNewStageResponse();
        return Worker(serverAddr, client => client.startNewStage(request), result, attemptCount: 3);
    }

    public IEnumerator StartNewStageRequest(Action<Protocol.GroupTournamentStartNewStageResponse> onResponse)
    {
        var request = new GroupTournamentStartNewStageRequest();
        request.GroupTournamentId = LeaguesManager.instance.tournament.Id;
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        yield return Request(ServerAddr, () => NewStageWorker(ServerAddr, request), onResponse);
    }

    class MoveToNextGroupResponse : ResultBase<Protocol.MoveToNextGroupResponse> { }

    MoveToNextGroupResponse MoveToNextGroupWorker(string serverAddr, MoveToNextGroupRequest request)
    {
        var result = new MoveToNextGroupResponse();
        return Worker(serverAddr, client => client.moveToNextGroup(request), result, attemptCount: 3);
    }

    public IEnumerator MoveToNextGroupRequest(Action<Protocol.MoveToNextGroupResponse> onResponse)
    {
        var request = new MoveToNextGroupRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();

        yield return Request(ServerAddr, () => MoveToNextGroupWorker(ServerAddr, request), onResponse);
    }

    class ProcessRaceResultResponse : ResultBase<Protocol.ProcessRaceResultResponse> { }

    ProcessRaceResultResponse ProcessRaceWorker(string serverAddr, ProcessRaceResultRequest request)
    {
        var result = new ProcessRaceResultResponse();
        return Worker(serverAddr, client => client.processRaceResult(request), result, attemptCount: 3);
    }

    /// <summary>
    /// The lambda reads raceRequest when the background thread runs, not when this method is
    /// called. SetupRace must run first, and calling it again before the worker starts changes what
    /// is sent.
    /// </summary>
    public IEnumerator ProcessRaceRequest(Action<Protocol.ProcessRaceResultResponse> onResponse)
    {
        yield return Request(ServerAddr, () => ProcessRaceWorker(ServerAddr, raceRequest), onResponse);
    }
}
