/*
 * Progress is owned car count over carNum, so 3 of 5 gives 0.6.
 */
using UnityEngine;

public class AchievCarNum : Achiev
{
    public int carNum;

    public override float Progress()
    {
        return Settings.Instance.profile.Cars.Count / (float)carNum;
    }
}
