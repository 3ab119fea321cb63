/*
 * Grades an engine rpm against an optimal rpm by the ratio limit / rpm and coefficient thresholds.
 */
using UnityEngine;

public static class StatisticsUtils
{
    public const float PERFECT_START_COEF = 1.22f;
    public const float GOOD_START_COEF = 1.41f;
    public const float PERFECT_SHIFT_COEF = 1.05f;
    public const float GOOD_SHIFT_COEF = 1.11f;

    /// <summary>
    /// A ratio below 1 (rpm above the limit) fails. With a launch limit of 6000, rpm 5000 gives
    /// 1.2, which is PERFECT; 4500 gives 1.33, which is GOOD; and 4000 gives 1.5, which is BAD.
    /// </summary>
    static Grade CalcGrade(float rpm, float limit, float good, float perfect)
    {
        var res = limit / rpm;
        return res < 1.0f ? Grade.FAIL :
            res < perfect ? Grade.PERFECT :
            res < good ? Grade.GOOD : Grade.BAD;
    }

    public static Grade LaunchGrade(float rpm, float optimalLaunchRpm)
    {
        return CalcGrade(rpm, optimalLaunchRpm, GOOD_START_COEF, PERFECT_START_COEF);
    }

    public static Grade ShiftGrade(float rpm, int gear, float[] optimalShiftPoints)
    {
        // Gear 0 and any gear past the array give NA, so entry 0 of optimalShiftPoints is never
        // read.
        if (gear < 1 || gear >= optimalShiftPoints.Length)
        {
            return Grade.NA;
        }

        return CalcGrade(rpm, optimalShiftPoints[gear], GOOD_SHIFT_COEF, PERFECT_SHIFT_COEF);
    }
}
