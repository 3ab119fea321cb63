using UnityEngine;

/// <summary>
/// Leaves this wheel's tire marks through SkidmarksManager: while the wheel spins faster or slower
/// than the car moves (wheel to car speed ratio above 1.1, full at 1.6), its ground contact point is
/// added to the wheel's strip; a pause in slipping starts a new strip.
/// </summary>
public class SkidmarksWheelController : MonoBehaviour
{
    private const float MsToKmh = 3.6f;
    private const float AlphaFilterTime = 0.2f;
    private const float MinStep = 0.5f;

    public float width = 0.25f;

    private CarX.WheelAccessor _wheel;
    private int _wheelId = -1;
    private float _alpha;
    private bool _restart = true;
    private Vector3 _lastPoint;

    private void Start()
    {
        _wheel = GetComponent<CarX.WheelAccessor>();
        _wheelId = SkidmarksManager.Instance.RegisterWheel();
    }

    private void LateUpdate()
    {
        if (_wheel == null || _wheel.car == null || _wheel.wheel == null || _wheel.car.speedKMH <= 0.001f)
            return;

        float wheelKmh = MsToKmh * _wheel.wheel.w * _wheel.wheel.radius;
        float carKmh = _wheel.car.speedKMH;
        float ratio = Mathf.Max(wheelKmh, carKmh) / Mathf.Max(0.0001f, Mathf.Min(wheelKmh, carKmh));
        float target = Mathf.Clamp01((ratio - 1.1f) * 2f);
        _alpha += (target - _alpha) * Time.deltaTime / AlphaFilterTime;

        if (_alpha <= 1f / 255f)
        {
            _restart = true;
            return;
        }

        float radius = _wheel.wheel.radius;
        RaycastHit hit;
        if (!Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, radius * 2f + 0.5f))
        {
            _restart = true;
            return;
        }
        if (!_restart && (hit.point - _lastPoint).sqrMagnitude < MinStep * MinStep)
            return;
        SkidmarksManager.Instance.Add(_wheelId, hit.point, hit.normal, _alpha, width, _restart);
        _lastPoint = hit.point;
        _restart = false;
    }
}
