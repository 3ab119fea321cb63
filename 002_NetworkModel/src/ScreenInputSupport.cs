using UnityEngine;

/// <summary>Turns touch input on or off for a screen or control and everything under it (see ScreenController.ScreenInput).</summary>
public static class ScreenInputSupport
{
    public static void SetInput(this Component target, bool state = true)
    {
        if (target != null)
            ScreenController.ScreenInput.SetInput(target.gameObject, state);
    }

    public static void SetInput(this GameObject target, bool state = true)
    {
        if (target != null)
            ScreenController.ScreenInput.SetInput(target, state);
    }
}
