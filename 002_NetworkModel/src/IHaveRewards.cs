using System.Collections.Generic;

/// <summary>A map pin that hands out rewards for finishing its races: the map lists them, applies them and then marks them collected.</summary>
public interface IHaveRewards
{
    List<Reward> rewards { get; }
    void OnCollected();
}
