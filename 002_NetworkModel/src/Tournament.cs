/*
 * Runs a single tournament run of drag races against a fixed list of opponents. Its state is a mix
 * of two places: a persistent GameObject reached through the static current, and the saved
 * CurrentTournament entry in the profile. StartNewTournament spends a ticket, clears the previous
 * run, builds the object through BaseSetup and rolls opponents in the CalculateOpponents
 * coroutine. RestoreTournament rebuilds the run from the saved profile instead. Each round
 * alternates between StartRound, which shows the versus screen, and NextRound, which spends gas
 * and loads the race. StateSaver periodically writes boosters and the versus flag back to the
 * profile, and ClearTournamentData records stats and tears everything down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;

public class Tournament : MonoBehaviour
{
    /// <summary>
    /// Score and rank copied from the championship status in NextRound after the first won round;
    /// ClearTournamentData resets both to zero.
    /// </summary>
    public static int vpCount;
    public static int vpRank;

    public const int MaxTimerTickets = 10;

    /// <summary>
    /// Static, so boosters survive the Tournament object being destroyed; only ResetData replaces
    /// the container, and RestoreBoosters adds into whatever container is present.
    /// </summary>
    public static BoosterData.BoostersContainer _boosters = new BoosterData.BoostersContainer();
    /// <summary>
    /// Level copies are named with this prefix plus the round index in InitScene, and
    /// ClearTournamentData deletes every profile Stats key starting with it.
    /// </summary>
    public static string tournamentRoundPrefix = "TournamentRound";

    public TournamentData tournamentData;

    /// <summary>
    /// Index into Profile.Opponents of the round being played; opponentData, SetCurrentResult,
    /// InitScene and the fakeInfo lookups all index by it.
    /// </summary>
    [NonSerialized] public int opponentSelected;

    /// <summary>
    /// Set false while CalculateOpponents is running and true once Profile.Opponents has been
    /// rebuilt; onOpponentsRedy fires at that same moment.
    /// </summary>
    [NonSerialized] public bool opponentsRedy;
    [NonSerialized] public Action onOpponentsRedy = () => { };

    [NonSerialized] public List<TournamentData.RoundReward> roundRewards = new List<TournamentData.RoundReward>();
    /// <summary>
    /// Parallel to Profile.Opponents by index; each entry holds the displayed rating and fake
    /// boosters for that opponent.
    /// </summary>
    [NonSerialized] public List<OpponentFakeInfo> fakeInfo = new List<OpponentFakeInfo>();

    [NonSerialized] public LevelsSequence sequnce;

    /// <summary>
    /// Taken from the source data's opponent list in BaseSetup and not changed afterwards.
    /// </summary>
    int _opponentsCount;

    public bool LaunchRestart = false;

    private MusicController tournamentMusic;

    public List<LevelData.OpponentCar> opponentCars { get { return tournamentData.tournamentLevel.opponentData; } }
    public BoosterData.BoostersContainer boosters { get { return _boosters; } }

    public List<string> driverNames = new List<string>();

    public NetworkModel.TournamentOpponent opponentData {
        // Returns null rather than throwing when opponentSelected is negative or past the saved
        // opponent list.
        get { return opponentSelected >= 0 && Profile.Opponents.Count > opponentSelected ? Profile.Opponents[opponentSelected] : null; }
    }

    private static Tournament instance;

    /// <summary>
    /// Versus state is stored as the opponent index in Profile.InVersus, with -1 meaning not in
    /// versus; setting true records the currently selected opponent.
    /// </summary>
    public bool VersusMode { get { return Profile.InVersus >= 0; } set { Profile.InVersus = value ? opponentSelected : -1; } }

    public int falseStartCount { get { return Profile.FalseStartCount; } set { Profile.FalseStartCount = value; } }
    /// <summary>
    /// Inclusive comparison: with freeFalseStart 1, a count of 0 or 1 is still free.
    /// </summary>
    public bool freeFalseStart { get { return falseStartCount <= tournamentData.freeFalseStart; } }

    public int defeatCount { get { return Profile.DefeatsNum; } set { Profile.DefeatsNum = value; } }
    public bool freeRestart {
        // A freeRestart of 0 disables free restarts entirely; otherwise defeat counts up to and
        // including the limit qualify.
        get { return tournamentData.freeRestart > 0 && defeatCount <= tournamentData.freeRestart; }
    }

    public int RoundCount {
        get {
            return _opponentsCount;
        }
    }

    public NetworkModel.TournamentInfo Profile {
        get { return Settings.Instance.profile.CurrentTournament; }
    }

    /// <summary>
    /// Marks Defeated only when the round was both played and won. A win leaves versus mode and a
    /// played loss stays in it, while an unplayed call leaves VersusMode unchanged.
    /// </summary>
    public void SetCurrentResult(bool isPlayed, bool isWon) {
        var opp = Profile.Opponents[opponentSelected];
        opp.IsPlayed = isPlayed;
        opp.Defeated = isPlayed && isWon;
        if (isWon) {
            VersusMode = false;
        } else if (isPlayed) {
            VersusMode = true;
        }
    }

    public static Tournament current {
        get { return instance; }
        protected set { instance = value; }
    }

    public static string TournamentRoundName(int i)
    {
        return tournamentRoundPrefix + i;
    }

    public enum RoundState {
        NotPlayedYet = 0,
        Won = 1,
        Lost = 2
    }

    /// <summary>
    /// Static helper that reads from current. It reports NotPlayedYet when there is no tournament
    /// or the index is past the opponent list, and otherwise maps IsPlayed and Defeated to Won or
    /// Lost.
    /// </summary>
    public static RoundState GetRoundState(int i)
    {
        var curReward = current && current.Profile.Opponents.Count > i ? current.Profile.Opponents[i] : null;
        return curReward == null || !curReward.IsPlayed ? RoundState.NotPlayedYet : curReward.Defeated ? RoundState.Won : RoundState.Lost;
    }

    public int RoundWon()
    {
        int res = 0;
        foreach(NetworkModel.TournamentOpponent opp in Profile.Opponents) {
            if (opp.Defeated) {
                res += 1;
            }
        }
        return res;
    }

    public int RoundPlayed()
    {
        int played = 0;
        foreach (NetworkModel.TournamentOpponent opp in Profile.Opponents)
        {
            if (opp.IsPlayed)
            {
                played++;
            }
        }
        return played;
    }

    /// <summary>
    /// A ticket is only sent for use when the count is positive; a false return makes
    /// StartNewTournament abort.
    /// </summary>
    static bool UseTicket() {
        if (Championship.Instance.TicketsCount <= 0) {
            return false;
        }
        Championship.Instance.SendUseTickets();
        return true;
    }

    public static void ResetData() {
        _boosters = new BoosterData.BoostersContainer();
        current = null;
    }

    /// <summary>
    /// Safe to call with no current tournament, in which case only the round stats and the saved
    /// CurrentTournament are cleared.
    /// </summary>
    public static void ClearTournamentData()
    {
        if (current)
        {
            var played = current.RoundPlayed();
            if (played > 0)
            {
                // True as soon as any played round was lost, because lost rounds are played but
                // not defeated.
                bool allLost = played > current.RoundWon();
                string tounrnamentName = current.tournamentData.name;
                NetworkModel.TournamentStats stats;
                if (!Settings.Instance.profile.Tournaments.TryGetValue(tounrnamentName, out stats)) {
                    stats = new NetworkModel.TournamentStats();
                }
                stats.TournamentsPlayed += 1;
                // A win needs no lost rounds and at least racesCountToWin played. For example, 3
                // played and 3 won with racesCountToWin 3 counts, while 3 played with 2 won does
                // not.
                if (!allLost && played >= current.tournamentData.racesCountToWin) {
                    stats.Wins += 1;
                }
                Settings.Instance.profile.Tournaments[tounrnamentName] = stats;
            }

            // Unity defers Destroy to the end of the frame, so the music reference below can still
            // be read.
            Destroy(current.gameObject);
            if (current.tournamentMusic)
            {
                MusicPlayer.Pop(current.tournamentMusic);
            }
            current = null;
        }

        var stats1 = Settings.Instance.profile.Stats;
        // Keys are gathered first and removed afterwards because the dictionary cannot be modified
        // while it is being enumerated.
        var keysToRemove = new List<string>();
        foreach (var key in stats1.Keys) {
            if (key.StartsWith(tournamentRoundPrefix)) {
                keysToRemove.Add(key);
            }
        }
        for (int i = keysToRemove.Count - 1; i >= 0; i--)
        {
            stats1.Remove(keysToRemove[i]);
        }
        Settings.Instance.profile.CurrentTournament = null;
        Settings.Instance.SaveProfile();
        vpCount = 0;
        vpRank = 0;
    }

    /// <summary>
    /// Undoes the selected round's result and drops its Stats entry, which is keyed by the level
    /// name InitScene gives the copied level. It requires current to be set.
    /// </summary>
    public static void ClearCurrent()
    {
        current.Profile.Opponents[current.opponentSelected].IsPlayed = false;
        current.Profile.Opponents[current.opponentSelected].Defeated = false;
        var stats = Settings.Instance.profile.Stats;
        stats.Remove(Settings.Instance.levelData.name);
    }

    /// <summary>
    /// Creates the persistent Tournament object and a private copy of the data, then builds the
    /// rewards and pushes music. The copy's name is reset to the source name because
    /// ClearTournamentData keys the per-tournament stats by it.
    /// </summary>
    static Tournament BaseSetup(TournamentData data, MusicController tournamentMusic)
    {
        current = new GameObject("Tournament").AddComponent<Tournament>();
        current.tournamentData = Instantiate(data.gameObject).GetComponent<TournamentData>();
        current.tournamentData.name = data.gameObject.name;
        current.tournamentData.transform.parent = current.transform;
        // The levels sequence comes from the data object's parent, if it has one, and is later
        // attached to each round's level in InitScene.
        current.sequnce = data.transform.parent ? data.transform.parent.GetComponent<LevelsSequence>() : null;

        PrepareRewards(current);
        DontDestroyOnLoad(current.gameObject);

        current._opponentsCount = data.tournamentLevel.opponentData.Count;
        if (tournamentMusic)
        {
            current.tournamentMusic = tournamentMusic;
            MusicPlayer.Push(tournamentMusic);
        }
        return current;
    }

    public enum RestoreResult
    {
        Restored,
        Interrupted,
        Unrecoverable
    }
    /// <summary>
    /// Rebuilds a run from the saved profile. It fails as Unrecoverable when there is nothing
    /// saved, and as Interrupted when a round was lost and no free restart remains. With a free
    /// restart, lost rounds are reset to unplayed before the object is built.
    /// </summary>
    public static RestoreResult RestoreTournament(TournamentData data, MusicController tournamentMusic)
    {
        var profile = Settings.Instance.profile.CurrentTournament;
        if (profile == null || profile.Opponents.Count == 0) {
            Settings.Instance.profile.CurrentTournament = null;
            return RestoreResult.Unrecoverable;
        }
        foreach (var opp in profile.Opponents) {
            // Defeated differs from IsPlayed for a round that was played and lost; the first such
            // round decides the outcome, hence the break.
            if (opp.Defeated != opp.IsPlayed) {
                if (data.freeRestart > 0 && profile.DefeatsNum <= data.freeRestart) {
                    RestoreTournamentData();
                    break;
                } else {
                    return RestoreResult.Interrupted;
                }
            }
        }
        BaseSetup(data, tournamentMusic);
        var levelData = current.tournamentData.tournamentLevel;
        current.driverNames = new List<string>();
        current.fakeInfo = new List<OpponentFakeInfo>();
        // Copies each saved opponent back into the level's opponent slots by index, so the saved
        // list must not be longer than the level's opponentData.
        for (int i = 0; i < profile.Opponents.Count; i++) {
            var opp = profile.Opponents[i];
            current.driverNames.Add(opp.Name);
            current.fakeInfo.Add(new OpponentFakeInfo {
                rating = (float)opp.FakeRating,
                boosters = BoosterData.BoostersContainer.FromSimple(opp.FakeBoosters)
            });
            levelData.opponentData[i].car = opp.Car;
            levelData.opponentData[i].Time = (float)opp.Time;
            levelData.opponentData[i].PresetId = opp.PaintId;
            levelData.opponentData[i].raceCar = opp.RaceCar;
        }
        // A saved versus index reselects that opponent so the run can resume on the versus screen.
        if (profile.InVersus >= 0) {
            current.opponentSelected = profile.InVersus;
        }
        current.opponentsRedy = true;
        RestoreBoosters();
        return RestoreResult.Restored;
    }

    /// <summary>
    /// Each saved booster is restored by the first matching case: a positive item count, then
    /// remaining time, then owned for a round.
    /// </summary>
    public static void RestoreBoosters() {
        foreach (var boost in Settings.Instance.profile.Boosters) {
            if (boost.Items > 0) {
                _boosters.Add((BoosterData.Type)boost.Id, 0, boost.Items);
            } else if (boost.TimeLeft > Mathf.Epsilon) {
                // Elapsed ticks since the booster started; a negative value means the clock is
                // behind the stored start, and that booster is skipped.
                long ticksTo = DateTime.UtcNow.Ticks - boost.StartTime;
                if (ticksTo < 0) {
                    Debug.Log("Boosters cheating");
                    continue;
                }
                TimeSpan stamp = new TimeSpan(ticksTo);
                // The value passed as spent is the smaller of the duration minus elapsed seconds
                // and the stored TimeLeft. For example, a 600 s duration with 100 s elapsed and
                // 550 s stored gives 500.
                float spent = Mathf.Min((float)(boost.Duration - stamp.TotalSeconds), (float)boost.TimeLeft);
                _boosters.RestoreTimed((BoosterData.Type)boost.Id, (float)boost.Duration, spent, boost.StartTime, boost.RacesNum, boost.UsagesNum);
            } else if (boost.Owned) {
                _boosters.AddRound((BoosterData.Type)boost.Id);
            }
        }
    }

    /// <summary>
    /// Returns null when force is false and no ticket could be used. Otherwise it replaces any
    /// previous run. It returns before the opponents exist, because they are rolled in a coroutine,
    /// so callers must wait for opponentsRedy or onOpponentsRedy.
    /// </summary>
    public static Tournament StartNewTournament(TournamentData data, MusicController tournamentMusic, bool force)
    {
        var name = data.name;
        if (!force && !UseTicket()) {
            return null;
        }
        ClearTournamentData();

        var profile = new NetworkModel.TournamentInfo(name, new List<NetworkModel.TournamentOpponent>(), -1);
        Settings.Instance.profile.CurrentTournament = profile;

        BaseSetup(data, tournamentMusic);

        // Names are drawn for the full opponent count; the instance ID is passed as the second
        // argument.
        current.driverNames = InfoCarData.instance.driverNames.GetRandomNames (current._opponentsCount, current.GetInstanceID());
        PrepareOpponents(current, false);
        EventsServer.onStartTournament.Invoke();
        // The start-of-stage notification goes to the group tournament when leagues are enabled
        // and to the championship otherwise, never to both.
        if (LeaguesManager.featureEnabled)
        {
            var groupTournament = SingletonMonoBehaviour<GroupTournament>.instance;
            groupTournament.StartCoroutine(groupTournament.StartNewStageRequest((response) => { }));
        }
        else
        {
            Championship.Instance.StartNewStage((result) => {
                if (!result.Success) {
                    Debug.LogError("Error on send start new stage event to the server");
                }
            });
        }
        return current;
    }

    /// <summary>
    /// With updateUnderground, only fake info for unplayed rounds is reset, so played rounds keep
    /// their ratings. Otherwise one fresh entry is made per driver name, and the opponents are then
    /// recalculated asynchronously.
    /// </summary>
    public static Tournament PrepareOpponents(Tournament tournament, bool updateUnderground)
    {
        if (updateUnderground) {
            for (int i = 0; i < tournament.fakeInfo.Count; i++) {
                if (GetRoundState(i) == RoundState.NotPlayedYet) {
                    tournament.fakeInfo[i] = new OpponentFakeInfo();
                }
            }
        } else {
            tournament.fakeInfo = new List<OpponentFakeInfo>();
            for (int i = 0; i < tournament.driverNames.Count; ++i) {
                tournament.fakeInfo.Add(new OpponentFakeInfo());
            }
        }

        tournament.opponentsRedy = false;
        tournament.StartCoroutine(tournament.CalculateOpponents(tournament.tournamentData, updateUnderground));
        return tournament;
    }

    /// <summary>
    /// Runs the rating update only when the car has no positive time recorded for that booster
    /// type, so CalculateOpponents can read a boosted best time.
    /// </summary>
    private IEnumerator ComputeForBooster(NetworkModel.DragTime dragTime, Settings.TimeType type) {
        if (dragTime.TypeTime[(int)type] > Mathf.Epsilon) {
            yield break;
        }
        yield return Settings.Instance.UpdateRatingRoutine(Settings.Instance.currentCar, type, -1f, false, 0.04f);
    }

    public class OpponentFakeInfo {
        /// <summary>
        /// A negative rating means no rating has been chosen yet; CalculateOpponents and
        /// GetCurrentOpponentRating both test for it.
        /// </summary>
        public float rating = -1;
        public BoosterData.BoostersContainer boosters = new BoosterData.BoostersContainer();
    }

    /// <summary>
    /// Scans the variants in a circle from a random start and returns the first car whose name is
    /// not in used. If all are used and checkRace is set, it returns the first one whose used value
    /// is not -1, which is a car taken as a street car. Failing that, it returns def, or the
    /// variant at the random start when def is null.
    /// </summary>
    private Tuple<Opponents.Car, Opponents.Quota, int> SelectVariant(List<Tuple<Opponents.Car, Opponents.Quota, int>> variants,
        Dictionary<string, int> used, Tuple<Opponents.Car, Opponents.Quota, int> def, bool checkRace = false)
    {
        if (variants.Count == 0) {
            return def;
        }
        var startIdx = Random.Range(0, variants.Count);
        int i = 0;
        for (i = 0; i < variants.Count; i++) {
            int idx = (startIdx + i) % variants.Count;
            if (!used.ContainsKey(variants[idx]._1.Name) ) {
                return variants[idx];
            }
        }
        if (checkRace) {
            for (i = 0; i < variants.Count; i++) {
                int idx = (startIdx + i) % variants.Count;
                if (used[variants[idx]._1.Name] != -1) {
                    return variants[idx];
                }
            }
        }
        return def != null ? def : variants[(startIdx + i) % variants.Count];
    }

    /// <summary>
    /// Rolls an opponent for every unplayed round, but only for drag races; for any other race type
    /// the coroutine ends without setting opponentsRedy. Round i fixes the time band, while the
    /// slot k it fills is chosen at random.
    /// </summary>
    IEnumerator CalculateOpponents(TournamentData tournamentData, bool updateUnderground)
    {
        LevelData gData = tournamentData.tournamentLevel;
        var distIdx = 0;
        switch (gData.dragDistance) {
            case LevelData.DragDistance.mile_1:
                distIdx = 0;
                break;
            case LevelData.DragDistance.mile_1_2:
                distIdx = 1;
                break;
            case LevelData.DragDistance.mile_1_4:
                distIdx = 2;
                break;
        }
        if (gData.raceType == LevelData.RaceType.Drag) {
            var bestTime = Settings.Instance.currentCar.DragTimes[distIdx];
            var playerClass = InfoCarData.instance.carInfoDict[Settings.Instance.currentCar.Model].carClass;
            // The three boosted best times must exist before the boosted time below is read, so
            // each is computed in turn before continuing.
            yield return StartCoroutine(ComputeForBooster(bestTime, Settings.TimeType.BoostFuelNitro));
            yield return StartCoroutine(ComputeForBooster(bestTime, Settings.TimeType.BoostFuel));
            yield return StartCoroutine(ComputeForBooster(bestTime, Settings.TimeType.BoostNitro));
            float playerBestTime = (float)bestTime.TypeTime[(int)Settings.TimeType.Normal];
            float playerBestTimeBoosted = (float)bestTime.TypeTime[(int)Settings.TimeType.BoostFuelNitro];
            // How much the full booster set speeds the player up; it scales the per-round booster
            // factors.
            float timeBoostersEffect = playerBestTime - playerBestTimeBoosted;
            var opponentTimes = tournamentData.opponentTimes;
            var opponentBoostFactors = tournamentData.opponentBoostersTimeFactors;
            var opponentReactions = tournamentData.opponentReactionTimes;
            var oppFakeBoost = tournamentData.fakeBoosters;
            var used = new bool[gData.opponentData.Count];
            for (int i = 0; i < gData.opponentData.Count; i++) {
                // When updating, played rounds are marked used so their slots keep their
                // opponents.
                used[i] = !updateUnderground ? false : !(GetRoundState(i) == RoundState.NotPlayedYet);
            }
            var randomCars = new Dictionary<string, int>();
            // When updating, the loop stops at the number of played rounds, so only that many
            // fewer opponents are rolled, matching the number of free slots.
            int stopAt = updateUnderground ? RoundPlayed() : 0;
            int[] carClasses = new int[gData.opponentData.Count];

            for (int i = gData.opponentData.Count - 1; i >= stopAt; i--) {
                // Window of the player's normal time plus a per-round offset plus a booster factor
                // times the boost gain. For example, best 10.0, boosted 9.0, offsets -0.5 and 0.2,
                // and factors 0.3 and 0.6 give 9.8 to 10.8.
                var minTime = playerBestTime + opponentTimes[i].minTime + opponentBoostFactors[i].minTime * timeBoostersEffect;
                var maxTime = playerBestTime + opponentTimes[i].maxTime + opponentBoostFactors[i].maxTime * timeBoostersEffect;
                // A collapsed or inverted window uses maxTime instead of a random pick.
                float time = minTime < maxTime - Mathf.Epsilon ? Random.Range(minTime, maxTime) : maxTime;
                bool raceCar = false;

                var source = Opponents.Instance;
                var variants = source.GetCarsForTime(time, distIdx, (int)playerClass - 1, (int)playerClass + 1, 0f, 1.1f);
                var selectedCar= SelectVariant(variants, randomCars, null);
                // Rounds beyond the configured probability array use a 0.2 chance of trying a race
                // car.
                float raceChance = i < tournamentData.raceOpponentProbability.Length ? tournamentData.raceOpponentProbability[i] : 0.2f;
                if( selectedCar == null || Random.Range(0.0f, 1.0f) < raceChance) {
                    var raceVariants = Opponents.RaceInstance.GetCarsForTime(time, distIdx, (int)playerClass - 1, (int)playerClass + 1, 0f, 1.1f);
                    var raceCarChecked = SelectVariant(raceVariants, randomCars, selectedCar, true);
                    // The race pick replaces the street pick only when SelectVariant returned
                    // something other than the default it was given.
                    if (raceCarChecked != selectedCar ) {
                        source = Opponents.RaceInstance;
                        selectedCar = raceCarChecked;
                        raceCar = true;
                    }
                }
                // Last resort is a random car from a wider band, with the class range capped at
                // the player's class and a lower minimum of -0.3.
                if(selectedCar  == null) {
                    selectedCar = source.GetCarsForTime(time, distIdx, (int)playerClass - 1, (int)playerClass, -0.3f, 1.1f).Random();
                }
                
                // Linear probe from a random slot to the next unused one, which spreads round
                // strengths across the slots.
                int k = Random.Range(0, gData.opponentData.Count);
                while (used[k]) {
                    k = (k + 1) % gData.opponentData.Count;
                }

                used[k] = true;

                gData.opponentData[k].car = selectedCar._1.Name;
                gData.opponentData[k].Time = time;
                gData.opponentData[k].name = i + "(" + maxTime + ";" + minTime + ")";
                gData.opponentData[k].raceCar = raceCar;
                carClasses[k] = selectedCar._3;

                // A fake booster needs the car's overall quota above the round's minimum, and
                // passes with the round's probability, since a roll above 1 - p happens with
                // chance p.
                if (selectedCar._2.overallValue > oppFakeBoost[i].minQuota && Random.Range(0.0f, 1.0f) > 1f - oppFakeBoost[i].probability) {
                    var boostType = Random.Range(1, 4); // see Settings.TimeType
                    var diffTime = playerBestTime - bestTime.TypeTime[boostType];
                    var stats = selectedCar._1.RaceData[distIdx].RaceStats;
					var boostedTime = (float)(time + diffTime);
                    // The fake rating and booster are kept only when the adjusted time is not
                    // above the first RaceStats time for that distance.
                    if (boostedTime <= stats[0].Time) {
						fakeInfo[k].rating = source.GetRating(selectedCar._1.Name, distIdx, boostedTime);
                        BoosterData.Add((Settings.TimeType)boostType, fakeInfo[k].boosters);
                    }
                }
                // Opponents without a fake booster get a rating from their plain time.
                if (fakeInfo[k].rating < 0) {
                    fakeInfo[k].rating = source.GetRating(selectedCar._1.Name, distIdx, time);
                }


                var presetInfo = CarVisualSettings.LoadSettingsByCarName(selectedCar._1.Name, true);
                gData.opponentData[k].DefinePaint = true;
                // Id 1 is used when the car has no presets.
                int presetId = 1;
                if (presetInfo != null && presetInfo.Presets.Count > 0) {
                    var presetIdx = UnityEngine.Random.Range(0, presetInfo.Presets.Count);

                    int j = 0;
                    int selectedPreset = presetIdx;
                    // Walks the presets in a circle from a random start. Street cars stop at the
                    // first UseInRandom preset. Race cars stop at a RaceOnly preset, otherwise
                    // keeping the last UseInRandom preset seen, or the start preset if there is
                    // none.
                    for (; j < presetInfo.Presets.Count; j++) {
                        var preset = presetInfo.Presets[(presetIdx + j) % presetInfo.Presets.Count];
                        if (raceCar && preset.RaceOnly) {
                            break;
                        }
                        if (preset.UseInRandom) {
                            selectedPreset = (presetIdx + j) % presetInfo.Presets.Count;
                            if (!raceCar) {
                                break;
                            }
                        }
                    }
                    int idx = j == presetInfo.Presets.Count ? selectedPreset : (presetIdx + j) % presetInfo.Presets.Count;
                    presetId = presetInfo.Presets[idx].Id;
                }
                // Race cars are stored as -1 so SelectVariant with checkRace can still reuse a
                // name that is only held by a street car.
                randomCars[selectedCar._1.Name] = raceCar ? -1 : presetId;       // exclude only street cars
                gData.opponentData[k].PresetId = presetId;
            }

            // Kept so that, when updating, the played results can be copied onto the rebuilt list
            // by index.
            var prevOpponents = Profile.Opponents;
            if (updateUnderground) {
                // Without updating, the list is the empty one StartNewTournament created, so the
                // opponents are appended to it.
                Profile.Opponents = new List<NetworkModel.TournamentOpponent>();
            }
            for (int i = 0; i < gData.opponentData.Count; i++)
            {
                var opp = gData.opponentData[i];
                var fake = fakeInfo[i];
                var netOpp = new NetworkModel.TournamentOpponent(
                    opp.car, driverNames[i],
                    false, false,
                    opp.Time, fake.rating,
                    fake.boosters.AsSimple(),
                    opp.PresetId,
                    opponentReactions[i].minTime, opponentReactions[i].maxTime,
                    carClasses[i]);
                netOpp.RaceCar = opp.raceCar;
                Profile.Opponents.Add(netOpp);
                if (updateUnderground)
                {
                    netOpp.IsPlayed = prevOpponents[i].IsPlayed;
                    netOpp.Defeated = prevOpponents[i].Defeated;
                }
            }
            opponentsRedy = true;
            onOpponentsRedy();
        }
    }

    /// <summary>
    /// Adds one reward entry per configured round: a money reward first, then the round's extra
    /// rewards. It appends, so it relies on the fresh list from BaseSetup.
    /// </summary>
    public static Tournament PrepareRewards(Tournament tournament) {
        TournamentData data = tournament.tournamentData;
        var playerRating = (float)Settings.Instance.currentCar.Rating;
		var carInfo = InfoCarData.instance.CarInfoByName(Settings.Instance.currentCar.Model);
        var race = Settings.Instance.currentCar.Upgrades.RaceMod;
        var raiting = race ? carInfo.raceRaiting : carInfo.defaultRaiting;
        float maxRaiting = raiting.maxRaiting;
        // The car class enum value minus 11 scales the base amount by 200 per step.
        var carClass = (int)carInfo.carClass - 11;
        for(int i = 0; i < data.roundRewards.Count; i++) {
            var basicReward = new Reward(Reward.Type.Money);
            if(i < data.rewardCoef_New.Count) {
                // For example, class value 13 gives 1400; a rating of 500 of 1000 multiplies it by
                // 1.5 to 2100, and a coefficient of 2 floors to 4200. Rounds without a coefficient
                // keep the default money value.
                basicReward.money = (ObscuredFloat)Mathf.Floor((1000 + carClass * 200) * (1 + (playerRating / maxRaiting)) * data.rewardCoef_New[i]);
            }
            var res = new TournamentData.RoundReward();
            res.rewards.Add(basicReward);
            foreach(var r in data.roundRewards[i].rewards) {
                res.rewards.Add(r);
            }
            
            tournament.roundRewards.Add(res);
        }
        return tournament;
    }

    public void StartRound()
    {
        // INIT SCENE
        InitScene();

        // First half of a round: the versus screen is shown and versus mode is recorded, so the
        // next NextRound call launches the race.
        ScreenController.instance.PushScreen("underground_VS");
        VersusMode = true;

        // LETS START COROUTINE FOR SAVER
        StartStatSaver();
    }

    /// <summary>
    /// Builds a persistent copy of the tournament level holding only the selected opponent and
    /// makes it the active level. Its name doubles as the Stats key that ClearCurrent removes.
    /// </summary>
    private void InitScene()
    {
        // INIT SCENE
        LevelData newLevelData = Instantiate(tournamentData.tournamentLevel);
        NetworkModel.TournamentOpponent opponentData = this.opponentData;
        DontDestroyOnLoad(newLevelData.gameObject);
        newLevelData.name = TournamentRoundName(opponentSelected);
        newLevelData.transform.parent = transform;
        newLevelData.opponentData = new List<LevelData.OpponentCar>
        {
            new LevelData.OpponentCar("opponent1", opponentData.Car, opponentData.Name)
        };
        newLevelData.opponentData[0].DefinePaint = true;
        newLevelData.opponentData[0].PresetId = opponentData.PaintId;
        newLevelData.opponentData[0].Time = (float)opponentData.Time;
        newLevelData.opponentData[0].raceCar = opponentData.RaceCar;
        newLevelData.levelsSequence = sequnce;

        Settings.Instance.levelData = newLevelData;
    }

    public void NextRound()
    {
        // Already played rounds are ignored.
        var state = GetRoundState(opponentSelected);
        if (state != RoundState.NotPlayedYet) {
            return;
        }

        if (VersusMode) {
            // When gas cannot be spent, the popup is given a callback that retries this same call.
            if (!GasData.SpendGasForRace()) {
                GasPopup.Show(() => NextRound());
                return;
            }
            VersusMode = false;
            // Ends the current StateSaver loop before the scene changes.
            stateSaverStopped = true;
            LaunchRestart = false;
            // Boosters are saved before SetupRound changes them for the race.
            Settings.Instance.profile.Boosters = boosters.AsNetwork(true);
            boosters.SetupRound();

            if(!LeaguesManager.featureEnabled)
                Championship.Instance.SetupRace(RoundWon() + 1, (int)opponentData.FakeRating, Settings.Instance.currentCar, boosters.Owned());
            ActionButton.LoadScene(Settings.Instance.levelData.sceneName, Settings.Instance.levelData);


            // The start event is logged only before any round is won; later rounds cache the
            // championship score and rank instead.
            if (RoundWon() == 0) {
                string eventGSG = string.Format("TournamentStartRace{0}", RoundWon() + 1);
				GSGroupGameEvents.LogEvent(eventGSG);
            }else{
                var status = Championship.Instance.Status;
                if(status != null) {
                    vpCount = status.Score;
                    vpRank = status.Rank;
                }
            }
            
        } else
        {
            StartRound();
        }
    }

   

    public void RestoreVersus()
    {
        opponentSelected = Profile.InVersus;
        StartRound();
    }

    public void RoundFinished()
    {
        boosters.ResetRound();
    }

    public void StartStatSaver()
    {
        current.StartCoroutine(StateSaver());
    }

    bool stateSaverStopped = false;
    int saverIdx = 0;

    /// <summary>
    /// Saves boosters and the versus index every 10 seconds when the total booster time or the
    /// versus flag changed. Each start bumps saverIdx, so an older loop ends once a newer one
    /// starts, and a stop flag also ends it.
    /// </summary>
    IEnumerator StateSaver() {
        stateSaverStopped = false;
        float prevBoostersTime = -1;
        bool prevInVS = false;
        int currSaver = ++saverIdx;
        while (!stateSaverStopped && currSaver == saverIdx) {
            if (Profile.Opponents == null || Profile.Opponents.Count == 0) {
                yield return null;
                continue;
            }
            float boostersTime = 0;
            // Sums the first five booster type values.
            for (int i = 0; i < 5; ++i) {
                boostersTime += boosters.TimeLeft((BoosterData.Type)i);
            }
            if (Mathf.Abs(prevBoostersTime - boostersTime) > Mathf.Epsilon || VersusMode != prevInVS) {
                Settings.Instance.profile.Boosters = current.boosters.AsNetwork(false);
                Profile.InVersus = VersusMode ? opponentSelected : -1;
                Settings.Instance.SaveProfile();
            }
            prevInVS = VersusMode;
            prevBoostersTime = boostersTime;
            yield return new WaitForSeconds(10f);
        }
    }


    /// <summary>
    /// The default offset of -1 selects the reward for the last won round; for example, 2 wins
    /// gives index 1. Out-of-range indexes return an empty list, and otherwise the stored list
    /// itself is returned, not a copy.
    /// </summary>
    public List<Reward> GetResultRewards(int offset = -1)
    {
        var res = new List<Reward>();
        int roundIdx = RoundWon() + offset;
        if (roundIdx >= 0 && roundIdx < roundRewards.Count) {
            res = roundRewards[roundIdx].rewards;
        }
        return res;
    }

    /// <summary>
    /// Sums the money of the last won round's rewards, doubled while double drop is active.
    /// </summary>
    public int GetMoneyReward()
    {
        var res = 0;
        var results = Tournament.current.GetResultRewards();
        foreach (var reward in results) {
            res += (int)(float)reward.money;
        }
        if (Settings.Instance.IsDoubleDrop()) {
            res *= 2;
        }
        return res;
    }

    public bool UseBooster(BoosterData.Type type) {
        return boosters.Consume(type);
    }

    /// <summary>
    /// Leaves rating unchanged and returns false when there is no tournament or the selected
    /// opponent has no rating yet.
    /// </summary>
    public static bool GetCurrentOpponentRating(ref float rating) {
        if (!current || current.fakeInfo[current.opponentSelected].rating < 0) {
            return false;
        } else {
            rating = current.fakeInfo[current.opponentSelected].rating;
            return true;
        }
    }

    /// <summary>
    /// Turns every lost round back into unplayed so it can be raced again; it requires a saved
    /// CurrentTournament.
    /// </summary>
    public static void RestoreTournamentData()
    {
        foreach (NetworkModel.TournamentOpponent opponentInfo in Settings.Instance.profile.CurrentTournament.Opponents)
        {
            if (opponentInfo.IsPlayed && opponentInfo.Defeated == false)
            {
                opponentInfo.IsPlayed = false;
            }
        }
    }
}
