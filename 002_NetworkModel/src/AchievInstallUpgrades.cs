/*
 * Measures how fully one car is fitted with upgrades at or above a grade. Each car's seven upgrade
 * categories are counted, and the highest total over all cars becomes the numerator.
 */
using System.Collections.Generic;
using UnityEngine;
using NetworkModel;

public class AchievInstallUpgrades : Achiev
{
    public UpgradeData2.UpgradeGrade grade;

    int Count(List<UpgradeCard> upgrades)
    {
        int count = 0;
        int index = 0;
        int upgradesCount = upgrades.Count;
        while (index < upgradesCount)
        {
            var upgradeCard = upgrades[index];
            // A card counts when its grade is at least the target grade and below 8.
            if ((int) grade <= upgradeCard.Grade && upgradeCard.Grade < 8)
                count++;
            index++;
        }
        return count;
    }

    public override float Progress()
    {
        int MaxCount = 0;
        foreach (Car car in Settings.Instance.profile.Cars)
        {
            int count = 0;
            count += Count(car.Upgrades.Engine);
            count += Count(car.Upgrades.Induction);
            count += Count(car.Upgrades.Intake);
            count += Count(car.Upgrades.Drivetrain);
            count += Count(car.Upgrades.Weight);
            count += Count(car.Upgrades.Tires);
            count += Count(car.Upgrades.Nitro);
            // Keeping the maximum means a single car must reach the target; totals are not summed
            // across cars.
            MaxCount = Mathf.Max(MaxCount, count);
        }
        // Float arithmetic over seven categories times the race upgrade limit.
        return (float) MaxCount / (7f * UpgradeData2.UpgradeList.maxRaceUpgrades);
    }
}
