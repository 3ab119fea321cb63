/*
 * Counts player race finishes where the resolved WinConditionalController reports its conditions
 * met, and reports that count over winRaceCount. The Finished processor is registered on race
 * start and removed on race destroy.
 */
using NetworkModel;
using dependency;

public class AchievWinRace : Achiev, IAchievRace
{
    public int winRaceCount;

    public void OnRaceStart()
    {
        StagesManager.SetupProcessor(OnFinish, StageBase.StageEvent.Finished);
    }

    public void OnRaceDestroy()
    {
        StagesManager.RemoveProcessor(OnFinish, StageBase.StageEvent.Finished);
    }

    public bool OnFinish(CarDragRace car, StageBase.StageEvent sevent)
    {
        if (car.isPlayerCar && Race.IsRace())
        {
            var winCondController = this.ResolveType<WinConditionalController>();
            // Losses and unmet conditions add nothing, so the counter only grows.
            if (winCondController.CheckWinConditionals())
                SaveData(1);
        }
        return false;
    }

    public override float Progress()
    {
        return (float)GetData() / winRaceCount;
    }
}
