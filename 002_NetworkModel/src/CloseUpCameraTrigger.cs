/*
 * Calls a callback once, when the player car is both inside a window of estimated seconds before
 * the finish and close to the opponent along X. Init arms the trigger with the callback and the
 * two cars, and Update checks the condition on every frame until it fires.
 */
using dependency;
using System;
using UnityEngine;

public class CloseUpCameraTrigger : MonoBehaviour
{
    [SerializeField]
    private float _timeBeforeFinishBegin;

    [SerializeField]
    private float _timeBeforeFinishEnd;

    [SerializeField]
    private float _distanceThreshold;

    private Action<TrackControl> _action;

    private CarDragRace _carPlayer;

    private CarDragRace _carOpponent;

    private TrackControl _trackControl;

    private bool _isTriggered;

    private void Awake()
    {
        DependencyInjectionExt.RegisterDependency(this, string.Empty);
    }

    private void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }

    /// <summary>
    /// Nothing fires until Init has been called. Calling Init again re-arms the trigger.
    /// </summary>
    public void Init(Action<TrackControl> action, CarDragRace carPlayer, CarDragRace carOpponent)
    {
        _action = action;
        _carPlayer = carPlayer;
        _carOpponent = carOpponent;
        _trackControl = TrackControl.Instance;
        _isTriggered = false;
    }

    private void Update()
    {
        if (!_isTriggered && _carPlayer != null && _carOpponent != null &&
            _carPlayer.obstacle != null && _carPlayer != _carOpponent &&
            _trackControl != null && _action != null)
        {
            float playerSpeed = _carPlayer.carX.velocity.magnitude;
            // Skips the check for a near-stationary car, which also avoids dividing by zero below.
            if (playerSpeed < 0.001f)
            {
                return;
            }

            // Estimated time to the finish is distance divided by speed. For example, 50 units at
            // 25 units per second gives 2 s.
            float playerTimeBeforeFinist = _trackControl.DistanceToFinish(_carPlayer.obstacle) / playerSpeed;
            float carDistance = Mathf.Abs(_carPlayer.frontPoint.position.x - _carOpponent.frontPoint.position.x);

            // The window is exclusive at both ends. With Begin 3 and End 1, an estimate of 2 s
            // fires only if the cars are closer than _distanceThreshold along X.
            if (playerTimeBeforeFinist < _timeBeforeFinishBegin && playerTimeBeforeFinist > _timeBeforeFinishEnd && carDistance < _distanceThreshold)
            {
                _action(_trackControl);
                // Setting this flag limits the trigger to one firing per Init.
                _isTriggered = true;
            }
        }
    }
}
