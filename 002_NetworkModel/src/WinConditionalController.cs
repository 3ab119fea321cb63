using System.Collections.Generic;
using dependency;
using UnityEngine;

/// <summary>A level's win condition as set on its LevelData: the kind and its argument (seconds for Time).</summary>
[System.Serializable]
public class SettingWinConditional
{
    public WinConditionalController.Type type = WinConditionalController.Type.OpponentTime;
    public float arg;
}

/// <summary>
/// Lives on the race and tells whether the player won: the player must have finished cleanly and meet every win
/// condition of the level (beat every opponent that finished, or finish within the time). With no condition set,
/// beating the opponents is what counts.
/// </summary>
public class WinConditionalController : MonoBehaviour
{
    public enum Type
    {
        OpponentTime,
        Time,
    }

    void Awake()
    {
        this.RegisterDependency<WinConditionalController>();
    }

    void OnDestroy()
    {
        this.UnregisterDependency<WinConditionalController>();
    }

    public bool CheckWinConditionals()
    {
        var stats = RaceStats.Instance;
        var player = stats != null ? stats.GetCarStats("player") : null;
        if (player == null || !player.success)
            return false;
        var level = Settings.Instance.levelData;
        var conditions = level != null && level.winConditionals.Count > 0 ? level.winConditionals
            : new List<SettingWinConditional> { new SettingWinConditional() };
        foreach (var c in conditions)
        {
            if (c.type == Type.Time)
            {
                if (player.raceTime > c.arg)
                    return false;
            }
            else
            {
                foreach (var name in stats.GetDriverNames())
                {
                    var other = stats.GetCarStats(name);
                    if (other != null && other != player && other.success && other.raceTime <= player.raceTime)
                        return false;
                }
            }
        }
        return true;
    }
}
