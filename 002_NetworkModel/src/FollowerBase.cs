using UnityEngine;

/// <summary>
/// A stage's camera driver for one player: moves the controlled camera transform while the stage runs.
/// </summary>
public class FollowerBase : MonoBehaviour
{
    /// <summary>The camera transform this follower moves.</summary>
    public Transform controlled;

    /// <summary>Name the followed car is registered under in CarDragRace.holder.</summary>
    public string carName = "player";

    protected CarDragRace car;

    /// <summary>Whether the stage may go on; a follower without an intro is ready at once.</summary>
    public virtual bool IsReady()
    {
        return true;
    }

    /// <summary>
    /// Makes the follower drive another camera and returns the camera it drove before (null if none).
    /// </summary>
    public virtual Camera SubstituteCamera(Camera cam)
    {
        Camera prev = controlled ? controlled.GetComponent<Camera>() : null;
        controlled = cam ? cam.transform : null;
        return prev;
    }
}
