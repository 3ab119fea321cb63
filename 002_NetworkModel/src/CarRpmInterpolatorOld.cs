/*
 * Eases the displayed RPM toward the CarX engine RPM at a rate that grows by 0.2 each physics step
 * and resets to _speed during shifts. TahometerRPM shows the eased value only below RedLineRpm,
 * otherwise the real RPM.
 */
using UnityEngine;

public class CarRpmInterpolatorOld : PhysicsHandler
{
    private CarX.Car _car;
    private float _currentSpeed;

    public float RPM { get; private set; }
    public float RedLineRpm { get; set; }
    public float TahometerRPM
    {
        get
        {
            float rpm = _car.rpm;
            return (rpm < RedLineRpm) ? RPM : rpm;
        }
    }
    [SerializeField]
    public float _speed = 10f;

    public override void Init()
    {
        _car = GetComponent<CarX.Car>();
        RPM = _car.engineIdleRPM;
        _currentSpeed = _speed;
    }
    public override void FixedUpdateImpl()
    {
        if (_car.isShifting)
        {
            _currentSpeed = _speed;
        }
        var t = _currentSpeed * Time.deltaTime;
        // Example: speed 10 and step 0.02 give t 0.2. Once t reaches 1, RPM snaps to the real
        // value.
        if (t < 1f)
        {
            RPM += (_car.rpm - RPM) * t;
            _currentSpeed += 0.2f;
        }
        else
        {
            RPM += _car.rpm - RPM;
        }
    }
}
