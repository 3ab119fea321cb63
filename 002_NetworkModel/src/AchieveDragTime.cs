/*
 * Keeps the player's best drag time for one distance, half mile or quarter mile, and rates it
 * against a target time. Finishing a drag race of the matching distance folds the player's race
 * time into the stored best by taking the minimum. Progress divides the target by that best.
 */
using UnityEngine;
using NetworkModel;

public class AchieveDragTime : Achiev, IAchievRace
{
    public LevelData.DragDistance distance;
    public float time;

    public void OnRaceStart()
    {
        StagesManager.SetupProcessor(OnFinish, StageBase.StageEvent.Finished);
    }

    public void OnRaceDestroy()
    {
        StagesManager.RemoveProcessor(OnFinish, StageBase.StageEvent.Finished);
    }

    public bool OnFinish(CarDragRace car, StageBase.StageEvent evnt)
    {
        // Only drag races whose distance equals this component's distance update the record, so a
        // quarter-mile race never touches the half-mile best.
        if (Race.IsRace() && car.isPlayerCar && Settings.Instance.levelData != null && (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag) && Settings.Instance.levelData.dragDistance == distance)
        {
            var achievementData = Settings.Instance.profile.CareerData.AchievementData;
            var raceStat = RaceStats.Instance;
            var carStat = raceStat.GetCarStats(car);
            if (distance == LevelData.DragDistance.mile_1_2) achievementData.BestDrag1_2 = Mathf.Min(carStat.raceTime, (float)achievementData.BestDrag1_2);
            else if (distance == LevelData.DragDistance.mile_1_4) achievementData.BestDrag1_4 = Mathf.Min(carStat.raceTime, (float)achievementData.BestDrag1_4);
        }
        return false;
    }

    public override float Progress()
    {
        NetworkModel.AchievementData achievementData = Settings.Instance.profile.CareerData.AchievementData;
        if (distance == LevelData.DragDistance.mile_1_2)
        {
            if (achievementData.BestDrag1_2 == 0.0) return 1.0f;
            // Faster times raise progress: a 12 s target over a 10 s best gives 1.2.
            return time / (float)achievementData.BestDrag1_2;
        }
        else if (distance == LevelData.DragDistance.mile_1_4)
        {
            if (achievementData.BestDrag1_4 == 0.0) return 1.0f;
            return time / (float)achievementData.BestDrag1_4;
        }
        // Any other distance value reports 0.
        return 0;
    }
}
