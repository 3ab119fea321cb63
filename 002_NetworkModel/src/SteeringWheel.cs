using UnityEngine;

/// <summary>The steering wheel in a car's cabin: it turns about its axis as far as the car steers (full lock = maxAngle degrees).</summary>
public class SteeringWheel : MonoBehaviour
{
    public float maxAngle = 450f;
    public Vector3 axis = Vector3.forward;

    CarDragRace car;
    Quaternion rest;

    void Start()
    {
        car = GetComponentInParent<CarDragRace>();
        rest = transform.localRotation;
    }

    void LateUpdate()
    {
        if (car && car.carX != null)
            transform.localRotation = rest * Quaternion.AngleAxis(-car.carX.GetSteer() * maxAngle, axis);
    }
}
