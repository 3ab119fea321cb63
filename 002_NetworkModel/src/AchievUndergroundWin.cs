/*
 * Counts tournaments finished with no defeats and with every win condition met. The check runs on
 * each player finish while a tournament is current, and progress is that count over winRaceCount.
 */
using dependency;
using System;

public class AchievUndergroundWin : Achiev, IAchievRace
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
        if (car.isPlayerCar && Race.IsRace() && Tournament.current != null)
        {
            var winCondController = this.ResolveType<WinConditionalController>();
            var checkAllFilters = winCondController.CheckWinConditionals();
            // The tournament is complete when rounds played equal the round count, so with 4
            // rounds only the fourth finish can qualify.
            var isTournamentComplite = Tournament.current.RoundPlayed() == Tournament.current.RoundCount;
            var isNoDefeats = Tournament.current.Profile.DefeatsNum == 0;
            // All three conditions must hold, so one defeat anywhere in the tournament keeps it
            // from counting.
            var isWin = checkAllFilters && isTournamentComplite && isNoDefeats;
            if (isWin)
                SaveData(1);
        }

        return false;
    }

    public override float Progress()
    {
        return (float)GetData() / winRaceCount;
    }
}
