/*
 * Computes a car's drag times and rating by running a race simulator inside Unity coroutines, and
 * writes the time for each distance into the car's DragTimes slot for the chosen time type.
 * UpdateRatingAsync is the main path. It pads and normalizes the car record and waits out any
 * simulation already running. It then either reads times from the opponents table (a car without
 * upgrades on the Last type) or runs ProcessSwitches for distance 1 followed by one run to the
 * longest distance. The requestId counter is shared by both coroutines, so a newer request makes
 * an older one stop writing results. GetUpgradesLikeBestCar separately builds an upgrade list
 * whose rating approaches the best car of the same class in the profile.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

using UnityEngine;
using NetworkModel;

public class CarRating : MonoBehaviour
{
    /// <summary>
    /// Shared by every coroutine here; it is replaced when a new simulation begins and nulled by
    /// ClearStuff or after the current request completes.
    /// </summary>
    RaceSimulator simulator;
    public Settings.TimeType UpdateRatingDebug = Settings.TimeType.Last;
    /// <summary>
    /// Each UpdateRatingAsync call increments this and captures the value; a coroutine whose
    /// captured value no longer matches has been superseded and stops writing results.
    /// </summary>
    int requestId;

    public bool IsRatingUpdating {get; private set;}


    public void ClearStuff() {
        simulator = null;
        RaceLite.OpponentsView = null;
    }

    /// <summary>
    /// Fire-and-forget wrapper; it always allows the progress popup.
    /// </summary>
    public void UpdateRating(NetworkModel.Car carModel, Settings.TimeType ttype, float forcedRaiting, float processingTime = 0.02f)
    {
        StartCoroutine(UpdateRatingAsync(carModel, ttype, forcedRaiting, true, processingTime));
    }

    /// <summary>
    /// Waits for any rating update to end, then runs one race to the longest distance at index 3 or
    /// above. The strict comparison keeps the first index on ties; with three or fewer lengths,
    /// distance 0 is used.
    /// </summary>
    public IEnumerator PelvaLixProfileRun(NetworkModel.Car carModel) {
        while (IsRatingUpdating)
            yield return null;

        var maxDistance = 0;
        float dist = 0;
        for (var i = 3; i < Opponents.Distance.Lengths.Length; i++) {
            if (dist < Opponents.Distance.Lengths[i]) {
                dist = Opponents.Distance.Lengths[i];
                maxDistance = i;
            }
        }

        simulator = new RaceSimulator(-1, false, -1, 1);
        simulator.Start(maxDistance, carModel.Model, new UpgradeData2.UpgradeList(carModel.Upgrades), new BoosterData.BoostersContainer(), true);
        while (!simulator.Finished) {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        simulator.Release();
    }

    /// <summary>
    /// For each (switch state, gear) pair, it sets the nitro gear, simulates the distance and keeps
    /// the minimum successful time. minTimeQ is tracked separately as the minimum distance-2 time
    /// over those runs. Both start at float.MaxValue, so they stay there if every run fails.
    /// </summary>
    IEnumerator ProcessSwitches(NetworkModel.Car carModel, Tuple<AiDrag.SwitchState, int>[] switches, int distance, Result result, BoosterData.BoostersContainer boosters, int currRequest) {
        result.minTimeQ = float.MaxValue;
        result.minTime = float.MaxValue;
        foreach (var info in switches) {
            // Stops without touching the simulator once a newer request has started.
            if (currRequest != requestId)
                yield break;
            simulator.SetNitroGear(AiDrag.ToExtGear(info._2, info._1));

            simulator.Start(distance, carModel.Model, new UpgradeData2.UpgradeList(carModel.Upgrades), new BoosterData.BoostersContainer(boosters), false);
            while (!simulator.Finished) {
                yield return null;
            }
            // A fresh copy per pair, so the tire replacements below accumulate only within this
            // pair's retries: the first retry replaces slot 0, the second slots 0 and 1, and so
            // on.
            var upgrades = new UpgradeData2.UpgradeList(carModel.Upgrades);
            int tiresIdx = 0;
            while (simulator.Stats[distance].raceFail) {
                var tires = upgrades.values(UpgradeData2.UpgradeCategory.Tires);
                tires[tiresIdx] = new UpgradeCard(4,5);

                simulator.Start(distance, carModel.Model, upgrades, new BoosterData.BoostersContainer(boosters), false);
                while (!simulator.Finished) {
                    yield return null;
                }

                tiresIdx++;
                // Allows at most six retries, even if the race still fails.
                if (tiresIdx >= 6)
                    break;
            }
            yield return new WaitForEndOfFrame();
            if (!simulator.Stats[distance].raceFail) {
                result.minTime = Mathf.Min(result.minTime, simulator.Stats[distance].Time);
                result.minTimeQ = Mathf.Min(result.minTimeQ, simulator.Stats[2].Time);
            } else {
                Debug.Log("Race fail while calc best race");

            }

            // A car with neither a nitro system nor race mod tries only the first pair.
            if (!carModel.Upgrades.NitroSystem && !carModel.Upgrades.RaceMod)  // car without nitro
                break;
        }
    }


    public static Tuple<AiDrag.SwitchState, int>[] halfSwitches = new[]
    {
        Tuple.Create(AiDrag.SwitchState.AtStart, 2),
        Tuple.Create(AiDrag.SwitchState.After05, 2),
        Tuple.Create(AiDrag.SwitchState.AtStart, 3),
        Tuple.Create(AiDrag.SwitchState.After05, 3)
    };

    /// <summary>
    /// The first three entries of halfSwitches.
    /// </summary>
    public static Tuple<AiDrag.SwitchState, int>[] quartSwitches = new[]
    {
        Tuple.Create(AiDrag.SwitchState.AtStart, 2),
        Tuple.Create(AiDrag.SwitchState.After05, 2),
        Tuple.Create(AiDrag.SwitchState.AtStart, 3)
    };

    /// <summary>
    /// Mutable holder that lets the ProcessSwitches coroutine hand its minima back to its caller.
    /// </summary>
    internal class Result {
        public float minTime;
        public float minTimeQ;
    }

    void Log(string message) {
    }

    public IEnumerator UpdateRatingAsync(NetworkModel.Car carModel, Settings.TimeType ttype, float forcedRaiting, bool showPopup = true, float processingTime = 0.02f)
    {
        CheckCarModel(carModel);
        var currRequest = ++requestId;
        // An earlier update is still running: wait for its simulation to finish, plus one frame,
        // so it can see the changed requestId and exit before this one proceeds.
        if (IsRatingUpdating) {
            Log("UPDATE");
            while (simulator != null && !simulator.Finished)
                yield return null;
            Log("WHILE");
            yield return null;
            Log("YIELD");
        } else {
            Log("NEW");
        }

        // Another call may have arrived during the wait; in that case only the newest continues.
        if (currRequest != requestId) {
            yield break;
        }

        // Records whether this call showed the popup, so that at the end it hides only a popup it
        // opened.
        var popProgress = false;
        try {
            IsRatingUpdating = true;
            if (showPopup && ScreenController.instance) {
                if (ScreenController.instance.IsTop<MapScreen>() || ScreenController.instance.IsTop<GarageMenu>()) {
                    popProgress = true;
                    ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
                }
            }

            var opponents = carModel.Upgrades.RaceMod ? Opponents.RaceInstance : Opponents.Instance;
            var boosters = new BoosterData.BoostersContainer();
            BoosterData.Add(ttype, boosters);

            // A car without upgrades on the Last type takes its times from the opponents table,
            // with no simulation.
            if (ttype == Settings.TimeType.Last && !UpgradeData2.CarHasUpgrades(carModel)) {
                bool raceMod = carModel.Upgrades.RaceMod;
                bool skipDist1 = carModel.Upgrades.RaceMod || GameAssetLoader.Instance.CarXInfo(carModel.Model).isTC;
                var p2 = opponents.GetPlayerTime(carModel.Model, 2, 0, raceMod, skipDist1);
                var p1 = opponents.GetPlayerTime(carModel.Model, 1, 0, raceMod, skipDist1);
                carModel.Rating = Opponents.GetRating(p2, p1);
                carModel.DragTimes[1].TypeTime[(int)ttype] = p1;
                carModel.DragTimes[2].TypeTime[(int)ttype] = p2;
                for (var i = 0; i < Opponents.Distance.Lengths.Length; i++) {
                    carModel.DragTimes[i].TypeTime[(int)ttype] = opponents.GetPlayerTime(carModel.Model, i, 0, raceMod, skipDist1);
                }
            } else {
                this.simulator = new RaceSimulator(-1, false, -1, 1, processingTime);
                simulator.SetGearSwitchParam(0);
                var best_result_half = new Result();
                yield return StartCoroutine(ProcessSwitches(carModel, halfSwitches, 1, best_result_half, boosters, currRequest));
                if (currRequest == requestId) {
                    // Written only while this request is still current; a superseded request
                    // leaves these slots to the newer one.
                    carModel.DragTimes[1].TypeTime[(int)ttype] = best_result_half.minTime;
                    carModel.DragTimes[2].TypeTime[(int)ttype] = best_result_half.minTimeQ;
                }

                simulator.SetNitroGear(0);

                // The computed rating reads slot 0 of distances 2 and 1. A positive forcedRaiting
                // overrides it.
                if (ttype == Settings.TimeType.Last && currRequest == requestId) {
                    if (forcedRaiting > 0)
                        carModel.Rating = forcedRaiting;
                    else
                        carModel.Rating = Opponents.GetRating((float)carModel.DragTimes[2].TypeTime[0], (float)carModel.DragTimes[1].TypeTime[0]);
                    var maxDistance = 0;
                    float dist = 0;
                    for (var i = 3; i < Opponents.Distance.Lengths.Length; i++) {
                        if (dist < Opponents.Distance.Lengths[i]) {
                            dist = Opponents.Distance.Lengths[i];
                            maxDistance = i;
                        }
                    }
                    simulator.Start(maxDistance, carModel.Model, new UpgradeData2.UpgradeList(carModel.Upgrades), new BoosterData.BoostersContainer(boosters), false);
                    while (!simulator.Finished) {
                        yield return null;
                    }

                    var upgrades = new UpgradeData2.UpgradeList(carModel.Upgrades);
                    int tiresIdx = 0;
                    // Unlike ProcessSwitches, this retries when any distance recorded in Stats
                    // failed; null entries are skipped.
                    while (simulator.Stats.Any(x => x != null && x.raceFail)) {
                        var tires = upgrades.values(UpgradeData2.UpgradeCategory.Tires);
                        tires[tiresIdx] = new UpgradeCard(4,5);

                        simulator.Start(maxDistance, carModel.Model, upgrades, new BoosterData.BoostersContainer(boosters), false);
                        while (!simulator.Finished) {
                            yield return null;
                        }

                        tiresIdx++;
                        if (tiresIdx >= 6)
                            break;
                    }

                    // One run to the longest distance fills every distance from index 3 upward,
                    // because Stats is indexed by distance.
                    for (var i = 3; i < Opponents.Distance.Lengths.Length; i++) {
                        carModel.DragTimes[i].TypeTime[(int)ttype] = simulator.Stats[i].Time;
                    }

                    yield return new WaitForEndOfFrame();
                }

                // Only the current request releases the simulator; a superseded one leaves it to
                // the newer request.
                if (currRequest == requestId) {
                    simulator.Release();
                    simulator = null;

                    Settings.Instance.SaveProfile();
                }
            }

            // Saves in both branches, including for a superseded request.
            Settings.Instance.SaveProfile();
        } finally {
            // Only the current request clears the flag, so a superseded coroutine cannot mark a
            // newer, still-running update as finished.
            if (currRequest == requestId) {
                IsRatingUpdating = false;
                Log("FINALLY");
            } else {
                Log("FINALLY INTERUPTED");
            }
        }
        // Runs after the finally block; the popup is hidden only if this call opened it and it is
        // still on top.
        if (popProgress && ScreenController.instance.IsTop<ProgressPopup>()){
            ProgressPopup.Hide();
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Pads DragTimes to one entry per distance length; a negative count leaves the list unchanged.
    /// It then switches on NitroSystem or TurboCharged when any matching upgrade has a nonzero
    /// grade, and it never switches either off.
    /// </summary>
    public static void CheckCarModel(NetworkModel.Car car)
    {
        var cnt = Opponents.Distance.Lengths.Length - car.DragTimes.Count;
        for (int i = 0; i < cnt; i++)
            car.DragTimes.Add(CreateDragTime());

        if (!car.Upgrades.NitroSystem)
        {
            var nitro0 = car.Upgrades.Nitro.FindIndex((upg) => upg.Grade != 0);
            if (nitro0 >= 0)
                car.Upgrades.NitroSystem = true;
        }

        if (!car.Upgrades.TurboCharged)
        {
            var indx0 = car.Upgrades.Induction.FindIndex((upg) => upg.Grade != 0);
            if (indx0 >= 0)
                car.Upgrades.TurboCharged = true;
        }
    }

    /// <summary>
    /// Four zeroed time slots, indexed by time type elsewhere in this class.
    /// </summary>
    public static DragTime CreateDragTime()
    {
        return new DragTime(new List<double>() { 0, 0, 0, 0 });
    }

    public class UpgradesLikeBestCarAnswer {
        public double raiting;
        public UpgradeData2.UpgradeList list;
    }
    /// <summary>
    /// Finds the highest rating among the other profile cars of the same class, returning null when
    /// none is positive. It then picks the first rating entry with upgradeNum above zero that
    /// reaches that rating, is the last entry, or is followed by an entry at Gold5 grade or higher.
    /// </summary>
    public static UpgradesLikeBestCarAnswer GetUpgradesLikeBestCar(string carName, bool raceMod)
    {
        var info = InfoCarData.instance;
        var carInfo = info.CarInfoByName(carName);
        double maxRaiting = 0;
        foreach (var car in Settings.Instance.profile.Cars)
        {
            if (car.Model == carName)
                continue;
            if (info.CarInfoByName(car.Model).carClass != carInfo.carClass)
                continue;
            if (car.Rating > maxRaiting)
                maxRaiting = car.Rating;
        }

        if (maxRaiting <= 0)
            return null;

        var opponents = raceMod ? Opponents.RaceInstance : Opponents.Instance;
        var carRaitingData = opponents.CarsRaitingData.Find(a => a.name == carName);
        if (carRaitingData == null || carRaitingData.raitingByUpgrade.Count == 0)
        {
            Debug.LogError("Can't find CarsRaitingData for " + carName);
            return null;
        }

        Opponents.CarRaitingData.RaitingData ratingByUpg = null;
        for (int i = 0; i < carRaitingData.raitingByUpgrade.Count; i++)
        {
            var upgRaitingData = carRaitingData.raitingByUpgrade[i];

            if (carRaitingData.raitingByUpgrade[i].upgradeNum == 0)
                continue; // input car must have at least one upgraded category

            bool isLastArray = i == carRaitingData.raitingByUpgrade.Count - 1;
            // isLastArray short-circuits before i+1 is read, so the next-entry lookup stays in
            // range.
            if (isLastArray || upgRaitingData.raiting >= maxRaiting || carRaitingData.raitingByUpgrade[i+1].upgradeGrade >= (int)UpgradeData2.UpgradeGrade.Gold5)
            {
                ratingByUpg = upgRaitingData;
                break;
            }
        }

        // Reached when every entry has upgradeNum 0.
        if (ratingByUpg == null)
        {
            Debug.LogError("Can't find raitingByUpgrade for " + carName);
            return null;
        }


        var upgrades = new UpgradeData2.UpgradeList(false);
        {
            upgrades.raceMod = raceMod;
            upgrades.turboCharged = ratingByUpg.forcedTurbo;
            upgrades.nitroSystem = ratingByUpg.forcedNitro;
            var maxUpgradesCnt = raceMod ? UpgradeData2.UpgradeList.maxRaceUpgrades : UpgradeData2.UpgradeList.maxDefaultUpgrades;
            var grade1 = (UpgradeData2.UpgradeGrade) ratingByUpg.upgradeGrade;
            // Example: upgradeGrade 3 and upgradeNum 2 with four slots gives grade 3 in slots 0–1
            // and grade 2 in slots 2–3 of every category. A grade of 0 stays 0.
            var grade2 = (UpgradeData2.UpgradeGrade) Mathf.Max(0, ratingByUpg.upgradeGrade - 1);
            for (var upgrade = UpgradeData2.UpgradeCategory.Engine; upgrade < UpgradeData2.UpgradeCategory.Count; upgrade++) {
                for (var i = 0; i < maxUpgradesCnt; i++) {
                    var grade = i < ratingByUpg.upgradeNum ? grade1 : grade2;
                    upgrades.SetUpgrade(upgrade, grade, i);
                }
            }
        }

        return new UpgradesLikeBestCarAnswer() {
            raiting = ratingByUpg.raiting,
            list = upgrades
        };
    }
}
