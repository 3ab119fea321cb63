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
    /// Case-insensitive; an empty or unknown name logs an error and gives the left stick's horizontal axis.
    /// </summary>
    public static AxesName GetAxesByName(string name)
    {
        AxesName axis;
        if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out axis) && Enum.IsDefined(typeof(AxesName), axis))
            return axis;
        Debug.LogError("Unknown axis name: " + name);
        return AxesName.LeftStickHorizontal;
    }
}
