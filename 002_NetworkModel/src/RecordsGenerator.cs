/*
 * Builds a file of synthetic ladder opponents when the component starts. It reads nicknames line
 * by line, then makes recordsNum records whose race times run from fastes to slowest. For each
 * time it picks a car and quota able to reach it, preferring race cars with the set probability.
 * It computes per-distance drag times, a rating and a visual preset for that car. All records are
 * serialized with the Thrift compact protocol into saveName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NetworkModel;
using Thrift.Transport;
using UnityEngine;

public class RecordsGenerator : MonoBehaviour
{
    public float fastes = 22.2f;
    public float slowest = 38.14f;
    public int recordsNum = 10000;
    public string raceName = "Slalom3_flat";
    public float raceOpponentProbability = 0.3f;
    public string saveName = "online_ladder_opponents.batch";

    void Start()
    {
		var randNames = new List<string>();
		var separator = new char[]{ '\n', '\r' };
		// The path is relative to the process working directory.
		using (var reader = new StreamReader("NetworkModel/nicknames.csv")) {
			var name = reader.ReadLine ();
			while (name != null) {
				// Any leftover CR or LF is trimmed, so names carry no line-end characters.
				randNames.Add (name.TrimEnd(separator));
				name = reader.ReadLine ();
			}
		}
        float scale = slowest - fastes;
        var raceIndex = new List<string>(Opponents.Distance.Names).FindIndex(s => s == raceName);
        var batch = new List<com.cyrevex.dragracing.protocol.ladder.RaceDetails>();
        for (int r = 0; r < recordsNum; r++)
        {
            // The square root skews the times toward the slow end. At r/(recordsNum-1) = 0.25 the
            // time is 22.2 + 15.94 × 0.5 = 30.17, so a quarter of the records are faster than the
            // midpoint.
            float time = fastes + scale * Mathf.Sqrt((float)r / (recordsNum - 1));
            Tuple<Opponents.Car, Opponents.Quota, int> quotaPair = null;
            bool isRadeCar = false;
            // A race car is tried with raceOpponentProbability. If no race car fits the time, a
            // regular opponent is used. The quota range (0 to 1.1) has each car's quota worked out,
            // which the record's times are read with.
            if (UnityEngine.Random.Range(0f,1f) < raceOpponentProbability)
            {
                var quotas = Opponents.RaceInstance.GetCarsForTime(time, raceIndex, 0, 17, 0f, 1.1f);
                if (quotas != null && quotas.Count > 0)
                {
                    quotaPair = quotas.Random();
                    isRadeCar = true;
                }
            }
            if (quotaPair == null)
            {
                quotaPair = Opponents.Instance.GetCarsForTime(time, raceIndex, 0, 17, 0f, 1.1f).Random();
                isRadeCar = false;
            }
            // A time with no matching quota is skipped, so the batch can hold fewer than
            // recordsNum records.
            if (quotaPair == null)
            {
                Debug.LogWarning("Unable find quota for requested time: " + time);
                continue;
            }
            // Every generated opponent gets the maximum upgrades for its car kind.
            var upgrades = new UpgradeData2.UpgradeList(isRadeCar).MaxUpgrades();

            //calc
            var dragTimes = new List<DragTime>();
            // Each distance gets one DragTime. Only the first of its four slots is filled, from
            // the race or regular table for the quota's overall value.
            for (int i = 0; i < Opponents.Distance.Lengths.Length; i ++)
            {
                var dragTime = new DragTime(new List<double>(new double[] { 0, 0, 0, 0 }));
                dragTime.TypeTime[0] = (isRadeCar ? Opponents.RaceInstance : Opponents.Instance).GetTime(quotaPair._1.Name, i, quotaPair._2.overallValue);
                dragTimes.Add(dragTime);
            }
            // The rating is based on the times for distance indices 2 and 1.
            var rating = Opponents.GetRating((float)dragTimes[2].TypeTime[0], (float)dragTimes[1].TypeTime[0]);
            var presetId = GetPresetId(quotaPair._1.Name, isRadeCar);
            var car = new NetworkModel.Car(quotaPair._1.Name, presetId, upgrades.ToNetworkModel(), dragTimes, rating);
            var gears = new List<RaceOpperation>();
            // Generated opponents carry an empty gear list, so they hold no recorded shifts.
            var raceInfo = new RaceInfo(gears);
            var oppInfo = new OnlineOpponentInfo(randNames.Random(), car, raceInfo, string.Empty);

            //save
            var entry = new com.cyrevex.dragracing.protocol.ladder.RaceDetails();
            // The time is stored in milliseconds, with the fraction cut off by the int cast.
            entry.RaceTimeInMillis = (int)(time * 1000);
            entry.Payload = TMemoryBuffer.SerializeCompact(oppInfo);
            batch.Add(entry);
        }
        var batchImport = new com.cyrevex.dragracing.protocol.ladder.BatchImport();
        batchImport.OpponentRaceDetails = batch;
        byte[] content = TMemoryBuffer.SerializeCompact(batchImport);
        File.WriteAllBytes(saveName, content);
    }

    /// <summary>
    /// Returns 1 when the car has no settings or no presets. Otherwise it walks all presets once in
    /// a ring from a random start. A regular car takes the first preset marked UseInRandom. A race
    /// car takes the first RaceOnly preset, or else the last UseInRandom one seen. With no match
    /// the start preset is used. Example: three presets, start 1, regular car, preset 2 random
    /// gives Id of preset 2.
    /// </summary>
    int GetPresetId(string carName, bool raceCar)
    {
        var vs = CarVisualSettings.LoadSettingsByCarName(carName, true);
        int presetId = 1;
        if (vs != null && vs.Presets.Count > 0)
        {
            int startIndex = UnityEngine.Random.Range(0, vs.Presets.Count);
            int i;
            int lastI = startIndex;
            for (i = 0; i < vs.Presets.Count; i++) {
                var preset = vs.Presets[(startIndex + i) % vs.Presets.Count];
                if (raceCar && preset.RaceOnly)
                {
                    break;
                }
                if (preset.UseInRandom) {
                    lastI = (startIndex + i) % vs.Presets.Count;
                    if (!raceCar)
                    {
                        break;
                    }
                }
            }
            // If the loop ran to the end, lastI holds the fallback; otherwise i marks the preset
            // where it stopped.
            int index = i == vs.Presets.Count ? lastI : (startIndex + i) % vs.Presets.Count;
            presetId = vs.Presets[index].Id;
        }
        return presetId;
    }

    void Update()
    {
    }
}
