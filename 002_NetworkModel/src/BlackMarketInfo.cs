using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a black-market crate hands out when its reward leaves the choice open: the car a blueprint
/// part is for, and the class and category of an upgrade part.
/// </summary>
public static class BlackMarketInfo
{
    /// <summary>
    /// A car (of the current car's class or below) still missing blueprint parts, drawn with weight by the
    /// parts it misses; platinum crates give parts of blueprint-only cars, iron crates of shop cars. Null when none is left.
    /// </summary>
    public static string GetCarForBlueprint(bool platinum)
    {
        var candidates = BlueprintCandidates(platinum);
        return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
    }

    public static bool AvailableBlueprint(bool platinum)
    {
        return BlueprintCandidates(platinum).Count > 0;
    }

    /// <summary>Parts come for the class of the car the player drives.</summary>
    public static InfoCarData.CarClass GetMostPossibleCarClassForUpgradePart()
    {
        var carClass = InfoCarData.CurrentCarClass();
        return carClass >= InfoCarData.CarClass.Chapter1 && carClass < InfoCarData.CarClass.Last ? carClass : InfoCarData.CarClass.Chapter1;
    }

    /// <summary>The category of which the player holds the fewest cards for that class (the first one on a tie).</summary>
    public static UpgradeData2.UpgradeCategory GetMostPossibleCategoryForCarClass(InfoCarData.CarClass carClass)
    {
        var cards = Settings.Instance.GetFreeUpgradeCardsByClass(carClass.ToString());
        var best = UpgradeData2.UpgradeCategory.Engine;
        int bestCount = int.MaxValue;
        for (var cat = UpgradeData2.UpgradeCategory.Engine; cat < UpgradeData2.UpgradeCategory.Last; ++cat)
        {
            int count = 0;
            Dictionary<UpgradeData2.UpgradeGrade, int> byGrade;
            if (cards.TryGetValue(cat, out byGrade))
                foreach (var n in byGrade.Values)
                    count += n;
            if (count < bestCount)
            {
                best = cat;
                bestCount = count;
            }
        }
        return best;
    }

    private static List<string> BlueprintCandidates(bool platinum)
    {
        var result = new List<string>();
        var maxClass = GetMostPossibleCarClassForUpgradePart();
        for (var c = InfoCarData.CarClass.Chapter1; c <= maxClass; ++c)
            result.AddRange(CarBlueprints.GenerateGotcha(c, platinum));
        return result;
    }
}
