/*
 * Counts races in which the player car raises the configured stage event. The processor is
 * registered on race start and removed on race destroy, and progress is that count over count.
 */
using UnityEngine;

using NetworkModel;

public class AchievRaceEvent : Achiev, IAchievRace
{
    public StageBase.StageEvent raceEvent;
    public int count;

    public void OnRaceStart()
    {
        StagesManager.SetupProcessor(OnEvent, raceEvent);
    }

    public void OnRaceDestroy()
    {
        StagesManager.RemoveProcessor(OnEvent, raceEvent);
    }

    public bool OnEvent(CarDragRace car, StageBase.StageEvent evnt)
    {
        if (car.isPlayerCar && Race.IsRace())
        {
            SaveData(1.0);
        }
        return false;
    }

    public override float Progress()
    {
        return (float)GetData() / count;
    }
}
