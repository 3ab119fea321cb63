/*
 * Collects a car's physical parameters at race start into a drive_learning.Car record. Each frame
 * it builds a drive_learning.LearnInfo that carries that record and an empty road-point list, then
 * queries the track at the car's position.
 */
using System.Collections.Generic;
using CarX;
using UnityEngine;

public class FeaturesSaver : CarController
{
    public int pointsToCapture = 20;
    public float distance = 2f;


    private int trackN;
    private drive_learning.Car carInfo = new drive_learning.Car();

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        CarDesc desc;
        car.carX.GetCarDesc(out desc);
        // Friction is taken from the front-left wheel only. The other values are scaled down: a
        // 1200 kg mass becomes 1.2 and a tyre width of 250 becomes 1.25.
        carInfo.Friction = car.carX.GetWheel(WheelIndex.FL).frictionMultiplier;
        carInfo.GearType = (short)car.carX.gearType;
        carInfo.Mass = (float)desc.weight.mass / 1000;
        carInfo.MassPercantage = (float)desc.weight.frontPercent;
        carInfo.RpmMaxTorque = (float)desc.engine.maxTorqueRPM / 1000;
        carInfo.Torque = (float)desc.engine.maxTorque / 1000;
        carInfo.TyreSize = (float)desc.frontTyre.width / 200;
    }


    void Update()
    {
        
        drive_learning.LearnInfo learnInfo = new drive_learning.LearnInfo();
        learnInfo.Car = carInfo;
        learnInfo.RoadPoints = new List<double>();
        Vector3 posOnTrack, direction;
        float signedDistance;
        track.GetTrackInfo(car.transform.position, trackN, out signedDistance, out posOnTrack, out direction);
        for (int i = 1; i <= pointsToCapture; i++)
        {
        }
    }
}
