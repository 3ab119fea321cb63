using UnityEngine;

/// <summary>
/// A toggle selector moved with the joystick: left/right on the stick or the d-pad steps the selection,
/// at once on a push and then every repeatDelay seconds while held.
/// </summary>
public class UIToggleSelectorJoystick : ToggleSelector
{
    public Joystick.JoysicId joystickType = Joystick.JoysicId.All;
    public float repeatDelay = 0.25f;

    private float _timer;
    private int _heldDirection;

    protected override void Update_Impl()
    {
        float horizontal = Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, joystickType, Joystick.JoysticType.All)
                           + Joystick.GetAxis(UIAxesList.AxesName.CrossHorizontal, joystickType, Joystick.JoysticType.All);
        int direction = horizontal > 0.6f ? 1 : horizontal < -0.6f ? -1 : 0;

        _timer += Time.unscaledDeltaTime;
        if (direction == 0)
        {
            _heldDirection = 0;
            return;
        }
        if (direction == _heldDirection && _timer < repeatDelay)
            return;

        _heldDirection = direction;
        _timer = 0;
        if (direction > 0)
            SelectNext();
        else
            SelectPrev();
    }
}
