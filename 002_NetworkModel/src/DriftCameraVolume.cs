/*
 * Reuses the barrel camera volume logic, but treats any car moving faster than minVelocity as
 * airborne.
 */
using UnityEngine;

public class DriftCameraVolume : BarrelCameraVolume
{
  private float minVelocity = 1f;

  protected override bool isJump(Context ctx)
  {
    return ctx.target.rigidbody.velocity.magnitude > this.minVelocity;
  }
}
