using UnityEngine;

/// <summary>
/// Drives a lane-change camera holder once per rendered frame while RearrangeController moves the car.
/// </summary>
public class CameraHolderUpdater : MonoBehaviour
{
    public RearrangeController.CameraHolder holder;

    private void LateUpdate()
    {
        if (holder != null)
            holder.Update(Time.deltaTime);
    }
}
