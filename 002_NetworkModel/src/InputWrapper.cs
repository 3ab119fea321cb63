using UnityEngine;

/// <summary>Which input the player uses: with a joystick connected, screens are driven by selection instead of touches.</summary>
public static class InputWrapper
{
    public static bool isJoystickConnected
    {
        get
        {
            foreach (var name in Input.GetJoystickNames())
                if (!string.IsNullOrEmpty(name))
                    return true;
            return false;
        }
    }
}
