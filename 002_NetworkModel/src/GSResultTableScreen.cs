/*
 * Shows a results screen: the player's own leaderboard row, the top rows held in items and, in
 * championship mode, the player's row from the previous championship. Each push shows the loading
 * root and sends requests to GroupTournament, started as coroutines, when the leagues feature is
 * on, or to Championship otherwise. Every response handler sets its wasLoaded flag, repaints its
 * part and calls CheckLoadingState, which hides the loading root only once every request the
 * current mode needs has answered. Handler and repaint overloads exist per protocol and are picked
 * by the response type.
 */
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

// ReSharper disable once CheckNamespace
public class GSResultTableScreen : IScreen {
    /// <summary>
    /// Turned on by Loading(true) when requests start and off by CheckLoadingState once the needed
    /// responses are in.
    /// </summary>
    [Space(5)]
    [SerializeField]
    private GameObject loadingRoot;
    [Header("Leagues")]
    [Space(5)]
    [SerializeField]
    private UILabel currentLeagueLabel;
    /// <summary>
    /// Shown only in league mode when a next league exists; the championship repaint always hides
    /// it.
    /// </summary>
    [SerializeField]
    private GameObject nextLeagueVP;
    [SerializeField]
    private UILabel nextLeagueVPLabel;
    [SerializeField]
    private UISprite nextLeagueVPIcon;
    /// <summary>
    /// Shown in place of nextLeagueVP when there is no next league.
    /// </summary>
    [SerializeField]
    private GameObject lastTournamentInfoRoot;
    /// <summary>
    /// Its click pops this screen and then asks LeaguesManager about moving up; it is shown only
    /// when the next league can be entered and an UndergroundScreen is in the stack.
    /// </summary>
    [SerializeField]
    private UIButton enterIntoNextLeagueButton;

    [Header("last result")]
    [Space(5)]
    [SerializeField]
    private UILabel myPlaceLabel;
    [Space(5)]
    [SerializeField]
    private GameObject notRatedGO;
    [SerializeField]
    private GSResultTableItem myItem;

    [Header("before last result")]
    [Space(5)]
    [SerializeField]
    private UILabel lastTournamentDate;
    /// <summary>
    /// Composite format string: {0} receives the start date and {1} the end date of the previous
    /// championship, each formatted with lastTournamentDateFormat.
    /// </summary>
    [SerializeField]
    private string lastTournamentDatePattern;
    [SerializeField]
    private string lastTournamentDateFormat = "dd.MM.yyyy";
    [SerializeField]
    private UILabel lastMyPlaceLabel;
    [Space(5)]
    [SerializeField]
    private GameObject lastNotRatedGO;
    [SerializeField]
    private GSResultTableItem LastMyItem;
    /// <summary>
    /// The array length also sets the request size: the leaderboard is requested from index 0 for
    /// items.Length rows.
    /// </summary>
    [SerializeField]
    private GSResultTableItem[] items;

    /// <summary>
    /// The listener is added once; Clear blanks all rows before the first push.
    /// </summary>
    private void Awake() {
        enterIntoNextLeagueButton.onClick.Add(new EventDelegate(() => {
            ScreenController.instance.PopScreen(1);
            LeaguesManager.instance.CheckAndAskUserAboutNextLeague();
        }));
        Clear();
    }

    public override void OnPush() {
        base.OnPush();
        sendRequest();
    }

    /// <summary>
    /// Raised by the response handlers and read by CheckLoadingState.
    /// </summary>
    private bool wasLoadedMyInfo;
    private bool wasLoadedMyLastInfo;
    private bool wasLoadedOtherInfo;

