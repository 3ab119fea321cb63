/*
 * A ScriptableObject asset holding reward weights and per-class reward rates. When loaded, it
 * fills in defaults and brings the class list into line with the car class enum. Reward code reads
 * the weights through GetRewardWeight and picks a class entry from ClassRewardsData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaceRewardsData : ScriptableObject
{
    [SerializeField]
    private List<RaceRewardsWeight> _rewardWeights;

    [SerializeField]
    private List<CarClassRewardsData> _classRewardsData;

    public List<RaceRewardsWeight> RewardWeights
    {
        get
        {
            return _rewardWeights;
        }
    }

    public List<CarClassRewardsData> ClassRewardsData
    {
        get
        {
            return _classRewardsData;
        }
    }

    void OnEnable()
    {
        if(_classRewardsData == null)
        {
            _classRewardsData = new List<CarClassRewardsData>();
        }

        if (_rewardWeights == null)
        {
            // With no saved weights, the four launch and shift rewards default to weight 1.
            _rewardWeights = new List<RaceRewardsWeight>(4);
            _rewardWeights.Add(new RaceRewardsWeight(RaceReward.GoodLaunch, 1));
            _rewardWeights.Add(new RaceRewardsWeight(RaceReward.PerfectLaunch, 1));
            _rewardWeights.Add(new RaceRewardsWeight(RaceReward.GoodShift, 1));
            _rewardWeights.Add(new RaceRewardsWeight(RaceReward.PerfectShift, 1));
        }

        // init class rewards data
        List<InfoCarData.CarClass> classList = new List<InfoCarData.CarClass>();
        foreach (InfoCarData.CarClass value in Enum.GetValues(typeof(InfoCarData.CarClass)))
        {
            classList.Add(value);
        }

        // The loop walks backwards so RemoveAt does not shift the entries still to be visited.
        // Null entries, and entries whose class is no longer an enum value, are dropped.
        for (int i = _classRewardsData.Count-1; i > -1; --i)
        {
            if(_classRewardsData[i] == null)
            {
                _classRewardsData.RemoveAt(i);
                continue;
            }

            if (!classList.Exists(x => x == _classRewardsData[i].Class))
            {
                _classRewardsData.RemoveAt(i);
            }
        }
        // Every enum class missing from the list gets a new entry with zero rates. Entries that
        // repeat a class are all kept, and list lookups return the first match.
        foreach (InfoCarData.CarClass enumValue in classList)
        {
            if(!_classRewardsData.Exists(x => x.Class == enumValue))
            {
                CarClassRewardsData classData = new CarClassRewardsData();
                classData.Class = enumValue;
                _classRewardsData.Add(classData);
            }
        }
    }

    /// <summary>
    /// A reward with no configured weight, such as one outside the four defaults, counts as weight
    /// 1.
    /// </summary>
    public int GetRewardWeight(RaceReward reward)
    {
        int rewardWeight = 1;
        RaceRewardsWeight rewardData = _rewardWeights.Find(x => x.Reward == reward);
        if(rewardData != null)
        {
            rewardWeight = rewardData.Weight;
        }
        return rewardWeight;
    }
}

[Serializable]
public class RaceRewardsWeight
{
    [SerializeField]
    private RaceReward _reward;

    [SerializeField]
    private int _weight;

    public RaceRewardsWeight(RaceReward reward, int weight)
    {
        _reward = reward;
        _weight = weight;
    }

    public RaceReward Reward
    {
        get
        {
            return _reward;
        }
    }

    public int Weight
    {
        get
        {
            return _weight;
        }

        set
        {
            _weight = value;
        }
    }
}
