/*
 * Holds a tournament's tuning data as serialized fields and turns some of it into prices and a
 * random draw of card rewards. GetRandomCardRewards builds a pool from cardRewardSpecial and the
 * weighted cardRewards, shuffles the pool's indices and returns the first count entries.
 * Categories supplies shuffled upgrade categories for that pool. GetTournamentPrice scales the
 * current car's rating by costCoef, and GetBoosterPrice looks up boosterPrices by booster type;
 * the nested serializable classes are the row types of the lists edited in the Inspector.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class TournamentData : MonoBehaviour
{
    [SerializeField] public List<BoosterPrice> boosterPrices = new List<BoosterPrice>();
    /// <summary>
    /// Keeps values saved under the old field name loading into this field after the rename.
    /// </summary>
    [FormerlySerializedAs("tutorialLevel")] 
    [SerializeField] public LevelData tournamentLevel;

    [SerializeField] public List<RoundReward> roundRewards = new List<RoundReward>();
    /// <summary>
    /// Fixed upgrade cards that GetRandomCardRewards puts into the pool on every call, ahead of the
    /// weighted ones.
    /// </summary>
    [SerializeField] public TournamentData.UpgradeSpecialCaseRewrads cardRewardSpecial;

    [SerializeField] public List<CardReward> cardRewards = new List<CardReward>();
    /// <summary>
    /// Each OpponentTime row is (maxTime, minTime); these default lists, raceOpponentProbability
    /// and rewardCoef_New each hold six entries.
    /// </summary>
    [SerializeField] public List<OpponentTime> opponentTimes = new List<OpponentTime>()
    {
        new OpponentTime(0.2f, 0.05f),
        new OpponentTime(0.1f, 0.03f),
        new OpponentTime(0.05f, 0f),
        new OpponentTime(0.025f, 0f),
        new OpponentTime(0.015f, 0f),
        new OpponentTime(0.005f, 0f),
    };

    [SerializeField] public List<OpponentTime> opponentBoostersTimeFactors = new List<OpponentTime>()
    {
        new OpponentTime(0.0f, 0.00f),
        new OpponentTime(0.0f, 0f),
        new OpponentTime(0f, 0),
        new OpponentTime(0f, -0.25f),
        new OpponentTime(0f, -0.5f),
        new OpponentTime(0f, -1),
    };

    [SerializeField] public List<OpponentTime> opponentReactionTimes = new List<OpponentTime>()
    {
        new OpponentTime(0.2f, 0.1f),
        new OpponentTime(0.2f, 0.1f),
        new OpponentTime(0.2f, 0.1f),
        new OpponentTime(0.2f, 0.1f),
        new OpponentTime(0.2f, 0.1f),
        new OpponentTime(0.2f, 0.1f),
    };
    
    [SerializeField] public List<FakeBoosterInfo> fakeBoosters = new List<FakeBoosterInfo>()
    {
        new FakeBoosterInfo(),
        new FakeBoosterInfo(),
        new FakeBoosterInfo(),
        new FakeBoosterInfo(),
        new FakeBoosterInfo(),
        new FakeBoosterInfo()
    };

    [SerializeField] public float[] raceOpponentProbability = {0.05f, 0.1f, 0.2f, 0.3f, 0.4f, 0.6f};
    [SerializeField] public float costCoef = 1f;
    [SerializeField] public List<float> rewardCoef_New = new List<float>() {0.6f, 1.6f, 3.6f, 5.4f, 8.2f, 12f};
   
    /// <summary>
    /// Returns all seven upgrade categories in shuffled order; GetRandomCardRewards takes from the
    /// end of this list and asks for a new one when it runs out.
    /// </summary>
    private List<UpgradeData2.UpgradeCategory> Categories()
    {
        var categories = new List<UpgradeData2.UpgradeCategory>()
        {
            UpgradeData2.UpgradeCategory.Engine,
            UpgradeData2.UpgradeCategory.Induction,
            UpgradeData2.UpgradeCategory.Intake,
            UpgradeData2.UpgradeCategory.Drivetrain,
            UpgradeData2.UpgradeCategory.Tires,
            UpgradeData2.UpgradeCategory.Weight,
            UpgradeData2.UpgradeCategory.Nitro
        };
        return categories.Shuffle();
    }

    /// <summary>
    /// Builds a pool of reward entries and returns count of them taken from distinct random pool
    /// slots. count must not exceed the pool size, which is the special cards plus the sum of all
    /// weights, or the index lookup below throws; zero returns an empty list. Weighted entries fill
    /// separate slots, so one reward kind can come back more than once.
    /// </summary>
    public List<Reward> GetRandomCardRewards(int count)
    {
        List<Reward> randomized = new List<Reward>();
        // Special cards are paired by index, so categories or grades beyond the shorter list are
        // dropped; e.g. 3 categories and 2 grades give 2 cards.
        var n = Mathf.Min(cardRewardSpecial.category.Count, cardRewardSpecial.grade.Count);
        var rewards = cardRewardSpecial.category.Shuffle();
        var grades = cardRewardSpecial.grade;
        var priorities = cardRewardSpecial.priority;
        // Pads the serialized priority list itself with zeros up to the grade count, so
        // priorities[i] exists for each special card built below.
        while (priorities.Count < grades.Count)
        {
            priorities.Add(0);
        }

        for (int i = 0; i < n; i++)
        {
            var reward = new Reward(Reward.Type.UpgradeCard);
            reward.carClass = cardRewardSpecial.carClass;
            reward.upgradeCategory = rewards[i];
            reward.upgradeGrade = grades[i];
            reward.priority = priorities[i];
            randomized.Add(reward);
        }

        var categories = Categories();
        foreach (var card in cardRewards)
        {
            // weight copies of each entry go into the pool; a weight of 0 or less adds none.
            for (var i = 0; i < card.weight; i++)
            {
                if (card.reward.type == Reward.Type.UpgradeCardRandom)
                {
                    var reward = new Reward(Reward.Type.UpgradeCardRandom);
                    reward.carClass = card.reward.carClass;
                    reward.priority = card.priority;
                    // Adds the value of randomUpgradeCard for a reward that carries only the car
                    // class and priority.
                    randomized.Add(reward.randomUpgradeCard);
                }
                else if (card.reward.type == Reward.Type.UpgradeCardRandomCategory)
                {
                    var reward =
                        new Reward(Reward.Type.UpgradeCard);
                    // Categories are drawn without repeats until all seven are used, then a fresh
                    // shuffle starts; e.g. a weight of 9 yields seven different categories
                    // followed by two from the new order.
                    if (categories.Count == 0)
                    {
                        categories = Categories();
                    }

                    reward.carClass = card.reward.carClass;
                    reward.upgradeCategory = categories[categories.Count - 1];
                    reward.upgradeGrade = card.reward.upgradeGrade;
                    categories.RemoveAt(categories.Count - 1);
                    reward.priority = card.priority;
                    randomized.Add(reward);
                }
                else
                {
                    // The configured reward object itself is added weight times with its priority
                    // overwritten, so every copy in the pool is the same instance.
                    card.reward.priority = card.priority;
                    randomized.Add(card.reward);
                }
            }
        }

        // Shuffling indices rather than rewards lets the first count indices pick distinct pool
        // slots.
        List<int> list = new List<int>();
        for (int i = 0; i < randomized.Count; i++)
        {
            list.Add(i);
        }

        list = list.Shuffle();
        List<Reward> ans = new List<Reward>();
        for (int i = 0; i < count; i++)
        {
            ans.Add(randomized[list[i]]);
        }

        return ans;
    }

    [System.Serializable]
    public class RoundReward
    {
        [SerializeField] public List<Reward> rewards = new List<Reward>();
    }

    [System.Serializable]
    public class CardReward
    {
        [SerializeField] public Reward reward;
        [SerializeField] public int priority;
        [SerializeField] public int weight = 1;
    }

    [System.Serializable]
    public class OpponentTime
    {
        [SerializeField] public float maxTime, minTime;

        public OpponentTime(float t1, float t2)
        {
            maxTime = t1;
            minTime = t2;
        }
    }

    [System.Serializable]
    public class BoosterPrice
    {
        [SerializeField] public BoosterData.Type type;
        [SerializeField] public Money price = new Money();
    }

    public Money GetTournamentPrice()
    {
        // The scaled rating is truncated toward zero, and the second amount is zero; e.g. rating
        // 250 and costCoef 1.5 give 375.
        return new Money((int)((Settings.Instance.currentCar.Rating * costCoef)), 0);
    }

    public Money GetBoosterPrice(BoosterData.Type type)
    {
        var booster = boosterPrices.Find((a) => { return a.type == type; });
        // Returns the first matching row's stored Money instance, not a copy, or null when no row
        // has this type.
        return booster == null ? null : booster.price;
    }

    public int winsToPass = 3;
    public int racesCountToWin = 4;

    [System.Serializable]
    public class UpgradeSpecialCaseRewrads
    {
        [SerializeField] public List<UpgradeData2.UpgradeCategory> category;
        [SerializeField] public List<UpgradeData2.UpgradeGrade> grade;
        [SerializeField] public List<int> priority;
        [SerializeField] public InfoCarData.CarClass carClass;
    }

    [FormerlySerializedAs("froseFalsetart")] public int freeFalseStart;
    [FormerlySerializedAs("freeRestert")] public int freeRestart;
    [FormerlySerializedAs("lateProgress")] public int fakeProgress;

    public float nextTournamentDelay = 15;
    public float timeOffsetOnLaunchTutor;
    

    [System.Serializable]
    public class FakeBoosterInfo
    {
        public float minQuota = 0.2f;
        public float probability = 0.5f;
    }
}
