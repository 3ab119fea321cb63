using NetworkModel;

/// <summary>
/// The day's three daily races: stage is the race being run (the first one not yet played) and
/// stagesWin the races won before it, which sets the opponents' friction and the restart price.
/// </summary>
public static class DailyRaceController
{
    public static int stage { get; private set; }
    public static int stagesWin { get; private set; }

    /// <summary>
    /// Picks the stage before a daily race loads and marks it played (daily races can't be
    /// restarted).
    /// </summary>
    public static void PrepareDaily()
    {
        var daily = Settings.Instance.profile.ProgressEvents.DailyRace;
        int wins = 0;
        int current = daily.Elements.Count - 1;
        for (int i = 0; i < daily.Elements.Count; i++)
        {
            if (!daily.Elements[i].Played)
            {
                current = i;
                break;
            }
            if (daily.Elements[i].Result)
                wins++;
        }
        stage = current < 0 ? 0 : current;
        stagesWin = System.Math.Min(wins, 2);
        if (current >= 0)
            daily.Elements[current].Played = true;
        Settings.Instance.SaveProfile();
    }
}
