/// <summary>
/// What a lite race (RaceLite, AiDrag) needs from whoever asks for it, e.g. RaceSimulator working
/// out a car's times and rating: the car, distance, upgrades, boosters and driving settings, and
/// where the finished race's stats go.
/// </summary>
public interface IOpponentsView
{
    bool Fast { get; }
    Opponents.Car Car { get; }
    int Distance { get; }
    Opponents.Quota Quota { get; }
    UpgradeData2.UpgradeList UpgradeList { get; }
    BoosterData.BoostersContainer BoostersList { get; }
    bool IsPlayer { get; }

    float GearSwitchCoeff();
    float StartZone();
    bool UseTC();
    int NitroGear();

    /// <summary>True when the view keeps the finished race's stats itself; otherwise the race caches them.</summary>
    bool ProcessRaceStats(Opponents.Stats stats);
    void OnRaceOver();
}
