/*
 * Reports 1 once any owned car's model maps to the configured class; otherwise 0, including when
 * there are no cars.
 */
using UnityEngine;
using NetworkModel;

public class AchievCar : Achiev
{
    public InfoCarData.CarClass carClass;

    public override float Progress()
    {
        foreach (Car car in Settings.Instance.profile.Cars)
        {
            if (InfoCarData.CarClassByName(car.Model) == carClass)
            {
                return 1.0f;
            }
        }
        return 0.0f;
    }
}