    #region Send requests
    private void sendRequest() {
        Loading(true);
        if (LeaguesManager.featureEnabled) {
            StartCoroutine(GroupTournament.instance.LeaderboardPlayerRequest(onLeaderboardPlayerResponse));
            StartCoroutine(GroupTournament.instance.LeaderboardRequest(0, items.Length, onLeaderboardResponce));
        } else {
            Championship.Instance.LeaderboardGetPlayerRequest(onLeaderboardPlayerResponse);
            // With no stored previous result the last-result handler is called at once with null,
            // so its flag is still set and loading can finish.
            if (Championship.Instance.LastLastResult != null)
                Championship.Instance.LeaderboardGetPlayerLastRequest(onLeaderboardPlayerLastResponse);
            else
                onLeaderboardPlayerLastResponse(null);

            Championship.Instance.LeaderboarRequest(0, items.Length, onLeaderboardResponce);
        }
    }

    private void onLeaderboardPlayerLastResponse(ChampionshipLeaderboardGetPlayerResponse response) {
        wasLoadedMyLastInfo = true;
        RepaintMyLastInfo(response);
        CheckLoadingState();
    }

    private void onLeaderboardPlayerResponse(GroupTournamentLeaderboardGetPlayerResponse response) {
        wasLoadedMyInfo = true;
        RepaintMyInfo(response);
        CheckLoadingState();
    }

    private void onLeaderboardPlayerResponse(ChampionshipLeaderboardGetPlayerResponse response) {
        wasLoadedMyInfo = true;
        RepaintMyInfo(response);
        CheckLoadingState();
    }

    private void onLeaderboardResponce(ChampionshipLeaderboardResponse response) {
        wasLoadedOtherInfo = true;
        RepaintOtherInfo(response);
        CheckLoadingState();
    }

    private void onLeaderboardResponce(GroupTournamentLeaderboardResponse response) {
        wasLoadedOtherInfo = true;
        RepaintOtherInfo(response);
        CheckLoadingState();
    }

    /// <summary>
    /// League mode makes no last-result request, so two flags decide; championship mode waits for
    /// all three.
    /// </summary>
    private void CheckLoadingState() {
        bool needLoading;
        if (LeaguesManager.featureEnabled)
            needLoading = !wasLoadedMyInfo || !wasLoadedOtherInfo;
        else
            needLoading = !wasLoadedMyInfo || !wasLoadedOtherInfo || !wasLoadedMyLastInfo;

        Loading(needLoading);
    }
    #endregion

    #region Repaint functions
    /// <summary>
    /// If there is no current league nothing is drawn, even when a response arrived; the league
    /// name is written before the response null check.
    /// </summary>
    private void RepaintMyInfo(GroupTournamentLeaderboardGetPlayerResponse response) {
        League league = LeaguesManager.instance.current;
        if (league == null)
            return;
        currentLeagueLabel.text = league.name;
        bool enterInto = LeaguesManager.instance.CanEnterIntoNextLeague();
        // Both conditions must hold; &= keeps the value false once the league check fails.
        enterInto &= ScreenController.instance.ScreenInStack<UndergroundScreen>();

        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardGetPlayerResponse is null!");
            return;
        }

        nextLeagueVP.SetActiveSafe(LeaguesManager.instance.next != null);
        lastTournamentInfoRoot.SetActiveSafe(LeaguesManager.instance.next == null);
        if (LeaguesManager.instance.next != null) {
            // The arrow icon appears only while some VP are still missing for the next league.
            nextLeagueVPIcon.SetActiveSafe(LeaguesManager.instance.VpToNextLeague() > 0);
            nextLeagueVPLabel.text = LeaguesManager.instance.next.TransitionString();
        }

        // Whether the player counts as rated comes from the locally held current VP rather than
        // the response: 0 or less shows the not-rated object.
        int vcCount = LeaguesManager.instance.currentVp;
        notRatedGO.SetActive(vcCount <= 0);
        myItem.gameObject.SetActive(vcCount > 0);

