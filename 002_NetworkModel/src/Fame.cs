/*
 * Tracks the player's career fame, which is stored in the profile, and derives a level from it on
 * a quadratic curve. Race results add fame from a table keyed by difficulty and finishing
 * position. When a call raises the level, it pushes a LevelUp event, applies the default level
 * reward and queues that reward for TakeAllRewards. One persistent instance is created from a
 * resource on first access.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class Fame : MonoBehaviour {
    [Serializable]
    public class FameData {
        public LevelData.RaceDifficulty difficulty;
        public int position;
        public ObscuredFloat fameValue;
    }

    public List<FameData> fameData = new List<FameData>();

    public List<Reward> defaultLevelReward = new List<Reward>();

    public float progressionFactor = 25;

    List<Reward> newLevelRewards = new List<Reward>();
    /// <summary>
    /// True while level-up rewards wait to be collected by TakeAllRewards.
    /// </summary>
    public bool newLevel
    {
        get { return newLevelRewards.Count > 0; }
    }

    public float fame
    {
        get
        {
            return (float)Settings.Instance.profile.CareerData.Fame;
        }
        // Assigning adds the value to the stored fame rather than replacing it.
        set
        {
            AddFame(value);
        }
    }

    public int level
    {
        get
        {
            return GetLevelByFame(fame);
        }
    }

    private static Fame _instance;

    public static Fame instance
    {
        get
        {
            // After the instance is destroyed, enable stays false and no new one is created.
            if (_instance == null && enable)
            {
                GameObject go = Instantiate(ResourcesLoader.Load("Fame"), Vector3.zero, Quaternion.identity) as GameObject;
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<Fame>();
            }
            return _instance;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            enable = false;
        }
    }

    public FameData GetFameData(int position, LevelData.RaceDifficulty difficulty)
    {
        var d = fameData.Find(a => a.difficulty == difficulty && a.position == position);
        return d;
    }

    public void UpdateFame(List<RaceStats.DriverStats> stats, LevelData levelData)
    {
        if (levelData == null)
        {
            return;
        }
        LevelData.RaceDifficulty d = levelData.GetRaceDifficulty();
        // Sorting fixes the finishing order, so the player's index is the zero-based position
        // looked up in fameData; a player without success gets nothing.
        stats.Sort();
        int i = stats.FindIndex(a => a.isPlayer && a.success);
        if (i < 0) return;
        var data = GetFameData(i, d);
        if (data != null)
        {
            AddFame(data.fameValue);
        }
    }
	
    public void AddFame(float value)
    {
        int lvl = level;
        Settings.Instance.profile.CareerData.Fame += value;
		
        // Rewards are queued and applied once per call, even when one call crosses several levels.
        if (level > lvl)
        {
			GameEvents.Push(GameEvents.Event.LevelUp, new [] {"Lvl", level.ToString ()}); 
			newLevelRewards.AddRange(defaultLevelReward);
            // Only the new level's rewards are applied; the pending list is what the level-up
            // screen shows.
            LevelData.ApplyRewards(defaultLevelReward);
        }
        Settings.Instance.SaveProfile();
    }

    private static bool enable = true;
    public int GetLevelByFame(float fameValue)
    {
        // Inverts GetFameByLevel, where level L starts at progressionFactor*L*(L-1). With factor
        // 25, fame 0 gives level 1, 50 gives 2 and 150 gives 3.
        float f = (-1 + Mathf.Sqrt(1 + 4 * fameValue / this.progressionFactor)) / 2;
        return Mathf.FloorToInt(f) + 1;
    }

    public float GetFameByLevel(int level)
    {
        return progressionFactor * level * (level - 1);
    }

    public float GetFameProgress()
    {
        int lvl = level;
        float fromFame = GetFameByLevel(lvl);
        float toFame = GetFameByLevel(lvl + 1);
        // Fraction of the way to the next level: factor 25 and fame 100 give level 2, spanning 50
        // to 150, so 0.5.
        float progress = (fame - fromFame) / (toFame - fromFame);
        return progress;
    }

    public List<Reward> TakeAllRewards()
    {
        List<Reward> rewards = new List<Reward>();
        // Hands out copies and empties the queue, which turns newLevel false.
        foreach (var reward in newLevelRewards) {
            rewards.Add(reward.Copy());
        }
        newLevelRewards.Clear();
        return rewards;
    }

}
