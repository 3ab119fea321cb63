using System;
using UnityEngine;

/// <summary>
/// Flies a camera once along a smooth path through the given points, turning from one point's
/// rotation to the next, then reports the end.
/// </summary>
public class CutSceneCameraFlyover : MonoBehaviour
{
    public Transform[] points = new Transform[0];
    public float duration = 3f;

    private Transform _controlled;
    private Action _onFinish;
    private float _timer;
    private bool _running;
    private bool _finished;

    public bool isFinished()
    {
        return _finished;
    }

    /// <summary>
    /// Starts at the first point; with fewer than two points the fly-over ends at once.
    /// </summary>
    public void StartCutScene(Transform controlled, Action onFinish)
    {
        _controlled = controlled;
        _onFinish = onFinish;
        _timer = 0f;
        _finished = false;
        _running = true;
        enabled = true;
        Apply(0f);
        if (points.Length < 2 || duration <= 0f)
            Finish();
    }

    private void Update()
    {
        if (!_running)
            return;
        _timer += Time.deltaTime;
        float t = Mathf.Clamp01(_timer / duration);
        Apply(t);
        if (t >= 1f)
            Finish();
    }

    private void Apply(float t)
    {
        if (_controlled == null || points.Length == 0)
            return;
        int segments = points.Length - 1;
        if (segments == 0)
        {
            _controlled.position = points[0].position;
            _controlled.rotation = points[0].rotation;
            return;
        }
        float f = t * segments;
        int i = Mathf.Min((int)f, segments - 1);
        float local = f - i;
        Vector3 p0 = points[Mathf.Max(i - 1, 0)].position;
        Vector3 p3 = points[Mathf.Min(i + 2, segments)].position;
        _controlled.position = CatmullRom(p0, points[i].position, points[i + 1].position, p3, local);
        _controlled.rotation = Quaternion.Slerp(points[i].rotation, points[i + 1].rotation, local);
    }

    private void Finish()
    {
        _running = false;
        _finished = true;
        var callback = _onFinish;
        _onFinish = null;
        if (callback != null)
            callback();
    }

    /// <summary>Uniform Catmull-Rom segment: passes through p1 at t 0 and p2 at t 1.</summary>
    public static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
