/*
 * A chapter: an ordered list of levels with unlock rules. Progress comes from the profile's Stats
 * dictionary, keyed by level name: a key means the level was played, and IsWon means it is
 * complete. A chapter opens through the cheat flag, when its first level has been played, or when
 * every prerequisite level is won and every run-once prerequisite has been played. Inside an open
 * chapter, levels unlock in order, each after its predecessor is won, unless listed in
 * defaultOpened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelsSequence : MonoBehaviour
{
    public string chapterName;

    [TextArea]
    public string description;

    public bool hidden = false;

    public enum RaceEventMode
    {
        Story = 0,
        Division,
        StreetRaces,
        ProStreet,
        Underground,
        DailyRaces,
        StoryBoss,
        OnlineLadder,
        RuntimeLast,
        SplitScreen,
        ATV = 10,
        Last    = 255
    };

    public bool enableLastLevel = false;

    public List<LevelData> levelsSequence = new List<LevelData>();
    public List<LevelData> defaultOpened = new List<LevelData>();
    public List<LevelsSequence> previousSequences = new List<LevelsSequence>();
    public List<LevelData> previousLevels = new List<LevelData>();
    public List<LevelData> previousLevelsOnceRun = new List<LevelData>();


    /// <summary>
    /// Defaults to Last. LevelData.IsRestartable reads this to block restarts in online ladder and
    /// daily races.
    /// </summary>
    public RaceEventMode mode = RaceEventMode.Last;
    public int chapter = -1;

    public GameEvents.Event onComplete = GameEvents.Event.Last;
    public List<RaceEventMode> reportProgressOnComplete = new List<RaceEventMode>();

    public static bool LevelIsComplete(string name)
    {
        Dictionary<string, NetworkModel.LevelStats> stat = Settings.Instance.profile.Stats;
        if (stat.ContainsKey(name) && stat[name].IsWon)
            return true;
        return false;
    }

    public static bool LevelIsComplete(NetworkModel.Profile profile, string name)
    {
        Dictionary<string, NetworkModel.LevelStats> stat = profile.Stats;
        if (stat.ContainsKey(name) && stat[name].IsWon)
            return true;
        return false;
    }

    public static bool LevelIsPlayed(string name)
    {
        return Settings.Instance.profile.Stats.ContainsKey(name);
    }

    /// <summary>
    /// Difficulty Nothing matches every level. Walks the matching levels in order, keeps the last
    /// available one, and stops at the first unavailable one. Availability uses positions in the
    /// full levelsSequence, not the filtered list.
    /// </summary>
    public LevelData LastAvailableLevel(LevelData.Difficulty difficulty = LevelData.Difficulty.Nothing)
    {
        LevelData result = null;
        List<LevelData> levels = new List<LevelData>();

        foreach(LevelData lvl in levelsSequence)
        {
            if (lvl.difficulty == difficulty || difficulty == LevelData.Difficulty.Nothing)
                levels.Add(lvl);
        }

        for (int i = 0; i < levels.Count; ++i)
        {
            string levelName = levels[i].name;
            if (LevelIsAvailable(levelName))
            {
                bool last = (i == (levels.Count - 1));
                // If the final matching level is available and already won, the result is null
                // unless enableLastLevel is set. For example, with levels A, B and C all won, the
                // result is null.
                if ((last) && (LevelIsComplete(levelName)) && !enableLastLevel)
                {
                    result = null; //no levels can be found
                }
                else
                {
                    result = levels[i];
                }
            }              
            else
                break;
        }
        return result;
    }

    /// <summary>
    /// Static and shared by every sequence. LevelIsAvailable sets it just before each search, and
    /// NamePredicate compares against it.
    /// </summary>
    static string lookupName = null;

    bool NamePredicate(LevelData data)
    {
        return data.name == lookupName;
    }

    public bool LevelIsAvailable(string name)
    {
        if (!ChapterIsAvailable()) return false;
        lookupName = name;
        // Find returns a LevelData. Unity's bool conversion treats null, meaning not found, as
        // false.
        if (defaultOpened.Find(NamePredicate))
            return true;

        int pos = levelsSequence.FindIndex(NamePredicate);
        if (pos < 0) return false;

        // first level is available
        if (pos == 0) return true;

        if(LevelIsComplete(levelsSequence[pos - 1].name))
        {
            return true;
        }
        return false;
    }

    public bool ChapterIsAvailable(bool ignoreHidden = false)
    {
        if (CheatMenu.unlockAll)
            return true;
        if (hidden && !ignoreHidden)
            return false;
        // Once the first level has been played, the chapter stays open whatever the prerequisites.
        if (levelsSequence.Count > 0 && LevelIsPlayed(levelsSequence[0].name))
        {
            return true;
        }
        int count = previousSequences.Count;
        for (int t = 0; t < count; ++t)
        {
            LevelsSequence seq = previousSequences[t];

            List<LevelData> levels = seq.levelsSequence;
            for (int i = 0, c = levels.Count; i < c; ++i)
            {
                // Levels from previous sequences and previousLevels are merged into a static
                // HashSet, so duplicates are checked once. The set is cleared before any return
                // below.
                _levelsForCheck.Add(levels[i]);
            }
        }

        count = previousLevels.Count;

        for (int i = 0; i < count; ++i)
        {
            LevelData l = previousLevels[i];
            if (!_levelsForCheck.Contains(l))
                _levelsForCheck.Add(l);
        }


        bool insufficientData = false;
        foreach (LevelData l in _levelsForCheck)
        {
            if (!LevelIsComplete(l.name))
            {
                insufficientData = true;
                break;
            }
        }
        _levelsForCheck.Clear();

        // Every merged prerequisite must be won. Empty prerequisite lists pass.
        if (insufficientData)
            return false;
        count = previousLevelsOnceRun.Count;
        for (int i = 0; i < count; ++i)
        {
            LevelData l = previousLevelsOnceRun[i];
            if (!LevelIsPlayed(l.name))
                return false;
        }

        return true;
    }

    public List<LevelData> GetCompletedLevels()
    {
        var list = new List<LevelData>();        

        int count = levelsSequence.Count;
        for (int i = 0; i < count; ++i)
        {
            LevelData l = levelsSequence[i];

            if (LevelIsComplete(l.name))
                list.Add(l);
        }
        return list;
    }
    
    public bool ChapterIsCompleted()
    {
        foreach (LevelData l in levelsSequence)
        {
            if (!LevelIsComplete(l.name))
                return false;
        }
        return true;
    }

    static HashSet<LevelData> _levelsForCheck = new HashSet<LevelData>();
   
    /// <summary>
    /// Returns the earliest non-zero LastDate among this chapter's levels, read as DateTime ticks,
    /// or null if none is set. Comparing with Mathf.Epsilon acts as a test for a positive value.
    /// </summary>
    public DateTime? GetLevelFirstDate()
    {
        Dictionary<string, NetworkModel.LevelStats> stat = Settings.Instance.profile.Stats;
        long r = 0;
        foreach (LevelData lev in levelsSequence)
        {
            if (stat.ContainsKey(lev.name))
            {
                long l = stat[lev.name].LastDate;
                if (l > Mathf.Epsilon && (r < Mathf.Epsilon || l < r))
                    r = l;
            }               
        }
        if (r > Mathf.Epsilon)
        {
            return (DateTime?)new DateTime(r);
        }
        return null;
    }
}
