using System.Collections;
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

    /// <summary>True while PostParamsSwitch blends in new post-processing; clearing it ends the blend.</summary>
    protected bool insideSwitch;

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

    /// <summary>
    /// Blends post-processing into target over duration: the params' factor and the post processor's
    /// blur factor rise from 0 to 1. Ends early when insideSwitch is cleared (another switch took over).
    /// </summary>
    protected IEnumerator PostParamsSwitch(float duration, PostProcessorParams target)
    {
        insideSwitch = true;
        target.Activate(true, 0f, true);
        PostProcessor.instance.BlurFactor = 0f;
        float time = 0f;
        while (insideSwitch && time < duration)
        {
            yield return null;
            time += Time.deltaTime;
            float k = Mathf.Clamp01(time / duration);
            target.SetFactor(k);
            PostProcessor.instance.BlurFactor = k;
        }
        if (insideSwitch)
        {
            insideSwitch = false;
            target.SetFactor(1f);
            PostProcessor.instance.BlurFactor = 1f;
        }
    }
}
