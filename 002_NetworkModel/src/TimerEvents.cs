/// <summary>The game's countdowns, each kept by TimerEventsContainer.</summary>
public enum TimerEvents
{
    DailyRace,
    BossRace,
    OnlineLadder,
    WorkshopProgress,
}
