/*
 * Base for achievements: on Awake each one registers with the AllAchievements component above it
 * and keys a running counter in the profile's achievement counters. Subclasses add to or read that
 * counter, and Progress reports 0 unless a subclass overrides it.
 */
using UnityEngine;
using NetworkModel;

public class Achiev : UnityEngine.MonoBehaviour
{
    public string id;
    string saveDataName;
    
    void Awake()
    {
        // Two achievements with the same object name and id share one counter.
        saveDataName = this.name + id;
        GetComponentInParent<AllAchievements>().AddAchiev(this);
    }

    protected void SaveData(double val)
    {
        var achievesData = Settings.Instance.profile.CareerData.AchievementData.Counters;
        if (achievesData.ContainsKey(saveDataName)) 
            achievesData[saveDataName] += val;
        else
            achievesData.Add(saveDataName, val);
    }

    protected double GetData()
    {
        var achievesData = Settings.Instance.profile.CareerData.AchievementData.Counters;
        return achievesData.ContainsKey(saveDataName) ? achievesData[saveDataName] : 0;
    }

    public virtual float Progress()
    {
        return 0;
    }
}
