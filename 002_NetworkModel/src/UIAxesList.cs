using System;
using UnityEngine;

/// <summary>
/// The gamepad axes Joystick reads, and lookup of an axis by the name set in the inspector.
/// </summary>
public class UIAxesList
{
    public enum AxesName
    {
        LeftStickHorizontal = 0,
        LeftStickVertical,
        RightStickHorizontal,
        RightStickVertical,
        CrossHorizontal,
        CrossVertical,
        TriggerLeftRight,
        TriggerLeftOnly,
        TriggerRightOnly,
    }

    /// <summary>
    /// Case-insensitive. An unset name gives the left stick's horizontal axis; so does an unknown one,
    /// with an error.
    /// </summary>
    public static AxesName GetAxesByName(string name)
    {
        AxesName axis;
        if (string.IsNullOrEmpty(name))
            return AxesName.LeftStickHorizontal;
        if (Enum.TryParse(name.Trim(), true, out axis) && Enum.IsDefined(typeof(AxesName), axis))
            return axis;
        Debug.LogError("Unknown axis name: " + name);
        return AxesName.LeftStickHorizontal;
    }
}
