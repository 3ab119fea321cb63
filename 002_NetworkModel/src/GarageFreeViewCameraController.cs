using UnityEngine;

/// <summary>
/// Garage orbit camera: circles pointOfInterest at a distance, with the polar (height) angle kept
/// between polarMin and polarMax. A drag turns it while input is enabled; FixOnPosition flies it to a
/// set placement and holds it there until Unfix.
/// </summary>
public class GarageFreeViewCameraController : MonoBehaviour
{
    public Transform pointOfInterest;
    public float distance = 6f;
    public float polar = 15f;
    public float azimuth = 200f;
    public float polarMin = 2f;
    public float polarMax = 60f;
    /// <summary>Degrees turned per pixel dragged.</summary>
    public float dragSpeed = 0.3f;
    /// <summary>How fast the camera catches up with the target angles, per second.</summary>
    public float damping = 6f;
    public float fixDuration = 1f;
    /// <summary>Turn speed in degrees per second given by StartEffect, fading out.</summary>
    public float effectSpeed = 90f;

    private float _curDistance, _curPolar, _curAzimuth;
    private float _initDistance, _initPolar, _initAzimuth;
    private bool _inputEnabled;
    private bool _fixed;
    private GarageCameraMover _mover;
    private GarageCameraMover.Placement _fixedPlacement;
    private float _spin;
    private Vector3 _lastPointer;
    private bool _dragging;

    public bool inputEnabled
    {
        get { return _inputEnabled; }
    }

    private void Awake()
    {
        SaveCurrentPositionToInitial();
        Rewind();
    }

    public void SetInputEnabled(bool value)
    {
        _inputEnabled = value;
        _dragging = false;
    }

    /// <summary>Gives the camera a turn that slows down by itself.</summary>
    public void StartEffect()
    {
        _spin = effectSpeed;
    }

    public void ResetToInitPos()
    {
        _spin = 0f;
        distance = _initDistance;
        polar = _initPolar;
        azimuth = _initAzimuth;
    }

    public void SaveCurrentPositionToInitial()
    {
        _initDistance = distance;
        _initPolar = polar;
        _initAzimuth = azimuth;
    }

    /// <summary>Jumps to the target placement at once, without the catch-up.</summary>
    public void Rewind()
    {
        _curDistance = distance;
        _curPolar = polar = Mathf.Clamp(polar, polarMin, polarMax);
        _curAzimuth = azimuth;
        Place(LookPoint(), _curDistance, _curPolar, _curAzimuth);
    }

    public void FixOnPosition(Vector3 position, float distance, float polar, float azimuth)
    {
        var from = new GarageCameraMover.Placement { poi = LookPoint(), distance = _curDistance, polar = _curPolar, azimuth = _curAzimuth };
        _fixedPlacement = new GarageCameraMover.Placement { poi = position, distance = distance, polar = polar, azimuth = azimuth };
        _mover = new GarageCameraMover(from, _fixedPlacement, fixDuration);
        _fixed = true;
        _spin = 0f;
    }

    /// <summary>Releases a fixed camera; it goes back to orbiting pointOfInterest from where it is.</summary>
    public void Unfix()
    {
        if (!_fixed)
            return;
        _fixed = false;
        _mover = null;
        distance = _curDistance = _fixedPlacement.distance;
        polar = _curPolar = Mathf.Clamp(_fixedPlacement.polar, polarMin, polarMax);
        azimuth = _curAzimuth = _fixedPlacement.azimuth;
    }

    private Vector3 LookPoint()
    {
        return pointOfInterest ? pointOfInterest.position : Vector3.zero;
    }

    private void LateUpdate()
    {
        float dt = Time.deltaTime;
        if (_fixed)
        {
            var p = _mover.Update(dt);
            _curDistance = p.distance;
            _curPolar = p.polar;
            _curAzimuth = p.azimuth;
            Place(p.poi, p.distance, p.polar, p.azimuth);
            return;
        }

        if (_inputEnabled)
            ReadDrag();
        if (Mathf.Abs(_spin) > 0.01f)
        {
            azimuth += _spin * dt;
            _spin = Mathf.Lerp(_spin, 0f, Mathf.Clamp01(dt));
        }
        polar = Mathf.Clamp(polar, polarMin, polarMax);

        float k = Mathf.Clamp01(damping * dt);
        _curDistance = Mathf.Lerp(_curDistance, distance, k);
        _curPolar = Mathf.Lerp(_curPolar, polar, k);
        _curAzimuth = GarageCameraMover.LerpAngle(_curAzimuth, azimuth, k);
        Place(LookPoint(), _curDistance, _curPolar, _curAzimuth);
    }

    private void ReadDrag()
    {
        bool down = Input.touchCount == 1 || Input.GetMouseButton(0);
        Vector3 pointer = Input.touchCount == 1 ? (Vector3)Input.touches[0].position : Input.mousePosition;
        if (down && _dragging)
        {
            Vector3 delta = pointer - _lastPointer;
            azimuth += delta.x * dragSpeed;
            polar -= delta.y * dragSpeed;
            _spin = 0f;
        }
        _dragging = down;
        _lastPointer = pointer;
    }

    private void Place(Vector3 poi, float dist, float pol, float az)
    {
        Vector3 dir = Quaternion.Euler(pol, az, 0f) * -Vector3.forward;
        transform.position = poi + dir * dist;
        transform.LookAt(poi);
    }
}
