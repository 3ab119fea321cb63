/// <summary>
/// Last race stage: its object (the result screens under it) shows and its controllers report the race's end;
/// a real race's result (not a test, daily or split-screen race) goes to the profile and earns fame for the place
/// before the result screen reads it (the level's rewards were paid on RaceOver by RaceRewardsController), and
/// the race is told it finished. It lasts until the scene is left.
/// </summary>
public class RaceOver : StageBase
{
    protected override void InitStage()
    {
        base.InitStage();
        var stats = RaceStats.Instance;
        if (stats && Race.IsRace() && !Race.IsTestRace() && !Race.IgnoreStats() && !Settings.SplitScreen)
        {
            stats.SaveStatsToProfile();
            Fame.instance.UpdateFame(stats.GetDriversStats(), Settings.Instance.levelData);
        }
        if (Race.Instance)
            Race.Instance.OnRaceFinish();
    }
}
