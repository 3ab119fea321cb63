/*
 * Grades the player's launch and each upshift every frame, then raises the matching stage events.
 * Its own handlers, registered in Start, tally those events into a per-reward dictionary. On
 * RaceOver it turns the tallies into money using the weights and per-class rates from
 * RaceRewardsData. It applies the level rewards when the win conditions pass, and the extra money
 * when the player's stats count as a success, then saves the profile. The shift counters and the
 * tally dictionary are the state shared between the per-frame grading and the later money queries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using dependency;
using CarX;

/// <summary>
/// Per-class reward rates, stored in obscured floats and read or written through the float
/// properties by implicit conversion.
/// </summary>
[Serializable]
public class CarClassRewardsData
{
#pragma warning disable 0414

    [SerializeField]
    private InfoCarData.CarClass _class;
    [SerializeField]
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _skillReward;
    [SerializeField]
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _nearMiss;
    [SerializeField]
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _jump;

    [SerializeField]
    public float tmp_skillReward;
    [SerializeField]
    public float tmp_nearMiss;
    [SerializeField]
    public float tmp_jump;

#pragma warning restore 0414

    public InfoCarData.CarClass Class
    {
        get
        {
            return _class;
        }
        set
        {
            _class = value;
        }
    }

    public float SkillReward
    {
        get
        {
            return _skillReward;
        }
        set
        {
            _skillReward = value;
        }
    }

    public float NearMiss
    {
        get
        {
            return _nearMiss;
        }
        set
        {
            _nearMiss = value;
        }
    }

    public float Jump
    {
        get
        {
            return _jump;
        }
        set
        {
            _jump = value;
        }
    }
}

/// <summary>
/// Collects the player's skill events during a race and converts them into money at the end of it.
/// </summary>
public class RaceRewardsController : MonoBehaviour, IRaceRewardsController
{
    private Race _race;
    private CarDragRace _playerCar;

    [SerializeField]
    private RaceRewardsData _raceRewardsData;

    private RaceStats _raceStats;
    private WinConditionalController _winController;

    private int _lastGear;
    private CarClassRewardsData _classData;

    /// <summary>
    /// Maps each reward kind to a count, or to accumulated jump duration for Jump. A key only
    /// exists once its first event has arrived.
    /// </summary>
    private Dictionary<RaceReward, float> _raceRewardsValues = new Dictionary<RaceReward, float>();

    private int shifts;
    private int shiftsPerfect;
    private int shiftsGood;


    void ResolveDependencies()
    {
        _race = Race.Instance;
        _playerCar = CarDragRace.holder.Resolve("player");
        _raceStats = RaceStats.Instance;
    }

    void OnEnable()
    {
        // The controller is registered when enabled, so other code can resolve
        // IRaceRewardsController. It is unregistered in OnDestroy.
        DependencyInjectionExt.RegisterDependency<IRaceRewardsController>(this, string.Empty);
        ResolveDependencies();
        _winController = _race.GetComponent<WinConditionalController>();
    }

    void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency<IRaceRewardsController>(this, string.Empty);
    }

    void Start()
    {
        shifts = 0;
        shiftsPerfect = 0;
        shiftsGood = 0;

        ResolveDependencies();
        StagesManager.SetupProcessor(OnGoodLaunch, StageBase.StageEvent.GoodLaunch);
        StagesManager.SetupProcessor(OnPerfectLaunch, StageBase.StageEvent.PerfectLaunch);
        StagesManager.SetupProcessor(OnJump, StageBase.StageEvent.Jump);
        StagesManager.SetupProcessor(OnNearMiss, StageBase.StageEvent.NearMiss);
        StagesManager.SetupProcessor(OnGoodShift, StageBase.StageEvent.GoodShift);
        StagesManager.SetupProcessor(OnPerfectShift, StageBase.StageEvent.PerfectShift);
        StagesManager.SetupProcessor(OnRaceOver, StageBase.StageEvent.RaceOver);

        // Holds the rates entry whose class matches the player's car class. It stays null when no
        // entry matches.
        _classData = _raceRewardsData.ClassRewardsData.Find(x => x.Class == InfoCarData.instance.CarInfoByName(_playerCar.carName).carClass);
    }

    

    void Update()
    {
        if (_playerCar)
        {
            CARXCar carX = _playerCar.carX;
            // Grading fires while the car is starting, or on the frame where the gear exceeds the
            // previous frame's gear during a shift. Because _lastGear is refreshed every frame,
            // one upshift is graded on a single frame. Downshifts are never graded.
            if (!_playerCar.isFalseStart && (_playerCar.isStarting || (carX.isShifting && carX.gear > _lastGear)))
            {
                if(!carRpm)
                {
                    carRpm = _playerCar.rpmInterpolator;
                }

                // Reaching gear 1 is the launch, so its grade raises a launch event instead of a
                // shift event and is left out of the shift count.
                bool isFirst = (carX.gear == 1);
                switch (carRpm.UpdateAndGetShiftGrade())
                {
                    case Grade.PERFECT:
                        {
                            if (isFirst)
                            {
                                StagesManager.instance.OnEvent(StageBase.StageEvent.PerfectLaunch, _playerCar);
                            }
                            else
                            {
                                shiftsPerfect++;
                                StagesManager.instance.OnEvent(StageBase.StageEvent.PerfectShift, _playerCar);
                            }
                            break;
                        }
                    case Grade.GOOD:
                        {
                            if (isFirst)
                            {
                                StagesManager.instance.OnEvent(StageBase.StageEvent.GoodLaunch, _playerCar);
                            }
                            else
                            {
                                shiftsGood++;
                                StagesManager.instance.OnEvent(StageBase.StageEvent.GoodShift, _playerCar);
                            }
                            break;
                        }
                    case Grade.BAD:
                        {
                            // A bad grade raises RevShift for both launch and shift. No tally is
                            // kept for it here, though it still counts toward shifts below.
                            StagesManager.instance.OnEvent(StageBase.StageEvent.RevShift, _playerCar);
                            break;
                        }
                }

                if (!isFirst)
                {
                    shifts++;
                }

            }
            _lastGear = carX.gear;
        }
    }

    private CarRpmInterpolator carRpm;

    /// <summary>
    /// Each tally handler creates its key at zero on first use and then adds one.
    /// </summary>
    private bool OnGoodLaunch(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.GoodLaunch))
        {
            _raceRewardsValues.Add(RaceReward.GoodLaunch, 0);
        }
        _raceRewardsValues[RaceReward.GoodLaunch]++;
        return false;
    }

    private bool OnPerfectLaunch(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.PerfectLaunch))
        {
            _raceRewardsValues.Add(RaceReward.PerfectLaunch, 0);
        }
        _raceRewardsValues[RaceReward.PerfectLaunch]++;
        return false;
    }

    private bool OnJump(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.Jump))
        {
            _raceRewardsValues.Add(RaceReward.Jump, 0);
        }
        // Jumps add the car's jump duration rather than a count, so the Jump reward scales with
        // time spent airborne.
        _raceRewardsValues[RaceReward.Jump] += car.JumpDuration;
        return false;
    }

    private bool OnNearMiss(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.NearMiss))
        {
            _raceRewardsValues.Add(RaceReward.NearMiss, 0);
        }
        _raceRewardsValues[RaceReward.NearMiss]++;
        return false;
    }
    private bool OnGoodShift(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.GoodShift))
        {
            _raceRewardsValues.Add(RaceReward.GoodShift, 0);
        }
        _raceRewardsValues[RaceReward.GoodShift]++;
        return false;
    }
    private bool OnPerfectShift(CarDragRace car, StageBase.StageEvent e)
    {
        if (!_raceRewardsValues.ContainsKey(RaceReward.PerfectShift))
        {
            _raceRewardsValues.Add(RaceReward.PerfectShift, 0);
        }
        _raceRewardsValues[RaceReward.PerfectShift]++;
        return false;
    }

    private bool OnRaceOver(CarDragRace car, StageBase.StageEvent e)
    {
        SaveRewardsToProfile();
        return false;
    }

    private void SaveRewardsToProfile()
    {
        if (_winController.CheckWinConditionals())
        {
            Settings.Instance.levelData.ApplyRewards();
        }

        RaceStats.CarStats stats = _raceStats.GetCarStats("player");
        if (stats.success)
        {
            GetAdditionalMoneyReward().Apply(false);
        }
        Settings.Instance.SaveProfile();
    }

    private float GetPerfectReward()
    {
        // The money reference for a flawless race: one perfect launch plus a perfect shift for
        // every gear of the current gear. For example, weights of 1 and 1 in 5th gear give 6.
        return _raceRewardsData.GetRewardWeight(RaceReward.PerfectLaunch) + _playerCar.carX.gear*_raceRewardsData.GetRewardWeight(RaceReward.PerfectShift);
    }

    public float GetRaceRewardMoney()
    {
        // Level reward money only counts when the win conditions pass and the level defines at
        // least one reward.
        if (_winController.CheckWinConditionals() && Settings.Instance.levelData.rewards.Count>0)
        {
            return Reward.GetSumReward(Settings.Instance.levelData.rewards).money;
        }
        return 0;
    }

    public float GetRewardValue(RaceReward reward)
    {
        float value = 0;
        _raceRewardsValues.TryGetValue(reward, out value);

        // The shift count is forced to at least 1 here, which avoids dividing by zero. This also
        // writes the value back into the field.
        if (shifts == 0)
        {
            shifts = 1;
        }

        if(reward == RaceReward.GoodShift)
        {
            Debug.Log("Shifts: " + shifts);
            Debug.Log("Shifts Good: " + shiftsGood + " (value = " + value + ")");
            // Shift tallies are scaled to a whole-gearbox figure. For example, 3 good shifts out
            // of 4 in a 6-gear car give 3 / 4 * 6 = 4.5.
            value = value / shifts * _playerCar.carX.numGears;
        }

        if (reward == RaceReward.PerfectShift)
        {
            Debug.Log("Shifts: " + shifts);
            Debug.Log("Shifts Perfect: " + shiftsPerfect + " (value = " + value + ")");
            value = value / shifts * _playerCar.carX.numGears;
        }

        return value;
    }

    public float GetRewardMoney(RaceReward reward)
    {
        if(_classData == null)
        {
            // little hack for editor
            _classData = _raceRewardsData.ClassRewardsData.Find(x => x.Class == InfoCarData.instance.CarInfoByName(_playerCar.carName).carClass);
        }

        if(reward == RaceReward.NearMiss)
        {
            // Near misses and jumps are paid at the class's per-unit rate, e.g. 2.5 seconds of
            // jumps times the Jump rate.
            return GetRewardValue(reward) * _classData.NearMiss;
        }

        if (reward == RaceReward.Jump)
        {
            return GetRewardValue(reward) * _classData.Jump;
        }

        float value = GetRewardValue(reward);
        int weight = _raceRewardsData.GetRewardWeight(reward);
        float perfectReward = GetPerfectReward();

        // Skill rewards are a share of the class skill pool. For example, 1 perfect launch with
        // weight 1, a SkillReward of 600 and a perfect reference of 6 gives 1 * 1 * 600 / 6 = 100.
        return value * weight * _classData.SkillReward / perfectReward;
    }

    public Reward GetAdditionalMoneyReward()
    {
        Reward reward = new Reward(Reward.Type.Money);

        // Without class data, all six categories are skipped and only an error is logged, so the
        // reward keeps its initial money.
        if (_classData != null)
        {
            reward.money += GetRewardMoney(RaceReward.PerfectLaunch);
            reward.money += GetRewardMoney(RaceReward.GoodLaunch);
            reward.money += GetRewardMoney(RaceReward.NearMiss);
            reward.money += GetRewardMoney(RaceReward.Jump);
            reward.money += GetRewardMoney(RaceReward.PerfectShift);
            reward.money += GetRewardMoney(RaceReward.GoodShift);
        } else
        {
            Debug.LogError("Unable to find CarClassRewardsData");
        }

        if(Settings.Instance.IsDoubleDrop())
        {
            // A double-drop setting doubles the whole extra reward after the six categories are
            // summed.
            reward.money = (float)reward.money * 2f;
        }

        return reward;
    }

    public float GetTotalRewardMoney()
    {
        return GetRaceRewardMoney() + GetAdditionalMoneyReward().money;
    }
}