        // Server rank is 0-based, so Rank 0 is shown as place 1.
        myPlaceLabel.text = (response.PlayerInfo.Rank + 1).ToString();
        enterIntoNextLeagueButton.SetActiveSafe(enterInto);
        myItem.LoadInfo(response.PlayerInfo);
    }

    /// <summary>
    /// Championship variant: ratedness comes from Championship.isRated and, when that is false but
    /// a tournament is running, from whether any round was won, with the tournament's own VP rank.
    /// </summary>
    private void RepaintMyInfo(ChampionshipLeaderboardGetPlayerResponse response) {
        nextLeagueVP.SetActiveSafe(false);
        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardGetPlayerResponse is null!");
            return;
        }
            
        ChampionshipStatus championshipStatus = Championship.Instance.Status;
        int vp = championshipStatus != null ? championshipStatus.Score : 0;
        int vpRank = response.PlayerInfo.Rank;
        bool isRated = Championship.Instance.isRated;
        if (!isRated && Tournament.current != null) {
            isRated = Tournament.current.RoundWon() > 0;
            vp = Tournament.vpCount;
            vpRank = Tournament.vpRank;
        }
            
        notRatedGO.SetActive(!isRated);
        myItem.gameObject.SetActive(isRated);

        // Unlike the league variant, the place is shown without adding 1, and it may be
        // Tournament.vpRank instead of the response rank.
        myPlaceLabel.text = vpRank.ToString();
        myItem.LoadInfo(response.PlayerInfo);
    }

    /// <summary>
    /// Shows the previous championship's row and its date range, or the not-rated object when
    /// either the response or the stored last result is missing.
    /// </summary>
    private void RepaintMyLastInfo(ChampionshipLeaderboardGetPlayerResponse response) {
        if (response == null || Championship.Instance.LastLastResult == null) {
            lastNotRatedGO.SetActive(true);
            LastMyItem.gameObject.SetActive(false);
            return;
        }

        int vp = response.PlayerInfo.VictoryPoints;
        int place = response.PlayerInfo.Rank;
        // Start and end are Java timestamps, converted to DateTime before formatting.
        var fromTime = Championship.Instance.LastLastResult.StartDate.JavaTimeStampToDateTime();
        var toTime = Championship.Instance.LastLastResult.EndDate.JavaTimeStampToDateTime();
        lastTournamentDate.text = string.Format(lastTournamentDatePattern, fromTime.ToString(lastTournamentDateFormat), toTime.ToString(lastTournamentDateFormat));

        lastNotRatedGO.SetActive(false);
        LastMyItem.gameObject.SetActive(true);

        // Shown as received, without the +1 used in the league view.
        lastMyPlaceLabel.text = place.ToString();
        LastMyItem.LoadInfo(response.PlayerInfo);
    }

    private void RepaintOtherInfo(ChampionshipLeaderboardResponse response) {
        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardResponse is null!");
            return;
        }

        int count = response.PlayerInfoList.Count;
        // Walks the rows rather than the response list: rows beyond the response count are hidden
        // and blanked, and response entries beyond items.Length are ignored.
        for (int i = 0; i < items.Length; i++) {
            GSResultTableItem item = items[i];
            if (i < count) {
                item.gameObject.SetActive(true);
                item.LoadInfo(response.PlayerInfoList[i]);
            } else {
                item.gameObject.SetActive(false);
                item.Clear();
            }
        }
    }

    /// <summary>
    /// Same row filling for the group-tournament response.
    /// </summary>
    private void RepaintOtherInfo(GroupTournamentLeaderboardResponse response) {
        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardResponse is null!");
            return;
        }

        int count = response.PlayerInfoList.Count;

        for (int i = 0; i < items.Length; i++) {
            GSResultTableItem item = items[i];
            if (i < count) {
                item.gameObject.SetActive(true);
                item.LoadInfo(response.PlayerInfoList[i]);
            } else {
                item.gameObject.SetActive(false);
                item.Clear();
            }
        }
    }

    private void Loading(bool state) {
        loadingRoot.SetActive(state);
    }

    /// <summary>
    /// Resets the my-info and other-info flags and blanks the rows; called from Awake.
    /// </summary>
    private void Clear() {
        wasLoadedMyInfo = false;
        wasLoadedOtherInfo = false;
        myPlaceLabel.text = string.Empty;
        myItem.Clear();
        for (int i = 0; i < items.Length; i++)
            items[i].Clear();
    }
    #endregion
}
