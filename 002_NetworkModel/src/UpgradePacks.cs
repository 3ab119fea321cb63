/*
 * Defines upgrade packs and how their rewards are rolled. GetRewards draws one uniform value for
 * each PackList and picks a weighted reward from it. It then gives random-category upgrade cards
 * categories drawn from shuffled category lists. UpgradePacks maps a car class to its list of
 * packs. UpgradeSlot groups the widget references for one slot view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[Serializable]
public class UpgradeSlot
{
    public Animator animator;
    public UIWidget root;
    public UILabel title;
    public UISprite icon;
    public UISprite gradeIcon;
    public UISprite bkg;
    public UIButton delete;
    public UISprite mainbkg;

    public void SetActive(bool state)
    {
        // The double negation applies Unity's bool conversion to UnityEngine.Object, which is
        // false for destroyed objects as well as for null.
        if (!!root) {
            root.gameObject.SetActive(state);
        }
    }
}

public class UpgradePack : MonoBehaviour
{
    [Serializable]
    public class PossibleReward
    {
        public Reward reward = new Reward();
        /// <summary>
        /// This weight is subtracted from a single roll in [0, 1]; if a list's weights sum to less
        /// than the roll, that list adds nothing.
        /// </summary>
        public float possibility = 1.0f;
        public int count = 1;
    }

    [Serializable]
    public class PackList
    {
        public List<PossibleReward> possibleRewards = new List<PossibleReward>();
    }

    public string title;
    public InfoCarData.CarClass carClass;
    public Money.Type priceType;
    public Money price;
	public List<PackList> packList = new List<PackList>();
	public List<int> numCardOfDifferentCategories = new List<int>();

    public List<Reward> GetRewards()
    {
        var rewardsList = new List<Reward>();
        foreach (var item in packList) {
            Reward reward;
            // Example: with a roll of 0.7 and weights 0.5 then 0.3, the roll goes to 0.2 and then
            // to -0.1, so the second reward is chosen.
            var p = UnityEngine.Random.value;
            for (int i = 0; i < item.possibleRewards.Count; ++i) {
                p -= item.possibleRewards[i].possibility;
                if (p <= 0.0f) {
                    reward = item.possibleRewards[i].reward;
                    for (int j = 0; j < item.possibleRewards[i].count; ++j) {
                        // Adds count entries, each produced by Copy from the chosen template
                        // reward.
                        rewardsList.Add(reward.Copy());
                    }
                    break;
                }
            }
        }

        //save data for different rewards with UpgradeCardRandomCategory
        var categoryRndRewards = new List<UpgradeData2.UpgradeCategory>();

        // Each entry draws count categories from one shuffle, so categories never repeat within an
        // entry but may repeat across entries.
        foreach (var count in numCardOfDifferentCategories) {
            var categoryList = new List<UpgradeData2.UpgradeCategory>();
            for (var i = UpgradeData2.UpgradeCategory.Engine; i < UpgradeData2.UpgradeCategory.CarBody; ++i) {
                categoryList.Add(i);
            }
            categoryList = categoryList.Shuffle().ToList();
            for (var i = 0; i < count; ++i) {
                categoryRndRewards.Add(categoryList[i]);
            }
        }

		// determine category for reward with UpgradeCardRandomCategory
		foreach (var item in rewardsList) {
            // Random-category cards take the drawn categories in order; once the drawn categories
            // run out, the remaining cards keep their category unchanged.
            if (item.type == Reward.Type.UpgradeCardRandomCategory && categoryRndRewards.Count > 0) {
                item.upgradeCategory = categoryRndRewards[0];
                item.randomUpgradeCard.upgradeCategory = categoryRndRewards[0];
                categoryRndRewards.RemoveAt(0);
			}
		}

        return rewardsList;
    }
}

public class UpgradePacks : MonoBehaviour
{
    [Serializable]
    public class PackRef
    {
        public InfoCarData.CarClass carClass;
        public List<UpgradePack> packs;
    }

    public List<PackRef> packs = new List<PackRef>();

    public List<UpgradePack> GetPackByClass(InfoCarData.CarClass carClass)
    {
        // There must be a PackRef for the class: with none, Find returns null and reading packs
        // throws.
        return packs.Find(a => a.carClass == carClass).packs;
    }

}
