/*
 * Holds the four wheel nodes of the assigned car at fixed local rotations, reapplying them every
 * frame, in the editor too. Setting car finds the wheels once by node name and applies the
 * rotations at once. Update expects all four wheels to have been found whenever a car is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WheelRotation : MonoBehaviour
{
    /// <summary>
    /// Local Euler angles forced on each wheel. Left wheels default to a 180° turn about Z, right
    /// wheels to none.
    /// </summary>
    public Vector3 rotationFrontLeft = new Vector3(0, 0, 180);
    public Vector3 rotationFrontRight = new Vector3(0, 0, 0);
    public Vector3 rotationRearLeft = new Vector3(0, 0, 180);
    public Vector3 rotationRearRight = new Vector3(0, 0, 0);

    GameObject FindWheel(GameObject car, CarWheels.Wheel wheel)
    {
        // Uses the node name from the CarWheels table, then falls back to the same name with a
        // locator_ prefix, and returns null if neither exists.
        string nodeName = CarWheels.wheelToNodeName[(int)wheel];
        GameObject resultWheel = car.GetFirstChildByName(nodeName, true);
        if (resultWheel == null)
        {
            resultWheel = car.GetFirstChildByName("locator_" + nodeName, true);
        }
        return resultWheel;
    }

    private GameObject _car, _wheelFrontLeft, _wheelFrontRight, _wheelRearLeft, _wheelRearRight;
    public GameObject car
    {
        get
        {
            return _car;
        }
        set
        {
            _car = value;
            _wheelFrontLeft = _car ? FindWheel(_car, CarWheels.Wheel.FrontLeft) : null;
            _wheelFrontRight = _car ? FindWheel(_car, CarWheels.Wheel.FrontRight) : null;
            _wheelRearLeft = _car ? FindWheel(_car, CarWheels.Wheel.RearLeft) : null;
            _wheelRearRight = _car ? FindWheel(_car, CarWheels.Wheel.RearRight) : null;
            Update();
        }
    }

    /// <summary>
    /// With a car set, every wheel must have been found. Rotations are reapplied each frame,
    /// overriding any other change.
    /// </summary>
    void Update()
    {
        if (car)
        {
            _wheelFrontLeft.transform.localRotation = Quaternion.Euler(rotationFrontLeft);
            _wheelFrontRight.transform.localRotation = Quaternion.Euler(rotationFrontRight);
            _wheelRearLeft.transform.localRotation = Quaternion.Euler(rotationRearLeft);
            _wheelRearRight.transform.localRotation = Quaternion.Euler(rotationRearRight);
        }
    } 
}
