using UnityEngine;

/// <summary>
/// Base of the UI components that read input every frame (joystick, keys, tvOS remote). Screens switch
/// them off through enableInput while they are locked; Update_Impl runs only while it is on.
/// </summary>
public abstract class UIInputEnable : MonoBehaviour
{
    public bool enableInput = true;

    private void Update()
    {
        if (enableInput)
            Update_Impl();
    }

    protected virtual void Update_Impl()
    {
    }
}
