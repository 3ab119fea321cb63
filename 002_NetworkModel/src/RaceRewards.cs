/// <summary>A bonus the player earns during a race, paid at its end.</summary>
public enum RaceReward
{
    PerfectShift,
    PerfectLaunch,
    GoodShift,
    GoodLaunch,
    Jump,
    NearMiss,
}

/// <summary>How well a launch or gear shift was timed (rpm against the optimal point).</summary>
public enum Grade
{
    NA,
    PERFECT,
    GOOD,
    BAD,
    FAIL,
}

/// <summary>Money the race's bonuses earned: per kind, the race's own reward, and all together.</summary>
public interface IRaceRewardsController
{
    float GetRewardMoney(RaceReward reward);
    float GetRaceRewardMoney();
    float GetTotalRewardMoney();
}
