/*
 * Adds the race distance of each finished race of the player car to a running total and reports it
 * against a goal given in miles.
 */
using UnityEngine;
using NetworkModel;

public class AchievTotalDistance : Achiev, IAchievRace
{
    public float distanceMiles;
    /// <summary>
    /// 1609.344 metres per mile, so a 10 mile goal needs 16093.44 accumulated.
    /// </summary>
    private float needDistance { get { return distanceMiles * 1609.344f; } }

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
        if (Race.IsRace() && car.isPlayerCar && Settings.Instance.levelData != null)
        {
            var race = Race.Instance;
            SaveData(race.raceDistance);
        }
        return false;
    }
    public override float Progress()
    {
        return (float)GetData() / needDistance;
    }
}
