/*
 * Orbits a camera around the start line over duration seconds, then calls a one-shot finish
 * callback. StartCutScene stores the cars, the camera and the callback, and places the camera at
 * once. Update then advances the timer and repositions the camera each frame until progress
 * reaches 1.
 */
using System;
using dependency;
using UnityEngine;

/// <summary>
/// The race intro: the camera circles the two cars on the start line, looking at the point between
/// them, then hands over to the race.
/// </summary>
public class CutSceneController : MonoBehaviour
{
    public float duration = 4f;
    public float startAngle = -60f;
    public float endAngle = 60f;
    public float radius = 8f;
    public float height = 2f;

    private CarDragRace _car1;
    private CarDragRace _car2;
    private Transform _camera;
    private Action _onFinish;
    private float _timer;
    private bool _running;

    private void Awake()
    {
        // Registered under an empty name for the component's lifetime, and unregistered in
        // OnDestroy.
        DependencyInjectionExt.RegisterDependency(this, string.Empty);
    }

    private void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }

    public void StartCutScene(CarDragRace car1, CarDragRace car2, Transform camera, Action onFinish)
    {
        _car1 = car1;
        _car2 = car2;
        _camera = camera;
        _onFinish = onFinish;
        _timer = 0f;
        _running = true;
        // The camera takes its start pose immediately, before the first Update.
        Place(0f);
        if (duration <= 0f)
            Finish();
    }

    private void Update()
    {
        if (!_running)
            return;
        _timer += Time.deltaTime;
        // The clamp makes the last frame land exactly on endAngle.
        float t = Mathf.Clamp01(_timer / duration);
        Place(t);
        if (t >= 1f)
            Finish();
    }

    /// <summary>Orbit position at progress t, measured around the cars' shared forward direction.</summary>
    private void Place(float t)
    {
        if (_camera == null || _car1 == null)
            return;
        Transform a = _car1.transform;
        // With no second car, the orbit centres on car1 alone.
        Vector3 center = _car2 != null ? (a.position + _car2.transform.position) * 0.5f : a.position;
        // SmoothStep eases in and out. With -60 and 60, t 0.25 gives 0.15625, so the angle is
        // -41.25; t 0.5 gives 0, straight along car1's forward.
        float angle = Mathf.Lerp(startAngle, endAngle, Mathf.SmoothStep(0f, 1f, t));
        Vector3 dir = Quaternion.AngleAxis(angle, Vector3.up) * a.forward;
        _camera.position = center + dir * radius + Vector3.up * height;
        _camera.LookAt(center);
    }

    private void Finish()
    {
        _running = false;
        // The callback is cleared before it runs, so a callback that starts a new cut scene keeps
        // its new callback.
        var callback = _onFinish;
        _onFinish = null;
        if (callback != null)
            callback();
    }
}
