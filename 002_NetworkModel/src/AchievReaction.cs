/*
 * Tracks the player's best launch reaction time. During a race, a RaceOver processor folds the
 * player's reaction time into the stored best by taking the minimum, and progress is the target
 * time divided by that best.
 */
using UnityEngine;
using NetworkModel;

public class AchievReaction : Achiev, IAchievRace
{
    public float time;
    public void OnRaceStart()
    {
        StagesManager.SetupProcessor(RaceOver, StageBase.StageEvent.RaceOver);
    }

    public void OnRaceDestroy()
    {
        StagesManager.RemoveProcessor(RaceOver, StageBase.StageEvent.RaceOver);
    }

    public bool RaceOver(CarDragRace car, StageBase.StageEvent evnt)
    {
        if (Race.IsRace() && Settings.Instance.levelData != null && Settings.Instance.levelData.startType == LevelData.StartType.Launch)
        {
            var achievementData = Settings.Instance.profile.CareerData.AchievementData;
            var raceStat = RaceStats.Instance;
            var carStat = raceStat.GetCarStats("player");
            achievementData.BestReactionTime = Mathf.Min(carStat.reactionTime, (float)achievementData.BestReactionTime);
        }
        return false;
    }
    

    public override float Progress()
    {
        NetworkModel.AchievementData achievementData = Settings.Instance.profile.CareerData.AchievementData;
        // A stored best of 0 reports full progress; otherwise a 0.5 target over a 0.4 best gives
        // 1.25, and over a 0.6 best about 0.83.
        if (achievementData.BestReactionTime == 0.0) return 1.0f;
        return time / (float)achievementData.BestReactionTime;
    }
}
