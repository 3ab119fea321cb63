/*
 * Progress is the share of listed levels that the profile's stats mark as won; sequences is not
 * read here.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievCompleteLevels : Achiev
{
    public List<string> sequences = new List<string>();
    public List<string> levels = new List<string>();

    public override float Progress()
    {
        int wonLevels = 0;
        var Stats = Settings.Instance.profile.Stats;
        foreach (var level in levels)
        {
            // Levels with no stats entry count as not won.
            if (Stats.ContainsKey(level) && Stats[level].IsWon)
                wonLevels++;
        }
        return wonLevels / (float)levels.Count;
    }
}
